/*
 * Wraps a FormAsk as IFormAskMe, returning true only when the dialog closes with DialogResult.Yes.
 */
namespace AgentOutlookAddIn.Gui.Forms {
    internal class FormAskMeDotNet : IFormAskMe {
        private FormAsk form;

        public FormAskMeDotNet(FormAsk _form) {
            form = _form;
        }

        public bool ShowDialog() {
            return form.ShowDialog() == System.Windows.Forms.DialogResult.Yes;
        }
    }
}
