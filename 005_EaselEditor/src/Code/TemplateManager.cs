/*
 * Keeps a list of templates found under a chosen folder and copies a chosen template for editing.
 * Assigning TemplateFolder first unpacks each zip archive in that folder into a subfolder named
 * after the archive and deletes the archive. It then scans each immediate subfolder for .msl files
 * and reads each file's script header for its title, author and description. The static
 * CopyTemplate copies a template file into an output folder, reads the header from the copy, and
 * copies the content folder the header names alongside it.
 */
using System;
using GartaFen.Core;
using GartaFen.EditorLib;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;

namespace EaselEditor.Code
{
	public class TemplateManager
	{
		string _templateFolder = string.Empty;
		ArrayList _templates = new ArrayList();

		public class TemplateInfo
		{
			public string TemplateName = "";
			public string TemplateAuthor = "<No Author>";
			public string TemplateDescription = "<No Description>";
			public string TemplatePath = "";
		}

		public TemplateManager()
		{
		}

		public TemplateInfo[] Templates
		{
			// Builds a new array on each call, so changing the returned array leaves the stored
			// list untouched.
			get{ return (TemplateInfo[])_templates.ToArray(typeof(TemplateInfo));}
		}

		public string TemplateFolder
		{
			get{return _templateFolder;}
			set
			{
				if (Directory.Exists(value))
				{
					_templateFolder = value;
					// Extraction must come first so that templates unpacked from archives are
					// picked up by the scan that follows.
					ExtractZippedTemplates();
					ReadTemplates();
				}
				else
				{
					throw(new ArgumentException(string.Format("The Template Folder {0} does not exist.", value)));
				}
			}
		}

		private void ReadTemplates()
		{
			// Starts a fresh list so that assigning the folder again replaces the entries instead
			// of appending to them.
			_templates = new ArrayList();
			string[] subFolders = Directory.GetDirectories(_templateFolder);
			string[] templates;
			TemplateInfo ti;
			foreach(string dir in subFolders)
			{
				templates = Directory.GetFiles(dir, "*.msl");
				foreach (string t in templates)
				{
					ti = new TemplateInfo();
					// This name is only provisional, because ReadTemplateHeader clears it and sets
					// either the header title or a placeholder.
					ti.TemplateName = Path.GetFileNameWithoutExtension(t);
					ti.TemplatePath = t;
					ReadTemplateHeader(ti);
					_templates.Add(ti);
				}
			}
		}

		private void ExtractZippedTemplates()
		{
			string[] zipFiles = Directory.GetFiles(_templateFolder, "*.zip");

			if(zipFiles.Length>0)
			{
				FastZip zipper = new FastZip();
				foreach(string zip in zipFiles)
				{
					try
					{
						// For example, Foo.zip is unpacked into a Foo subfolder of the template
						// folder.
						zipper.ExtractZip(zip,Path.Combine(_templateFolder,Path.GetFileNameWithoutExtension(zip)),"");

						//delete the zip file.
						try
						{
							// The archive is deleted only after a successful extraction, so an
							// archive that fails to unpack stays in place.
							File.Delete(zip);
						}
						catch(Exception )
						{
							Tracer.Error("Couldn't delete zipped template file");
						}
					}
					catch(Exception exc)
					{
						// A failed archive is logged and the loop moves on to the next one.
						Tracer.Error("Extraction of template file {0} failed. Message: {1}",zip,exc.Message);
					}
				}
			}
		}

		private void ReadTemplateHeader(TemplateInfo ti)
		{
			Mediascape.ScriptHeader sh = Mediascape.LoadScriptHeader(ti.TemplatePath);
			// Clearing the fields first means a null header leaves all three fields empty, so each
			// one receives its placeholder.
			ti.TemplateAuthor="";
			ti.TemplateDescription="";
			ti.TemplateName="";

			if(sh!=null)
			{
				ti.TemplateName = sh.Title;
				ti.TemplateAuthor = sh.Authors;
				ti.TemplateDescription = sh.Description;
			}

			// Each empty field gets its placeholder.
			if(ti.TemplateAuthor=="")
				ti.TemplateAuthor = "<no author specified>";
			if(ti.TemplateName=="")
				ti.TemplateName = "<no title specifed>";
			if(ti.TemplateDescription=="")
				ti.TemplateDescription = "<no description specified>";
		}

		public static bool CopyTemplate(string templatePath, string outputFolder, IntPtr mainFormHandle, out string destinationFilename)
		{
			
			if (File.Exists(templatePath))
			{
				string fName = Path.GetFileName(templatePath);
				string path = Path.GetDirectoryName(templatePath);
				string temporaryDir = outputFolder;
				
				destinationFilename = Path.Combine(temporaryDir,fName);

				//put the template in the temporary file
				try
				{
					// An existing file with the same name in the output folder is overwritten.
					File.Copy(templatePath, destinationFilename, true);
				}
				catch(Exception exc)
				{
					Tracer.Error("Opening Template File failed. There was a problem copying the template file to the temporary directory. Message: {0}", exc.Message);
					return false;
				}
				

				//load the template as a script file.
				Mediascape.ScriptHeader sh = Mediascape.LoadScriptHeader(destinationFilename);

				if (sh!=null)
				{
					string contentLocation = sh.ContentFolder;
					// The header's content path is taken relative to the original template's
					// directory and copied to the same relative path under outputFolder. For
					// example, C:\T\A\x.msl with the content folder "media" copies C:\T\A\media to
					// outputFolder\media.
					string fullContentLocation = Path.Combine(path,contentLocation);
					string fullCopyContentLocation = Path.Combine(temporaryDir,contentLocation);

					// When the header names no content folder, or the folder does not exist, the
					// copy is skipped and the method still returns true.
					if(contentLocation!="" && Directory.Exists(fullContentLocation) )
					{
						ShellFileAction sfa = new ShellFileAction(mainFormHandle);

						//copy all of the files from the content folder in the template folder
						// to the copy content folder.
						ShellFileAction.FolderActionResult rVal  = sfa.CopyDeleteMoveFolder(
							fullContentLocation, 
							fullCopyContentLocation, 
							GartaFen.EditorLib.SHFileOperationWrapper.FO_Func.FO_COPY,
							false);

						// Errors from the folder copy are only logged, and the method still
						// returns true.
						if(rVal.ErrorMessages.Length>0)
						{
							string errors = "";
							foreach(string err in rVal.ErrorMessages)
							{
								errors+=err+"\r\n";
							}

							Tracer.Error("Copying the template's content files failed");
							
						}
						

					}
				}
				else
				{
					// When this returns false, the copied file stays in the output folder and
					// destinationFilename still points to it.
					Tracer.Error("Loading the script header failed, can't copy over content files from the template");
					return false;
				}

				
			}
			else
			{
				// The out parameter has to be assigned on every path before the method returns.
				destinationFilename=String.Empty;
				return false;
			}

			return true;
		}
	}
}
