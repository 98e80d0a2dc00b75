// Stand-in for the XPTable Table control (XPTable.Models.Table) and its gradient header
// (XPTable.Renderers.GradientHeaderRenderer): shows a TableModel's rows in the columns of a
// ColumnModel through a stock DataGridView; a click on a row selects it and raises
// SelectionChanged on the table and its model. Only the members 018 uses.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using XPTable.Events;
using XPTable.Renderers;

namespace XPTable.Renderers
{
    /// <summary>Draws the column headers with a vertical gradient.</summary>
    public class GradientHeaderRenderer
    {
        internal void Paint(DataGridViewCellPaintingEventArgs e)
        {
            using (Brush brush = new LinearGradientBrush(e.CellBounds, SystemColors.ControlLightLight, SystemColors.ControlDark, LinearGradientMode.Vertical))
                e.Graphics.FillRectangle(brush, e.CellBounds);
            e.Paint(e.CellBounds, DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.Border);
            e.Handled = true;
        }
    }
}

namespace XPTable.Models
{
    public class Table : Control, ISupportInitialize
    {
        private readonly DataGridView _grid = new DataGridView();
        private TableModel _tableModel;
        private ColumnModel _columnModel;
        private string _noItemsText = "";
        private bool _clearing;

        public Table()
        {
            _grid.Dock = DockStyle.Fill;
            _grid.ReadOnly = true;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.AllowUserToResizeRows = false;
            _grid.RowHeadersVisible = false;
            _grid.MultiSelect = false;
            _grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _grid.BorderStyle = BorderStyle.None;
            _grid.CellClick += Grid_CellClick;
            _grid.CellPainting += Grid_CellPainting;
            _grid.Paint += Grid_Paint;
            Controls.Add(_grid);
        }

        public void BeginInit() { }

        public void EndInit() { }

        public event SelectionEventHandler SelectionChanged;

        public GradientHeaderRenderer HeaderRenderer { get; set; }

        public Keys CustomEditKey { get; set; }

        /// <summary>
        /// Stored but never read, so the grid always selects whole rows. In XPTable this setting
        /// decides whether a click selects the whole row or one cell.
        /// </summary>
        public bool FullRowSelect { get; set; }

        /// <summary>
        /// Stored but never read. In XPTable it hides the selection while the table lacks focus.
        /// </summary>
        public bool HideSelection { get; set; }

        /// <summary>
        /// Stored but never read, so no column is tinted. XPTable paints the sorted column's
        /// background in this colour.
        /// </summary>
        public Color SortedColumnBackColor { get; set; }

        /// <summary>
        /// Stored but never read. XPTable draws the selection in this colour while the table lacks
        /// focus.
        /// </summary>
        public Color UnfocusedSelectionBackColor { get; set; }

        public BorderStyle BorderStyle
        {
            get { return _grid.BorderStyle; }
            set { _grid.BorderStyle = value; }
        }

        public Font HeaderFont
        {
            get { return _grid.ColumnHeadersDefaultCellStyle.Font; }
            set { _grid.ColumnHeadersDefaultCellStyle.Font = value; }
        }

        /// <summary>The selected row's colour; a transparent one leaves the grid's own.</summary>
        public Color SelectionBackColor
        {
            get { return _grid.DefaultCellStyle.SelectionBackColor; }
            set { if (value.A == 255) _grid.DefaultCellStyle.SelectionBackColor = value; }
        }

        public Color SelectionForeColor
        {
            get { return _grid.DefaultCellStyle.SelectionForeColor; }
            set { _grid.DefaultCellStyle.SelectionForeColor = value; }
        }

        /// <summary>Shown in the middle of the table while it has no rows.</summary>
        public string NoItemsText
        {
            get { return _noItemsText; }
            set { _noItemsText = value ?? ""; _grid.Invalidate(); }
        }

        public ColumnModel ColumnModel
        {
            get { return _columnModel; }
            set
            {
                _columnModel = value;
                if (value != null)
                    value.Table = this;
                ShowColumns();
            }
        }

        public TableModel TableModel
        {
            get { return _tableModel; }
            set
            {
                _tableModel = value;
                if (value != null)
                    value.Table = this;
                ShowRows();
            }
        }

        /// <summary>Builds the grid's columns from the column model, then its rows.</summary>
        internal void ShowColumns()
        {
            _grid.Columns.Clear();
            if (_columnModel == null)
                return;
            foreach (Column column in _columnModel.Columns)
            {
                DataGridViewColumn gridColumn = column.CreateGridColumn();
                gridColumn.HeaderText = column.Text;
                gridColumn.Width = Math.Max(column.Width, 2);
                gridColumn.Visible = column.Visible;
                gridColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                gridColumn.DefaultCellStyle.Alignment = column.Alignment == ColumnAlignment.Center ? DataGridViewContentAlignment.MiddleCenter :
                    column.Alignment == ColumnAlignment.Right ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.MiddleLeft;
                _grid.Columns.Add(gridColumn);
            }
            ShowRows();
        }

        /// <summary>Fills the grid again from the table model.</summary>
        internal void ShowRows()
        {
            _clearing = true;
            _grid.Rows.Clear();
            if (_tableModel != null && _grid.Columns.Count > 0)
            {
                foreach (Row row in _tableModel.Rows)
                {
                    int index = _grid.Rows.Add();
                    _grid.Rows[index].Height = _tableModel.RowHeight;
                    for (int i = 0; i < _grid.Columns.Count && i < row.Cells.Count; i++)
                        _grid.Rows[index].Cells[i].Value = _columnModel.Columns[i].Value(row.Cells[i]);
                }
            }
            _grid.ClearSelection();
            _clearing = false;
        }

        internal void ShowCell(int row, int cell)
        {
            if (row >= 0 && row < _grid.Rows.Count && cell >= 0 && cell < _grid.Columns.Count)
                _grid.Rows[row].Cells[cell].Value = _columnModel.Columns[cell].Value(_tableModel.Rows[row].Cells[cell]);
        }

        internal void ClearGridSelection()
        {
            _clearing = true;
            _grid.ClearSelection();
            _clearing = false;
        }

        private void Grid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (_clearing || e.RowIndex < 0 || _tableModel == null)
                return;
            SelectionEventArgs args = new SelectionEventArgs(new int[] { e.RowIndex });
            _tableModel.OnSelectionChanged(args);
            if (SelectionChanged != null)
                SelectionChanged(this, args);
        }

        private void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex == -1 && e.ColumnIndex >= 0 && HeaderRenderer != null)
                HeaderRenderer.Paint(e);
        }

        private void Grid_Paint(object sender, PaintEventArgs e)
        {
            if (_grid.Rows.Count == 0 && _noItemsText.Length > 0)
                TextRenderer.DrawText(e.Graphics, _noItemsText, Font, _grid.ClientRectangle, ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}
