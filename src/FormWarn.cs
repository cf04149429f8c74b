/*
 * Warning dialog built on FormAsk: the yes button names the operation, the no button cancels, and
 * the layout is recomputed after the texts are set.
 */
using AgentOutlookAddIn.Resources;

namespace AgentOutlookAddIn {
    class FormWarn : FormAsk {
        public FormWarn(string header, string mainText, string operate) {
            init(header, mainText, operate);
        }

        private void init(string header, string mainText, string operate) {
            Header = header;
            MainText = mainText;
            BtnYes = string.Format(LocaleLanguage.YES_OPERATE_ANYWAY___P1_OPERATE, operate);
            BtnNo = LocaleLanguage.CANCEL;
            reposition();
        }
    }
}
