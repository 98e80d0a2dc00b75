// Stand-in for the Puzzle SyntaxBox library's document model (Puzzle.SourceCode): the text as
// lines, with the members TextEditor (025) calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Puzzle.SourceCode
{
    /// <summary>A place in a document: X is the column, Y the line.</summary>
    public class TextPoint
    {
        public TextPoint(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    /// <summary>The text from (FirstColumn, FirstRow) up to (LastColumn, LastRow).</summary>
    public class TextRange
    {
        public TextRange(int firstColumn, int firstRow, int lastColumn, int lastRow)
        {
            FirstColumn = firstColumn; FirstRow = firstRow; LastColumn = lastColumn; LastRow = lastRow;
        }
        public int FirstColumn { get; set; }
        public int FirstRow { get; set; }
        public int LastColumn { get; set; }
        public int LastRow { get; set; }
    }

    public class SyntaxDocument : Component
    {
        private List<string> lines = new List<string> { "" };

        public SyntaxDocument() { }

        public SyntaxDocument(IContainer container) { container.Add(this); }

        /// <summary>Raised after each change; CaretAfterEdit tells views where the edit left the caret.</summary>
        public event EventHandler Change;

        internal TextPoint CaretAfterEdit { get; private set; }

        public string[] Lines
        {
            get { return lines.ToArray(); }
            set { SetLines(value, null); }
        }

        /// <summary>
        /// No undo history is kept: these only hold their values and DeleteRange ignores addToUndo,
        /// unlike the real SyntaxDocument, which records edits so they can be undone.
        /// </summary>
        public int MaxUndoBufferSize { get; set; }
        public bool Modified { get; set; }
        public int UndoStep { get; set; }

        public void DeleteRange(TextRange range, bool addToUndo)
        {
            string before = lines[range.FirstRow].Substring(0, range.FirstColumn);
            string after = lines[range.LastRow].Substring(range.LastColumn);
            lines.RemoveRange(range.FirstRow, range.LastRow - range.FirstRow + 1);
            lines.Insert(range.FirstRow, before + after);
            Edited(new TextPoint(range.FirstColumn, range.FirstRow));
        }

        public void InsertText(string text, int x, int y)
        {
            string line = lines[y];
            string[] parts = (line.Substring(0, x) + text).Split('\n');
            lines.RemoveAt(y);
            lines.InsertRange(y, parts);
            int last = y + parts.Length - 1;
            TextPoint caret = new TextPoint(lines[last].Length, last);
            lines[last] += line.Substring(x);
            Edited(caret);
        }

        internal void SetLines(string[] value, TextPoint caret)
        {
            lines = new List<string>(value ?? new string[0]);
            if (lines.Count == 0)
                lines.Add("");
            Edited(caret);
        }

        private void Edited(TextPoint caret)
        {
            Modified = true;
            CaretAfterEdit = caret;
            Change?.Invoke(this, EventArgs.Empty);
            CaretAfterEdit = null;
        }
    }
}
