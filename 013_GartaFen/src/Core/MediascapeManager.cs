using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Threading;
using System.Windows.Forms;

using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Hardware;
using GartaFen.Core.Utils;

namespace GartaFen.Core
{
	/// <summary>
	/// A class that manages scripting functionality of the Mediascape environment(everything about scripting)
	/// </summary>
	public class MediascapeManager
	{
		private static ToolkitMode _mode;
		private static AudioManager _audio;

		private SystemConfig _systemConfig;
		private IScriptingEngine _scriptingEngine;

		private ArrayList _portUsers = new ArrayList();
		private ArrayList _disposableObjects = new ArrayList();
		private ArrayList _viewableObjects = new ArrayList();
		private ArrayList _userInterfaceObjects = new ArrayList();
		private XmlSerializer _xmlSerializer = new XmlSerializer(typeof(Mediascape));
		private AudioManager _ownAudio;

		#region Constructor

		/// <summary>
		/// Creates the manager for scripts in the given mode.
		/// </summary>
		/// <param name="mainControl">
		/// Mediascape tries to free itself from GUI dependencies, but we need a handle on
		/// the mainThread after everything has been loaded.The use of a Control created by the author 
		/// (like the main form) is the best way to do this.</param>
		public MediascapeManager(Control mainControl, ToolkitMode easelMode, IScriptingEngine scriptingEngine)
		{
			// The mode is static, so the most recently constructed manager decides the behaviour
			// of every static member.
			_mode = easelMode;
			SetScriptEngine(scriptingEngine);
			MainThreadControl.Instance.Control = mainControl;
	
			//Register for method callback from Handler (from an interface thread) 
			//to mainThread;
			if(_mode != ToolkitMode.Editor)
				Handler.Invoked +=new EventHandler(Handler_Invoked);
			
			// The name lookup table exists only in Client and Emulator modes; otherwise
			// OptimisedFindScriptObject always returns null.
			if(EaselMode == ToolkitMode.Client || EaselMode == ToolkitMode.Emulator)
				_scriptObjects = new Hashtable();

			// Static field: a second manager replaces the instance without disposing the first
			// one.
			_audio = new AudioManager();
			_ownAudio = _audio;
		}

		/// <summary>
		/// The finalizer disposes the audio manager this instance created, unless it is still the
		/// shared static one.
		/// </summary>
		~MediascapeManager()
		{
			if(_ownAudio != null && _ownAudio != _audio)
				_ownAudio.Dispose();
		}

		#endregion

		#region Events

		public delegate void MediascapeEventHandler (Mediascape scape);
		public static event MediascapeEventHandler Loaded;
		public static event MediascapeEventHandler Closed;
		public static event MediascapeEventHandler Closing;

		//IScriptObject owner, MethodInfo method, parameters
		public static event MethodInvoked OnMethodInvoked;
		
		/// <summary>
		/// Occurs before loading is complete
		/// </summary>
		public event EventHandler BeforeLoadingCompletes;

		#endregion

		#region Properties

		private static MediascapeInfo _scriptInfo = new MediascapeInfo();
		private static Hashtable _scriptObjects = null;

		/// <summary>
		/// The path of the current Mediascape file 
		/// </summary>
		public static string ProjectDirectory
		{ 
			get { return _scriptInfo.ProjectDirectory; }
		}

		/// <summary>
		/// The current Mediascape
		/// </summary>
		public static Mediascape Mediascape
		{
			get { return _scriptInfo.Mediascape; }
		}

		/// <summary>
		/// The header information of the current Mediascape
		/// </summary>
		public static Mediascape.ScriptHeader Header
		{
			get { return _scriptInfo.Header; }
		}

		public static string ScriptName
		{
			get { return _scriptInfo.Name; }
		}

		/// <summary>
		/// A reference to the current Mediascape file name.
		/// </summary>
		public static string ScriptFilename
		{
			get { return _scriptInfo.Filename; }
			set { _scriptInfo.Filename = value; }
		}

