/*
 * Wraps a FolderBrowserForm so it can be used as a CommonDialog. The single form, created with the
 * wrapper, is centred and shown modally each time, and settings and Reset pass straight to it, so
 * values persist between showings until disposal.
 */
using System;
using System.Windows.Forms;

namespace IXSANO
{
    public class FolderBrowserDialog : CommonDialog
    {
        FolderBrowserForm       m_dialog;

        public FolderBrowserDialog() 
        {
            this.m_dialog = new FolderBrowserForm();
        }

        /// <summary>
        /// Hides the base ShowDialog instead of overriding it; the base version still reaches this
        /// code through RunDialog.
        /// </summary>
        new public DialogResult ShowDialog()
        {
            // Centres on the primary screen's working area, whatever the owner: width 1920 and a
            // form width of 400 give Left 760.
            m_dialog.Left = (Screen.PrimaryScreen.WorkingArea.Width  - m_dialog.Width ) / 2;
            m_dialog.Top =  (Screen.PrimaryScreen.WorkingArea.Height - m_dialog.Height) / 2;
            return m_dialog.ShowDialog();
        }

        public override void Reset()
        {
            m_dialog.Reset();
        }

        /// <summary>
        /// The owner handle is ignored, and only OK counts as success.
        /// </summary>
        protected override bool RunDialog(IntPtr hwndOwner)
        {
            return ShowDialog() == DialogResult.OK;
        }

        //--------------------------------------------------------------
        // Properties:

        public string SelectedPath 
        {
            get { return m_dialog.SelectedPath; }
            set { m_dialog.SelectedPath = value; }
        }

        public bool ShowNewFolderButton 
        {
            get { return m_dialog.ShowNewFolderButton; }
            set { m_dialog.ShowNewFolderButton = value; }
        }

        private void Dispose() {
            m_dialog.Dispose();
        }

        protected override void Dispose(bool disposing) {
            if (disposing)
                m_dialog.Dispose();
            base.Dispose(disposing);
        }

    }
}
