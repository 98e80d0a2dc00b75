using System;
using System.Windows.Forms;
using GartaFen.EditorLib.UserControls;
using Gui.Wizard;

namespace EaselEditor.UserControls
{
	/// <summary>
	/// The event wizard's page for the object a chosen method takes: the user drops it on the
	/// page's drop box, and Next is enabled once one is there.
	/// </summary>
	public class ParameterPage : WizardPage
	{
		public event EventHandler EnableNext;

		private readonly Header _header = new Header();
		private readonly DropBox _dropBox = new DropBox();

		public ParameterPage()
		{
			_header.Dock = DockStyle.Top;
			_dropBox.Dock = DockStyle.Fill;
			_dropBox.SelectedObjectChanged += delegate
			{
				if (_dropBox.SelectedObject != null && EnableNext != null)
				{
					EnableNext(this, EventArgs.Empty);
				}
			};
			Controls.Add(_dropBox);
			Controls.Add(_header);
		}

		public void SetText(string methodName, string parameterName, string description)
		{
			_header.Title = string.Format("{0}: {1}", methodName, parameterName);
			_header.Description = description;
		}

		public Type DropBoxType
		{
			get { return _dropBox.ObjectType; }
			set { _dropBox.ObjectType = value; }
		}

		public string DropBoxHelpText
		{
			get { return _dropBox.HelpText; }
			set { _dropBox.HelpText = value; }
		}

		/// <summary>
		/// The name of the dropped object, as the code names it.
		/// </summary>
		public string Selected
		{
			get { return _dropBox.SelectedObject == null ? "" : _dropBox.SelectedObject.Name; }
		}
	}
}
