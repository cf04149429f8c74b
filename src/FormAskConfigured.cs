/*
 * Specialises FormAsk into the localized prompt about using the cloud drive, with a checkbox that
 * stores the user's choice in the plugin settings when either button is pressed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AgentOutlookAddIn.Resources;

namespace AgentOutlookAddIn
{
    public partial class FormAskConfigured : FormAsk
    {
        /// <summary>
        /// The base constructor has already laid out the FormAsk controls; this class's own
        /// InitializeComponent then adds the checkbox, option labels and tick images, and init
        /// overwrites their texts. The title set last replaces the ADDIN_NAME title init assigns.
        /// </summary>
        public FormAskConfigured(ApplicationConfig applicationConfig)
        {
            this.applicationConfig = applicationConfig;
            InitializeComponent();
            init();
            this.Text = string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE);
        }

        private void init()
        {
            this.Text = LocaleLanguage.ADDIN_NAME;
            this.Header = string.Format(LocaleLanguage.DO_USE_CLOUD_DRIVE___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE);
            this.MainText = string.Format(LocaleLanguage.WITH_PRODUCT_YOU_CAN__P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE);
            lblAskmeOption1.Text = LocaleLanguage.SEND_LARGE_FILES;
            lblAskmeOption2.Text = string.Format(LocaleLanguage.ATTACHMENTS_ARE_REPLACED__P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE);
            BtnYes = LocaleLanguage.YES;
            BtnNo = LocaleLanguage.NO;

            // Loads the picture from a forms folder under the Outlook resource path; on any
            // failure it logs and falls back to the embedded resource named from the file name
            // minus its extension with '-' turned into '_', so askme.png maps to askme.
            string filename = "askme.png";
            string dirPath = InstallationConfig.GetOutlookResPath();
            string filePath = System.IO.Path.Combine(dirPath, "forms\\" + filename);
            try
            {
                byte[] imageBytes = System.IO.File.ReadAllBytes(filePath);
                System.IO.MemoryStream ms = new System.IO.MemoryStream(imageBytes);
                ImgStatus = System.Drawing.Image.FromStream(ms);
            } 	
            catch (Exception )
            {
                AddinLogger.Instance.Log(AddinLogger.LogPriority.Error, "Missing Image in: \"" + filePath + "\", fallback - using default image");
                string imageResName = filename.Remove(filename.LastIndexOf('.')).Replace('-', '_');
                var imageObj = global::AgentOutlookAddIn.Properties.Resources.ResourceManager.GetObject(imageResName);
                ImgStatus = (System.Drawing.Image)imageObj;
            }

            cbDontAskAgain.Text = LocaleLanguage.DONT_ASK_ME_AGAIN;
            // Called after BtnYes is set so No is placed by the localized width of Yes.
            reposition();
        }

        /// <summary>
        /// Replaces the base handler; with the box checked it only turns AskMe off and saves,
        /// leaving the use mode as is.
        /// </summary>
        protected override void btnYes_Click(object sender, EventArgs e)
        {
            if (cbDontAskAgain.Checked)
            {
                applicationConfig.ThePluginSettings.AskMe = false;
                applicationConfig.ThePluginSettings.Save();
            }

            DialogResult = DialogResult.Yes;
            this.Close();
        }

        protected override void btnNo_Click(object sender, EventArgs e)
        {
            // With the box checked, No also sets the use mode to never before saving, unlike Yes.
            if (cbDontAskAgain.Checked)
            {
                applicationConfig.ThePluginSettings.AskMe = false;
                applicationConfig.ThePluginSettings.UseMode = NetworkObjects.PluginSettings.UseModeSettings.never;
                applicationConfig.ThePluginSettings.Save();
            }
            
            DialogResult = DialogResult.No;
            this.Close();
        }
    }
}
