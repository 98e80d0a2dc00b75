using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GartaFen.Attributes.Type;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.EditorLib;

namespace EaselEditor.Forms
{
    /// <summary>
    /// Find a method or property in a Mediascape.
    /// </summary>
    public class FindUsagesForm : GradientForm
    {
        /// <summary>
        /// Replaced with a new list on each search that gets past pattern building; sw_ItemFound
        /// appends to it during the walk, and FillList reads it.
        /// </summary>
        private ArrayList				_usages				= new ArrayList();
        private IContainer				components;
        private Button					_uiClose;
        private ListView				_listView;
        private ImageList				_imageList;
        private Button					_uiFindUsages;
        private TextBox					_uiObjectName;
        private ColumnHeader			_headerObjectName;
        private ColumnHeader			_headerEventName;
        private ColumnHeader			_headerCode;
        private ColumnHeader			_headerLineNumber;
        private ListViewColumnSorter	_columnSorter		= new ListViewColumnSorter();
        private Regex					_regex;
        private Label					label2;
        private CheckBox				_uiMatchWholeWord;
        private Label					_uiNoResults;

        /// <summary>
        /// Usage
        /// </summary>
        public class Usage
        {
            private IScriptObject	_object;
            private int				_lineNumber;
            private string			_eventName	= "";
            private string			_code		= "";

            /// <summary>
            /// Usage
            /// </summary>
            /// <param name="scriptObject">Script object</param>
            /// <param name="eventName">Event name</param>
            /// <param name="lineNumber">Line number</param>
            /// <param name="code">Code</param>
            public Usage( IScriptObject scriptObject, string eventName, int lineNumber, string code )
            {
                _object			= scriptObject;
                _eventName		= eventName;
                _lineNumber		= lineNumber;
                _code			= code;
            }

            /// <summary>
            /// The script object.
            /// </summary>
            public IScriptObject ScriptObject
            {
                get{ return _object; }
                set{ _object = value; }
            }

            /// <summary>
            /// Event name.
            /// </summary>
            public string EventName
            {
                get{ return this._eventName; }
                set{ this._eventName = value; }
            }

            /// <summary>
            /// Line number.
            /// </summary>
            public int LineNumber
            {
                get{ return this._lineNumber; }
                set{ this._lineNumber = value; }
            }

            /// <summary>
            /// The code.
            /// </summary>
            public string Code
            {
                get{ return _code; }
                // Only values set through this property are trimmed; the constructor stores the
                // code exactly as passed.
                set{ _code = value.Trim(); }
            }
        }

        public FindUsagesForm()
        {
            components = null;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The image list comes from the shared ProjectIcons instance, so the indexes set in
            // FillList refer to that same list.
            _imageList				= ProjectIcons.Instance.ImageList;
            _listView.SmallImageList= _imageList;

            // The sorter is attached once here; ListView_ColumnClick only changes its column and
            // order, then calls Sort.
            _listView.ListViewItemSorter = _columnSorter;
        }

        /// <summary>
        /// The object name.
        /// </summary>
        public string SearchTerm
        {
            get{ return this._uiObjectName.Text; }
            set{ this._uiObjectName.Text = value; }
        }

        /// <summary>
        /// Whether or not it matches whole word only.
        /// </summary>
        public bool MatchWholeWord
        {
            get { return this._uiMatchWholeWord.Checked; }
            set { this._uiMatchWholeWord.Checked = value; }
        }

