/*
 * Wraps a FormAskWarn window as IFormAskMe; ShowDialog blocks until the window closes and returns
 * true only for Yes.
 */
using System.Windows.Forms;

namespace AgentOutlookAddIn.Gui.Forms
{
    class FormWarnDotNet : IFormAskMe
    {
        private FormAskWarn form;

        public FormWarnDotNet(FormAskWarn _form)
        {
            form = _form;
        }

        public bool ShowDialog()
        {
            return form.ShowDialog() == DialogResult.Yes;
        }
    }
}
