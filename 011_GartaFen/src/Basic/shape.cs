using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Design;

namespace GartaFen.Basic
{
  public class PropertyEventArgs : EventArgs
  {
    public Element[] element;
    public bool Undoable;
    public bool Redoable;

    /// <summary>
    /// The parameter order is (elements, Redoable, Undoable), with Redoable before Undoable.
    /// </summary>
    public PropertyEventArgs(Element[] a, bool r, bool u)
    {
      element = a;
      Undoable = u;
      Redoable = r;
    }
  }

  public class OptionEventArgs : EventArgs
  {
    public ShapeOptions option;

    public OptionEventArgs(ShapeOptions s)
    {
      option = s;
    }
  }

  [Serializable]
  public class Element
  {
    //**********
    //Properties
    //**********
    #region Properties

    [Category("Apparence")]
    [Description("Set Border Dash Style ")]
    public DashStyle DashStyle
    {
      get
      {
        return this.dashstyle;
      }
      set
      {
        this.dashstyle = value;
      }
    }

    [Category("Apparence")]
    [Description("Show border when filled or contains Text")]
    public Boolean ShowBorder
    {
      get
      {
        return this._showBorder;
      }
      set
      {
        this._showBorder = value;
      }
    }

    [Category("Apparence")]
    [Description("Pen Color")]
    public Color PenColor
    {
      get
      {
        return this._penColor;
      }
      set
      {
        this._penColor = value;
      }
    }
    [Category("Apparence")]
    [Description("Fill Color")]
    public Color FillColor
    {
      get
      {
        return this._fillColor;
      }
      set
      {
        this._fillColor = value;
      }
    }

    [Category("Apparence")]
    [Description("Pen Width")]
    public float PenWidth
    {
      get
      {
        return this._penWidth;
      }
      set
      {
        this._penWidth = value;
      }
    }

    [Category("Apparence")]
    [Description("Filled/Unfilled")]
    public Boolean Filled
    {
      get
      {
        return this._filled;
      }
      set
      {
        this._filled = value;
      }
    }

    [Category("Apparence")]
    [Description("Trasparency")]
    public int Alpha
    {
      get
      {
        return this._alpha;
      }
      set
      {
        // Clamped to 0..255, so 300 stores 255 and -5 stores 0.
        if (value < 0)
        {
          this._alpha = 0;
        }
        else if (value > 255)
        {
          this._alpha = 255;
        }
        else
        {
          this._alpha = value;
        }
      }
    }
    #endregion
    //**********
    //attributes
    //**********
    #region attributes

    protected int X, Y, X1, Y1, startX, startY, startX1, startY1;

    protected LineCap start, end;

    protected DashStyle dashstyle;

    private Color _penColor;

    private float _penWidth;

    private Color _fillColor;

    private Boolean _filled;

    private Boolean _showBorder;

    private DashStyle _dashStyle;

    private int _alpha;

    public Boolean sonoUnaLinea;

    public Boolean Selected;

    public Boolean Deleted;

    public Element undoElement;

    #endregion
    //*************
    //Builders
    //*************
    #region Builders

    public Element()
    {
      this.PenColor = Color.Black;
      this.PenWidth = (float)1;
      this.FillColor = Color.Black;
      this.Filled = false;
      this.ShowBorder = true;
      this.dashstyle = DashStyle.Solid;
      this.Alpha = 255;

    }

    #endregion
    //*************
    //methods
    //*************
    #region methods

    public int getX()
    {
      return X;
    }

    public int getY()
    {
      return Y;
    }

    public int getX1()
    {
      return X1;
    }

    public int getY1()
    {
      return Y1;
    }

    public virtual void Draw(System.Drawing.Graphics g)
    {
    }

    public virtual void Select()
    {
    }

    public virtual void Select(RichTextBox r)
    {
    }

    public virtual void AfterLoad()
    {
    }

    public virtual void CopyFrom(Element element)
    {
    }

    public virtual Element Copy()
    {
      // Returns null unless a subclass overrides it.
      return null;
    }

