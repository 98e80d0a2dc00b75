using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Transactions;

namespace EaselEditor.UserControls
{
	/// <summary>
	/// The properties of the selected object. A value changed in the grid is put back and sent as
	/// a PropertyEdit (a RenameEdit for Name, after the editor's name checks), so it can be undone
	/// and marks the mediascape modified.
	/// </summary>
	public class EditorPropertyGrid : PropertyGrid
	{
		// The values shown, kept to put back after an edit: Mono's PropertyGrid gives the new
		// value as e.OldValue.
		private readonly Dictionary<string, object> _shown = new Dictionary<string, object>();

		protected override void OnSelectedObjectsChanged(EventArgs e)
		{
			KeepShown();
			base.OnSelectedObjectsChanged(e);
		}

		private void KeepShown()
		{
			_shown.Clear();
			if (SelectedObject != null)
			{
				foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(SelectedObject, new Attribute[] { BrowsableAttribute.Yes }))
				{
					_shown[p.Name] = p.GetValue(SelectedObject);
				}
			}
		}

		protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
		{
			IScriptObject ob = SelectedObject as IScriptObject;
			PropertyDescriptor property = e.ChangedItem.PropertyDescriptor;
			if (ob != null && property != null && e.ChangedItem.Parent != null && e.ChangedItem.Parent.GridItemType != GridItemType.Property)
			{
				object oldValue = _shown[property.Name];
				EaselEditorForm form = FindForm() as EaselEditorForm;
				if (property.Name == "Name" && form != null && !form.ScriptObjectManagement.HandleNameChanged(ob, (string)oldValue, form))
				{
					// A refused name is put back; the grid shows it again.
					EaselEvents.RefreshScriptObject(ob);
					return;
				}
				object newValue = property.GetValue(ob);
				property.SetValue(ob, oldValue);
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
				KeepShown();
			}
			base.OnPropertyValueChanged(e);
		}
	}
}
