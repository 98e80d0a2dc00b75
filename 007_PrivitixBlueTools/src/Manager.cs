namespace Privitix.BlueTools
{
	using System;
	using System.Threading;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	/// <summary>
	/// <br>The  Manager is the entry object for BlueTools DLL. The Manager serves as the foundation of BlueTools. The Manager is a singleton.
	/// <br></br><br>You should always call this class's dispose methods before your application terminates.</br>
	/// </summary>
	public class Manager : IDisposable
	{
		[DllImport("BlueTools.dll")]
		static extern IntPtr Manager_Create();

		[DllImport("BlueTools.dll")]
		static extern void Manager_Destroy(IntPtr nativeManager);

		[DllImport("BlueTools.dll")]
		static extern IntPtr Manager_GetNetworks(IntPtr nativeManager);

		[DllImport("BlueTools.dll")]
		static extern IntPtr Manager_GetLoadErrorMessage();
		
		[DllImport("BlueTools.dll")]
		static extern void NetworkList_Destroy(IntPtr nativeObject);
		
		[DllImport("BlueTools.dll")]
		static extern int NetworkList_GetCount(IntPtr nativeObject);
		
		[DllImport("BlueTools.dll")]
		static extern IntPtr NetworkList_Get(IntPtr nativeObject, int index);
		
		[DllImport("BlueTools.dll")]
		static extern IntPtr Manager_GetEventDispatcher(IntPtr nativeObject);
		
		[DllImport("BlueTools.dll")]
		static extern void Manager_Dispose(IntPtr nativeObject);
		
		[DllImport("BlueTools.dll")]
		static extern int Manager_GetSecurityPolicy(IntPtr nativeObject);
		
		[DllImport("BlueTools.dll")]
		static extern void Manager_SetSecurityPolicy(IntPtr nativeObject, int policy);

		[DllImport("BlueTools.dll")]
		static extern void Manager_SetStackID(int stack);

		[DllImport("BlueTools.dll")]
		static extern int Manager_GetStackID();

		[DllImport("BlueTools.dll")]
		static extern void Manager_GetBlueToolsVersion( out int major, out int minor, out int revision, out int build);

		[DllImport("BlueTools.dll")]
		static extern int Manager_GetAutoPowerOn(IntPtr nativeObject);

		[DllImport("BlueTools.dll")]
		static extern void Manager_SetAutoPowerOn(IntPtr nativeObject, int status);

		#region Private Fields

		private static Manager manager;
		private IntPtr nativeManager;
		private EventDispatcher eventDispatcher;
		private Control m_parent;
		private static bool m_disposed = false;

		#endregion

		#region Constructors
		
		#region Prive Constructors

    /// <summary>
    /// The dispatcher is created with the manager, since LocalService subscribes through it.
    /// </summary>
    private Manager(IntPtr handle)
		{
			Toolkit.PullExceptions(handle);
			this.nativeManager = handle;
			this.eventDispatcher = new EventDispatcher(Manager_GetEventDispatcher(nativeManager));
		}

		
		#endregion Private Constructors
											  
		#endregion Constructors


		#region Internal Structures

		internal EventDispatcher EventDispatcher
		{
			get
			{
				return eventDispatcher;
			}
		}

    #endregion Internal Structures


    #region Public Static Methods

		/// <summary>
		/// Returns the singleton without creating it.
		/// </summary>
		/// <returns>The singleton Manager class, or null if it has not been created.</returns>
		internal static Manager InternalGetManager()
		{
			return manager;
		}


		/// <summary>
		/// <br>Retrieves the singleton of the Manager class.</br>
		/// <br>The Manager class is the first method that the end-user application must call (the others requiring a Manager parameter of some sort).</br>
		/// </summary>
		/// <returns>The singleton Manager class.</returns>
		public static Manager GetManager()
		{		
			if (manager == null)
			{
				// Double-checked locking: the inner test stops two threads that both saw null from
				// creating two native managers.
				lock (typeof (Manager))
				{	
					if (manager == null)
					{					
						IntPtr handle = IntPtr.Zero;
						try 
						{
							// A missing DLL makes the P/Invoke call throw, which is reported as
							// not installed.
							handle = Manager_Create();
						} 
						catch (Exception) 
						{
							throw new Exception("BlueTools.dll not installed. Please visit privitix.example/bluetools for more info");	
						}            

						// A zero handle means creation failed; the load error message is the only
						// detail the native side offers.
						if (handle == IntPtr.Zero)
						{
							// Try to fetch an error message from the native side
							IntPtr messageBstr = Manager_GetLoadErrorMessage();
							if (messageBstr == IntPtr.Zero)
							{
								// Failed to allocate a native manager instance, and no error message was returned from Manager_GetLoadErrorMessage()
								throw new ApplicationException("Failed to load bluetooth driver!");
								
							}
							string message = Toolkit.BstrToString(messageBstr);
							throw new ApplicationException(message);
						}
		
						// Even a non-zero handle may carry an error.
						Toolkit.PullExceptions(handle);
						manager = new Manager(handle);
					}
				}
			}
			return manager;
		}

		/// <summary>
		/// The networks available to the Bluetooth device (each network is a Bluetooth stick, physical or logical).
		/// </summary>
		public Network[] Networks
		{
			get 
			{
				m_check_disposed();		
				IntPtr net = Manager_GetNetworks(this.nativeManager);
				
				Toolkit.PullExceptions(this.nativeManager);
				
				int count = NetworkList_GetCount(net);
				Network[] networks = new Network[count];
						
				// Each Network wraps a handle obtained from the list before the list is destroyed.
				for (int i = 0; i < networks.Length; i++)
					networks[i] = new Network(NetworkList_Get(net, i));
						

				// Remove the temporary network object
				NetworkList_Destroy(net);
				return networks;
			}
		}

		/// <summary>
		/// <br>Disposes of the BlueTools toolkit. You should always call the Dispose methods before your application is destroyed.</br>
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
		}

		/// <summary>
		/// <br>The main Dispose call (the public version in turn just calls this function with Disposing == true). </br>
		/// <br></br><br>The shutdown of the event dispatcher and the native manager runs on a separate thread.</br>
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{		
			// The flag is set before the thread starts, so a second Dispose call does nothing and
			// accessors fail at once.
			if (!m_disposed)
			{
				m_disposed = true;
				// Shutdown runs on its own thread, so Dispose returns before the native manager is
				// destroyed.
				new Thread(new ThreadStart(ShutdownProc)).Start();			
			}
		}

		private void ShutdownProc()
		{
			// Dispose fires an event, we must stop the event dispatcher before killing the manager.
			eventDispatcher.Dispose();
			Manager_Destroy(this.nativeManager);
		}
		
		private void m_check_disposed() 
		{
			if (m_disposed) 
				throw new Exception("Manager disposed! Cannot be called after Manager.Dispose() has been called.");
		}

		internal static bool IsDisposed
		{ 
			get 
			{ 
				return m_disposed; 
			} 
		}

		/// <summary>
		/// The windows control parent.
		/// </summary>
		public Control Parent
		{
			get 
			{
				return m_parent;
			}
			set
			{
				m_parent = value;				
				// The dispatcher receives the control too, for raising events on the UI thread.
				eventDispatcher.Parent = m_parent;
			}
		}
		#endregion

		#region Public_Properties 


		/// <summary>
		/// Specifies the security policy to use when communicating with remote clients. Use this method before advertising a service.
		/// </summary>
		public SecurityPolicy SecurityPolicy
		{
			get 
			{
				m_check_disposed();
				return (SecurityPolicy) Manager_GetSecurityPolicy(this.nativeManager);
			}
			set 
			{
	
				m_check_disposed();
				Manager_SetSecurityPolicy(this.nativeManager, (int) value);
			}
		}

		/// <summary>
		/// Lets you change the active stack at runtime. Only one stack is active at a time. You must restart BlueTools after changing the stack.
		/// </summary>
		public static StackID StackID
		{
			get 
			{			
				// Works without a manager; only checks disposal when one exists.
				if (manager != null)
					manager.m_check_disposed();
				
				return (StackID) Manager_GetStackID();
			}
			set 
			{
				if (manager != null)
					manager.m_check_disposed();

				// Takes effect only after BlueTools is restarted.
				Manager_SetStackID((int) value);
			}
		}

		/// <summary>
		/// Returns the BlueTools version number.
		/// </summary>
		public static Version BlueToolsVersion
		{
			get 
			{
				int major = 0, minor = 0, revision = 0, build = 0;
				Manager_GetBlueToolsVersion(out major, out minor, out revision, out build);

				return new Version(major, minor, revision, build);
			}
		}

		/// <summary>
		/// Boolean indicating whether or not to automatically power on the radio when a local service is advertised.
		/// </summary>
		public bool AutoPowerOn
		{
			get 
			{
				m_check_disposed();
				// Any non-zero native value counts as on.
				return (Manager_GetAutoPowerOn(this.nativeManager) == 0) ? false : true;
			}
			set 
			{
				m_check_disposed();
				Manager_SetAutoPowerOn(this.nativeManager, value ? 1 : 0);
				Toolkit.PullExceptions(this.nativeManager);
			}
		}
		#endregion Public_Properties
	}
}
