using System;
using System.Windows.Forms;
using XPTable.Models;
using XPTable.Renderers;
using XPTable.Events;
using GartaFen.Core;
using System.IO;
using System.Collections;
using mscapelibrary.Properties;
using GartaFen.EditorLib.Win32;
using OpenNETCF.Desktop.Communication;

namespace mscapelibrary
{

    /// <summary>
    /// Summary description for LanguageTable.
    /// </summary>
    public class LanguageTable : System.Windows.Forms.UserControl
    {
        bool _ignore = false;
        private TextColumn textColumn;
        public bool _installFlag;
        /// <summary>
        /// This is static, so every LanguageTable shares one list. GetSelectedLanguages empties and
        /// refills it on each button click.
        /// </summary>
        private static System.Collections.ArrayList _langNames= new System.Collections.ArrayList() ;
        public static System.Collections.ArrayList LangNames
        {
            get {return _langNames;}
            set { _langNames = value;}

        }
        System.Collections.ArrayList _downloadedMlps = new System.Collections.ArrayList() ;
        private string _cabFolder;
        private string _downloadUrl;
        private RAPI _rapi ;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private XPTable.Models.Table _uiTable;
        private XPTable.Models.TableModel _tableModel;
        private XPTable.Models.ColumnModel _columnModel;
        private System.Windows.Forms.ToolStrip _uiToolStrip;
        private System.Windows.Forms.ToolStripButton _uibtn_langtable;
        private System.Windows.Forms.ToolStripDropDownButton _uiSelect;
        private System.Windows.Forms.ToolStripMenuItem _uiSelectAll;
        private System.Windows.Forms.ToolStripMenuItem _uiSelectNone;

        /// <summary>
        /// Delegate for OnComplete event.
        /// </summary>
        public delegate void OnCompleteEventHandler();

        /// <summary>
        /// Event that is raised when Wizard is complete with the process.
        /// </summary>
        public event OnCompleteEventHandler OnComplete;
        /// <summary>
        /// Member order matches cell indices: 0 is the tick, 1 the name, 2 the path. Only two
        /// columns are added, so the path cell has no column of its own.
        /// </summary>
        public enum Columns
        {
            Selection,
            Name,
            Path
        }
        /// <summary>
        /// The RAPI connection is kept only to pass on to CopyForm.
        /// </summary>
        public LanguageTable(RAPI _rapi)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // These must be done in code since the designer 
            // does not support enums
            _uiTable.HeaderRenderer = new GradientHeaderRenderer();

            CheckBoxColumn colSelection = new CheckBoxColumn(Strings.SelectionColumn);
            colSelection.Width = 20;
            colSelection.Alignment = ColumnAlignment.Center;
            colSelection.CheckStyle = CheckBoxColumnStyle.CheckBox;
            // Ticks are set in code, by the selection handler, the Select menu and AddLangs.
            colSelection.Editable = false;
            _columnModel.Columns.Add(colSelection);

            textColumn = new TextColumn(Strings.SelectLanguage);
            textColumn.Width = 200;
            textColumn.Alignment = ColumnAlignment.Left;
            textColumn.Editable = false;
            _columnModel.Columns.Add(textColumn);

            _cabFolder = Path.Combine(MscapeRegistry.InstallDirectory,"cabs");
            this._rapi = _rapi;
        }
        
