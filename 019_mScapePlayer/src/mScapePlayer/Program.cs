using System;
using System.Windows.Forms;

using GartaFen.Core;
using GartaFen.ClientLib;

// TouchEasel - Main entry point class
// This displays a mScape windowsized for Windows Mobile device touch screens
// Workflow is mScape Main() => mScapePlayer(ctor) => MainForm(ctor) 
// => Client (ctor) = receive Start Messages from Easel

namespace mScapePlayer
{
	internal static class Program
	{
		[MTAThread]
		static void Main(string[] args)
		{
			try { 
				string hostname="";

				bool kiosk = false;

				// "/kiosk" in any position and any letter case turns kiosk mode on; the first
				// other argument is the file.
				foreach(string arg in args)
				{
					if(arg.ToLower() == "/kiosk")
						kiosk = true;
					else if(hostname == "")
						hostname=arg;
				}
				Application.Run(new mScapePlayer(hostname, kiosk));
			} catch (Exception) {
			}
			// This runs even when the player threw an exception, because exceptions are swallowed
			// above.
			EaselEvents.ApplicationExit();
		}
	}
}
