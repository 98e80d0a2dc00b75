/*
 * Opens the CsvEdit help form, pumps messages once so it shows, and checks that its single text
 * box starts with the help text.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class CsvEditTests
    {
        [Fact]
        public void HelpDialogShowsHelpText()
        {
            using (var form = new CsvEdit.HelpForm())
            {
                form.Show();
                Application.DoEvents();
                var box = form.Controls.OfType<TextBox>().Single();
                Assert.StartsWith("Command Line:", box.Text);
                Assert.Contains("Ctrl-Delete - Remove Column.", box.Text);
                form.Close();
            }
        }
    }
}
