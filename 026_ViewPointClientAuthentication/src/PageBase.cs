/*
 * Base control for tabs such as LoginTab; its Content property hides UserControl.Content but only
 * forwards to it, and ContentProperty registers that name under PageBase.
 */
using System.Windows.Controls;

namespace ViewPoint.Client.Authentication
{
  public class PageBase : UserControl
  {
    public PageBase()
    {
    }

    public System.Windows.UIElement Content
    {
      get { return base.Content; }
      set { base.Content = value; }
    }

    public static readonly System.Windows.DependencyProperty ContentProperty =
            System.Windows.DependencyProperty.Register( "Content", typeof( System.Windows.UIElement ), typeof( PageBase ), null );
  }
}
