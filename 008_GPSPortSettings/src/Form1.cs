using System;
using System.Drawing;
using System.Windows.Forms;

namespace GPSPortSettings
{
    /// <summary>
    /// The settings window: the receiver's hardware port and baud rate, and the program port that
    /// shares it, chosen from lists and saved to the GPS Intermediate Driver's registry keys.
    /// </summary>
    public class Form1 : Form
    {
        private ComboBox hardwarePortBox = new ComboBox();
        private ComboBox baudRateBox = new ComboBox();
        private ComboBox programPortBox = new ComboBox();
        private Button saveButton = new Button();
        private Label statusLabel = new Label();
        //The settings read from the registry when the window opens.
        private GPSIntermediateConf conf = new GPSIntermediateConf();

        public Form1()
        {
            this.Text = "GPS Port Settings";
            this.ClientSize = new Size(240, 180);
            AddRow("Hardware port:", hardwarePortBox, "hardwarePortBox", 10);
            AddRow("Baud rate:", baudRateBox, "baudRateBox", 40);
            AddRow("Program port:", programPortBox, "programPortBox", 70);
            saveButton.Name = "saveButton";
            saveButton.Text = "Save";
            saveButton.Location = new Point(100, 105);
            saveButton.Click += new EventHandler(saveButton_Click);
            statusLabel.Location = new Point(10, 140);
            statusLabel.Size = new Size(220, 20);
            this.Controls.Add(saveButton);
            this.Controls.Add(statusLabel);

            //Fill the lists and show the current settings.
            hardwarePortBox.Items.AddRange(Utilities.EnumPortsByDriver());
            programPortBox.Items.AddRange(Utilities.EnumPortsByDriver());
            foreach (int rate in Utilities.BaudRateArray)
                baudRateBox.Items.Add(rate);
            SelectPort(hardwarePortBox, conf.Hardwareport);
            SelectPort(programPortBox, conf.Programport);
            baudRateBox.SelectedItem = conf.BaudRate;
        }

        private void AddRow(string text, ComboBox box, string name, int top)
        {
            Label label = new Label();
            label.Text = text;
            label.Location = new Point(10, top + 3);
            label.Size = new Size(90, 20);
            box.Name = name;
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            box.Location = new Point(100, top);
            box.Size = new Size(130, 20);
            this.Controls.Add(label);
            this.Controls.Add(box);
        }

        private static void SelectPort(ComboBox box, int portNumber)
        {
            foreach (PortInfo port in box.Items)
            {
                if (port.PortNumber == portNumber)
                    box.SelectedItem = port;
            }
        }

        /// <summary>
        /// Writes the chosen ports and speed; a list left without a choice keeps the value read.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            if (hardwarePortBox.SelectedItem != null)
                conf.Hardwareport = ((PortInfo)hardwarePortBox.SelectedItem).PortNumber;
            if (baudRateBox.SelectedItem != null)
                conf.BaudRate = (int)baudRateBox.SelectedItem;
            if (programPortBox.SelectedItem != null)
                conf.Programport = ((PortInfo)programPortBox.SelectedItem).PortNumber;
            conf.ConfigGPSIntermediate();
            statusLabel.Text = "Settings saved.";
        }
    }
}
