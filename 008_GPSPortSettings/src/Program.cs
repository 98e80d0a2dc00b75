using System;
using System.Windows.Forms;

namespace GPSPortSettings
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // Runs the settings form on the main thread; the call returns only after the form
            // closes.
            Application.Run(new GPSPortSettings.Form1());
        }
    }
}
