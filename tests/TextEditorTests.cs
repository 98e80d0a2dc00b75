/*
 * Checks the editor's completion list from two sides: typing narrows the list in TextEditor, and
 * SyntaxBoxControlEx inserts the selected word either after the typed prefix or in its place.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Puzzle.SourceCode;
using Puzzle.Windows.Forms;
using Puzzle.Windows.Forms.SyntaxBox;
using TextEditor;
using Xunit;

namespace Tests
{
    public class TextEditorTests
    {
        /// <summary>
        /// Sets SelectedText on the view's single inner TextBox once per character, so each
        /// character arrives as a separate typed edit.
        /// </summary>
        static void Type(EditViewControl view, string keys)
        {
            var box = view.Controls.OfType<TextBox>().Single();
            foreach (char c in keys) box.SelectedText = c.ToString();
        }

        [Fact]
        public void TypingFiltersTheAutoList()
        {
            using (var form = new Form())
            {
                var editor = new TextEditor.TextEditor();
                form.Controls.Add(editor);
                foreach (var word in new[] { "apple", "Apricot", "banana" }) editor.Box.AutoList.Add(word);
                form.Show();
                editor.Text = "fruit:\n";
                editor.Box.Caret.Position = new TextPoint(0, 1);

                Type(editor.Box.ActiveEditView, "ap");
                // Filtering ignores case, so "ap" keeps both apple and Apricot, and "apr" then
                // keeps only Apricot.
                Assert.Equal(new[] { "apple", "Apricot" }, editor.Box.AutoList.Items);
                Type(editor.Box.ActiveEditView, "r");
                Assert.Equal(new[] { "Apricot" }, editor.Box.AutoList.Items);
                Assert.Equal("fruit:\napr", editor.Text);
            }
        }

        [Fact]
        public void ReplaceModeReplacesTheTypedWordAndAddModeKeepsIt()
        {
            using (var form = new Form())
            {
                var box = new SyntaxBoxControlEx();
                form.Controls.Add(box);
                form.Show();
                // Reads the private _ActiveView field of the SyntaxBoxControl base to reach the
                // list's owning view.
                var view = (EditViewControl)typeof(SyntaxBoxControl).GetField("_ActiveView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                view.AutoList.Add("apricot");

                box.Text = "x ap;";
                // Column 4 is just after "ap" in "x ap;", so the default mode appends the whole
                // word after it, giving "x apapricot;".
                box.Caret.Position = new TextPoint(4, 0);
                box.AutoListInsertSelectedText();
                Assert.Equal("x apapricot;", box.Text);

                box.Text = "x ap;";
                box.Caret.Position = new TextPoint(4, 0);
                box.AutoListInsertMode = SyntaxBoxControlEx.AutoListInsertModes.Replace;
                box.AutoListInsertSelectedText();
                // Replace mode overwrites the typed "ap", giving "x apricot;".
                Assert.Equal("x apricot;", box.Text);
            }
        }
    }
}
