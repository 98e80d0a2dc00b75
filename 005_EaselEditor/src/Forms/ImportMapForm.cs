using System;
using System.Drawing;
using System.Windows.Forms;
using EaselEditor.UserControls;

namespace EaselEditor.Forms
{
	/// <summary>
	/// Asks how a map is to be added: from the map service, an existing map library, or a map
	/// created from an image. The chosen tile is selectedControl (its Tag names the way); closing
	/// the form otherwise leaves it null.
	/// </summary>
	public class ImportMapForm : Form
	{
		public ImportMapControl selectedControl;

		public ImportMapForm()
		{
			Text = "Add a Map";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 300);
			AddChoice("CreateMap", "Create a map from an image", "Makes a map library from an image of the area and the position of its corners", Properties.Resources.map_edit);
			AddChoice("ExistingMap", "Use an existing map", "Imports a map library (.maplib) you already have", Properties.Resources.folder);
			AddChoice("MscapeMapService", "Get a map from the map service", "Downloads a map of an area you choose from the online map service", Properties.Resources.mscapecom);
		}

		private void AddChoice(string tag, string title, string description, Image icon)
		{
			ImportMapControl choice = new ImportMapControl();
			choice.Tag = tag;
			choice.Title = title;
			choice.Description = description;
			choice.Icon = icon;
			choice.Dock = DockStyle.Top;
			choice.Clicked += delegate
			{
				selectedControl = choice;
				DialogResult = DialogResult.OK;
			};
			Controls.Add(choice);
		}
	}
}
