/*
 * Works out a display string for the current Outlook user from the user's Recipient address entry.
 */
using Microsoft.Office.Interop.Outlook;

namespace AgentOutlookAddIn.ComAccessors
{
    public class UserSessionAccessor
    {
        #region private members

        private Recipient currentUserSession;

        #endregion

        #region constructor

        public UserSessionAccessor(Recipient _currentUserSession)
        {
            currentUserSession = _currentUserSession;
        }

        #endregion

        #region public functions

        public string GetSender()
        {
            AddressEntry sender = currentUserSession.AddressEntry;
            // For an address entry of type "EX", the Exchange user's name is returned, or the
            // primary SMTP address if the name is empty. For any other type, the raw Address is
            // returned. For example, an Exchange user with an empty Name gives their SMTP address.
            if (sender.Type == "EX")
            {
                var name = ((_ExchangeUser)sender.GetExchangeUser()).Name;
                var mail = ((_ExchangeUser)sender.GetExchangeUser()).PrimarySmtpAddress;

                return (name != string.Empty) ? name : mail;
            }

            return sender.Address;
        }

        #endregion
    }
}
