using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Security.Permissions;

namespace GartaFen.EditorLib
{
    /// <summary>
    /// Property grid editor that offers the items from FillList in a drop-down list; subclasses
    /// supply the items.
    /// </summary>
    public abstract class BaseListPropertyEditor : UITypeEditor
    {
        ListBox _list;
        IWindowsFormsEditorService wfes;

        [PermissionSet(SecurityAction.Demand, Name =
        "FullTrust")]        
        protected abstract void FillList(ListBox list);

        [PermissionSet(SecurityAction.Demand, Name =
        "FullTrust")]        
        public BaseListPropertyEditor()
        {
        }

        [PermissionSet(SecurityAction.Demand, Name =
        "FullTrust")]        
        public override UITypeEditorEditStyle GetEditStyle(
            ITypeDescriptorContext context)
        {
            // The drop-down is offered only when an actual object is being edited.
            if ((context != null) && (context.Instance != null))
            {
                return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
            }

            return base.GetEditStyle(context);
        }

        [PermissionSet(SecurityAction.Demand, Name =
        "FullTrust")]        
        public override object EditValue(
            ITypeDescriptorContext context,
            IServiceProvider provider,
            object value)
        {
            if (context == null || context.Instance == null)
            {
                return value;
            }

            wfes = (IWindowsFormsEditorService)provider.GetService(
                typeof(IWindowsFormsEditorService));

            if (wfes == null)
            {
                return value;
            }

            _list = new ListBox();
            _list.BorderStyle = System.Windows.Forms.BorderStyle.None;
            FillList(_list);
            // Sorting is switched on after filling, and SelectedItem is set afterwards so the
            // current value is found in sorted order.
            _list.Sorted = true;
            _list.SelectedItem = value;
            _list.MouseUp += new MouseEventHandler(lstValues_MouseUp);

            // The list is sized to fit all items, up to 200 pixels. With 15-pixel items, 10 items
            // give 150 and 20 items are capped at 200 and scroll.
            int height = _list.ItemHeight * _list.Items.Count;
            if (height > 200)
            {
                height = 200;
            }

            _list.Size = new Size(_list.Size.Width, height);

            // This blocks until the drop-down closes. The selected item then becomes the value, or
            // null if nothing is selected.
            wfes.DropDownControl(_list);

            object _result = _list.SelectedItem;
            _list.Dispose();
            return _result;
        }

        [PermissionSet(SecurityAction.Demand, Name =
        "FullTrust")]        
        void lstValues_MouseUp(object sender, MouseEventArgs e)
        {
            if (wfes != null)
            {
                wfes.CloseDropDown();
            }
        }
    }
}
