using System.Xml.Linq;
using AgentOutlookAddIn;
using AgentOutlookAddIn.NetworkObjects;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SerializedSettingsReadBackTheSame()
        {
            var settings = new PluginSettings
            {
                UseMode = PluginSettings.UseModeSettings.totalling,
                TotallingMin = 7,
                AskMe = true,
                FilesExpiry = 12,
                enabled = true,
                EmailLanguage = new Language(Language.ServerId.de)
            };
            var read = new PluginSettings();
            read.Deserialize(settings.Serialize());

            Assert.Equal(PluginSettings.UseModeSettings.totalling, read.UseMode);
            Assert.Equal(7, read.TotallingMin);
            Assert.True(read.AskMe);
            Assert.Equal(12, read.FilesExpiry);
            Assert.True(read.enabled);
            Assert.Equal(Language.ServerId.de, read.EmailLanguage.Id);
        }

        [Fact]
        public void UnknownEmailLanguageReadsAsNull()
        {
            var answer = XElement.Parse(@"<obj class=""OutlookAddinSettings"">
                <att id=""useMode""><val>always</val></att><att id=""totallingMin""><val>3</val></att>
                <att id=""askMe""><val>false</val></att><att id=""filesExpiry""><val>30</val></att>
                <att id=""enabled""><val>true</val></att><att id=""emailLanguage""><val>xx</val></att></obj>");
            var read = new PluginSettings();
            read.Deserialize(answer);

            Assert.Equal(PluginSettings.UseModeSettings.always, read.UseMode);
            Assert.Null(read.EmailLanguage);
        }
    }
}
