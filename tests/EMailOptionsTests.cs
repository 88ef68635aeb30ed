/*
 * Checks how EMailOptions reads and writes its XML settings. One settings string with every
 * section is loaded both from a file and from text. Smaller or broken XML then shows that a
 * successful load resets every value to its default, that bad values fall back, and that a failed
 * load changes nothing. Other tests check that GetXML output reads back to equal values with the
 * passwords not in plain text, that GetXML(true) writes first-use values, and that the mapi engine
 * forces a plain-text body.
 */
using System.IO;
using Xunit;

namespace TaldaZa.Tests
{
    public class EMailOptionsTests
    {
        /// <summary>
        /// The values cover edge cases: empty entries in the to list, only the first of the six
        /// search delimiters, and a display name for just one of the two files.
        /// </summary>
        const string Settings =
            "<EMail>" +
            "<EMailSettings engine=\"1\" smtp-server=\"mail.example.com\" smtp-port=\"587\" smtp-ssl=\"1\" use-email-validation=\"0\"/>" +
            "<Message body=\"HTML\" bodyText=\"Hello\" subject=\"Report %DATE%\" search-subject=\"1\" preambul-subject=\"S:\" postambul-subject=\":E\"/>" +
            "<Recipients to=\"a@x.com;;b@x.com;\" cc=\"c@x.com\" use-adresses=\"2\" ignore-first=\"1\" ignore-first-num=\"3\" preambul-to=\"TO:\"/>" +
            "<Attachments zip=\"1\"><Files Att_1=\"/in/a.pdf\" Att_2=\"/in/b.pdf\"/><DisplayNames Att_1=\"A.pdf\"/></Attachments>" +
            "<SearchAttachments search_atts=\"1\" search_atts_default_folder=\"/docs\"/>" +
            "</EMail>";

        [Fact]
        public void LoadXml_ReadsSettingsFromFileAndFromText()
        {
            string path = Path.Combine(TestFiles.NewFolder(), "settings.xml");
            File.WriteAllText(path, Settings);

            EMailOptions options = new EMailOptions();
            Assert.True(options.LoadXml(path));

            Assert.Equal(EMailEngine.smtp, options.EMailEngine);
            Assert.Equal("mail.example.com", options.SmtpServer);
            Assert.Equal("587", options.SmtpPort);
            Assert.True(options.SmtpSsl);
            Assert.False(options.UseEMailValidation);
            Assert.Equal(BodyFormat.html, options.BodyFormat);
            Assert.Equal("Hello", options.BodyTextContent);
            Assert.Equal("Report %DATE%", options.Subject);
            Assert.True(options.SearchSubject);
            Assert.Equal(new[] { "S:", ":E" }, options.SearchSubjectDelimiters);
            Assert.Equal(new[] { "a@x.com", "b@x.com" }, options.TO);
            Assert.Equal(new[] { "c@x.com" }, options.CC);
            Assert.Empty(options.BCC);
            // Only preambul-to is given, so the other five delimiters read as empty strings and
            // the array keeps six slots.
            Assert.Equal(new[] { "TO:", "", "", "", "", "" }, options.SearchEMailDelimiters);
            Assert.Equal(SearchEMailUseAddresses.useAllToCc, options.SearchEmailUseAddresses);
            Assert.True(options.SearchEmailIgnoreFirstAddresses);
            Assert.Equal(3, options.SearchEmailIgnoreFirstNumAddresses);
            Assert.True(options.ZipAttachments);
            Assert.Equal(2, options.EmailAttachments.Length);
            Assert.Equal("/in/a.pdf", options.EmailAttachments[0].FilePath);
            Assert.Equal("A.pdf", options.EmailAttachments[0].Display);
            // The second file has no DisplayNames entry, so its Display stays "".
            Assert.Equal("", options.EmailAttachments[1].Display);
            Assert.True(options.SearchAtts);
            // No attribute sets the begin marker, so this is its default.
            Assert.Equal("$AB$", options.SearchAttsBegin);
            Assert.Equal("/docs", options.SearchAttsDefaultFolder);

            EMailOptions fromText = new EMailOptions();
            Assert.True(fromText.LoadInnerXml(Settings));
            // Comparing the GetXML output of the two loads checks every saved setting at once.
            Assert.Equal(options.GetXML(false), fromText.GetXML(false));

            // Comments among the elements are passed over.
            Assert.True(fromText.LoadInnerXml(Settings.Replace("<Message", "<!-- m --><Message").Replace("<Files", "<!-- f --><Files")));
            Assert.Equal(options.GetXML(false), fromText.GetXML(false));
        }

        [Fact]
        public void LoadXml_MissingFileOrBrokenXmlReturnsFalse()
        {
            string folder = TestFiles.NewFolder();
            string broken = Path.Combine(folder, "broken.xml");
            File.WriteAllText(broken, "<EMail><Message");
            EMailOptions options = new EMailOptions();

            Assert.False(options.LoadXml(Path.Combine(folder, "missing.xml")));
            Assert.False(options.LoadXml(broken));

            // Broken text keeps what was loaded before.
            Assert.True(options.LoadInnerXml(Settings));
            // The unclosed element makes parsing fail. SmtpServer still holds the value from the
            // earlier load, so a failed load does not reset anything.
            Assert.False(options.LoadInnerXml("<EMail>"));
            Assert.Equal("mail.example.com", options.SmtpServer);
        }

