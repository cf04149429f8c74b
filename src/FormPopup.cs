/*
 * Shows a borderless, always-on-top notification bubble with a status icon, a header and a text.
 * The constructor fills these in, places the form just below the bottom-right of the primary
 * screen's working area, wires three timers and starts the display. The form runs as a modal
 * dialog on a background worker thread. The open timer raises it one pixel per tick until it is
 * fully inside the working area. Then the stay timer waits 30 seconds and hands off to the close
 * timer, which lowers it back out and closes it. The close button jumps straight to the closing
 * slide.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AgentOutlookAddIn.Gui;
using Timers = System.Timers;

namespace AgentOutlookAddIn
{
    public class FormPopup : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox frameIcon;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.Label labelText;
        private System.Windows.Forms.Button button1;

        public Timers.Timer timerOpenAnimation = new Timers.Timer();
        public Timers.Timer timerCloseAnimation = new Timers.Timer();
        public Timers.Timer timerStayOpenedAnimation = new Timers.Timer();
            
        public enum Status
        {
            Ok,
            Warning,
            Error
        }

        public FormPopup(Status status,string header,string text)
        {
            InitializeComponent();
            configure(status, header, text);
            setTimers();
            animateOpen();
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread; ShowDialog blocks that thread until the form
        /// closes, so the dialog loop lives there rather than on the caller's thread.
        /// </summary>
        public void Run(object sender, DoWorkEventArgs e)
        {
            this.ShowDialog();
        }

        private void setTimers()
        {
            // The timer Elapsed handlers set Top or call Close, so they are raised on the form's
            // own thread, the one that runs its dialog loop.
            timerOpenAnimation.SynchronizingObject = this;
            timerCloseAnimation.SynchronizingObject = this;
            timerStayOpenedAnimation.SynchronizingObject = this;
            // At 10 ms per one-pixel step, an 87-pixel-high form needs about 87 ticks, nominally
            // close to 0.9 seconds, to slide fully in.
            timerOpenAnimation.Interval = 10;
            timerOpenAnimation.Elapsed += new Timers.ElapsedEventHandler(timerOpenAnimation_OnTick);

            timerCloseAnimation.Interval = 10;
            timerCloseAnimation.Elapsed += new Timers.ElapsedEventHandler(timerCloseAnimation_OnTick);

            // 30000 ms, so the bubble rests fully open for 30 seconds before closing starts.
            timerStayOpenedAnimation.Interval = 30000;
            timerStayOpenedAnimation.Elapsed += new Timers.ElapsedEventHandler(timerStayOpenedAnimation_OnTick);
 
        }

        public void configure(Status status, string header, string text)
        {
            this.labelHeader.Text = header;
            this.labelText.Text = text;

            string path = "";
            switch (status)
            {
                case Status.Ok:
                    path = Path.Combine(InstallationConfig.GetBeltazaAppPath(), @"res\images\idle.png");
                    break;
                case Status.Warning:
                    path = Path.Combine(InstallationConfig.GetBeltazaAppPath(), @"res\images\warning.png");
                    break;
                case Status.Error:
                    path = Path.Combine(InstallationConfig.GetBeltazaAppPath(), @"res\images\error.png");
                    break;
                default: break;
            }

            // The file is read whole and decoded from a memory stream, so no file handle stays
            // open while the image is shown.
            byte[] bytes = File.ReadAllBytes(path);
            MemoryStream ms = new MemoryStream(bytes);
            this.frameIcon.BackgroundImage = System.Drawing.Image.FromStream(ms);

            // The top edge starts at the working-area bottom, right-aligned, so the form begins
            // just below the working area and the open animation raises it into view.
            this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - this.Width,
                                        Screen.PrimaryScreen.WorkingArea.Bottom);
        }

        public void animateOpen()
        { 
            // The worker's DoWork calls Run to show the dialog; the open timer starts right
            // afterwards and delivers its ticks through the form.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(Run);
            bw.RunWorkerAsync();

            this.timerOpenAnimation.Start();
        }

        private void timerOpenAnimation_OnTick(object source, Timers.ElapsedEventArgs e)
        {
            // Stops once the whole form fits inside the working area. For example, with a bottom
            // of 1040 and a height of 87, the slide stops at top 953.
            if (this.Top <= Screen.PrimaryScreen.WorkingArea.Bottom - this.Height)
            {
                this.timerOpenAnimation.Stop();
                this.timerStayOpenedAnimation.Start();
            }
            else
            {
                this.Top -= 1;
            }
        }

        private void timerStayOpenedAnimation_OnTick(object source, Timers.ElapsedEventArgs e)
        {
            // Stopped before the close timer starts so the 30-second wait runs only once.
            this.timerStayOpenedAnimation.Stop();
            this.timerCloseAnimation.Start();
        }

        private void timerCloseAnimation_OnTick(object source, Timers.ElapsedEventArgs e)
        {
            // Closes once the top is back at the working-area bottom, the same position configure
            // started from.
            if (this.Top >= Screen.PrimaryScreen.WorkingArea.Bottom)
            {
                timerCloseAnimation.Stop();
                this.Close();
            }
            else
            {
                this.Top += 1;
            }
        }

        private void button1_MouseClick(object sender, MouseEventArgs e)
        {
            // The other two timers are stopped first so neither can keep raising the form or
            // restart the close slide later.
            timerStayOpenedAnimation.Stop();
            timerOpenAnimation.Stop();
            this.timerCloseAnimation.Start();
        }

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
            this.frameIcon = new System.Windows.Forms.PictureBox();
            this.labelHeader = new System.Windows.Forms.Label();
            this.labelText = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.frameIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // frameIcon
            // 
            this.frameIcon.Location = new System.Drawing.Point(5, 7);
            this.frameIcon.Name = "frameIcon";
            this.frameIcon.Size = new System.Drawing.Size(16, 16);
            this.frameIcon.TabIndex = 0;
            this.frameIcon.TabStop = false;
            // 
            // labelHeader
            // 
            this.labelHeader.BackColor = System.Drawing.Color.Transparent;
            this.labelHeader.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.labelHeader.ForeColor = System.Drawing.Color.FromArgb(0, 113, 189);
            this.labelHeader.Location = new System.Drawing.Point(30, 6);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(330, 16);
            this.labelHeader.TabIndex = 1;
            this.labelHeader.Text = "label1";
            // 
            // labelText
            // 
            this.labelText.BackColor = System.Drawing.Color.Transparent;
            this.labelText.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.labelText.Location = new System.Drawing.Point(30, 34);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(347, 52);
            this.labelText.TabIndex = 2;
            this.labelText.Text = "label2";
            // 
            // button1
            // 
            this.button1.BackgroundImage = AgentOutlookAddIn.Properties.Resources._09_close_copy;
            this.button1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.button1.FlatAppearance.BorderSize = 0;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Location = new System.Drawing.Point(385, 5);
            this.button1.Margin = new System.Windows.Forms.Padding(0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(10, 10);
            this.button1.TabIndex = 3;
            this.button1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.button1.UseMnemonic = false;
            this.button1.UseVisualStyleBackColor = false;
            this.button1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button1_MouseClick);
            // 
            // FormPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = AgentOutlookAddIn.Properties.Resources.bubble_background;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(400, 87);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.labelText);
            this.Controls.Add(this.labelHeader);
            this.Controls.Add(this.frameIcon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FormPopup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Form1";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.frameIcon)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
