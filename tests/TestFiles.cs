/*
 * Helpers the tests share: a fresh temp folder for each call, PDFs written with PdfPig from given
 * page texts, attachments shown under their file name, and a single call that prepares a message
 * from a template.
 */
using System;
using System.IO;
using TaldaZa;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

// EMailOptions.Variables is static, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TaldaZa.Tests
{
    static class TestFiles
    {
        public static string NewFolder()
        {
            // A GUID folder under TaldaZaTests keeps each test's files apart; nothing here deletes
            // them.
            string folder = Path.Combine(Path.GetTempPath(), "TaldaZaTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes a PDF with one page a string; lines are split at '\n'.
        /// </summary>
        public static string Pdf(string path, params string[] pages)
        {
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (string page in pages)
            {
                // Pages are 595 by 842 points. Text starts at y 800 and each line moves down 20
                // points, so the lines keep their order top to bottom. An empty string still adds
                // a page.
                PdfPageBuilder pageBuilder = builder.AddPage(595, 842);
                double y = 800;
                foreach (string line in page.Split('\n'))
                {
                    pageBuilder.AddText(line, 12, new PdfPoint(40, y), font);
                    y -= 20;
                }
            }
            File.WriteAllBytes(path, builder.Build());
            return path;
        }

        public static EMailAttachment Attachment(string path)
        {
            return new EMailAttachment(path, Path.GetFileName(path));
        }

        /// <summary>
        /// Sets the template and the extra attachments before PrepareOptions runs, the same order
        /// the example program uses.
        /// </summary>
        public static SendEMailOptions Prepare(EMailOptions template, params EMailAttachment[] additional)
        {
            SendEMailOptions send = new SendEMailOptions();
            send.EMailTemplateOptions = template;
            send.AdditionalAttachments = additional;
            send.PrepareOptions();
            return send;
        }
    }
}
