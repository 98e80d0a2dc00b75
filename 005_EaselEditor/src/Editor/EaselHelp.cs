using System.IO;
using System.Windows.Forms;
using System.Reflection;
using GartaFen.Attributes.Assembly;
using GartaFen.Core.Utils;
using GartaFen.EditorLib;

namespace EaselEditor.Editor
{
    /// <summary>
    /// Locates and opens the compiled help file named by an assembly attribute.
    /// </summary>
    public class EaselHelp
    {
        /// <summary>
        /// Attempts to locate the help file named by the assembly in the programs directory
        /// </summary>
        /// <returns></returns>
        private static string GetEaselHelpFilePath()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            GartaFen.Attributes.Assembly.HelpFileNameAttribute helpFileNameAttribute = TypeUtils.GetAttributeFromAssembly(typeof(HelpFileNameAttribute), assembly) as HelpFileNameAttribute;

            if (helpFileNameAttribute != null)
            {
                string programDirectory = FileUtils.GetAssemblyLocation(assembly);

                return Path.Combine(programDirectory, helpFileNameAttribute.Filename);
            }
            return "";
        }

        /// <summary>
        /// Starts the native help viewer to display the Easel chm help file
        /// </summary>
        /// <param name="mainForm">the parent form</param>
        public static void ShowHelp(Form mainForm)
        {
            string helpFilePath = GetEaselHelpFilePath();

            if (File.Exists(helpFilePath))
            {
                Help.ShowHelp(mainForm, helpFilePath);
            }
            else
            {
                MessageBoxEx.Show("Help Missing", "Cannot find help file at " + helpFilePath, MessageBoxEx.Images.Cross, mainForm);
            }
        }

        /// <summary>
        /// Starts the native help viewer on the search page of the Easel chm help file
        /// </summary>
        /// <param name="mainForm">the parent form</param>
        public static void SearchHelp(Form mainForm)
        {
            string helpFilePath = GetEaselHelpFilePath();

            if (File.Exists(helpFilePath))
            {
                // Opens the viewer's search page; the empty string means no initial search term.
                Help.ShowHelp(mainForm, helpFilePath, HelpNavigator.Find, "");	 
            }
            else
            {
                MessageBoxEx.Show("Help Missing", "Cannot find help file at " + helpFilePath, MessageBoxEx.Images.Cross, mainForm);
            }
        }
    }
}
