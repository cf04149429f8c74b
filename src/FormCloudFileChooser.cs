/*
 * Shows a window filled by one docked web browser control and starts a navigation in that browser
 * when the form loads. InitializeComponent builds the layout and hooks the Load handler. Dispose
 * releases the component container before the base form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AgentOutlookAddIn
{
    public class FormCloudFileChooser : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.WebBrowser WebBrowserFileChooser;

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
            this.WebBrowserFileChooser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // WebBrowserFileChooser
            // 
            this.WebBrowserFileChooser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WebBrowserFileChooser.Location = new System.Drawing.Point(0, 0);
            this.WebBrowserFileChooser.MinimumSize = new System.Drawing.Size(20, 20);
            this.WebBrowserFileChooser.Name = "WebBrowserFileChooser";
            this.WebBrowserFileChooser.Size = new System.Drawing.Size(403, 375);
            this.WebBrowserFileChooser.TabIndex = 0;
            // 
            // FormCloudFileChooser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(403, 375);
            this.Controls.Add(this.WebBrowserFileChooser);
            this.Name = "FormCloudFileChooser";
            this.Text = "FormCloudFileChooser";
            this.Load += new System.EventHandler(this.LoadWebBroser);
            this.ResumeLayout(false);


        }

        public FormCloudFileChooser()
        {
            InitializeComponent();
            
        }

        private void LoadWebBroser(object sender, EventArgs e)
        {
            WebBrowserFileChooser.Navigate("");
        }
    }
}
