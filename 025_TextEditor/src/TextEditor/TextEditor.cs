using System;
using System.Windows.Forms;
using System.ComponentModel;
using Puzzle.SourceCode;
using Puzzle.Windows.Forms.SyntaxBox;
using TestSyntaxBox;

namespace TextEditor
{
	public class TextEditor : UserControl
	{
		private SyntaxBoxAutoFilter syntaxBoxControl1;

		private SyntaxDocument _document;

		private IContainer components;

		public TextEditor()
		{
			this.InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			syntaxBoxControl1 = new SyntaxBoxAutoFilter();
			_document = new SyntaxDocument(this.components);
			base.SuspendLayout();
			syntaxBoxControl1.ActiveView = ActiveView.BottomRight;
			syntaxBoxControl1.AllowBreakPoints = false;
			syntaxBoxControl1.AllowDrop = true;
			syntaxBoxControl1.AutoListPosition = null;
			syntaxBoxControl1.AutoListSelectedText = "a123";
			syntaxBoxControl1.AutoListVisible = false;
			syntaxBoxControl1.ChildBorderStyle = Puzzle.Windows.Forms.BorderStyle.None;
			syntaxBoxControl1.CopyAsRTF = false;
			syntaxBoxControl1.Dock = DockStyle.Fill;
			syntaxBoxControl1.Document = _document;
			syntaxBoxControl1.FontName = "Courier new";
			syntaxBoxControl1.InfoTipCount = 1;
			syntaxBoxControl1.InfoTipPosition = null;
			syntaxBoxControl1.InfoTipSelectedIndex = 1;
			syntaxBoxControl1.InfoTipVisible = false;
			syntaxBoxControl1.Location = new System.Drawing.Point(0, 0);
			syntaxBoxControl1.LockCursorUpdate = false;
			syntaxBoxControl1.Name = "syntaxBoxControl1";
			syntaxBoxControl1.ShowGutterMargin = false;
			syntaxBoxControl1.Size = new System.Drawing.Size(456, 464);
			syntaxBoxControl1.SmoothScroll = false;
			syntaxBoxControl1.SplitView = false;
			syntaxBoxControl1.SplitviewH = -4;
			syntaxBoxControl1.SplitviewV = -4;
			syntaxBoxControl1.TabGuideColor = System.Drawing.Color.FromArgb(244, 243, 234);
			syntaxBoxControl1.TabIndex = 0;
			syntaxBoxControl1.Text = "syntaxBoxControl1";
			syntaxBoxControl1.WhitespaceColor = System.Drawing.SystemColors.ControlDark;
			_document.Lines = new string[]
			{
				""
			};

			_document.MaxUndoBufferSize = 1000;
			_document.Modified = false;
			_document.UndoStep = 0;
			base.Controls.Add(syntaxBoxControl1);
			base.Name = "TextEditor";
			base.Size = new System.Drawing.Size(456, 464);
			base.Load += new EventHandler(this.TextEditor_Load);
			base.ResumeLayout(false);
		}

		private void TextEditor_Load(object sender, System.EventArgs e)
		{
		}

		public SyntaxDocument Document
		{
			get
			{
				return _document;
			}
		}

		public SyntaxBoxAutoFilter Box
		{
			get
			{
				return syntaxBoxControl1;
			}
		}

		public string Text {
			// Joins with '\n' to match the setter, so text round-trips unchanged.
			get { return string.Join("\n", _document.Lines); }
			set {
				// Splits on '\n' only, so "\r\n" text keeps a trailing '\r' per line; null throws.
				string[] lines = value.Split('\n');
				_document.Lines = lines;
			}
		}

		public void ScrollUp()
		{
			// Scrolls line index 0 into view.
			syntaxBoxControl1.ScrollIntoView (0);
		}
	}
}
