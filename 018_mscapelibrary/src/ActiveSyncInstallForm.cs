/*
 * Builds a fixed-size dialog in code, with no designer file, that tells the user the device's
 * synchronisation software was not found and must be installed before the library can reach the
 * device.
 */
using System.Drawing;
using System.Windows.Forms;
using GartaFen.EditorLib;

namespace mscapelibrary
{
    /// <summary>
    /// Tells what the device needs: the synchronisation software (ActiveSync, or Windows Mobile
    /// Device Center) through which the library reaches it.
    /// </summary>
    public class ActiveSyncInstallForm : GradientForm
    {
        public ActiveSyncInstallForm()
        {
            Label text = new Label();
            // The localised ActiveSyncNotFound string heads the message; the full stop and the
            // advice after it are fixed English text.
            text.Text = Properties.Strings.ActiveSyncNotFound + ".\r\n\r\nThe library reaches your device through its " +
                "synchronisation software: ActiveSync on Windows XP, Windows Mobile Device Center on later Windows. " +
                "Install it, connect the device, then start the library again.";
            text.BackColor = Color.Transparent;
            text.SetBounds(12, 12, 336, 96);
            Button close = new Button();
            close.Text = Properties.Strings.Close;
            close.SetBounds(273, 112, 75, 24);
            // The button sets no DialogResult, so when the form is shown with ShowDialog, closing
            // it this way returns Cancel.
            close.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { text, close });
            Text = Properties.Strings.AppName;
            ClientSize = new Size(360, 148);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
        }
    }
}
