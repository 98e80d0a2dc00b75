using System;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.EditorLib;
using EaselEditor.Forms;

namespace EaselEditor.Editor
{
	/// <summary>
	/// Finds the objects whose content files are missing and lists them in the missing files
	/// window, where each can be replaced.
	/// </summary>
	public class ScriptProblems
	{
		private readonly Form _mainForm;
		private MissingFilesForm _missingFilesForm;

		public ScriptProblems(Form mainForm)
		{
			_mainForm = mainForm;
		}

		/// <summary>
		/// Shows the missing files window when files are missing. Quiet (on load) says nothing
		/// when none are; otherwise the user is told so. Returns true when nothing is missing.
		/// </summary>
		public bool CheckRequiredFiles(bool quiet, Mediascape scape)
		{
			if (scape == null)
			{
				return true;
			}

			IFileBased[] missing = new ScriptFilesManager().MissingFiles;
			if (missing.Length == 0)
			{
				if (!quiet)
				{
					MessageBoxEx.Show("Check for Missing Files", "No files are missing from this mediascape", MessageBoxEx.Images.Info, _mainForm);
				}
				return true;
			}

			if (_missingFilesForm == null)
			{
				_missingFilesForm = new MissingFilesForm();
				_missingFilesForm.Owner = _mainForm;
				_missingFilesForm.RefreshClicked += delegate { _missingFilesForm.MissingFiles = new ScriptFilesManager().MissingFiles; };
			}
			_missingFilesForm.MissingFiles = missing;
			_missingFilesForm.Show();
			return false;
		}
	}
}
