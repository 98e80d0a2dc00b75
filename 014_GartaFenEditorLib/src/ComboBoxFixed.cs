using System;
using System.Windows.Forms;

namespace GartaFen.EditorLib
{
    /// <summary>
    /// This class creates an extended ComboBox which will always have its SelectedIndex not
    /// changed when the dropdown list has items removed. 
    /// If the SelectedIndex is set to -1, the class will update the selected index to 0 if there are still
    /// any regular items in the list after and update (except for the situation where the 
    /// entire list is cleared, in which case the class will still put the SelectedIndex to -1).
    /// </summary>
    public class ComboBoxFixed : ComboBox
    {
        private enum ComboMessages
        {
            CB_ADDSTRING = 0x143,
            CB_DELETESTRING = 0x144,
            CB_RESETCONTENT = 0x14B,
            CB_INSERTSTRING = 0x14A
        }

        public ComboBoxFixed ()
        {
            this.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        protected override void WndProc(ref Message m)
        {
            bool DoSelectFirst= false;
            switch (m.Msg)
            {
                case (int)ComboMessages.CB_DELETESTRING:
                    // WParam is the index being deleted. It is compared before base handling,
                    // while SelectedIndex still points at that item.
                    if ((int)m.WParam == this.SelectedIndex)
                    {
                        DoSelectFirst = true;
                    }
                    break;
                case (int)ComboMessages.CB_RESETCONTENT:
                    DoSelectFirst = true;
                    break;
                case (int)ComboMessages.CB_ADDSTRING:
                    // Only when nothing is selected, so adding an item never moves an existing
                    // selection.
                    if (Items.Count > 0 && this.SelectedIndex == -1)
                    {
                        DoSelectFirst = true;
                    }
                    break;
                case (int)ComboMessages.CB_INSERTSTRING:
                    if (Items.Count > 0 && this.SelectedIndex == -1)
                    {
                        DoSelectFirst = true;
                    }
                    break;
            }

            // The flags are worked out before the base handles the message, and acted on after it.
            base.WndProc(ref m);

            if (DoSelectFirst)
            {
                // BeginInvoke defers the selection change until this message and the list's own
                // item bookkeeping have finished.
                this.BeginInvoke(new EventHandler(SelectFirst));
            }
        }

        private void SelectFirst(object sender, EventArgs e)
        {
            if (Items.Count > 0)
            {
                this.SelectedIndex = 0;
            }
            else
            {
                // Since nothing changes, the SelectedIndexChanged event will
                // not be fired, so call it to be sure anyway
                this.SelectedIndex = -1;
                OnSelectedIndexChanged(EventArgs.Empty);
                this.OnSelectedValueChanged(EventArgs.Empty);
            }
        }

        public void RefreshItem(object item)
        {
            int i = this.SelectedIndex;
            int objectIndex = Items.IndexOf(item);
            if (objectIndex != -1)
            {
                // Reassigning the same object makes the list refresh its text. The selection is
                // saved and restored around it because the assignment may change it.
                Items[objectIndex] = Items[objectIndex];
            }
            this.SelectedIndex = i;
        }
    }
}
