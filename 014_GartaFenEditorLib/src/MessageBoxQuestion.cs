using System;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.Core;

namespace GartaFen.EditorLib
{
	/// <summary>
	/// Asks a question with two or three buttons of the caller's wording, in the style of
	/// MessageBoxEx, and tells which button was pressed. Closing the window counts as the last
	/// button, the one that cancels.
	/// </summary>
	public class MessageBoxQuestion : GradientForm
	{
		public enum ButtonPressed
		{
			Button1,
			Button2,
			Button3
		}

		private ButtonPressed _pressed;

		private MessageBoxQuestion(string text, string[] buttonTexts)
		{
			Label uiText = new Label();
			uiText.Text = text;
			uiText.BackColor = Color.Transparent;
			uiText.Location = new Point(56, 12);
			uiText.Size = new Size(100 * buttonTexts.Length + 16, 72);
			PictureBox uiImage = new PictureBox();
			uiImage.Image = SystemIcons.Question.ToBitmap();
			uiImage.BackColor = Color.Transparent;
			uiImage.Location = new Point(12, 12);
			uiImage.Size = new Size(32, 32);
			Controls.Add(uiImage);
			Controls.Add(uiText);
			for (int i = 0; i < buttonTexts.Length; i++)
			{
				Button button = new Button();
				button.Text = buttonTexts[i];
				button.Tag = (ButtonPressed)i;
				button.Size = new Size(94, 24);
				button.Location = new Point(56 + 100 * i, 92);
				button.Click += new EventHandler(Button_Click);
				Controls.Add(button);
				if (i == 0)
					AcceptButton = button;
			}
			_pressed = (ButtonPressed)(buttonTexts.Length - 1);
			ClientSize = new Size(uiText.Right + 12, 128);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		private void Button_Click(object sender, EventArgs e)
		{
			_pressed = (ButtonPressed)((Button)sender).Tag;
			Close();
		}

		public static ButtonPressed Show(string text, string button1Text, string button2Text, Form ownerForm)
		{
			return Ask(text, new string[] { button1Text, button2Text }, ownerForm);
		}

		public static ButtonPressed Show(string text, string button1Text, string button2Text, string button3Text, Form ownerForm)
		{
			return Ask(text, new string[] { button1Text, button2Text, button3Text }, ownerForm);
		}

		private static ButtonPressed Ask(string text, string[] buttonTexts, Form ownerForm)
		{
			Tracer.Information("MessageBoxQuestion: {0}", text);
			using (MessageBoxQuestion box = new MessageBoxQuestion(text, buttonTexts))
			{
				box.Text = ownerForm == null ? string.Empty : ownerForm.Text;
				box.ShowDialog(ownerForm);
				return box._pressed;
			}
		}
	}
}
