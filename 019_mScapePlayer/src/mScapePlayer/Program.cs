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

				// The first argument is taken as the host, even when it is "/kiosk".
				if(args.Length>0)
					hostname=args[0];
				
				bool kiosk = false;

				// "/kiosk" in any position and any letter case turns kiosk mode on.
				foreach(string arg in args)
				{
					if(arg.ToLower() == "/kiosk")
						kiosk = true;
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
