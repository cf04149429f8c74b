namespace AgentOutlookAddIn
{
    partial class FormAskConfigured
    {
        private System.ComponentModel.IContainer components;
        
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
            this.cbDontAskAgain = new System.Windows.Forms.CheckBox();
            this.lblAskmeOption1 = new System.Windows.Forms.Label();
            this.lblAskmeOption2 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // cbDontAskAgain
            // 
            this.cbDontAskAgain.AutoSize = true;
            this.cbDontAskAgain.Location = new System.Drawing.Point(567, 208);
            this.cbDontAskAgain.Name = "cbDontAskAgain";
            this.cbDontAskAgain.Size = new System.Drawing.Size(117, 17);
            this.cbDontAskAgain.TabIndex = 6;
            this.cbDontAskAgain.Text = "Don\'t ask me again";
            this.cbDontAskAgain.UseVisualStyleBackColor = true;
            // 
            // lblAskmeOption1
            // 
            this.lblAskmeOption1.AutoSize = true;
            this.lblAskmeOption1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lblAskmeOption1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.lblAskmeOption1.Location = new System.Drawing.Point(346, 137);
            this.lblAskmeOption1.Name = "lblAskmeOption1";
            this.lblAskmeOption1.Size = new System.Drawing.Size(157, 18);
            this.lblAskmeOption1.TabIndex = 7;
            this.lblAskmeOption1.Text = "Send large files quickly";
            // 
            // lblAskmeOption2
            // 
            this.lblAskmeOption2.AutoSize = true;
            this.lblAskmeOption2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lblAskmeOption2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.lblAskmeOption2.Location = new System.Drawing.Point(346, 161);
            this.lblAskmeOption2.Name = "lblAskmeOption2";
            this.lblAskmeOption2.Size = new System.Drawing.Size(312, 18);
            this.lblAskmeOption2.TabIndex = 8;
            this.lblAskmeOption2.Text = "Attachments are raplced with Cloud Drive links";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::AgentOutlookAddIn.Properties.Resources.ok;
            this.pictureBox1.Location = new System.Drawing.Point(325, 141);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(15, 10);
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::AgentOutlookAddIn.Properties.Resources.ok;
            this.pictureBox2.Location = new System.Drawing.Point(325, 166);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(15, 10);
            this.pictureBox2.TabIndex = 10;
            this.pictureBox2.TabStop = false;
            // 
            // FormAskConfigured
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(724, 266);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblAskmeOption2);
            this.Controls.Add(this.lblAskmeOption1);
            this.Controls.Add(this.cbDontAskAgain);
            this.Name = "FormAskConfigured";
            this.Text = "FormAskConfigured";
            this.Controls.SetChildIndex(this.cbDontAskAgain, 0);
            this.Controls.SetChildIndex(this.lblAskmeOption1, 0);
            this.Controls.SetChildIndex(this.lblAskmeOption2, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.pictureBox2, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox cbDontAskAgain;
        private System.Windows.Forms.Label lblAskmeOption1;
        private System.Windows.Forms.Label lblAskmeOption2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private ApplicationConfig applicationConfig;
    }
}
