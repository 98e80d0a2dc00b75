using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using XPTable.Events;
using XPTable.Models;
using XPTable.Renderers;
using GartaFen.Core;
using System.Threading;
using mscapelibrary.Properties;
using mscapelibrary.Utilities;
using System.IO;

namespace mscapelibrary
{
	public class LibraryTable : UserControl
    {
        #region Columns
        /// <summary>
        /// The order matches the order in which columns are added and the order of cells in
        /// AddMscape. The code reads cells by literal index (0 check, 3 size, 4 path). A seventh,
        /// date, cell follows Version.
        /// </summary>
        public enum Columns
        {
            Selection,
            Icon,
            Name,
            Size,
            Path,
            Version,
        }
        #endregion

        #region Delegates

        private delegate void AddMscapeEventHandler(MscapeInfo info, string path);

        private delegate void IntEventHandler(int i);
        
		public delegate void HeadersEventHandler(Dictionary<string, MscapeInfo> scapes);

	    public delegate ToolStripItem[] FillCopyOptionsEventHandler();

        public delegate void SelectionStatusChangedEventHandler(bool newStatus);

		#endregion

		#region Fields

		private IContainer components;
	    private Table _uiTable;
	    private TableModel _tableModel;
	    private ColumnModel _columnModel;
        private ToolStrip _uiToolStrip;
        private ToolStripButton _uiDelete;
        private ToolStripDropDownButton _uiSelect;
        private ToolStripMenuItem _uiSelectAll;
        private ToolStripMenuItem _uiSelectNone;
        private ToolStripDropDownButton _uiCopyTo;
        private Dictionary<string, MscapeInfo> _mscapes = new Dictionary<string, MscapeInfo>();
        private object _locker = new object();
        private object _updateSizeLocker = new Object();
        private ToolStripLabel _uiSpaceText;
        private bool _calculateLocalSizes = true;
        private ToolStripSeparator toolStripSeparator1;
        private ToolTip _toolTip;
	    private bool _ignore;
        private ActionList _actionList = new ActionList();

        #endregion Fields

		#region Constructors and Destructors

		public LibraryTable()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

            _uiTable.HeaderRenderer = new GradientHeaderRenderer();

            var checkboxColumn = new CheckBoxColumn(Strings.SelectionColumn)
            {
                Width = 16,
                Alignment = ColumnAlignment.Center,
                CheckStyle = CheckBoxColumnStyle.Dome,
                Editable = false,
            };
            _columnModel.Columns.Add(checkboxColumn);

            var imageColumn = new ImageColumn(Strings.IconColumn, null, 35)
            {
                Alignment = ColumnAlignment.Center,
            };
            _columnModel.Columns.Add(imageColumn);

            var nameColumn = new TextColumn(Strings.NameColumn, 150)
            {
                Editable = false,
            };
            _columnModel.Columns.Add(nameColumn);

            var sizeColumn = new NumberColumn(Strings.SizeColumn, 2);
            sizeColumn.Width = 40;
            sizeColumn.Editable = false;
            sizeColumn.Alignment = ColumnAlignment.Right;
            _columnModel.Columns.Add(sizeColumn);

            var pathColumn = new TextColumn(Strings.PathColumn, 150)
            {
                Visible = false,
                Editable = false
            };
            // Hidden, but its cell holds the local path that the size pass and GetSelectedMscapes
            // rely on.
            _columnModel.Columns.Add(pathColumn);

            var versionColumn = new TextColumn(Strings.VersionColumn, 50)
            {
                Visible = true,
                Editable = false,
                Alignment = ColumnAlignment.Right
            };
            _columnModel.Columns.Add(versionColumn);

            var DateModifiedColumn = new DateTimeColumn("Modified", 120)
            {
                Visible = true,
                Editable = false,
                Alignment = ColumnAlignment.Left,
                ShowDropDownButton = false,
                DateTimeFormat = DateTimePickerFormat.Custom,
                CustomDateTimeFormat = "hh:mm:ss dd/MM/yy"
            };
            _columnModel.Columns.Add(DateModifiedColumn);

