using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace ViewPoint.Client.BelmeLio
{
    public class ResourceBinder
    {
        public ResourceBinder()
        {

        }
        /// <summary>
        /// Gives XAML bindings an instance path such as Resource.tbInactTO to the strings.
        /// </summary>
        public static Resource Resource
        {
            get { return m_Resource; }
        }
        public static Resource m_Resource = new Resource();
    }
}