        private void FillList()
        {
            this._listView.Items.Clear();

            StringBuilder builder;

            foreach ( Usage usage in _usages )
            {
                // Handler lines are split on '\n' only, so CRLF code still ends in '\r'; tabs and
                // breaks are stripped so each row shows one line.
                builder = new StringBuilder( usage.Code );

                builder.Replace( "\t", "" );
                builder.Replace( "\r", "" );
                builder.Replace( "\n", "" );
                
                ListViewItem item = new ListViewItem( new string[]{ usage.ScriptObject.Name, usage.EventName, usage.LineNumber.ToString(), builder.ToString() } );
                // The selection handler reads the script object back from Tag, so it must stay an
                // IScriptObject.
                item.Tag = usage.ScriptObject;
                ListViewItem listViewItem = this._listView.Items.Add( item );
                listViewItem.ImageIndex = ProjectIcons.Instance.GetImageIndexForType(usage.ScriptObject.GetType());
            }

            // The label covers the list at the same location and size, so it hides the empty list
            // when there are no hits.
            this._uiNoResults.Visible = _usages.Count == 0;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && components != null ) 
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {"Stuff", "OnLoaded", "12", "if (Stuff.Things == 23)"}, -1);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindUsagesForm));
            this._uiClose = new System.Windows.Forms.Button();
            this._listView = new System.Windows.Forms.ListView();
            this._headerObjectName = new System.Windows.Forms.ColumnHeader();
            this._headerEventName = new System.Windows.Forms.ColumnHeader();
            this._headerLineNumber = new System.Windows.Forms.ColumnHeader();
            this._headerCode = new System.Windows.Forms.ColumnHeader();
            this._uiNoResults = new System.Windows.Forms.Label();
            this._uiFindUsages = new System.Windows.Forms.Button();
            this._uiObjectName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this._uiMatchWholeWord = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // _uiClose
            // 
            this._uiClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this._uiClose.BackColor = System.Drawing.SystemColors.Control;
            this._uiClose.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this._uiClose.Location = new System.Drawing.Point(440, 216);
            this._uiClose.Name = "_uiClose";
            this._uiClose.Size = new System.Drawing.Size(88, 23);
            this._uiClose.TabIndex = 1;
            this._uiClose.Text = "Close";
            this._uiClose.UseVisualStyleBackColor = false;
            this._uiClose.Click += new System.EventHandler(_uiClose_Click);
            // 
            // _listView
            // 
            this._listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._headerObjectName,
            this._headerEventName,
            this._headerLineNumber,
            this._headerCode});
            this._listView.FullRowSelect = true;
            this._listView.HideSelection = false;
            this._listView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1});
            this._listView.Location = new System.Drawing.Point(8, 56);
            this._listView.MultiSelect = false;
            this._listView.Name = "_listView";
            this._listView.Size = new System.Drawing.Size(520, 152);
            this._listView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this._listView.TabIndex = 2;
            this._listView.UseCompatibleStateImageBehavior = false;
            this._listView.View = System.Windows.Forms.View.Details;
            this._listView.Resize += new System.EventHandler(this._listView_Resize);
            this._listView.SelectedIndexChanged += new System.EventHandler(this.ListView_SelectedIndexChanged);
            this._listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ListView_ColumnClick);
            // 
            // _headerObjectName
            // 
            this._headerObjectName.Text = "Script Object Name";
            this._headerObjectName.Width = 159;
            // 
            // _headerEventName
            // 
            this._headerEventName.Text = "Event/Property Name";
            this._headerEventName.Width = 130;
            // 
            // _headerLineNumber
            // 
            this._headerLineNumber.Text = "Line #";
            this._headerLineNumber.Width = 46;
            // 
            // _headerCode
            // 
            this._headerCode.Text = "Code";
            this._headerCode.Width = 400;
            // 
            // _uiNoResults
            // 
            this._uiNoResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._uiNoResults.BackColor = System.Drawing.SystemColors.Window;
            this._uiNoResults.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._uiNoResults.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this._uiNoResults.Location = new System.Drawing.Point(8, 56);
            this._uiNoResults.Name = "_uiNoResults";
            this._uiNoResults.Size = new System.Drawing.Size(520, 152);
            this._uiNoResults.TabIndex = 6;
            this._uiNoResults.Text = "This search returned no results";
            this._uiNoResults.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this._uiNoResults.Visible = false;
            // 
            // _uiFindUsages
            // 
            this._uiFindUsages.BackColor = System.Drawing.SystemColors.Control;
            this._uiFindUsages.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this._uiFindUsages.Image = ((System.Drawing.Image)(resources.GetObject("_uiFindUsages.Image")));
            this._uiFindUsages.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._uiFindUsages.Location = new System.Drawing.Point(208, 8);
            this._uiFindUsages.Name = "_uiFindUsages";
            this._uiFindUsages.Size = new System.Drawing.Size(56, 40);
            this._uiFindUsages.TabIndex = 5;
            this._uiFindUsages.Text = "Find";
            this._uiFindUsages.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._uiFindUsages.UseVisualStyleBackColor = false;
            this._uiFindUsages.Click += new System.EventHandler(this.Button_FindUsages);
            // 
            // _uiObjectName
            // 
            this._uiObjectName.Location = new System.Drawing.Point(8, 8);
            this._uiObjectName.Name = "_uiObjectName";
            this._uiObjectName.Size = new System.Drawing.Size(192, 20);
            this._uiObjectName.TabIndex = 6;
            this._uiObjectName.KeyDown += new KeyEventHandler(this.TextBox_KeyDown);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Location = new System.Drawing.Point(272, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(248, 40);
            this.label2.TabIndex = 5;
            this.label2.Text = "Type the name of a script object to find usages of that object in all events in th" +
    "e script";
            // 
            // _uiMatchWholeWord
            // 
            this._uiMatchWholeWord.BackColor = System.Drawing.Color.Transparent;
            this._uiMatchWholeWord.Location = new System.Drawing.Point(8, 32);
            this._uiMatchWholeWord.Name = "_uiMatchWholeWord";
            this._uiMatchWholeWord.Size = new System.Drawing.Size(144, 24);
            this._uiMatchWholeWord.TabIndex = 7;
            this._uiMatchWholeWord.Text = "Match whole word only";
            this._uiMatchWholeWord.UseVisualStyleBackColor = false;
            // 
            // FindUsagesForm
            // 
            this.AcceptButton = this._uiFindUsages;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(536, 246);
            this.Color1 = System.Drawing.SystemColors.Control;
            this.ColorAngle = 0;
            this.Controls.Add(this._uiMatchWholeWord);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._uiObjectName);
            this.Controls.Add(this._uiFindUsages);
            this.Controls.Add(this._uiClose);
            this.Controls.Add(this._uiNoResults);
            this.Controls.Add(this._listView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindUsagesForm";
            this.ShowInTaskbar = false;
            this.Text = "Find";
            this.Activated += new System.EventHandler(this.FindUsagesForm_Activated);
            this.Closing += new CancelEventHandler(this.CheckRequiredFilesForm_Closing);
            this.Load += new System.EventHandler(this.Form_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void _uiClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void CheckRequiredFilesForm_Closing(object sender, CancelEventArgs e)
        {
            // Every close (button, Escape, title bar) is cancelled and the form is hidden instead,
            // so the instance and its last results can be shown again.
            e.Cancel = true;
            this.Hide();
        }

        private void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection sel = this._listView.SelectedItems;
            if (sel.Count > 0)
            {
                ListViewItem lvSel = sel[0];
                if (lvSel != null)
                {
                    IScriptObject o = lvSel.Tag as IScriptObject;
                    if (o != null)
                    {
                        EaselEvents.SelectScriptObjects(new IScriptObject[] {o});
                        // Subitem 1 is the event or property name and 2 the line number, in the
                        // order FillList builds rows; sorting reorders rows, not subitems.
                        ListViewItem.ListViewSubItem sub = lvSel.SubItems[1];
                        ListViewItem.ListViewSubItem subLine = lvSel.SubItems[2];

                        string sLine = subLine.Text;
                        int iLine = 0;
                        try
                        {
                            iLine = int.Parse(sLine);
                        }catch(Exception)
                        {
                        }
                        EaselEvents.SelectEventInEventWindow(sub.Text, iLine);
                    }
                }
            }
        
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // In Windows Forms Keys.Enter and Keys.Return have the same value, so either test
            // matches the same key.
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                this.StartSearch();
            }
        }

        /// <summary>
        /// Manually start a search.
        /// </summary>
        public void StartSearch()
        {
            // An empty term does nothing, and the previous results stay in the list.
            if (this.SearchTerm != "")
            {
                Cursor.Current = Cursors.WaitCursor;

                string track = "";

                // Backslash is escaped first; done later, it would double the backslashes added
                // for the other characters.
                StringBuilder builder = new StringBuilder(this.SearchTerm);
                builder.Replace("\\", "\\\\");
                builder.Replace("[", "\\[");
                builder.Replace("]", "\\]");
                builder.Replace("^", "\\^");
                builder.Replace("$", "\\$");
                builder.Replace(".", "\\.");
                builder.Replace("|", "\\|");
                builder.Replace("?", "\\?");
                builder.Replace("+", "\\+");
                builder.Replace("(", "\\(");
                builder.Replace(")", "\\)");
                // Escaping leaves '*' as the only wildcard, so "a.b*" becomes "a\.b.*".
                builder.Replace("*", ".*");
            
                string val = builder.ToString();
                if (this.MatchWholeWord)
                {
                    // With the wildcard, "Stu*" becomes \bStu.*\b, which must still start and end
                    // at word boundaries.
                    track = string.Format(@"\b{0}\b", val);
                }
                else
                {
                    track = val;
                }

                // This search ignores case and is compiled for speed.
                try
                {
                    // IgnoreCase makes "stuff" match "Stuff".
                    _regex = new Regex(track, RegexOptions.IgnoreCase|RegexOptions.Compiled);
                }
                catch(Exception ex)
                {
                    Tracer.Error("There was an error building the search string. Message: " + ex.Message);
                    // Returning here leaves _usages and the list from the previous search
                    // untouched.
                    return;
                }

                this._usages = new ArrayList();

                ScriptWalker walker = new ScriptWalker();
                // sw_ItemFound runs for each script object the walker reports, and all of them use
                // the _regex built above.
                walker.ItemFound += new ScriptWalker.ItemEventHandler( sw_ItemFound );
                walker.WalkScript(MediascapeManager.Mediascape);
            
                this.FillList();

                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Check for a collection property that may have a script object reference in there somewhere.
        /// </summary>
        /// <param name="Temp">The object that might be a collection.</param>
        private ArrayList FindCollectionPropertyUsage( Object Temp )
        {
            // Container for all matches.
            ArrayList arr = new ArrayList();

            // Check that the object is a collection.
            ICollection items = Temp as ICollection;
            if ( items != null )
            {
                // Loop through each item in the collection.
                foreach ( Object item in items )
                {
                    // Find all script object reference properties.
                    PropertyInfo[] props = TypeUtils.GetPropertyInfoWithAttribute(item.GetType(), typeof(ScriptObjectReference));

                    // Loop through each property info that has a ScriptObjectReference attribute.
                    foreach ( PropertyInfo prop in props )
                    {
                        // See if the item is a collection.
                        Object propValue = prop.GetValue(item, null);
                        ICollection subItems = propValue as ICollection;
                        if ( subItems != null )
                        {
                            // Nested collections are searched by recursion; their names are merged
                            // into this result and the value itself is not matched.
                            ArrayList subArr = this.FindCollectionPropertyUsage(subItems);
                            foreach( string found in subArr )
                            {
                                arr.Add(found);
                            }
                            continue;
                        }

                        // Store the match, if there is one.
                        if ( propValue == null ) continue;
                        Match match = _regex.Match( propValue.ToString() );
                        if ( match.Success )
                        {
                            object[] attrib = prop.GetCustomAttributes( typeof(ScriptObjectReference), false );

                            ScriptObjectReference attribObj = attrib[0] as ScriptObjectReference;

                            if ( attrib.Length > 0 )
                            {
                                // An empty Title falls back to the property name, so every hit
                                // gets a label for the Event/Property column.
                                if ( attribObj.Title != "" )
                                {
                                    arr.Add(attribObj.Title);
                                }
                                else
                                {
                                    arr.Add(prop.Name);
                                }
                            }
                        }
                    }
                }
            }
            return arr;
        }
    
        /// <summary>
        /// Search an encoutered script object for the script.
        /// </summary>
        /// <param name="ob">The object to search.</param>
        private void sw_ItemFound(IScriptObject ob)
        {
            // Find all matches in properties that are references to script objects.
            PropertyInfo[] props = TypeUtils.GetPropertyInfoWithAttribute(ob.GetType(), typeof(ScriptObjectReference));
            foreach ( PropertyInfo prop in props )
            {
                Object propValue = prop.GetValue(ob, null);

                // Check if the value is a collection.
                ICollection propItems = propValue as ICollection;
                if ( propItems != null)
                {
                    ArrayList arr = FindCollectionPropertyUsage(propItems);
                    foreach ( string found in arr )
                    {
                        Usage use = new Usage(ob, found, 0, "--");
                        _usages.Add(use);
                    }
                }
                else
                {
                    // Store the value, if found.
                    if ( propValue == null ) continue;
                    Match match = _regex.Match( propValue.ToString() );
                    if ( match.Success )
                    {
                        Usage use = new Usage(ob, prop.Name, 0, "--");
                        _usages.Add(use);
                    }
                }
            }

            // Find matches in all event handlers.
            Handler[] handlers = TypeUtils.GetHandlers(ob, false);
            foreach ( Handler handler in handlers )
            {
                // Each line is matched separately, so a pattern never spans lines and a line with
                // several matches yields one Usage.
                string[] lines = handler.Code.Split('\n');
                for ( int i = 0; i < lines.Length; i++ )
                {
                    // Store match's information.
                    Match match = _regex.Match( lines[i] );
                    if ( match.Success )
                    {
                        // i + 1 gives 1-based line numbers: the first line is 1.
                        Usage use = new Usage(ob, handler.Name, i + 1, lines[i] );
                        _usages.Add(use);
                    }
                }
            }
        }

        private void Form_Load(object sender, System.EventArgs e)
        {
            this._listView.Items.Clear();
        }

        private void Button_FindUsages(object sender, System.EventArgs e)
        {
			this.StartSearch();
		}

        private void FindUsagesForm_Activated(object sender, System.EventArgs e)
        {
            // Selecting all of the text lets a new term replace the old one as it is typed.
            this._uiObjectName.Focus();
            this._uiObjectName.SelectionStart = 0;
            this._uiObjectName.SelectionLength = this._uiObjectName.Text.Length;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ( keyData == Keys.Escape)
            {
                // Close goes through the Closing handler, which only hides the form.
                this.Close();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
    
        private void ListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Determine if clicked column is already the column that is being sorted.
            if ( e.Column == this._columnSorter.SortColumn )
            {
                // Reverse the current sort direction for this column.
                if (this._columnSorter.Order == SortOrder.Ascending)
                {
                    this._columnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    this._columnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                this._columnSorter.SortColumn = e.Column;
                this._columnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            this._listView.Sort();
        }

        /// <summary>
        /// Fix the last column header resizing.
        /// </summary>
        private void _listView_Resize(object sender, System.EventArgs e)
        {
            try
            {
                // Width -2 sizes the column to fill the remaining width; the Line # column is then
                // sized to fit its header.
                this._listView.Columns[this._listView.Columns.Count - 1].Width = -2;
                this._listView.Columns[2].Width = -2;
            }
            catch(Exception)
            {
            }
        }
    }
}
