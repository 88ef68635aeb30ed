using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Globalization;


namespace TaldaZa
{
    /// <summary>
    /// Contains all needed informations to send an e-mail.
    /// </summary>
    public class SendEMailOptions
    {

        # region "Variables"
        /// <summary>
        /// E-mail template options.
        /// </summary>
        private EMailOptions emailTemplateOptions = null;
        /// <summary>
        /// To addresses.
        /// </summary>
        private List<string> to = new List<string>();
        /// <summary>
        /// Cc addresses.
        /// </summary>
        private List<string> cc = new List<string>();
        /// <summary>
        /// Bcc addresses.
        /// </summary>
        private List<string> bcc = new List<string>();
        /// <summary>
        /// Subject for e-mail.
        /// </summary>
        private string subject = "";
        /// <summary>
        /// Body format.
        /// </summary>
        private BodyFormat bodyFormat = BodyFormat.text;
        /// <summary>
        /// Body (html) for e-mail.
        /// </summary>
        private string bodyHtml = "";
        /// <summary>
        /// Body (txt) for e-mail.
        /// </summary>
        private string bodyText = "";
        /// <summary>
        /// Zip file name.
        /// </summary>
        private string zipName = "";
        /// <summary>
        /// Zip file path.
        /// </summary>
        private string zipPath = "";
        /// <summary>
        /// Zip file description.
        /// </summary>
        private string zipDescription = "";
        /// <summary>
        /// Searched subject.
        /// </summary>
        private string searchedSubject = "";
        /// <summary>
        /// From searched attachments the searched TO.
        /// </summary>
        private List<string> searchedTO = new List<string>();
        /// <summary>
        /// From searched attachments the searched CC.
        /// </summary>
        private List<string> searchedCC = new List<string>();
        /// <summary>
        /// From searched attachments the searched BCC.
        /// </summary>
        private List<string> searchedBCC = new List<string>();
        /// <summary>
        /// Additional attachments.
        /// </summary>
        private List<EMailAttachment> additionalAttachments = null;
        /// <summary>
        /// Searched attachments.
        /// </summary>
        private List<EMailAttachment> searchedAttachments = null;
        /// <summary>
        /// All e-mail attachments.
        /// </summary>
        private List<EMailAttachment> eMailAttachments = null;
        /// <summary>
        /// Instance for searching addresses in pdf files.
        /// </summary>
        private FromFilesAddresses fFilesAddrs = null;
        /// <summary>
        /// Application Title.
        /// </summary>
        private string appTitle = "";
        /// <summary>
        /// Application Version.
        /// </summary>
        private string appVersion = "";
        /// <summary>
        /// Session and application are handed to the template options on every PrepareOptions call,
        /// so set them before calling it.
        /// </summary>
        private Redemption.RDOSession redemptionSession;
        private Microsoft.Office.Interop.Outlook.Application outlookApplication;
        #endregion

        #region "Properties"
        /// <summary>
        /// Email Template Options.
        /// </summary>
        public EMailOptions EMailTemplateOptions
        {
            get { return emailTemplateOptions; }
            set { emailTemplateOptions = value; }
        }

