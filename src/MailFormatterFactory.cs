/*
 * Chooses a mail formatter from the mail's body format. HTML mail gets an HtmlMailFormatter. Every
 * other format gets a PlainTextMailFormatter.
 */
using AgentOutlookAddIn.ComAccessors;

namespace AgentOutlookAddIn
{
    internal class MailFormatterFactory
    {
        #region public functions

        public MailFormatter GetMailFormatter(MailItemAccessor mail, ApplicationConfig applicationConfig)
        {
            var bodyFormat = mail.BodyFormat;
            if (bodyFormat == MailItemAccessor.FormatType.Html)
                // html mail
            {
                // Both branches pass the mail, the configuration and a localizer from
                // MailFormatterLocalizer.getLocalizer().
                return new HtmlMailFormatter(mail, applicationConfig, MailFormatterLocalizer.getLocalizer());
            }

            // plain text or outlook default format ... use the default plain text format
            return new PlainTextMailFormatter(mail, applicationConfig, MailFormatterLocalizer.getLocalizer());
        }

        #endregion
    }
}
