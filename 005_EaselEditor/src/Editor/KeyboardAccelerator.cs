using System;
using System.Collections;
using System.Windows.Forms;

namespace EaselEditor.Editor
{
	/// <summary>
	/// The editor's shortcut keys: each key combination runs its handler when the main form
	/// passes it the key.
	/// </summary>
	public class KeyboardAccelerator
	{
		private readonly Hashtable _accelerators = new Hashtable();

		public void AddAccelerator(Keys keys, EventHandler handler)
		{
			_accelerators[keys] = handler;
		}

		/// <summary>
		/// Runs the handler of the key and returns true; a key with no handler returns false.
		/// </summary>
		public bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			EventHandler handler = _accelerators[keyData] as EventHandler;
			if (handler == null)
			{
				return false;
			}
			handler(this, EventArgs.Empty);
			return true;
		}
	}
}
