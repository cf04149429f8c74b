/*
 * Shows a yes/no warning dialog built on FormAsk. The constructor lays out an extra question
 * label, and then init fills in the header, body, button captions and question and loads a status
 * image before the layout is adjusted. The image is loaded from the forms folder under the Outlook
 * resource path on disk, and an embedded resource is used if that load fails.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AgentOutlookAddIn.Gui.Forms;
using System.IO;
using System.Drawing;


namespace AgentOutlookAddIn
{
    public class FormAskWarn : FormAsk
    {
        private Label labelQuestion;

        public FormAskWarn(string header, string text, string question, string yes, string no, IFormFactoryStatusEnum status)
        {
            InitializeComponent();
            init(header, text, question, yes, no, status);
            this.Text = String.Format(AgentOutlookAddIn.Resources.LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, Resources.LocaleLanguage.CLOUD_DRIVE);
        }

        private void init(string header, string text, string question, string yes, string no, IFormFactoryStatusEnum status)
        {
            Header = header;
            MainText = text;
            BtnYes = yes;
            BtnNo = no;
            labelQuestion.Text = question;
            string imageName = "";
            // Only Ok, SyncError and SyncSuspended have an image name; any other status leaves it
            // empty.
            switch (status)
            {
                case IFormFactoryStatusEnum.Ok:
                    imageName = "askme.png";
                    break;
                case IFormFactoryStatusEnum.SyncError:
                    imageName = "sync-problem.png";
                    break;
                case IFormFactoryStatusEnum.SyncSuspended:
                    imageName = "sync-suspended.png";
                    break;
            }
            
            string imgFullName = Path.Combine(InstallationConfig.GetOutlookResPath(), "forms\\" + imageName);
            try
            {
                // The file is read fully and decoded from a MemoryStream, so the loaded image does
                // not depend on the file staying open.
                byte[] statusImage = File.ReadAllBytes(imgFullName);
                MemoryStream ms = new MemoryStream(statusImage);
                ImgStatus = Image.FromStream(ms);
            }
            catch (Exception)
            {
                AddinLogger.Instance.Log(AddinLogger.LogPriority.Error, "Missing Image in: \"" + imgFullName 
                    + "\", fallback - using default image");
                // The fallback resource name drops the extension and turns hyphens into
                // underscores; for example, sync-problem.png becomes sync_problem.
                string baseImageName = imageName.Remove(imageName.LastIndexOf('.')).Replace('-', '_');
                object statusImagebmp = AgentOutlookAddIn.Properties.Resources.ResourceManager.GetObject(baseImageName);
                ImgStatus = (Image)statusImagebmp;
            }
            // Called last so that positioning uses the final texts and image.
            reposition();
        }

        private void InitializeComponent()
        {
            this.labelQuestion = new Label();
            this.SuspendLayout();
            // 
            // labelQuestion
            // 
            this.labelQuestion.AutoSize = true;
            this.labelQuestion.Font = new Font("Microsoft Sans Serif", 11.25F);
            this.labelQuestion.ForeColor = Color.FromArgb(64, 64, 64);
            this.labelQuestion.Location = new Point(328, 162);
            this.labelQuestion.Name = "labelQuestion";
            this.labelQuestion.Size = new Size(173, 18);
            this.labelQuestion.TabIndex = 6;
            this.labelQuestion.Text = "UseCloud Drive anyway?";
            // 
            // FormAskWarn
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.ClientSize = new Size(724, 273);
            this.Controls.Add(this.labelQuestion);
            this.Name = "FormAskWarn";
            this.Controls.SetChildIndex(this.labelQuestion, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
