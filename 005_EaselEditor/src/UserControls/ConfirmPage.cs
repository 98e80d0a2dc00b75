/*
 * Shows, read-only, the code the event wizard will add to each handler, and marks itself as the
 * wizard's finish page.
 */
using System;
using System.Text;
using System.Windows.Forms;
using EaselEditor.Forms;
using Gui.Wizard;

namespace EaselEditor.UserControls
{
	/// <summary>
	/// The event wizard's last page: the code each handler will get.
	/// </summary>
	public class ConfirmPage : WizardPage
	{
		private readonly Header _header = new Header();
		private readonly TextBox _code = new TextBox();

		public ConfirmPage()
		{
			IsFinishPage = true;
			_header.Dock = DockStyle.Top;
			_header.Title = "Confirm";
			_header.Description = "Press Finish to add this code to the events";
			_code.Dock = DockStyle.Fill;
			_code.Multiline = true;
			_code.ReadOnly = true;
			_code.ScrollBars = ScrollBars.Both;
			// The code box is added before the header; the last-added control docks first, so the
			// header takes the top and the box fills the rest.
			Controls.Add(_code);
			Controls.Add(_header);
		}

		public EventWizardForm.NewCodeInfo[] Results
		{
			set
			{
				StringBuilder text = new StringBuilder();
				foreach (EventWizardForm.NewCodeInfo info in value)
				{
					text.AppendFormat("{0}:\r\n    {1}\r\n", info.Handler.Name, info.NewCode);
				}
				// An empty array shows a notice instead of blank text; otherwise each handler's
				// name is followed by its code on an indented line.
				_code.Text = value.Length == 0 ? "Nothing is added: no event was given an action." : text.ToString();
			}
		}
	}
}
