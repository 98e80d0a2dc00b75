using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Globalization;
using System.Reflection;

namespace ViewPoint.Client.BelmeLio
{
    public partial class About : PageBase
    {
        #region Constructor

        public About()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Methods
        internal void Init()
        {
            // 100 is only the starting capacity; the builder grows as needed.
            StringBuilder aboutAppInfo = new StringBuilder(100);
            // The header is looked up for the current culture; the licence strings use the
            // resource manager's default culture.
            string header = Resource.ResourceManager.GetString("WinHeader", System.Globalization.CultureInfo.CurrentCulture);
            aboutAppInfo.AppendLine(header);

            object[] objFVersion = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), false);
            object[] objCompany = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
            object[] objProduct = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
            object[] objTrademark = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyTrademarkAttribute), false);
            object[] objCopyright = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);

            // Only the first attribute of each kind is used. If the cast yields null or an empty
            // array, that line is left out entirely, with no blank line in its place.
            AssemblyFileVersionAttribute[] fvAttribs = objFVersion as AssemblyFileVersionAttribute[];
            if (fvAttribs != null && fvAttribs.Length > 0)
            {
                aboutAppInfo.Append("Version: ").AppendLine(fvAttribs[0].Version);
            }

            AssemblyCompanyAttribute[] cAttribs = objCompany as AssemblyCompanyAttribute[];
            if (cAttribs != null && cAttribs.Length > 0)
            {
                aboutAppInfo.AppendLine(cAttribs[0].Company);
            }

            AssemblyProductAttribute[] pAttribs = objProduct as AssemblyProductAttribute[];
            if (pAttribs != null && pAttribs.Length > 0)
            {
                aboutAppInfo.AppendLine(pAttribs[0].Product);
            }

            AssemblyTrademarkAttribute[] trAttribs = objTrademark as AssemblyTrademarkAttribute[];
            if (trAttribs != null && trAttribs.Length > 0)
            {
                aboutAppInfo.AppendLine(trAttribs[0].Trademark);
            }

            AssemblyCopyrightAttribute[] crAttribs = objCopyright as AssemblyCopyrightAttribute[];
            if (crAttribs != null && crAttribs.Length > 0)
            {
                aboutAppInfo.AppendLine(crAttribs[0].Copyright);
            }

            // Each licence string is preceded by an extra blank line, setting it apart as its own
            // paragraph.
            aboutAppInfo.Append(Environment.NewLine).AppendLine(Resource.ResourceManager.GetString("LicenseString1"));
            aboutAppInfo.Append(Environment.NewLine).AppendLine(Resource.ResourceManager.GetString("LicenseString2"));

            lblAboutAppInfo.Text = aboutAppInfo.ToString();
        }
        #endregion Methods
    }
}