        /// <summary>
        /// List of e-mail adressess in TO part.
        /// </summary>
        public string[] EMailTO
        {
            // The getter returns a copy, so editing the returned array never changes the stored
            // list. Null is kept as null rather than turned into an empty array.
            get { if(to != null) return to.ToArray(); return null; }
            set { if (value != null) { to = new List<string>(value); } else { to = null; } }
        }
        /// <summary>
        /// List of e-mail adressess in CC part.
        /// </summary>
        public string[] EMailCC
        {
            get { if(cc != null) return cc.ToArray(); return null; }
            set { if (value != null) { cc = new List<string>(value); } else { cc = null; } }
        }
        /// <summary>
        /// List of e-mail adressess in BCC part.
        /// </summary>
        public string[] EMailBCC
        {
            get { if(bcc != null) return bcc.ToArray(); return null; }
            set { if (value != null) { bcc = new List<string>(value); } else { bcc = null; } }
        }
        /// <summary>
        /// E-mail subject.
        /// </summary>
        public string EMailSubject
        {
            get { return subject; }
            set { subject = value; }
        }
        /// <summary>
        /// E-mail body format.
        /// </summary>
        public BodyFormat EMailBodyFormat
        {
            get { return bodyFormat; }
            set { bodyFormat = value; }
        }
        /// <summary>
        /// E-mail body html.
        /// </summary>
        public string EMailBodyHtml
        {
            get { return bodyHtml; }
            set { bodyHtml = value; }
        }
        /// <summary>
        /// E-mail body.
        /// </summary>
        public string EMailBodyText
        {
            get { return bodyText; }
            set { bodyText = value; }
        }
        /// <summary>
        /// Name of the zip file.
        /// </summary>
        public string ZipName
        {
            get { return zipName; }
            set { zipName = value; }
        }
        /// <summary>
        /// Path for the zip file that contains all EMail Attchments.
        /// </summary>
        public string ZipPath
        {
            get { return zipPath; }
            set { zipPath = value; }
        }
        /// <summary>
        /// Zip File Description
        /// </summary>
        public string ZipDescription
        {
            get { return zipDescription; }
            set { zipDescription = value; }
        }
        /// <summary>
        /// Searched subject.
        /// </summary>
        public string SearchedSubject
        {
            get { return searchedSubject; }
        }

        /// <summary>
        /// Searched extracted TO addresses.
        /// </summary>
        public string[] SearchedTO
        {
            get { if(searchedTO != null) return searchedTO.ToArray(); return null; }
        }
        /// <summary>
        /// Searched extracted CC adddesses.
        /// </summary>
        public string[] SearchedCC
        {
            get { if(searchedCC != null) return searchedCC.ToArray(); return null; }
        }
        /// <summary>
        /// Searched extracted BCC addresses.
        /// </summary>
        public string[] SearchedBCC
        {
            get { if(searchedBCC != null) return searchedBCC.ToArray(); return null; }
        }
        /// <summary>
        /// Additional attachments.
        /// </summary>
        public EMailAttachment[] AdditionalAttachments
        {
            // Unlike the searched and combined lists, a null list reads back as an empty array,
            // and assigning null stores an empty list.
            get { if (additionalAttachments != null) { return additionalAttachments.ToArray(); } else { return new List<EMailAttachment>().ToArray(); } }
            set { if (value == null) { additionalAttachments = new List<EMailAttachment>(); } else { additionalAttachments = new List<EMailAttachment>(value); } }
        }
        /// <summary>
        /// Searched attachments.
        /// </summary>
        public EMailAttachment[] SearchedAttachments
        {
            get { if (searchedAttachments != null) { return searchedAttachments.ToArray(); } else { return null; } }
            set { if (value == null) { searchedAttachments = null; } else { searchedAttachments = new List<EMailAttachment>(value); } }
        }
        /// <summary>
        /// All EMail Attachments.
        /// </summary>
        public EMailAttachment[] EMailAttachments
        {
            get { if (eMailAttachments != null) { return eMailAttachments.ToArray(); } else { return null; } }
            set { if (value == null) { eMailAttachments = null; } else { eMailAttachments = new List<EMailAttachment>(value); } }
        }
        #endregion


        #region "Funciones"

        /// <summary>
        /// Get the name of the first attachment in the attachment list.
        /// </summary>
        /// <param name="attachments">List of attachments.</param>
        /// <returns>Name of the first attachment.</returns>
        private string GetAttName(List<EMailAttachment> attachments)
        {
            if (attachments == null) return "";
            if (attachments.Count == 0) return "";
            
            return attachments[0].Display;
        }