        [Fact]
        public void LoadXml_ResetsToDefaultsAndFallsBackForMissingOrBadValues()
        {
            EMailOptions options = new EMailOptions();
            Assert.True(options.LoadInnerXml(Settings));

            // This load succeeds, so the values from Settings are gone and unset ones return to
            // defaults, such as port "25" and validation on. The engine "x" and smtp-ssl "2" fall
            // back to smtp and true. A password not in the stored encrypted form reads as "".
            Assert.True(options.LoadInnerXml("<EMail><EMailSettings engine=\"x\" smtp-ssl=\"2\" smtp-password=\"not encrypted\"/></EMail>"));
            Assert.Equal(EMailEngine.smtp, options.EMailEngine);
            Assert.True(options.SmtpSsl);
            Assert.Equal("", options.SmtpPassword);
            Assert.Equal("25", options.SmtpPort);
            Assert.True(options.UseEMailValidation);
            Assert.Empty(options.TO);
            Assert.Empty(options.EmailAttachments);
            Assert.False(options.ZipAttachments);

            // With no engine attribute and no Outlook session, the fallback is mapi.
            Assert.True(options.LoadInnerXml("<EMail><EMailSettings/></EMail>"));
            Assert.Equal(EMailEngine.mapi, options.EMailEngine);
        }

        [Fact]
        public void GetXML_WritesSettingsThatReadBackWithPasswordsEncrypted()
        {
            EMailOptions options = new EMailOptions();
            options.EMailEngine = EMailEngine.lotus;
            options.SmtpServer = "smtp.example.com";
            options.SmtpPassword = "s3cret";
            options.LotusPassword = "l0tus pass";
            options.TO = new[] { "a@x.com", "b@x.com" };
            options.BCC = new[] { "c@x.com" };
            options.Subject = "Invoice %SUBJECT%";
            options.SearchEMail = true;
            options.SearchEMailDelimiters = new[] { "TO:", ":T", "CC:", ":C", "BCC:", ":B" };
            options.SearchEmailUseAddresses = SearchEMailUseAddresses.useFirst;
            options.SearchSubjectDelimiters = new[] { "S:", ":E" };
            options.EmailAttachments = new[] { new EMailAttachment("/in/a.pdf", "A.pdf") };
            options.SearchAttsNoCompletePath = true;

            // The passwords must be absent from the written text yet read back equal, so GetXML
            // stores them in a form that loading can reverse.
            string xml = options.GetXML(false);
            Assert.DoesNotContain("s3cret", xml);
            Assert.DoesNotContain("l0tus", xml);

            EMailOptions read = new EMailOptions();
            Assert.True(read.LoadInnerXml(xml));
            Assert.Equal(EMailEngine.lotus, read.EMailEngine);
            Assert.Equal("smtp.example.com", read.SmtpServer);
            Assert.Equal("s3cret", read.SmtpPassword);
            Assert.Equal("l0tus pass", read.LotusPassword);
            Assert.Equal(new[] { "a@x.com", "b@x.com" }, read.TO);
            Assert.Equal(new[] { "c@x.com" }, read.BCC);
            Assert.Equal("Invoice %SUBJECT%", read.Subject);
            Assert.True(read.SearchEMail);
            Assert.Equal(options.SearchEMailDelimiters, read.SearchEMailDelimiters);
            Assert.Equal(SearchEMailUseAddresses.useFirst, read.SearchEmailUseAddresses);
            Assert.Equal(new[] { "S:", ":E" }, read.SearchSubjectDelimiters);
            Assert.Equal("A.pdf", read.EmailAttachments[0].Display);
            Assert.True(read.SearchAttsNoCompletePath);
            // Writing the settings that were read back gives identical text, so load and save
            // agree on every field set here.
            Assert.Equal(xml, read.GetXML(false));
        }

        [Fact]
        public void GetXML_FirstUseAppliesItsValuesAndMapiForcesPlainText()
        {
            EMailOptions options = new EMailOptions();
            options.EMailEngine = EMailEngine.smtp;
            options.SendInteractive = false;
            options.UseEMailValidation = false;
            options.Subject = "old";

            EMailOptions read = new EMailOptions();
            // GetXML(true) writes first-use values over the ones set above: the ol engine, an html
            // body, "%SUBJECT%" as the subject, and interactive sending and validation both on.
            Assert.True(read.LoadInnerXml(options.GetXML(true)));
            Assert.Equal(EMailEngine.ol, read.EMailEngine);
            Assert.Equal(BodyFormat.html, read.BodyFormat);
            Assert.Equal("%SUBJECT%", read.Subject);
            Assert.True(read.SendInteractive);
            Assert.True(read.UseEMailValidation);

            options.EMailEngine = EMailEngine.mapi;
            // With the mapi engine, even GetXML(false) writes the plain-text body format.
            Assert.True(read.LoadInnerXml(options.GetXML(false)));
            Assert.Equal(BodyFormat.text, read.BodyFormat);
        }
    }
}
