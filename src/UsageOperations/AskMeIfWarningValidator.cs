/*
 * Shows a warning dialog for a mail and passes it only on a Yes, storing the answer in the mail's
 * attachment metadata so repeat calls do not ask again. A stored No is asked again only when the
 * caller forces validation.
 */
using AgentOutlookAddIn.ComAccessors;
using AgentOutlookAddIn.Gui.Forms;
using AgentOutlookAddIn.NetworkObjects;

namespace AgentOutlookAddIn.UsageOperations
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class AskMeIfWarningValidator : IFormValidator
	{
		private IFormAskMe formAskMe { get; set; }

		public AskMeIfWarningValidator(IFormAskMe formAskMe)
		{
			this.formAskMe = formAskMe;
		}

		#region IFormValidator Members

		public bool Execute(MailItemAccessor mail, bool forceValidationWhenSetToNo)
		{
			// Example: with history No and force false, the dialog is skipped and the result is
			// false; with history No and force true, the dialog is shown again.
			if ((mail.MetaAttachmentsData.AskMeIfWarningHistory == MetaAttachments.AskMeOptions.Default)
			|| (forceValidationWhenSetToNo &&
				mail.MetaAttachmentsData.AskMeIfWarningHistory == MetaAttachments.AskMeOptions.No))
			{
				mail.MetaAttachmentsData.AskMeIfWarningHistory = formAskMe.ShowDialog()
					? MetaAttachments.AskMeOptions.Yes
					: MetaAttachments.AskMeOptions.No;

				if (mail.MetaAttachmentsData.AskMeIfWarningHistory == MetaAttachments.AskMeOptions.Yes)
				{
					// A Yes also answers the configured question, so AskMeIfConfiguredValidator
					// will not ask for this mail.
					mail.MetaAttachmentsData.AskMeIfConfiguredHistory = MetaAttachments.AskMeOptions.Yes;
				}

				mail.SaveMetaAttachments();
			}

			return (mail.MetaAttachmentsData.AskMeIfWarningHistory == MetaAttachments.AskMeOptions.Yes);
		}

		public void Reset(MailItemAccessor mail)
		{
			// As in the configured validator, only a Yes returns to Default.
			if (mail.MetaAttachmentsData.AskMeIfWarningHistory == MetaAttachments.AskMeOptions.Yes)
			{
				mail.MetaAttachmentsData.AskMeIfWarningHistory = MetaAttachments.AskMeOptions.Default;
			}
		}

		#endregion
	}
}
