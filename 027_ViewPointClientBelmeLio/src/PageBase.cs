using System.Windows;
using System.Windows.Controls;

namespace ViewPoint.Client.BelmeLio
{
    public class PageBase : UserControl
    {
        public PageBase()
        {
        }

        /// <summary>
        /// Hides UserControl.Content behind a UIElement-typed property. The getter casts, so the
        /// base content must be a UIElement or null.
        /// </summary>
        public UIElement Content
        {
            get
            {
                return (UIElement)base.Content;
            }
            set
            {
                base.Content = value;
            }
        }

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(UIElement), typeof(PageBase), null);
    }
}
