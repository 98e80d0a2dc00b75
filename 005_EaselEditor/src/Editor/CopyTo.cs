using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;

using GartaFen.Core;
using GartaFen.Core.Utils;
using GartaFen.EditorLib;
using GartaFen.EditorLib.ActiveSync;
using GartaFen.EditorLib.FileManagement;
using EaselEditor.Forms;

namespace EaselEditor.Editor
{
	#region CopyTo

	/// <summary>
	/// Class for copying to a device or a Zip file
	/// </summary>
	public class CopyTo
	{		
		/// <summary>
		/// Remembers the device folder chosen in MobileDevice. Zip never reads or writes it.
		/// </summary>
		private string _selectedFolder="";

		/// <summary>
		/// Packs the project into a .msz archive the user picks. Returns false on every path, so
		/// callers cannot tell a finished zip from a cancelled dialog.
		/// </summary>
		public bool Zip( Mediascape scape, Form mainForm )
		{
			SaveFileDialog saveDlg = new SaveFileDialog();
			saveDlg.Filter = "MSZ files (*.msz)|*.msz";
			saveDlg.Title = "Save Compressed Mediascape File as..";

			if ( saveDlg.ShowDialog() == DialogResult.OK )
			{
				BusyForm bForm = new BusyForm();
				bForm.Owner = mainForm;
				bForm.Text = "Copying Files..";
				bForm.Show();
				Application.DoEvents();

				// The staging folder is cleared before use, so files left from an earlier run
				// never reach the archive.
				using ( TemporaryFolder temp = new TemporaryFolder( Path.Combine(FileUtils.TemporaryFolder, "Zipped") ) )
				{
					// check and if the folder exists, clear it to be sure..
					if ( Directory.Exists( temp.FolderPath ) )
					{
						try
						{
							Directory.Delete( temp.FolderPath, true );
						}
						catch ( Exception e )
						{
							// Any failure while deleting the old staging folder comes back as an
							// IOException, so callers only need to handle that one type.
							throw new IOException("Can't create the temporary output folder. Message: " + e.Message);
						}
					}
						
					// create the directory
					try
					{
						Directory.CreateDirectory( temp.FolderPath );
					}
					catch (IOException ie)
					{
						throw new IOException("Can't create the temporary output folder. Message: " + ie.Message);
					}
			
					// scriptFilename might include the .mscape extension.
					string scriptFilename;
					
					// if it is a template, we can't give the script filename as content  "filename.msl" since it might not be correct for the user's needs. 
					// Copy it in with the user's specified filename instead.
					if ( !MediascapeManager.ScriptIsTemplate )
						scriptFilename = Path.GetFileName(MediascapeManager.ScriptFilename); // this already has a .mscape, while mediascape.name doesn't 
					else
						scriptFilename = string.Format("{0}.msl", Path.GetFileNameWithoutExtension(saveDlg.FileName));
						
					// Do the copying, zipping and removing temporary files..
					ScriptFilesManager.CopyTo( 
						scape, 
						scape.Header.ContentFolder,
						scape.Header.ContentFolder,
						scriptFilename,
						MediascapeManager.ProjectDirectory,
						temp.FolderPath,
						mainForm.Handle,
						false,
						false );
				
					// Show the 'Copying' dialog 
					bForm.Hide();
					// Modal, so the staging folder is not disposed while the zipping form still
					// reads from it.
					new ZippingProjectForm( saveDlg.FileName, temp.FolderPath ){ Owner = mainForm }.ShowDialog();
				}
			}
			return false;
		}

