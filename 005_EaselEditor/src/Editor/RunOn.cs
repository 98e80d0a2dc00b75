using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.EditorLib;

namespace EaselEditor.Editor
{
	/// <summary>
	/// Runs the mediascape: on this computer in the emulator (mscape tester), or on the mobile
	/// device in the player after copying it there.
	/// </summary>
	public class RunOn
	{
		/// <summary>
		/// Saves a temporary copy beside the mediascape (so its content folder is found) and starts
		/// the emulator on it; the emulator deletes the copy once loaded ("temporaryfile").
		/// </summary>
		public bool PC(Mediascape scape, string pathToEmulator, Form mainForm, string emulatorConfigFile)
		{
			if (!File.Exists(pathToEmulator))
			{
				MessageBoxEx.Show("Can't Run on Computer", string.Format("mscape tester can't be found at {0} - reinstalling should fix this problem", pathToEmulator), MessageBoxEx.Images.Cross, mainForm);
				return false;
			}

			string copy = Path.Combine(MediascapeManager.ProjectDirectory, string.Format("~{0}.msl", MediascapeManager.ScriptName));
			try
			{
				Persistence.Save(copy, scape);
				ProcessStartInfo start = new ProcessStartInfo(pathToEmulator, string.Format("\"{0}\" \"{1}\" temporaryfile", copy, emulatorConfigFile));
				start.UseShellExecute = false;
				start.WorkingDirectory = Path.GetDirectoryName(pathToEmulator);
				Process.Start(start);
				return true;
			}
			catch (Exception e)
			{
				MessageBoxEx.Show("Can't Run on Computer", e.Message, MessageBoxEx.Images.Cross, mainForm);
				return false;
			}
		}

		/// <summary>
		/// Copies the mediascape to the device as Save to PDA does, then starts the player there on
		/// the copied file.
		/// </summary>
		public bool MobileDevice(Mediascape scape, ref string publishPath, Form mainForm, CopyTo copyTo)
		{
			if (!copyTo.MobileDevice(scape, mainForm, true, ref publishPath))
			{
				return false;
			}

			string player = EaselEditorForm.ConfigFiles.EditorSettings.RemoteClientExecutablePath;
			try
			{
				using (OpenNETCF.Desktop.Communication.RAPI api = new OpenNETCF.Desktop.Communication.RAPI())
				{
					api.Connect();
					api.CreateProcess(player, string.Format("\"{0}\\{1}.msl\"", publishPath.TrimEnd('\\'), MediascapeManager.ScriptName));
				}
				return true;
			}
			catch (Exception e)
			{
				MessageBoxEx.Show("Can't Run on Mobile Device", string.Format("The player {0} could not be started. {1}", player, e.Message), MessageBoxEx.Images.Cross, mainForm);
				return false;
			}
		}
	}
}
