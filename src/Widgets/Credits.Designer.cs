namespace Common.Widgets
{
    partial class Credits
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
            if (disposing)
            {
                timer.Dispose();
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
            this.panel = new System.Windows.Forms.Panel();
            this.richText = new Common.Widgets.DumbRTF();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.BackColor = System.Drawing.Color.Transparent;
            this.panel.Controls.Add(this.richText);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(245, 250);
            this.panel.TabIndex = 1;
            // 
            // richText
            // 
            this.richText.AllowUI = false;
            this.richText.BackColor = System.Drawing.Color.White;
            this.richText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richText.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.richText.DetectUrls = false;
            this.richText.Location = new System.Drawing.Point(3, 3);
            this.richText.Name = "richText";
            this.richText.ReadOnly = true;
            this.richText.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.richText.ShortcutsEnabled = false;
            this.richText.Size = new System.Drawing.Size(315, 900);
            this.richText.TabIndex = 0;
            this.richText.Text = "";
            this.richText.WordWrap = false;
            // 
            // Credits
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panel);
            this.Name = "Credits";
            this.Size = new System.Drawing.Size(245, 250);
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DumbRTF richText;
        private System.Windows.Forms.Panel panel;
    }
}