        /// <summary>
        /// Verify if the e-mail subject needs to be extracted from a pdf file.
        /// If so, then extracts it.
        /// </summary>
        /// <param name="attachments">List of attachments where to search for the subject.</param>
        /// <returns>Sujected searched on attachments.</returns>
        private string GetSearchedSubject(List<EMailAttachment> attachments)
        {
            // This needs emailTemplateOptions to be non-null; PrepareOptions creates it before
            // calling here.
            if (!emailTemplateOptions.SearchSubject) return "";
            if (emailTemplateOptions.SearchSubjectDelimiters == null) return "";
            if (attachments == null) return "";
            //try force decimal point in region proper
            CultureInfo saveCultureInfo = Thread.CurrentThread.CurrentCulture;
            CultureInfo saveUICultureInfo = Thread.CurrentThread.CurrentUICulture;
            // The thread culture is switched to en-US while PDFs are read and restored afterwards.
            // An exception thrown between the switch and the restore would leave en-US in place.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
            List<string> debugInfo = new List<string>();
            string result = "";
            foreach (EMailAttachment item in attachments)
            {
                string ext = Path.GetExtension(item.FilePath).ToLower();

                if (ext == ".zip")
                {
                    string subject = GetSubjectFromZipFile(item.FilePath);
                    // A result that is just ";" counts as no subject. Results from several
                    // attachments are joined with no separator.
                    if (subject.Length > 0)
                        if (subject.ToLower() != ";")
                        {
                            result = result + subject;
                        }
                }
                else
                    if (ext == ".pdf")
                    {
                        string subject = GetSubjectFromFile(item.FilePath);
                        if (subject.Length > 0)
                            if (subject.ToLower() != ";")
                            {
                                result = result + subject;
                            }
                    }
            }
            Thread.CurrentThread.CurrentCulture = saveCultureInfo;
            Thread.CurrentThread.CurrentUICulture = saveUICultureInfo;
            return result;
        }
        /// <summary>
        /// Create a new zip file only if there are more than 1 item on the list.
        /// </summary>
        /// <param name="files">File list.</param>
        /// <returns>path of the zip file</returns>
        internal string GetZipNew(List<EMailAttachment> files, bool createZip)
        {
            // The default zip path and name are filled in even when zipping is off or createZip is
            // false, because ReplaceTemplates and PrepareOptions read zipName and zipPath
            // afterwards.
            if (files == null) return "";
            if (files.Count == 0) return "";

            if (zipPath == null) zipPath = "";
            if (zipName == null) zipName = "";

            if (zipPath == "")
            {
                // With no path given, the zip takes the first attachment's base name in the temp
                // folder. For example, C:\in\Order.pdf becomes %TEMP%\Order.zip.
                zipPath =  Path.GetTempPath() + Path.GetFileNameWithoutExtension(files[0].FilePath) + ".zip";
            }
            if (zipName == "")
            {
                zipName = Path.GetFileName(zipPath);
            }
            
            // Verify if we need to zip or we just use the first attachment
            if (!emailTemplateOptions.ZipAttachments) return "";
            if(!createZip) return "";

            // An old zip is deleted first. If the delete fails, File.Create still truncates the
            // file, or throws if the file is locked.
            if (File.Exists(zipPath))
            {
                try
                {
                    File.Delete(zipPath);
                }
                catch { }
            }

            FileStream zipFile = File.Create(zipPath);
            if (zipDescription == null) zipDescription = "";
            if (zipDescription == "") zipDescription = "Generated by RENVOBEXMail";
            using (ZipStorer zip = ZipStorer.Create(zipFile, zipDescription))
            {
                if (zip == null) return "";

                zip.EncodeUTF8 = true;
                foreach (EMailAttachment item in files)
                {
                    try
                    {
                        // The Display name is used both as the entry name and as its comment. A
                        // file that fails to add makes the result empty, so the files are kept.
                        zip.AddFile(ZipStorer.Compression.Deflate, item.FilePath, item.Display, item.Display);
                    }
                    catch { return ""; }
                }
            }
            return zipPath;
        }

