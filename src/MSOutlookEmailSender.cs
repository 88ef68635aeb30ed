/*
 * Records what an email send involved (recipients, subject, body, attachments, PDF metadata and
 * processing notes) in LOGInfo, turns strings into password-encrypted Base64 and back, and reads
 * PDF page text through Vintasoft's PdfDocument. FromFilesAddresses takes PDF attachments through
 * AddFiles and delimiter pairs through SetDelims. Its public GetAddresses(bool) then fills the
 * TOs, CCs and BCCs lists with the text found between those delimiters. FromSearchedAttachments
 * reads the text between its begin and end markers in the given files as file paths, resolves them
 * on disk or against a default folder, and can let the user pick files instead. Each class keeps
 * its own lists: callers set fields first, call the work method, then read the results.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;

using Vintasoft.Imaging.Pdf;
using Vintasoft.Imaging.Pdf.Tree;


namespace TaldaZa
    {
    #region LOGInfo-includs additional info from PDF files + email file itself

    /// <summary>
    /// Info from PDF
    /// </summary>
    public struct PDFFileInfo
        {
        /// <summary>
        /// Plain value bag; because it is a struct, AddPdfFileInfo stores a copy, so later changes
        /// to the caller's variable do not reach the log.
        /// </summary>
        public string FilePath { get; set; }
        public int PagesCount { get; set; }
        public string Author { get; set; }
        public string CreationDate { get; set; }
        public string Creator { get; set; }
        public string Keywords { get; set; }
        public string Metadata { get; set; }
        public string ModificationDate { get; set; }
        public string Producer { get; set; }
        public string Subject { get; set; }
        }

    /// <summary>
    /// Holds the sender, creation date and attachments of one email item; unlike LOGInfo's address
    /// arrays, SendedAttachments returns null, not an empty array, after it has been set to null.
    /// </summary>
    public class EMailItemInfo
        {
        List<EMailAttachment> attachments = new List<EMailAttachment>();
       
        public string CreationDate { get; set; }
        public string SenderAddress { get; set; }
        public EMailAttachment[] SendedAttachments
            {
            get
                {
                if (attachments != null)
                    {
                    // ToArray builds a new array on each read, so callers cannot change the stored
                    // list through the result.
                    return attachments.ToArray();
                    }
                else
                    return null;
                }
            set
                {
                if (value != null)
                    {
                    // The incoming array is copied into a new list, so later edits to the caller's
                    // array do not change the stored attachments.
                    attachments = new List<EMailAttachment>(value);
                    }
                else
                    {
                    attachments = null;
                    }
                }
            }
        }

    /// <summary>
    /// LOGInfo
    /// </summary>
    public class LOGInfo
        {
        /// <summary>
        /// Each recipient list can be set to null through its property; the getters and the
        /// Get...Addresses methods treat null like an empty list, so readers get an empty array or
        /// "" and never null.
        /// </summary>
        List<string> to = new List<string>();
        List<string> cc = new List<string>();
        List<string> bcc = new List<string>();

        EMailItemInfo emailInfo = new EMailItemInfo();


        public string[] TO
            {
            get
                {
                if (to != null)
                    {
                    return to.ToArray();
                    }
                else
                    return new List<string>().ToArray();
                }
            set
                {
                if (value != null)
                    {
                    // Copies the given array; assigning null stores null, which the getter then
                    // reports as an empty array.
                    to = new List<string>(value);
                    }
                else
                    {
                    to = null;
                    }
                }
            }
        public string[] CC
            {
            get
                {
                if (cc != null)
                    {
                    return cc.ToArray();
                    }
                else
                    return new List<string>().ToArray();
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

        public string[] BCC
            {
            get
                {
                if (bcc != null)
                    {
                    return bcc.ToArray();
                    }
                else
                    return new List<string>().ToArray();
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

        public string Subject { get; set; }
        public string Body { get; set; }
        public string EMailEngine { get; set; }

        public EMailItemInfo EMailInfo
            {
            get
                {
                return emailInfo;
                }
            set
                {
                emailInfo = value;
                }
            }

        private List<string> processingInfo = new List<string>();

        private List<PDFFileInfo> pdfInfo = new List<PDFFileInfo>();


        /// <summary>
        /// Starts the three strings as "" so log writers do not meet null for them unless a caller
        /// later assigns null.
        /// </summary>
        public LOGInfo()
            {
            Subject = "";
            Body = "";
            EMailEngine = "";
            }

        public string[] ProcessingInfo
            {
            get
                {
                if (processingInfo != null)
                    {
                    return processingInfo.ToArray();
                    }
                else
                    return new List<string>().ToArray();
                }
            }
        /// <summary>
        /// add processing info (for logging)
        /// </summary>
        /// <param name="procInfo"></param>
        public void AddProcessingInfo(string procInfo)
            {
            // The list is recreated if missing so an add always has a list to go into.
            if (processingInfo == null)
                processingInfo = new List<string>();
            // Empty or whitespace-only text is dropped; other text is stored as given, untrimmed.
            // A null procInfo makes Trim throw.
            if (procInfo.Trim().Length == 0)
                return;

            processingInfo.Add(procInfo);
            }
        public void AddProcessingInfo(string procInfo, string[] others)
            {
            if (processingInfo == null)
                processingInfo = new List<string>();
            if (procInfo.Trim().Length == 0)
                return;
            // The extra strings are joined with ';' and appended directly to procInfo with no
            // separator: "Sent to " with ["a", "b"] stores "Sent to a;b".
            string otherss = "";
            if (others != null)
                {
                foreach (string s in others)
                    {
                    otherss += s + ";";
                    }
                otherss = otherss.TrimEnd(';');
                }
            processingInfo.Add(procInfo + otherss);
            }

        public static void debugProg(string fn)
            {

            }

        private void DumpObject(string comm, object o, int levels)
            {
            string p = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            p = p.TrimEnd('\\');
            string tim = DateTime.Now.ToString("HH:mm:ss");
            tim = tim.Replace(':', '_');
            p = p + "\\~DumpObject" + tim + ".xml";
            }

        /// <summary>
        /// Writes one child element per public property of o, named after the property and holding
        /// its ToString text, then recurses into each non-null value while level is above zero.
        /// With level 0 only o's own properties are written.
        /// </summary>
        private void DumpObject(XmlElement xe, object o, int level)
            {
            if (o == null)
                return;
            foreach (PropertyInfo pi in o.GetType().GetProperties())
                {
                XmlElement xc = xe.OwnerDocument.CreateElement(pi.Name);
                xe.AppendChild(xc);
                try
                    {
                    // Indexed properties, such as a string's Chars, make GetValue with no index
                    // throw; the catch below writes "--> " and the message as the element text
                    // instead.
                    object value = pi.GetValue(o, null);
                    if (value != null)
                        {
                        xc.InnerText = value.ToString();
                        if (level > 0)
                            {
                            try
                                {
                                // Failures deeper in the recursion are swallowed so one bad nested
                                // property does not stop the rest of this level.
                                DumpObject(xc, value, level - 1);
                                }
                            catch { }
                            }
                        }


                    }
                catch (Exception ex)
                    {
                    xc.InnerText = "--> " + ex.Message;
                    }

                }
            }

        /// <summary>
        /// Get concathenated addresses
        /// </summary>
        /// <param name="delimiters"></param>
        /// <returns></returns>
        public string GetToAddresses(string delimiters)
        {
            if (to == null)
                return "";
            if (to.Count == 0)
                return "";

            string ret = "";
            foreach (string s in to)
            {
                // Each address is followed by the full delimiter string, and TrimEnd then removes
                // trailing characters that occur in it: "a", "b" with "; " gives "a; b; " and then
                // "a; b".
                ret += s + delimiters;
            }
            ret = ret.TrimEnd(delimiters.ToCharArray());
            return ret;
        }
        public string GetCCAddresses(string delimiters)
        {
            if (cc == null)
                return "";
            if (cc.Count == 0)
                return "";

            string ret = "";
            foreach (string s in cc)
            {
                ret += s + delimiters;
            }
            ret = ret.TrimEnd(delimiters.ToCharArray());
            return ret;
        }
        public string GetBCCAddresses(string delimiters)
        {
            if (bcc == null)
                return "";
            if (bcc.Count == 0)
                return "";

            string ret = "";
            foreach (string s in bcc)
            {
                ret += s + delimiters;
            }
            ret = ret.TrimEnd(delimiters.ToCharArray());
            return ret;
        }

        public PDFFileInfo[] PDFInfo
            {
            get
                {
                // Returns a new array copy of the collected PDF entries on each read.
                return pdfInfo.ToArray();
                }
            }

        public void AddPdfFileInfo(PDFFileInfo pdfInfo)
            {
            this.pdfInfo.Add(pdfInfo);
            }
        }
    #endregion
    

    #region Crypting
    /// <summary>
    /// Turns strings into Base64 Rijndael ciphertext and back. The key and IV come from the
    /// password built by Text() and a fixed salt, so text encrypted by Crypt can be read again only
    /// by Decrypt of this same class.
    /// </summary>
    [ComVisibleAttribute(false)]
    class Crypting 
        {
        internal Crypting()
            {

            }
        private string Text()
            {
            
            // Builds the password from a fixed arithmetic sequence, so every call returns the same
            // 64 characters. Crypt and Decrypt both depend on it, and changing any constant here
            // makes previously encrypted strings undecryptable.
            char[] t = new char[64];
            int lim = 37;
            int step = 101;
            for (int i = 0; i < 64; i++)
                {
                t[i] = (char)(32 + (lim * lim + lim + step + 17) % 32);
                lim += 2 * step % 331;
                step += (2 * lim) % 133;
                }
            return new string(t);
            }
        /// <summary>
        /// Used together with Decrypt(string): text passes through UTF-16 bytes, encryption and
        /// Base64, and Decrypt runs the same steps in reverse.
        /// </summary>
        internal string Crypt(string s)
            {
            return Encrypt(s, Text());
            }
        internal string Decrypt(string s)
            {
            return Decrypt(s, Text());
            }
        private byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
            {
            MemoryStream ms = new MemoryStream();
            if (ms == null)
                return null;

            // Rijndael.Create uses the algorithm's default block size, mode and padding; the
            // 32-byte key and 16-byte IV set below must fit them.
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            // Closing the CryptoStream flushes the final padded block into ms; reading ms.ToArray
            // before Close would lose the end of the ciphertext.
            cs.Close();
            byte[] encryptedData = ms.ToArray();
            return encryptedData;
            }
        private byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
            {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            // Close also checks the padding of the last block, so ciphertext made with another key
            // or damaged data throws here.
            cs.Close();
            byte[] decryptedData = ms.ToArray();
            return decryptedData;
            }
        private string Encrypt(string clearText, string Password)
            {
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
            // Key and IV are the first 32 and the next 16 bytes of one derived sequence;
            // Decrypt(string) must request them in the same order and sizes to get the same
            // values.
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 0x50, 0x4c, 0x41, 0x43, 0x45, 0x48, 0x4f, 0x4c, 0x44, 0x45, 0x52, 0x30, 0x31 });
            byte[] encryptedData = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            if (encryptedData == null)
                return "";
            return Convert.ToBase64String(encryptedData);
            }
        private string Decrypt(string cipherText, string Password)
            {
            // Input that is not valid Base64 throws here, before any decryption is tried.
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 0x50, 0x4c, 0x41, 0x43, 0x45, 0x48, 0x4f, 0x4c, 0x44, 0x45, 0x52, 0x30, 0x31 });
            byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            // The plaintext was encoded as UTF-16 (Encoding.Unicode) in Encrypt, so it must be
            // decoded with the same encoding.
            return System.Text.Encoding.Unicode.GetString(decryptedData);
            }

        }
    #endregion


    #region ADDRESSES FROM FILE
    /// <summary>
    /// searches addresses
    /// </summary>
    [ComVisibleAttribute(false)]
    class FromFilesAddresses 
        {
        /// <summary>
        /// Only PDFs added through AddFiles are expected here; the three lists below are replaced
        /// on each GetAddresses(bool) call.
        /// </summary>
        public List<EMailAttachment> files = new List<EMailAttachment>();

        public List<string> TOs = new List<string>(); //to be set up
        public List<string> CCs = new List<string>();
        public List<string> BCCs = new List<string>();

        /// <summary>
        /// Marker pairs in this order: TO begin and end, CC begin and end, BCC begin and end. A
        /// pair is used only when both of its strings are non-empty.
        /// </summary>
        public string[] delims = new string[6];

        /// <summary>
        /// searchOnlyFirstPage stops each PDF after page one; ignoreFirst with ignoreFirstNum drops
        /// that many leading TO addresses per file; useAdresses picks how the remaining TO
        /// addresses are kept.
        /// </summary>
        public bool searchOnlyFirstPage = false;
        public bool ignoreFirst = false;
        public int ignoreFirstNum = 0;
        public SearchEMailUseAddresses useAdresses = SearchEMailUseAddresses.useFirst;

        char[] splitChars = { ';' };
        /// <summary>
        /// Accepts either dot-separated unquoted atoms or a quoted string before '@', then either a
        /// bracketed four-number address or dotted labels ending in at least two letters.
        /// </summary>
        System.Text.RegularExpressions.Regex emailValidator = new System.Text.RegularExpressions.Regex(@"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$");

        public FromFilesAddresses()
            {
            delims[0] = "";
            delims[1] = "";
            delims[2] = "";
            delims[3] = "";
            delims[4] = "";
            delims[5] = "";
            }
        /// <summary>
        /// Copies up to six strings into the fixed slots; slots the array does not reach become "",
        /// extra entries are ignored, and a null array leaves the current delimiters unchanged.
        /// </summary>
        public void SetDelims(string[] delims)
            {
            if (delims == null)
                return;

            if(delims.Length>=1)
                this.delims[0] = delims[0];
            else
                this.delims[0] ="";


            if (delims.Length >= 2)
                this.delims[1] = delims[1];
            else
                this.delims[1] = "";


            if (delims.Length >= 3)
                this.delims[2] = delims[2];
            else
                this.delims[2] = "";

            
            if (delims.Length >= 4)
                this.delims[3] = delims[3];
            else
                this.delims[3] = "";
            

            if (delims.Length >= 5)
                this.delims[4] = delims[4];
            else
                this.delims[4] = "";

            
            if (delims.Length >= 6)
                this.delims[5] = delims[5];
            else
                this.delims[5] = "";
            }
        /// <summary>
        /// Keeps only non-null attachments whose file exists and whose extension is ".pdf" in any
        /// letter case.
        /// </summary>
        public void AddFiles(List<EMailAttachment> files)
            {
            foreach (EMailAttachment emAtt in files)
                {
                if (emAtt == null)
                    continue;
                if (!File.Exists(emAtt.FilePath))
                    continue;
                string ext = Path.GetExtension(emAtt.FilePath).ToLower();
                if (ext != ".pdf")
                    continue;

                this.files.Add(emAtt);
                }
            }

        private string GetAddresses(string source, string preambul, string postambul, bool validate)
            {
            // Both markers must be non-empty; otherwise nothing is searched and "" is returned.
            if (preambul.Length == 0 || postambul.Length == 0)
                {
                return "";
                }
            string ret = "";
            int k = 0;
            while (true)
                {
                k = source.IndexOf(preambul, k);
                if (k < 0)
                    break;

                int j = -1;
                if (postambul.Length != 0)
                    {
                    j = source.IndexOf(postambul, k + preambul.Length);
                    // A begin marker without a later end marker ends the scan; its text is not
                    // used.
                    if (j < 0)
                        break;
                    }
                else
                    {
                    j = source.Length;
                    }

                string[] sAdd = source.Substring(k + preambul.Length, j - k - preambul.Length).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string sAdd1 in sAdd)
                    {
                    string s1 = sAdd1.Trim();
                    if (s1.Length == 0)
                        continue;

                    bool ok = false;
                    try
                        {
                        if (validate)
                            {
                            ok = emailValidator.IsMatch(s1);
                            }
                        else
                            {
                            ok = true;
                            }
                        }
                    catch { }
                    if (ok)
                        ret += s1 + ";";
                    }

                // Scanning resumes after the end marker. The loop stops once the rest of the text
                // is no longer than the two markers together, where only an empty pair would fit
                // and it adds nothing.
                k = j + postambul.Length;

                if (k >= source.Length - preambul.Length - postambul.Length)
                    break;

                    

                }
            return ret;
            }

        /// <summary>
        /// For each PDF, gathers addresses page by page for each configured marker pair, applies
        /// ignoreFirst and useAdresses to the TO addresses of that file, and then appends the
        /// result to running strings. Those strings are split into the lists at the end.
        /// </summary>
        public void GetAddresses(bool validate)
            {
            if (files == null)
                return;
            string TOss = ""; //to be converted to arrays
            string CCss = "";
            string BCCss = "";
            
            if (delims == null)
                return;

            foreach (EMailAttachment emAtt in files)
                {
                string ext = Path.GetExtension(emAtt.FilePath).ToLower();
                if (ext != ".pdf")
                    continue;

                string To1 = "";
                string CC1 = "";
                string BCC1 = "";
                try
                    {

                    // The using block disposes the document even when text extraction fails.
                    using (PdfDocument pdfDocument = new PdfDocument(emAtt.FilePath))
                        {
                            
                        int pagesCount = pdfDocument.Pages.Count;
                        if (pagesCount > 0)
                            {
                            
                            foreach (PdfPage pg in pdfDocument.Pages)
                                {
                                string pageText = "";
                                try
                                    {
                                    // A page whose text cannot be read counts as empty; the
                                    // remaining pages are still scanned.
                                    pageText = pg.TextRegion.TextContent;
                                    }
                                catch { }
                                if (pageText != null)
                                    {
                                    if (delims[0].Length > 0 && delims[1].Length > 0)
                                        {
                                        To1 += GetAddresses(pageText, delims[0], delims[1], validate);

                                        }
                                    if (delims[2].Length > 0 && delims[3].Length > 0)
                                        {
                                        CC1 += GetAddresses(pageText, delims[2], delims[3], validate);

                                        }
                                    if (delims[4].Length > 0 && delims[5].Length > 0)
                                        {
                                        BCC1 += GetAddresses(pageText, delims[4], delims[5], validate);

                                        }
                                    }
                                if (searchOnlyFirstPage)
                                    break;
                                    
                                }
                            }
                        }


                    }
                catch { }


                if (ignoreFirst && ignoreFirstNum > 0)
                    {
                    // Drops the first ignoreFirstNum TO addresses of this file: "a;b;c;" with 1
                    // becomes "b;c;", and if ignoreFirstNum is not smaller than the count, TO
                    // becomes empty.
                    string[] z = To1.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
                    To1 = "";
                    if (ignoreFirstNum < z.Length)                  
                        {
                        for (int ii = ignoreFirstNum; ii < z.Length; ii++)
                            {
                            string zz = z[ii].Trim();
                            if (zz.Length == 0)
                                continue;
                            To1 += z[ii] + ";";
                            }
                        }
                  

                    }

                // useFirst keeps only the first remaining TO address of this file, so each file
                // adds at most one TO.
                if (useAdresses == SearchEMailUseAddresses.useFirst && To1.Length > 0)
                    {
                    string[] z = To1.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
                    To1 = z[0] + ";";             
                    }
                // useAllToCc keeps the first TO address and moves the rest to CC: "a;b;c;" gives
                // TO "a;" and adds "b;c;" to CC.
                if (useAdresses == SearchEMailUseAddresses.useAllToCc && To1.Length > 0)
                    {
                    string[] z = To1.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);
                    To1 = z[0] + ";";  
                    for (int ii=1; ii< z.Length;ii++)
                        {
                        CC1 += z[ii] + ";";

                        }
                    }

                // A string that is only ";" is skipped so it does not add an empty entry.
                if (To1.Length > 0 && To1.ToLower() != ";")
                    TOss += To1;
                if (CC1.Length > 0 && CC1.ToLower() != ";")
                    CCss += CC1;
                if (BCC1.Length > 0 && BCC1.ToLower() != ";")
                    BCCss += BCC1;


                }

            // The lists are rebuilt from scratch, and empty entries are removed by the split;
            // duplicates across pages or files stay.
            TOs = new List<string>(TOss.Split(splitChars, StringSplitOptions.RemoveEmptyEntries));
            CCs = new List<string>(CCss.Split(splitChars, StringSplitOptions.RemoveEmptyEntries));
            BCCs = new List<string>(BCCss.Split(splitChars, StringSplitOptions.RemoveEmptyEntries));
            }
        }

    #endregion

    [ComVisibleAttribute(false)]
    class FromSearchedAttachments
        {
        internal bool searchAtts = false;
        internal string searchAttsBegin = "$AB$";
        internal string searchAttsEnd = "$AE$";

        internal string searchAttsDefaultFolder = "";
        internal bool searchAttsNoCompletePath = false;

        /// <summary>
        /// Both lists are instance state filled by SearchPaths and are not cleared inside these
        /// methods.
        /// </summary>
        List<string> origPaths = new List<string>();
        List<string> completePaths = new List<string>();

        public FromSearchedAttachments()
            {
            }

        /// <summary>
        /// Reads marker paths from every given file, resolves them, and wraps each resolved path in
        /// a new attachment whose display name is the file name.
        /// </summary>
        public List<EMailAttachment> SearchPaths(List<EMailAttachment> files)
            {

            foreach (EMailAttachment emAtt in files)
                {
                origPaths.AddRange(GetSearchAttachments(emAtt.FilePath));
                }
            SetCompletePaths();

            List<EMailAttachment> retAtt = new List<EMailAttachment>();   
            foreach (string s in completePaths)
                {
                EMailAttachment nwAtt = new EMailAttachment();
                nwAtt.FilePath = s;
                nwAtt.Display = Path.GetFileName(s);
                retAtt.Add(nwAtt);
                }
            return retAtt;
            }
        /// <summary>
        /// Keeps paths that exist as written, otherwise tries them under searchAttsDefaultFolder.
        /// If every path resolved it stops; otherwise, when searchAttsNoCompletePath is set, the
        /// user may pick files. The dialog also opens when no paths were found at all.
        /// </summary>
        private void SetCompletePaths()
            {
            if (origPaths.Count > 0)
                {
                foreach (string orPa in origPaths)
                    {
                    if (File.Exists(orPa))
                        {
                        completePaths.Add(orPa);
                        continue;
                        }
                    // Joins folder and relative path with exactly one backslash: "C:\docs\" with
                    // "\sub\b.pdf" becomes "C:\docs\sub\b.pdf".
                    string comPath = searchAttsDefaultFolder.TrimEnd('\\') + "\\" + orPa.Trim('\\');
                    if (File.Exists(comPath))
                        {
                        completePaths.Add(comPath);
                        continue;

                        }

                    }
                // Paths that resolve neither way are left out, so the counts differ and the dialog
                // step below is reached.
                if (completePaths.Count == origPaths.Count)
                    return;
                }

            if (searchAttsNoCompletePath)
                {
                OpenFileDialog o = new OpenFileDialog();
                o.Multiselect = true;
                o.RestoreDirectory = true;
                if (searchAttsDefaultFolder.Trim().Length > 0)
                    {
                    o.InitialDirectory = searchAttsDefaultFolder;
                    }
                // Chosen files are added as extra resolved paths; cancelling the dialog adds
                // nothing.
                if (o.ShowDialog() == DialogResult.OK)
                    {
                    foreach (string s in o.FileNames)
                        completePaths.Add(s);
                    }
                }


            }
        

    

        /// <summary>
        /// Returns an empty array for a null or missing file, or when either marker is null or
        /// blank. Only when both markers have text is the PDF opened and every page scanned.
        /// </summary>
        private string[] GetSearchAttachments(string filePath)
            {
            List<string> retPaths = new List<string>();

            #region test input data

            if (filePath == null)//test files
                return retPaths.ToArray();

            if (!File.Exists(filePath))
                return retPaths.ToArray();

            if (searchAttsBegin == null || searchAttsEnd == null) //test begin end patterns
                return retPaths.ToArray();
            if (searchAttsBegin.Trim().Length == 0 && searchAttsEnd.Trim().Length == 0)
                return retPaths.ToArray();
            if (searchAttsBegin.Trim().Length == 0 && searchAttsEnd.Trim().Length > 0)
                return retPaths.ToArray();
            if (searchAttsBegin.Trim().Length > 0 && searchAttsEnd.Trim().Length == 0)
                return retPaths.ToArray();
            #endregion

            try
                {

                using (PdfDocument pdfDocument = new PdfDocument(filePath))
                    {

                    int pagesCount = pdfDocument.Pages.Count;
                    if (pagesCount > 0)
                        {
                        foreach (PdfPage pg in pdfDocument.Pages)
                            {
                             
                           string pageText = "";
                            try
                                {
                                pageText = pg.TextRegion.TextContent;
                                }
                            catch { }
                            if (pageText != null)
                                {
                                    retPaths.AddRange(GetFilePaths(pageText));
                                }

                             
                           
                            }
                        }
                    }


                }
            catch { }
            return retPaths.ToArray();
            }

        /// <summary>
        /// Splits each run between the markers on ';' and trims entries: "$AB$ a.pdf; sub\b.pdf
        /// $AE$" gives "a.pdf" and "sub\b.pdf". A begin marker with no end marker after it ends the
        /// scan.
        /// </summary>
        private string[] GetFilePaths(string source)
            {
            List<string> ret = new List<string>();
            int k = 0;
            while (true)
                {
                k = source.IndexOf(searchAttsBegin, k);
                if (k < 0)
                    break;

                int j = -1;

                j = source.IndexOf(searchAttsEnd, k + searchAttsBegin.Length);
                if (j < 0)
                     break;

                string[] sAdd = source.Substring(k + searchAttsBegin.Length, j - k - searchAttsBegin.Length).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string sAdd1 in sAdd)
                    {
                    string s1 = sAdd1.Trim();
                    if (s1.Length == 0)
                        continue;

                    ret.Add(s1.Trim());
                    }

                // Resumes after the end marker and stops when the remaining text could hold at
                // most an empty marker pair, which would add nothing.
                k = j + searchAttsEnd.Length;

                if (k >= source.Length - searchAttsBegin.Length - searchAttsEnd.Length)
                    break;
                }
            return ret.ToArray();
            }

        }

    }
