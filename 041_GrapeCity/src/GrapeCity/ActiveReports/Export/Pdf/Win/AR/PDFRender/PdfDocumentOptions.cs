/*
 * Holds the document-level settings a PDF export reads: viewer display flags, print presets, the
 * information dictionary's text fields, creation date, metadata and attachments.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Export.Pdf.Settings;
using GrapeCity.ActiveReports.Export.Pdf.Section;
using GrapeCity.ActiveReports.Export.Pdf.Section.PDFRender;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender
{
    internal sealed class PdfDocumentOptions : IPdfDocumentOptions
    {
        public PdfDocumentOptions()
        {
            // Text fields start empty rather than null, and the info dictionary writer skips empty
            // values, so unset fields are left out. Creator and Producer default to the product
            // name.
            Title = "";
            Author = "";
            Subject = "";
            Keywords = "";
            Creator = Resources.ProductName;
            Producer = Resources.ProductName;
        }

        #region Implementation of IPdfDocumentOptions

        public bool HideToolbar { get; set; }

        public bool HideMenubar { get; set; }

        public bool HideWindowUI { get; set; }

        public bool FitWindow { get; set; }

        public bool CenterWindow { get; set; }

        public bool DisplayTitle { get; set; }

        public DisplayMode DisplayMode { get; set; }
        public PrintPresets PrintPresets { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        public string Subject { get; set; }

        public string Keywords { get; set; }

        public string Creator { get; set; }

        public string Producer { get; set; }

        /// <summary>
        /// The constructor does not set this, so it stays default(DateTime) unless assigned; the
        /// lists likewise start as null.
        /// </summary>
        public DateTime CreationDate { get; set; }

        public bool OnlyForPrint { get; set; }

        public List<AdditionalMetadataInfo> AdditionalMetadata { get; set; }

        public List<AttachmentInfo> Attachments { get; set; }

        #endregion
    }
}
