using System.Threading;
using System.Windows.Forms;

namespace GartaFen.Core.Hardware
{
	/// <summary>
	/// The control (usually the main form) whose thread runs script actions, and that thread.
	/// </summary>
	public class MainThreadControl
	{
		private static MainThreadControl _instance = new MainThreadControl();
		private Control _control;
		private Thread _mainThread;

		public static MainThreadControl Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Setting the control also records the setting thread as the main thread.
		/// </summary>
		public Control Control
		{
			get { return _control; }
			set
			{
				_control = value;
				_mainThread = Thread.CurrentThread;
			}
		}

		public Thread MainThread
		{
			get { return _mainThread; }
		}
	}
}