            _uiSelectAll.Text = Strings.SelectAll;
            _uiSelectNone.Text = Strings.SelectNone;
            _uiDelete.Text = Strings.DeleteSelected;
            _uiSelect.Text = Strings.Select;
            _uiCopyTo.Text = Strings.CopyTo;
		}

	    #endregion Constructors and Destructors

		#region Public Events

		public event SelectionStatusChangedEventHandler SelectionStatusChanged;

		public event HeadersEventHandler DeletePressed;

	    public event FillCopyOptionsEventHandler FillCopyOptions;

		#endregion Public Events

		#region Public Properties

        private Themes _theme;
	    public Themes Theme
	    {
	        get
	        {
	            return _theme;
	        }
            set
	        {
	            _theme = value;
                // Any other theme value leaves the background image unchanged.
                switch (_theme)
                {
                    case Themes.Blue:
                        _uiTable.BackgroundImage = Resources.BlueBar_up_slice2;
                        break;
                    case Themes.Gold:
                        _uiTable.BackgroundImage = Resources.GoldBar_up_slice2;
                        break;
                }
	        }
	    }

	    public enum Themes
	    {
	        Blue,
	        Gold,
	    }

        /// <summary>
        /// A negative value hides the free-space label.
        /// </summary>
        public int MBFreeSpace
        {
            get
            {
                return _mbFree;
            }
            set
            {
                _mbFree = value;
                if (_mbFree > -1)
                {
                    _uiSpaceText.Visible = true;
                    _uiSpaceText.Text = _mbFree + Strings.MBFree;
                }
                else
                {
                    _uiSpaceText.Visible = false;
                }
            }
        }

        private int _mbFree;

        public Table XPTable
        {
            get
            {
                return _uiTable;
            }
        }

        public bool CalculateLocalSizes
        {
            get { return _calculateLocalSizes; }
            set { _calculateLocalSizes = value; }
        }

