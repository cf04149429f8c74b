/*
 * Keeps a local copy of plugin settings in step with the server and writes changes back. It
 * refreshes from two sources: the static plugin-settings-changed server event, which carries the
 * new values, and a server type change, which fetches them when the mode is portal. In both paths
 * a missing email language falls back to the application's current language, and OnChange is
 * raised afterwards. Save sends the whole object to the server.
 */
using AgentOutlookAddIn.NetworkObjects;
using System;
using AgentOutlookAddIn.ServerEvents.Events;

namespace AgentOutlookAddIn.ServerMirrors
{
    class PluginSettingsMirror : PluginSettings
    {
        private readonly ServerCommunicationImpl serverCommunication;
        private readonly ServerType serverType;
        private readonly ApplicationLanguage appLanguage;

        public PluginSettingsMirror(ServerCommunicationImpl serverCommunication,
            ServerType serverType,
            ApplicationLanguage appLanguage)
        {
            this.serverCommunication = serverCommunication;
            this.serverType = serverType;
            this.appLanguage = appLanguage;
            // Subscribing to a static event keeps this mirror reachable from that event.
            EventPluginSettingsChanged.HandlePluginSettingsChanged += EventPluginSettings_Changed;

            this.serverType.Changed += ServerType_Changed;
        }

        private void ServerType_Changed(object sender, EventArgs e)
        {
            // only overwrite the settings if connection to portal
            if (this.serverType.TheMode != ServerType.Mode.portal)
            {
                return;
            }
            // Runs on whatever thread raised serverType.Changed.
            PluginSettings tmp_pluginSettings = this.serverCommunication.GetPluginSettings();
            this.UseMode = tmp_pluginSettings.UseMode;
            this.TotallingMin = tmp_pluginSettings.TotallingMin;
            this.AskMe = tmp_pluginSettings.AskMe;
            this.FilesExpiry = tmp_pluginSettings.FilesExpiry;
            this.enabled = tmp_pluginSettings.enabled;
            this.EmailLanguage = tmp_pluginSettings.EmailLanguage;
            // The application's current language id fills in when the server sends no email
            // language.
            if (null == this.EmailLanguage)
            { this.EmailLanguage = new Language(appLanguage.CurrentLanguage.Id); }
            // Raised only after every field is copied, so listeners see a complete set.
            OnChange();
        }

        private void EventPluginSettings_Changed(object sender, EventArgsDeserializable<PluginSettings> e)
        {
            this.AskMe = e.TheObject.AskMe;
            this.FilesExpiry = e.TheObject.FilesExpiry;
            this.TotallingMin = e.TheObject.TotallingMin;
            this.UseMode = e.TheObject.UseMode;
            this.enabled = e.TheObject.enabled;
            this.EmailLanguage = e.TheObject.EmailLanguage;
            if (null == this.EmailLanguage)
            { this.EmailLanguage = new Language(appLanguage.CurrentLanguage.Id); }
            OnChange();
        }
        
        public override void Save()
        {
            serverCommunication.SetPluginSettings(this);
        }
    }
}
