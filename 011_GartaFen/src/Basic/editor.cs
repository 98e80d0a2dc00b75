namespace GartaFen.Basic 
{

    [System.Serializable]
    public class Shapes 
    {
        public System.Collections.ArrayList List;
        public SelRect _selectionRect;
        public Element _selectedElement;

        /// <summary>
        /// This field is not serialized, so it is null after deserialization. afterLoad must run
        /// before any storeDo, UndoEnabled or Undo call on a loaded drawing.
        /// </summary>
        [System.NonSerialized()] 
        private UndoBuffer undoB;
        
        public int minDim = 10;

        public Shapes() 
        {
            List = new System.Collections.ArrayList();
            initUndoBuff();
        }

        private void initUndoBuff() 
        {
            undoB = new UndoBuffer(20);
        }

        public bool IsEmpty() {

            return List.Count == 0;
        }

        /// <summary>
        /// Rebuilds the undo history, which starts empty after loading, and lets each element
        /// restore its own state.
        /// </summary>
        public void afterLoad() {
            initUndoBuff();
            foreach(Element e in List)
                e.AfterLoad();
        }

        #region Multiple Select Functions ---------------
        /// Cpy the current multi selected shapes
        public void CopyMultiSelected(int dx, int dy) {
            System.Collections.ArrayList newL = new System.Collections.ArrayList();
            Element o;
            // The copies are gathered in newL and added only after this loop. Adding to an
            // ArrayList while enumerating it throws InvalidOperationException. The selection
            // rectangle ends up around the last copy made.
            foreach (Element e in List) {
                if (e.Selected) {
                    // create a new element and add it to the list
                    o = e.Copy();       // copy of element
                    e.Selected = false; // deselect the old one

                    o.Move(dx,dy);      // move the copy
                    newL.Add(o);        // add the copy to a new list
                    _selectionRect = new SelRect(o.getX(),o.getY(),o.getX1(),o.getY1());
                    _selectionRect.sonoUnaLinea = o.sonoUnaLinea;
                    _selectedElement = o;
                    _selectedElement.EndMoveResize();
                }
            }

            // in the end add all the new objects to the drawing
            foreach (Element o1 in newL) {
                List.Add(o1);
                storeDo( "I", o1);
            }
        }
        #endregion ---------------

        #region Single Select Functions ---------------
        /// <summary>
        /// The copy returned is not added to List and has no undo entry.
        /// </summary>
        public Element CpSelected() {
            if (_selectedElement != null) {
                Element copy = _selectedElement.Copy();
                return copy;
            }
            return null;
        }

        /// Cpy the current selected shape
        public void CopySelected(int dx, int dy) {
            if (_selectedElement != null) {
                Element copy = CpSelected();
                copy.Move(dx, dy);
                // All selection is cleared before the copy is added, so the copy becomes the only
                // current element.
                deSelect();
                List.Add(copy);
                storeDo("I", copy);
                _selectionRect = new SelRect(copy.getX(), copy.getY(), copy.getX1(), copy.getY1());
                _selectionRect.sonoUnaLinea = copy.sonoUnaLinea;
                _selectedElement = copy;
                _selectedElement.EndMoveResize();
            }
        }

        /// Delete the selected shapes
        public void DeleteSelected() {

            System.Collections.ArrayList newL = new System.Collections.ArrayList();
            // Elements are collected first and removed afterwards for the same enumeration reason.
            // Each removal is recorded separately, so one undo step brings back one element.
            foreach (Element e in List) {
                if (e.Selected) {
                    newL.Add(e);
                }
            }


            if (_selectedElement != null) {
                _selectedElement = null;
                _selectionRect = null;
            }

            foreach (Element o1 in newL) {
                List.Remove(o1);
                storeDo( "D", o1);
            }
        }

        /// Move the current selected shape
        public void move(int dx, int dy) {
            foreach (Element e in List) {
                if (e.Selected) {
                    e.Move(dx, dy);
                }
            }
        }

        /// <summary>
        /// Records one "U" entry per selected element, so undoing a multi-element move takes one
        /// step per element.
        /// </summary>
        public void EndMove() {
            foreach (Element e in List) {
                if (e.Selected) {
                    e.EndMoveResize();
                    storeDo( "U", e);
                }
            }
        }

        /// <summary>
        /// Call this after changing a property of the selected elements, so the change can be
        /// undone.
        /// </summary>
        public void Propertychanged() {
            foreach (Element e in List) {
                if (e.Selected) {
                    storeDo( "U", e);
                }
            }
        }

        #endregion ---------------

        #region Undo/Redo Functions ---------------
        public bool UndoEnabled() {
            return undoB.unDoable();
        }

        public bool RedoEnabled() {
            return undoB.unRedoable();
        }

        /// <summary>
        /// The order matters here. The old snapshot is copied from undoElement before undoElement
        /// is replaced. The entry then holds the live element plus copies of its state after the
        /// change (new) and before it (old). Refreshing undoElement afterwards makes it the
        /// "before" state for the next change to this element.
        /// </summary>
        public void storeDo(string option, Element e) {
            Element eOld = null;
            if (e.undoElement != null) {
                eOld = e.undoElement.Copy();
            }
            Element eCopy = e.Copy();
            buffEle be = new buffEle(e, eCopy, eOld, option);
            undoB.add2Buff(be);
            e.undoElement = e.Copy();
        }

        /// <summary>
        /// "I" and "D" entries act on the stored reference itself, so objRef must be the very
        /// instance held in List. An undone delete adds the element back at the end of List, which
        /// puts it in front of all others.
        /// </summary>
        public void Undo() {
            buffEle be = (buffEle)undoB.Undo();
            switch (be.op) {
                case "U":
                    be.objRef.CopyFrom(be.oldE);
                    be.objRef.undoElement = be.objRef.Copy();
                    break;
                case "I":
                    List.Remove(be.objRef);
                    break;
                case "D":
                    List.Add(be.objRef);
                    break;
                default:
                    break;
            }
        }

        public void Redo() {
            buffEle be = (buffEle)undoB.Redo();
            switch (be.op) {
                case "U":
                    be.objRef.CopyFrom(be.newE);
                    be.objRef.undoElement = be.objRef.Copy();
                    break;
                case "I":
                    List.Add(be.objRef);
                    break;
                case "D":
                    List.Remove(be.objRef);
                    break;
                default:
                    break;
            }
        }

        #endregion ---------------


        #region Primo-Secondo Piano Operations ---------------
        /// How many selected element.
        private int countSelected() {
            int cont = 0;
            foreach (Element e in List) {
                if (e.Selected)
                    cont++;
            }
            return cont;
        }

        /// Return an array of selected shapes.
        public Element[] getSelectedArray() {
            // The array is sized by a separate count pass and filled in List order.
            Element[] ret = new Element[countSelected()];
            int j = 0;
            foreach (Element r in List) {
                if (r.Selected) {
                    ret[j] = r;
                    j++;
                }
            }
            return ret;
        }

        /// Make selected shape front
        public void primoPiano() {
            if (_selectedElement != null) {
                List.Remove(_selectedElement);
                List.Add(_selectedElement);
            }
        }

        /// Make selected shape back
        public void secondoPiano() {
            if (_selectedElement != null) {
                List.Remove(_selectedElement);
                List.Insert(0,_selectedElement);
                deSelect();
            }
        }

        /// deSelect all shape
        public void deSelect() {
            foreach (Element e in List) {
                e.Selected = false;
            }
            _selectedElement = null;
            _selectionRect = null;
        }

        #endregion ---------------


        #region Drawing Functions ---------------
        /// draw
        public void Draw(System.Drawing.Graphics g) {
            bool aSelected = false;
            foreach (Element e in List) {
                e.Draw(g);
                if (e.Selected) {
                    aSelected = true;
                }
            }
            if ((aSelected) && (_selectionRect != null)) {
                _selectionRect.Draw(g);
            }
        }

        /// draw All Unselected
        public void DrawUnselected(System.Drawing.Graphics g) {
            foreach (Element e in List) {
                if (!e.Selected)
                    e.Draw(g);
            }
        }

        /// draw All Selected
        public void DrawSelected(System.Drawing.Graphics g) {
            bool selected = false;
            foreach (Element e in List) {
                if (e.Selected) {
                    e.Draw(g);
                    selected = true;
                }
            }
            if (selected && _selectionRect != null )
                _selectionRect.Draw(g);
        }
        #endregion ---------------


        #region Add Functions ---------------

        public Rect AddRect(int x, int y, int x1, int y1, 
            System.Drawing.Color penC, System.Drawing.Color fillC, float penW, bool filled, 
            string text, System.Drawing.Font font) {
                // These lines enforce a minimum size. With minDim 10, a drag from x=50 to x1=55
                // gives x1=60. A leftward drag to x1=30 also gives x1=60, so a reversed drag
                // collapses to the minimum box.
                if (x1 - minDim <= x) x1 = x + minDim;
                if (y1 - minDim <= y) y1 = y + minDim;
                deSelect();
                Rect r = new Rect(x, y,
                    x1, y1, font);
                r.PenColor = penC;
                r.PenWidth = penW;
                r.FillColor= fillC;
                r.Filled= filled;
                r.Text = text;
                List.Add(r);
                storeDo("I", r);
                _selectionRect = new SelRect(x, y, x1, y1);
                _selectedElement = r;
                _selectedElement.Select();
                return r;
        }

        public void addArc(int x, int y, int x1, int y1, 
            System.Drawing.Color penC, System.Drawing.Color fillC, float penW, bool filled) {
                if (x1 - minDim <= x) x1 = x + minDim;
                if (y1 - minDim <= y) y1 = y + minDim;
                deSelect();
                GartaFen.Basic.Arc r = new GartaFen.Basic.Arc(x, y,
                    x1, y1);
                r.PenColor = penC;
                r.PenWidth = penW;
                r.FillColor= fillC;
                r.Filled= filled;
                List.Add(r);
                storeDo("I", r);
                _selectionRect = new SelRect(x, y, x1, y1);
                _selectedElement = r;
                _selectedElement.Select();
        }

        public void addLine(int x, int y, int x1, int y1, 
            System.Drawing.Color penC,float penW) {
                // A line is adjusted only when an end coincides, so it may run in any direction.
                // For example, x=30 with x1=30 becomes x1=40.
                if (x1 == x) x1 =x + minDim;
                if (y1 == y) y1 =y + minDim;
                deSelect();
                Linea r = new Linea(x, y,
                    x1, y1);
                r.PenColor = penC;
                r.PenWidth = penW;
                List.Add(r);
                storeDo("I", r);
                _selectionRect = new SelRect(x, y, x1, y1);
                _selectionRect.sonoUnaLinea = r.sonoUnaLinea;
                _selectedElement = r;
                _selectedElement.Select();
        }

        public void addRRect(int x, int y, int x1, int y1,
            System.Drawing.Color penC, System.Drawing.Color fillC, float penW, bool filled) {
                if (x1 - minDim <= x) x1 = x + minDim;
                if (y1 - minDim <= y) y1 = y + minDim;
                deSelect();
                RRect r = new RRect(x, y,
                    x1, y1);
                r.PenColor = penC;
                r.PenWidth = penW;
                r.FillColor= fillC;
                r.Filled= filled;
                List.Add(r);
                storeDo("I", r);
                _selectionRect = new SelRect(x, y, x1, y1);
                _selectedElement = r;
                _selectedElement.Select();
        }

        public void addImgBox(int x, int y, int x1, int y1, string st, 
            System.Drawing.Color penC, float penW) {
                if (x1 - minDim <= x) x1 = x + minDim;
                if (y1 - minDim <= y) y1 = y + minDim;
                deSelect();
                GartaFen.Basic.ImgBox r = new ImgBox(x, y,
                    x1, y1);
                r.PenColor = penC;
                r.PenWidth = penW;
                List.Add(r);
                storeDo("I", r);
                // If the bitmap cannot be created from st, the box stays in the drawing with no
                // image assigned. Its insertion is already recorded.
                if (st != null)  {
                    try {
                        System.Drawing.Bitmap b = new System.Drawing.Bitmap(st);
                        r.img = b;
                    } catch {} 
                }
                _selectionRect = new SelRect(x, y, x1, y1);
                _selectedElement = r;
                _selectedElement.Select();
        }

        public void addEllipse(int x, int y, int x1, int y1,
            System.Drawing.Color penC, System.Drawing.Color fillC, float penW, bool filled) {
                if (x1 - minDim <= x) x1 = x + minDim;
                if (y1 - minDim <= y) y1 = y + minDim;
                deSelect();
                GartaFen.Basic.Ell r = new GartaFen.Basic.Ell(x, y,
                    x1, y1);
                r.PenColor = penC;
                r.PenWidth = penW;
                r.FillColor= fillC;
                r.Filled= filled;
                List.Add(r);
                storeDo("I", r);
                _selectionRect = new SelRect(x, y, x1, y1);
                _selectedElement = r;
                _selectedElement.Select();
        }

        #endregion ---------------


        #region Select Functions
        /// Clicked on a point
        public void click(int x, int y, System.Windows.Forms.RichTextBox r) {
            _selectionRect = null;
            _selectedElement = null;
            // Every element is tested, so the last match in List wins. That is the topmost shape,
            // because later elements are drawn over earlier ones.
            foreach (Element e in List) {
                e.Selected = false;
                if (e.Contains(x, y))
                    _selectedElement = e;
            }
            if (_selectedElement != null) {
                _selectedElement.Selected = true;
                _selectedElement.Select();
                _selectedElement.Select(r);
                _selectionRect = new SelRect(_selectedElement.getX(), _selectedElement.getY(), _selectedElement.getX1(), _selectedElement.getY1());
                _selectionRect.sonoUnaLinea = _selectedElement.sonoUnaLinea;
            }
        }

        /// MultiSelect of the Shapes present in the screencoordinates
        public void multiSelect(int startX, int startY, int endX, int endY, System.Windows.Forms.RichTextBox r) {
            _selectionRect = null;
            _selectedElement = null;
            foreach (Element e in List) {
                e.Selected = false;
                // This is an overlap test, not a containment test. A shape is picked if its box
                // touches the area at all. It expects startX <= endX and startY <= endY. For
                // example, the area (0,0)-(100,100) picks a box spanning (90,90)-(200,200).
                if ((e.getX() <= endX) && (e.getX1() >= startX) && (e.getY() <= endY) && (e.getY1() >= startY)) {
                    _selectedElement = e;
                    e.Selected = true;
                    e.Select();
                    e.Select(r);
                }
            }
            // The selection rectangle surrounds only the last element hit, even when several are
            // selected.
            if (_selectedElement != null) {
                _selectionRect = new SelRect(_selectedElement.getX(), _selectedElement.getY(), _selectedElement.getX1(), _selectedElement.getY1());
                _selectionRect.sonoUnaLinea = _selectedElement.sonoUnaLinea;
            }
        }
        #endregion ---------------


        #region Specific Shape Functions ---------------
        /// deletes a Rect.
        public void DeleteElement(Rect r) {
            List.Remove(r);
            storeDo("D", r);
        }
        #endregion ---------------
    }

    ///functional extension of the shape buffer object
    public class buffEle {
        public Element objRef;
        public string op;
        public Element oldE;
        public Element newE;

        public buffEle(Element refe, Element newe, Element olde, string o) {
            objRef = refe;
            oldE = olde;
            newE = newe;
            op = o;
        }
    }

    //describe an object in the buffer
    public class buffObj {
        public buffObj Next;
        public buffObj Prec;
        public object elem;

        public buffObj(object o) {
            elem = o;
        }
    }

}