        /// <summary>
        /// Add rows to table.
        /// </summary>
        /// <param name=" languageList"></param>
        /// <param name="path"></param>
        public void AddLangs(System.Collections.ArrayList languageList, string[] path)
        {
            try
            {
                // add file names to table
                for (int i = 0; i < languageList.Count; i++)
                {
                    XPTable.Models.Row row = new XPTable.Models.Row();
                    row.Cells.Add(new XPTable.Models.Cell(false));
                    // The name is padded with seven spaces for display. The comparison in AddLangs
                    // and GetSelectedLanguages trims it, so keep those trims if the padding
                    // changes.
                    row.Cells.Add(new XPTable.Models.Cell( "       "+ languageList[i].ToString()));
                    // path must have at least as many entries as languageList. Otherwise this
                    // throws, the empty catch swallows it, and only the rows added so far remain.
                    row.Cells.Add(new XPTable.Models.Cell(path[i]));
                    _tableModel.Rows.Add(row);
                }
                // auto select language table for PC style if the source mlp was extracted from PPM
                if (_installFlag && MlpExtractorForm.ExtractedFileName != null)
                {
                    foreach (Row row in _tableModel.Rows)
                    {
                        // Only the first row whose trimmed name matches is ticked, then the loop
                        // stops.
                        if (row.Cells[1].Text.Trim() == MlpExtractorForm.ExtractedFileName)
                        {
                            row.Cells[0].Checked = true;
                            UpdateSelectionEnabledItems();
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// clear all the rows of the table
        /// </summary>
        public void ClearLangs()
        {
            _tableModel.Rows.Clear();
        }

        /// <summary>
        /// Get the count of items in the tablemodel.
        /// </summary>
        public int Count
        {
            get
            {
                // Count returns 0 before the model exists.
                return (_tableModel != null ? _tableModel.Rows.Count : 0);
            }
        }
        public bool InstallFlag
        {
            get { return _installFlag; }
            set { _installFlag = value; }
        }

        /// <summary>
        /// Update labels based on whether we are uploading or downloading.
        /// Make-sure we clear selections between changes.
        /// </summary>
        public void UpdateTable(string _downloadUrl)
        {
            this._downloadUrl = _downloadUrl;
            if (_installFlag == true)
            {
                textColumn.Text = Strings.InstallLanguage;
                _uibtn_langtable.Text = Strings.Install;
            }
            else
            {
                textColumn.Text = Strings.DownloadLanguage;
                _uibtn_langtable.Text = Strings.Download;
            }
            // The button is disabled here even if rows are still ticked. It is enabled again only
            // when a tick change runs UpdateSelectionEnabledItems.
            _uibtn_langtable.Enabled = false;

        }
        /// <summary>
        /// left click handler for the upload/download button.
        /// </summary>
        private void _uibtn_langtable_Click(object sender, EventArgs e)
        {
           // This must run before CopyForm is built, since the dialog is handed _downloadedMlps.
           GetSelectedLanguages();
            if (_installFlag == true)
            {
                CopyForm frm1 = new CopyForm(_installFlag, _downloadedMlps, _downloadUrl, _rapi);
                frm1.Owner = this.FindForm();
                frm1.ShowDialog();
                // OnComplete is raised once ShowDialog returns, whatever the dialog's result.
                Completed();
            }
            else
            {
                CopyForm frm = new CopyForm(_installFlag, _downloadedMlps, _downloadUrl, _rapi);
                frm.Owner = this.FindForm();
                frm.ShowDialog();
                Completed();
            }
        }
        /// <summary>
        /// handle deselect all buttons
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_SelectNone(object sender, EventArgs e)
        {
            foreach (Row row in _tableModel.Rows)
            {
                row.Cells[0].Checked = false;
            }
            UpdateSelectionEnabledItems();
        }
        /// <summary>
        /// hanlde select all buttons
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_SelectAll(object sender, EventArgs e)
        {
            foreach (Row row in _tableModel.Rows)
            {
                row.Cells[0].Checked = true;
            }
            UpdateSelectionEnabledItems();
        }

        /// <summary>
        /// new selection event handler.
        /// Toggles the check box of the selected row and clears the selection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TableModel_SelectionChanged(object sender, SelectionEventArgs e)
        {
            // _ignore guards against re-entry: while this handler toggles a tick and clears the
            // selection, any SelectionChanged raised meanwhile is skipped. This keeps one click
            // from toggling the same row more than once.
            if (!_ignore)
            {
                _ignore = true;
                try
                {
                    // If NewSelectedIndicies is empty, this throws and the empty catch swallows
                    // it. UpdateSelectionEnabledItems below still runs and _ignore is still reset.
                    Row row = _tableModel.Rows[e.NewSelectedIndicies[0]];
                    row.Cells[0].Checked = !row.Cells[0].Checked;

                    // Clearing the selection lets a second click on the same row count as a new
                    // selection, so it toggles the tick back.
                    _tableModel.Selections.Clear();
                }
                catch (Exception ex) 
                {
                    
                }
                UpdateSelectionEnabledItems();
                _ignore = false;
            }

        }

        /// <summary>
        /// Collect each selected language into the language and mlp lists
        /// </summary>
        private void GetSelectedLanguages()
        {
            // Both lists are rebuilt from the ticks on each click, so nothing from an earlier
            // transfer is carried over.
            _downloadedMlps.Clear();
            _langNames.Clear() ;
            foreach (Row row in _tableModel.Rows)
            {
                if (row.Cells[0].Checked == true)
                {
                    try
                    {
                        // A row without a path is left out of both lists, which keeps name and mlp
                        // entries at the same index.
                        if (row.Cells[2].Text != null)
                        {
                            _langNames.Add(row.Cells[1].Text.Trim());
                            _downloadedMlps.Add(row.Cells[2].Text);
                        }
                    }
                    catch (Exception e)
                    {
                        Tracer.Error(string.Format("GetSelectedLanguages(): error {0}", e.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Enable the  buttons if there is at least one selection else disable them
        /// if there is no existing selection
        /// </summary>
        private void UpdateSelectionEnabledItems()
        {
            bool enabled = false;
            foreach (Row row in _tableModel.Rows)
            {
                if (row.Cells[0].Checked == true)
                {
                    enabled = true;
                    break;
                }
            }
            // make it show inner-blue, or outer-gray:
            bool wasEnabled = _uibtn_langtable.Enabled;
            // Enabled is only written when the state actually changes.
            if (wasEnabled != enabled)
            {
                _uibtn_langtable.Enabled = enabled;
            }
        }
        /// <summary>
        /// If the CompleteEventHandler delegate has been set, 
        /// invoke it so that Wizard can close
        /// </summary>
        private void Completed()
        {
            if (OnComplete != null)
            {
                OnComplete();
            }
        }

        /// <summary>
        /// return the actual Table , may be used by other classes.
        /// </summary>
        public XPTable.Models.Table XPTable
        {
            get{return _uiTable;}
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._columnModel = new XPTable.Models.ColumnModel();
            this._tableModel = new XPTable.Models.TableModel();
            this._uiTable = new XPTable.Models.Table();
            this._uiToolStrip = new System.Windows.Forms.ToolStrip();
            this._uibtn_langtable = new System.Windows.Forms.ToolStripButton();
            this._uiSelect = new System.Windows.Forms.ToolStripDropDownButton();
            this._uiSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this._uiSelectNone = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this._uiTable)).BeginInit();
            this._uiToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tableModel
            // 
            this._tableModel.RowHeight = 30;
            this._tableModel.SelectionChanged += new XPTable.Events.SelectionEventHandler(this.TableModel_SelectionChanged);
            // 
            // _uiTable
            // 
            this._uiTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._uiTable.BackColor = System.Drawing.SystemColors.Control;
            this._uiTable.BackgroundImage = Resources.small;
            this._uiTable.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._uiTable.ColumnModel = this._columnModel;
            this._uiTable.CustomEditKey = System.Windows.Forms.Keys.None;
            this._uiTable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._uiTable.FullRowSelect = true;
            this._uiTable.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._uiTable.HideSelection = true;
            this._uiTable.Location = new System.Drawing.Point(0, 0);
            this._uiTable.Margin = new System.Windows.Forms.Padding(0);
            this._uiTable.Name = "_uiTable";
            this._uiTable.NoItemsText = "";
            this._uiTable.SelectionBackColor = System.Drawing.Color.Transparent;
            this._uiTable.SelectionForeColor = System.Drawing.SystemColors.Desktop;
            this._uiTable.Size = new System.Drawing.Size(245, 268);
            this._uiTable.SortedColumnBackColor = System.Drawing.Color.Transparent;
            this._uiTable.TabIndex = 1;
            this._uiTable.TableModel = this._tableModel;
            this._uiTable.UnfocusedSelectionBackColor = System.Drawing.Color.Transparent;
            // 
            // _uiToolStrip
            // 
            this._uiToolStrip.BackColor = System.Drawing.SystemColors.Control;
            this._uiToolStrip.BackgroundImage = Resources.MenuBackground;
            this._uiToolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._uiToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._uiToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._uibtn_langtable,
            this._uiSelect});
            this._uiToolStrip.Location = new System.Drawing.Point(0, 231);
            this._uiToolStrip.Name = "_uiToolStrip";
            this._uiToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._uiToolStrip.Size = new System.Drawing.Size(245, 25);
            this._uiToolStrip.TabIndex = 3;
            this._uiToolStrip.Text = "toolStrip1";
            // 
            // _uibtn_langtable
            // 
            this._uibtn_langtable.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._uibtn_langtable.Enabled = false;
            this._uibtn_langtable.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this._uibtn_langtable.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._uibtn_langtable.Name = "_uibtn_langtable";
            this._uibtn_langtable.Size = new System.Drawing.Size(23, 22);
            this._uibtn_langtable.Click += new System.EventHandler(this._uibtn_langtable_Click);
            // 
            // _uiSelect
            // 
            this._uiSelect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._uiSelectAll,
            this._uiSelectNone});
            this._uiSelect.Image = Resources.SelectIcon;
            this._uiSelect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._uiSelect.Name = "_uiSelect";
            this._uiSelect.Size = new System.Drawing.Size(76, 22);
            this._uiSelect.Text = "   Select";
            // 
            // _uiSelectAll
            // 
            this._uiSelectAll.Image = Resources.SelectIcon;
            this._uiSelectAll.Name = "_uiSelectAll";
            this._uiSelectAll.Size = new System.Drawing.Size(103, 22);
            this._uiSelectAll.Text = "All";
            this._uiSelectAll.Click += new System.EventHandler(this.Button_SelectAll);
            // 
            // _uiSelectNone
            // 
            this._uiSelectNone.Image = Resources.SelectNoneIcon;
            this._uiSelectNone.Name = "_uiSelectNone";
            this._uiSelectNone.Size = new System.Drawing.Size(103, 22);
            this._uiSelectNone.Text = "None";
            this._uiSelectNone.Click += new System.EventHandler(this.Button_SelectNone);
            // 
            // LanguageTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this._uiToolStrip);
            this.Controls.Add(this._uiTable);
            this.DoubleBuffered = true;
            this.Name = "LanguageTable";
            this.Size = new System.Drawing.Size(245, 256);
            ((System.ComponentModel.ISupportInitialize)(this._uiTable)).EndInit();
            this._uiToolStrip.ResumeLayout(false);
            this._uiToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
