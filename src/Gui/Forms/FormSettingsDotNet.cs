/*
 * Adapts a FormSettings to IFormSettings: ShowDialog returns true only for an OK result and
 * disposes the wrapped form when the dialog closes.
 */
namespace AgentOutlookAddIn.Gui.Forms
{
    class FormSettingsDotNet : IFormSettings
    {
        private FormSettings form;

        public FormSettingsDotNet(FormSettings _form)
        {
            this.form = _form;
        }

        public bool ShowDialog()
        {
            using (this.form)
                return this.form.ShowDialog() == System.Windows.Forms.DialogResult.OK;
        }

    }
}
