namespace uloha
{
    partial class Form1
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.AI = new System.Windows.Forms.CheckBox();
            this.hraControl1 = new uloha.HraControl();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(198, 525);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Start";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(12, 525);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(180, 20);
            this.textBox1.TabIndex = 1;
            this.textBox1.Text = "localhost:8000";
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // AI
            // 
            this.AI.AutoSize = true;
            this.AI.Location = new System.Drawing.Point(289, 527);
            this.AI.Name = "AI";
            this.AI.Size = new System.Drawing.Size(36, 17);
            this.AI.TabIndex = 3;
            this.AI.Text = "AI";
            this.AI.UseVisualStyleBackColor = true;
            // 
            // hraControl1
            // 
            this.hraControl1.Location = new System.Drawing.Point(12, 12);
            this.hraControl1.Name = "hraControl1";
            this.hraControl1.Size = new System.Drawing.Size(478, 507);
            this.hraControl1.TabIndex = 2;
            this.hraControl1.Load += new System.EventHandler(this.hraControl1_Load);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightSkyBlue;
            this.ClientSize = new System.Drawing.Size(502, 554);
            this.Controls.Add(this.AI);
            this.Controls.Add(this.hraControl1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Form1";
            this.Text = "Uzasny titulek skvele a dokonale hry by Tomas \"Zelenac\" Kraus!";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox textBox1;
        private HraControl hraControl1;
        private System.Windows.Forms.CheckBox AI;
    }
}
