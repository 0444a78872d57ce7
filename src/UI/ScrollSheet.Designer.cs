namespace Common.UI
{
    partial class ScrollSheet
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.A = new System.Windows.Forms.PictureBox();
            this.B = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.A)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.B)).BeginInit();
            this.SuspendLayout();
            // 
            // A
            // 
            this.A.Location = new System.Drawing.Point(3, 3);
            this.A.Name = "A";
            this.A.Size = new System.Drawing.Size(106, 182);
            this.A.TabIndex = 0;
            this.A.TabStop = false;
            // 
            // B
            // 
            this.B.Location = new System.Drawing.Point(115, 3);
            this.B.Name = "B";
            this.B.Size = new System.Drawing.Size(106, 182);
            this.B.TabIndex = 1;
            this.B.TabStop = false;
            // 
            // ScrollSheet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.B);
            this.Controls.Add(this.A);
            this.Name = "ScrollSheet";
            this.Size = new System.Drawing.Size(246, 210);
            ((System.ComponentModel.ISupportInitialize)(this.A)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.B)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PictureBox A;
        private System.Windows.Forms.PictureBox B;
    }
}
