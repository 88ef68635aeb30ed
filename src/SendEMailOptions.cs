/*
 * Builds the final recipients, subject, bodies and attachment list for one outgoing message from
 * an EMailOptions template. PrepareOptions does the work in a fixed order. It resets recipients
 * and attachments from the template and the user's extra files, reads subject text out of PDF and
 * zipped PDF attachments between configured delimiters, and merges addresses found in those files.
 * It then appends searched attachments, can replace every attachment with a single zip, and
 * finally expands placeholders in subject and bodies. The private lists are state shared by these
 * steps, and the public array properties hand out copies of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Globalization;
using System.Threading;
using System.Drawing.Imaging;
using System.Windows.Forms;


using System.Net.Mail;

using Vintasoft.Imaging;
using Vintasoft.Imaging.Pdf;
using Vintasoft.Imaging.Pdf.Tree;




using Microsoft.Office.Interop.Outlook;



namespace TaldaZa
{
    public class SendEMailOptions
    {   
        /// <summary>
        /// EMail Template Options - EMail options as loaded from settings.es.config 
        /// </summary>
        public EMailOptions EMailTemplateOptions
        {
            get
            {
                return emailTemplateOptions;
            }
            set
            {
                emailTemplateOptions = value;
            }
        }
        /// <summary>
        /// Null until it is set or until PrepareOptions creates a default EMailOptions; most
        /// private methods read it without a null check, so it must be non-null before they run.
        /// </summary>
        private EMailOptions emailTemplateOptions = null;

          
        /// <summary>
        /// Array of recipients initial to email addresses
        /// </summary>
        public string[] EMailTO
        {
            get
            {              
                // ToArray returns a new array, so callers cannot change the internal list through
                // the result; a null list is returned as null.
                if (to != null) return to.ToArray();
                else return null;
            }
            set
            {
                // The setter copies the given array. PrepareOptions rebuilds this list, and CC and
                // BCC below, from the template, so values set here before that call are replaced.
                if (value != null)
                    to = new List<string>(value);
                else 
                    to = null;
            }
        }
        /// <summary>
        /// Live TO recipients; ExtractAdressesFromFiles adds addresses found in files here as well
        /// as to searchedTO.
        /// </summary>
        private List<string> to = new List<string>();

        /// <summary>
        /// Array of recipients initial cc email addresses
        /// </summary>
        public string[] EMailCC
        {
            get
            {
                if (cc != null) return cc.ToArray();
                else return null;

            }
            set
            {
                if (value != null)
                    cc = new List<string>(value);
                else
                    cc = null;
            }
        }
        private List<string> cc = new List<string>();


        /// <summary>
        /// Array of recipients initial bcc email addresses
        /// </summary>
        public string[] EMailBCC
        {
            get
            {
                if (bcc != null) return bcc.ToArray();
                else return null;
            }
            set
            {
                if (value != null)
                    bcc = new List<string>(value);
                else
                    bcc = null;
            }
        }
        private List<string> bcc = new List<string>();


        /// <summary>
        /// Email message subject initial value.
        /// </summary>
        public string EMailSubject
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
        /// After PrepareOptions this holds the expanded template subject. ReplaceTemplates also
        /// inserts it for %SUBJECT% in the bodies when subject search is off.
        /// </summary>
        private string subject = "";

        



        /// <summary>
        /// Email message body format. text or html supported
        /// </summary>
        public BodyFormat EMailBodyFormat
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
        /// PrepareOptions copies the template's format here, and UserInputIsUsed uses it to pick
        /// which body to check.
        /// </summary>
        private BodyFormat bodyFormat = BodyFormat.text;


        /// <summary>
        /// Email message body html content
        /// </summary>
        public string EMailBodyHtml
        {
            get
            {
                return bodyHtml;
            }
            set
            {
                bodyHtml = value;
            }
        }
        private string bodyHtml = "";


        /// <summary>
        /// Email message body text content
        /// </summary>
        public string EMailBodyText
        {
            get
            {
                return bodyText;
            }
            set
            {
                bodyText = value;
            }
        }
        private string bodyText = "";

        /// <summary>
        /// Zip file name
        /// </summary>
        public string ZipName
        {
            get
            {
                return zipName;
            }
            set
            {
                zipName = value;
            }
        }
        /// <summary>
        /// When empty, GetZipNew fills it with the file name of ZipPath, and ReplaceTemplates then
        /// uses it for %ATTNAME% while zipping is on.
        /// </summary>
        private string zipName = "";


        /// <summary>
        /// Zip file path
        /// </summary>
        public string ZipPath
        {
            get
            {
                return zipPath;
            }
            set
            {
                zipPath = value;
            }
        }
        /// <summary>
        /// When empty, GetZipNew sets it to the temp folder plus the first attachment's file name
        /// with a .zip extension.
        /// </summary>
        private string zipPath = "";

        /// <summary>
        /// Zip file description
        /// </summary>
        public string ZipDescription
        {
            get
            {
                return zipDescription;
            }
            set
            {
                zipDescription = value;
            }
        }
        /// <summary>
        /// Written as the archive comment; GetZipNew substitutes a fixed text when this is null or
        /// empty.
        /// </summary>
        private string zipDescription = "";
        
        /// <summary>
        /// Subject as Searched in email options.
        /// </summary>
        public string SearchedSubject
        {
            get
            {
                return searchedSubject;
            }
        }
        /// <summary>
        /// Concatenated text found between the subject delimiters in PDF and zipped PDF
        /// attachments; PrepareOptions sets it.
        /// </summary>
        private string searchedSubject = "";


        /// <summary>
        /// Email addresses as searched TO
        /// </summary>
        public string[] SearchedTO
        {
            get
            {
                if (searchedTO != null) return searchedTO.ToArray();
                else return null;

            }            
        }
        /// <summary>
        /// Only the addresses found in attachments, deduplicated case-insensitively; the same
        /// addresses are also merged into the live TO list.
        /// </summary>
        private List<String> searchedTO = new List<string>();


        /// <summary>
        /// Email addresses as Searched CC
        /// </summary>
        public string[] SearchedCC
        {
            get
            {
                if (searchedCC != null) return searchedCC.ToArray();
                else return null;
            }            
        }
        private List<String> searchedCC = new List<string>();


        /// <summary>
        /// Email addresses as Searched BCC
        /// </summary>
        public string[] SearchedBCC
        {
            get
            {
                if (searchedBCC != null) return searchedBCC.ToArray();
                else return null;
            }            
        }
        private List<String> searchedBCC = new List<string>();



        /// <summary>
        /// Initital attachments added by user.
        /// </summary>
        public EMailAttachment[] AdditionalAttachments
        {
            get
            {
                // Never returns null: an unset list yields an empty array.
                if (additionalAttachments != null) return additionalAttachments.ToArray();
                else return new List<EMailAttachment>().ToArray();
            }
            set
            {
                // Null is stored as an empty list, so the getter and PrepareOptions see no entries
                // rather than null.
                if (value == null) additionalAttachments = new List<EMailAttachment>();
                else additionalAttachments = new List<EMailAttachment>(value);
            }
        }
        /// <summary>
        /// User-supplied files. PrepareOptions puts them first in the working attachment list, and
        /// ExtractSearchAttachments searches only within them.
        /// </summary>
        private List<EMailAttachment> additionalAttachments = null;


        /// <summary>
        /// Attachments as Searched in email options.
        /// </summary>
        public EMailAttachment[] SearchedAttachments
        {
            get
            {
                if (searchedAttachments != null) return searchedAttachments.ToArray();
                else return null;
            }
            set
            {
                if (value == null) searchedAttachments = null;
                else searchedAttachments = new List<EMailAttachment>(value);
            }
        }
        private List<EMailAttachment> searchedAttachments = null;



        /// <summary>
        /// Included files (including initial attachments and Searched attachments
        /// </summary>
        public EMailAttachment[] EMailAttachments
        {
            get
            {
                if (eMailAttachments != null) return eMailAttachments.ToArray();
                else return null;
            }
            set
            {
                if (value == null) eMailAttachments = null;
                else eMailAttachments = new List<EMailAttachment>(value);

            }
        }
        /// <summary>
        /// Working attachment list that PrepareOptions rebuilds; after a successful zip it holds
        /// only the archive entry.
        /// </summary>
        private List<EMailAttachment> eMailAttachments = null;



        /// <summary>
        /// Returns the display name of the first attachment, or empty for a null or empty list.
        /// </summary>
        private string GetAttName(List<EMailAttachment> attachments)
        {
            if (attachments == null) return "";
            if (attachments.Count == 0) return "";
            return attachments[0].Display;
        }


        /// <summary>
        /// Collects subject text from every .pdf attachment, and from the PDFs inside every .zip
        /// attachment, in list order and concatenates it; other extensions are ignored. Returns
        /// empty when subject search is off, the delimiters are null or the list is null.
        /// </summary>
        private string GetSearchedSubject(List<EMailAttachment> attachments)
        {
            if (emailTemplateOptions.SearchSubject == false) return "";

            if (emailTemplateOptions.SearchSubjectDelimiters == null) return "";

            if (attachments == null) return "";

            CultureInfo cinfo = Thread.CurrentThread.CurrentCulture;
            CultureInfo uiInfo = Thread.CurrentThread.CurrentUICulture;
            // The thread culture is switched to en-US while files are read, so culture-sensitive
            // calls such as ToLower run under those rules; the saved culture objects are put back
            // at the end.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            List<String> delims = new List<string>();
            string ret = "";

            foreach (EMailAttachment fileToAttach in attachments)
            {
                // Lower-casing makes the extension test case-insensitive, so INVOICE.PDF is read
                // too.
                string ext = Path.GetExtension(fileToAttach.FilePath).ToLower();

                if (ext == ".zip")
                {
                    string subjZip = GetSubjectFromZipFile(fileToAttach.FilePath);
                    // A result that is only ';' is discarded; anything else is appended as it is,
                    // including the leading space that GetSubject adds.
                    if (subjZip.Length > 0 && subjZip.ToLower() != ";")
                        ret += subjZip;
                    
                    continue;
                }

                if (ext == ".pdf")
                {
                    string subjFile = GetSubjectFromFile(fileToAttach.FilePath);
                    if (subjFile.Length > 0 && subjFile.ToLower() != ";")
                        ret += subjFile;

                    continue;
                }
            }

            Thread.CurrentThread.CurrentUICulture = uiInfo;
            Thread.CurrentThread.CurrentCulture = cinfo;

            return ret;

        }

        /// <summary>
        /// Return zip file path
        /// </summary>
        /// <param name="files">Files to add</param>
        /// <param name="createZip">Return complete zip path</param>
        /// <returns>zip path</returns>
        internal string GetZipNew(List<EMailAttachment> files, bool createZip)
        {
            // Returns empty for a null or empty list before zipPath or zipName are touched, so
            // their defaults are derived only when there is at least one file.
            if (files == null) return "";
            if (files.Count == 0) return "";
            if (zipPath == null ) zipPath = "";
            if (zipName == null ) zipName = "";
            // Example: with no ZipPath and a first attachment C:\docs\Invoice.pdf, zipPath becomes
            // the temp folder plus Invoice.zip, and zipName becomes Invoice.zip.
            if (zipPath == "" )
            {
                zipPath = Path.GetTempPath() + Path.GetFileNameWithoutExtension(files[0].FilePath) + ".zip";
            }
            if (zipName == "")
            {
                zipName = Path.GetFileName(zipPath);
            }

            // The defaults above are set even when zipping is off or createZip is false, so later
            // placeholder expansion can still use zipName; only creating the archive is skipped.
            if (emailTemplateOptions.ZipAttachments == false) return "";

            if (createZip == false) return "";                                                

            // An older archive at the same path is removed first. A failed delete is ignored, and
            // File.Create below then opens the path itself, which throws if the file is still
            // locked.
            if (File.Exists(zipPath))
            {
                try
                {
                    File.Delete(zipPath);
                }
                catch { }
            }

            FileStream fs = File.Create(zipPath);

            if (zipDescription == null) zipDescription = "";

            if (zipDescription == "")
                zipDescription = "Generated by RENVOBEXMail";
            using (ZipStorer z = ZipStorer.Create(fs, zipDescription))
            {
                if (z == null) return "";

                //a gasi diacriticele - desi in arhiva vor aparea fara diacritice in locatia unde este pastrata de Mail(temporary internet files) vor aparea cu diacritice :-("
                z.EncodeUTF8 = true; 

                // Each file is stored under its Display name with Deflate compression. A file that
                // cannot be added makes the result empty, so the separate files are kept.
                foreach (EMailAttachment fileToAttach in files)
                {
                    try
                    {
                        z.AddFile(ZipStorer.Compression.Deflate, fileToAttach.FilePath, fileToAttach.Display, fileToAttach.Display);
                    }
                    catch { return ""; }
                }
            }

            // The full archive path; PrepareOptions takes a non-empty result to mean the archive
            // was written.
            return zipPath;
        }


        /// <summary>
        /// Gets the list of preambul and postambul from file as string and returns the iniside text.
        /// </summary>
        /// <param name="source">file content as string</param>
        /// <param name="preambul"></param>
        /// <param name="postambul"></param>
        /// <returns></returns>
        private string GetSubject(string source, string preambul, string postambul)
        {
            // Both delimiters must be non-empty; otherwise nothing is extracted.
            if (preambul.Length == 0 || postambul.Length == 0) 
                return "";
             
            string ret = "";
            int onPos = 0;
                        
            // Scans left to right, taking each text between a preambul and the next postambul and
            // appending it with a leading space. Example with '[' and ']': 'xx[AB]yy[CD]' has its
            // first preambul at index 2 and postambul at 5, giving 'AB'. Scanning resumes at 6 and
            // finds 'CD', so the result is ' AB CD'.
            do
            {
                int index = source.IndexOf(preambul, onPos);
                if (index < 0) break;
                int le = -1;

                if (postambul.Length != 0)
                {
                    // The postambul search starts right after the preambul, so an empty piece ends
                    // at its own postambul.
                    le = source.IndexOf(postambul, index + preambul.Length);
                    if (le < 0) break; //end postambul not found
                }
                else
                    le = source.Length;
                
                string buff = source.Substring(index + preambul.Length, le - index - preambul.Length);
                ret = ret + " " + buff;

                onPos = le + postambul.Length;
                // Stops once the resume position leaves no room for another pair. In the example
                // the limit is 12 - 1 - 1 = 10, and after the second match onPos is 12.
                if (onPos >= source.Length - preambul.Length - postambul.Length) break;                

            } while (true);
            
            // Line breaks and tabs become spaces so the result fits on one subject line; \r\n is
            // replaced first so it turns into one space, not two.
            ret = ret.Replace("\r\n"," ");
            ret = ret.Replace("\r", " ");
            ret = ret.Replace("\n", " ");
            ret = ret.Replace("\t", " ");

            return ret;
        }

        /// <summary>
        /// Read a zip file and returns the subject
        /// </summary>
        /// <param name="path">zip path</param>
        /// <returns>cumulated string with the subject.</returns>
        private string GetSubjectFromZipFile(string path)
        {
            // Returns empty when the path is null or the file is missing. Otherwise it
            // concatenates the subject text of every .pdf entry, in central directory order.
            if (path == null) return "";
            if (File.Exists(path) == false) return "";
            string ret = "";
            using (ZipStorer zip = ZipStorer.Open(path, FileAccess.Read))
            {
                if (zip == null) return "";
                List<ZipStorer.ZipFileEntry> dir = zip.ReadCentralDir();
                foreach (ZipStorer.ZipFileEntry entry in dir)
                {

                    string ext = Path.GetExtension(entry.FilenameInZip).ToLower();
                    if (ext == ".pdf")
                    {
                        string tempDir = Path.GetFullPath(Path.GetTempPath());
                        // Each PDF entry is extracted into the temp folder under its in-archive
                        // name plus an extra .pdf, so docs/a.pdf is written to docs\a.pdf.pdf
                        // beneath the temp folder.
                        string pathPdfFile = Path.GetFullPath(Path.Combine(tempDir, entry.FilenameInZip + ".pdf"));
                        // An entry whose resolved path falls outside the temp folder, such as a
                        // name containing ..\, is skipped rather than extracted.
                        if (!pathPdfFile.StartsWith(tempDir, StringComparison.OrdinalIgnoreCase))
                            continue;
                        if (zip.ExtractFile(entry, pathPdfFile))
                        {
                            string buff = GetSubjectFromFile(pathPdfFile);
                            try { File.Delete(pathPdfFile); } catch { }
                            if (buff.Length > 0 && buff.ToLower() != ";")
                                ret += buff;
                        }
                    }
                }
            }
            return ret;
        }


        /// <summary>
        /// Reads a pdf file and returnes the subject
        /// </summary>
        /// <param name="path">path to pdf</param>
        /// <returns>cumulated string</returns>
        private string GetSubjectFromFile(string path)
        {
            string ret = "";

            try
            {
                // Opens the PDF with VintaSoft and reads each page's text layer. A failure while
                // opening or reading is swallowed, and the text gathered so far is returned.
                using (PdfDocument doc = new PdfDocument(path))
                {
                    if (doc.Pages.Count > 0)
                    {
                        int idx = 0;
                        foreach (PdfPage pg in doc.Pages)
                        {
                            // With SearchSubjectOnlyFirstPage set, only page index 0 is examined.
                            if (emailTemplateOptions.SearchSubjectOnlyFirstPage == true && idx > 0)
                            {
                                break;
                            }

                            string pgtxt = "";
                            try
                            {
                                // A text extraction error on one page leaves pgtxt empty instead
                                // of aborting the document.
                                pgtxt = pg.TextRegion.TextContent;                                                                   
                            }
                            catch { }

                            // A page without text adds nothing; the pages after it are still read.
                            if (pgtxt == null) pgtxt = "";
                            if (pgtxt == "") { idx++; continue; }

                            if (emailTemplateOptions.SearchSubjectDelimiters != null)
                            {
                                // Extraction needs exactly two non-empty delimiters, start then
                                // end; any other setting contributes nothing.
                                if (emailTemplateOptions.SearchSubjectDelimiters.Length == 2)
                                {
                                    if (emailTemplateOptions.SearchSubjectDelimiters[0].Length > 0 &&
                                        emailTemplateOptions.SearchSubjectDelimiters[1].Length > 0)
                                    {

                                       string pgsub = GetSubject(pgtxt, emailTemplateOptions.SearchSubjectDelimiters[0],
                                                     emailTemplateOptions.SearchSubjectDelimiters[1]);
                                        ret += pgsub;
                                    }
                                }
                            }

                            idx++;
                        }
                    }
                }
            }
            catch { }
            return ret;
        }


        /// <summary>
        /// Extracts email addresses from files.
        /// for pdf files is searched in text directly without creating an image.
        /// 
        /// </summary>
        /// <param name="files"></param>
        private void ExtractAdressesFromFiles(List<EMailAttachment> files)
        {
            if (files == null) return;
            if (files.Count == 0) return;

            // A new FromFilesAddresses is built on every call and kept in fFilesAddrs. It is
            // configured from the template's e-mail search settings before files are added, and
            // GetAddresses runs the search using the template's validation flag.
            fFilesAddrs = new FromFilesAddresses();
            fFilesAddrs.SetDelims(emailTemplateOptions.SearchEMailDelimiters);
            fFilesAddrs.searchOnlyFirstPage = emailTemplateOptions.SearchEmailOnlyFirstPage;
            fFilesAddrs.ignoreFirstNum = emailTemplateOptions.SearchEmailIgnoreFirstNumAddresses;
            fFilesAddrs.ignoreFirst = emailTemplateOptions.SearchEmailIgnoreFirstAddresses;
            fFilesAddrs.useAdresses = emailTemplateOptions.SearchEmailUseAddresses;            
            fFilesAddrs.AddFiles(files);

            fFilesAddrs.GetAddresses(emailTemplateOptions.UseEMailValidation);

            // Each found list is merged twice: into the searched list for reporting and into the
            // live recipient list. Addresses already present in either list are skipped, compared
            // case-insensitively.
            AddAddressesToList(fFilesAddrs.TOs, ref searchedTO);
            AddAddressesToList(fFilesAddrs.TOs, ref to);

            AddAddressesToList(fFilesAddrs.CCs, ref searchedCC);
            AddAddressesToList(fFilesAddrs.CCs, ref cc);

            AddAddressesToList(fFilesAddrs.BCCs, ref searchedBCC);
            AddAddressesToList(fFilesAddrs.BCCs, ref bcc);
        }
        private FromFilesAddresses fFilesAddrs = null;


        /// <summary>
        /// Verifies if address is into addresses
        /// </summary>
        /// <param name="address"></param>
        /// <param name="addresses"></param>
        /// <returns></returns>
        private bool VerifyIs(string address, List<string> addresses)
        {
            // An empty address counts as already present, so AddAddressesToList never adds blanks.
            if (address.Length == 0) return true;

            foreach (string adr in addresses)
            {
                if (adr.ToLower() == address.ToLower()) return true;
            }

            return false;
        }

        /// <summary>
        /// Adds addresses into initial case-insensitive list addresses only if addresses doss not excists in list
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dest"></param>
        private void AddAddressesToList(List<string> source, ref List<string> dest)
        {
            // dest is passed by ref so that a null list can be replaced; it is created even when
            // source is null or empty.
            if (dest == null)
            {
                dest = new List<string>();                            
            }
            if (source == null) return;
            if (source.Count == 0) return;

            foreach (string add in source)
            {
                // dest grows inside the loop, so duplicates within source itself are also added
                // only once.
                if (VerifyIs(add, dest) == false)
                {
                    dest.Add(add);
                }
            }
        }

        /// <summary>
        /// attachments list path with ; delimintator
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        private string GetAttNames(List<EMailAttachment> files)
        {
            if (files == null) return "";
            if (files.Count == 0) return "";
            string ret = "";
            // Joins the Display names with ';'; for example a.pdf and b.pdf give a.pdf;b.pdf.
            foreach (EMailAttachment entry in files)
            {                
                string display = entry.Display;
                if (ret.Length == 0)
                {
                    ret = display;
                }
                else
                {
                    ret += ";" + display;
                }

            }
            return ret;
        }

        /// <summary>
        /// attachments list path with ; delimintator no extension
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        private string GetAttNamesNoExt(List<EMailAttachment> files)
        {
            if (files == null) return "";
            if (files.Count == 0) return "";
            string ret = "";
            foreach (EMailAttachment entry in files)
            {

                // Unlike GetAttNames, this takes the file name from FilePath rather than Display,
                // so C:\x\a.pdf contributes a.
                string nameNoExt = Path.GetFileNameWithoutExtension(entry.FilePath);
                if (ret.Length == 0)
                {
                    ret = nameNoExt;
                }
                else
                {
                    ret += ";" + nameNoExt;
                }

            }
            return ret;
        }
        
        /// <summary>
        /// Expands placeholders in one template string. A null template gives empty, and an empty
        /// one is returned unchanged. Replacements are plain case-sensitive string replacements in
        /// a fixed order: date, time, workstation and user, user input, optional character cleanup,
        /// attachment names and count, %SUBJECT%, then the additional variables.
        /// </summary>
        internal string ReplaceTemplates(List<EMailAttachment> files, string withTempl, 
                                         bool enableDirFileChars, bool replaceATT, 
                                         string subjectSearched, bool isSubject)
        {
            if (withTempl == null) return "";
            if (withTempl.Length == 0) return withTempl;

            string ret = withTempl;

            // Short date and short time are formatted with the current thread culture.
            string dateToken = DateTime.Now.ToShortDateString();
            string timeToken = DateTime.Now.ToShortTimeString();

            ret = ret.Replace("%DATE%", dateToken);

            ret = ret.Replace("%TIME%", timeToken);
                        
            // %WSNAME% becomes the machine name and %USERNAME% the login name of the current
            // Windows user.
            ret = ret.Replace("%WSNAME%", System.Environment.MachineName);
            ret = ret.Replace("%USERNAME%", System.Environment.UserName);
            
            ret = ret.Replace("%USER_INPUT%", userInput);

            // When file and directory characters are not allowed, \ / * ? < > | : each become '_'.
            // This runs before attachment names and additional variables are inserted, so those
            // values keep such characters.
            if (enableDirFileChars == false)
            {

                    ret = ret.Replace('\\', '_');
                    ret = ret.Replace('/', '_');
                    ret = ret.Replace('*', '_');
                    ret = ret.Replace('?', '_');
                    ret = ret.Replace('<', '_');
                    ret = ret.Replace('>', '_');
                    ret = ret.Replace('|', '_');
                    ret = ret.Replace(':', '_');
            }


            string attName = "";
            string attNameNoExt = "";

            // Example with zipping on and zipName Invoice.zip: %ATTNAME% is Invoice.zip and
            // %ATTNAME_NOEXT% is Invoice. With no zip name, the names are joined from the list, as
            // when zipping is off.
            if (emailTemplateOptions.ZipAttachments == true)
            {                
                if (zipName != null && zipName != "")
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
                // %ATTNAME% is not a substring of %ATTNAME_NOEXT%, because the next character
                // differs, so replacing it first leaves the longer token intact.
                ret = ret.Replace("%ATTNAME%", attName);
                ret = ret.Replace("%ATTNAME_NOEXT%", attNameNoExt);

                int attCount = 0;
                if (files != null)
                    attCount = files.Count;
                
                // A count of zero leaves %ATTCOUNT% empty instead of writing 0. After zipping in
                // PrepareOptions the list holds only the archive, so the count is 1.
                ret = ret.Replace("%ATTCOUNT%", attCount > 0 ? attCount.ToString() : "");                
                
            }

            // With subject search on, %SUBJECT% takes the text found in the attachments. Otherwise
            // it is dropped from the subject template itself, while bodies receive the current
            // subject field.
            if (emailTemplateOptions.SearchSubject)
            {
                ret = ret.Replace("%SUBJECT%", subjectSearched);
            }
            else
            {
                if (isSubject == true)
                {
                    ret = ret.Replace("%SUBJECT%", "");
                }
                else
                {
                    ret = ret.Replace("%SUBJECT%", subject);
                    // Removes any %SUBJECT% token that the inserted subject text itself contained.
                    ret = ret.Replace("%SUBJECT%", "");// asta ca sa nu apara in body 
                }
            }




         
            // Custom variables are applied last, so the earlier replacements and the character
            // cleanup never touch their values. Only entries flagged additional are used; in the
            // Variables class that flag is set only for entries supplied through its dictionary.
            if (EMailOptions.Variables.AdditionalVariables != null)
            {
                foreach (Variable additionalVariable in EMailOptions.Variables.AdditionalVariables)
                {                    
                    if (additionalVariable.additional == true)
                    {
                        debugProg("Before replace=" + ret);
                        debugProg(additionalVariable.text + " >>" + additionalVariable.value);
                        ret = ret.Replace(additionalVariable.text, additionalVariable.value);
                        debugProg("After replace=" + ret);
                    }
                }
            }


            return ret;
        }

        /// <summary>
        /// Get/Set Application Title
        /// </summary>
        public string ApplicationTitle
        {
            get
            {
                return appTitle;
            }
            set
            {
                appTitle = value;                
            }
        }
        private string appTitle = "";


        /// <summary>
        /// Get/Set Application version
        /// </summary>
        public string ApplicationVersion
        {
            get
            {
                return appVersion;
            }
            set
            {
                appVersion = value;
            }
        }
        private string appVersion = "";

        /// <summary>
        /// Receives trace messages. Its body is empty, so calls do nothing beyond building their
        /// argument strings.
        /// </summary>
        internal void debugProg(string fn)
        {
        
        }
       
        /// <summary>
        /// Prepares options to prepare template values, adding initial attachments, extracting email addresses, replace the templates from body and subject 
        /// witch searched/included email addresses and zip files.        
        /// </summary>
        public void PrepareOptions()
        {debugProg("PrepareOptions - IN");
            // A missing template is replaced with a default EMailOptions, so later steps can read
            // its settings without null checks.
            if (emailTemplateOptions == null)
            {
                emailTemplateOptions = new EMailOptions();
            }

            emailTemplateOptions.RedemptionSession = redemptionSession;
            emailTemplateOptions.OutlookApplication = outlookApplication;


            // Recipients are rebuilt from the template on every call. This discards what was set
            // through EMailTO, EMailCC and EMailBCC or added or searched by an earlier call.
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

            // The working list starts with the user's extra files, followed by the template's
            // attachments.
            eMailAttachments = new List<EMailAttachment>();

            if (additionalAttachments == null)
            {
                additionalAttachments = new List<EMailAttachment>();
            }

            eMailAttachments.AddRange(additionalAttachments);

            if (EMailTemplateOptions.EmailAttachments != null)
            {
                eMailAttachments.AddRange(EMailTemplateOptions.EmailAttachments);
            }



            // Subject search and address search see only these files; searched attachments are
            // appended afterwards and feed neither search.
            searchedSubject = GetSearchedSubject(eMailAttachments);



          

            if (eMailAttachments != null)
            {
                if (EMailTemplateOptions.SearchEMail == true)
                {
                    ExtractAdressesFromFiles(eMailAttachments);
                }
            }

            if (EMailTemplateOptions.SearchAtts == true)
            {
                ExtractSearchAttachments();

                
            }


            // Zipping runs after searched attachments are appended, so they go into the archive
            // too.
            if (emailTemplateOptions.ZipAttachments == true)
            {                
                string createdZipPath = GetZipNew(eMailAttachments, true);

                // Once the archive is written, the separate files are removed so the message
                // carries only the archive.
                if (createdZipPath != "")
                {
                    while (eMailAttachments.Count > 0)
                    {
                        eMailAttachments.RemoveAt(0);
                    }                    

                    // The archive entry uses the zipPath and zipName that GetZipNew filled in.
                    EMailAttachment eMailAttachment = new EMailAttachment(zipPath, zipName);
                    eMailAttachments.Add(eMailAttachment);
                }
            }

            bodyFormat = emailTemplateOptions.BodyFormat;

            // The subject must be expanded before the bodies, because body expansion inserts the
            // subject field for %SUBJECT% when subject search is off. isSubject is true only here.
            subject = ReplaceTemplates(eMailAttachments, emailTemplateOptions.Subject, true, true, searchedSubject, true);

            bodyHtml = ReplaceTemplates(eMailAttachments, emailTemplateOptions.BodyHtmlContent, true, true, searchedSubject, false);
            bodyText = ReplaceTemplates(eMailAttachments, emailTemplateOptions.BodyTextContent, true, true, searchedSubject, false);
            debugProg("PrepareOptionsOptions - out");
        }

        /// <summary>
        /// extract search attachemnts
        /// </summary>
        private void ExtractSearchAttachments()
        {
            // Copies the template's SearchAtts settings into a FromSearchedAttachments and
            // searches within the user's additional attachments only. The result is kept in
            // searchedAttachments and appended to the working list.
            FromSearchedAttachments fAtts = new FromSearchedAttachments();
            fAtts.searchAtts = EMailTemplateOptions.SearchAtts;
            fAtts.searchAttsBegin = EMailTemplateOptions.SearchAttsBegin;
            fAtts.searchAttsDefaultFolder = EMailTemplateOptions.SearchAttsDefaultFolder;
            fAtts.searchAttsEnd = EMailTemplateOptions.SearchAttsEnd;
            fAtts.searchAttsNoCompletePath = EMailTemplateOptions.SearchAttsNoCompletePath;


            searchedAttachments = fAtts.SearchPaths(additionalAttachments);
            eMailAttachments.AddRange(searchedAttachments);
        }




        public Redemption.RDOSession RedemptionSession
        {
            get
            {
                return redemptionSession;
            }
            set
            {
                redemptionSession = value;
            }
        }

        private void RedemptionSession_OnOfflineStateChange()
        {
        }

        private void RedemptionSession_OnNewMail(string EntryID)
        {
        }

        private Redemption.RDOSession redemptionSession = null;



        public Microsoft.Office.Interop.Outlook.Application OutlookApplication
        {
            get
            {
                return outlookApplication;
            }
            set
            {
                outlookApplication = value;
            }
        }

        private Microsoft.Office.Interop.Outlook.Application outlookApplication = null;

        /// <summary>
        /// Aflu daca cel putin unul dintre campurile: subject, body html body text contin variabila %USER_INPUT%
        /// </summary>
        public bool UserInputIsUsed
        {
            get
            {
                //return true: daca cel putin unul din aceste campuri contine variabila

                debugProg("\r\n-------------\r\n");
                
                // Checks the expanded body chosen by bodyFormat and the expanded subject first,
                // then the raw template body and subject. It returns true at the first field that
                // contains %USER_INPUT%. The raw templates matter because after PrepareOptions the
                // token is already replaced in the expanded fields. The template must be non-null
                // here.
                if (bodyFormat == BodyFormat.html)
                {
                    debugProg("UserInputIsUsed HTML BODY");

                    if (bodyHtml.IndexOf("%USER_INPUT%") >= 0)
                    {
                        debugProg(bodyHtml + " FOUND %USER_INPUT%");
                        return true;
                    }
                    debugProg(bodyHtml);
                    
                }
                else
                {
                    debugProg("UserInputIsUsed TEXT BODY");
                    if (bodyText.IndexOf("%USER_INPUT%") >= 0)
                    {
                        debugProg(bodyText +  " FOUND %USER_INPUT%");
                        return true;
                    }
                    debugProg(bodyText);
                }


                if (subject.IndexOf("%USER_INPUT%") >= 0)
                {
                    debugProg("UserInputIsUsed SUBJECT " + subject + " FOUND %USER_INPUT%");
                    return true;
                }
                debugProg(subject);
                

                if (emailTemplateOptions.BodyFormat == BodyFormat.html)
                {
                    debugProg("UserInputIsUsed HTML BODY");

                    if (emailTemplateOptions.BodyHtmlContent.IndexOf("%USER_INPUT%") >= 0)
                    {
                        debugProg(emailTemplateOptions.BodyHtmlContent + " FOUND %USER_INPUT%");
                        return true;
                    }
                    debugProg(emailTemplateOptions.BodyHtmlContent);
                }
                else
                {
                    debugProg("UserInputIsUsed TEXT BODY");
                    if (emailTemplateOptions.BodyTextContent.IndexOf("%USER_INPUT%") >= 0)
                    {
                        debugProg(emailTemplateOptions.BodyTextContent + " FOUND %USER_INPUT%");
                        return true;
                    }
                    debugProg(emailTemplateOptions.BodyTextContent);
                }

                if (emailTemplateOptions.Subject.IndexOf("%USER_INPUT%") >= 0)
                {
                    debugProg("UserInputIsUsed SUBJECT " + emailTemplateOptions.Subject + " FOUND %USER_INPUT%");
                    return true;
                }
                debugProg(emailTemplateOptions.Subject);

                return false;
                
            }
        }

        public string UserInputValue
        {
            set
            {
                // Write-only; null or empty is stored as empty. Set it before PrepareOptions,
                // which inserts it for %USER_INPUT%.
                userInput = value;

                if (string.IsNullOrEmpty(userInput))
                    userInput = "";
            }
        }
        
        private string userInput = "";
    }
}
