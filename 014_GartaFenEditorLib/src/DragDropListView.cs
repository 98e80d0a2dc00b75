namespace GartaFen.EditorLib
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Reflection;
    using GartaFen.Core;

    /// <summary>
    /// Summary description for DragDropListView.
    /// </summary>
    public class DragDropListView : ListView
    {
        /// <summary>
        /// The mouse must move more than 15 pixels on either axis from the press point before a
        /// drag begins.
        /// </summary>
        const int _minDragDistance = 15;
        bool _dragStart = false;
        object _dragStartObject;
        Point _dragStartPosition = new Point();
        ImageListDrag _imageListDrag = new ImageListDrag();
        int _dragStartObjectIcon = -1;

        public DragDropListView()
        {
            AllowDrop = true;
            MouseDown += new MouseEventHandler(Control_MouseDown);
            MouseMove += new MouseEventHandler(Control_MouseMove);
            MouseUp += new MouseEventHandler(Control_MouseUp);
            InitializeComponent();

            _imageListDrag.Owner = TopLevelControl;
        }

        #region Overridden Properties
        public new System.Windows.Forms.ImageList SmallImageList
        {
            get
            {
                return base.SmallImageList;
            }
            set
            {
                base.SmallImageList = value;
                // Keeps the drag image list the same as the small images, so the item's ImageIndex
                // picks the matching drag icon.
                _imageListDrag.Imagelist = value;
            }
        }
        #endregion Overridden Properties

        /// <summary>
        /// Called repeatedly while DoDragDrop runs. Errors are swallowed so a failed drag image
        /// never ends the drag.
        /// </summary>
        protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent)
        {
            base.OnGiveFeedback(gfbevent);
            try
            {
                // sets the drag icon to the drag image
                _imageListDrag.DragDrop();
            }
            catch (Exception)
            {

            }
        }

        void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _dragStart = true;
                _dragStartPosition = new Point(e.X, e.Y);

                _dragStartObject = null;
                _dragStartObjectIcon = -1;
                ListViewItem item = GetItemAt(e.X, e.Y);
                if (item != null)
                {
                    // The item's Tag is the object being dragged. Its Name property supplies the
                    // drag data.
                    _dragStartObject = item.Tag;
                    _dragStartObjectIcon = item.ImageIndex;
                }
            }
        }

        void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragStart)
            {
                if (Math.Abs(e.X - _dragStartPosition.X) > _minDragDistance ||
                    Math.Abs(e.Y - _dragStartPosition.Y) > _minDragDistance)
                {
                    StartTheDrag();
                }
            }
        }

        /// <summary>
        /// Clears _dragStart first so later MouseMove or MouseLeave events don't start a second
        /// drag. No drag starts when there is no object or it has no public Name property. A Name
        /// that isn't a string throws on the cast and is only logged.
        /// </summary>
        void StartTheDrag()
        {
            _dragStart = false;
            if (_dragStartObject != null)
            {
                Type type = _dragStartObject.GetType();
                PropertyInfo propInfo = type.GetProperty("Name");
                if (propInfo != null)
                {
                    string dragStartObjectName = "<no name>";
                    try
                    {
                        dragStartObjectName = (string)propInfo.GetValue(_dragStartObject, null);
                        Tracer.VerboseDebug("Dragging object '{0}'", dragStartObjectName);

                        //set up image list drag with text
                        try
                        {
                            // Shows the item's icon with its name next to the cursor during the
                            // drag.
                            _imageListDrag.StartDragWithText(_dragStartObjectIcon, dragStartObjectName, Font);
                        }
                        catch (Exception)
                        {
                        }

                        // start the drag
                        DoDragDrop(dragStartObjectName, DragDropEffects.All);

                        // delete the drag
                        try
                        {
                            // DoDragDrop blocks until the drop or cancel, so the drag image is
                            // removed only after the drag ends.
                            _imageListDrag.CompleteDrag();
                        }
                        catch (Exception)
                        {
                        }

                    }
                    catch (Exception)
                    {
                        Tracer.Debug("Couldn't get the Name of the dragged object");
                    }
                }
            }
        }

        void Control_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Releasing the button before the threshold is reached cancels the pending drag.
                _dragStart = false;
            }
        }

        void InitializeComponent()
        {
            this.Leave += new System.EventHandler(this.DragDropListView_Leave);
            this.MouseLeave += new System.EventHandler(this.DragDropListView_MouseLeave);

        }

        private void DragDropListView_Leave(object sender, System.EventArgs e)
        {

        }

 
        private void DragDropListView_MouseLeave(object sender, System.EventArgs e)
        {
            // Leaving the control with the button still down starts the drag at once, without
            // waiting for the distance threshold.
            if (_dragStart)
            {
                StartTheDrag();
            }       
        }
    }


}
