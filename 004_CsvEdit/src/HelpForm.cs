using System;
using System.Windows.Forms;

namespace CsvEdit
{
    public partial class HelpForm : Form
    {
        public HelpForm()
        {
            InitializeComponent();
        }

        private void CenterScreen(Form frm)
        {

            int w = frm.Width;
            int h = frm.Height;

            // Uses the primary screen's full bounds, not its working area, so the taskbar is not
            // subtracted and the form always centres on the primary screen.
            Screen s = Screen.PrimaryScreen;
            int screenHeight, screenWidth;
            screenHeight = s.Bounds.Height;
            screenWidth = s.Bounds.Width;
            // Integer division drops odd remainders; a form wider than the screen gets a negative
            // Left.
            frm.Left = (screenWidth - w) / 2;
            // Places the form 13 pixels above true vertical centre; for a 1080-high screen and a
            // 229-high form, Top is (1080 - 229) / 2 - 13 = 412.
            frm.Top = (screenHeight - h) / 2 - 13;
        }

        private void HelpForm_Load(object sender, EventArgs e)
        {
            CenterScreen(this);

            // Assigns rather than appends, so any text set in the designer is replaced.
            textBox1.Text = "Command Line:\r\n\r\n";
            // The column alignment relies on the fixed-width Courier New font with WordWrap off.
            // Lines end in \r\n because a multiline TextBox breaks lines only on CRLF.
            textBox1.Text += "   -file <filename> - csv file to edit\r\n";
            textBox1.Text += "   -columns <#> - max number of columns\r\n\r\n";
            textBox1.Text += "Navigation:\r\n\r\n";
            textBox1.Text += "   Tab - Move right 1 column.\r\n";
            textBox1.Text += "   Shift-Tab - Move left 1 column.\r\n";
            textBox1.Text += "   Down-Arrow - Move down 1 Row.\r\n";
            textBox1.Text += "   Up-Arrow - Move up 1 Row.\r\n\r\n";
            textBox1.Text += "Short-Cut Keys:\r\n\r\n";
            textBox1.Text += "   Insert - Add a new Row.\r\n";
            textBox1.Text += "   Shift-Insert - Insert a new Row.\r\n";
            textBox1.Text += "   Shift-Delete - Remove Row.\r\n";
            textBox1.Text += "   Ctrl-Insert - Insert a new Column.\r\n";
            textBox1.Text += "   Ctrl-Delete - Remove Column.\r\n\r\n";
            textBox1.Text += "Menu->Options->Delimiters:\r\n\r\n";
            textBox1.Text += "   Auto - Uses the current language\r\n";
            textBox1.Text += "          settings to determine the list\r\n";
            textBox1.Text += "          separator.\r\n\r\n";
            textBox1.Text += "   NOTE:  The CSV standard for handling\r\n";
            textBox1.Text += "          commas placed in values is to\r\n";
            textBox1.Text += "          surround the value in quotes.\r\n";
            textBox1.Text += "          Example:\r\n\r\n";
            textBox1.Text += "          US-ENGLISH: 1.1, 2.2, 3.3\r\n";
            textBox1.Text += "          GERMAN: \"1,1\", \"2,2\", \"3,3\"\r\n\r\n";
            textBox1.Text += "          This CSV editor fully supports\r\n";
            textBox1.Text += "          these quoted values.\r\n";
            textBox1.Text += "          But for those users who use\r\n";
            textBox1.Text += "          non-standard CSV files, this\r\n";
            textBox1.Text += "          editor does allow the changing\r\n";
            textBox1.Text += "          of the CSV file delimiter.\r\n";
        }
    }
}
