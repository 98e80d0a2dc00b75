using System;
using System.Windows.Forms;
using System.Drawing;
using GartaFen.Core;

namespace GartaFen.EditorLib
{
	/// <summary>
	/// Class with a static method for displaying a MessageBox with built-in design in Easel.
	/// </summary>
	public class MessageBoxEx
	{
		public enum Images
		{
			Cross,
			Cog,
			Star,
			Publish,
			Warning,
			Stop,
			Info,
			Sync,
            Document
		}

		/// <summary>
		/// A single window instance is shared by every call, so a second Show replaces the title,
		/// text and image of a box that is still open.
		/// </summary>
		private static MessageBoxExInt _messageBox;

		/// <summary>
		/// Show MessageBox with specified Title, text, image and the ownerForm.
		/// If the ownerForm is not null, the MessageBox will be show in the middle of it. 
		/// </summary>
		public static void Show(string titleText, string text, Images image, Form ownerForm)
		{
			Tracer.Information("MessageBoxEx: {0}: {1}", titleText, text);

			if (_messageBox == null)
			{
				_messageBox = new MessageBoxExInt();
			}

			// set Title and Text
			_messageBox.Title = titleText;
			_messageBox.Text = text;

			// set Image
			_messageBox.Image = image;

			// an ownerForm that is itself a MessageBox is ignored
			if (ownerForm is MessageBoxExInt)
			{
				ownerForm = null;
			}
			else
			{
				try
				{
					// When the owner is itself a message box this is skipped, so the owner left
					// over from the previous call stays in place.
					_messageBox.Owner = ownerForm;
				}
				catch (Exception e)
				{
					Tracer.Error("Error when setting owner of MessageBox. {0}", e.Message);
				}
			}

			if (ownerForm != null)
			{
				Rectangle rect = ownerForm.RectangleToScreen(ownerForm.ClientRectangle);

				Point middle = new Point(rect.X + (rect.Width/2), rect.Y + (rect.Height/2));
				// Example: a client area at screen 100,100 sized 800x600 has its centre at
				// 500,400, so a 300x200 box is placed at 350,300.
				middle.X = middle.X - (_messageBox.Size.Width/2);
				middle.Y = middle.Y - (_messageBox.Size.Height/2);

				_messageBox.Location = new Point(middle.X, middle.Y);

				_messageBox.Show();
			}
			else
			{
				_messageBox.Show();
			}
		}
	}
}