		/// <summary>
		/// The mode enum
		/// </summary>
		public static ToolkitMode EaselMode
		{
			get { return _mode; }
		}

		/// <summary>
		/// Whether the currently opened mediascape is a template
		/// </summary>
		public static bool ScriptIsTemplate
		{
			get{  return _scriptInfo.IsTemplate; }
			set{ _scriptInfo.IsTemplate = value; }
		}

		/// <summary>
		/// The audio system used across client and emulator - here so that a single instance of the audio system is present across emulator, editor and client 
		/// </summary>
		public static AudioManager Audio
		{
			get { return _audio; }
		}

		/// <summary>
		/// Setit to the System's config, so we can set ports
		/// </summary>
		public SystemConfig SystemConfig
		{
			set {_systemConfig = value;}
		}


		/// <summary>
		/// The array of ViewableObjects. This is retrievable
		/// by the using method because the implementor may not
		/// know when the Mediascape is being closed, because 
		/// a mediascape may be being closed as a result of the 
		/// creation of a new Mediascape.
		/// </summary>
		public IViewable[] ViewableObjects
		{
			get{ return (IViewable[])_viewableObjects.ToArray(typeof(IViewable));} 
		}

		/// <summary>
		/// The array of UserInterfaceObjects. This is retrievable
		/// by the using method because the implementor may not
		/// know when the Mediascape is being closed, because 
		/// a mediascape may be being closed as a result of the 
		/// creation of a new Mediascape.
		/// </summary>
		public IUserInterface[] UserInterfaceObjects
		{
			get{ return (IUserInterface[])_userInterfaceObjects.ToArray(typeof(IUserInterface));} 
		}

		/// <summary>
		/// The array of ComPortObjects. This is retrievable
		/// by the using method because the implementor may not
		/// know when the Mediascape is being closed, because 
		/// a mediascape may be being closed as a result of the 
		/// creation of a new Mediascape.
		/// </summary>
		public IComPort[] ComPortObjects
		{
			get{ return (IComPort[])_portUsers.ToArray(typeof(IComPort));} 
		}

		/// <summary>
		/// Returns null when the table was never created (editor mode) or when the name is absent.
		/// </summary>
		static public IScriptObject OptimisedFindScriptObject(string objectName)
		{
			if(_scriptObjects == null)
				return null;

			if(_scriptObjects.ContainsKey(objectName))
				return (IScriptObject)_scriptObjects[objectName];
			else
				return null;
		}

		#endregion

		#region public methods
		/// <summary>
		/// Hashtable.Add throws ArgumentException on a duplicate name, which stops preparation
		/// partway through the walk.
		/// </summary>
		public void PrepareScriptObject(IScriptObject ob)
		{
			//enter into hashtable
			if(_scriptObjects != null)
				_scriptObjects.Add(ob.Name, ob);

			RegisterScriptObjectWithScripter(ob);
			RunActionsNeededByParticularInterfaces(ob);			
		}

		/// <summary>
		/// Registers the script object with the scripting engine.
		/// </summary>
		public void RegisterScriptObjectWithScripter(IScriptObject ob)
		{
			// Code is generated only for runnable modes; every mode still registers the instance
			// by name.
			if(_mode == ToolkitMode.Client || _mode == ToolkitMode.Emulator)
				_scriptingEngine.AddCodeForObject(ob);

			_scriptingEngine.RegisterInstance(ob.Name, ob);

			//Support INeedsAdditionalTypes
			if(ob is INeedsAdditionalTypes)
				AddAdditionalTypes((INeedsAdditionalTypes)ob);
		}

		/// <summary>
		/// Output all the compiled code to a file. This is used
		/// mainly for debugging purposes.
		/// </summary>
		/// <param name="filename">The filename of the file to write to.</param>
		public void OutputCodeToFile(string filename)
		{
			// Overwrites the file. If Write throws, the writer is not closed.
			StreamWriter sw = new StreamWriter(filename);
			sw.Write(_scriptingEngine.Code);
			sw.Close();
		}

