using System;
using GartaFen.EditorLib;
using GartaFen.EditorLib.Controls;
using System.Drawing;
using GartaFen.Core;

namespace GartaFen.EditorLib
{
    /// <summary>
    /// Contains common settings for a ColorToolbar.
    /// </summary>
    public class ToolbarUtils
    {
        /// <summary>
        /// A new Style is returned on each call, so a caller can change it without affecting other
        /// toolbars.
        /// </summary>
        public static ColorToolbar.Style DefaultStyle
        {
            get
            {
                ColorToolbar.Style style = new ColorToolbar.Style();
                style.BackColor1 = System.Drawing.SystemColors.ControlLightLight;
                style.BackColor2 = System.Drawing.SystemColors.Control;
                return style;
            }
        }

        /// <summary>
        /// This is darker than DefaultStyle.BackColor1, which uses ControlLightLight.
        /// </summary>
        public static Color BackColor1
        {
            get { return System.Drawing.SystemColors.ControlDark;}
        }

        public static Color BackColor2
        {
            get { return System.Drawing.SystemColors.Control; }
        }

        /// <summary>
        /// Builds a 36 pixel tall button with the image on top and the text below. An iconIndex
        /// that doesn't fit the shared ProjectIcons list leaves the button without an image instead
        /// of throwing.
        /// </summary>
        public static ColorToolbar.HoverGradientButton CreateButton(int iconIndex, string text, int width, EventHandler clickHandler, ColorToolbar.Style style)
        {
            ColorToolbar.HoverGradientButton bttn = new ColorToolbar.HoverGradientButton();
            bttn.Text = text;
            try
            {
                bttn.Image = ProjectIcons.Instance.ImageList.Images[iconIndex];
            }
            catch (System.Exception)
            {
            }
            
            bttn.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            bttn.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            bttn.Size = new Size(width, 36);
            bttn.Click += new System.EventHandler(clickHandler);
            bttn.Style = style;
            return bttn;
        }

        public static ColorToolbar.HoverGradientButton CreateButton(Image image, string text, int width, EventHandler clickHandler, ColorToolbar.Style style)
        {
            ColorToolbar.HoverGradientButton bttn = new ColorToolbar.HoverGradientButton();
            bttn.Text = text;
            bttn.Image = image;
            bttn.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            bttn.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            bttn.Size = new Size(width, 36);
            bttn.Click += new System.EventHandler(clickHandler);
            bttn.Style = style;
            return bttn;
        }

        /// <summary>
        /// Builds a label whose text is turned -90 degrees to read vertically. It is 15 pixels wide
        /// and 36 pixels tall to match the button height.
        /// </summary>
        public static OrientedTextLabel CreateSeperator(string text)
        {
            OrientedTextLabel label = new OrientedTextLabel();
            label.Text = text;
            label.RotationAngle = -90;
            label.Width = 15;
            label.Height = 36;
            label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            label.BackColor = Color.Transparent;
            label.ForeColor = ThemedSystemColors.ControlDarkDark;
            return label;
        }
    }
}
