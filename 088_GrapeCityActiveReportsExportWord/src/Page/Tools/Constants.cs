/*
 * Holds the string constants shared by the Word export: option names, HTML fragments that mark
 * Word sections and page breaks, MIME HTML header pieces, and footnote and endnote separator
 * identifiers together with their mso- style names. Nearly all are compile-time constants.
 * DDGenerator is read from a resource when the class is initialized, and ProfessionalEdition is a
 * static field that can be reassigned.
 */
using System;

namespace GrapeCity.ActiveReports.Export.Word.Page.Tools
{
	#region Constants

	/// <summary>
	/// Summary description for Constants.
	/// </summary>
    internal static class Constants
    {
		/// <summary>
		/// Names of export options such as line breaking and the document properties written into
		/// the output.
		/// </summary>
		public const string LineBreaking = "LineBreaking";
        public const string Author = "Author";
		public const string Generator = "Generator";
		public const string Title = "Title";
		public const string Categories = "Categories";

        public const string Pagination = "Pagination";
        public const string PageWidth = "PageWidth";
		public const string PageHeight = "PageHeight";


		public const string BaseHref = "BaseHref";
        public const string BaseUrl = "BaseUrl";
        public const string UseMhtOutput = "UseMhtOutput";
        public const string WebViewer = "WebViewer";
	    public const string FixedPageLayout = "FixedPageLayout";
        public const string FileFormat = "FileFormat";
	    public const string TOCAutoUpdate = "TOCAutoUpdate";
	    public const string CompanyName = "CompanyName";
	    public const string PaperSize = "PaperSize";
	    public const string Orientation = "Orientation";
	    public const string PageSettings = "PageSettings";

        public const string WritePassword = "WritePassword";
        public const string Password = "Password";
        public const string ReadOnlyRecommended = "ReadOnlyRecommended";
        public const string SecuritySettings = "SecuritySettings";
        public const string DpiX = "DpiX";
        public const string DpiY = "DpiY";
        public const string DocumentCompatibilityVersion = "DocumentCompatibilityVersion";
		/// <summary>
		/// Not a const, because the value comes from a resource string read when the class is first
		/// used.
		/// </summary>
		public static readonly string DDGenerator = AR.RtfResources.CreatedBy;
		/// <summary>
		/// Neither const nor readonly, so any code in the assembly can change this value at run
		/// time.
		/// </summary>
		public static string ProfessionalEdition = "ProfessionalEdition";
		public const string ImageShapeTypeId = "#_x0000_t75";

		public const string On = "on";
		public const string Off = "off";
		/// <summary>
		/// Matches the "xmlns:o" prefix declared in DocumentNamespaces, so attributes named with it
		/// resolve to the Office namespace.
		/// </summary>
		public const string OfficePrefix = "o:";

		/// <summary>
		/// Two meta tags joined by a newline: one declares UTF-8 HTML content and the other sets
		/// ProgId so the page is treated as a Word document.
		/// </summary>
		public const string ProgIdMetaTag = "<meta http-equiv=\"content-type\" content=\"text/html;charset=UTF-8\" />\n<meta name=\"ProgId\" content=\"Word.Document\" />";
		public const string PageSection = "page Section";
		public const string DivPageSection = "div.Section";
		public const string StylePageSection = "page:Section";
		/// <summary>
		/// A line break that forces a new page and marks it with mso-break-type as a section break.
		/// </summary>
		public const string PageBreak = "<br clear=\"all\" style='page-break-before:always;mso-break-type:section-break' />";
		/// <summary>
		/// Rule drawn a third of the page wide; ContiniousSeparator below draws it at full width.
		/// </summary>
		public const string Separator = "<hr align=left size=1 width=\"33%\">";
		public const string ContiniousSeparator = "<hr align=left size=1>";

		public const string MhtMimeVersion = "MIME-Version: 1.0";
		public const string MhtBoundary = "----=_NextPart_01C72A74.AC06D3D0";
		/// <summary>
		/// Built from MhtBoundary at compile time, so the header and the part boundaries always use
		/// the same text.
		/// </summary>
		public const string MhtContentHeader = "Content-Type: multipart/related; boundary=\"" + MhtBoundary + "\"";
		public const string MhtContentLocation = "Content-Location: ";
		public const string MhtContentTransferEncoding = "Content-Transfer-Encoding: ";
		public const string MhtContentType = "Content-Type: ";
		public const string MhtPrefix = "3D";

		/// <summary>
		/// Short identifiers for the four separators; the lines further down give the matching mso-
		/// style property names.
		/// </summary>
		public const string FootnoteSeparatorId  = "fs";
		public const string FootnoteContinuationSeparatorId = "fcs";
		public const string EndnoteSeparatorId = "es";
		public const string EndnoteContinuationSeparatorId = "ecs";

		public const string FootnoteSeparator = "mso-footnote-separator";
		public const string FootnoteContinuationSeparator = "mso-footnote-continuation-separator";
		public const string EndnoteSeparator = "mso-endnote-separator";
		public const string EndnoteContinuationSeparator = "mso-endnote-continuation-separator";
	}
	#endregion
}
