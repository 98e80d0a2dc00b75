/*
 * Starts the library: builds the main form, hands it the command-line arguments, then runs it as
 * the application's message loop.
 */
using System;
using System.Windows.Forms;

namespace mscapelibrary
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            MscapeLibraryForm form = new MscapeLibraryForm();
            form.ProcessParameters(form, args);
            Application.Run(form);
        }
    }
}
