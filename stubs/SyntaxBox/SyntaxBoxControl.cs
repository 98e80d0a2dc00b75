// Stand-in for the Puzzle SyntaxBox editor control (Puzzle.Windows.Forms): one edit view over a
// stock multiline TextBox bound to a SyntaxDocument, with an auto-complete list; only the
// members TextEditor (025) calls. Settings that only change the real control's drawing are kept.
using System;
using System.Drawing;
using System.Windows.Forms;
using Puzzle.SourceCode;
using Puzzle.Windows.Forms.SyntaxBox;

namespace Puzzle.Windows.Forms
{
    public enum BorderStyle { None, FixedSingle, Fixed3D }

    /// <summary>
    /// Text is shown in a plain TextBox with no syntax coloring, unlike the real SyntaxBox control,
    /// which draws the document itself and colors it by language.
    /// </summary>
    public class SyntaxBoxControl : UserControl
    {
        protected EditViewControl _ActiveView;
        private SyntaxDocument document;

        public SyntaxBoxControl()
        {
            _ActiveView = new EditViewControl(this);
            _ActiveView.Dock = DockStyle.Fill;
            Controls.Add(_ActiveView);
            Document = new SyntaxDocument();
        }

        public SyntaxDocument Document
        {
            get { return document; }
            set
            {
                if (document != null)
                    document.Change -= Document_Change;
                document = value;
                _ActiveView.Document = value;
                document.Change += Document_Change;
                Document_Change(this, EventArgs.Empty);
            }
        }

        private void Document_Change(object sender, EventArgs e)
        {
            OnTextChanged(EventArgs.Empty);
        }

        public override string Text
        {
            get { return document == null ? "" : string.Join("\n", document.Lines); }
            set { if (document != null) document.Lines = (value ?? "").Split('\n'); }
        }

        public Caret Caret { get { return _ActiveView.Caret; } }

        /// <summary>Inserts the auto list's selected entry at the caret and closes the list.</summary>
        public virtual void AutoListInsertSelectedText()
        {
            string text = _ActiveView.AutoList.SelectedText;
            if (text == null)
                return;
            TextPoint caret = Caret.Position;
            document.InsertText(text, caret.X, caret.Y);
            AutoListVisible = false;
        }

        public bool AutoListVisible
        {
            get { return _ActiveView.AutoList.Visible; }
            set { _ActiveView.ShowAutoList(value); }
        }

        public string AutoListSelectedText
        {
            get { return _ActiveView.AutoList.SelectedText; }
            set { _ActiveView.AutoList.SelectedText = value; }
        }

        public string FontName
        {
            get { return Font.Name; }
            set { Font = new Font(value, Font.Size); }
        }

        public BorderStyle ChildBorderStyle
        {
            get { return (BorderStyle)_ActiveView.TextBox.BorderStyle; }
            set { _ActiveView.TextBox.BorderStyle = (System.Windows.Forms.BorderStyle)value; }
        }

        public void ScrollIntoView(int rowIndex)
        {
            Caret.Position = new TextPoint(0, rowIndex);
            _ActiveView.TextBox.ScrollToCaret();
        }

        /// <summary>
        /// These properties only store their values and change nothing on screen, whereas the real
        /// control uses them for its gutter, split views, info tips, breakpoints and drawing
        /// colors.
        /// </summary>
        public ActiveView ActiveView { get; set; }
        public bool AllowBreakPoints { get; set; }
        public TextPoint AutoListPosition { get; set; }
        public bool CopyAsRTF { get; set; }
        public int InfoTipCount { get; set; }
        public TextPoint InfoTipPosition { get; set; }
        public int InfoTipSelectedIndex { get; set; }
        public bool InfoTipVisible { get; set; }
        public bool LockCursorUpdate { get; set; }
        public bool ShowGutterMargin { get; set; }
        public bool SmoothScroll { get; set; }
        public bool SplitView { get; set; }
        public int SplitviewH { get; set; }
        public int SplitviewV { get; set; }
        public Color TabGuideColor { get; set; }
        public Color WhitespaceColor { get; set; }
    }
}

namespace Puzzle.Windows.Forms.SyntaxBox
{
    public enum ActiveView { TopLeft, TopRight, BottomLeft, BottomRight }

    /// <summary>The word at the caret: where it starts on the line, and its text.</summary>
    public class Word
    {
        public int Column { get; set; }
        public string Text { get; set; }
    }

    /// <summary>The caret of a view, worked out from the TextBox's text ('\n' ends a line).</summary>
    public class Caret
    {
        private readonly TextBox box;

        internal Caret(TextBox box) { this.box = box; }

        internal static string[] LinesOf(TextBox box)
        {
            return box.Text.Replace("\r\n", "\n").Split('\n');
        }

