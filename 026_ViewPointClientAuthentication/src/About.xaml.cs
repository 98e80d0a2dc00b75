using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Text;
using System.Reflection;

namespace ViewPoint.Client.Authentication
{
    public partial class About : PageBase
    {
        public About()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the about text. The constructor leaves the label empty, so this must run before
        /// the page shows anything, and each call rebuilds the whole text.
        /// </summary>
        internal void Init()
        {
            StringBuilder sb = new StringBuilder(100);

            string className = Resource.ResourceManager.GetString("WinHeader",
                                                                  System.Globalization.CultureInfo.CurrentCulture);
            sb.AppendLine(className);

            object[] oV = (Assembly.GetExecutingAssembly()).GetCustomAttributes(
                typeof (AssemblyFileVersionAttribute),
                false);

            object[] oCo = (Assembly.GetExecutingAssembly()).GetCustomAttributes(
                typeof (AssemblyCompanyAttribute), false);

            object[] oPr = (Assembly.GetExecutingAssembly()).GetCustomAttributes(
                typeof (AssemblyProductAttribute), false);

            object[] TM = (Assembly.GetExecutingAssembly()).GetCustomAttributes(
                typeof (AssemblyTrademarkAttribute), false);

            object[] cR = (Assembly.GetExecutingAssembly()).GetCustomAttributes(
                typeof (AssemblyCopyrightAttribute), false);

            // GetCustomAttributes with a type returns an array of that attribute type, so this
            // cast succeeds. If the assembly lacks the attribute, the array is empty and the line
            // is skipped, so the lines after it move up.
            AssemblyFileVersionAttribute[] aV = oV as AssemblyFileVersionAttribute[];
            if (aV != null && aV.Length > 0)
            {
                sb.Append("Version: ").AppendLine(aV[0].Version);
            }

            AssemblyCompanyAttribute[] comV = oCo as AssemblyCompanyAttribute[];
            if (comV != null && comV.Length > 0)
            {
                sb.AppendLine(comV[0].Company);
            }

            AssemblyProductAttribute[] proV = oPr as AssemblyProductAttribute[];
            if (proV != null && proV.Length > 0)
            {
                sb.AppendLine(proV[0].Product);
            }

            AssemblyTrademarkAttribute[] trV = TM as AssemblyTrademarkAttribute[];
            if (trV != null && trV.Length > 0)
            {
                sb.AppendLine(trV[0].Trademark);
            }

            AssemblyCopyrightAttribute[] cpV = cR as AssemblyCopyrightAttribute[];
            if (cpV != null && cpV.Length > 0)
            {
                sb.AppendLine(cpV[0].Copyright);
            }

            // The extra Environment.NewLine before AppendLine leaves one blank line ahead of each
            // notice. These lookups use the UI culture, while the header lookup passes
            // CurrentCulture.
            sb.Append(Environment.NewLine).AppendLine(Resource.ResourceManager.GetString("LicenseString1"));
            sb.Append(Environment.NewLine).AppendLine(Resource.ResourceManager.GetString("LicenseString2"));

            lblAboutAppInfo.Text = sb.ToString();
        }
    }
}
