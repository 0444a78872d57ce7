using System;
using System.Windows.Forms;

namespace Common.Widgets
{
    public partial class Credits : UserControl
    {
        private Timer timer;
        private const int INITIALWAITTIME = 50;
        private int InitialWait = 0;
        public Credits()
        {
            InitializeComponent();
            timer = new Timer();
            timer.Interval = 40;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }
        
        private void timer_Tick(object sender, EventArgs e)
        {
            if (InitialWait > Credits.INITIALWAITTIME)
            {
                richText.Top -= 1;
                if (richText.Top < (richText.Height * -1))
                {
                    richText.Top = panel.Height;
                }
            }
            else
            {
                InitialWait++;
            }
        }

        public string RTFCreditText
        {
            get
            {
                return richText.Rtf;
            }
            set
            {
                richText.Rtf = value;
            }
        }
    }
}
