// Stand-in for the XPTable models (XPTable.Models): the table's rows and cells (TableModel, Row,
// Cell), its columns (ColumnModel and the check box, image, text, number and date columns) and
// the selection event; only the members 018's LibraryTable and LanguageTable use. A change to the
// model shows at once in the Table (Table.cs) the model is given to.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace XPTable.Events
{
    /// <summary>
    /// XPTable's event data also gives the old selection and the selection bounds; this one carries
    /// only the new selection.
    /// </summary>
    public class SelectionEventArgs : EventArgs
    {
        public SelectionEventArgs(int[] newSelectedIndicies)
        {
            NewSelectedIndicies = newSelectedIndicies;
        }

        /// <summary>The rows selected now, by index in the model.</summary>
        public int[] NewSelectedIndicies { get; private set; }
    }

    public delegate void SelectionEventHandler(object sender, SelectionEventArgs e);
}

namespace XPTable.Models
{
    using XPTable.Events;

    public enum ColumnAlignment { Left, Center, Right }

    public enum CheckBoxColumnStyle { CheckBox, Dome }

    /// <summary>One value of a row: a text, a check, an image or any data (a number, a date).</summary>
    public class Cell
    {
        private string _text;
        private object _data;
        private bool _checked;

        public Cell(string text) { _text = text; }
        public Cell(object data) { _data = data; _text = data == null ? null : data.ToString(); }
        public Cell(bool isChecked) { _checked = isChecked; }
        public Cell(string text, Image image) { _text = text; Image = image; }

        internal Row Row;

        /// <summary>
        /// The image can be given only through the constructor here, while XPTable's Cell.Image can
        /// also be set later.
        /// </summary>
        public Image Image { get; private set; }

        public string Text
        {
            get { return _text; }
            set { _text = value; Changed(); }
        }

        public object Data
        {
            get { return _data; }
            set { _data = value; Changed(); }
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; Changed(); }
        }

        private void Changed()
        {
            if (Row != null)
                Row.CellChanged(this);
        }
    }

    public class CellCollection : Collection<Cell>
    {
        private readonly Row _row;

        internal CellCollection(Row row) { _row = row; }

        protected override void InsertItem(int index, Cell item)
        {
            item.Row = _row;
            base.InsertItem(index, item);
        }
    }

    public class Row
    {
        public Row() { Cells = new CellCollection(this); }

        internal TableModel Model;

        public CellCollection Cells { get; private set; }

        public object Tag { get; set; }

        internal void CellChanged(Cell cell)
        {
            if (Model != null && Model.Table != null)
                Model.Table.ShowCell(Model.Rows.IndexOf(this), Cells.IndexOf(cell));
        }
    }

    /// <summary>
    /// Only adding rows and clearing refresh the shown table; removing or replacing a row does not,
    /// whereas XPTable's table updates on any change to its rows.
    /// </summary>
    public class RowCollection : Collection<Row>
    {
        private readonly TableModel _model;

        internal RowCollection(TableModel model) { _model = model; }

        protected override void InsertItem(int index, Row item)
        {
            item.Model = _model;
            base.InsertItem(index, item);
            if (_model.Table != null)
                _model.Table.ShowRows();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            if (_model.Table != null)
                _model.Table.ShowRows();
        }
    }

    /// <summary>The rows selected in the table.</summary>
    public class Selections
    {
        private readonly TableModel _model;

        internal Selections(TableModel model) { _model = model; }

        public void Clear()
        {
            if (_model.Table != null)
                _model.Table.ClearGridSelection();
        }
    }

    public class TableModel
    {
        private int _rowHeight = 20;

        public TableModel()
        {
            Rows = new RowCollection(this);
            Selections = new Selections(this);
        }

        internal Table Table;

        public RowCollection Rows { get; private set; }

        public Selections Selections { get; private set; }

        public int RowHeight
        {
            get { return _rowHeight; }
            set { _rowHeight = value; if (Table != null) Table.ShowRows(); }
        }

        public event SelectionEventHandler SelectionChanged;

        internal void OnSelectionChanged(SelectionEventArgs e)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, e);
        }
    }

    /// <summary>A column: its header, width and look; it turns a cell into what the grid shows.</summary>
    public abstract class Column
    {
        private string _text;
        private int _width;
        private bool _visible = true;

        protected Column(string text, int width)
        {
            _text = text;
            _width = width;
        }

        internal ColumnModel Model;

        public bool Editable { get; set; }

        public ColumnAlignment Alignment { get; set; }

        public string Text
        {
            get { return _text; }
            set { _text = value; Changed(); }
        }

        public int Width
        {
            get { return _width; }
            set { _width = value; Changed(); }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; Changed(); }
        }

        private void Changed()
        {
            if (Model != null && Model.Table != null)
                Model.Table.ShowColumns();
        }

        internal virtual DataGridViewColumn CreateGridColumn()
        {
            return new DataGridViewTextBoxColumn();
        }

        internal virtual object Value(Cell cell)
        {
            return cell.Text;
        }
    }

    public class TextColumn : Column
    {
        public TextColumn(string text) : base(text, 75) { }
        public TextColumn(string text, int width) : base(text, width) { }
    }

    public class NumberColumn : Column
    {
        public NumberColumn(string text, int width) : base(text, width) { }

        internal override object Value(Cell cell)
        {
            return cell.Data;
        }
    }

    public class DateTimeColumn : Column
    {
        public DateTimeColumn(string text, int width) : base(text, width) { }

        public bool ShowDropDownButton { get; set; }

        public DateTimePickerFormat DateTimeFormat { get; set; }

        public string CustomDateTimeFormat { get; set; }

        internal override object Value(Cell cell)
        {
            if (!(cell.Data is DateTime))
                return cell.Text;
            DateTime time = (DateTime)cell.Data;
            switch (DateTimeFormat)
            {
                case DateTimePickerFormat.Custom: return time.ToString(CustomDateTimeFormat);
                case DateTimePickerFormat.Short: return time.ToShortDateString();
                case DateTimePickerFormat.Time: return time.ToLongTimeString();
                default: return time.ToLongDateString();
            }
        }
    }

    public class CheckBoxColumn : Column
    {
        public CheckBoxColumn(string text) : base(text, 20) { }

        public CheckBoxColumnStyle CheckStyle { get; set; }

        internal override DataGridViewColumn CreateGridColumn()
        {
            return new DataGridViewCheckBoxColumn();
        }

        internal override object Value(Cell cell)
        {
            return cell.Checked;
        }
    }

    public class ImageColumn : Column
    {
        public ImageColumn(string text, Image image, int width) : base(text, width)
        {
            Image = image;
        }

        public Image Image { get; private set; }

        internal override DataGridViewColumn CreateGridColumn()
        {
            DataGridViewImageColumn column = new DataGridViewImageColumn();
            column.ImageLayout = DataGridViewImageCellLayout.Zoom;
            column.DefaultCellStyle.NullValue = null;
            return column;
        }

        internal override object Value(Cell cell)
        {
            return cell.Image;
        }
    }

    public class ColumnCollection : Collection<Column>
    {
        private readonly ColumnModel _model;

        internal ColumnCollection(ColumnModel model) { _model = model; }

        protected override void InsertItem(int index, Column item)
        {
            item.Model = _model;
            base.InsertItem(index, item);
            if (_model.Table != null)
                _model.Table.ShowColumns();
        }
    }

    public class ColumnModel
    {
        public ColumnModel() { Columns = new ColumnCollection(this); }

        internal Table Table;

        public ColumnCollection Columns { get; private set; }
    }
}