		/// <summary>
		/// Copies the project to a handheld over RAPI. defaultPublishPath is updated only after the
		/// copy form has run; it stays unchanged when the device software is missing, the folder
		/// dialog is cancelled or the version check is declined.
		/// </summary>
		public bool MobileDevice( Mediascape scape, Form mainForm, bool closeOnSuccess, ref string defaultPublishPath )
		{
			OpenNETCF.Desktop.Communication.RAPI api;
			// try to get the API, checking that it exists
			try
			{
				// The constructor throws when the desktop sync software is absent; that case is
				// reported and ends the copy.
				api = new OpenNETCF.Desktop.Communication.RAPI();
			}
			catch (Exception)
			{
				MessageBoxEx.Show("Error", "Mobile device synchronization software not found. Please install ActiveSync (Windows XP) or Mobile Device Center (Vista).", MessageBoxEx.Images.Warning, GuiUtils.MainForm ); 
				return false;
			}
	
			// Show the dialog to get the destination directory on the device.
			_selectedFolder = defaultPublishPath;
			DeviceDestinationDirectoryForm requestDevice = new DeviceDestinationDirectoryForm( api );
			requestDevice.DestinationDirectory = _selectedFolder;

			// The version check runs only after the folder dialog returns OK, so a cancelled
			// dialog never shows a version warning.
			if ( requestDevice.ShowDialog() == DialogResult.OK && PerformVersionComparision() )
			{
				_selectedFolder = requestDevice.DestinationDirectory;

				// Reference:
				// @"obj    <--  The temporary directory to copy to (called  temp)
				//		|
				//		|	
				//		--ScriptName                          <-- scriptDir
				//              |
				//	            ---    ScriptName.msl     <-- mslPath, from Save()
				//              |                   
				//              --      contentFolder      <-- project_ContentDir, must be first-level below [root] in the script path (in case device can only accept one level)
				//                          |
				//                          -- other files  <-- scriptDir / projContentDir. 
				// "
				// Destination directory on the device. This is the same as on the editing PC.
				using ( TemporaryFolder temp = new TemporaryFolder( Path.Combine(FileUtils.TemporaryFolder, "TempCopyToMobileDevice") ) )
				{
					// On the device the script is always named after the script name with .msl,
					// unlike Zip, which may keep the stored file name.
					string scriptFilename = string.Format("{0}.msl", MediascapeManager.ScriptName );
					string scriptPath     = Path.Combine( temp.FolderPath, scriptFilename );
					string mediascapeDir  = Path.Combine( MediascapeManager.Mediascape.ProjectDirectory, MediascapeManager.Mediascape.Header.ContentFolder );
				
					// destination directory must be created by CopyFilesTo. Otherwise whereever it is copied, it will be called "content".
					string dest = _selectedFolder;
				
					try
					{
						// A failure here is only traced. Save then fails on the missing folder
						// instead.
						Directory.CreateDirectory(Path.GetDirectoryName(scriptPath));
					}
					catch(IOException ie)
					{
						Tracer.Error( string.Format("Couldn't create the temporary directory for Copying to Mobile Device. Message:{0}", ie.Message) );
					}

					// The script is saved fresh into the staging folder, so the device gets the
					// in-memory state rather than the last file on disk.
					Persistence.Save( scriptPath, scape );

					ArrayList files = new ArrayList();
					// The script goes first in the list, at the destination root. Each content
					// file keeps its path relative to the project directory under dest.
					files.Add( new BaseScriptCopier.ProjectFile( scriptPath, Path.Combine(dest, scriptFilename) ) );
					ScriptFilesManager manager = new ScriptFilesManager();
					foreach ( string p in manager.AllFilesRelative )
						files.Add( new BaseScriptCopier.ProjectFile( Path.Combine(MediascapeManager.ProjectDirectory,p), Path.Combine(dest,p) ) );

					ToActiveSyncCopier copier = new ToActiveSyncCopier( mainForm );
					BaseScriptCopier.ProjectFilesInfo info = new BaseScriptCopier.ProjectFilesInfo( (BaseScriptCopier.ProjectFile[])files.ToArray(typeof(BaseScriptCopier.ProjectFile)), requestDevice.DestinationDirectory );
				
					GenericCopyForm form = new GenericCopyForm();
					form.Copier = copier;
					form.Files = info;
					form.Description = "Copying files to Mobile Device..";
					form.CloseOnSuccess = closeOnSuccess;
					form.ShowDialog();
					defaultPublishPath = _selectedFolder;
					return form.Success;
				}
			}
			return false;
		}
		
				
		/// <summary>
		/// Returns true when copying should go ahead. An empty version string on either side skips
		/// the check. Example: editor 1.5 and device 1.5.2002 have the same major and minor, so no
		/// prompt is shown.
		/// </summary>
		private bool PerformVersionComparision()
		{
			string title = "";
			string text = "";
			string button2Text = "";
			
			bool copy = true;    // if nothing, return true = copy.
			
			string mobileDeviceMscapeVer = ActiveSyncUtils.GetPlatformVersion();    // e.g. 1.5.2002
			string ourMscapeVer = MediascapeManager.Header.PlatformVersion;        // e.g. 1.5
			if ((mobileDeviceMscapeVer != "") && (ourMscapeVer != ""))
			{
		 		// Version throws on strings it cannot parse, for example a single number with no
		 		// dot, so a malformed version ends the whole copy with an exception.
		 		Version mobile = new Version(mobileDeviceMscapeVer);
		 		Version our = new Version(ourMscapeVer);

				if (our.Major > mobile.Major)
				{
					title = "Copying Warning";
					text = "This mediascape was created using a much newer version of mscape (" + our.ToString() + ") than that on your mobile device (" + mobile.ToString() + "). The mediascape may not work at all - consider upgrading mscape on your mobile device.";
					button2Text = "Copy Anyway";
				}
				else if (our.Major < mobile.Major)
				{
					// you shouldn't be able to open a 1.5 script in a 2.0 editor.
					title = "Copying Warning";
					text = "This mediascape was created using an older version of mscape (" + our.ToString() + ") than that on your mobile device (" + mobile.ToString() + "). Some features of the mediascape may not work correctly.";
					button2Text = "Continue Copying";
				}
				else
				{
					// same major version. can manually force editor to work on an older minor version, 1.x.0:
					
					if (our.Minor < mobile.Minor)
						return true;
					else if (our.Minor > mobile.Minor)
					{
						title = "Copying Warning";
						text = "This mediascape was created using a more recent version of mscape (" + our.ToString() + ") than that on your mobile device (" + mobile.ToString() + "). Some features of the mediascape may not work correctly.";
						button2Text = "Continue Copying";
					}
				}

				// Only the first button counts as consent; Cancel or closing the box stops the
				// copy.
				if ((title != "") && (text != ""))
					copy = (MessageBoxQuestion.Show(text, button2Text, "Cancel", GuiUtils.MainForm) == MessageBoxQuestion.ButtonPressed.Button1);
			}
			else
				copy = true;		// couldn't find the mediascape string, don't block them.
				
			return copy;
		}
	}

	#endregion
} 
