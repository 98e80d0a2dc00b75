/*
 * Builds a maximized, scrollable editor for whatever object SelectedObject holds and writes
 * changed values back to it. On load, FillProperties reflects over the object's public properties,
 * groups the readable, non-hidden ones by CategoryAttribute and builds one row per property: a
 * combo box for enums, a check box for bools and a text box for everything else. Each row's
 * control is paired with its PropertyInfo in _propEditorList, which is the only state the OK
 * handler reads. OK converts each writable editor's content back to the property type, applies
 * values that differ from the current ones, records a PropertyEdit for each and sends them
 * together in one Transaction; Cancel just closes.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;
using GartaFen.Core;
using GartaFen.Transactions;
namespace GartaFen.Player
{
	/// <summary>
	/// Summary description for PropertyGridForm.
	/// </summary>
	public class PropertyGridForm : Form
	{
        #region Member Variables
        /// <summary>
        /// _selectedObject
        /// </summary>
        private object _selectedObject;
        #endregion

        /// <summary>
        /// Must be set before the form loads, because Load calls FillProperties, which reflects
        /// over this object and reads every listed value from it.
        /// </summary>
        public object SelectedObject
        {
            get{return _selectedObject;}
            set{_selectedObject = value;}
        }
        /// <summary>
        /// Category given to any property that carries no CategoryAttribute.
        /// </summary>
        private string _miscCategoryName = "Misc";
        /// <summary>
        /// Height in pixels of category headers and property name labels; editor rows instead take
        /// the height of their editor control.
        /// </summary>
        private int _lineHeight = 20;
        #region Constructor and Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public PropertyGridForm()
		{
            InitializeComponent();
            this.WindowState = FormWindowState.Maximized;
            // Captions are localized once now and again on each language change; Dispose removes
            // the handler, which works with a new delegate because delegates compare equal by
            // target and method.
            EaselEvents.LanguageChange +=new GartaFen.Core.EaselEvents.LanguageChangeEventHandler(EaselEvents_LanguageChanged);
            EaselEvents_LanguageChanged();
        }

        protected override void Dispose( bool disposing )
        {
                EaselEvents.LanguageChange -=new GartaFen.Core.EaselEvents.LanguageChangeEventHandler(EaselEvents_LanguageChanged);
                base.Dispose(disposing);
        }
        #endregion
        private void EaselEvents_LanguageChanged()
        {
            _uiMenuOK.Text      = LanguageEngine.GetString("OK");
            _uiMenuCancel.Text  = LanguageEngine.GetString("Cancel");
            this.Text = LanguageEngine.GetString("Properties");
            this.Invalidate(this.ClientRectangle);
        }
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._uiInnerPanel = new System.Windows.Forms.Panel();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this._uiMenuOK = new System.Windows.Forms.MenuItem();
            this._uiMenuCancel = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // _uiInnerPanel
            // 
            this._uiInnerPanel.AutoScroll = true;
            this._uiInnerPanel.BackColor = System.Drawing.SystemColors.HighlightText;
            this._uiInnerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._uiInnerPanel.Location = new System.Drawing.Point(0, 0);
            this._uiInnerPanel.Name = "_uiInnerPanel";
            this._uiInnerPanel.Size = new System.Drawing.Size(638, 455);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this._uiMenuOK);
            this.mainMenu1.MenuItems.Add(this._uiMenuCancel);
            // 
            // _uiMenuOK
            // 
            this._uiMenuOK.Text = "OK";
            this._uiMenuOK.Click += new System.EventHandler(this._uiOK_Click);
            // 
            // _uiMenuCancel
            // 
            this._uiMenuCancel.Text = "Cancel";
            this._uiMenuCancel.Click += new System.EventHandler(this._uiCancel_Click);
            // 
            // PropertyGridForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.DarkGray;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.ControlBox = false;
            this.Controls.Add(this._uiInnerPanel);
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "PropertyGridForm";
            this.Text = "Properties";
            this.WindowState = FormWindowState.Maximized;
            this.Load +=new System.EventHandler(this.PropertyGridForm_Load);
            this.ResumeLayout(false);

		}
        /// <summary>
        /// Empties the editor list, collects the properties to show per category, then builds a
        /// header label and one label-plus-editor row per property, recording each editor for use
        /// by OK.
        /// </summary>
        public void FillProperties()
        {
            _propEditorList.Clear();
            Hashtable propertyList = new Hashtable();
            PropertyInfo[] props = _selectedObject.GetType().GetProperties();
            foreach(PropertyInfo prop in props)
            {
                string category = _miscCategoryName;
                // The flag browsable is true when the property is to be left out: a
                // Browsable(false) attribute or a missing getter sets it, and only properties that
                // keep it false are grouped.
                bool browsable = false;
                foreach(object attr in prop.GetCustomAttributes(false))
                {
                    if (attr is CategoryAttribute)
                    {
                        // A later CategoryAttribute on the same property overrides an earlier one;
                        // the attribute loop stops early only on Browsable(false).
                        category = (attr as CategoryAttribute).Category;
                    }
                    else if (attr is BrowsableAttribute)
                    {
                        if (!(attr as BrowsableAttribute).Browsable)
                        {
                            browsable = true;
                            break;
                        }
                    }
                }
                if (!prop.CanRead)
                {
                    browsable = true;
                }
                if (!browsable)
                {
                    // Properties are grouped by category name in a Hashtable, whose enumeration
                    // order is unspecified, so categories may appear in a different order than
                    // found.
                    if (!propertyList.Contains(category))
                    {
                        ArrayList arrlist = new ArrayList();
                        arrlist.Add(prop);
                        propertyList.Add(category, arrlist);
                    }
                    else
                    {
                        (propertyList[category] as ArrayList).Add(prop);
                    }
                }
            }
            // The panel is hidden while its rows are built and shown again once they are added.
            this._uiInnerPanel.Visible = false;
            ArrayList menuControls = new ArrayList();
            foreach(DictionaryEntry pe in propertyList)
            {
                string category = (string)pe.Key;
                ArrayList members = (ArrayList)pe.Value;
                Label label = new Label();
                label.Text = category;
                label.ForeColor = Color.Black;
                label.TextAlign = ContentAlignment.TopCenter;
                label.BackColor = System.Drawing.SystemColors.Control;
                label.Height = _lineHeight;
                label.Dock = DockStyle.Top;
                menuControls.Add(label);
                foreach (PropertyInfo prop in members)
                {
                    Panel panelPropEditor = new Panel();
                    panelPropEditor.Dock = DockStyle.Top;
                    Label propLabel = new Label();
                    propLabel.Text = prop.Name;
                    // The name label takes two fifths of the form width at fill time, e.g. a 640
                    // pixel wide form gives a 256 pixel label.
                    propLabel.Width = (this.Width * 2 / 5);      
                    propLabel.Height = _lineHeight;
                    propLabel.BackColor = SystemColors.ControlLight;
                    propLabel.Dock = DockStyle.Left;
                    panelPropEditor.Controls.Add(propLabel);
                    object value = prop.GetValue(_selectedObject, null);
                    PropEditor editor = new PropEditor();
                    Control control = null;
                    // An enum type is recognized by its direct base type being System.Enum.
                    if (prop.PropertyType.BaseType == typeof(System.Enum))
                    {
                        FieldInfo[] fieldInfos = TypeUtils.GetEnums(prop.PropertyType);
                        ComboBox comboBox = new ComboBox();
                        int index = 0;
                        int foundIndex = -1;
                        foreach (FieldInfo fieldInfo in fieldInfos)
                        {
                            comboBox.Items.Add(fieldInfo.Name);
                            // Values are matched by name; if none match, as for a
                            // combination of flags, the current value is added as its own entry.
                            if (fieldInfo.Name == value.ToString())
                            {
                                foundIndex = index;
                            }
                            index++;
                        }
                        if (foundIndex < 0)
                        {
                            // ComboBox.Items.Add returns the index of the new item, so the extra
                            // entry becomes the selection.
                            foundIndex = comboBox.Items.Add(value.ToString());
                        }
                        comboBox.SelectedIndex = foundIndex;
                        // DropDownList limits the choice to the listed strings, which OK later
                        // passes to Enum.Parse.
                        comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                        control = comboBox;
                    }
                    else if (prop.PropertyType == typeof(bool))
                    {
                        CheckBox checkBox = new CheckBox();
                        // A bool property's value arrives boxed as bool, so the unboxing cast
                        // matches.
                        checkBox.Checked = (bool)value;
                        control = checkBox;
                    }
                    else
                    {
                        TextBox textBox = new TextBox();
                        if (value != null)
                        {
                            textBox.Text = value.ToString();
                        }
                        else
                        {
                            textBox.Text = "null";
                        }
                        control = textBox;
                    }
                    // Read-only properties and null values are still shown but disabled; the Name
                    // property is disabled as well.
                    if (!prop.CanWrite || value == null)
                    {
                        control.Enabled = false;
                    }
                    if (prop.Name == "Name")
                    {
                        control.Enabled = false;
                    }
                    // BringToFront puts the Fill control ahead in z-order, so the left-docked
                    // label is laid out first and the editor takes the remaining width.
                    control.Dock = DockStyle.Fill;
                    // The row is as tall as the editor's default height, not _lineHeight.
                    panelPropEditor.Height = control.Height;
                    panelPropEditor.Controls.Add(control);
                    control.BringToFront();
                    menuControls.Add(panelPropEditor);

   
                    editor._propertyEditor = control;
                    editor._propertyInfo    = prop;
                    _propEditorList.Add(editor);
                    
                }
                // Docked controls added later are laid out first, so adding in reverse puts the
                // first-built item at the top and keeps the built order on screen.
                for(int i = menuControls.Count-1; i >=0 ; i--)
                {
                    _uiInnerPanel.Controls.Add((Control)menuControls[i]);
                }
                _uiInnerPanel.Visible = true;
            }

        }
        #endregion
        /// <summary>
        /// Editors created for the listed properties.
        /// </summary>
        private ArrayList _propEditorList = new ArrayList();
        /// <summary>
        /// PropData
        /// </summary>
        class PropEditor
        {
            /// <summary>
            /// Pairs a listed property with the control created for it; OK picks the read-back
            /// method from the control's runtime type.
            /// </summary>
            public PropertyInfo _propertyInfo;
            public Control _propertyEditor;
        }

        private void PropertyGridForm_Load(object sender, System.EventArgs e)
        {
             // The rows are built on Load rather than in the constructor, so SelectedObject can be
             // assigned after construction.
             FillProperties();
        }

        private void _uiCancel_Click(object sender, System.EventArgs e)
        {
            // Edited values are discarded, since properties are only written in the OK handler.
            this.Close();
        }

        /// <summary>
        /// OK
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _uiOK_Click(object sender, System.EventArgs e)
        {
            Transaction parent = new Transaction("Property Editor");
            foreach(PropEditor prop in _propEditorList)
            {
                // Read-only properties are listed but skipped here, so their disabled editors are
                // never read.
                if (prop._propertyInfo.CanWrite)
                {
                    object newValue = null;
                    Type propType = prop._propertyInfo.PropertyType;
                    Type editorType = prop._propertyEditor.GetType();
                    // Exact type checks match the three control types FillProperties creates.
                    if (editorType == typeof(CheckBox))
                    {
                        newValue = ((CheckBox)prop._propertyEditor).Checked;
                    }
                    else if (editorType == typeof(TextBox))
                    {
                        string val = "";  
                        try
                        {
                            val = prop._propertyEditor.Text;
                            // Convert.ChangeType parses the text into the property type, e.g. "42"
                            // for an int property gives the boxed int 42.
                            newValue = Convert.ChangeType(val, propType, null);
                        }
                        catch(Exception)
                        {
                            Tracer.Error("PropertyGrid: Can't convert " + val + " into a " + propType.FullName);   
                            // Text that cannot be converted, such as "abc" for an int, is logged
                            // and that property is left unchanged while the others are still
                            // processed.
                            continue;
                        }
                    }
                    else if (editorType == typeof(ComboBox))
                    {
                        Type t              = prop._propertyInfo.PropertyType;
                        string strValue     = ((ComboBox)prop._propertyEditor).SelectedItem.ToString();
                        // Enum.Parse is case-sensitive here and accepts comma-separated names, so
                        // an added combination entry parses back to the combined flags.
                        object enumObj      = Enum.Parse(t, strValue, false);
                        newValue            = enumObj;
                    }
                    try
                    {
                        object oldValue     = prop._propertyInfo.GetValue(_selectedObject, null);
                        // Equals on the boxed values compares by value, so an int still 42 counts
                        // as unchanged and produces no edit.
                        if (!oldValue.Equals(newValue))
                        {
                            string name     = "";
                            IScriptObject sob = _selectedObject as IScriptObject;
                            if (sob != null)
                            {
                                name        = sob.Name;
                            }
                            // The PropertyEdit reads the old value before the new one is applied.
                            PropertyEdit propertyEdit               = new PropertyEdit(sob, prop._propertyInfo.Name, newValue);
                            // The new value is applied through reflection, after the PropertyEdit
                            // has been created.
                            prop._propertyInfo.SetValue(_selectedObject, newValue, null);
                            Tracer.Information("Changed " + name + "." + prop._propertyInfo.Name 
                                + " to " + newValue);  
                            // Only properties whose value changed add an edit to the transaction.
                            parent.AddEdit(propertyEdit);
                        }
                    }
                    catch(Exception)
                    {
                        // The localized message is formatted with the property name and the value
                        // that failed to apply.
                        MessageBox.Show(
                            string.Format(LanguageEngine.GetString("Unable to set value"), prop._propertyInfo.Name, newValue));
                    }
                }
            }
            // The transaction is sent once, after all properties have been processed, even when no
            // edit was added.
            parent.Send();
            this.Close();
        }
        private System.Windows.Forms.Panel _uiInnerPanel;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem _uiMenuOK;
        private System.Windows.Forms.MenuItem _uiMenuCancel;

	}
}
