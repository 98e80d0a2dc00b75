using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.Core;
using static GartaFen.Core.Handler;
using GartaFen.EditorLib;

namespace EaselEmulator
{
    /// <summary>
    /// A form that is shown when the user clicks "run action" in the ControlInfoForm
    /// This form reads the parameters from the selected action using reflection,
    /// and create appropriate GUI for entering them.
    /// We use a PropertyGrid to display all of the parameters, and we use 
    /// CustomClass and CustomProperty to create it. These classes make it "easy"
    /// to create a class with fields that can be generated from a prompt.
    /// </summary>
    public class ParametersForm : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// The OK button is pressed when we finish reading the parameters,
        /// and we might want to run the action with the parameters
        /// </summary>
        private System.Windows.Forms.Button _uiOK;

        /// <summary>
        /// The property grid is the container that shows the properties that we read
        /// and gathered from the reflection
        /// </summary>
        private PropertyGrid _propertyGrid;

        /// <summary>
        /// The parameters that were read
        /// </summary>
        private GartaFen.Core.Handler.Parameter[] _parameters;

        /// <summary>
        /// A custom class that is the helper for creating the parameters
        /// </summary>
        private CustomClass _customClass;
        /// <summary>
        /// A description of the action
        /// </summary>
        private Label _uiDescription;

        /// <summary>
        /// An array list that will be filled with the results
        /// </summary>
        private System.Collections.ArrayList _results = new System.Collections.ArrayList();

        /// <summary>
        /// Positions of the parameters that could not be added to the grid, in ascending order
        /// </summary>
        private System.Collections.ArrayList _skipped = new System.Collections.ArrayList();

        /// <summary>
        /// Create the form, sets the title and the parameters
        /// </summary>
        /// <param name="parameters">a list of the parameters</param>
        /// <param name="title">The title of the form</param>
        public ParametersForm(GartaFen.Core.Handler.Parameter[] parameters, string title)
        {
            // Load walks this array, so it must be non-null by the time the form is shown. Each
            // element becomes one grid row, in array order.
            _parameters = parameters;

            _customClass = new CustomClass();

            InitializeComponent();

            // Set after InitializeComponent, which assigns the designer title "Run Action";
            // setting it earlier would be overwritten.
            this.Text = title;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>Returns the values entered by the user 
        /// after the user pressed the okay button</summary>
        public object[] Results
        {
            get
            {
                // Empty until OK is clicked. Holds one entry per property that made it into the
                // grid, in grid order. A parameter that failed to be added in Load gets a null
                // entry at its own position.
                return (object[])_results.ToArray(typeof(object));
            }
        }
		
        /// <summary>Sets the description that is displayed to the user</summary>
        public string Description
        {
            // The label is created in the constructor, so this may be set before the form is
            // shown.
            set { _uiDescription.Text = value; }
        }

        /// <summary>Our form is being loaded: create the CustomClass and
        /// fill it with the parameters we got from the action</summary>
        private void ParametersForm_Load(object sender, System.EventArgs e)
        {
            object val;
            int index = 0;
            // Each parameter starts at its type's default value, e.g. 0 for int or false for bool.
            foreach (GartaFen.Core.Handler.Parameter p in _parameters)
            {
                // Activator.CreateInstance needs a public parameterless constructor. Types without
                // one throw, are caught below and get no row.
                try
                {
                    val = null;
                    // is it a string? use that instead, as we can't create an empty string instance.
                    if (p.Type == typeof(string))
                        val = "";
                    else
                        val = Activator.CreateInstance(p.Type);

                    _customClass.Add(new CustomProperty(p.Name, val, 
                        p.Description, false, true));
                }
                catch (Exception)
                {
                    // The failing parameter is logged and skipped; the loop goes on with the rest.
                    Tracer.Error("Can't add property {0}", p.Name);
                    _skipped.Add(index);
                }
                index++;
            }

            // use the properties of this custom class as the ones in the grid
            _propertyGrid.SelectedObject = _customClass;

            // make sure all properties are expanded so the user can see them easily
            _propertyGrid.ExpandAllGridItems();
        }

        /// <summary>User clicked OK: retreive all the parameters and set the 
        /// results</summary>
        private void _uiOK_Click(object sender, System.EventArgs e)
        {
            // create the arraylist that will hold the results.
            // get all the properties from the custom class, and set the values
            // in an object array
            foreach (CustomProperty prop in _customClass.Items)
                _results.Add(prop.Value);
            foreach (int i in _skipped)
                _results.Insert(i, null);

            // Set before Close so the caller of ShowDialog receives OK and knows Results is
            // filled.
            DialogResult = DialogResult.OK;
            Close();
        }

        // ***************** Below is Generated Code
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParametersForm));
            this._propertyGrid = new System.Windows.Forms.PropertyGrid();
            this._uiOK = new System.Windows.Forms.Button();
            this._uiDescription = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _propertyGrid
            // 
            this._propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this._propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
            this._propertyGrid.Location = new System.Drawing.Point(0, 50);
            this._propertyGrid.Name = "_propertyGrid";
            this._propertyGrid.PropertySort = PropertySort.NoSort;
            this._propertyGrid.Size = new System.Drawing.Size(292, 251);
            this._propertyGrid.TabIndex = 0;
            this._propertyGrid.ToolbarVisible = false;
            // 
            // _uiOK
            // 
            this._uiOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._uiOK.Location = new System.Drawing.Point(205, 307);
            this._uiOK.Name = "_uiOK";
            this._uiOK.Size = new System.Drawing.Size(75, 23);
            this._uiOK.TabIndex = 1;
            this._uiOK.Text = "OK";
            this._uiOK.Click += new System.EventHandler(this._uiOK_Click);
            // 
            // _uiDescription
            // 
            this._uiDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._uiDescription.AutoEllipsis = true;
            this._uiDescription.Location = new System.Drawing.Point(12, 8);
            this._uiDescription.Name = "_uiDescription";
            this._uiDescription.Size = new System.Drawing.Size(268, 40);
            this._uiDescription.TabIndex = 2;
            // 
            // ParametersForm
            // 
            this.AcceptButton = this._uiOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 342);
            this.Controls.Add(this._uiDescription);
            this.Controls.Add(this._uiOK);
            this.Controls.Add(this._propertyGrid);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ParametersForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Run Action";
            this.Load += new System.EventHandler(this.ParametersForm_Load);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
