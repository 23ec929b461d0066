using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using GrapeCity.ActiveReports.Core.Export.Pdf.Settings;
using GrapeCity.ActiveReports.Export.Pdf;
using GrapeCity.ActiveReports.Export.Pdf.Section.Signing;
using DisplayMode = GrapeCity.ActiveReports.Export.Pdf.Section.DisplayMode;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using PdfPermissions = GrapeCity.ActiveReports.Export.Pdf.Section.PdfPermissions;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Section
{
	/// <summary>
	/// The PDF versions the section export writes; the names are those of the section PdfExport's version, which is
	/// mapped to this one by name.
	/// </summary>
	public enum PdfVersion
	{
		Pdf11 = 0,
		Pdf12 = 1,
		Pdf13 = 2,
		Pdf14 = 3,
		Pdf15 = 4,
		Pdf16 = 5,
		Pdf17 = 6,
		Pdf20 = 7,
		PDFA1b = 11,
		PDFA1a = 12,
		PDFA2b = 13,
		PDFA2u = 14,
		PDFA2a = 15,
		PDFA3b = 16,
		PDFA3u = 17,
		PDFA3a = 18,
		PDFUA1 = 19
	}

	/// <summary>
	/// What the section PdfExport hands to the export service: the document options, watermark, security, print
	/// presets, attachments, metadata and signature.
	/// </summary>
	public sealed class PdfSettings
	{
		public bool ExportBookmarks { get; set; } = true;
		public PdfVersion Version { get; set; } = PdfVersion.Pdf14;
		public string NeverEmbedFonts { get; set; } = string.Empty;
		public bool PrintOnOpen { get; set; }
		/// <summary>JPEG quality, 1 to 100.</summary>
		public int ImageQuality { get; set; } = 100;
		public DocumentOptions Options { get; } = new DocumentOptions();
		public WatermarkOptions Watermark { get; } = new WatermarkOptions();
		public SecurityOptions Security { get; } = new SecurityOptions();
		public PrintPresets PrintPresets { get; } = new PrintPresets();
		public List<AttachmentInfo> Attachments { get; } = new List<AttachmentInfo>();
		public List<AdditionalMetadataInfo> AdditionalMetadata { get; } = new List<AdditionalMetadataInfo>();
		public PdfSignature Signature { get; } = new PdfSignature();

		public sealed class DocumentOptions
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
		}

		public sealed class WatermarkOptions
		{
			public bool PrintOnly { get; set; }
			public FontStyle FontStyle { get; set; }
			public string Text { get; set; }
			public float FontSize { get; set; }
			public string FontName { get; set; }
			public Color Color { get; set; }
			public int Angle { get; set; }
		}

		public sealed class SecurityOptions
		{
			public bool Encrypt { get; set; }
			public PdfPermissions Permissions { get; set; } = PdfPermissions.Default;
			public string UserPassword { get; set; }
			public string OwnerPassword { get; set; }
		}
	}

	/// <summary>
	/// The digital signature to put on the exported document: the certificate, its texts and its visible stamp.
	/// </summary>
	public sealed class PdfSignature
	{
		public string Location { get; set; }
		public string Reason { get; set; }
		public string SignerName { get; set; }
		public string ContactInfo { get; set; }
		public X509Certificate2 Certificate { get; set; }
		/// <summary>The signing time, in the invariant culture's format.</summary>
		public string SigningDateTime { get; set; }
		public CertificationLevel SignatureCertificationLevel { get; set; }
		public SignatureFormat SignatureFormat { get; set; }
		public SignatureDigestAlgorithm SignatureDigestAlgorithm { get; set; }
		public TimeStampServer TimeStamp { get; } = new TimeStampServer();
		public SignatureStamp Stamp { get; } = new SignatureStamp();

		public sealed class TimeStampServer
		{
			public string ServerUrl { get; set; }
			public string UserName { get; set; }
			public string Password { get; set; }
		}
	}

	/// <summary>
	/// The signature's visible stamp; bounds and rectangles are in inches.
	/// </summary>
	public sealed class SignatureStamp
	{
		public VisibilityType VisibilityType { get; set; }
		public string Text { get; set; }
		public byte[] ImageBytes { get; set; }
		public GrapeCity.ActiveReports.Document.Drawing.Font Font { get; set; }
		public RectangleF Bounds { get; set; }
		public int PageIndex { get; set; }
		public Color TextColor { get; set; }
		public Alignment TextAlignment { get; set; }
		public RectangleF TextRectangle { get; set; }
		public Alignment ImageAlignment { get; set; }
		public RectangleF ImageRectangle { get; set; }
	}
}
