/*
 * Settings operation for the disabled state: ShowDialog shows a message box stating the cloud
 * drive add-in is disabled instead of any settings dialog.
 */
using AgentOutlookAddIn.Resources;
using System.Windows.Forms;

namespace AgentOutlookAddIn.UsageOperations.Settings
{
    class OperationSettingsFailure:IOperationSettings
    {
        public void ShowDialog()
        {
            MessageBox.Show(string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE) + " " + LocaleLanguage.IS_DISABLED + "." ,
                string.Format(LocaleLanguage.CLOUD_DRIVE_ADDIN___P1_CLOUD_DRIVE, LocaleLanguage.CLOUD_DRIVE));
        }
    }
}