    protected void CopyStandardProperties(Element from, Element to)
    {
      to.X = from.X;
      to.X1 = from.X1;
      to.Y = from.Y;
      to.Y1 = from.Y1;
      to.start = from.start;
      to.startX = from.startX;
      to.startX1 = from.startX1;
      to.startY = from.startY;
      to.startY1 = from.startY1;
      to.sonoUnaLinea = from.sonoUnaLinea;
      to.Alpha = from.Alpha;
      to.dashstyle = from.dashstyle;
      to.FillColor = from.FillColor;
      to.Filled = from.Filled;
      to.PenColor = from.PenColor;
      to.PenWidth = from.PenWidth;
      to.ShowBorder = from.ShowBorder;
    }

    protected int Dist(int x, int y, int x1, int y1)
    {
      // Truncated towards zero, so a distance of 4.9 gives 4.
      return (int)Math.Sqrt(Math.Pow(x - x1, 2) + Math.Pow(y - y1, 2));
    }

    /// <summary>
    /// Subtracts v from each channel and clamps the result to 0..255, so a negative v lightens the
    /// colour. Example: (100,50,20) with v 30 gives (70,20,0). The alpha a is clamped the same way.
    /// </summary>
    protected Color dark(Color c, int v, int a)
    {

      int temp;

      temp = c.R;
      temp -= v;
      if (temp < 0) temp = 0;
      if (temp > 255) temp = 255;
      int R = temp;

      temp = c.G;
      temp -= v;
      if (temp < 0) temp = 0;
      if (temp > 255) temp = 255;
      int G = temp;

      temp = c.B;

      temp -= v;

      if (temp < 0) temp = 0;
      if (temp > 255) temp = 255;
      int B = temp;

      if (a > 255) a = 255;
      if (a < 0) a = 0;

      return Color.FromArgb(a, R, G, B);
    }

    protected Color Trasparency(Color c, int v)
    {

      if (v < 0) v = 0;
      if (v > 255) v = 255;

      return Color.FromArgb(v, c);
    }

    public Boolean Contains(int x, int y)
    {

      if (sonoUnaLinea)
      {

        int a, b;
        // The point is within a line when the sum of its distances to the two ends is under the
        // line length plus 7. This is a thin ellipse around the segment, about 7 pixels of
        // tolerance in total.
        a = Dist(x, y, X, Y) + Dist(x, y, X1, Y1);
        b = Dist(X1, Y1, X, Y) + 7;

        return (a < b);
      }
      else
      {
        // Relies on X1 > X and Y1 > Y, which Resize keeps for shapes that are not lines.
        return new Rectangle(X, Y, X1 - X, Y1 - Y).Contains(x, y);
      }
    }

    public void Move(int x, int y)
    {
      // x and y are offsets from the start position, subtracted from it, so a positive x moves the
      // shape left. The start values stay fixed until EndMoveResize.
      X = startX - x;
      Y = startY - y;
      X1 = startX1 - x;
      Y1 = startY1 - y;
    }

    public void Move(int x, int startx, int y, int starty)
    {
      // Shifts by x - startx, so startx 10 and x 15 move the shape 5 right.
      int dx = startx - x;
      int dy = starty - y;

      this.X -= dx;
      this.Y -= dy;

      this.X1 -= dx;
      this.Y1 -= dy;

    }

    public void Resize(int x, int y, Corners redimSt)
    {
      switch (redimSt)
      {
        case Corners.NW:
          X = x;
          Y = y;
          break;
        case Corners.N:
          Y = y;
          break;
        case Corners.NE:
          X1 = x;
          Y = y;
          break;
        case Corners.E:
          X1 = x;
          break;
        case Corners.SE:
          X1 = x;
          Y1 = y;
          break;
        case Corners.S:
          Y1 = y;
          break;
        case Corners.SW:
          X = x;
          Y1 = y;
          break;
        case Corners.W:
          X = x;
          break;
        default:
          break;
      }

      if (!sonoUnaLinea)
      {
        // An inverted or collapsed box is reset to 10 pixels wide or tall from X or Y. Lines may
        // have their ends in any order.
        if (X1 <= X) X1 = X + 10;
        if (Y1 <= Y) Y1 = Y + 10;
      }
    }

    public void EndMoveResize()
    {
      // Call after each move or resize, because Move(x, y) measures from these values.
      startX = X;
      startY = Y;
      startX1 = X1;
      startY1 = Y1;
    }

    #endregion
  }
}
