/*
 * Checks SendEMailOptions.PrepareOptions: how it merges recipients and attachments from the
 * template and the caller, fills the placeholders in subject and body, decides whether user input
 * is needed, and packs the attachments into one zip. Dispose clears the static
 * EMailOptions.Variables, and xUnit calls it after every test, so variables set in one test do not
 * reach the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace TaldaZa.Tests
{
    public class PrepareOptionsTests : IDisposable
    {
        public void Dispose()
        {
            EMailOptions.Variables = null;
        }

        [Fact]
        public void PrepareOptions_BuildsRecipientsAttachmentsAndPlaceholders()
        {
            EMailOptions template = new EMailOptions();
            template.TO = new[] { "t@x.com" };
            template.CC = new[] { "c@x.com" };
            // Trace: two attachments give %ATTCOUNT% "2", %SUBJECT% is empty because subject
            // search is off, and %CUSTOMER% comes from Variables. The result is "Order 2 for
            // ACME".
            template.Subject = "Order %ATTCOUNT%%SUBJECT% for %CUSTOMER%";
            template.BodyTextContent = "%ATTNAME% | %ATTNAME_NOEXT% | %USER_INPUT% | %SUBJECT%";
            template.EmailAttachments = new[] { new EMailAttachment("/in/template.pdf", "Template.pdf") };
            EMailOptions.Variables = new Variables(new Dictionary<string, string> { { "CUSTOMER", "ACME" } });

            SendEMailOptions send = new SendEMailOptions();
            send.EMailTemplateOptions = template;
            send.AdditionalAttachments = new[] { new EMailAttachment("/in/extra.txt", "Extra.txt") };
            // This value is set before PrepareOptions, and the test expects it to be replaced by
            // the template's To list.
            send.EMailTO = new[] { "discarded@x.com" };
            send.UserInputValue = "urgent";
            send.PrepareOptions();

            Assert.Equal(new[] { "t@x.com" }, send.EMailTO);
            Assert.Equal(new[] { "c@x.com" }, send.EMailCC);
            Assert.Empty(send.EMailBCC);
            // The caller's additional attachments come before the template's.
            Assert.Equal(new[] { "/in/extra.txt", "/in/template.pdf" }, Array.ConvertAll(send.EMailAttachments, a => a.FilePath));
            Assert.Equal("Order 2 for ACME", send.EMailSubject);
            Assert.Equal(BodyFormat.text, send.EMailBodyFormat);
            // %ATTNAME% joins the display names with ';', while %ATTNAME_NOEXT% takes the names
            // from the file paths without their extension. With subject search off, %SUBJECT% in
            // the body receives the finished subject.
            Assert.Equal("Extra.txt;Template.pdf | extra;template | urgent | Order 2 for ACME", send.EMailBodyText);
        }

        [Fact]
        public void PrepareOptions_ReplacesBuiltInsAndLeavesEmptyTextsAndCountsEmpty()
        {
            EMailOptions template = new EMailOptions();
            template.Subject = "%DATE%|%USERNAME%|%ATTCOUNT%|%ATTNAME%";
            template.BodyHtmlContent = "";

            SendEMailOptions send = TestFiles.Prepare(template);

            // With no attachments, %ATTCOUNT% and %ATTNAME% become empty, not "0". %DATE% uses the
            // short date form and %USERNAME% the account name.
            Assert.Equal(DateTime.Now.ToShortDateString() + "|" + Environment.UserName + "||", send.EMailSubject);
            Assert.Equal("", send.EMailBodyHtml);
            Assert.Empty(send.EMailAttachments);
        }

        [Fact]
        public void UserInputIsUsed_FollowsTheBodyFormatAndTheSubject()
        {
            EMailOptions template = new EMailOptions();
            template.BodyFormat = BodyFormat.html;
            template.BodyHtmlContent = "<p>no input</p>";
            template.BodyTextContent = "%USER_INPUT%";
            SendEMailOptions send = new SendEMailOptions();
            send.EMailTemplateOptions = template;
            // With an html body only the html body and the subject count, so %USER_INPUT% in the
            // plain-text body does not make input needed.
            send.PrepareOptions();
            Assert.False(send.UserInputIsUsed);

            template.Subject = "Note: %USER_INPUT%";
            // The property reads the template as it is now, without another PrepareOptions call.
            Assert.True(send.UserInputIsUsed);
        }

        [Fact]
        public void Zip_ReplacesAttachmentsWithOneArchiveNamedAfterTheFirst()
        {
            string folder = TestFiles.NewFolder();
            string name = "first" + Guid.NewGuid().ToString("N");
            string first = Path.Combine(folder, name + ".txt");
            string second = Path.Combine(folder, "second.txt");
            File.WriteAllText(first, "one");
            File.WriteAllText(second, "two");
            EMailOptions template = new EMailOptions();
            template.ZipAttachments = true;
            template.BodyTextContent = "%ATTNAME% %ATTNAME_NOEXT% %ATTCOUNT%";

            // The first file's Display "First.txt" differs from its file name. The zip entries
            // take the display name, while the archive takes the file name.
            SendEMailOptions send = TestFiles.Prepare(template, new EMailAttachment(first, "First.txt"), TestFiles.Attachment(second));

            EMailAttachment zip = Assert.Single(send.EMailAttachments);
            // Without ZipPath, the archive goes to the temp folder under the first attachment's
            // file name with .zip. The random part makes the path differ on each run.
            Assert.Equal(Path.GetTempPath() + name + ".zip", zip.FilePath);
            Assert.Equal(name + ".zip", zip.Display);
            // The placeholders see the zip as the only attachment: its name, its name without
            // extension, and a count of 1.
            Assert.Equal(name + ".zip " + name + " 1", send.EMailBodyText);
            using (ZipArchive archive = ZipFile.OpenRead(zip.FilePath))
            {
                Assert.Equal(new[] { "First.txt", "second.txt" }, archive.Entries.Select(e => e.FullName));
                using (StreamReader reader = new StreamReader(archive.GetEntry("second.txt").Open()))
                {
                    Assert.Equal("two", reader.ReadToEnd());
                }
            }
        }

        [Fact]
        public void Zip_KeepsTheAttachmentsWhenNoArchiveIsWritten()
        {
            EMailOptions template = new EMailOptions();
            template.ZipAttachments = true;
            // With no attachments no archive is made and the list stays empty.
            Assert.Empty(TestFiles.Prepare(template).EMailAttachments);

            string folder = TestFiles.NewFolder();
            string file = Path.Combine(folder, "kept.txt");
            File.WriteAllText(file, "kept");
            string missing = Path.Combine(folder, "missing.txt");
            // A missing file means no archive is written, so both original entries are kept, the
            // missing one included.
            SendEMailOptions send = TestFiles.Prepare(template, TestFiles.Attachment(file), TestFiles.Attachment(missing));
            Assert.Equal(new[] { file, missing }, Array.ConvertAll(send.EMailAttachments, a => a.FilePath));
        }

        [Fact]
        public void Zip_UsesTheGivenPathAndName()
        {
            string folder = TestFiles.NewFolder();
            string file = Path.Combine(folder, "a.txt");
            File.WriteAllText(file, "a");
            EMailOptions template = new EMailOptions();
            template.ZipAttachments = true;
            template.Subject = "%ATTNAME%";
            SendEMailOptions send = new SendEMailOptions();
            send.EMailTemplateOptions = template;
            send.AdditionalAttachments = new[] { TestFiles.Attachment(file) };
            // ZipPath and ZipName replace the location and the shown name, and %ATTNAME% then
            // gives ZipName.
            send.ZipPath = Path.Combine(folder, "out.zip");
            send.ZipName = "Documents.zip";
            send.PrepareOptions();

            EMailAttachment zip = Assert.Single(send.EMailAttachments);
            Assert.Equal(send.ZipPath, zip.FilePath);
            Assert.Equal("Documents.zip", zip.Display);
            Assert.Equal("Documents.zip", send.EMailSubject);
            Assert.True(File.Exists(send.ZipPath));
        }
    }
}
