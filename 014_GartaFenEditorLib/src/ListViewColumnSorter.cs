using System;
using System.Collections;
using System.Windows.Forms;

namespace GartaFen.EditorLib
{
	/// <summary>
	/// Sorts a ListView's items by the text of one column (SortColumn) in the Order given: as
	/// numbers when both texts are numbers, else as text without case. Order None keeps the
	/// items' order.
	/// </summary>
	public class ListViewColumnSorter : IComparer
	{
		private int _sortColumn;
		private SortOrder _order = SortOrder.Ascending;

		public int SortColumn
		{
			get { return _sortColumn; }
			set { _sortColumn = value; }
		}

		public SortOrder Order
		{
			get { return _order; }
			set { _order = value; }
		}

		public int Compare(object x, object y)
		{
			if (_order == SortOrder.None)
				return 0;
			string textX = ColumnText((ListViewItem)x);
			string textY = ColumnText((ListViewItem)y);
			double numberX, numberY;
			int result = double.TryParse(textX, out numberX) && double.TryParse(textY, out numberY)
				? numberX.CompareTo(numberY)
				: string.Compare(textX, textY, StringComparison.CurrentCultureIgnoreCase);
			return _order == SortOrder.Descending ? -result : result;
		}

		private string ColumnText(ListViewItem item)
		{
			return _sortColumn < item.SubItems.Count ? item.SubItems[_sortColumn].Text : "";
		}
	}
}
