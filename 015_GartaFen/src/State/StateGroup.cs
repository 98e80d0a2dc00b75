using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;
using GartaFen.Core;
using GartaFen.Core.Collections;
using GartaFen.Core.Interfaces;
using System.Reflection;
using GartaFen.Network;
using GartaFen.EditorLib;

namespace GartaFen.State 
{
	/// <summary>
	/// Contains a list of variables. 
	/// The values of these variables can be optionally saved and restored between mediascape sessions if the AutoSave property is set to true
	/// </summary>
	[Description("Contains a list of variables. The values of these variables can be optionally saved and restored between mediascape sessions if the AutoSave property is set to true")]
	public class StateGroup : Group, INeedsDisposing, IState
	{
		/// <summary>
		/// Shared by every StateGroup so each new instance gets its own default filename; it only
		/// ever counts up, so names are not reused while the process runs.
		/// </summary>
		private static int _persistentIndex = 0;
		private static readonly string _storedFolderName = "_stored";

		private bool			_autoSync;
		private String			_filename;
		private StoreStatus		_status;

		/// <summary>
		/// Constructs a default store
		/// </summary>
		public StateGroup() : base()
		{
			// The "00" format pads to two digits: the first store is "Store00", the twelfth
			// "Store11"; from the hundredth on the name just grows to three digits.
			_filename = "Store" + _persistentIndex.ToString("00");
			_persistentIndex += 1;

			// In the Editor the group never hooks the load and close events, so AutoSave has no
			// effect there and only explicit Load and Save calls touch the disk.
			if( MediascapeManager.EaselMode != ToolkitMode.Editor )
			{
				MediascapeManager.Loaded	+= new MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptLoaded);
				MediascapeManager.Closing	+= new MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptClosing);
			}
		}
		private bool _disposed;
		public void Dispose()
		{
			if(!_disposed)
			{
				_disposed = true;
				// Removing a freshly built delegate works because delegates to the same method on
				// the same target compare equal; the _disposed flag stops a second call from
				// running this again.
				MediascapeManager.Loaded	-= new MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptLoaded);
				MediascapeManager.Closing	-= new MediascapeManager.MediascapeEventHandler(ScriptManager_ScriptClosing);
			}
		}

		#region Properties

		/// <summary>
		/// Gets the type of objects contained in this group.
		/// </summary>
		[Browsable(false)]
		public override Type ItemType
		{
			get { return typeof(IState); }
		}
		/// <summary>
		/// The list that is used to store the contemnts of this group.
		/// </summary>
		[Browsable(false)]
		[XmlElement("StateObjects")]
		public override NotifyArrayList Items 
		{
			get { return base.Items; }
			set { base.Items = value; }
		}
		/// <summary>
		/// Determines if the variables contained in this store are automatically saved and restored
		/// when the script is opened and closed. If set to false you will need to manually save and load.
		/// </summary>
		[TypeConverter(typeof(BoolConverter))]
		[Editor(typeof(CheckBoxBoolEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Determines if the variables contained in this store are automatically saved and restored when the script is opened and closed. If set to false you will need to manually save and load.")]		
		[XmlAttribute]
		public bool AutoSave 
		{
			get { return _autoSync; }
			set { _autoSync = value; }
		}
		/// <summary>
		/// The filename of the file used to store the information. 
		/// This filename may not contain folders, and should not have a file extension
		/// </summary>
		[XmlAttribute]
		[Description("The filename of the file used to store the information. This filename may not contain folders, and should not have a file extension")]		
		public string Filename
		{
			get { return _filename; }
			set 
			{
				Security.CheckFilename(value);
				_filename = value;
			}
		}
		#endregion

		#region Status

		/// <summary>
		/// Enumeration of possible status values for the Status property
		/// </summary>
		[Description("Enumeration of possible status values for the Status property")]
		public enum StoreStatus
		{
			/// <summary>
			/// No actions have yet been performed
			/// </summary>
			[Description("No actions have yet been performed")]
			Default,
			/// <summary>
			/// Loading values completed successfully
			/// </summary>
			[Description("Loading values completed successfully")]
			LoadSuccess,
			/// <summary>
			/// There was a problem loading the values
			/// </summary>
			[Description("There was a problem loading the values")]
			LoadFailed,
			/// <summary>
			/// Saving values completed successfully
			/// </summary>
			[Description("Saving values completed successfully")]
			SaveSuccess,
			/// <summary>
			/// There was a problem saving the values
			/// </summary>
			[Description("There was a problem saving the values")]
			SaveFailed,
			/// <summary>
			/// There has been a fatal error
			/// </summary>
			[Description("There has been a fatal error")]
			FatalError
		}

		/// <summary>
		/// Gets the status of the store. 
		/// Use this property to determine if a save or load operation succeeded
		/// </summary>
		[Description("Gets the status of the store.  Use this property to determine if a save or load operation succeeded")]
		public StoreStatus Status
		{
			get { return _status; }
		}
		#endregion

		#region ExtensionProperties

		/// <summary>
		/// Gets the type of this object.
		/// </summary>
		[Browsable(false)]
		public override Type GroupType
		{
			get{return this.GetType();}
		}
		#endregion

		#region Load
		/// <summary>
		/// Load the values of the variables contained within this store from disk
		/// </summary>
		[Description("Load the values of the variables contained within this store from disk")]
		public void Load()
		{
			string folder = GetFolder();
			if(!Directory.Exists(folder))
			{
				// A missing folder means nothing can have been saved yet, so the folder is created
				// for later saves and the load counts as failed.
				CreateStoredFolder(folder);
				_status = StoreStatus.LoadFailed;
				Tracer.Information("Store: Can't load '{0}' as the stored folder has only just been created.", _name);
				return;
			}

			string path = GetPath();
			if(!File.Exists(path))
			{
				Tracer.Warning("Store: Can't load store {0} as the file {1}.xml cannot be found", _name, _filename);
				_status = StoreStatus.LoadFailed;
				return;
			}
			
			NotifyArrayList storedItems = null;
			try
			{
				// If deserialising throws, storedItems stays null and the merge below is skipped,
				// so Status keeps whatever value it had before.
				storedItems = (NotifyArrayList)Persistence.Load(path, typeof(NotifyArrayList));
			}
			catch(Exception e)
			{
				Tracer.Error("Loading {0} failed. {1}", path, e.Message);
			}

			// Merge the stored values with the runtime state.
			if(storedItems != null)
			{
				// Both tables are keyed by name, so stored values are matched to the live
				// variables by name, not by position in the list.
				Hashtable stateStoreVariables = CreateHashtable(storedItems);
				Hashtable runtimeVariables = CreateHashtable(this.Items);

				foreach(DictionaryEntry de in stateStoreVariables)
				{
					if(de.Value is BaseVariable)
					{
						BaseVariable storedVar = de.Value as BaseVariable;
						BaseVariable runtimeVar = null;
						if(runtimeVariables.ContainsKey(de.Key))
							runtimeVar = runtimeVariables[de.Key] as BaseVariable;
						if(storedVar != null && runtimeVar != null)
						{
							// The property is looked up on the runtime variable's type and then
							// read from the stored object, which assumes both are of the same
							// type; a mismatch throws and is logged per variable without stopping
							// the others.
							PropertyInfo pi = runtimeVar.GetType().GetProperty("Value");
							if(pi != null)
							{
								object var = null;
								try{
									var = pi.GetValue(storedVar, null);
									pi.SetValue(runtimeVar, var, null); 
								}
								catch(Exception e2)
								{
									Tracer.Warning("Can't copy value from loaded store for {0}. {1}", de.Key.ToString(), e2.Message);
								}
							}
						}
						else
							Tracer.Warning("Loaded store has variable called {0} not found in script.", storedVar.Name);
					}
					else if(de.Value is StateList)
					{
						StateList storedStateList = de.Value as StateList;
						StateList runtimeStateList = null;
						if(runtimeVariables.ContainsKey(de.Key))
							runtimeStateList = runtimeVariables[de.Key] as StateList;
						if(storedStateList != null && runtimeStateList != null)
						{
							// A list takes the stored list as a whole and then its index, so the
							// index points into the restored contents.
							runtimeStateList.InnerList = storedStateList.InnerList;
							runtimeStateList.Index = storedStateList.Index;
						}
					}
					else
						Tracer.Warning("Loaded store has an item of type {0} that can't be restored.", de.Value.GetType().FullName);
				}
				// Success is set once the file was read, even when some variables could not be
				// matched or copied.
				_status = StoreStatus.LoadSuccess;
			}
		}
		#endregion

		#region Save
		/// <summary>
		/// Saves the current values of the variables in the store to disk
		/// </summary>
		[Description("Saves the current values of the variables in the store to disk")]
		public void Save()
		{
			string folder = GetFolder();
			if(!Directory.Exists(folder))
			{ 
				CreateStoredFolder(folder);
			}

			// Writing to a separate file first means a failed write leaves the previous store file
			// untouched.
			string tempfilename = GetTempPath();

			try
			{
				Persistence.Save(tempfilename, Items);
			}
			catch(Exception e)
			{
				Tracer.Error("Saving store {0} failed. {1}", Name, e.Message);
				_status = StoreStatus.SaveFailed;
				return;
			}
			
			string filename = GetPath();
			if(File.Exists(filename))
			{
				try
				{
					// The old file is removed first because File.Move fails when the target
					// already exists.
					File.Delete(filename);
				}
				catch(Exception e)
				{
					Tracer.Error("Can't delete old store file for store {0}. {1}", Name, e.Message);
					_status = StoreStatus.SaveFailed;
					return;
				}
			}

			try
			{
				File.Move(tempfilename, filename);
			}
			catch(Exception e)
			{
				Tracer.Error("Can't rename new store file for store {0}. {1}", Name, e.Message);
				// If the rename fails, the old file is already gone and the new data stays in the
				// "__" file; Status is left unchanged.
				return;
			}
			_status = StoreStatus.SaveSuccess;
		}
		#endregion

		#region FilePaths

		/// <summary>
		/// The path of the file used to store the state
		/// </summary>
		private string GetPath()
		{
			string folder = GetFolder();
			return Path.Combine(folder, string.Format("{0}.xml", _filename));
		}

		/// <summary>
		/// A temporary file to store the state. This is used to protect against disk errors that could prevent the file 
		/// from being saved.
		/// </summary>
		private string GetTempPath()
		{
			string folder = GetFolder();
			// For a store named "Store00" this gives "__Store00.xml" next to "Store00.xml".
			return Path.Combine(folder, string.Format("__{0}.xml", _filename));
		}
		
		private static string GetFolder()
		{
			// Every store of a project shares one folder: the project directory, then the content
			// folder, then "_stored".
			return Path.Combine(Path.Combine(MediascapeManager.ProjectDirectory, MediascapeManager.Mediascape.Header.ContentFolder), _storedFolderName);
		}
		#endregion

		#region Hashtable
		private Hashtable CreateHashtable(NotifyArrayList i)
		{
			Hashtable gen = new Hashtable();
			CreateHashtable_Recurse(gen, i);
			return gen;
		}
		/// <summary>
		/// Recursively adds a list of script objects to the table by name, including the contents of any script collections.
		/// </summary>
		/// <param name="gen">The table to fill</param>
		/// <param name="list">The script objects to add</param>
		private static void CreateHashtable_Recurse(Hashtable gen, ArrayList list)
		{
			foreach(IScriptObject o in list)
			{
				if(o is IScriptCollection)
				{
					// A name that appears twice, at any depth, makes Hashtable.Add throw, because
					// nested collections go into the same flat table.
					gen.Add(o.Name, o);
					CreateHashtable_Recurse(gen, ((IScriptCollection)o).Items);
				}
				else
				{
					gen.Add(o.Name, o);
				}
			}
		}
		#endregion

		#region CreateStoredFolder

		/// <summary>
		/// Creates the folder used to store state information
		/// </summary>
		/// <param name="folder">Path to the folder to be created.</param>
		private void CreateStoredFolder(string folder)
		{
			try
			{
				Directory.CreateDirectory(folder);
			}
			catch(Exception e)
			{
				Tracer.Error("Can't create stored variable folder. {0}", e.Message);
				// FatalError is set here, but Load overwrites it with LoadFailed right after this
				// call returns.
				_status = StoreStatus.FatalError;
			}
		}
		#endregion

		#region Script_Loaded
		private void ScriptManager_ScriptLoaded(Mediascape scape)
		{
			if(_autoSync)
				Load();
		}
		#endregion

		#region Script_Closing
		private void ScriptManager_ScriptClosing(Mediascape scape)
		{
			if(_autoSync)
				Save();
		}
		#endregion
	}
}
