using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Export.Pdf.Internal;

namespace GrapeCity.ActiveReports.Export.Pdf.Page
{
	/// <summary>
	/// Specifies how the document should be displayed when it is opened.
	/// </summary>
	[Flags, TypeConverter(typeof(FlagsEnumConverter))]
	public enum DisplayMode
	{
		/// <summary>
		/// Neither document outline nor thumbnail images visible
		/// </summary>
		[LocalizedDescription("DisplayMode_None")]
		None = 0,
		/// <summary>
		/// Document outline visible 
		/// </summary>
		[LocalizedDescription("DisplayMode_Outlines")]
		Outlines = 1,
		/// <summary>
		/// Thumbnail images visible 
		/// </summary>
		[LocalizedDescription("DisplayMode_Thumbs")]
		Thumbs = 2,
		/// <summary>
		/// Full-screen mode, with no menu bar, window
		/// controls, or any other window visible
		/// </summary>
		[LocalizedDescription("DisplayMode_FullScreen")]
		FullScreen = 4
	}

	/// <summary>
	/// Represents the PDF version the exporter should target when exporting.
	/// </summary>
	[TypeConverter(typeof(EnumTypeConverter))]
	public enum PdfVersion
	{
		/// <summary>
		/// PDF Version 1.2 
		/// </summary>
		Pdf12 = 1,
		/// <summary>
		/// PDF Version 1.3 
		/// </summary>
		Pdf13 = 2,
		/// <summary>
		/// PDF Version 1.4 
		/// </summary>
		Pdf14 = 3,
		/// <summary>
		/// PDF 1.5 
		/// </summary>
		Pdf15 = 4,
		/// <summary>
		/// PDF 1.6 
		/// </summary>
		Pdf16 = 5,
		/// <summary>
		/// PDF 1.7 
		/// </summary>
		Pdf17 = 6,
		/// <summary>
		/// PDF 2.0
		/// </summary>
		Pdf20 = 7,
		/// <summary>
		/// PDF/A-1b
		/// </summary>
		PDFA1b = 11,
		/// <summary>
		/// PDF/A-1a
		/// </summary>
		PDFA1a = 12,
		/// <summary>
		/// PDF/A-2b
		/// </summary>
		PDFA2b = 13,
		/// <summary>
		/// PDF/A-2u
		/// </summary>
		PDFA2u = 14,
		/// <summary>
		/// PDF/A-2a
		/// </summary>
		PDFA2a = 15,
		/// <summary>
		/// PDF/A-3b
		/// </summary>
		PDFA3b = 16,
		/// <summary>
		/// PDF/A-3u
		/// </summary>
		PDFA3u = 17,
		/// <summary>
		/// PDF/A-3a
		/// </summary>
		PDFA3a = 18,
		/// <summary>
		/// PDF/UA
		/// </summary>
		PDFUA1 = 19
	}

	/// <summary>
	/// Indicates strength of font embedding in generated file.
	/// </summary>
	[TypeConverter(typeof(EnumTypeConverter))]
	public enum FontEmbedding
	{
		/// <summary>
		/// Embed all fonts.
		/// </summary>
		All = 0,
		/// <summary>
		/// Embed subset of fonts.
		/// </summary>
		Partial = 1,
		/// <summary>
		/// Do not embed fonts.
		/// </summary>
		None = 2
	}

	/// <summary>
	/// Permission types used for setting document permission restrictions in PDF format.
	/// </summary>
	[Flags, TypeConverter(typeof(FlagsEnumConverter))]
	public enum PdfPermissions
	{
		/// <summary>
		/// Default set of permissions.
		/// Equals AllowPrint | AllowModifyContents | AllowCopy | AllowModifyAnnotations | AllowFillIn | AllowAccessibleReaders | AllowAssembly
		/// </summary>
		[LocalizedDescription("PdfPermissions_Default")]
		Default = 1852,
		/// <summary>
		/// No permissions give to document readers, nothing allowed
		/// Will be set if not used anything
		/// </summary>
		[LocalizedDescription("PdfPermissions_None")]
		None = 0,
		/// <summary>
		/// Permits printing of the document
		/// </summary>
		[LocalizedDescription("PdfPermissions_AllowPrint")]
		AllowPrint = 4,
		/// <summary>
		/// Permits modification of the contents of the document other than the operations permitted by EDIT.
		/// </summary>
		[LocalizedDescription("PdfPermissions_AllowModifyContents")]
		AllowModifyContents = 8,
		/// <summary>
		/// Permits copying or otherwise extracting text and graphics from the document
		/// </summary>
		[LocalizedDescription("PdfPermissions_AllowCopy")]
		AllowCopy = 16,
		/// <summary>
		/// Permits adding or modifying text annotations, filling in interactive form fields, and, if
		/// EDIT is also permitted, creating or modifying interactive form fields (including signature fields).
		/// </summary>
		[LocalizedDescription("PdfPermissions_AllowModifyAnnotations")]
		AllowModifyAnnotations = 32,
		/// <summary>
		/// Permits use of interactive form fields (including signature fields) and adding form fields.
		/// </summary>
		[LocalizedDescription("PdfPermissions_AllowFillIn")]
		AllowFillIn = 256,
		/// <summary>
		/// Permits extracting text and graphics to support assistive technology.
		/// </summary>
		[LocalizedDescription("PdfPermissions_AllowAccessibleReaders")]
		AllowAccessibleReaders = 512,
		/// <summary>
		/// Permits inserting, rotating, or deleting pages and creating navigation (thumbnail) links.
		/// </summary>
		[LocalizedDescription("PdfPermissions_AllowAssembly")]
		AllowAssembly = 1024
	}
}
