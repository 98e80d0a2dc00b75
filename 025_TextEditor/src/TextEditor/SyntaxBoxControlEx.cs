/*
 * Lets the host choose how a pick from the auto list is inserted. In Add mode, the default, the
 * base insert runs unchanged. In Replace mode, the part of the current word from its start to the
 * caret is deleted first, and then the base insert runs.
 */
using Puzzle.Windows.Forms;
using Puzzle.SourceCode;

namespace TextEditor
{
    public class SyntaxBoxControlEx : SyntaxBoxControl
    {
        public enum AutoListInsertModes
        {
            Add, 
            Replace
        }

        #region Fields (1) 

        private AutoListInsertModes _autoListInsertMode = AutoListInsertModes.Add;

        #endregion Fields 

        #region Constructors (1) 

        public SyntaxBoxControlEx()
            : base()
        { 
        }

        #endregion Constructors 

        #region Properties (1) 

        public AutoListInsertModes AutoListInsertMode
        {
            get { return _autoListInsertMode; }
            set { _autoListInsertMode = value; }
        }

        #endregion Properties 

        #region Methods (1) 

        // Public Methods (1) 

        public override void AutoListInsertSelectedText()
        {
            switch (AutoListInsertMode)
            {
                case AutoListInsertModes.Add:
                    base.AutoListInsertSelectedText();
                    break;
                case AutoListInsertModes.Replace:
                    // The range covers the caret's row from the word's start column to the caret.
                    // With the word at column 4 and the caret at 7 on row 2, columns 4 to 7 are
                    // removed, and any word text after the caret stays.
                    TextRange typedWordRange = new TextRange(this.Caret.CurrentWord.Column, this.Caret.Position.Y, this.Caret.Position.X, this.Caret.Position.Y);
                    this.Document.DeleteRange(typedWordRange, true);
                    base.AutoListInsertSelectedText();
                    break;
            }
        }

        #endregion Methods 
    }
}
