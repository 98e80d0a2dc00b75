using System;
using System.Drawing;
using System.Windows.Forms;
using Puzzle.Windows.Forms;
using Puzzle.Windows.Forms.SyntaxBox;

namespace TestSyntaxBox
{
    /// <summary>
    /// Test control exposing the autocomplete list and active editing view to callers.
    /// </summary>
    public class SyntaxBoxAutoFilter : SyntaxBoxControl
    {
        #region Constructors (1) 

        public SyntaxBoxAutoFilter()
            : base()
        {
            this.TextChanged += new EventHandler(SyntaxBoxAutoFilter_TextChanged);
        }

        #endregion Constructors 

        #region Properties (2) 

        public AutoListForm AutoList
        {
            // Each call reads the current active view, so the list returned follows view switches.
            get { return this._ActiveView.AutoList; }
        }

        public EditViewControl ActiveEditView
        {
            get { return _ActiveView; }

        }

        #endregion Properties 

        #region Methods (4) 

        // Protected Methods (1) 

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        // Private Methods (3) 

        private void InitializeComponent()
        {
            this._ActiveView.Location = new System.Drawing.Point(17, 17);
            this._ActiveView.Name = "_ActiveView";
            this.Load += new System.EventHandler(this.SyntaxBoxAutoFilter_Load);
        }

        private void SyntaxBoxAutoFilter_Load(object sender, EventArgs e)
        {
            // Drag and drop is only enabled once Load runs, not in the constructor.
            this.AllowDrop = true;
        }

        private void SyntaxBoxAutoFilter_TextChanged(object sender, EventArgs e)
        { 
        }

        #endregion Methods 
    }
}
