/*
 * Tests add-in classes directly, without the host process. They use an in-memory Outlook
 * Application on a new temporary store and a FakeConnection raised up for ServerCommunicationImpl
 * and ApplicationConfig. Mail items are wrapped in MailItemAccessor. Formatter tests build a
 * header and then analyse the mail again with a new formatter, which proves the header can be
 * found and removed from the body alone. Validator tests set FakeGui's answer and check the ask-me
 * history each answer leaves on the mail's metadata.
 */
using System.IO;
using AgentOutlookAddIn;
using AgentOutlookAddIn.ComAccessors;
using AgentOutlookAddIn.ServerMirrors;
using AgentOutlookAddIn.UsageOperations;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Rules the attach jobs rest on: finding the header again, free file names, and the ask-me
    /// validators' history.
    /// </summary>
    public class MailRulesTests
    {
        private class Errors : AgentOutlookAddIn.IErrorHandler
        {
            /// <summary>
            /// Rethrows each error handed to it, so failures in the communication layer surface in
            /// the test.
            /// </summary>
            public void handleError(System.Exception e) { throw e; }
        }

        /// <summary>
        /// Each test instance gets its own store folder named by a new Guid, so tests do not see
        /// each other's mails.
        /// </summary>
        private readonly Application outlook = new Application(Path.Combine(Path.GetTempPath(), "store-" + System.Guid.NewGuid().ToString("N")), "me@example.com");
        private readonly ApplicationConfig config;
        private readonly ServerCommunicationImpl communication;

        public MailRulesTests()
        {
            var connection = new FakeConnection();
            communication = new ServerCommunicationImpl(connection, new Errors());
            config = new ApplicationConfig(communication);
            // The connection is raised last, after the objects that depend on it exist.
            connection.RaiseUp();
        }

        private MailItemAccessor Mail(OlBodyFormat format, string body)
        {
            var item = outlook.CreateMailItem(format);
            item.Body = body;
            return new MailItemAccessor(item);
        }

        [Theory]
        [InlineData(OlBodyFormat.olFormatHTML)]
        [InlineData(OlBodyFormat.olFormatPlain)]
        public void HeaderIsFoundAgainAfterItIsBuiltAndNotInAMailWithoutOne(OlBodyFormat format)
        {
            var mail = Mail(format, "Dear all");
            mail.MetaAttachmentsData.Attachments.Add(new metaAttachmentsFile("a.txt", 12));
            // Before BuildHeader the body holds only the user's text, so Analyze finds no valid
            // header.
            var formatter = new MailFormatterFactory().GetMailFormatter(mail, config);
            formatter.Analyze();
            Assert.False(formatter.HasValidHeader());
            formatter.BuildHeader();

            // A new formatter must find the header from the mail alone, without the first
            // formatter's state.
            var again = new MailFormatterFactory().GetMailFormatter(mail, config);
            again.Analyze();
            Assert.True(again.HasValidHeader());
            again.RemoveHeader();
            Assert.DoesNotContain("a.txt", mail.Body);
            Assert.Contains("Dear all", mail.Body);
        }

        [Fact]
        public void APlainHeaderEndsAtTheFirstMarkerAndAQuotedOneStaysInTheBody()
        {
            var mail = Mail(OlBodyFormat.olFormatPlain, "Dear all");
            mail.MetaAttachmentsData.Attachments.Add(new metaAttachmentsFile("a.txt", 12));
            var formatter = new MailFormatterFactory().GetMailFormatter(mail, config);
            formatter.Analyze();
            formatter.BuildHeader();
            // Appends the whole built body again with each line prefixed by "> ", like a quoted
            // reply that carries its own copy of the header.
            mail.Body = mail.Body + "\r\n> " + mail.Body.Replace("\r\n", "\r\n> ");

            var again = new MailFormatterFactory().GetMailFormatter(mail, config);
            again.Analyze();
            // Only the first header, up to its first end marker, is removed. The quoted copy
            // stays, so the body still has "> *a.txt" and ends with "> Dear all".
            again.RemoveHeader();
            Assert.Contains("> *a.txt", mail.Body);
            Assert.EndsWith("> Dear all", mail.Body);
        }

        [Fact]
        public void ANameAlreadyInThePendingFolderGetsANumber()
        {
            var mail = Mail(OlBodyFormat.olFormatHTML, "");
            var fs = new MailAttachmentsFs(communication, mail, config);
            string file = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N"), "a.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "x");

            // The same file is copied three times into one mail's pending folder. The first copy
            // keeps a.txt, and later copies get " (1)" and " (2)" before the extension.
            Assert.Equal("a.txt", fs.CopyToPendingMailFiles(new LocalAttachment(new FileInfo(file))));
            Assert.Equal("a (1).txt", fs.CopyToPendingMailFiles(new LocalAttachment(new FileInfo(file))));
            Assert.Equal("a (2).txt", fs.CopyToPendingMailFiles(new LocalAttachment(new FileInfo(file))));
        }

        [Fact]
        public void ConfiguredAskIsAskedOnceAndANoAlsoAnswersTheWarning()
        {
            var gui = new FakeGui { Agree = false };
            var mail = Mail(OlBodyFormat.olFormatHTML, "");
            // With its second argument false, the validator returns true although the GUI would
            // answer No.
            Assert.True(new AskMeIfConfiguredValidator(gui, false).Execute(mail, true));

            var validator = new AskMeIfConfiguredValidator(gui, true);
            // With asking on, a No makes Execute return false and also records No as the warning
            // history.
            Assert.False(validator.Execute(mail, true));
            Assert.Equal(MetaAttachments.AskMeOptions.No, mail.MetaAttachmentsData.AskMeIfWarningHistory);
            gui.Agree = true;
            // The No stays with the mail: switching the GUI to Yes still gives false, and so does
            // Execute after Reset.
            Assert.False(validator.Execute(mail, true));
            validator.Reset(mail);
            Assert.False(validator.Execute(mail, true));

            var other = Mail(OlBodyFormat.olFormatHTML, "");
            // A fresh mail with the second argument false is accepted, and Reset leaves its
            // configured history at Default.
            Assert.True(validator.Execute(other, false));
            validator.Reset(other);
            Assert.Equal(MetaAttachments.AskMeOptions.Default, other.MetaAttachmentsData.AskMeIfConfiguredHistory);
        }

        [Fact]
        public void WarningIsAskedAgainAfterANoOnlyWhenForcedAndAYesAnswersTheConfiguredAsk()
        {
            var gui = new FakeGui { Agree = false };
            var mail = Mail(OlBodyFormat.olFormatHTML, "");
            var validator = new AskMeIfWarningValidator(gui);
            // No gives false. After that, a Yes from the GUI still gives false unless the call is
            // forced with true.
            Assert.False(validator.Execute(mail, false));

            gui.Agree = true;
            Assert.False(validator.Execute(mail, false));
            Assert.True(validator.Execute(mail, true));
            // A forced Yes is also written to the configured-ask history.
            Assert.Equal(MetaAttachments.AskMeOptions.Yes, mail.MetaAttachmentsData.AskMeIfConfiguredHistory);

            gui.Agree = false;
            // After that Yes, a No from the GUI no longer matters on a forced call. Reset clears
            // the history, so an unforced call with No gives false again.
            Assert.True(validator.Execute(mail, true));
            validator.Reset(mail);
            Assert.False(validator.Execute(mail, false));
        }
    }
}
