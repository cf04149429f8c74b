/*
 * Decides whether a mail may go on when the user has turned on the ask-me setting. The dialog is
 * shown only while the mail's recorded answer is Default, the answer is stored in the mail's
 * attachment metadata, and later calls reuse it. With the setting off, every mail passes without
 * asking.
 */
using AgentOutlookAddIn.ComAccessors;
using AgentOutlookAddIn.Gui.Forms;

namespace AgentOutlookAddIn.UsageOperations
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class AskMeIfConfiguredValidator : IFormValidator
	{
		private IFormAskMe formAskMe { get; set; }
		private bool askMeConfigured { get; set; }

		public AskMeIfConfiguredValidator(IFormAskMe formAskeMe, bool askMeConfigured)
		{
			this.formAskMe = formAskeMe;
			this.askMeConfigured = askMeConfigured;
		}

		#region IFormValidator Members

		public bool Execute(MailItemAccessor mail, bool forceValidationWhenSetToNo)
		{
			if (askMeConfigured)
			{
				if (mail.MetaAttachmentsData.AskMeIfConfiguredHistory == MetaAttachments.AskMeOptions.Default)
				{
					mail.MetaAttachmentsData.AskMeIfConfiguredHistory = (formAskMe.ShowDialog())
						? MetaAttachments.AskMeOptions.Yes
						: MetaAttachments.AskMeOptions.No;

					// Declining here also records No for the warning question, so
					// AskMeIfWarningValidator skips its dialog for this mail unless forced.
					if (mail.MetaAttachmentsData.AskMeIfConfiguredHistory == MetaAttachments.AskMeOptions.No)
					{
						mail.MetaAttachmentsData.AskMeIfWarningHistory = MetaAttachments.AskMeOptions.No;
					}

					mail.SaveMetaAttachments();
				}

				return mail.MetaAttachmentsData.AskMeIfConfiguredHistory == MetaAttachments.AskMeOptions.Yes;
			}

			return true;
		}

		public void Reset(MailItemAccessor mail)
		{
			if (mail.MetaAttachmentsData.AskMeIfConfiguredHistory == MetaAttachments.AskMeOptions.Yes)
			{
				// Only a Yes is cleared, so the question comes up again on the next Execute; a
				// stored No stays.
				mail.MetaAttachmentsData.AskMeIfConfiguredHistory = MetaAttachments.AskMeOptions.Default;
			}
		}

		#endregion
	}
}
