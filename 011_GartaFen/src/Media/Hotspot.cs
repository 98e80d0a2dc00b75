using System;
using System.ComponentModel;
using System.Xml.Serialization;
using GartaFen.Core;
using GartaFen.Core.Collections;
using GartaFen.Core.Utils;
using GartaFen.Attributes.Type;
using GartaFen.Basic;
using GartaFen.Media.Controls;
using System.ComponentModel.Design;
using GartaFen.Editor;
using System.Windows.Forms;
using System.Drawing.Design;

namespace GartaFen.Media
{
    /// <summary>
    /// Represents a rectangular area on an image that can be used a button. It triggers an OnTapped event when the area is tapped
    /// </summary>
    /// 
    [Description("Represents a rectangular area on an image that can be used a button. It triggers an OnTapped event when the area is tapped")]
    [EditorOptions(false, true, true, false )]
    [ProjectIcon("hotspot.gif", "hotspot32.gif")]
    public class Hotspot : RenamableScriptObject
    {
        /// <summary>
        /// Positions and sizes are stored as whole pixels of the original image although they are
        /// exposed as double.
        /// </summary>
        private int _locationX = 0;         
        private int _locationY=0;
        /// <summary>
        /// Width and height start at int.MaxValue until set.
        /// </summary>
        private int _width=int.MaxValue;
        private int _height=int.MaxValue;

        private Handler _onTapped;
        
        public Hotspot()
        {
            _onTapped = new Handler("OnTapped");
            _onTapped.Description = "Triggered when this hotspot is tapped";
        }

        /// <summary>
        /// The position of the left hand side of the hotspot. Measured in whole pixels of the original image
        /// </summary>
        /// 
        [XmlAttribute]
        [Description("The position of the left hand side of the hotspot. Measured in whole pixels of the original image")]
        public double X
        {
            get
            {
                return _locationX;
            }
            set
            {
                // Math.Round rounds halves to even, so 2.5 stores 2 and 3.5 stores 4. The same
                // applies to Y, Width and Height.
                _locationX = (int)Math.Round(value);
            }
        }

        [Description("The position of the top side of the hotspot. Measured in whole pixels of the original image")]
        [XmlAttribute]
        public double Y
        {
            get
            {
                return _locationY;
            }
            set
            {
                _locationY = (int)Math.Round(value);
            }
        }

        /// <summary>
        /// The width of the hotspot measured in whole pixels of the original image
        /// </summary>
        /// 
        [XmlAttribute]
        [Description("The width of the hotspot measured in whole pixels of the original image")]
        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width =(int)Math.Round(value);
            }
        }

        /// <summary>
        /// The height of the hotspot measured in whole pixels of the original image
        /// </summary>
        [Description("The height of the hotspot measured in whole pixels of the original image")]
        [XmlAttribute]
        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = (int)Math.Round(value);
            }
        }

        [Browsable(false)]
        public Handler OnTapped
        {
            get { return _onTapped; }
            // Copies only the code into the existing handler, so its name and description are
            // kept.
            set
            {
                _onTapped.Code = value.Code;
            }
        }
    }
}
