using System;
using System.ComponentModel;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Transactions;

namespace EaselEditor.UserControls
{
	/// <summary>
	/// The properties of the selected object. A value changed in the grid is put back and sent as
	/// a PropertyEdit (a RenameEdit for Name), so it can be undone and marks the mediascape
	/// modified.
	/// </summary>
	public class EditorPropertyGrid : PropertyGrid
	{
		protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
		{
			IScriptObject ob = SelectedObject as IScriptObject;
			PropertyDescriptor property = e.ChangedItem.PropertyDescriptor;
			if (ob != null && property != null && e.ChangedItem.Parent != null && e.ChangedItem.Parent.GridItemType != GridItemType.Property)
			{
				object newValue = property.GetValue(ob);
				property.SetValue(ob, e.OldValue);
				Transaction transaction = new Transaction(string.Format("Set {0} of {1}", property.DisplayName, ob.Name));
				if (property.Name == "Name")
				{
					transaction.AddEdit(new RenameEdit(ob, (string)newValue));
				}
				else
				{
					transaction.AddEdit(new PropertyEdit(ob, property.Name, newValue));
				}
				transaction.Send();
			}
			else if (MediascapeManager.Mediascape != null)
			{
				// A part of a property (an expanded value) is changed in place.
				MediascapeManager.Mediascape.SetModified(true);
			}
			base.OnPropertyValueChanged(e);
		}
	}
}
