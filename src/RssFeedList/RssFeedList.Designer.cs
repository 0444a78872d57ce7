namespace RssFeedList
{
    partial class RssFeedList
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RssFeedList));
            this.ListBox = new System.Windows.Forms.ListBox();
            this.iconbox = new System.Windows.Forms.PictureBox();
            this.waiting = new System.Windows.Forms.ImageList(this.components);
            this.animationTimer = new System.Windows.Forms.Timer(this.components);
            this.errorMessage = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.iconbox)).BeginInit();
            this.SuspendLayout();
            // 
            // ListBox
            // 
            this.ListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ListBox.BackColor = System.Drawing.Color.White;
            this.ListBox.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ListBox.FormattingEnabled = true;
            this.ListBox.ItemHeight = 16;
            this.ListBox.Location = new System.Drawing.Point(3, 3);
            this.ListBox.Name = "ListBox";
            this.ListBox.Size = new System.Drawing.Size(400, 340);
            this.ListBox.TabIndex = 0;
            this.ListBox.MouseHover += new System.EventHandler(this.ListBox_MouseHover);
            this.ListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBox_DrawItem);
            this.ListBox.SelectedIndexChanged += new System.EventHandler(this.ListBox_SelectedIndexChanged);
            this.ListBox.SizeChanged += new System.EventHandler(this.ListBox_SizeChanged);
            this.ListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ListBox_MouseMove);
            // 
            // iconbox
            // 
            this.iconbox.BackColor = System.Drawing.Color.White;
            this.iconbox.Location = new System.Drawing.Point(159, 143);
            this.iconbox.Name = "iconbox";
            this.iconbox.Size = new System.Drawing.Size(61, 56);
            this.iconbox.TabIndex = 1;
            this.iconbox.TabStop = false;
            this.errorMessage.SetToolTip(this.iconbox, "Error");
            // 
            // waiting
            // 
            this.waiting.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("waiting.ImageStream")));
            this.waiting.TransparentColor = System.Drawing.Color.Transparent;
            this.waiting.Images.SetKeyName(0, "wait8.png");
            this.waiting.Images.SetKeyName(1, "wait1.png");
            this.waiting.Images.SetKeyName(2, "wait2.png");
            this.waiting.Images.SetKeyName(3, "wait3.png");
            this.waiting.Images.SetKeyName(4, "wait4.png");
            this.waiting.Images.SetKeyName(5, "wait5.png");
            this.waiting.Images.SetKeyName(6, "wait6.png");
            this.waiting.Images.SetKeyName(7, "wait7.png");
            // 
            // animationTimer
            // 
            this.animationTimer.Interval = 200;
            this.animationTimer.Tick += new System.EventHandler(this.animationTimer_Tick);
            // 
            // errorMessage
            // 
            this.errorMessage.IsBalloon = true;
            this.errorMessage.Popup += new System.Windows.Forms.PopupEventHandler(this.errorMessage_Popup);
            // 
            // RssFeedList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.iconbox);
            this.Controls.Add(this.ListBox);
            this.Name = "RssFeedList";
            this.Size = new System.Drawing.Size(406, 365);
            ((System.ComponentModel.ISupportInitialize)(this.iconbox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListBox ListBox;
        private System.Windows.Forms.PictureBox iconbox;
        private System.Windows.Forms.ImageList waiting;
        private System.Windows.Forms.Timer animationTimer;
        private System.Windows.Forms.ToolTip errorMessage;
    }
}
