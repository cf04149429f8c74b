/*
 * Presets an ask form for send failures. The header and text come from the constructor arguments.
 * The buttons are "send without attachments" and "cancel", and the window title is the add-in
 * title filled in with the cloud-drive name.
 */
using AgentOutlookAddIn.Resources;

namespace AgentOutlookAddIn
{
    internal class FormSendFailure : FormAsk
    {
        #region constructor

        public FormSendFailure(string header, string mainText, string operate)
        {
            init(header, mainText);
        }

        #endregion

        #region private functions

        private void init(string header, string mainText)
        {
            Header = header;
            MainText = mainText;
            BtnYes = LocaleLanguage.SEND_WITHOUT_ATTACMENTS;
            BtnNo = LocaleLanguage.CANCEL;
            // The title Text is set after reposition runs.
            reposition();
            Text = string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE);
        }

        #endregion
    }
}
