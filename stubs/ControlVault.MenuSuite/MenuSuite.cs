// Stand-in for ControlVault.MenuSuite, which paints menus with skins and images: here the menus
// stay plain Windows Forms menus; the extender keeps each item's image index.
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace ControlVault.MenuSuite
{
	public enum Skin { MicrosoftOfficeXP, FireOpal, GraniteBlueGlass }

	public class MenuPainter : Component
	{
		public MenuPainter() { }
		public MenuPainter(IContainer container) { if (container != null) container.Add(this); }
	}

	public class SkinMenuPainter : MenuPainter
	{
		public SkinMenuPainter(IContainer container) : base(container) { }
		public Skin Skin { get; set; }
	}

	public class Office2003MenuPainter : MenuPainter
	{
		public Office2003MenuPainter(IContainer container) : base(container) { }
	}

	/// <summary>Gives menu items an image of ImageList and a painter.</summary>
	public class MenuEx : Component
	{
		private Hashtable _imageIndexes = new Hashtable();

		public MenuEx(IContainer container) { if (container != null) container.Add(this); }

		public ImageList ImageList { get; set; }
		public MenuPainter MenuPainter { get; set; }

		public void SetImageIndex(MenuItem item, int index)
		{
			_imageIndexes[item] = index;
		}

		public int GetImageIndex(MenuItem item)
		{
			return _imageIndexes.Contains(item) ? (int)_imageIndexes[item] : -1;
		}
	}
}
