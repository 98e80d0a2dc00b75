// Stand-in for Compona's AutoCompleteComboControl (Compona.Windows.Forms): a combo box that, as
// the user types, completes the text with the first item (by its display text) that begins with
// what was typed, the completed part selected so typing goes on over it; deleting completes
// nothing. Only what EaselEditor's SearchScriptComboBox (005) uses: the ComboBox underneath.
using System.Windows.Forms;

namespace Compona.Windows.Forms
{
	public class AutoCompleteComboControl : ComboBox
	{
		private bool _deleting;
		private bool _completing;

		protected override void OnKeyDown(KeyEventArgs e)
		{
			_deleting = e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete;
			base.OnKeyDown(e);
		}

		protected override void OnTextChanged(System.EventArgs e)
		{
			base.OnTextChanged(e);
			if (_completing || _deleting || !Focused || Text.Length == 0 || SelectionStart != Text.Length)
				return;
			int index = FindString(Text);
			if (index < 0)
				return;
			string typed = Text;
			string item = GetItemText(Items[index]);
			_completing = true;
			Text = typed + item.Substring(typed.Length);
			SelectionStart = typed.Length;
			SelectionLength = item.Length - typed.Length;
			_completing = false;
		}
	}
}