        public int Count
        {
            get
            {
                // Returns 0 when there is no table model.
                if(_tableModel != null)
                {
                    return _tableModel.Rows.Count;
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion Public Properties

        #region Public Methods

	    /// <summary>
	    /// Adds directly to the table model, so it must run on the UI thread; the fill thread calls
	    /// it through Invoke.
	    /// </summary>
	    public void AddMscape(MscapeInfo info, string localPath)
	    {
            // Create icon if exists
            var header = info.Header;
	        var thumbPath = Path .Combine(Path.Combine(Path.GetDirectoryName(localPath), header.ContentFolder), "_icon.jpg");
            Image icon = null;
            FileStream fs = null;
            try
	        {
	            // The icon is read from _icon.jpg in the content folder beside the local path. A
	            // missing or unreadable file falls back to the default icon.
	            if (File.Exists(thumbPath))
	            {
	                fs = new FileStream(thumbPath, FileMode.Open);
	                using (var loaded = Image.FromStream(fs))
	                {
	                    icon = new Bitmap(loaded);
	                }
	            }
	        }
	        catch (Exception)
	        {
	        }
	        finally
	        {
	            if(fs != null)
	            {
	                fs.Close();
	            }
	        }
            if (icon == null)
            {
                icon = Resources.defaultIcon;
            }

            // Add row
            var row = new Row();
            row.Cells.Add(new Cell(false));
            row.Cells.Add(new Cell(string.Empty, icon));
            row.Cells.Add(new Cell(header.Title));
            // Left empty so Thread_UpdateSizes knows to measure this row.
            row.Cells.Add(new Cell(string.Empty));
            row.Cells.Add(new Cell(localPath));
            row.Cells.Add(new Cell(header.MediascapeVersion));
            row.Cells.Add(new Cell(info.Modified));
            row.Tag = info;
            _tableModel.Rows.Add(row);
	    }

        public void ClearMscapes()
        {
            _tableModel.Rows.Clear();
        }

	    /// <summary>
	    /// While a fill is running, this only asks it to stop and queues the new fill; the running
	    /// fill's finally block hands the queue to _actionList.Execute on the UI thread. When idle,
	    /// the fill starts at once on a thread-pool thread, counted as running from here so that a
	    /// later fill can't overtake it.
	    /// </summary>
	    public void ReplaceMscapes(Dictionary<string, MscapeInfo> mscapes)
	    {
	        if (_running)
	        {
	            _stop = true;
	            _actionList.Add(Thread_RedrawLibrary, mscapes);
	        }
	        else
	        {
	            _running = true;
	            ThreadPool.QueueUserWorkItem(Thread_RedrawLibrary, mscapes);
	        }
	    }
        
	    private bool _running;
	    private bool _stop;
        /// <summary>
        /// Runs on a worker thread. Every table change is marshalled to the UI thread. It clears
        /// the table, adds one row per entry in dictionary order, then optionally fills in sizes.
        /// </summary>
        private void Thread_RedrawLibrary(object state)
        {
            MscapeInfo info;
            string path;
            try
            {
                _running = true;
                _stop = false;
                _mscapes = (Dictionary<string, MscapeInfo>)state;

                // Pool threads are reused and a thread's Name can be set only once; a second
                // assignment throws InvalidOperationException.
                if (Thread.CurrentThread.Name == null)
                {
                    Thread.CurrentThread.Name = "Redraw Library";
                }
                Tracer.Information("Running Thread_RedrawLibrary on thread {0}", Thread.CurrentThread.Name);
                lock (_locker)
                {
                    // Clear the table
                    MethodInvoker clearMethodInvoker = delegate
                    {
                        _tableModel.Rows.Clear();
                    };
                    Invoke(clearMethodInvoker);

                    foreach (KeyValuePair<string, MscapeInfo> item in _mscapes)
                    {
                        info = item.Value;
                        path = item.Key;
                        AddMscapeEventHandler addMscapeMethodInvoker = delegate(MscapeInfo info2, string path2)
                        {
                            Tracer.Information("Added '{0}' to list", info2.Header.Title);
                            AddMscape(info2, path2);
                        };
                        // Invoke waits, so each row is in the table before _stop is checked. When
                        // a stop is requested, the row being added still appears.
                        Invoke(addMscapeMethodInvoker, new object[] { info, path });
                        if(_stop)
                        {
                            // Returning skips the size pass, but the finally block still clears
                            // _running and runs the queued work.
                            return;
                        }
                    }
                }

                if(_calculateLocalSizes)
                {
                    Thread_UpdateSizes(null);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(string.Format("LibraryTable.Thread_RedrawLibrary exited with {0}. {1}", ex.GetType().Name, ex.Message));
            }
            finally
            {
                _running = false;
                MethodInvoker methodInvoker = delegate
                {
                    Tracer.Information("LibraryTable. Redraw complete");
                    _actionList.Execute();
                };
                // BeginInvoke posts the queued work to the UI thread without making this worker
                // wait for it.
                try
                {
                    BeginInvoke(methodInvoker);
                }
                catch (InvalidOperationException ex)
                {
                    Tracer.Error(string.Format("LibraryTable.Thread_RedrawLibrary could not post completion. {0}", ex.Message));
                }
            }
        }

        private void Thread_UpdateSizes(object state)
        {
            int i;
            try
            {
                lock (_updateSizeLocker)
                {
                    // Rows.Count is read on each pass, so rows added or removed meanwhile change
                    // how far the loop goes.
                    for (i = 0; i < _tableModel.Rows.Count; i++)
                    {
                        // The index is passed as an argument rather than captured, so each posted
                        // call sees its own row and not the loop's final value of i.
                        IntEventHandler iee = delegate(int index)
                        {
                            try
                            {
                                var row = _tableModel.Rows[index];
                                // Only rows whose size cell is still empty are measured; AddMscape
                                // creates that cell empty.
                                if (row != null && row.Cells[3].Text == string.Empty)
                                {
                                    string path = row.Cells[4].Text;
                                    MscapeInfo info = (MscapeInfo)row.Tag;
                                    string contentFolder = Path.Combine(Path.GetDirectoryName(path), info.Header.ContentFolder);
                                    // This directory walk runs inside the posted delegate, so it
                                    // executes on the UI thread.
                                    long size = string.IsNullOrEmpty(info.Header.ContentFolder) ? 0 : DirectorySize(new DirectoryInfo(contentFolder));
                                    row.Cells[3].Data = SizeToString(size);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        };
                        BeginInvoke(iee, i);
                        // Spaces the posted calls out so the UI thread can handle other messages
                        // between them; 100 rows take about 5 seconds.
                        Thread.Sleep(50);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(string.Format("LibraryTable.Thread_UpdateSizes exited with {0}. {1}", ex.GetType().Name, ex.Message));
            }
        }
        
        /// <summary>
        /// Returns whole megabytes, not text. Below 1024 bytes gives 0, anything from 1 KB up to 1
        /// MB gives 1, and larger sizes are truncated: 5,767,168 bytes (5.5 MB) gives 5.
        /// </summary>
        public int SizeToString(long size)
        {
            if (size < 1024)
            {
                return 0;
            }
            if (size < 1048576)
            {
                return 1;
            }
            long mb = size/1048576;
            return (int) mb;
        }

        /// <summary>
        /// Sums all file lengths recursively. Any exception ends the walk of that directory and
        /// returns what was summed so far, so a folder that does not exist counts as 0.
        /// </summary>
        public static long DirectorySize(DirectoryInfo dirInfo)
        {
            long size = 0;
            try
            {
                foreach (FileInfo currentFileInfo in dirInfo.GetFiles())
                {
                    size += currentFileInfo.Length;
                }
                foreach (DirectoryInfo currentSubInfo in dirInfo.GetDirectories())
                {
                    size += DirectorySize(currentSubInfo);
                }
            }
            catch (Exception)
            {
            }
            return size;
        }

        public Dictionary<string, MscapeInfo> GetSelectedMscapes()
        {
            var scapes = new Dictionary<string, MscapeInfo>();
            foreach (Row row in _tableModel.Rows)
            {
                if (row.Cells[0].Checked)
                {
                    try
                    {
                        // Keyed by the hidden path cell. A duplicate path makes Add throw, and the
                        // error is logged, so the first row with that path wins.
                        scapes.Add(row.Cells[4].Text, (MscapeInfo)row.Tag);
                    }
                    catch (Exception ex)
                    {
                        Tracer.Error(string.Format("GetSelectedMscapes(): error {0}", ex.Message));
                    }
                }
            }
            return scapes;
        }

	    #endregion Public Methods

		#region Private Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._columnModel = new XPTable.Models.ColumnModel();
            this._tableModel = new XPTable.Models.TableModel();
            this._uiTable = new XPTable.Models.Table();
            this._uiToolStrip = new System.Windows.Forms.ToolStrip();
            this._uiCopyTo = new System.Windows.Forms.ToolStripDropDownButton();
            this._uiDelete = new System.Windows.Forms.ToolStripButton();
            this._uiSelect = new System.Windows.Forms.ToolStripDropDownButton();
            this._uiSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this._uiSelectNone = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._uiSpaceText = new System.Windows.Forms.ToolStripLabel();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._uiTable)).BeginInit();
            this._uiToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tableModel
            // 
            this._tableModel.RowHeight = 50;
            this._tableModel.SelectionChanged += new XPTable.Events.SelectionEventHandler(this.TableModel_SelectionChanged);
            // 
            // _uiTable
            // 
            this._uiTable.BackColor = System.Drawing.SystemColors.Control;
            this._uiTable.BackgroundImage = global::mscapelibrary.Properties.Resources.BlueBar_up_slice2;
            this._uiTable.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._uiTable.ColumnModel = this._columnModel;
            this._uiTable.CustomEditKey = System.Windows.Forms.Keys.None;
            this._uiTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiTable.FullRowSelect = true;
            this._uiTable.HideSelection = true;
            this._uiTable.Location = new System.Drawing.Point(0, 0);
            this._uiTable.Name = "_uiTable";
            this._uiTable.NoItemsText = "*No mediascapes found";
            this._uiTable.SelectionBackColor = System.Drawing.Color.Transparent;
            this._uiTable.SelectionForeColor = System.Drawing.SystemColors.Desktop;
            this._uiTable.Size = new System.Drawing.Size(360, 317);
            this._uiTable.SortedColumnBackColor = System.Drawing.Color.Transparent;
            this._uiTable.TabIndex = 1;
            this._uiTable.TableModel = this._tableModel;
            this._uiTable.UnfocusedSelectionBackColor = System.Drawing.Color.Transparent;
            // 
            // _uiToolStrip
            // 
            this._uiToolStrip.BackColor = System.Drawing.SystemColors.Control;
            this._uiToolStrip.BackgroundImage = global::mscapelibrary.Properties.Resources.MenuBackground;
            this._uiToolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._uiToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._uiToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._uiCopyTo,
            this._uiDelete,
            this._uiSelect,
            this.toolStripSeparator1,
            this._uiSpaceText});
            this._uiToolStrip.Location = new System.Drawing.Point(0, 317);
            this._uiToolStrip.Name = "_uiToolStrip";
            this._uiToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._uiToolStrip.ShowItemToolTips = false;
            this._uiToolStrip.Size = new System.Drawing.Size(360, 25);
            this._uiToolStrip.TabIndex = 2;
            this._uiToolStrip.Text = "toolStrip1";
            // 
            // _uiCopyTo
            // 
            this._uiCopyTo.Enabled = false;
            this._uiCopyTo.Image = global::mscapelibrary.Properties.Resources.back;
            this._uiCopyTo.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._uiCopyTo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._uiCopyTo.Name = "_uiCopyTo";
            this._uiCopyTo.Size = new System.Drawing.Size(86, 22);
            this._uiCopyTo.Text = "*Copy To";
            this._uiCopyTo.DropDownOpening += new System.EventHandler(this.CopyTo_DropDownOpening);
            // 
            // _uiDelete
            // 
            this._uiDelete.Enabled = false;
            this._uiDelete.Image = global::mscapelibrary.Properties.Resources.delete;
            this._uiDelete.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._uiDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._uiDelete.Name = "_uiDelete";
            this._uiDelete.Size = new System.Drawing.Size(65, 22);
            this._uiDelete.Text = "*Delete";
            this._uiDelete.Click += new System.EventHandler(this.Button_Delete);
            // 
            // _uiSelect
            // 
            this._uiSelect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._uiSelectAll,
            this._uiSelectNone});
            this._uiSelect.Image = global::mscapelibrary.Properties.Resources.SelectIcon;
            this._uiSelect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._uiSelect.Name = "_uiSelect";
            this._uiSelect.Size = new System.Drawing.Size(72, 22);
            this._uiSelect.Text = "*Select";
            // 
            // _uiSelectAll
            // 
            this._uiSelectAll.Image = global::mscapelibrary.Properties.Resources.SelectIcon;
            this._uiSelectAll.Name = "_uiSelectAll";
            this._uiSelectAll.Size = new System.Drawing.Size(108, 22);
            this._uiSelectAll.Text = "*All";
            this._uiSelectAll.Click += new System.EventHandler(this.Button_SelectAll);
            // 
            // _uiSelectNone
            // 
            this._uiSelectNone.Image = global::mscapelibrary.Properties.Resources.SelectNoneIcon;
            this._uiSelectNone.Name = "_uiSelectNone";
            this._uiSelectNone.Size = new System.Drawing.Size(108, 22);
            this._uiSelectNone.Text = "*None";
            this._uiSelectNone.Click += new System.EventHandler(this.Button_SelectNone);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // _uiSpaceText
            // 
            this._uiSpaceText.Name = "_uiSpaceText";
            this._uiSpaceText.Size = new System.Drawing.Size(53, 22);
            this._uiSpaceText.Text = "*MB free";
            // 
            // _toolTip
            // 
            this._toolTip.IsBalloon = true;
            this._toolTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            // 
            // LibraryTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this._uiTable);
            this.Controls.Add(this._uiToolStrip);
            this.DoubleBuffered = true;
            this.Name = "LibraryTable";
            this.Size = new System.Drawing.Size(360, 342);
            ((System.ComponentModel.ISupportInitialize)(this._uiTable)).EndInit();
            this._uiToolStrip.ResumeLayout(false);
            this._uiToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void TableModel_SelectionChanged(object sender, SelectionEventArgs e)
        {
            if (!_ignore)
            {
                _ignore = true;
                try
                {
                    // A row click toggles its check box instead of leaving it selected. When the
                    // new selection is empty, indexing throws and is swallowed.
                    Row row = _tableModel.Rows[e.NewSelectedIndicies[0]];
                    row.Cells[0].Checked = !row.Cells[0].Checked;
                    // Clearing the selection lets a second click on the same row register again.
                    // _ignore stops this handler from reacting to selection changes it makes
                    // itself.
                    _tableModel.Selections.Clear();
                }
                catch (Exception)
                {
                    //ignore
                }
                UpdateSelectionEnabledItems();
                _ignore = false;
            }
        }

        private void UpdateSelectionEnabledItems()
        {
            bool anyChecked = false;
            foreach (Row row in _tableModel.Rows)
            {
                if (row.Cells[0].Checked)
                {
                    anyChecked = true;
                    break;
                }
            }
            // The event fires only when the state flips between none checked and some checked.
            // Delete's Enabled doubles as the stored state, and Copy To follows it.
            if (_uiDelete.Enabled != anyChecked)
            {
                _uiDelete.Enabled = anyChecked;
                _uiCopyTo.Enabled = anyChecked;
                if (SelectionStatusChanged != null)
                {
                    SelectionStatusChanged(anyChecked);
                }
            }
        }


        private void Button_Delete(object sender, EventArgs e)
        {
            if (DeletePressed != null)
            {
                Dictionary<string, MscapeInfo> scapes = GetSelectedMscapes();
                DeletePressed(scapes);
            }
        }

        private void Button_SelectNone(object sender, EventArgs e)
        {
            foreach (Row row in _tableModel.Rows)
            {
                row.Cells[0].Checked = false;
            }
            UpdateSelectionEnabledItems();
        }

        private void Button_SelectAll(object sender, EventArgs e)
        {
            foreach (Row row in _tableModel.Rows)
            {
                row.Cells[0].Checked = true;
            }
            UpdateSelectionEnabledItems();
        }

        private void CopyTo_DropDownOpening(object sender, EventArgs e)
        {
            // turns out dynamic clearing here doesn't work as the operation is not
            // completed when the event is fired :(
            for (int i = _uiCopyTo.DropDownItems.Count - 1; i >= 0; i--)
            {
                var item = (ToolStripMenuItem)_uiCopyTo.DropDownItems[i];
                _uiCopyTo.DropDownItems.Remove(item);
                item.Dispose();
            }

            // clear everything
            _uiCopyTo.DropDownItems.Clear();

            if (FillCopyOptions != null)
            {
                // The menu is rebuilt from FillCopyOptions on every opening, and the previous
                // items are disposed.
                _uiCopyTo.DropDownItems.AddRange(FillCopyOptions());
            }
        }


        #endregion Private Methods

        public void ClearSelection()
        {
            // Unchecks every row and updates the buttons, raising SelectionStatusChanged if
            // something was checked.
            Button_SelectNone(this, System.EventArgs.Empty);
        }
    }
}