		/// <summary>
		/// Returns the compiled script as a string.
		/// </summary>
		/// <returns>The compiled script as a string.</returns>
		public string OutputCodeToString()
		{
			return _scriptingEngine.Code;
		}

		/// <summary>
		/// Loads a Mediascape into the MediascapeManager
		/// </summary>
		public Mediascape Load(string filename, bool isTemplate)
		{
			//close any already open Mediascapes
			Unload();
			_scriptInfo.IsTemplate = isTemplate;

			_scriptInfo.Filename = filename;
			// The header is read separately so it is still available when the full deserialize
			// returns null; a successful load then overrides it with the embedded header.
			_scriptInfo.Header = Mediascape.LoadScriptHeader(filename);
			_scriptInfo.Mediascape = Persistence.Load(filename, typeof(Mediascape)) as Mediascape;
			if(_scriptInfo.Mediascape != null)
				_scriptInfo.Header = _scriptInfo.Mediascape.Header;

			ShowXmlErrors();
			// Registration and compilation run before the Loaded events, so subscribers see a
			// compiled script.
			PrepareScript();
	
			if(BeforeLoadingCompletes != null)
					BeforeLoadingCompletes(this, EventArgs.Empty);	

			if(Loaded != null)
				Loaded(_scriptInfo.Mediascape);

			// Set only after the Loaded handlers have run; subscribers checking ScriptLoaded
			// during Loaded still see false.
			_scriptLoaded = true;
			if(_mode == ToolkitMode.Client || _mode == ToolkitMode.Emulator)
				_scriptInfo.Mediascape.OnScriptLoaded();

			if(PlayerObjectAccess.BaseGPS != null && PlayerObjectAccess.BaseGPS.State == GpsState.HasFix)
				PlayerObjectAccess.BaseGPS.FakeOnComStatusFix();

			return _scriptInfo.Mediascape;
		}

		static public bool ScriptLoaded
		{
			get{ return _scriptLoaded;}
		}
		private static bool _scriptLoaded = false;

		/// <summary>
		/// Create a blank mediascape
		/// </summary>
		public Mediascape CreateBlankScript(string contentFolder)
		{
			Unload();
			_scriptInfo.Mediascape = new Mediascape();
			_scriptInfo.IsTemplate = true;
			// Only a default target path; the file is not written here.
			_scriptInfo.Filename = Path.Combine(contentFolder, "New Script.msl");
			_scriptInfo.Header = new Mediascape.ScriptHeader();

			// One instance of every Section subclass is added. Each must have a public
			// parameterless constructor, and a non-IScriptObject type would add null.
			Type[] sectionTypes = TypeUtils.GetTypesOfClass(typeof(Section), true);
			foreach(Type type in sectionTypes)
			{
				IScriptObject ob = Activator.CreateInstance(type) as IScriptObject;
				_scriptInfo.Mediascape.Items.Add(ob);
			}
			PrepareScript();

			if(BeforeLoadingCompletes != null)
				BeforeLoadingCompletes(this, EventArgs.Empty);	

			if(Loaded != null)
				Loaded(_scriptInfo.Mediascape);

			if(_mode == ToolkitMode.Client || _mode == ToolkitMode.Emulator)
				_scriptInfo.Mediascape.OnScriptLoaded();

			// Repeated after the load events because a Loaded handler may have changed IsTemplate.
			_scriptInfo.IsTemplate = true;
			return _scriptInfo.Mediascape;
		}
		
