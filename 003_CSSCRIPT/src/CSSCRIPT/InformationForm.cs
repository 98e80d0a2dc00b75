using System.Windows.Forms;
using System.Drawing;

namespace CSSCRIPT
{
  //
  // Form for display warnings and errors
  //
  public class InformationForm : Form
  {
    // Label to input label text
    public Label labelText;
    // Input output
    public TextBox textboxError;
    // Button
    public  Button b;

    /// <summary>
    /// Fixed-size, always-on-top dialog with a caption label and a scrollable, non-wrapping text
    /// box for long error listings.
    /// </summary>
    public InformationForm()
    {
      this.ClientSize         = new Size(320, 240);
      this.FormBorderStyle    = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.BackColor          = System.Drawing.SystemColors.ControlLightLight;
      this.MaximizeBox        = false;
      this.MinimizeBox        = false;
      this.TopMost            = true;

      this.labelText          = new System.Windows.Forms.Label();
      this.textboxError       = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      
      //labelText         
      this.labelText.Location = new System.Drawing.Point(5, 0);
      this.labelText.Name     = "labelText";
      this.labelText.Size     = new System.Drawing.Size(150, 20);

      // textBoxError
      this.textboxError.Location  = new System.Drawing.Point(5, 20);
      this.textboxError.Name      = "textboxError";
      this.textboxError.Size      = new System.Drawing.Size(310, 215);
      this.textboxError.WordWrap  = false;
      this.textboxError.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.textboxError.Multiline = true;
      
      // add controls to form
      this.Controls.Add(this.labelText);
      this.Controls.Add(this.textboxError);
      this.ResumeLayout();
      // Uses the outer Width and Height, which include the border and are larger than the 320x240
      // client area.
      CenterScreen(this);
      
    }

    /// <summary>
    /// Centres on the primary screen's full bounds, taskbar included. A 1920x1080 screen and a
    /// 336x279 form give Left 792 and Top 400.
    /// </summary>
    private void CenterScreen(Form frm)
    {
        int iFormWidth = frm.Width;
        int iFormHeight = frm.Height;

        Screen primScreen = Screen.PrimaryScreen;
        int iScreenHeight;
        int iScreenWidth = primScreen.Bounds.Width;
        iScreenHeight = primScreen.Bounds.Height;

        frm.Left = (iScreenWidth - iFormWidth) / 2;
        frm.Top = (iScreenHeight - iFormHeight) / 2;
    }
  }
}
