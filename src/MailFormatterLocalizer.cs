/*
 * A lazily created single instance that looks up LocaleLanguage resource strings and format data
 * for one culture. The culture is en-US until setMailFormatterLocale changes it. Because it is an
 * IFormatProvider, it can be passed to formatting calls so that numbers and dates follow the same
 * culture as the text.
 */
using System;
using System.Resources;
using System.Globalization;
using AgentOutlookAddIn.Resources;

namespace AgentOutlookAddIn
{
    class MailFormatterLocalizer : IMailFormatterLocalizer, IFormatProvider {
        public static MailFormatterLocalizer getLocalizer(){
            if (localizer == null){
                localizer = new MailFormatterLocalizer();
            }
            return localizer;
        }

        public void setMailFormatterLocale(string newLocale){
            // A name that CultureInfo does not recognize throws here and leaves the current
            // culture in place.
            if (ci.Name != newLocale) {
                ci = new CultureInfo(newLocale);
            }            
        }

        public string GetString(string text){
            return rm.GetString(text, ci);
        }
        public object GetFormat(Type formatType){
            return ci.GetFormat(formatType);
        }
        static MailFormatterLocalizer localizer;
        private MailFormatterLocalizer(){
            this.rm = new ResourceManager("AgentOutlookAddIn.Resources.LocaleLanguage", typeof(LocaleLanguage).Assembly);
            this.ci = new CultureInfo("en-US");
        }
        ResourceManager rm;
        CultureInfo ci ;
    }
}