		/// <summary>
		/// Release all resourced accociated with the Mediascape
		/// </summary>
		public void Unload()
		{
			// With nothing loaded, only the info object is reset below and no events fire.
			if(_scriptInfo != null && _scriptInfo.Mediascape != null)
			{
				Tracer.Information("Unloading Script", new object[0]);
				if(_mode == ToolkitMode.Client || _mode == ToolkitMode.Emulator)
					_scriptInfo.Mediascape.OnScriptUnloading();

				if(Closing != null)
					Closing(_scriptInfo.Mediascape);

				//There is no real way to let a port know it can shutdown,
				//Disconnect() just tells the port it can dereference
				//objects, sort of 'clean up'.
				foreach (IComPort c in _portUsers)
					c.Disconnect();	

				foreach (INeedsDisposing d in _disposableObjects)
					d.Dispose();	

				_portUsers = new ArrayList();
				_disposableObjects = new ArrayList();
				_viewableObjects = new ArrayList();
				_userInterfaceObjects = new ArrayList();

				_scriptingEngine.ResetAll();

				BaseScriptObject ob;
				BaseScriptCollection col;
				if(_scriptObjects != null)
				{
					// Parents are detached and collection items dropped so objects from the old
					// script are no longer linked to one another.
					foreach(DictionaryEntry de in _scriptObjects)
					{
						ob = de.Value as BaseScriptObject;
						if(ob != null)
							ob.Parent = null;

						col = de.Value as BaseScriptCollection;
						if(col != null)
						{
							// The Items setter clears the old list before detaching, so the
							// children's Parent fields are also reset.
							col.Items = null;
						}
					}	
					_scriptObjects.Clear();
				}

				if(Closed != null)
					Closed(_scriptInfo.Mediascape);
					
				_scriptLoaded = false;
			}
			// Always replaced, so the filename, header and template flag never survive an unload.
			_scriptInfo = new MediascapeInfo(); 
		}

		#endregion

		/// <summary>
		/// We split compilation and scriptingEngine so that we can drop
		/// in a new ScriptingEngine easily, but this is unlikely to happen
		/// (see: warning on IScriptingEngine interface)
		/// </summary>
		public void SetScriptEngine(IScriptingEngine engine)
		{
			// Unsubscribes the old engine so it can no longer raise OnMethodInvoked through this
			// manager.
			if(_scriptingEngine != null)
			{
				_scriptingEngine.OnMethodInvoked -= new MethodInvoked(ScriptingEngine_OnMethodInvoked);
				_scriptingEngine = null;
			}

			_scriptingEngine = engine;
			_scriptingEngine.OnMethodInvoked += new MethodInvoked(ScriptingEngine_OnMethodInvoked);
		}

		/// <summary>
		/// Prepares the script
		/// </summary>
		private void PrepareScript()
		{
			if(_scriptInfo.Mediascape != null)
			{
				// Clears previous registrations so the walk below does not register objects twice.
				_scriptingEngine.ResetAll();
				
				ScriptWalker w = new ScriptWalker();
				w.ItemFound += new ScriptWalker.ItemEventHandler(PrepareScriptObject);
				
				w.WalkScript(_scriptInfo.Mediascape);

				if(_mode == ToolkitMode.Client || _mode == ToolkitMode.Emulator)
				{
					// Compilation happens only in runnable modes; errors are reported but loading
					// continues.
					ScriptMessage.MessageTypes compileResult = _scriptingEngine.Compile();
					if(compileResult != ScriptMessage.MessageTypes.Ok)
						ShowScriptErrors();
				}
			}
		}

		/// <summary>
		/// Runs actions needed particular interfaces, portUsers, Sections, and the Main
		/// </summary>
		private void RunActionsNeededByParticularInterfaces(IScriptObject ob)
		{
			//Only handle port users in client and emulator
			switch(_mode)
			{
				case ToolkitMode.Client:
				case ToolkitMode.Emulator:
					if(ob is IComPort)
						_portUsers.Add(ob as IComPort);
					break;
			}

			//Allow all disposable Objects to be Disposed at once
			if(ob is INeedsDisposing)
				_disposableObjects.Add(ob);

			//Allow all IViewables to be Disposed when view is closed
			if(ob is IViewable)
				_viewableObjects.Add(ob);

			//Allow all IUserInterfaces to be removed when view closed
			if(ob is IUserInterface)
				_userInterfaceObjects.Add(ob);

		}

