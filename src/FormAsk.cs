/*
 * Base Yes/No dialog that sets DialogResult and closes on either button, with properties that let
 * subclasses and callers change its texts and image after the designer layout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AgentOutlookAddIn.Resources;

namespace AgentOutlookAddIn
{
    public partial class FormAsk : Form
    {
        public FormAsk()
        {
            InitializeComponent();
            this.Text = string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE);
        }

        protected void reposition()
        {
            // Keeps No 12 pixels right of Yes; Yes is AutoSize, so its width can change with its
            // text. Example: Left 326 and width 75 put No at 413.
            btnNo.Left = btnYes.Left + btnYes.Width + 12;
        }

        /// <summary>
        /// Virtual so a subclass can replace the click handling.
        /// </summary>
        protected virtual void btnYes_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Yes;
            this.Close();
        }

        protected virtual void btnNo_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No;
            this.Close();
        }

        public string Header
        {
            get { return lblHeader.Text; }
            set { lblHeader.Text = value; }
        }

        public string MainText
        {
            get { return lblMain.Text; }
            set { lblMain.Text = value; }
        }

        public string BtnYes
        {
            get { return btnYes.Text; }
            set { btnYes.Text = value; }
        }

        public string BtnNo
        {
            get { return btnNo.Text; }
            set { btnNo.Text = value; }
        }

        public Image ImgStatus
        {
            get { return imgStatus.Image; }
            set { imgStatus.Image = value; }
        }
    }
}
