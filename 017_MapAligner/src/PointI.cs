namespace MapAligner
{
    using System.Drawing;
    using System.Xml;
    using System.Xml.Serialization;

    public class PointI
    {
        private int _x, _y;

        public PointI(int x, int y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to load a PointI.
        /// </summary>
        public PointI()
        {
            _x = 0;
            _y = 0;
        }

        [XmlAttribute]
        public int X
        {
            get => this._x;
            set => this._x = value;
        }

        [XmlAttribute]
        public int Y
        {
            get => this._y;
            set => this._y = value;
        }

        /// <summary>
        /// Converting a null PointI throws NullReferenceException, because X and Y are read.
        /// </summary>
        public static implicit operator Point(PointI p)
        {
            return new Point(p.X, p.Y);
        }
    }
}
