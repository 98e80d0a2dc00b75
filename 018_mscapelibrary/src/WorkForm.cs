using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.EditorLib;

namespace mscapelibrary
{
    /// <summary>
    /// A small window that shows a status line while its work runs on a pool thread, and closes
    /// itself when the work ends; a failure is shown in a message.
    /// </summary>
    public abstract class WorkForm : GradientForm
    {
        private Label _uiStatus = new Label();

        protected WorkForm(string title)
        {
            Text = title;
            ClientSize = new Size(360, 60);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            _uiStatus.Dock = DockStyle.Fill;
            _uiStatus.BackColor = Color.Transparent;
            _uiStatus.TextAlign = ContentAlignment.MiddleCenter;
            _uiStatus.AutoEllipsis = true;
            Controls.Add(_uiStatus);
            Load += delegate { ThreadPool.QueueUserWorkItem(Thread_Work); };
        }

        /// <summary>
        /// The work, run on a pool thread.
        /// </summary>
        protected abstract void Work();

        protected void SetStatus(string text)
        {
            BeginInvoke((MethodInvoker)delegate { _uiStatus.Text = text; });
        }

        private void Thread_Work(object state)
        {
            try
            {
                Work();
            }
            catch (Exception ex)
            {
                Tracer.Error("{0} failed. {1}", Text, ex.Message);
                mscapelibrary.Forms.MessageBox.Show(ex.Message, Text);
            }
            BeginInvoke((MethodInvoker)Close);
        }
    }
}
