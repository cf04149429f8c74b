/*
 * Keeps a local ApplicationLanguage in step with the server. It copies the language from every
 * languageChanged event, and when the server type becomes portal mode it fetches the language
 * again. Both paths call OnChange so that this object's own subscribers are told.
 */
using System;
using AgentOutlookAddIn.NetworkObjects;
using AgentOutlookAddIn.ServerEvents.Events;
namespace AgentOutlookAddIn.ServerMirrors
{
    class ApplicationLanguageMirror : ApplicationLanguage
    {
        private readonly ServerCommunicationImpl serverCommunication;
        private readonly ServerType serverType;
        public ApplicationLanguageMirror(ServerCommunicationImpl serverCommunication, ServerType serverType)
        {
            this.serverType = serverType;
            // The handler is attached to a static event, so this instance stays reachable and
            // keeps receiving events for as long as the process runs.
            EventLanguageChanged.HandleLanguageChanged += EventLanguage_Changed;
            this.serverType.Changed += ServerType_Changed;
            this.serverCommunication = serverCommunication;
        }

        private void ServerType_Changed(object sender, EventArgs e)
        {
            // Any other server mode leaves the current language unchanged.
            if(serverType.TheMode == ServerType.Mode.portal)
            {
                ApplicationLanguage appLang = serverCommunication.GetApplicationLanguage();
                CurrentLanguage = appLang.CurrentLanguage;
                OnChange();
            }
        }

        private void EventLanguage_Changed(object sender, EventArgsDeserializable<ApplicationLanguage> e)
        {
            CurrentLanguage = e.TheObject.CurrentLanguage;
            OnChange();
        }
    }
}
