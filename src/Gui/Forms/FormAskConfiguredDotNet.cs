/*
 * Adapts a FormAskConfigured window to IFormAskMe, returning true only when the dialog closes with
 * DialogResult.Yes.
 */
using System.Windows.Forms;

namespace AgentOutlookAddIn.Gui.Forms
{
    class FormAskConfiguredDotNet : IFormAskMe
    {
        private FormAskConfigured form;

        public FormAskConfiguredDotNet(FormAskConfigured _form)
        {
            form = _form;
        }

        public bool ShowDialog()
        {
            return form.ShowDialog() == DialogResult.Yes;
        }
    }
}
