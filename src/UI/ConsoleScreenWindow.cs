/*
 * Form that drives its embedded console from buttons. Write and WriteLine send the text box
 * contents to the matching console method and then empty the box, and Clear wipes the console.
 */
using System;
using System.Windows.Forms;

namespace Common.UI
{
    public partial class ConsoleScreenWindow : Form
    {
        public ConsoleScreenWindow()
        {
            InitializeComponent();
        }

        private void clear_Click(object sender, EventArgs e)
        {
            consoleScreen1.Clear();
        }

        private void Write_Click(object sender, EventArgs e)
        {
            consoleScreen1.Write(textBox1.Text);
            textBox1.Clear();
        }

        private void writeLine_Click(object sender, EventArgs e)
        {
            consoleScreen1.WriteLine(textBox1.Text);
            textBox1.Clear();
        }
    }
}
