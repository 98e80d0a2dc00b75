/*
 * Tests a printer configuration form that stores its PDF output settings under a registry key in
 * HKEY_LOCAL_MACHINE. The constructor saves the key's existing values, empties it, and Dispose
 * restores them, so each test starts from an empty key and the machine keeps its own settings.
 * Open shows a fresh form, Save clicks its Save button while a timer closes any message box that
 * comes up, and Saved reads back one stored value. The tests set the form's controls by name and
 * check both the registry and what a reopened form shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class Print2PDFConfigTests : IDisposable
    {
        const string Key = @"Printers\Fenlevio Automation Print2PDF";
        /// <summary>
        /// A per-test output folder in the temp directory, deleted in Dispose if a test created it.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "p2p-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Null when the key did not exist before the test, in which case Dispose leaves it
        /// deleted; the kind is kept so each value is written back with its original type.
        /// </summary>
        readonly (string name, object value, RegistryValueKind kind)[] before;   // the machine's own settings

        public Print2PDFConfigTests()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(Key))
                before = key?.GetValueNames().Select(n => (n, key.GetValue(n), key.GetValueKind(n))).ToArray();
            // The key is emptied and created again so the form finds it present but without
            // values.
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
            Registry.LocalMachine.CreateSubKey(Key).Close();
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
            if (before != null)
                using (var key = Registry.LocalMachine.CreateSubKey(Key))
                    foreach (var v in before) key.SetValue(v.name, v.value, v.kind);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        static Form Open()
        {
            var form = new Print2PDFConfig.Form1();
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Finds the control by name anywhere in the form; Single throws if the name is missing or
        /// repeated.
        /// </summary>
        static T Get<T>(Form form, string name) where T : Control { return (T)form.Controls.Find(name, true).Single(); }

        static object Saved(string name)
        {
            // Returns null when the value is absent; throws if the key itself has been deleted.
            using (var key = Registry.LocalMachine.OpenSubKey(Key)) return key.GetValue(name);
        }

        // Clicks Save; returns the caption of any message box that came up (closed at once), or null.
        static string Save(Form form)
        {
            string message = null;
            // PerformClick blocks while a message box is shown, and the box's modal loop lets this
            // timer run and close it; the timer is disposed once the click returns.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Every form other than the config form is taken as a message box; the last one
                // closed gives the returned caption.
                foreach (Form other in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                {
                    message = other.Text;
                    other.Close();
                }
            };
            timer.Start();
            Get<Button>(form, "bSave").PerformClick();
            timer.Dispose();
            return message;
        }

        [Fact]
        public void SavedSettingsLoadBack()
        {
            using (var form = Open())
            {
                Get<TextBox>(form, "tbPdfFolder").Text = dir;
                Get<TextBox>(form, "tbPdfFile").Text = "out.pdf";
                Get<RadioButton>(form, "rbGrayscale").Checked = true;
                Get<RadioButton>(form, "rb300dpi").Checked = true;
                // No message box means the save went through, and the form hides itself.
                Assert.Null(Save(form));
                Assert.False(form.Visible);
            }
            // Saving creates the output folder when it does not exist.
            Assert.True(Directory.Exists(dir));
            Assert.Equal(Path.Combine(dir, "out.pdf"), Saved("PDF File Name"));
            // Grayscale is stored as 1 and 300 dpi as 3.
            Assert.Equal(1, Saved("PDF Image Type"));
            Assert.Equal(3, Saved("PDF Image Resolution"));
            using (var form = Open())
            {
                Assert.Equal(dir, Get<TextBox>(form, "tbPdfFolder").Text);
                Assert.Equal("out.pdf", Get<TextBox>(form, "tbPdfFile").Text);
                Assert.True(Get<RadioButton>(form, "rbGrayscale").Checked);
                Assert.True(Get<RadioButton>(form, "rb300dpi").Checked);
            }
        }

        [Fact]
        public void BrowsePicksAFolderAndCancelSavesNothing()
        {
            Directory.CreateDirectory(dir);
            using (var form = Open())
            {
                string opened = null;
                var timer = new Timer { Interval = 50 };
                // Waits for the folder browser to open, stops itself, records the folder it opened
                // on, then makes a new folder inside it and confirms.
                timer.Tick += (s, e) =>
                {
                    var browser = Application.OpenForms.OfType<IXSANO.FolderBrowserForm>().FirstOrDefault();
                    if (browser == null) return;
                    timer.Stop();
                    opened = browser.SelectedPath;
                    browser.Controls.OfType<Button>().Single(b => b.Text == "New Folder").PerformClick();
                    browser.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                };
                Get<TextBox>(form, "tbPdfFolder").Text = dir;
                timer.Start();
                Get<Button>(form, "bBrowseFolders").PerformClick();
                timer.Dispose();
                // The browser opens on the folder already typed in the text box.
                Assert.Equal(dir, opened);
                Assert.Equal(Path.Combine(dir, "New Folder"), Get<TextBox>(form, "tbPdfFolder").Text);
                Assert.True(Directory.Exists(Path.Combine(dir, "New Folder")));

                Get<Button>(form, "bCancel").PerformClick();
                Assert.False(form.Visible);
                // Cancel hides the form without writing any value.
                Assert.Null(Saved("PDF Output Folder"));
            }
        }

        [Fact]
        public void EmptyFolderOrFileNameIsRefusedAndAnExistingFileIsAccepted()
        {
            using (var form = Open())
            {
                Get<TextBox>(form, "tbPdfFolder").Text = "";
                // An empty folder brings up a message box with the form's caption, and the form
                // stays open.
                Assert.Equal("Print2PDF Config", Save(form));
                Assert.True(form.Visible);

                Get<TextBox>(form, "tbPdfFolder").Text = dir;
                Get<TextBox>(form, "tbPdfFile").Text = "";
                Assert.Equal("Print2PDF Config", Save(form));
                Assert.True(form.Visible);
                // The refused saves write nothing.
                Assert.Null(Saved("PDF File Name"));

                // An already existing file name is accepted without a prompt.
                File.WriteAllText(Path.Combine(dir, "old.pdf"), "");
                Get<TextBox>(form, "tbPdfFile").Text = "old.pdf";
                Assert.Null(Save(form));
                Assert.Equal(Path.Combine(dir, "old.pdf"), Saved("PDF File Name"));
            }
            // A key that can't be opened for writing is reported, and the form stays.
            using (var form = Open())
            {
                // Deleting the key while the form is open makes the save's write fail, which is
                // reported in a message box.
                Registry.LocalMachine.DeleteSubKeyTree(Key, false);
                Get<TextBox>(form, "tbPdfFile").Text = "out.pdf";
                Assert.Equal("Print2PDF Config", Save(form));
                Assert.True(form.Visible);
            }
        }

        [Fact]
        public void UniqueNamesSaveTheFolderAndKeepTheFileName()
        {
            using (var form = Open())
            {
                var unique = Get<CheckBox>(form, "cbUniqueFileName");
                // The click handler runs as a user click would, checking the box and disabling the
                // file name box.
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(unique, new object[] { EventArgs.Empty });
                Assert.False(Get<TextBox>(form, "tbPdfFile").Enabled);
                Get<TextBox>(form, "tbPdfFolder").Text = dir;
                Assert.Null(Save(form));
            }
            Assert.Equal(1, Saved("Create Unique Output Files"));
            Assert.Equal(dir, Saved("PDF Output Folder"));
            // With unique names on, the stored file name is this fixed value, whatever the file
            // box held.
            Assert.Equal(@"\Print2PDF_Output\PrintOutput.pdf", Saved("PDF File Name"));
        }
    }
}