		/// <summary>
		/// Adds any additional types that are needed.
		/// </summary>
		public void AddAdditionalTypes(INeedsAdditionalTypes typeNeeder)
		{
			Type[] additionalTypes = typeNeeder.GetAdditionalTypes();
			foreach(Type t in additionalTypes)
				_scriptingEngine.RegisterType(t);
		}


		/// <summary>
		/// Displays Xml Errors received from the persistence system
		/// (Only occurs when loading a file)
		/// </summary>
		protected void ShowXmlErrors()
		{
			foreach(XmlSerializer.XmlError err in Persistence.Errors)
				EaselEvents.FatalErrorOccurred("Script Loading Error", string.Format(" Line: {0}.", err.LineNumber));

		}

		/// <summary>
		/// Displays Script Errors Received from the Script
		/// </summary>
		protected void ShowScriptErrors()
		{
			string message;
			foreach(ScriptMessage err in _scriptingEngine.Messages)
				if(err.MessageType == ScriptMessage.MessageTypes.Error)
				{
					message = string.Format("In {0}'s {1} event, at line {2}\r\n{3}", 
						err.ScriptObjectName, err.HandlerName, err.LineNumber, err.Message);
					EaselEvents.FatalErrorOccurred("Event Handler Error", message);
				}
		}

		#region Event Handlers

		/// <summary>
		/// Invokes the method. In Easel, Scripting and Design Time action
		/// do not respect cross-thread boundaries, so script-actions must
		/// happen on the same as the main GUI while it is running. This is
		/// accomplised by using delegates with BeginInvoke on the main thread
		/// </summary>
		private void Handler_Invoked(object sender, EventArgs e)
		{
			if(MainThreadControl.Instance == null) return;

			// A call from a background thread is queued with BeginInvoke and returns at once; a
			// call from the UI thread runs synchronously.
			if(MainThreadControl.Instance.Control.InvokeRequired)
			{
				Tracer.Warning("Trying to invoke handler {0} from the 'wrong' thread ({1})", 
					((Handler)sender).Name, Thread.CurrentThread.ManagedThreadId.ToString() + " - " + Thread.CurrentThread.Name);

				//BeginInvoke runs a delegate on the thread that the control was created
				//In Easel's case, the control is created on the topmost GUI thread
				MainThreadControl.Instance.Control.BeginInvoke(new EventHandler(Handler_Invoked_DoWork), new object[2]{sender,e});
			}
			else
				Handler_Invoked_DoWork(sender, e);
		}

		/// <summary>
		/// Handles the script action in a delegate
		/// </summary>
		private void Handler_Invoked_DoWork(object sender, EventArgs e)
		{
			Handler handler = sender as Handler;
			// Handlers whose code is null or empty are skipped without calling the engine.
			if(handler != null && handler.Code != null && handler.Code != "")
			{
				Handler.HandlerInvokedEventArgs args = (Handler.HandlerInvokedEventArgs)e;

				ScriptMessage.MessageTypes result = _scriptingEngine.RunHandler(args.Owner, (Handler)sender, args.ParameterValues);
				if(result == ScriptMessage.MessageTypes.Error)
					ShowScriptErrors();
			}
		}
		/// <summary>
		/// Forwards the engine's instance event to the static event, so subscribers need no
		/// reference to this manager.
		/// </summary>
		private void ScriptingEngine_OnMethodInvoked(object owner, MethodInfo method, params object[] parameters)
		{
			if(OnMethodInvoked != null)
				OnMethodInvoked(owner, method, parameters);
		}

		#endregion
	}
}
