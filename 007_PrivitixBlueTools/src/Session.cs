using System;
using System.Runtime.InteropServices;

namespace Privitix.BlueTools
{
	/// <summary>
	/// The BlueTools Session class. Encapsulates a native BlueTools Session
	/// </summary>
	public class Session
	{
        [DllImport("BlueTools.dll")]
		static extern void Session_Destroy(IntPtr nativeSession);
		[DllImport("BlueTools.dll")]
		static extern IntPtr Session_GetLocalService(IntPtr nativeSession);
		[DllImport("BlueTools.dll")]
		static extern IntPtr Session_GetLocalHost(IntPtr nativeSession);
		[DllImport("BlueTools.dll")]
		static extern IntPtr Session_GetRemoteDevice(IntPtr nativeSession);
		[DllImport("BlueTools.dll")]
		static extern IntPtr Session_GetProvider(IntPtr nativeSession);
        [DllImport("BlueTools.dll")]
		static extern void Session_Close(IntPtr nativeSession);
		[DllImport("BlueTools.dll")]
		static extern bool Session_Equals(IntPtr nativeSession, IntPtr other);

		IntPtr nativeSession = IntPtr.Zero; 
		
		LocalService localService;
		Server localHost;

		/// <summary>
		/// Errors are pulled before the handle is stored. If this throws, the field stays
		/// IntPtr.Zero and the finalizer passes that to Session_Destroy.
		/// </summary>
		internal Session(IntPtr nativeSession)
		{
            Toolkit.PullExceptions(nativeSession);
            
			this.nativeSession = nativeSession;
		}

		~Session()
		{
			Session_Destroy(nativeSession);
		}

        /// <summary>
        /// Closes the session
        /// </summary>
        public void Close()
        {
            Session_Close(nativeSession);
            Toolkit.PullExceptions(nativeSession);
        }

		/// <summary>
		/// Returns a wrapper for the local service on which the session is based
		/// </summary>
		public LocalService LocalService
		{
			get
			{
				// Double-checked locking creates one LocalService wrapper per session and caches
				// it.
				if (localService == null)
				{
					lock (this)
					{
						if (localService == null)
						{
							localService = new LocalService(Session_GetLocalService(nativeSession));
							Toolkit.PullExceptions(nativeSession);
						}
					}
				}
				return localService;
			}
		}			
		
		/// <summary>
		/// Returns a wrapper for the local host on which the session is based
		/// </summary>
		public Server LocalHost
		{
			get
			{
				if (localHost == null)
				{
					lock (this)
					{
						if (localHost == null)
						{
							localHost = new Server(Session_GetLocalHost(nativeSession));
							Toolkit.PullExceptions(nativeSession);
						}
					}
				}
				return localHost;
			}
		}

		/// <summary>
		/// Returns a wrapper for the remote device with which the session is based
		/// </summary>
		public RemoteDevice RemoteDevice
		{
			get
			{
				// Not cached: every access asks the native session and builds a new RemoteDevice.
				RemoteDevice rd = new RemoteDevice(Session_GetRemoteDevice(nativeSession));
				Toolkit.PullExceptions(nativeSession);
				return rd;
			}
		}

		public System.IO.Stream Stream
		{
			get
			{
				// Each access builds a new stream wrapper over the native provider.
				ServiceStream streamProvider = new ServiceStream(Session_GetProvider(nativeSession));
				Toolkit.PullExceptions(nativeSession);
				return (System.IO.Stream)streamProvider;
			}
		}

		#region Accessors/Mutators
		
		internal IntPtr Handle
		{
			get
			{
				return nativeSession;
			}
		}

		#endregion

		/// <summary>
		/// Only objects of exactly the same runtime type are compared, and the comparison is left
		/// to the native sessions.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj != null && obj.GetType() == this.GetType())
			{
				return Session_Equals(nativeSession, ((Session)obj).Handle);
			}
			else
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			// Reading RemoteDevice and LocalService here makes native calls, which may throw
			// through PullExceptions.
			return RemoteDevice.Address.GetHashCode() ^ LocalService.GetHashCode();
		}

		public override string ToString()
		{
			// Each call builds a new RemoteDevice wrapper through a native call.
			return LocalService.Name + ":" + RemoteDevice.Name;
		}
	}
}
