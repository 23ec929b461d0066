using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;

namespace GrapeCity.ActiveReports.Export.Pdf.Section.Signing
{
	using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
	using Image = GrapeCity.ActiveReports.Document.Drawing.Image;

	/// <summary>
	/// A value of the signature and whether the visible stamp shows it (with its label).
	/// </summary>
	public class SignatureField<T>
	{
		public SignatureField() { }

		public SignatureField(T value, bool visible)
		{
			Value = value;
			Visible = visible;
		}

		public T Value { get; set; }
		public bool Visible { get; set; } = true;
		public bool ShowLabel { get; set; } = true;

		public override string ToString() => Value?.ToString() ?? string.Empty;
	}

	/// <summary>
	/// The time stamp authority that stamps the signature.
	/// </summary>
	public sealed class SignatureTimeStamp
	{
		public string ServerUrl { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
	}

	/// <summary>
	/// The signature's visible stamp: where it stands (inches, on a 1-based page) and its text and image.
	/// </summary>
	public sealed class PdfStamp
	{
		/// <summary>A text that replaces the lines made from the signature's visible fields.</summary>
		public string CustomText { get; set; }
		public Image Image { get; set; }
		public Font Font { get; set; }
		public RectangleF Bounds { get; set; }
		public int PageIndex { get; set; }
		public Color TextColor { get; set; }
		public Alignment TextAlignment { get; set; }
		public RectangleF TextRectangle { get; set; }
		public Alignment ImageAlignment { get; set; }
		public RectangleF ImageRectangle { get; set; }
	}

	/// <summary>
	/// The digital signature the PDF export puts on the document: the certificate, the signer's fields and the stamp.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class PdfSignature
	{
		public X509Certificate2 Certificate { get; set; }
		public SignatureField<string> Name { get; set; } = new SignatureField<string>();
		public SignatureField<string> DistinguishedName { get; set; } = new SignatureField<string>();
		public SignatureField<DateTime> SignDate { get; set; } = new SignatureField<DateTime>();
		public SignatureField<string> Contact { get; set; } = new SignatureField<string>();
		public SignatureField<string> Reason { get; set; } = new SignatureField<string>();
		public SignatureField<string> Location { get; set; } = new SignatureField<string>();
		public CertificationLevel CertificationLevel { get; set; }
		public SignatureFormat SignatureFormat { get; set; }
		public SignatureDigestAlgorithm SignatureDigestAlgorithm { get; set; }
		public SignatureTimeStamp TimeStamp { get; set; }
		public VisibilityType VisibilityType { get; set; }
		public PdfStamp Stamp { get; set; } = new PdfStamp();
	}
}
