using System;
using System.IO;
using System.Collections;
using System.Diagnostics;

using GartaFen.Core;
using GartaFen.Core.Interfaces;

namespace GartaFen.Editor
{
	/// <summary>
	/// Editor methods relating to the scripting engine.
	/// </summary>
	public class EditorUtils
	{
		/// <summary>
		/// Orders script objects by Name. If either argument is not an IScriptObject, they compare
		/// as equal.
		/// </summary>
		public class ScriptObjectComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				IScriptObject xOb = x as IScriptObject;
				IScriptObject yOb = y as IScriptObject;
				if (xOb != null && yOb != null)
				{
					return xOb.Name.CompareTo(yOb.Name);
				}
				return 0;

			}
		}

		/// <summary>
		/// Gives a media file to the Windows Media Player to play.
		/// </summary>
		/// <param name="filename">The filename of the media file.</param>
		public static void PlayInWindowsMediaPlayer(string filename)
		{
			if (!File.Exists(filename))
			{
				Tracer.Error("File '{0}' does not exist, cannot play",filename);
				return;
			}
			try
			{
				string progName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Windows Media Player\\wmplayer.exe");
				// The file name is quoted so a path with spaces reaches the player as one
				// argument. Any launch failure is reported as a missing player.
				Process.Start(progName,"\"" + filename + "\"");
			}
			catch (Exception)
			{
				Tracer.Error("Can't find windows media player.");
			}
		}
	}
}
