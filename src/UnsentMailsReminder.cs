using System;
using AgentOutlookAddIn.Resources;

namespace AgentOutlookAddIn
{
    /// <summary>
    /// I am the UnsentMailsReminder.
    /// </summary>
    public class UnsentMailsReminder
    {
        /// <summary>
        /// The notification hours interval
        /// </summary>
        private const int notifyUnsentMailsHoursInterval = 8;

        /// <summary>
        /// The last reminder
        /// </summary>
        private DateTime lastReminder;

        /// <summary>
        /// The errors found last value
        /// </summary>
        private bool errorsFoundLastVal;

        /// <summary>
        /// Initializes a new instance of the UnsentMailsReminder class.
        /// </summary>
        public UnsentMailsReminder()
        {
            lastReminder = DateTime.Now;
            // Starting as true means errors present at startup do not raise a popup until the
            // interval has passed.
            errorsFoundLastVal = true;
        }

        /// <summary>
        /// Handles the unsent mails.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="errorsFound">if set to <c>true</c> [errors found].</param>
        public void HandleUnsentMails(string message, bool errorsFound)
        {
            // A popup shows once the 8-hour interval has passed, or at once when errors first
            // appear after a check with none.
            if (lastReminder.AddHours(notifyUnsentMailsHoursInterval) < DateTime.Now || (errorsFound && (errorsFoundLastVal == false)))
            {
                new FormPopup(
                    FormPopup.Status.Warning,
                    LocaleLanguage.YOU_HAVE_UNSENT_MAILS,
                    message);
                lastReminder = DateTime.Now;
            }
            errorsFoundLastVal = errorsFound;
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Clearing arms the immediate popup for the next check that finds errors.
            errorsFoundLastVal = false;
            lastReminder = DateTime.Now;
        }
    }
}
