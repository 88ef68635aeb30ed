/*
 * Checks how preparing a message searches attachments for text between delimiters to fill the
 * subject, the recipients and more attachments. Each test writes real PDFs, and zips holding PDFs,
 * into a fresh temp folder through TestFiles. It then builds an EMailOptions template, runs
 * PrepareOptions through TestFiles.Prepare and compares the searched and final values. The
 * expected strings show that each found piece is added with a leading space and that files which
 * cannot be read add nothing.
 */
using System;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace TaldaZa.Tests
{
    public class AttachmentSearchTests
    {
        /// <summary>
        /// Subject search takes the text between "SUBJ:" and ":END". %SUBJECT% in both the subject
        /// and the body receives what is found. onlyFirstPage limits the search to the first page
        /// of each PDF.
        /// </summary>
        static EMailOptions SubjectTemplate(bool onlyFirstPage)
        {
            EMailOptions template = new EMailOptions();
            template.SearchSubject = true;
            template.SearchSubjectDelimiters = new[] { "SUBJ:", ":END" };
            template.SearchSubjectOnlyFirstPage = onlyFirstPage;
            template.Subject = "Re:%SUBJECT%";
            template.BodyTextContent = "About%SUBJECT%";
            return template;
        }

        /// <summary>
        /// Packs one file under the given entry name, which may carry a folder part such as "../".
        /// </summary>
        static string ZipWith(string zipPath, string entryName, string file)
        {
            using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                archive.CreateEntryFromFile(file, entryName);
            }
            return zipPath;
        }

        [Fact]
        public void Subject_IsTakenFromPdfAndFromPdfInsideZip()
        {
            string folder = TestFiles.NewFolder();
            // The blank page between is passed over.
            string pdf = TestFiles.Pdf(Path.Combine(folder, "invoice.PDF"), "Invoice\nSUBJ:Invoice 42:END", "", "SUBJ:Page two:END");
            string zip = ZipWith(Path.Combine(folder, "packed.zip"), Guid.NewGuid().ToString("N") + ".pdf",
                TestFiles.Pdf(Path.Combine(folder, "zipped.pdf"), "SUBJ:Zipped:END"));

            SendEMailOptions send = TestFiles.Prepare(SubjectTemplate(false), TestFiles.Attachment(pdf), TestFiles.Attachment(zip));
            // Trace: page one gives "Invoice 42", the blank page gives nothing, page three gives
            // "Page two" and the zipped PDF gives "Zipped". Each is added after a space, so
            // "Re:%SUBJECT%" becomes "Re: Invoice 42 Page two Zipped".
            Assert.Equal(" Invoice 42 Page two Zipped", send.SearchedSubject);
            Assert.Equal("Re: Invoice 42 Page two Zipped", send.EMailSubject);
            Assert.Equal("About Invoice 42 Page two Zipped", send.EMailBodyText);

            // With the first-page limit only "Invoice 42" is found; the zip is not attached in
            // this run.
            send = TestFiles.Prepare(SubjectTemplate(true), TestFiles.Attachment(pdf));
            Assert.Equal("Re: Invoice 42", send.EMailSubject);
        }

        [Fact]
        public void Subject_SkipsUnreadableFilesAndZipEntriesOutsideTheTempFolder()
        {
            string folder = TestFiles.NewFolder();
            string notPdf = Path.Combine(folder, "fake.pdf");
            // A text file under a .pdf name cannot be opened as a PDF; the expected empty result
            // shows the failure is passed over, not thrown.
            File.WriteAllText(notPdf, "SUBJ:Not a pdf:END");
            string text = Path.Combine(folder, "note.txt");
            File.WriteAllText(text, "SUBJ:Text:END");
            // "../" would place the unpacked entry above the folder it is extracted into; the
            // expected empty subject shows such an entry is not read.
            string escaping = ZipWith(Path.Combine(folder, "escaping.zip"), "../" + Guid.NewGuid().ToString("N") + ".pdf",
                TestFiles.Pdf(Path.Combine(folder, "inside.pdf"), "SUBJ:Escaped:END"));

            SendEMailOptions send = TestFiles.Prepare(SubjectTemplate(false),
                TestFiles.Attachment(notPdf), TestFiles.Attachment(text), TestFiles.Attachment(escaping));

            // No source adds text: the fake PDF fails to open, the .txt file is not searched and
            // the escaping entry is skipped. So "Re:%SUBJECT%" ends as "Re:".
            Assert.Equal("", send.SearchedSubject);
            Assert.Equal("Re:", send.EMailSubject);
        }

        static EMailOptions RecipientTemplate()
        {
            EMailOptions template = new EMailOptions();
            template.TO = new[] { "A@X.com" };
            template.SearchEMail = true;
            template.SearchEMailDelimiters = new[] { "<TO>", "</TO>", "<CC>", "</CC>", "<BCC>", "</BCC>" };
            return template;
        }

        static string RecipientPdf()
        {
            return TestFiles.Pdf(Path.Combine(TestFiles.NewFolder(), "letter.pdf"),
                "<TO>a@x.com; b@x.com; not-an-address</TO>\n<CC>c@x.com</CC>\n<BCC>d@x.com</BCC>",
                "<TO>e@x.com</TO>");
        }

        [Fact]
        public void Recipients_AreTakenFromPdfAttachments()
        {
            SendEMailOptions send = TestFiles.Prepare(RecipientTemplate(), TestFiles.Attachment(RecipientPdf()));

            Assert.Equal(new[] { "a@x.com", "b@x.com", "e@x.com" }, send.SearchedTO);
            Assert.Equal(new[] { "A@X.com", "b@x.com", "e@x.com" }, send.EMailTO);
            Assert.Equal(new[] { "c@x.com" }, send.EMailCC);
            Assert.Equal(new[] { "d@x.com" }, send.EMailBCC);
        }

        [Theory]
        [InlineData(SearchEMailUseAddresses.useFirst, 0, true, false, "A@X.com", "c@x.com")]
        [InlineData(SearchEMailUseAddresses.useAllToCc, 0, true, false, "A@X.com", "c@x.com;b@x.com;e@x.com")]
        [InlineData(SearchEMailUseAddresses.useAllTo, 2, true, false, "A@X.com;e@x.com", "c@x.com")]
        [InlineData(SearchEMailUseAddresses.useAllTo, 0, false, false, "A@X.com;b@x.com;not-an-address;e@x.com", "c@x.com")]
        [InlineData(SearchEMailUseAddresses.useAllTo, 0, true, true, "A@X.com;b@x.com", "c@x.com")]
        public void Recipients_FollowTheSearchSettings(SearchEMailUseAddresses use, int ignoreFirst, bool validate, bool onlyFirstPage, string to, string cc)
        {
            EMailOptions template = RecipientTemplate();
            template.SearchEmailUseAddresses = use;
            // The flag and the count are set together; a row with 0 leaves the flag off.
            template.SearchEmailIgnoreFirstAddresses = ignoreFirst > 0;
            template.SearchEmailIgnoreFirstNumAddresses = ignoreFirst;
            template.UseEMailValidation = validate;
            template.SearchEmailOnlyFirstPage = onlyFirstPage;

            SendEMailOptions send = TestFiles.Prepare(template, TestFiles.Attachment(RecipientPdf()));

            Assert.Equal(to, string.Join(";", send.EMailTO));
            Assert.Equal(cc, string.Join(";", send.EMailCC));
        }

        [Fact]
        public void Attachments_NamedInPdfAreFoundByPathAndInTheDefaultFolder()
        {
            string folder = TestFiles.NewFolder();
            string defaultFolder = TestFiles.NewFolder();
            string full = Path.Combine(folder, "full.txt");
            File.WriteAllText(full, "full");
            File.WriteAllText(Path.Combine(defaultFolder, "byname.txt"), "by name");
            // The names between $AB$ and $AE$ are split at ';'. The full path is used as given,
            // the bare "byname.txt" is looked up in SearchAttsDefaultFolder, and "missing.txt",
            // found in neither place, is left out.
            string pdf = TestFiles.Pdf(Path.Combine(folder, "order.pdf"), "Attach $AB$" + full + "; byname.txt; missing.txt$AE$ please");
            string templatePdf = TestFiles.Pdf(Path.Combine(folder, "template.pdf"), "$AB$" + full + "$AE$");
            EMailOptions template = new EMailOptions();
            template.SearchAtts = true;
            template.SearchAttsDefaultFolder = defaultFolder;
            // The template's own PDF is searched too. Its $AB$ entry names the same full.txt,
            // which still appears only once in the expected list.
            template.EmailAttachments = new[] { TestFiles.Attachment(templatePdf) };

            SendEMailOptions send = TestFiles.Prepare(template, TestFiles.Attachment(pdf));

            // The expected order is the given attachment, then the template's attachment, then the
            // found files in the order they are named.
            Assert.Equal(new[] { "order.pdf", "template.pdf", "full.txt", "byname.txt" }, Array.ConvertAll(send.EMailAttachments, a => a.Display));
            Assert.Equal(full, send.SearchedAttachments[0].FilePath);
            Assert.Equal("by name", File.ReadAllText(send.SearchedAttachments[1].FilePath));
        }
    }
}
