namespace Common.UI
{
    partial class ConsoleScreenWindow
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
            this.consoleScreen1 = new Common.UI.ConsoleScreen();
            this.clear = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.writeLine = new System.Windows.Forms.Button();
            this.Write = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // consoleScreen1
            // 
            this.consoleScreen1.Location = new System.Drawing.Point(0, 0);
            this.consoleScreen1.Name = "consoleScreen1";
            this.consoleScreen1.Size = new System.Drawing.Size(600, 450);
            this.consoleScreen1.TabIndex = 0;
            // 
            // clear
            // 
            this.clear.Location = new System.Drawing.Point(512, 456);
            this.clear.Name = "clear";
            this.clear.Size = new System.Drawing.Size(75, 23);
            this.clear.TabIndex = 1;
            this.clear.Text = "Clear";
            this.clear.UseVisualStyleBackColor = true;
            this.clear.Click += new System.EventHandler(this.clear_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(12, 459);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(423, 20);
            this.textBox1.TabIndex = 2;
            // 
            // writeLine
            // 
            this.writeLine.Location = new System.Drawing.Point(360, 485);
            this.writeLine.Name = "writeLine";
            this.writeLine.Size = new System.Drawing.Size(75, 23);
            this.writeLine.TabIndex = 3;
            this.writeLine.Text = "WriteLine";
            this.writeLine.UseVisualStyleBackColor = true;
            this.writeLine.Click += new System.EventHandler(this.writeLine_Click);
            // 
            // Write
            // 
            this.Write.Location = new System.Drawing.Point(279, 485);
            this.Write.Name = "Write";
            this.Write.Size = new System.Drawing.Size(75, 23);
            this.Write.TabIndex = 4;
            this.Write.Text = "Write";
            this.Write.UseVisualStyleBackColor = true;
            this.Write.Click += new System.EventHandler(this.Write_Click);
            // 
            // ConsoleScreenWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(599, 555);
            this.Controls.Add(this.Write);
            this.Controls.Add(this.writeLine);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.clear);
            this.Controls.Add(this.consoleScreen1);
            this.Name = "ConsoleScreenWindow";
            this.Text = "ConsoleScreenWindow";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public ConsoleScreen consoleScreen1;
        private System.Windows.Forms.Button clear;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button writeLine;
        private System.Windows.Forms.Button Write;
    }
}
