/*
 * Checks that plugin settings come back unchanged after a round trip through their XML form. It
 * also checks that the parsing helpers cope with odd input. An email language id that is not known
 * reads back as null and serializes as an empty value. Lookups by attribute id skip elements that
 * have no id or no direct val.
 */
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
            // Every field set here has a value other than its default, so a field lost in
            // Serialize or Deserialize would show up as a failed check.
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
            // The answer is shaped like the agent's settings object, but its emailLanguage value
            // xx matches no ServerId.
            var answer = XElement.Parse(@"<obj class=""OutlookAddinSettings"">
                <att id=""useMode""><val>always</val></att><att id=""totallingMin""><val>3</val></att>
                <att id=""askMe""><val>false</val></att><att id=""filesExpiry""><val>30</val></att>
                <att id=""enabled""><val>true</val></att><att id=""emailLanguage""><val>xx</val></att></obj>");
            var read = new PluginSettings();
            read.Deserialize(answer);

            Assert.Equal(PluginSettings.UseModeSettings.always, read.UseMode);
            Assert.Null(read.EmailLanguage);
            // A null language is written back as an empty val rather than being left out.
            Assert.Equal("", DataSetParser.GetValByAtt(read.Serialize(), "emailLanguage"));
        }

        [Fact]
        public void LookupsSkipElementsWithoutAnIdOrAVal()
        {
            // The first obj nests another obj where a val would be, so the service state must be
            // read from the second entry. Both lookup helpers still find the nested kind element
            // by its val of sla.
            var services = XElement.Parse(@"<list>
                <obj><att id=""serviceName""><obj><att id=""kind""><val>sla</val></att></obj></att></obj>
                <obj><att id=""serviceName""><val>Cloud folders</val></att><att id=""serviceState""><val>OK</val></att></obj></list>");
            var service = new CloudFolderService();
            service.Deserialize(services);

            Assert.Equal(CloudFolderService.State.OK, service.CurrentState);
            Assert.Equal("sla", DataSetParser.GetElementByVal(services, "kind").Value);
            Assert.Equal("sla", XmlBuilder.GetElementByValInDs(services, "kind").Value);
        }
    }
}
