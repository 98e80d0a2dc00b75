/*
 * Makes the auto list narrow as the user types. The constructor hooks text changes, and
 * InitializeComponent hooks Load. Load copies the full list, and each later text change rebuilds
 * the visible list from that copy. It keeps only the entries that match, case-insensitively, the
 * part of the current word before the caret; any text change before Load leaves the list as it is.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Puzzle.Windows.Forms;
using Puzzle.Windows.Forms.SyntaxBox;

namespace TestSyntaxBox
{
    public class SyntaxBoxAutoFilter : SyntaxBoxControl
    {
        #region Constructors (1) 

        public SyntaxBoxAutoFilter()
            : base()
        {
            InitializeComponent();
            this.TextChanged += new EventHandler(SyntaxBoxAutoFilter_TextChanged);
        }

        #endregion Constructors 

        /// <summary>
        /// Every entry of the auto list, as it stood when the control loaded; null until then.
        /// </summary>
        private string[] _autoListWords;

        #region Properties (2) 

        public AutoListForm AutoList
        {
            get { return this._ActiveView.AutoList; }
        }

        public EditViewControl ActiveEditView
        {
            get { return _ActiveView; }

        }

        #endregion Properties 

        #region Methods (4) 

        // Protected Methods (1) 

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        // Private Methods (3) 

        private void InitializeComponent()
        {
            this._ActiveView.Location = new System.Drawing.Point(17, 17);
            this._ActiveView.Name = "_ActiveView";
            this.Load += new System.EventHandler(this.SyntaxBoxAutoFilter_Load);
        }

        private void SyntaxBoxAutoFilter_Load(object sender, EventArgs e)
        {
            this.AllowDrop = true;
            // The copy is taken once, and every filter starts from it, so the list widens again
            // when typed characters are deleted.
            _autoListWords = this.AutoList.Items;
        }

        private void SyntaxBoxAutoFilter_TextChanged(object sender, EventArgs e)
        { 
            // Keeps in the auto list only the entries that begin with the word typed up to the caret.
            if (_autoListWords == null)
                return;
            // The length is the caret column minus the word's start column. For a word at column 4
            // with the caret at 7, this gives the first three characters, such as "Con" from
            // "Console".
            string typed = this.Caret.CurrentWord.Text.Substring(0, this.Caret.Position.X - this.Caret.CurrentWord.Column);
            // Clearing first means the result comes from the full copy, not from the previous
            // filtered list.
            this.AutoList.Clear();
            foreach (string word in _autoListWords)
                if (word.StartsWith(typed, StringComparison.OrdinalIgnoreCase))
                    this.AutoList.Add(word);
        }

        #endregion Methods 
    }
}