        public TextPoint Position
        {
            get
            {
                string before = box.Text.Substring(0, box.SelectionStart).Replace("\r\n", "\n");
                int lineStart = before.LastIndexOf('\n') + 1;
                return new TextPoint(before.Length - lineStart, before.Length - before.Replace("\n", "").Length);
            }
            set
            {
                string[] lines = LinesOf(box);
                int line = Math.Max(0, Math.Min(value.Y, lines.Length - 1));
                int offset = 0;
                for (int i = 0; i < line; i++)
                    offset += lines[i].Length + 1;
                offset += Math.Min(value.X, lines[line].Length);
                box.Select(box.Text.Contains("\r\n") ? offset + line : offset, 0);
            }
        }

        public Word CurrentWord
        {
            get
            {
                TextPoint caret = Position;
                string line = LinesOf(box)[caret.Y];
                int start = caret.X, end = caret.X;
                while (start > 0 && IsWordChar(line[start - 1])) start--;
                while (end < line.Length && IsWordChar(line[end])) end++;
                return new Word { Column = start, Text = line.Substring(start, end - start) };
            }
        }

        private static bool IsWordChar(char c) { return char.IsLetterOrDigit(c) || c == '_'; }
    }

    /// <summary>The auto-complete list: entries shown in a list box under the caret.</summary>
    public class AutoListForm : UserControl
    {
        private readonly ListBox list = new ListBox();

        public AutoListForm()
        {
            list.Dock = DockStyle.Fill;
            list.IntegralHeight = false;
            Controls.Add(list);
            Size = new Size(160, 100);
        }

        /// <summary>Adds an entry; the first entry is selected.</summary>
        public void Add(string text)
        {
            list.Items.Add(text);
            if (list.SelectedIndex < 0)
                list.SelectedIndex = 0;
        }

        public void Clear() { list.Items.Clear(); }

        public string[] Items
        {
            get { string[] items = new string[list.Items.Count]; list.Items.CopyTo(items, 0); return items; }
        }

        public string SelectedText
        {
            get { return (string)list.SelectedItem; }
            set { list.SelectedItem = value; }
        }

        internal ListBox List { get { return list; } }
    }

    /// <summary>One view of the document: a multiline TextBox kept in step with it, and the auto list.</summary>
    public class EditViewControl : UserControl
    {
        private readonly SyntaxBoxControl owner;
        private readonly TextBox box = new TextBox();
        private SyntaxDocument document;
        private bool updating;

        public EditViewControl(SyntaxBoxControl owner)
        {
            this.owner = owner;
            box.Multiline = true;
            box.WordWrap = false;
            box.AcceptsTab = true;
            box.ScrollBars = ScrollBars.Both;
            box.Dock = DockStyle.Fill;
            box.TextChanged += Box_TextChanged;
            box.KeyDown += Box_KeyDown;
            Caret = new Caret(box);
            AutoList = new AutoListForm();
            AutoList.Visible = false;
            AutoList.List.DoubleClick += (s, e) => owner.AutoListInsertSelectedText();
            Controls.Add(AutoList);
            Controls.Add(box);
        }

        public AutoListForm AutoList { get; private set; }
        public Caret Caret { get; private set; }
        internal TextBox TextBox { get { return box; } }

        internal SyntaxDocument Document
        {
            set
            {
                if (document != null)
                    document.Change -= Document_Change;
                document = value;
                document.Change += Document_Change;
                Document_Change(this, EventArgs.Empty);
            }
        }

        private void Document_Change(object sender, EventArgs e)
        {
            if (updating)
                return;
            updating = true;
            TextPoint caret = document.CaretAfterEdit ?? Caret.Position;
            box.Text = string.Join("\n", document.Lines);
            Caret.Position = caret;
            updating = false;
        }

        private void Box_TextChanged(object sender, EventArgs e)
        {
            if (updating)
                return;
            updating = true;
            document.SetLines(Caret.LinesOf(box), Caret.Position);
            updating = false;
        }

        internal void ShowAutoList(bool show)
        {
            if (show)
            {
                Point at = box.GetPositionFromCharIndex(box.SelectionStart);
                AutoList.Location = new Point(at.X, at.Y + box.Font.Height);
                AutoList.BringToFront();
            }
            AutoList.Visible = show;
        }

        private void Box_KeyDown(object sender, KeyEventArgs e)
        {
            if (!AutoList.Visible)
                return;
            ListBox list = AutoList.List;
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Tab)
                owner.AutoListInsertSelectedText();
            else if (e.KeyCode == Keys.Escape)
                ShowAutoList(false);
            else if (e.KeyCode == Keys.Down && list.SelectedIndex < list.Items.Count - 1)
                list.SelectedIndex++;
            else if (e.KeyCode == Keys.Up && list.SelectedIndex > 0)
                list.SelectedIndex--;
            else
                return;
            e.Handled = e.SuppressKeyPress = true;
        }
    }
}
