/*
 * Implements IOperationSettings by asking the GUI's form factory for a settings form built on the
 * application configuration and showing it modally. A new form is created on every call.
 */
using System.Windows.Forms;
using AgentOutlookAddIn.Gui;

namespace AgentOutlookAddIn.UsageOperations.Settings
{
    class OperationSettingsOk : IOperationSettings
    {
        private readonly GuiCollection gui;
        private readonly ApplicationConfig applicationConfig;

        public OperationSettingsOk(GuiCollection _gui, ApplicationConfig _applicationConfig)
        {
            gui = _gui;
            applicationConfig = _applicationConfig;
        }

        public void ShowDialog()
        {
            gui.FormFactory.CreateSettingsForm(applicationConfig).ShowDialog();
        }
    }
}
