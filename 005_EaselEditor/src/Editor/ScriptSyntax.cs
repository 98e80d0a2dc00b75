using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.EditorLib;
using GartaFen.EditorLib.Controls;

namespace EaselEditor.Editor
{
	/// <summary>
	/// Checks the mediascape's handler code with the SyntaxChecker and lists the errors by object,
	/// handler and line in the script errors window; choosing a row shows the error in the events
	/// window, and Check Again checks once more. The events splitter's title tells how many errors
	/// there are.
	/// </summary>
	public class ScriptSyntax
	{
		public delegate void ShowErrorEventHandler(ScriptMessage error);

		public event ShowErrorEventHandler ShowError;
		public event EventHandler CheckAgain;

		private readonly Form _mainForm;
		private readonly ShadedSplitter _splitter;
		private Form _errorsForm;
		private ListView _errorsList;
		private ScriptMessage[] _errors = new ScriptMessage[0];

		public ScriptSyntax(Form mainForm, ShadedSplitter splitter)
		{
			_mainForm = mainForm;
			_splitter = splitter;
		}

		/// <summary>
		/// The errors of the last check, each naming its object, handler and line.
		/// </summary>
		public ScriptMessage[] ErrorsInHandlers
		{
			get { return _errors; }
		}

		/// <summary>
		/// Checks the script. The errors (and warnings) are listed when showErrors is set; a clean
		/// script is reported only when showWhenClean is set.
		/// </summary>
		public SyntaxChecker.SyntaxResult CheckSyntax(bool showWhenClean, bool showErrors, MediascapeManager mediascapeManager, IScriptingEngine engine)
		{
			if (MediascapeManager.Mediascape == null)
			{
				return null;
			}

			SyntaxChecker.SyntaxResult result = new SyntaxChecker().CheckScript(mediascapeManager, engine);
			List<ScriptMessage> errors = new List<ScriptMessage>();
			foreach (ScriptMessage message in result.Messages ?? new ScriptMessage[0])
			{
				if (message.MessageType == ScriptMessage.MessageTypes.Error)
				{
					errors.Add(message);
				}
			}
			_errors = errors.ToArray();
			_splitter.TitleText = _errors.Length == 0 ? "Events" : string.Format("Events - {0} script error{1}", _errors.Length, _errors.Length == 1 ? "" : "s");

			if (result.Result == ScriptMessage.MessageTypes.Ok || result.Messages == null || result.Messages.Length == 0)
			{
				if (_errorsForm != null)
				{
					_errorsForm.Hide();
				}
				if (showWhenClean)
				{
					MessageBoxEx.Show("Check Syntax", "No errors were found in the script", MessageBoxEx.Images.Info, _mainForm);
				}
			}
			else if (showErrors)
			{
				ShowMessages(result.Messages);
			}
			return result;
		}

		private void ShowMessages(ScriptMessage[] messages)
		{
			if (_errorsForm == null)
			{
				_errorsForm = new Form();
				_errorsForm.Text = "Script Errors";
				_errorsForm.Size = new System.Drawing.Size(600, 220);
				_errorsForm.Owner = _mainForm;
				_errorsForm.ShowInTaskbar = false;
				_errorsForm.FormClosing += delegate(object s, FormClosingEventArgs e) { e.Cancel = true; _errorsForm.Hide(); };
				_errorsList = new ListView();
				_errorsList.Dock = DockStyle.Fill;
				_errorsList.View = View.Details;
				_errorsList.FullRowSelect = true;
				foreach (string column in new string[] { "Object", "Event", "Line", "Message" })
				{
					_errorsList.Columns.Add(column, column == "Message" ? 320 : 80);
				}
				_errorsList.ItemActivate += delegate
				{
					if (ShowError != null && _errorsList.SelectedItems.Count > 0)
					{
						ShowError((ScriptMessage)_errorsList.SelectedItems[0].Tag);
					}
				};
				Button again = new Button();
				again.Text = "Check Again";
				again.Dock = DockStyle.Bottom;
				again.Click += delegate { if (CheckAgain != null) CheckAgain(this, EventArgs.Empty); };
				_errorsForm.Controls.Add(_errorsList);
				_errorsForm.Controls.Add(again);
			}

			_errorsList.Items.Clear();
			foreach (ScriptMessage message in messages)
			{
				ListViewItem item = new ListViewItem(new string[] { message.ScriptObjectName, message.HandlerName, message.LineNumber.ToString(), message.Message });
				item.Tag = message;
				_errorsList.Items.Add(item);
			}
			_errorsForm.Show();
		}
	}
}