        private string GetSubject(string source, string preambul, string postambul)
        {
            // Both delimiters must be non-empty. Because of this check, the else branch that would
            // run to the end of the text is never reached.
            if (preambul.Length == 0 || postambul.Length == 0)
            {
                return "";
            }

            string result = "";
            int index = 0;
            while (true)
            {
                index = source.IndexOf(preambul, index);
                if (index < 0)
                {
                    break;
                }
                int endi = -1;
                if (postambul.Length != 0)
                {
                    // The search for the end delimiter starts right after the start delimiter,
                    // so an empty value ends at its own end delimiter.
                    endi = source.IndexOf(postambul, index + preambul.Length);
                    if (endi < 0) break;
                }
                else
                {
                    endi = source.Length;
                }
                // Each match is added with a leading space. For example, "S:abc;" with delimiters
                // "S:" and ";" gives " abc".
                string subjectval = source.Substring(index + preambul.Length, endi - index - preambul.Length);
                result += " " + subjectval;
                index = endi + postambul.Length;
                // The loop stops once there is not enough text left for another start and end
                // delimiter pair.
                if (index >= source.Length - preambul.Length - postambul.Length) break;
            }

            // "\r\n" is replaced before the single characters so each line break becomes one
            // space, not two.
            result = result.Replace("\r\n", " ");
            result = result.Replace("\r", " ");
            result = result.Replace("\n", " ");
            result = result.Replace("\t", " ");

            return result;
        }
        private string GetSubjectFromZipFile(string path)
        {
            if (path == null) return "";
            if (!File.Exists(path)) return "";
            string result = "";
            List<ZipStorer.ZipFileEntry> dirList;
            using (ZipStorer zipStor = ZipStorer.Open(path, FileAccess.Read))
            {
                if (zipStor == null) return "";
                dirList = zipStor.ReadCentralDir();
                foreach (ZipStorer.ZipFileEntry item in dirList)
                {
                    string ext = Path.GetExtension(item.FilenameInZip).ToLower();
                    if (ext == ".pdf")
                    {
                        //Extraer a Temporal
                        string tempFolder = Path.GetFullPath(Path.GetTempPath());
                        // ".pdf" is appended to the entry name, so "a.pdf" is extracted as
                        // "a.pdf.pdf" in the temp folder.
                        string tempFileName = Path.GetFullPath(Path.Combine(tempFolder, item.FilenameInZip + ".pdf"));
                        // Entries whose path resolves outside the temp folder, for example through
                        // "..\", are skipped without being extracted.
                        if (!IsInsideFolder(tempFileName, tempFolder)) continue;
                        if (zipStor.ExtractFile(item, tempFileName))
                        {
                            string subject = GetSubjectFromFile(tempFileName);
                            try { File.Delete(tempFileName); } catch { }
                            if (subject.Length > 0)
                                if (subject.ToLower() != ";")
                                {
                                    result = result + subject;
                                }
                        }
                    }
                }
            }

            return result;
        }
        private static bool IsInsideFolder(string fullPath, string folder)
        {
            string baseFolder = folder;
            // A trailing separator is added so that "C:\Temp" does not also match "C:\Temp2\x".
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseFolder.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                baseFolder += Path.DirectorySeparatorChar;
            }
            return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }
        private string GetSubjectFromFile(string path)
        {
            string result = "";
            try
            {
                using (Vintasoft.Imaging.Pdf.PdfDocument doc = new Vintasoft.Imaging.Pdf.PdfDocument(path))
                {
                    if (doc.Pages.Count > 0)
                    {
                        int i = 0;
                        foreach (Vintasoft.Imaging.Pdf.Tree.PdfPage page in doc.Pages)
                        {
                            // Only page 0 is read when SearchSubjectOnlyFirstPage is set.
                            if (emailTemplateOptions.SearchSubjectOnlyFirstPage)
                            {
                                if (i > 0)
                                {
                                    break;
                                }
                            }
                            string text = "";
                            try
                            {
                                text = page.TextRegion.TextContent;
                            }
                            catch { }

                            // An empty or unreadable page adds nothing; the pages after it are
                            // still read.
                            if (text == null) text = "";
                            if (text == "") { i++; continue; }
                            if (emailTemplateOptions.SearchSubjectDelimiters != null)
                            {
                                if (emailTemplateOptions.SearchSubjectDelimiters.Length == 2)
                                {
                                    if (emailTemplateOptions.SearchSubjectDelimiters[0].Length > 0 &&
                                        emailTemplateOptions.SearchSubjectDelimiters[1].Length > 0)
                                    {
                                        string subject = GetSubject(text, emailTemplateOptions.SearchSubjectDelimiters[0], emailTemplateOptions.SearchSubjectDelimiters[1]);
                                        result = result + subject;
                                    }
                                }
                            }

                            i++;
                        }
                    }
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Search for addesses in pdf files and add to the lists of addresses.
        /// </summary>
        /// <param name="files">List of pdf files.</param>
        private void ExtractAdressesFromFiles(List<EMailAttachment> files)
        {
            if (files == null) return;
            if (files.Count == 0) return;
            fFilesAddrs = new FromFilesAddresses();
            fFilesAddrs.SetDelims(emailTemplateOptions.SearchEMailDelimiters);
            fFilesAddrs.searchOnlyFirstPage = emailTemplateOptions.SearchEmailOnlyFirstPage;
            fFilesAddrs.ignoreFirstNum = emailTemplateOptions.SearchEmailIgnoreFirstNumAddresses;
            fFilesAddrs.ignoreFirst = emailTemplateOptions.SearchEmailIgnoreFirstAddresses;
            fFilesAddrs.useAdresses = emailTemplateOptions.SearchEmailUseAddresses;
            fFilesAddrs.AddFiles(files);
            fFilesAddrs.GetAddresses(emailTemplateOptions.UseEMailValidation);
            
            // Found addresses go both into the searched lists and into the live recipient lists.
            // Duplicates are removed without regard to case.
            AddAddressesToList(fFilesAddrs.TOs, ref searchedTO);
            AddAddressesToList(fFilesAddrs.TOs, ref to);

            AddAddressesToList(fFilesAddrs.CCs, ref searchedCC);
            AddAddressesToList(fFilesAddrs.CCs, ref cc);

            AddAddressesToList(fFilesAddrs.BCCs, ref searchedBCC);
            AddAddressesToList(fFilesAddrs.BCCs, ref bcc);
        }
        /// <summary>
        /// Verify if address is already on list.
        /// </summary>
        /// <param name="address">Address.</param>
        /// <param name="addresses">List of addresses.</param>
        /// <returns>True when address is in list of addresses.</returns>
        private bool VerifyIs(string address, List<string> addresses)
        {
            // Empty addresses count as already present, so they are never added.
            if (address.Length == 0) return true;
            foreach (string cad in addresses)
            {
                if (cad.ToLower() == address.ToLower()) return true;
            }
            return false;
        }
        /// <summary>
        /// Add addresses to a list.
        /// </summary>
        /// <param name="source">Source addresses list.</param>
        /// <param name="dest">Distino addresses list.</param>
        private void AddAddressesToList(List<string> source, ref List<string> dest)
        {
            if (dest == null)
            {
                dest = new List<string>();
            }
            if (source == null) return;
            if (source.Count == 0) return;
            foreach (string cad in source)
            {
                if (!VerifyIs(cad, dest))
                {
                    dest.Add(cad);
                }
            }
        }
        /// <summary>
        /// Get a list of attachments.
        /// </summary>
        /// <param name="files">Attachments.</param>
        /// <returns>List of attachments.</returns>
        private string GetAttNames(List<EMailAttachment> files)
        {
            if (files == null) return "";
            if (files.Count == 0) return "";
            string result = "";
            foreach (EMailAttachment item in files)
            {
                string filename = item.Display;
                if (result.Length == 0)
                {
                    result = filename;
                }
                else
                {
                    result += ";" + filename;
                }

            }
            return result;

        }
        private string GetAttNamesNoExt(List<EMailAttachment> files)
        {
            if (files == null) return "";
            if (files.Count == 0) return "";
            string result = "";
            foreach (EMailAttachment item in files)
            {
                // This uses the FilePath base name, while GetAttNames uses Display, so the two
                // lists can name files differently.
                string filename = Path.GetFileNameWithoutExtension(item.FilePath);
                if (result.Length == 0)
                {
                    result = filename;
                }
                else
                {
                    result += ";" + filename;
                }

            }
            return result;

        }
        /// <summary>
        /// Replace templates with actual values.
        /// </summary>
        /// <param name="withTempl"></param>
        /// <returns>Text that contains templates.</returns>
        internal string ReplaceTemplates(List<EMailAttachment> files, string withTempl, bool enableDirFileChars, bool replaceATT, string subjectSearched, bool isSubject)
        {
            if (withTempl == null) return "";
            if (withTempl.Length == 0) return withTempl;
            string result = withTempl;
            // Variables
            string date = DateTime.Now.ToString("yyyy/MM/dd");
            string time = DateTime.Now.ToString("HH:mm:ss");
            string wsName = Environment.MachineName;
            string userName = Environment.UserName;
            result = result.Replace("%DATE%", date);
            result = result.Replace("%TIME%", time);
            result = result.Replace("%WSNAME%", Environment.MachineName);
            result = result.Replace("%USERNAME%", Environment.UserName);
            // Path-illegal characters are replaced only in the template text and built-in values.
            // Attachment names and the subject substituted later keep them.
            if (!enableDirFileChars)
            {
                result = result.Replace('\\', '_');
                result = result.Replace('/', '_');
                result = result.Replace('*', '_');
                result = result.Replace('?', '_');
                result = result.Replace('<', '_');
                result = result.Replace('>', '_');
                result = result.Replace('|', '_');
                result = result.Replace(':', '_');
            }

            // ATT
            string attName = "";
            string attNameNoExt = "";
            if (emailTemplateOptions.ZipAttachments)
            {
                // Zip files
                if (ZipName != null && zipName != "")
                {
                    attName = zipName;
                    attNameNoExt = Path.GetFileNameWithoutExtension(zipName);
                }
                else
                {
                    attName = GetAttNames(files);
                    attNameNoExt = GetAttNamesNoExt(files);
                }
            }
            else
            {
                if (files != null)
                {
                    attName = GetAttNames(files);
                    attNameNoExt = GetAttNamesNoExt(files);
                }
            }
            if (replaceATT)
            {
                result = result.Replace("%ATTNAME%", attName);
                result = result.Replace("%ATTNAME_NOEXT%", attNameNoExt);
                int count = 0;
                if (files != null) count = files.Count;
                // A zero count is replaced with an empty string, not "0".
                result = result.Replace("%ATTCOUNT%", (count > 0)?(count.ToString()):(""));
            }
            // SUBJECT
            if (emailTemplateOptions.SearchSubject)
            {
                result = result.Replace("%SUBJECT%", subjectSearched);
            }
            else
            {
                // When subject search is off, %SUBJECT% in the subject itself becomes empty, while
                // in the bodies it becomes the subject already built. Because of this, the subject
                // must be built before the bodies.
                if (isSubject)
                {
                    result = result.Replace("%SUBJECT%", ""); //empty subject substituido
                }
                else
                { 
                    result = result.Replace("%SUBJECT%", subject);
                    result = result.Replace("%SUBJECT%", ""); //No empty subject
                }
            }

            if (EMailOptions.Variables.AdditionalVariables != null)
            {
                // Only entries flagged as additional are replaced. Built-in placeholders are
                // handled above.
                foreach (Variable item in EMailOptions.Variables.AdditionalVariables)
                {                    
                    if (item.additional)
                    {
                        result = result.Replace(item.text, item.value);
                    }
                }
            }

            return result;  
        }
        #endregion

        public string ApplicationTitle
        {
            get { return appTitle; }
            set { appTitle = value; }
        }
        public string ApplicationVersion
        {
            get { return appVersion; }
            set { appVersion = value; }
        }

        internal void debugProg(string fn)
        {
        }

        /// <summary>
        /// Prepare and replace all needed variables.
        /// </summary>
        public void PrepareOptions()
        {
            debugProg("PrepareOptions - IN");

            if (emailTemplateOptions == null)
            {
                emailTemplateOptions = new EMailOptions();
            }
            emailTemplateOptions.RedemptionSession = this.redemptionSession;
            emailTemplateOptions.OutlookApplication = this.outlookApplication;
            // Recipient lists are rebuilt from the template, which discards values set earlier
            // through EMailTO, EMailCC or EMailBCC, and addresses searched by an earlier call.
            searchedTO = new List<string>();
            searchedCC = new List<string>();
            searchedBCC = new List<string>();
            if (emailTemplateOptions.TO == null)
            {
                to = new List<string>();
            }
            else
            {
                to = new List<string>(emailTemplateOptions.TO);
            }


            if (emailTemplateOptions.CC == null)
            {
                cc = new List<string>();
            }
            else
            {
                cc = new List<string>(emailTemplateOptions.CC);
            }


            if (emailTemplateOptions.BCC == null)
            {
                bcc = new List<string>();
            }
            else
            {
                bcc = new List<string>(emailTemplateOptions.BCC);
            }

            

            eMailAttachments = new List<EMailAttachment>();
            if (additionalAttachments == null)
            {
                additionalAttachments = new List<EMailAttachment>();
            }
            // Additional attachments come before template attachments, so the first additional
            // file names the default zip.
            eMailAttachments.AddRange(additionalAttachments);

            if (EMailTemplateOptions.EmailAttachments != null)
            {
                eMailAttachments.AddRange(EMailTemplateOptions.EmailAttachments);
                
                foreach (EMailAttachment item in eMailAttachments)
                {
                    debugProg("\tAttachment: "  + item.FilePath);
                }
            }
           
            // Search subject if template is enable
            searchedSubject = GetSearchedSubject(eMailAttachments);
            
            // Search for addresses if the template is enable
            if (eMailAttachments != null)
            {
                if (EMailTemplateOptions.SearchEMail)
                {
                    ExtractAdressesFromFiles(eMailAttachments);
                }
            }
            

            // Search attachments if the template is enable
            if (EMailTemplateOptions.SearchAtts)
            {
                ExtractSearchAttachments();
            }
            

            // The zip entry is added only when GetZipNew wrote the archive; with no attachments,
            // or a file that could not be added, the list stays as it is.
            if (emailTemplateOptions.ZipAttachments)
            {
                // Verify if the attachments needs to be compressed
                string zip = GetZipNew(eMailAttachments, true);
                if (zip != "")
                {
                    // Empty the attachnment list
                    while (eMailAttachments.Count > 0)
                    {
                        eMailAttachments.RemoveAt(0);
                    }

                    // and add the zip attachment.
                    EMailAttachment att = new EMailAttachment(zipPath, zipName);
                    eMailAttachments.Add(att);
                }
            }
           

            // Replace templats with real values
            bodyFormat = emailTemplateOptions.BodyFormat;
            // Only the subject passes isSubject as true. See the %SUBJECT% rules in
            // ReplaceTemplates.
            subject = ReplaceTemplates(eMailAttachments, emailTemplateOptions.Subject, true, true, searchedSubject, true);
            bodyHtml = ReplaceTemplates(eMailAttachments, emailTemplateOptions.BodyHtmlContent, true, true, searchedSubject, false);
            bodyText = ReplaceTemplates(eMailAttachments, emailTemplateOptions.BodyTextContent, true, true, searchedSubject, false);

            debugProg("PrepareOptionsOptions - out");
        }

        private void ExtractSearchAttachments()
        {
            FromSearchedAttachments fsatt = new FromSearchedAttachments();
            fsatt.searchAtts = EMailTemplateOptions.SearchAtts;
            fsatt.searchAttsBegin = EMailTemplateOptions.SearchAttsBegin;
            fsatt.searchAttsDefaultFolder = EMailTemplateOptions.SearchAttsDefaultFolder;
            fsatt.searchAttsEnd = EMailTemplateOptions.SearchAttsEnd;
            fsatt.searchAttsNoCompletePath = EMailTemplateOptions.SearchAttsNoCompletePath;
            // Searching uses only the additional attachments, and the results are appended to the
            // combined list before any zipping.
            searchedAttachments = fsatt.SearchPaths(additionalAttachments);
            eMailAttachments.AddRange(searchedAttachments);
        }

        public Redemption.RDOSession RedemptionSession 
        {
            get { return this.redemptionSession; }
            set 
            { 
                this.redemptionSession = value;
            }
        }

        private void RedemptionSession_OnOfflineStateChange()
        {
            debugProg("RedemptionSession_OnOfflineStateChange");
        }

        private void RedemptionSession_OnNewMail(string EntryID)
        {
            debugProg("OnNewMail --> EntryID = " + EntryID);
            

        }

        public Microsoft.Office.Interop.Outlook.Application OutlookApplication
        {
            get { return this.outlookApplication; }
            set { this.outlookApplication = value; }
        }
    }
}
