// Stand-in for the Dotnetrix TabControlEX and TabPageEX (Dotnetrix.Controls): the stock TabControl,
// drawing its own tabs in the tab and selected-tab colours, the selected tab's text in
// SelectedTabFontStyle; only the members EaselEditor (005) and EaselEmulator (006) use.
using System.Drawing;
using System.Windows.Forms;

namespace Dotnetrix.Controls
{
    /// <summary>How the tabs are drawn: Gray fills every tab, Docked draws flat tabs.</summary>
    public enum TabAppearanceEX { Docked, Gray }

    public class TabControlEX : TabControl
    {
        private Color _tabColor = SystemColors.Control;
        private Color _selectedTabColor = SystemColors.Window;
        private FontStyle _selectedTabFontStyle = FontStyle.Regular;
        private TabAppearanceEX _appearance = TabAppearanceEX.Docked;

        public TabControlEX()
        {
            DrawMode = TabDrawMode.OwnerDrawFixed;
        }

        public new TabAppearanceEX Appearance
        {
            get { return _appearance; }
            set { _appearance = value; Invalidate(); }
        }

        public Color TabColor
        {
            get { return _tabColor; }
            set { _tabColor = value; Invalidate(); }
        }

        public Color SelectedTabColor
        {
            get { return _selectedTabColor; }
            set { _selectedTabColor = value; Invalidate(); }
        }

        public FontStyle SelectedTabFontStyle
        {
            get { return _selectedTabFontStyle; }
            set { _selectedTabFontStyle = value; Invalidate(); }
        }

        /// <summary>Owner drawing is always used here, so visual styles change nothing.</summary>
        public bool UseVisualStyles { get; set; }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= TabPages.Count)
                return;
            TabPage page = TabPages[e.Index];
            bool selected = e.Index == SelectedIndex;
            using (Brush back = new SolidBrush(selected ? _selectedTabColor : _tabColor))
                e.Graphics.FillRectangle(back, e.Bounds);
            Rectangle text = e.Bounds;
            if (ImageList != null && page.ImageIndex >= 0 && page.ImageIndex < ImageList.Images.Count)
            {
                ImageList.Draw(e.Graphics, text.X + 3, text.Y + (text.Height - ImageList.ImageSize.Height) / 2, page.ImageIndex);
                text.X += ImageList.ImageSize.Width + 3;
                text.Width -= ImageList.ImageSize.Width + 3;
            }
            using (Font font = new Font(Font, selected ? _selectedTabFontStyle : FontStyle.Regular))
                TextRenderer.DrawText(e.Graphics, page.Text, font, text, ForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    public class TabPageEX : TabPage
    {
        public TabPageEX()
        {
        }

        public TabPageEX(string text) : base(text)
        {
        }
    }
}
