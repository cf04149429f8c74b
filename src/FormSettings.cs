/*
 * Settings dialog that shows the plugin settings held by an ApplicationConfig, lets the user edit
 * them and writes them back. The constructor builds the controls and replaces their texts with
 * localized strings. The Load handler then fills the language list and copies the saved values
 * into the controls, and Save copies them back and persists them. Radio handlers keep the enabled
 * state of the size box and the ask-me box in step with the chosen mode, and they restore a
 * remembered ask-me value when the user leaves never mode. The numeric boxes block non-digit keys
 * and refuse to lose focus until they hold only digits.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using AgentOutlookAddIn.Resources;
using AgentOutlookAddIn.NetworkObjects;

namespace AgentOutlookAddIn
{
	public class FormSettings : Form
	{
		public FormSettings(ApplicationConfig _applicationConfig)
		{
			applicationConfig = _applicationConfig;

			Init();
			// Runs after Init, so the window title ends up as this string rather than the settings
			// title Init sets.
			Text = String.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE);
		}

		private void Init()
		{
			InitializeComponent();

			labelExpirationForDays.Text = LocaleLanguage.FILES_EXPIRE_AFTER;
			gbUsingProduct.Text = String.Format(LocaleLanguage.USING_PRODUCT___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE);
			radioTotalling.Text = LocaleLanguage.FOR_ATTACHMENT_TOTALING;
			labelMbOrMore.Text = LocaleLanguage.MB_OR_MORE;
			labelDays.Text = LocaleLanguage.DAYS;
			radioAlways.Text = LocaleLanguage.ALWAYS;
			radioNever.Text = LocaleLanguage.NEVER;
			gbOptions.Text = LocaleLanguage.OPTIONS;
			labelEmailLanguage.Text = LocaleLanguage.EMAIL_LANGUAGE;
			btnSave.Text = LocaleLanguage.SAVE;
			btnCancel.Text = LocaleLanguage.CANCEL;
			lbAskeMe.Text = LocaleLanguage.ASK_ME_FIRST;
			Text = String.Format(LocaleLanguage.CLOUD_DRIVE_SETTINGS___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE);
		}

		private void FormSettings_Load(object sender, EventArgs e)
		{
			// One combo entry per Language.ServerId value, so the saved language must be one of
			// them or the First lookup below throws.
			foreach (var item in Enum.GetValues(typeof(Language.ServerId)))
			{
				comboEmailLanguage.Items.Add(new Language((Language.ServerId)item));
			}

			radioAlways.Checked = (applicationConfig.ThePluginSettings.UseMode == PluginSettings.UseModeSettings.always);

			radioTotalling.Checked = (applicationConfig.ThePluginSettings.UseMode == PluginSettings.UseModeSettings.totalling);

			radioNever.Checked = (applicationConfig.ThePluginSettings.UseMode == PluginSettings.UseModeSettings.never);

			// Matches by Id rather than by instance, because the items are new Language objects
			// created just above.
			comboEmailLanguage.SelectedItem =
				comboEmailLanguage.Items.Cast<Language>().First(
					x => x.Id == applicationConfig.ThePluginSettings.EmailLanguage.Id);

			tbTotallingMin.Text = Convert.ToString(applicationConfig.ThePluginSettings.TotallingMin);
			tbExpiryDays.Text = Convert.ToString(applicationConfig.ThePluginSettings.FilesExpiry);

			// Assigned after the radio buttons, whose CheckedChanged handlers may already have
			// changed cbAskMe and cbAskMeCheckedLast, so both end up holding the saved AskMe
			// value.
			cbAskMeCheckedLast = cbAskMe.Checked = applicationConfig.ThePluginSettings.AskMe;

			// Syncs the enabled state of the size box and ask-me box with the mode just loaded.
			UseModeChanged();
		}

		private void tbTotallingMin_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Control characters pass so Backspace still works; pasted text does not go through
			// this handler and is caught by the Validating handler instead.
			e.Handled = !(char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar));
		}

		private void tbTotallingMin_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			var exp = new System.Text.RegularExpressions.Regex("^[0-9]+$");
			// Trimmed text must be one or more digits, so an empty box fails; cancelling keeps
			// focus in the box until it is fixed.
			if (!exp.IsMatch(tbTotallingMin.Text.Trim()))
			{
				e.Cancel = true;

				MessageBox.Show(LocaleLanguage.MB_MUST_BE_NUMERIC,
								String.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE));
			}
		}

		private void tbExpiryDays_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			var exp = new System.Text.RegularExpressions.Regex("^[0-9]+$");
			if (!exp.IsMatch(tbExpiryDays.Text.Trim()))
			{
				e.Cancel = true;

				MessageBox.Show(LocaleLanguage.DAYS_MUST_BE_NUMERIC,
								String.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE));
			}
		}

		private void tbExpiryDays_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = !(char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar));
		}


		private void btnOk_Click(object sender, EventArgs e)
		{
			// Any state other than always or totalling being checked, including no radio checked,
			// is saved as never.
			applicationConfig.ThePluginSettings.UseMode = (radioAlways.Checked)
																		? PluginSettings.UseModeSettings.always
																		: (radioTotalling.Checked)
																			  ? PluginSettings.UseModeSettings.totalling
																			  : PluginSettings.UseModeSettings.never;
			applicationConfig.ThePluginSettings.EmailLanguage = (Language)comboEmailLanguage.SelectedItem;
			// Parses the text Validating accepted, e.g. "25" becomes 25.
			applicationConfig.ThePluginSettings.TotallingMin = Convert.ToInt32(tbTotallingMin.Text);
			applicationConfig.ThePluginSettings.FilesExpiry = Convert.ToInt32(tbExpiryDays.Text);
			applicationConfig.ThePluginSettings.AskMe = cbAskMe.Checked;
			applicationConfig.ThePluginSettings.Save();

			Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void radioAlways_CheckedChanged(object sender, EventArgs e)
		{
			UseModeChanged();
		}

		private void radioTotalling_CheckedChanged(object sender, EventArgs e)
		{
			UseModeChanged();
		}

		private void radioNever_CheckedChanged(object sender, EventArgs e)
		{
			UseModeChanged();

			// This handler also fires when radioNever becomes unchecked, which is how the else
			// branch runs. Entering never mode remembers the ask-me choice and clears it; leaving
			// restores it. Example: with ask-me checked, picking Never then Always brings the box
			// back checked.
			if (radioNever.Checked)
			{
				cbAskMeCheckedLast = cbAskMe.Checked;
				cbAskMe.Checked = false;
			}
			else
			{
				cbAskMe.Checked = cbAskMeCheckedLast;
			}
		}

		private void UseModeChanged()
		{
			// The size box is editable only in totalling mode, and the ask-me box in every mode
			// except never.
			tbTotallingMin.Enabled = radioTotalling.Checked;
			cbAskMe.Enabled = !(radioNever.Checked);
		}

		/// <summary>
		/// Ask-me value to restore when the user leaves never mode.
		/// </summary>
		private bool cbAskMeCheckedLast;


		private readonly ApplicationConfig applicationConfig;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label labelExpirationForDays;
		private System.Windows.Forms.TextBox tbTotallingMin;
		private System.Windows.Forms.GroupBox gbUsingProduct;
		private System.Windows.Forms.RadioButton radioTotalling;
		private System.Windows.Forms.RadioButton radioAlways;
		private System.Windows.Forms.RadioButton radioNever;
		private System.Windows.Forms.CheckBox cbAskMe;
		private System.Windows.Forms.GroupBox gbOptions;
		private System.Windows.Forms.ComboBox comboEmailLanguage;
		private System.Windows.Forms.Label labelEmailLanguage;
		private System.Windows.Forms.TextBox tbExpiryDays;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lbAskeMe;
		private System.Windows.Forms.Label labelMbOrMore;
		private System.Windows.Forms.Label labelDays;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-built layout. The literal texts set here are replaced by Init's localized
		/// strings, and Save and Cancel are the form's accept and cancel buttons, so Enter and
		/// Escape trigger them.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelExpirationForDays = new System.Windows.Forms.Label();
			this.tbTotallingMin = new System.Windows.Forms.TextBox();
			this.gbUsingProduct = new System.Windows.Forms.GroupBox();
			this.lbAskeMe = new System.Windows.Forms.Label();
			this.radioTotalling = new System.Windows.Forms.RadioButton();
			this.radioAlways = new System.Windows.Forms.RadioButton();
			this.radioNever = new System.Windows.Forms.RadioButton();
			this.cbAskMe = new System.Windows.Forms.CheckBox();
			this.gbOptions = new System.Windows.Forms.GroupBox();
			this.comboEmailLanguage = new System.Windows.Forms.ComboBox();
			this.labelEmailLanguage = new System.Windows.Forms.Label();
			this.tbExpiryDays = new System.Windows.Forms.TextBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.labelMbOrMore = new System.Windows.Forms.Label();
			this.labelDays = new System.Windows.Forms.Label();
			this.gbUsingProduct.SuspendLayout();
			this.gbOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelExpirationForDays
			// 
			this.labelExpirationForDays.AutoSize = true;
			this.labelExpirationForDays.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelExpirationForDays.Location = new System.Drawing.Point(23, 34);
			this.labelExpirationForDays.Name = "labelExpirationForDays";
			this.labelExpirationForDays.Size = new System.Drawing.Size(83, 13);
			this.labelExpirationForDays.TabIndex = 8;
			this.labelExpirationForDays.Text = "Files expire after";
			// 
			// tbTotallingMin
			// 
			this.tbTotallingMin.Location = new System.Drawing.Point(164, 44);
			this.tbTotallingMin.Name = "tbTotallingMin";
			this.tbTotallingMin.Size = new System.Drawing.Size(36, 20);
			this.tbTotallingMin.TabIndex = 9;
			this.tbTotallingMin.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbTotallingMin_KeyPress);
			this.tbTotallingMin.Validating += new System.ComponentModel.CancelEventHandler(this.tbTotallingMin_Validating);
			// 
			// gbUsingProduct
			// 
			this.gbUsingProduct.Controls.Add(this.labelMbOrMore);
			this.gbUsingProduct.Controls.Add(this.lbAskeMe);
			this.gbUsingProduct.Controls.Add(this.tbTotallingMin);
			this.gbUsingProduct.Controls.Add(this.radioTotalling);
			this.gbUsingProduct.Controls.Add(this.radioAlways);
			this.gbUsingProduct.Controls.Add(this.radioNever);
			this.gbUsingProduct.Controls.Add(this.cbAskMe);
			this.gbUsingProduct.Location = new System.Drawing.Point(20, 12);
			this.gbUsingProduct.Name = "gbUsingProduct";
			this.gbUsingProduct.Size = new System.Drawing.Size(295, 127);
			this.gbUsingProduct.TabIndex = 11;
			this.gbUsingProduct.TabStop = false;
			this.gbUsingProduct.Text = "Use Cloud Drive for sending attachments";
			// 
			// lbAskeMe
			// 
			this.lbAskeMe.AutoSize = true;
			this.lbAskeMe.Location = new System.Drawing.Point(42, 101);
			this.lbAskeMe.Name = "lbAskeMe";
			this.lbAskeMe.Size = new System.Drawing.Size(61, 13);
			this.lbAskeMe.TabIndex = 10;
			this.lbAskeMe.Text = "Ask me first";
			// 
			// radioTotalling
			// 
			this.radioTotalling.AutoSize = true;
			this.radioTotalling.Location = new System.Drawing.Point(26, 45);
			this.radioTotalling.Name = "radioTotalling";
			this.radioTotalling.Size = new System.Drawing.Size(138, 17);
			this.radioTotalling.TabIndex = 3;
			this.radioTotalling.TabStop = true;
			this.radioTotalling.Text = "For attachments totaling";
			this.radioTotalling.UseVisualStyleBackColor = true;
			this.radioTotalling.CheckedChanged += new System.EventHandler(this.radioTotalling_CheckedChanged);
			// 
			// radioAlways
			// 
			this.radioAlways.AutoSize = true;
			this.radioAlways.Location = new System.Drawing.Point(26, 22);
			this.radioAlways.Name = "radioAlways";
			this.radioAlways.Size = new System.Drawing.Size(58, 17);
			this.radioAlways.TabIndex = 2;
			this.radioAlways.TabStop = true;
			this.radioAlways.Text = "Always";
			this.radioAlways.UseVisualStyleBackColor = true;
			this.radioAlways.CheckedChanged += new System.EventHandler(this.radioAlways_CheckedChanged);
			// 
			// radioNever
			// 
			this.radioNever.AutoSize = true;
			this.radioNever.Location = new System.Drawing.Point(26, 68);
			this.radioNever.Name = "radioNever";
			this.radioNever.Size = new System.Drawing.Size(54, 17);
			this.radioNever.TabIndex = 4;
			this.radioNever.TabStop = true;
			this.radioNever.Text = "Never";
			this.radioNever.UseVisualStyleBackColor = true;
			this.radioNever.CheckedChanged += new System.EventHandler(this.radioNever_CheckedChanged);
			// 
			// cbAskMe
			// 
			this.cbAskMe.AutoSize = true;
			this.cbAskMe.Location = new System.Drawing.Point(26, 101);
			this.cbAskMe.Name = "cbAskMe";
			this.cbAskMe.Size = new System.Drawing.Size(15, 14);
			this.cbAskMe.TabIndex = 6;
			this.cbAskMe.UseVisualStyleBackColor = true;
			// 
			// gbOptions
			// 
			this.gbOptions.Controls.Add(this.labelDays);
			this.gbOptions.Controls.Add(this.comboEmailLanguage);
			this.gbOptions.Controls.Add(this.labelEmailLanguage);
			this.gbOptions.Controls.Add(this.tbExpiryDays);
			this.gbOptions.Controls.Add(this.labelExpirationForDays);
			this.gbOptions.Location = new System.Drawing.Point(20, 145);
			this.gbOptions.Name = "gbOptions";
			this.gbOptions.Size = new System.Drawing.Size(295, 95);
			this.gbOptions.TabIndex = 12;
			this.gbOptions.TabStop = false;
			this.gbOptions.Text = "Options";
			// 
			// comboEmailLanguage
			// 
			this.comboEmailLanguage.FormattingEnabled = true;
			this.comboEmailLanguage.Location = new System.Drawing.Point(110, 59);
			this.comboEmailLanguage.Name = "comboEmailLanguage";
			this.comboEmailLanguage.Size = new System.Drawing.Size(82, 21);
			this.comboEmailLanguage.TabIndex = 15;
			this.comboEmailLanguage.Text = "English";
			// 
			// labelEmailLanguage
			// 
			this.labelEmailLanguage.AutoSize = true;
			this.labelEmailLanguage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelEmailLanguage.Location = new System.Drawing.Point(23, 62);
			this.labelEmailLanguage.Name = "labelEmailLanguage";
			this.labelEmailLanguage.Size = new System.Drawing.Size(83, 13);
			this.labelEmailLanguage.TabIndex = 14;
			this.labelEmailLanguage.Text = "Email Language";
			// 
			// tbExpiryDays
			// 
			this.tbExpiryDays.Location = new System.Drawing.Point(110, 31);
			this.tbExpiryDays.Name = "tbExpiryDays";
			this.tbExpiryDays.Size = new System.Drawing.Size(82, 20);
			this.tbExpiryDays.TabIndex = 13;
			this.tbExpiryDays.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbExpiryDays_KeyPress);
			this.tbExpiryDays.Validating += new System.ComponentModel.CancelEventHandler(this.tbExpiryDays_Validating);
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(82, 246);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(75, 23);
			this.btnSave.TabIndex = 13;
			this.btnSave.Text = "Save";
			this.btnSave.UseVisualStyleBackColor = true;
			this.btnSave.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(163, 246);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 14;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// labelMbOrMore
			// 
			this.labelMbOrMore.AutoSize = true;
			this.labelMbOrMore.Location = new System.Drawing.Point(206, 47);
			this.labelMbOrMore.Name = "labelMbOrMore";
			this.labelMbOrMore.Size = new System.Drawing.Size(64, 13);
			this.labelMbOrMore.TabIndex = 11;
			this.labelMbOrMore.Text = "MB or more.";
			// 
			// labelDays
			// 
			this.labelDays.AutoSize = true;
			this.labelDays.Location = new System.Drawing.Point(199, 34);
			this.labelDays.Name = "labelDays";
			this.labelDays.Size = new System.Drawing.Size(29, 13);
			this.labelDays.TabIndex = 16;
			this.labelDays.Text = "days";
			// 
			// FormSettings
			// 
			this.AcceptButton = this.btnSave;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(327, 281);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.gbOptions);
			this.Controls.Add(this.gbUsingProduct);
			this.Name = "FormSettings";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Cloud Drive Settings";
			this.Load += new System.EventHandler(this.FormSettings_Load);
			this.gbUsingProduct.ResumeLayout(false);
			this.gbUsingProduct.PerformLayout();
			this.gbOptions.ResumeLayout(false);
			this.gbOptions.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
