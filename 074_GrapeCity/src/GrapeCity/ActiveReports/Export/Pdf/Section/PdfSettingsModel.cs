using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Export.Pdf.Settings;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.Export.Pdf.Section
{
	/// <summary>
	/// The document's password encryption and what its readers may do.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class PdfSecurity
	{
		public bool Encrypt { get; set; }
		public PdfPermissions Permissions { get; set; } = PdfPermissions.Default;
		public string UserPassword { get; set; }
		public string OwnerPassword { get; set; }
	}

	/// <summary>
	/// The document's information, how a viewer shows it, and its attachments and extra metadata.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class PdfDocumentOptions
	{
		public string Title { get; set; }
		public string Author { get; set; }
		public string Subject { get; set; }
		public string Keywords { get; set; }
		public string Application { get; set; }
		public bool FitWindow { get; set; }
		public DisplayMode DisplayMode { get; set; }
		public bool HideMenubar { get; set; }
		public bool HideToolbar { get; set; }
		public bool CenterWindow { get; set; }
		public bool DisplayTitle { get; set; }
		public bool HideWindowUI { get; set; }
		/// <summary>Whether the viewer opens the print dialog when the document opens.</summary>
		public bool OnlyForPrint { get; set; }
		public List<AttachmentInfo> Attachments { get; } = new List<AttachmentInfo>();
		public List<AdditionalMetadataInfo> AdditionalMetadata { get; } = new List<AdditionalMetadataInfo>();
	}

	/// <summary>
	/// A text drawn across each page (an annotation), at an angle in degrees.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class PdfWatermarkSettings
	{
		public string Text { get; set; }
		public string FontName { get; set; }
		public float FontSize { get; set; }
		public FontStyle FontStyle { get; set; }
		public Color Color { get; set; }
		public int Angle { get; set; } = 45;
		public bool PrintOnly { get; set; }
	}

	/// <summary>
	/// A custom document property, written to the document's information.
	/// </summary>
	public sealed class CustomProperty
	{
		public string Name { get; set; }
		public string Value { get; set; }
	}
}
