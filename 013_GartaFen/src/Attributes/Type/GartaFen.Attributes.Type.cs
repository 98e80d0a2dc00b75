using System;
using System.Text;

namespace GartaFen.Attributes.Type
{
	/// <summary>
	/// Marks a class whose objects can be named in scripts and stored in mediascape files.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct | AttributeTargets.Enum, Inherited = true)]
	public class ScriptTermAttribute : Attribute
	{
	}

	/// <summary>
	/// The icons (embedded resource names) the editor shows for a class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class ProjectIconAttribute : Attribute
	{
		private string _iconFilename;
		private string _largeIconFilename;

		public ProjectIconAttribute(string iconFilename) : this(iconFilename, "")
		{
		}

		public ProjectIconAttribute(string iconFilename, string largeIconFilename)
		{
			_iconFilename = iconFilename;
			_largeIconFilename = largeIconFilename;
		}

		public string IconFilename
		{
			get { return _iconFilename; }
		}

		public string LargeIconFilename
		{
			get { return _largeIconFilename; }
		}
	}

	/// <summary>
	/// A property the XmlSerializer writes although it cannot be both read and written.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class XmlSerializeOnlyAttribute : Attribute
	{
	}

	/// <summary>
	/// A class whose objects are made by importing files of the given extensions.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class ImportFileAttribute : Attribute
	{
		private string _fileDescription;
		private string _description;
		private string[] _fileExtensions;
		private string _iconFilename;
		private bool _showInMenu;

		public ImportFileAttribute(string fileDescription, string description, string[] fileExtensions, string iconFilename)
			: this(fileDescription, description, fileExtensions, iconFilename, true)
		{
		}

		public ImportFileAttribute(string fileDescription, string description, string[] fileExtensions, string iconFilename, bool showInMenu)
		{
			_fileDescription = fileDescription;
			_description = description;
			_fileExtensions = fileExtensions;
			_iconFilename = iconFilename;
			_showInMenu = showInMenu;
		}

		public string FileDescription
		{
			get { return _fileDescription; }
		}

		public string[] FileExtensions
		{
			get { return _fileExtensions; }
		}

		/// <summary>
		/// The filter of a file dialog, e.g. "Image Files (*.jpg;*.gif)|*.jpg;*.gif".
		/// </summary>
		public string FileDialogFilter
		{
			get
			{
				StringBuilder patterns = new StringBuilder();
				foreach (string extension in _fileExtensions)
				{
					if (patterns.Length > 0)
						patterns.Append(';');
					patterns.Append("*.").Append(extension);
				}
				return string.Format("{0} Files ({1})|{1}", _fileDescription, patterns);
			}
		}
	}

	/// <summary>
	/// Marks a member that should no longer be used.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class DepreciatedAttribute : Attribute
	{
		/// <summary>
		/// Reports that a script called a depreciated member.
		/// </summary>
		public static void Error(string member)
		{
			Error(member, null);
		}

		public static void Error(string member, string replacement)
		{
			if (replacement == null)
				Core.Tracer.Error("{0} is depreciated and no longer does anything.", member);
			else
				Core.Tracer.Error("{0} is depreciated. Use {1} instead.", member, replacement);
		}
	}

	/// <summary>
	/// A property that holds the name of another script object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ScriptObjectReference : Attribute
	{
		private string _title;

		public ScriptObjectReference() : this("")
		{
		}

		public ScriptObjectReference(string title)
		{
			_title = title;
		}

		public string Title
		{
			get { return _title; }
		}
	}

	/// <summary>
	/// Whether the editor shows a class's Enabled and Visible state.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class EditorStatusAttribute : Attribute
	{
		private bool _useEnabled;
		private bool _useVisible;

		public EditorStatusAttribute(bool useEnabled, bool useVisible)
		{
			_useEnabled = useEnabled;
			_useVisible = useVisible;
		}

		public bool UseEnabled
		{
			get { return _useEnabled; }
		}

		public bool UseVisible
		{
			get { return _useVisible; }
		}
	}

	/// <summary>
	/// What the editor lets the user do with objects of a class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class EditorOptionsAttribute : Attribute
	{
		private bool _allowDeleteCut;

		public EditorOptionsAttribute(bool allowDeleteCut, bool allowCopy, bool allowRename, bool allowAdd)
		{
			_allowDeleteCut = allowDeleteCut;
		}

		public bool AllowDeleteCut
		{
			get { return _allowDeleteCut; }
		}
	}
}

namespace GartaFen.EditorLib.OrderedPropertyGrid
{
	/// <summary>
	/// The place of a property in the editor's property grid.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class PropertyOrderAttribute : Attribute
	{
		private int _order;

		public PropertyOrderAttribute(int order)
		{
			_order = order;
		}

		public int Order
		{
			get { return _order; }
		}
	}
}
