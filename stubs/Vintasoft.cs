/*
 * Stand-in for the outside PDF library whose PdfDocument, PdfPage and text region
 * SendEMailOptions, FromFilesAddresses and FromSearchedAttachments read. No package registry here
 * serves it, so it hands the work on to the served package PdfPig: it opens the file and gives
 * each page's text. A file that is not a PDF throws.
 */
using System;
using System.Collections.Generic;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace Vintasoft.Imaging
{
    public class TextRegion
    {
        public string TextContent { get; private set; }

        internal TextRegion(string textContent)
        {
            TextContent = textContent;
        }
    }
}

namespace Vintasoft.Imaging.Pdf.Tree
{
    public class PdfPage
    {
        public TextRegion TextRegion { get; private set; }

        internal PdfPage(UglyToad.PdfPig.Content.Page page)
        {
            // Keeps words and lines apart in the order the page draws them.
            TextRegion = new TextRegion(ContentOrderTextExtractor.GetText(page));
        }
    }
}

namespace Vintasoft.Imaging.Pdf
{
    public class PdfDocument : IDisposable
    {
        public List<Tree.PdfPage> Pages { get; private set; }

        /// <summary>
        /// Reads every page's text when the file is opened, then closes the file.
        /// </summary>
        public PdfDocument(string path)
        {
            Pages = new List<Tree.PdfPage>();
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(path))
            {
                foreach (UglyToad.PdfPig.Content.Page page in document.GetPages())
                {
                    Pages.Add(new Tree.PdfPage(page));
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
