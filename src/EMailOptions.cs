/*
 * Keeps one set of e-mail sending options and converts them to and from XML: the engine choice,
 * SMTP and Lotus credentials, message body and subject, fixed recipients, delimiter strings for
 * finding addresses, subjects and attachments in a document, and an attachment list. Loading first
 * resets every persisted field to its default, then passes each recognised child element of the
 * root to a section loader that reads its attributes, so a missing section or attribute simply
 * leaves the default. Saving writes the same five sections as attributes under a given node, with
 * flags as 0 or 1 and enums as integers. Passwords go through the shared Crypting instance on both
 * save and load. If the settings omit or garble the engine, the value chosen depends on whether a
 * Redemption session was assigned before loading, and the Variables collection is static, so every
 * instance sees the same one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;

namespace TaldaZa
{
    /// <summary>
    /// Most public properties are plain wrappers over the private fields declared at the end of the
    /// class. The list and array properties differ in whether they hand out copies or the stored
    /// object itself, as noted on each.
    /// </summary>
    public class EMailOptions
    {
        /// <summary>
        /// Static, so one Variables object is shared by all EMailOptions instances. Assigning null
        /// is allowed, and the next read then replaces it with a new one built from an empty
        /// dictionary.
        /// </summary>
        public static Variables Variables
        {
             
            get
            {
                
                if (EMailOptions.variables == null)
                    EMailOptions.variables = new Variables(new Dictionary<string, string>());
                return EMailOptions.variables;
            }
            set
            {
                EMailOptions.variables = value;
            }
        }


        public EMailEngine EMailEngine
        {
            get
            {
                return emailEngine;
            }
            set
            {
                emailEngine = value;
            }
        }

        // Using the built-in smtp servers
        public string SmtpServer
        {
            get
            {
                return smtpServer;
            }
            set
            {
                smtpServer = value;
            }
        }

        public string SmtpPort
        {
            get
            {
                return smtpPort;
            }
            set
            {
                smtpPort = value;
            }
        }


        public string SmtpAddress
        {
            get
            {
                return smtpAddress;
            }
            set
            {
                smtpAddress = value;
            }
        }

        public string SmtpUser
        {
            get
            {
                return smtpUser;
            }
            set
            {
                smtpUser = value;
            }
        }

        public string SmtpTest
        {
            get
            {
                return smtpTest;
            }
            set
            {
                smtpTest = value;
            }
        }

        public string SmtpPassword
        {
            get
            {
                return smtpPassword;
            }
            set
            {
                smtpPassword = value;
            }
        }

        public bool SmtpSsl
        {
            get
            {
                return smtpSsl;
            }
            set
            {
                smtpSsl = value;
            }
        }

        /// <summary>
        /// Indicates what will be done in case the e-mail is not sent. 
        /// Can be display a dialog (interactive), create a file in a 
        /// folder ( writein ), or both ( writeininteractive )
        /// </summary>
        public SmtpErrorTreat SmtpErrorTreat
        {
            get
            {
                return smtpErrorTreat;
            }
            set
            {
                smtpErrorTreat = value;
            }
        }


        /// <summary>
        /// If smtpErrorTreat is "writein" or "writeininteractibe", indicates 
        /// the folder where file with error data will be written
        /// It can be a folder in the format c: or a network path like \\My-pc\MYSHARE
        /// </summary>
        public string SmtpErrorTreatAddress
        {
            get
            {
                return smtpErrorTreatAddress;
            }
            set
            {
                smtpErrorTreatAddress = value;
            }
        }


        /// <summary>
        /// Fixed at "no": the getter ignores the field and returns the literal, and the setter
        /// discards the assigned value, so assigning "yes" still reads back as "no". GetXML does
        /// not write it.
        /// </summary>
        public string SmtpEmbeddImages
        {
            get
            {
                return "no";
            }
            set
            {
                smtpEmbeddImages = "no";
            }
        }


        /// <summary>
        /// Indicates wether to use the original RENVOBEX dialog/Interface
        /// for changing e-mail settings. An alternative dialog resides 
        /// on the library 
        /// </summary>
        public bool UseEMailEngineDialog
        {
            get
            {
                return bUseEMailEngineDialog;
            }
            set
            {
                bUseEMailEngineDialog = value;
            }
        }


        public bool UseEMailValidation
        {
            get
            {
                return bUseEMailValidation;
            }
            set
            {
                bUseEMailValidation = value;
            }
        }



        /// <summary>
        /// If true, the alternate API is used to send the e-mail. 
        /// </summary>
        public bool UseAlternateAPI
        {
            get
            {
                return bUseAlternateAPI;
            }
            set
            {
                bUseAlternateAPI = value;
            }
        }


        public bool SendInteractive
        {
            get
            {
                return bSendInteractive;
            }
            set
            {
                bSendInteractive = value;
            }
        }


        /// <summary>
        /// Lotus Notes Mail Option Server name
        /// </summary>
        public string LotusServerName
        {
            get
            {
                return lotusServerName;
            }
            set
            {
                lotusServerName = value;
            }
        }


        /// <summary>
        /// Lotus Notes Mail Option Database file
        /// </summary>
        public string LotusDatabaseFile
        {
            get
            {
                return lotusDatabaseFile;
            }
            set
            {
                lotusDatabaseFile = value;
            }
        }


        /// <summary>
        /// Lotus Notes Mail Option Password
        /// </summary>
        public string LotusPassword
        {
            get
            {
                return lotusPassword;
            }
            set
            {
                lotusPassword = value;
            }
        }



        /// <summary>
        /// Indicates wether the body format of the e-mail is 
        /// plain text or HTML 
        /// </summary>
        public BodyFormat BodyFormat
        {
            get
            {
                return bodyFormat;
            }
            set
            {
                bodyFormat = value;
            }
        }


        /// <summary>
        /// Indicates the body text of the e-mail when this part is 
        /// in plain text, it containts only the text as is quoted between
        /// the tags of the body
        /// </summary>
        public string BodyTextContent
        {
            get
            {
                return bodyTextContent;
            }
            set
            {
                bodyTextContent = value;
            }
        }


        /// <summary>
        /// The body of the message in HTML format. 
        /// </summary>
        public string BodyHtmlContent
        {
            get
            {
                return bodyHtmlContent;
            }
            set
            {
                bodyHtmlContent = value;
            }
        }


        /// <summary>
        /// The subject of the message. In the case the subject could be taken 
        /// from the first page. 
        /// </summary>
        public string Subject
        {
            get
            {
                return subject;
            }
            set
            {
                subject = value;
            }
        }



        /// <summary>
        /// The recipients directly defined by addresses 
        /// </summary>
        public string[] TO
        {
            // Returns a fresh array copied from the stored list, so editing the returned array
            // does not change the recipients. It is null only when TO was last set to null,
            // because loading and resetting always leave a list.
            get
            {
                if (to != null)
                {
                    return to.ToArray();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // The setter copies the array into a new list, so later edits to the caller's
                // array are not seen. Null is kept as null, and GetXML then writes an empty to
                // attribute.
                if (value != null)
                {
                    to = new List<string>(value);
                }
                else
                {
                    to = null;
                }
            }
        }


        /// <summary>
        /// The CC recipients directly defined by addresses 
        /// </summary>
        public string[] CC
        {
            // Same copy-in, copy-out behaviour as TO; a null list is saved as an empty cc
            // attribute.
            get
            {
                if (cc != null)
                {
                    return cc.ToArray();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (value != null)
                {
                    cc = new List<string>(value);
                }
                else
                {
                    cc = null;
                }
            }
        }



        /// <summary>
        /// The BCC recipients directly defined by addresses 
        /// </summary>
        public string[] BCC
        {
            // Same copy-in, copy-out behaviour as TO; a null list is saved as an empty bcc
            // attribute.
            get
            {
                if (bcc != null)
                {
                    return bcc.ToArray();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (value != null)
                {
                    bcc = new List<string>(value);
                }
                else
                {
                    bcc = null;
                }
            }
        }



        /// <summary>
        /// Indicates wether the to recipients should be taken 
        /// from the first page also and by searching the document
        /// fragments with the e-mail adressed
        /// </summary>
        public bool SearchEMail
        {
            get
            {
                return searchEmail;
            }
            set
            {
                searchEmail = value;
            }
        }



        /// <summary>
        /// The preambles and postambles to search for to 
        /// For example :  Send TO: %RECIPIENT%   
        /// Preambule = TO:
        /// Postabmule = (empty) 
        /// 
        /// From RTF File without searching 
        /// 
        /// it contains  Send TO: foo@mail.com
        /// 
        /// </summary>
        public string[] SearchEMailDelimiters
        {
            get
            {
                // Built lazily as six empty strings when null, which is its state after
                // SetDefaultValues. Slots pair up per recipient kind: 0 and 1 hold the to preamble
                // and postamble, 2 and 3 the cc pair, 4 and 5 the bcc pair, matching the
                // attributes read in LoadXmlRecipients.
                if (searchEmailDelimiters == null)
                {
                    searchEmailDelimiters = new string[6] { "", "", "", "", "", "" };
                }
                // Unlike TO, the stored array itself is returned, so writing an element through
                // the returned array changes the saved delimiters directly.
                return searchEmailDelimiters;
            }
            set
            {
                // Any length is accepted. GetXML writes only as many of the six attributes as the
                // array has entries, so a two-entry array persists just the to pair.
                searchEmailDelimiters = value;
            }
        }

        /// <summary>
        /// Enumerated values indicating if just 
        /// from one to one adressed will be taken or 
        /// from all one to ones to 
        /// </summary>
        public SearchEMailUseAddresses SearchEmailUseAddresses
        {
            get
            {
                return useAddresses;
            }
            set
            {
                useAddresses = value;
            }
        }

        /// <summary>
        /// Indicates wether the Email adresses that appear on the 
        /// entire document will be taken into account or just 
        /// the ones that appear on the first page 
        /// </summary>
        public bool SearchEmailOnlyFirstPage
        {
            get
            {
                return searchEmailOnlyFirstPage;
            }
            set
            {
                searchEmailOnlyFirstPage = value;
            }
        }

        /// <summary>
        /// Indicates wether the subject Email adresses that appear on the 
        /// entire document will be taken into account or just 
        /// the ones that appear on the first page 
        /// </summary>
        public bool SearchSubjectOnlyFirstPage
        {
            get
            {
                return searchSubjectOnlyFirstPage;
            }
            set
            {
                searchSubjectOnlyFirstPage = value;
            }
        }


        /// <summary>
        /// Indicates if the first N addresses will be ignored 
        /// These values are called fixed addresses, as they are taken 
        /// always as the recipients independently of the search for the 
        /// one to one address in the CRM system
        /// This could serve to indicate the agent in a CRM system, or a common 
        /// mail ressource for all e-mails 
        /// </summary>
        public bool SearchEmailIgnoreFirstAddresses
        {
            get
            {
                return searchEmailIgnoreFirstAddresses;
            }
            set
            {
                searchEmailIgnoreFirstAddresses = value;
            }
        }

        /// <summary>
        /// Indicates the number of fixed addresses for use with 
        /// SearchEmailIgnoreFirstAddresses
        /// </summary>
        public int SearchEmailIgnoreFirstNumAddresses
        {
            get
            {
                return searchEmailIgnoreFirstNumAddresses;
            }
            set
            {
                searchEmailIgnoreFirstNumAddresses = value;
            }
        }


        /// <summary>
        /// Indicates wether the subject of the e-mail should include the first 
        /// sentence of the paragraph that contains the e-mail direction 
        /// </summary>
        public bool SearchSubject
        {
            get
            {
                return searchSubject;
            }
            set
            {
                searchSubject = value;
            }
        }



        /// <summary>
        /// The preamble and postamble for searchin g in the subject 
        /// the first sentence containing the e-mail adress
        /// </summary>
        public string[] SearchSubjectDelimiters
        {
            get
            {
                if (searchSubjectDelimiters == null)
                {
                    // Created lazily as two empty strings, with slot 0 as the subject preamble and
                    // slot 1 as the postamble. The stored array is returned, not a copy.
                    searchSubjectDelimiters = new string[2] { "", "" };
                }

                return searchSubjectDelimiters;
            }
            set
            {
                // Any length can be assigned. GetXML writes the single value of a one-entry array
                // as both preamble and postamble, and writes empty strings for any length other
                // than one or two.
                searchSubjectDelimiters = value;
            }
        }


        /// <summary>
        /// Indicates if the resulting attachments will be going to be 
        /// compressed into a ZIP file 
        /// </summary>
        public bool ZipAttachments
        {
            get
            {
                return zipAttachments;
            }
            set
            {
                zipAttachments = value;
            }
        }

        /// <summary>
        /// An array of files and display names to be used as an attachment 
        /// </summary>
        public EMailAttachment[] EmailAttachments
        {
            get
            {
                // Like TO, this returns a new array. The EMailAttachment objects inside are the
                // same references as the stored ones, so changing one of them changes the stored
                // attachment.
                if (emailAttachments == null)
                    return null;
                return emailAttachments.ToArray();
            }
            set
            {
                // Null clears the list. GetXML then writes no Files or DisplayNames elements, and
                // SetDefaultValues or LoadXmlAttachments recreate the list when needed.
                if (value == null)
                    emailAttachments = null;
                else
                    emailAttachments = new List<EMailAttachment>(value);
            }
        }

        /// <summary>
        /// Indicates if the resulting attachments will be going to be 
        /// searched for attachment specification strings in the e-mail body 
        /// </summary>
        public bool SearchAtts
        {
            get
            {
                return searchAtts;
            }
            set
            {
                searchAtts = value;
            }
        }


        /// <summary>
        /// The preamble to search for the attachments to 
        /// For example :  Attachments $Ab _TO PDF AND ZIP FILE_$Ae 18Wjan07.rtf 
        /// Preambule = $Ab
        /// Postabmule = $Ae 
        /// fullstring give __TO PDF AND ZIP FILE_$Ae 18Wjan07.rtf 
        /// </summary>
        public string SearchAttsBegin
        {
            get
            {
                return searchAttsBegin;
            }
            set
            {
                searchAttsBegin = value;
            }
        }


        /// <summary>
        /// The preamble to search for the attachments to 
        /// For example :  Attachments $Ab _TO PDF AND ZIP FILE_$Ae 18Wjan07.rtf 
        /// Preambule = $Ab
        /// Postabmule = $Ae 
        /// fullstring give __TO PDF AND ZIP FILE_$Ae 18Wjan07.rtf 
        /// </summary>
        public string SearchAttsEnd
        {
            get
            {
                return searchAttsEnd;
            }
            set
            {
                searchAttsEnd = value;
            }
        }


        /// <summary>
        /// The default folder to search the attachments 
        /// </summary>
        public string SearchAttsDefaultFolder
        {
            get
            {
                return searchAttsDefaultFolder;
            }
            set
            {
                searchAttsDefaultFolder = value;
            }
        }

        /// <summary>
        /// If this is true, then the found files by the name will be searched 
        /// in the standard path. 
        /// If it is false, then the variable name will be considered as the complete path. 
        /// </summary>
        public bool SearchAttsNoCompletePath
        {
            get
            {
                return searchAttsNoCompletePath;
            }
            set
            {
                searchAttsNoCompletePath = value;
            }
        }

        public List<string> MenuVariables 
        { 
            // Returns the stored list itself. SetDefaultValues does not reset it and the XML
            // methods neither read nor write it, so it survives reloads unchanged.
            get
            {
                return menuVariables;
            }
            set
            {
                menuVariables = value;
            }
        }

        /// <summary>
        /// Puts every setting covered by the XML back to its default, so that a load starts from a
        /// known state. Variables, MenuVariables, the Redemption session, the Outlook application
        /// and the crypt helper are left untouched.
        /// </summary>
        private void SetDefaultValues()
        {
            searchAtts = false;
            searchAttsBegin = "$AB$";
            searchAttsEnd = "$AE$";
            searchAttsDefaultFolder = "";
            searchAttsNoCompletePath = false;

            emailEngine = EMailEngine.ol;
            smtpServer = "";
            smtpPort = "25";
            smtpAddress = "";
            smtpUser = "";
            smtpTest = "";
            smtpPassword = "";
            smtpSsl = false;
            smtpErrorTreatAddress = "";
            smtpErrorTreat = SmtpErrorTreat.display;
            bUseEMailEngineDialog = true;
            bSendInteractive = true;
            bUseEMailValidation = true;
            bUseAlternateAPI = false;

            lotusServerName = "";
            lotusDatabaseFile = "";
            lotusPassword = "";


            bodyFormat = BodyFormat.text;
            bodyTextContent = "";
            // Clears the HTML body to empty, unlike the field initializer, which starts a new
            // instance with an HTML skeleton. Neither LoadXml nor GetXML handles the HTML body, so
            // any load leaves BodyHtmlContent empty.
            bodyHtmlContent = "";
            subject = "";
            to = new List<string>();
            cc = new List<string>();
            bcc = new List<string>();
            searchEmail = false;
            // Null here makes the delimiter getters rebuild arrays of empty strings on their next
            // read, and GetXML writes empty attributes for a null array.
            searchEmailDelimiters = null;
            useAddresses = SearchEMailUseAddresses.useAllTo;
            searchEmailOnlyFirstPage = false;
            searchSubjectOnlyFirstPage = false;
            searchEmailIgnoreFirstAddresses = false;
            searchEmailIgnoreFirstNumAddresses = 0;
            searchSubject = false;
            searchSubjectDelimiters = null;
            zipAttachments = false;

            // The existing list is emptied in place rather than replaced. When it is null, for
            // example after EmailAttachments was set to null, a new empty list is made, so after
            // this step the list is never null.
            if (emailAttachments != null)
            {
                while (emailAttachments.Count > 0)
                {
                    emailAttachments.RemoveAt(0);
                }
            }
            else
            {
                emailAttachments = new List<EMailAttachment>();
            }

        }

        /// <summary>
        /// Defaults are applied before the null check, so even a call that returns false leaves the
        /// object in its default state. Child elements are matched by exact, case-sensitive name.
        /// Their order in the file does not matter, and unknown names and comments are ignored.
        /// </summary>
        public bool LoadXml(System.Xml.XmlElement node)
        {
            // Runs before any section is read, so sections absent from the node keep these
            // defaults rather than values from an earlier load.
            SetDefaultValues();

            if (node == null)
                return false;
            // SelectNodes with "*" yields only direct child elements. A name that occurs twice is
            // loaded twice: for most sections the later one wins because each loader overwrites
            // its fields, but a second Attachments element appends to the list that the first one
            // filled.
            foreach (System.Xml.XmlElement element in node.SelectNodes("*"))
            {
                if (element.Name.Equals("EMailSettings"))
                {
                    LoadXmlEmailSettings(element);
                }
                if (element.Name.Equals("Message"))
                {
                    LoadXmlMessage(element);
                }
                if (element.Name.Equals("Recipients"))
                {
                    LoadXmlRecipients(element);
                }

                if (element.Name.Equals("Attachments"))
                {
                    LoadXmlAttachments(element);
                }

                if (element.Name.Equals("SearchAttachments"))
                {
                    LoadXmlSearchAttachments(element);
                }
            }
            return true;
        }


        public bool LoadXml(string xmlPath)
        {
            // A missing file, a read error or malformed XML returns false before SetDefaultValues
            // runs. On these failures the object keeps whatever values it had; the state is reset
            // only once parsing succeeds.
            if (!File.Exists(xmlPath))
            {
                return false;
            }
            string text = "";
            try
            {
                text = File.ReadAllText(xmlPath);
            }
            catch
            {
                return false;
            }
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            try
            {
                xmlDoc.LoadXml(text);
            }
            catch
            {
                return false;
            }
            System.Xml.XmlElement node = xmlDoc.DocumentElement;
            // The root element's own name is not checked and only its children matter, so a root
            // named EMail, as GetXML writes it, loads the same way as any other name.
            return LoadXml(node);
        }


        /// <summary>
        /// Takes XML text rather than a path. As with the path overload, a parse failure returns
        /// false and leaves the current settings unchanged.
        /// </summary>
        public bool LoadInnerXml(string xmlContent)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            try
            {
                xmlDoc.LoadXml(xmlContent);
            }
            catch
            {
                return false;
            }
            System.Xml.XmlElement node = xmlDoc.DocumentElement;
            return LoadXml(node);
        }



        /// <summary>
        /// True only when a Redemption session object has been assigned. LoadXmlEmailSettings uses
        /// it to pick an engine value, so the session must be set before loading for that choice to
        /// reflect it.
        /// </summary>
        public bool CanSendOL()
        {
            if (redemptionSession == null)
                return false;
            return true;
        }

        /// <summary>
        /// Reads the five SearchAttachments attributes. An absent begin, end or folder attribute
        /// keeps the current value, which after LoadXml's reset is "$AB$", "$AE$" and an empty
        /// folder.
        /// </summary>
        private void LoadXmlSearchAttachments(System.Xml.XmlElement elem)
        {
            int i = 0;
            string s = "";

            if (elem.Attributes["search_atts"] != null)
            {
                s = elem.Attributes["search_atts"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 0;
                }
            }
            else
            {
                i = 0;
            }
            // Only the exact number 1 turns searching on: "1" gives true, while "2", "yes" or an
            // absent attribute give false. The other flags in this class treat any non-zero number
            // as true.
            searchAtts = (i == 1) ? true : false;

            if (elem.Attributes["search_atts_begin"] != null)
            {
                searchAttsBegin = elem.Attributes["search_atts_begin"].Value;
            }

            if (elem.Attributes["search_atts_end"] != null)
            {
                searchAttsEnd = elem.Attributes["search_atts_end"].Value;
            }


            if (elem.Attributes["search_atts_default_folder"] != null)
            {
                searchAttsDefaultFolder = elem.Attributes["search_atts_default_folder"].Value;
            }

            i = 0;
            if (elem.Attributes["search_atts_no_complete_path"] != null)
            {
                s = elem.Attributes["search_atts_no_complete_path"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 0;
                }
            }
            else
            {
                i = 0;
            }
            // Same 1-only rule as search_atts.
            searchAttsNoCompletePath = (i == 1) ? true : false;

       }


        /// <summary>
        /// Reads the EMailSettings attributes. Each field is reset here before its attribute is
        /// checked, so a missing attribute gets the default even when this section appears a second
        /// time in the same node.
        /// </summary>
        private void LoadXmlEmailSettings(System.Xml.XmlElement elem)
        {
            int i = 0;
            string s = "";

            // The engine number is cast straight to EMailEngine. If the attribute is present but
            // not a number, 0 is used when CanSendOL is true and 1 otherwise; if it is absent, the
            // choice is 0 or 2 on the same test. For example, engine="x" with no Redemption
            // session stores the enum value whose number is 1.
            if (elem.Attributes["engine"] != null)
            {
                s = elem.Attributes["engine"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = (CanSendOL()) ? 0 : 1;
                }
            }
            else
            {
                i = (CanSendOL()) ? 0 : 2;
            }
            // Enum casts accept any integer, so a number outside the defined members, such as 7,
            // is stored as is and written back unchanged by GetXML.
            emailEngine = (EMailEngine)i;


            // The port is kept as text and not parsed, so any string in smtp-port is accepted;
            // when absent it becomes "25".
            smtpServer = "";
            smtpPort = "25";
            smtpAddress = "";
            if (elem.Attributes["smtp-server"] != null)
            {
                smtpServer = elem.Attributes["smtp-server"].Value;
            }

            if (elem.Attributes["smtp-port"] != null)
            {
                smtpPort = elem.Attributes["smtp-port"].Value;
            }

            if (elem.Attributes["smtp-address"] != null)
            {
                smtpAddress = elem.Attributes["smtp-address"].Value;
            }


            smtpUser = "";
            if (elem.Attributes["smtp-user"] != null)
            {
                smtpUser = elem.Attributes["smtp-user"].Value;
            }

            smtpTest = "";
            if (elem.Attributes["smtp-test"] != null)
            {
                smtpTest = elem.Attributes["smtp-test"].Value;
            }


            // The stored password is decrypted through crypt. An empty attribute is skipped, and
            // if Decrypt throws, the exception is swallowed and the password stays empty, so a
            // corrupt value reads as no password instead of failing the load.
            s = "";
            smtpPassword = "";
            if (elem.Attributes["smtp-password"] != null)
            {
                s = elem.Attributes["smtp-password"].Value;
                if (s != "")
                {
                    try
                    {
                        smtpPassword = crypt.Decrypt(s);
                    }
                    catch
                    {
                    }
                }
            }

            smtpSsl = false;
            // Any integer other than 0 enables SSL: "1" or "2" give true, while "0", an absent
            // attribute or non-numeric text such as "yes" give false.
            i = 0;
            if (elem.Attributes["smtp-ssl"] != null)
            {
                s = elem.Attributes["smtp-ssl"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 0;
                }
            }
            smtpSsl = (i == 0) ? false : true;


            // The number maps straight onto SmtpErrorTreat, and an absent or non-numeric value is
            // cast from 0.
            i = 0;
            smtpErrorTreat = SmtpErrorTreat.display;
            if (elem.Attributes["smtp-error-treat"] != null)
            {
                s = elem.Attributes["smtp-error-treat"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 0;
                }
            }
            try
            {
                smtpErrorTreat = (SmtpErrorTreat)i;
            }
            catch
            {
            }

            smtpErrorTreatAddress = "";
            if (elem.Attributes["smtp-error-address"] != null)
            {
                smtpErrorTreatAddress = elem.Attributes["smtp-error-address"].Value;
            }



            // This flag, use-email-validation and launch-interactive default to true. Because i
            // starts at 1 and falls back to 1 on a parse failure, only a numeric 0 turns them off,
            // so "no" or an absent attribute leaves them on.
            i = 1;
            if (elem.Attributes["use-original-dialog"] != null)
            {
                s = elem.Attributes["use-original-dialog"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 1;
                }
            }
            bUseEMailEngineDialog = (i == 0) ? false : true;

            i = 1;
            if (elem.Attributes["use-email-validation"] != null)
            {
                s = elem.Attributes["use-email-validation"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 1;
                }
            }
            bUseEMailValidation = (i == 0) ? false : true;


            // The alternate-API flag instead defaults to false: only a non-zero number turns it
            // on.
            i = 0;
            if (elem.Attributes["use-alternate-api"] != null)
            {
                s = elem.Attributes["use-alternate-api"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 0;
                }
            }
            bUseAlternateAPI = (i == 0) ? false : true;



            i = 1;
            if (elem.Attributes["launch-interactive"] != null)
            {
                s = elem.Attributes["launch-interactive"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 1;
                }
            }
            bSendInteractive = (i == 0) ? false : true;


            lotusServerName = "";
            if (elem.Attributes["lotus-server"] != null)
            {
                lotusServerName = elem.Attributes["lotus-server"].Value;
            }
            lotusDatabaseFile = "";
            if (elem.Attributes["lotus-database-file"] != null)
            {
                lotusDatabaseFile = elem.Attributes["lotus-database-file"].Value;
            }
            // Decrypted like the SMTP password: an empty or absent attribute stays empty, and a
            // Decrypt exception also leaves it empty.
            s = "";
            lotusPassword = "";
            if (elem.Attributes["lotus-password"] != null)
            {
                s = elem.Attributes["lotus-password"].Value;
            }
            if (s != "")
            {
                try
                {
                    lotusPassword = crypt.Decrypt(s);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Reads the Message attributes. The HTML body is not read here, so after a load it stays
        /// at the empty value SetDefaultValues gave it.
        /// </summary>
        private void LoadXmlMessage(System.Xml.XmlElement elem)
        {
            string s = "";
            int i = 0;

            if (elem.Attributes["body"] != null)
            {
                s = elem.Attributes["body"].Value;
            }
            // The comparison is case-insensitive, so "HTML" or "Html" select HTML. Anything else
            // selects text, including "plain" or an absent attribute, because s starts empty.
            if (s.ToLower() == "html")
            {
                bodyFormat = BodyFormat.html;
            }
            else
            {
                bodyFormat = BodyFormat.text;
            }

            bodyTextContent = "";
            if (elem.Attributes["bodyText"] != null)
            {
                bodyTextContent = elem.Attributes["bodyText"].Value;
            }


            subject = "";
            if (elem.Attributes["subject"] != null)
            {
                subject = elem.Attributes["subject"].Value;
            }

            // The subject-search flags follow the non-zero-is-true rule, with false as the
            // default.
            i = 0;
            if (elem.Attributes["search-subject"] != null)
            {
                s = elem.Attributes["search-subject"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 0;
                }
            }
            searchSubject = (i == 0) ? false : true;


            i = 0;
            if (elem.Attributes["search-subject-only-first-page"] != null)
            {
                s = elem.Attributes["search-subject-only-first-page"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 0;
                }
            }
            searchSubjectOnlyFirstPage = (i == 0) ? false : true;


            // A new two-slot array is created on every load, so missing delimiter attributes
            // become empty strings rather than keeping older values.
            searchSubjectDelimiters = new string[2] { "", "" };
            if (elem.Attributes["preambul-subject"] != null)
            {
                searchSubjectDelimiters[0] = elem.Attributes["preambul-subject"].Value;
            }
            if (elem.Attributes["postambul-subject"] != null)
            {
                searchSubjectDelimiters[1] = elem.Attributes["postambul-subject"].Value;
            }
        }

        /// <summary>
        /// Reads the fixed recipients, the address-search flags, the six delimiters and the
        /// ignore-first settings.
        /// </summary>
        private void LoadXmlRecipients(System.Xml.XmlElement elem)
        {
            int i = 0;
            string s = "";

            // All three lists are replaced, so an absent to, cc or bcc attribute yields an empty
            // list, never null.
            to = new List<string>();
            cc = new List<string>();
            bcc = new List<string>();

            if (elem.Attributes["to"] != null)
            {
                s = elem.Attributes["to"].Value;
                // Split on ';' with empty entries dropped and no trimming: "a;;b; " gives "a", "b"
                // and a single space.
                to = new List<string>(s.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            }
            if (elem.Attributes["cc"] != null)
            {
                s = elem.Attributes["cc"].Value;
                cc = new List<string>(s.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));

            }
            if (elem.Attributes["bcc"] != null)
            {
                s = elem.Attributes["bcc"].Value;
                bcc = new List<string>(s.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));

            }

            // The address-search flags use the non-zero-is-true rule, defaulting to false.
            i = 0;
            if (elem.Attributes["search-emails"] != null)
            {
                s = elem.Attributes["search-emails"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 0;
                }
            }
            searchEmail = (i == 0) ? false : true;

            i = 0;
            if (elem.Attributes["search-only-first-page"] != null)
            {
                s = elem.Attributes["search-only-first-page"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 0;
                }
            }
            searchEmailOnlyFirstPage = (i == 0) ? false : true;


            // A fresh six-slot array. Each attribute fills its slot, and an absent attribute
            // leaves an empty string there.
            searchEmailDelimiters = new string[6] { "", "", "", "", "", "" };
            if (elem.Attributes["preambul-to"] != null)
            {
                searchEmailDelimiters[0] = elem.Attributes["preambul-to"].Value;
            }
            if (elem.Attributes["postambul-to"] != null)
            {
                searchEmailDelimiters[1] = elem.Attributes["postambul-to"].Value;
            }

            if (elem.Attributes["preambul-cc"] != null)
            {
                searchEmailDelimiters[2] = elem.Attributes["preambul-cc"].Value;
            }
            if (elem.Attributes["postambul-cc"] != null)
            {
                searchEmailDelimiters[3] = elem.Attributes["postambul-cc"].Value;
            }

            if (elem.Attributes["preambul-bcc"] != null)
            {
                searchEmailDelimiters[4] = elem.Attributes["preambul-bcc"].Value;
            }
            if (elem.Attributes["postambul-bcc"] != null)
            {
                searchEmailDelimiters[5] = elem.Attributes["postambul-bcc"].Value;
            }



            // When this attribute is absent, the default useAllTo is kept.
            i = (int)SearchEMailUseAddresses.useAllTo;
            if (elem.Attributes["use-adresses"] != null)
            {
                s = elem.Attributes["use-adresses"].Value;
                // Unlike the absent case, a non-numeric value falls back to 0. Either number is
                // cast to SearchEMailUseAddresses as is.
                if (!int.TryParse(s, out i))
                {
                    i = 0;
                }
            }
            useAddresses = (SearchEMailUseAddresses)i;


            i = 0;
            if (elem.Attributes["ignore-first"] != null)
            {
                s = elem.Attributes["ignore-first"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 0;
                }
            }
            searchEmailIgnoreFirstAddresses = (i == 0) ? false : true;


            i = 0;
            if (elem.Attributes["ignore-first-num"] != null)
            {
                s = elem.Attributes["ignore-first-num"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 0;
                }
            }
            // Stored as parsed, so negative or large numbers pass through unchanged; only
            // non-numeric text becomes 0.
            searchEmailIgnoreFirstNumAddresses = i;
        }

        /// <summary>
        /// Reads the zip flag and the file and display-name lists. New entries are appended to the
        /// current list rather than replacing it, and LoadXml has emptied the list beforehand, so a
        /// single Attachments element yields just its own files.
        /// </summary>
        private void LoadXmlAttachments(System.Xml.XmlElement elem)
        {
            int i = 0;
            string s = "";


            if (elem.Attributes["zip"] != null)
            {
                s = elem.Attributes["zip"].Value;
                if (!int.TryParse(s, out i))
                {
                    i = 0;
                }
            }
            // Any non-zero number enables zipping. i starts at 0, so an absent attribute leaves it
            // off.
            zipAttachments = (i == 0) ? false : true;

            List<string> fileList = new List<string>();
            List<string> displayList = new List<string>();

            foreach (System.Xml.XmlElement childNode in elem.SelectNodes("*"))
            {
                if (childNode.Name.Equals("Files"))
                {
                    foreach (System.Xml.XmlAttribute att in childNode.Attributes)
                    {
                        // Any attribute whose upper-cased name contains ATT_ is taken, so "Att_1",
                        // "att_x" and "MyAtt_2" all count. The numeric suffix is not used for
                        // ordering; files are kept in the order their attributes appear.
                        string sname = att.Name.ToUpper();
                        if (sname.Contains("ATT_"))
                        {
                            fileList.Add(att.Value);
                        }
                    }

                }
                if (childNode.Name.Equals("DisplayNames"))
                {
                    foreach (System.Xml.XmlAttribute att in childNode.Attributes)
                    {
                        string sname = att.Name.ToUpper();
                        if (sname.Contains("ATT_"))
                        {
                            displayList.Add(att.Value);
                        }
                    }
                }
            }
            // Files and display names are paired by position, and the file list sets the count.
            // With three files and one display name, the second and third attachments get empty
            // display names, and surplus display names are dropped.
            for (i = 0; i < fileList.Count; i++)
            {
                string s2 = fileList[i];
                string sDisplay = "";
                if (i < displayList.Count)
                {
                    sDisplay = displayList[i];
                
                }
                EMailAttachment emailAttachment = new EMailAttachment(s2, sDisplay);

                if (emailAttachments == null)
                    emailAttachments = new List<EMailAttachment>();

                emailAttachments.Add(emailAttachment);
            }

        }


        /// <summary>
        /// Adds one attribute to elem. A null document or element does nothing, and any exception
        /// while creating or appending the attribute, such as from a name that is not valid XML, is
        /// swallowed so the rest of the output still gets written.
        /// </summary>
        private void AppendAttribute(System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement elem, string name, string value)
        {
            if (xmlDoc == null)
                return;
            if (elem == null)
                return;
            try
            {
                System.Xml.XmlAttribute attribute = xmlDoc.CreateAttribute(name);
                attribute.Value = value;
                elem.Attributes.Append(attribute);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends the delimiter after each item, then trims trailing delimiters: ["a", "b"] gives
        /// "a;b;" and then "a;b". TrimEnd removes every trailing delimiter, so ["a", ""] also gives
        /// "a". A null or empty list returns an empty string.
        /// </summary>
        private string GetWithDelimiters(List<string> list, char delimiter)
        {
            if (list == null)
                return "";
            if (list.Count == 0)
                return "";

            string sResult = "";
            foreach (string s in list)
            {
                sResult += s + delimiter;
            }
            sResult = sResult.TrimEnd(new char[] { delimiter });
            return sResult;
        }

        /// <summary>
        /// Builds the five setting elements from the current fields and appends them to node. When
        /// first is true, it also overwrites several fields on this object (engine, dialog,
        /// interactive and validation flags, body format and subject), and those changes outlast
        /// the call. The return value is the document root's outer XML, so node must be the root or
        /// lie under it for the new elements to appear.
        /// </summary>
        public string GetXML(bool first, System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement node)
        {
            if (xmlDoc == null)
                return "";

            if (node == null)
                return "";

            System.Xml.XmlElement elem = xmlDoc.CreateElement("EMailSettings");
            if (elem == null)
                return xmlDoc.DocumentElement.OuterXml;
            if (first)
                emailEngine = EMailEngine.ol;
            // The engine is written as its integer value, the form that LoadXmlEmailSettings casts
            // back.
            AppendAttribute(xmlDoc, elem, "engine", ((int)emailEngine).ToString());

            AppendAttribute(xmlDoc, elem, "smtp-server", smtpServer);
            AppendAttribute(xmlDoc, elem, "smtp-port", smtpPort);
            AppendAttribute(xmlDoc, elem, "smtp-address", smtpAddress);
            AppendAttribute(xmlDoc, elem, "smtp-user", smtpUser);
            AppendAttribute(xmlDoc, elem, "smtp-test", smtpTest);

            // A null password writes no attribute at all, and the loader then reads the missing
            // attribute as an empty password. A non-empty password is encrypted through crypt, the
            // same instance that decrypts it on load.
            if (smtpPassword != null)
            {
                AppendAttribute(xmlDoc, elem, "smtp-password", (smtpPassword.Length > 0) ? crypt.Crypt(smtpPassword) : "");
            }

            AppendAttribute(xmlDoc, elem, "smtp-ssl", ((smtpSsl) ? 1 : 0).ToString());

            AppendAttribute(xmlDoc, elem, "smtp-error-treat", ((int)smtpErrorTreat).ToString());
            AppendAttribute(xmlDoc, elem, "smtp-error-address", smtpErrorTreatAddress);

            // With first, the three interactive flags are forced on and stay on in the object.
            if (first)
            {
                bUseEMailEngineDialog = true;
                bSendInteractive = true;
                bUseEMailValidation = true;

            }
            AppendAttribute(xmlDoc, elem, "use-original-dialog", ((bUseEMailEngineDialog) ? 1 : 0).ToString());
            AppendAttribute(xmlDoc, elem, "launch-interactive", ((bSendInteractive) ? 1 : 0).ToString());
            AppendAttribute(xmlDoc, elem, "use-email-validation", ((bUseEMailValidation) ? 1 : 0).ToString());
            AppendAttribute(xmlDoc, elem, "use-alternate-api", ((bUseAlternateAPI) ? 1 : 0).ToString());

            AppendAttribute(xmlDoc, elem, "lotus-server", lotusServerName);
            AppendAttribute(xmlDoc, elem, "lotus-database-file", lotusDatabaseFile);

            if (lotusPassword != null)
            {
                AppendAttribute(xmlDoc, elem, "lotus-password", (lotusPassword.Length > 0) ? crypt.Crypt(lotusPassword) : "");
            }
            System.Xml.XmlElement elemMessage = xmlDoc.CreateElement("Message");
            if (first)
            { 
                bodyFormat = BodyFormat.html;
            }
            // With the mapi engine the body format becomes text, in the field as well as in the
            // output. This never applies when first is true, because first has just set the engine
            // to ol.
            if (emailEngine == EMailEngine.mapi)
                bodyFormat = BodyFormat.text;
            AppendAttribute(xmlDoc, elemMessage, "body", (bodyFormat == BodyFormat.html) ? "html" : "plain");
            // Only the plain-text body is written; the HTML body has no attribute.
            AppendAttribute(xmlDoc, elemMessage, "bodyText", bodyTextContent);

            AppendAttribute(xmlDoc, elemMessage, "search-subject", ((searchSubject) ? 1 : 0).ToString());
            // bDefined records whether the delimiter array had a usable length. A null array, or
            // any length other than 1 or 2, falls through to two empty attributes, so both
            // attributes are always present.
            bool bDefined = false;
            if (searchSubjectDelimiters != null)
            {
                if (searchSubjectDelimiters.Length == 2)
                {
                    AppendAttribute(xmlDoc, elemMessage, "preambul-subject", searchSubjectDelimiters[0]);
                    AppendAttribute(xmlDoc, elemMessage, "postambul-subject", searchSubjectDelimiters[1]);
                    bDefined = true;
                }
                if (searchSubjectDelimiters.Length == 1)
                {
                    AppendAttribute(xmlDoc, elemMessage, "preambul-subject", searchSubjectDelimiters[0]);
                    AppendAttribute(xmlDoc, elemMessage, "postambul-subject", searchSubjectDelimiters[0]);
                    bDefined = true;
                }
            }
            if (!bDefined)
            {
                AppendAttribute(xmlDoc, elemMessage, "preambul-subject", "");
                AppendAttribute(xmlDoc, elemMessage, "postambul-subject", "");
            }

            AppendAttribute(xmlDoc, elemMessage, "search-subject-only-first-page", ((searchSubjectOnlyFirstPage) ? 1 : 0).ToString());

            // With first, the subject becomes the placeholder "%SUBJECT%" on the object as well as
            // in the output.
            if (first)
                subject = "%SUBJECT%";

            AppendAttribute(xmlDoc, elemMessage, "subject", subject);

            System.Xml.XmlElement elemRecipients = xmlDoc.CreateElement("Recipients");

            // Recipients are joined by ';', the separator LoadXmlRecipients splits on, so a round
            // trip keeps the addresses but drops empty entries.
            AppendAttribute(xmlDoc, elemRecipients, "to", GetWithDelimiters(to, ';'));
            AppendAttribute(xmlDoc, elemRecipients, "cc", GetWithDelimiters(cc, ';'));
            AppendAttribute(xmlDoc, elemRecipients, "bcc", GetWithDelimiters(bcc, ';'));


            AppendAttribute(xmlDoc, elemRecipients, "search-emails", ((searchEmail) ? 1 : 0).ToString());
            AppendAttribute(xmlDoc, elemRecipients, "search-only-first-page", ((searchEmailOnlyFirstPage) ? 1 : 0).ToString());
            // Only as many delimiter attributes are written as the array has entries. With a
            // length of 2, only the to pair appears, and the loader fills the cc and bcc slots
            // with empty strings.
            if (searchEmailDelimiters != null)
            {
                int count = searchEmailDelimiters.Length;
                if (count >= 1)
                    AppendAttribute(xmlDoc, elemRecipients, "preambul-to", searchEmailDelimiters[0]);
                if (count >= 2)
                    AppendAttribute(xmlDoc, elemRecipients, "postambul-to", searchEmailDelimiters[1]);
                if (count >= 3)
                    AppendAttribute(xmlDoc, elemRecipients, "preambul-cc", searchEmailDelimiters[2]);
                if (count >= 4)
                    AppendAttribute(xmlDoc, elemRecipients, "postambul-cc", searchEmailDelimiters[3]);
                if (count >= 5)
                    AppendAttribute(xmlDoc, elemRecipients, "preambul-bcc", searchEmailDelimiters[4]);
                if (count >= 6)
                    AppendAttribute(xmlDoc, elemRecipients, "postambul-bcc", searchEmailDelimiters[5]);
            }
            else
            {
                AppendAttribute(xmlDoc, elemRecipients, "preambul-to", "");
                AppendAttribute(xmlDoc, elemRecipients, "postambul-to", "");
                AppendAttribute(xmlDoc, elemRecipients, "preambul-cc", "");
                AppendAttribute(xmlDoc, elemRecipients, "postambul-cc", "");
                AppendAttribute(xmlDoc, elemRecipients, "preambul-bcc", "");
                AppendAttribute(xmlDoc, elemRecipients, "postambul-bcc", "");
            }
            AppendAttribute(xmlDoc, elemRecipients, "use-adresses", ((int)useAddresses).ToString());
            AppendAttribute(xmlDoc, elemRecipients, "ignore-first", ((searchEmailIgnoreFirstAddresses) ? 1 : 0).ToString());
            AppendAttribute(xmlDoc, elemRecipients, "ignore-first-num", searchEmailIgnoreFirstNumAddresses.ToString());

            System.Xml.XmlElement elemAttachments = xmlDoc.CreateElement("Attachments");
            AppendAttribute(xmlDoc, elemAttachments, "zip", ((zipAttachments) ? 1 : 0).ToString());
            // Files and DisplayNames are emitted only for a non-null list. An empty list still
            // produces both elements, just without attributes.
            if (emailAttachments != null)
            {
                System.Xml.XmlElement elemFiles = xmlDoc.CreateElement("Files");
                System.Xml.XmlElement elemDisplays = xmlDoc.CreateElement("DisplayNames");
                // Attributes are numbered from Att_1 and written in list order, the order
                // LoadXmlAttachments reads them back in, so each file stays paired with its
                // display name after a round trip.
                int i = 1;
                foreach (EMailAttachment emailAttachment in emailAttachments)
                {
                    if (emailAttachment.FilePath == null)
                    {
                        AppendAttribute(xmlDoc, elemFiles, "Att_" + i.ToString(), "");
                    }
                    else
                    {
                        AppendAttribute(xmlDoc, elemFiles, "Att_" + i.ToString(), emailAttachment.FilePath);
                    }
                    if (emailAttachment.Display == null)
                    {
                        AppendAttribute(xmlDoc, elemDisplays, "Att_" + i.ToString(), "");
                    }
                    else
                    {
                        AppendAttribute(xmlDoc, elemDisplays, "Att_" + i.ToString(), emailAttachment.Display);
                    }
                    i++;
                }
                elemAttachments.AppendChild(elemFiles);
                elemAttachments.AppendChild(elemDisplays);
            }


            System.Xml.XmlElement elemSearchAttachments = xmlDoc.CreateElement("SearchAttachments");

            // These flags are written as "1" or "0", matching the 1-only rule in
            // LoadXmlSearchAttachments.
            AppendAttribute(xmlDoc, elemSearchAttachments, "search_atts", (searchAtts) ? "1" : "0");
            AppendAttribute(xmlDoc, elemSearchAttachments, "search_atts_begin", searchAttsBegin);
            AppendAttribute(xmlDoc, elemSearchAttachments, "search_atts_end", searchAttsEnd);
            AppendAttribute(xmlDoc, elemSearchAttachments, "search_atts_default_folder", searchAttsDefaultFolder);
            AppendAttribute(xmlDoc, elemSearchAttachments, "search_atts_no_complete_path", (SearchAttsNoCompletePath) ? "1" : "0");


            // The sections are appended in this order, which the loader does not depend on.
            node.AppendChild(elemRecipients);
            node.AppendChild(elem);
            node.AppendChild(elemMessage);
            node.AppendChild(elemAttachments);
            node.AppendChild(elemSearchAttachments);

            return xmlDoc.DocumentElement.OuterXml;
        }

        /// <summary>
        /// Creates a new document with an EMail root and fills it through the other overload. Any
        /// exception while building the output is swallowed and an empty string is returned, though
        /// with first set, field changes made before the exception remain.
        /// </summary>
        public string GetXML(bool first)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.LoadXml("<EMail> </EMail>");
            System.Xml.XmlElement node = null;
            try
            {
                node = xmlDoc.DocumentElement;
            }
            catch
            {
                return "";
            }

            string r = "";
            try
            {
                r = GetXML(first, xmlDoc, node);
            }
            catch
            {
            }
            return r;
        }


        /// <summary>
        /// Encrypts with a new Crypting instance rather than the crypt field. Null stays null, and
        /// a blank or whitespace-only password becomes an empty string instead of being encrypted,
        /// so "   " yields "".
        /// </summary>
        protected string EncryptPassword(string password)
        {
            if (password == null)
                return null;
            if (password.Trim().Length == 0)
                return "";
            Crypting crypter = new Crypting();
            return crypter.Crypt(password);
        }

        /// <summary>
        /// Mirrors EncryptPassword: null stays null, blank text becomes empty, and anything else is
        /// decrypted by a new Crypting. Unlike in the XML loader, exceptions from Decrypt are not
        /// caught here.
        /// </summary>
        protected string Decrypt(string password)
        {
            if (password == null)
                return null;
            if (password.Trim().Length == 0)
                return "";
            Crypting crypter = new Crypting();
            return crypter.Decrypt(password);
        }

        //Object Redemption Session
        public Redemption.RDOSession RedemptionSession
        {
            // Assigning a session makes CanSendOL return true, which changes the engine that
            // LoadXmlEmailSettings picks when the engine attribute is missing or not a number.
            get
            {
                return this.redemptionSession;
            }
            set
            {
                redemptionSession = value;
            }
        }

        //Object Outlook Application
        public Microsoft.Office.Interop.Outlook.Application OutlookApplication
        {
            get
            {
                return this.outlookApplication;
            }
            set
            {
                outlookApplication = value;
            }
        }



        /// <summary>
        /// Field initializers give a new instance its defaults before any load, and
        /// SetDefaultValues repeats most of them so that a reload resets the same fields.
        /// </summary>
        private EMailEngine emailEngine = EMailEngine.ol;

        private string smtpServer = "";
        private string smtpPort = "25";
        private string smtpAddress = "";
        private string smtpUser = "";
        private string smtpTest = "";
        private string smtpPassword = "";
        private bool smtpSsl = false;


        private SmtpErrorTreat smtpErrorTreat = SmtpErrorTreat.display;
        private string smtpErrorTreatAddress = "";
        private string smtpEmbeddImages = "no";



        private bool bUseEMailEngineDialog = true;
        private bool bUseEMailValidation = true;
        private bool bUseAlternateAPI = false;
        private bool bSendInteractive = true;


        private string lotusServerName = "";
        private string lotusDatabaseFile = "";
        private string lotusPassword = "";


        private BodyFormat bodyFormat = BodyFormat.text;
        private string bodyTextContent = "";
        /// <summary>
        /// Only instances that never load keep this skeleton as their HTML body, because
        /// SetDefaultValues clears it.
        /// </summary>
        private string bodyHtmlContent = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\"><html><head><meta content=\"text/html;charset=unicode\" http-equiv=\"Content-Type\"/></head><body style=\"font-family:Calibri\"></body></html>";

        private static Variables variables = new Variables(new Dictionary<string, string>());

        private string subject = "";


        private List<string> to = new List<string>();
        private List<string> cc = new List<string>();
        private List<string> bcc = new List<string>();

        private bool searchEmail = false;
        /// <summary>
        /// Null until the first read or load; the property getter and LoadXmlRecipients replace it
        /// with six empty strings.
        /// </summary>
        private string[] searchEmailDelimiters = null;
        private SearchEMailUseAddresses useAddresses = SearchEMailUseAddresses.useAllTo;

        private bool searchEmailOnlyFirstPage = false;
        private bool searchSubjectOnlyFirstPage = false;
        private bool searchEmailIgnoreFirstAddresses = false;
        private int searchEmailIgnoreFirstNumAddresses = 0;

        private bool searchSubject = false;
        private string[] searchSubjectDelimiters = null;

        private bool zipAttachments = false;
        private List<EMailAttachment> emailAttachments = new List<EMailAttachment>();



        private bool searchAtts = false;
        private string searchAttsBegin = "$AB$";
        private string searchAttsEnd = "$AE$";
        private string searchAttsDefaultFolder = "";
        private bool searchAttsNoCompletePath = false;

        private List<string> menuVariables = new List<string>();


        /// <summary>
        /// Used by both the section loader and GetXML for the SMTP and Lotus passwords.
        /// EncryptPassword and Decrypt create their own instances instead.
        /// </summary>
        private Crypting crypt = new Crypting();

        //Objetcs Session redemption Outlook

        private Redemption.RDOSession redemptionSession = null;
        private Microsoft.Office.Interop.Outlook.Application outlookApplication = null;
    }
}
