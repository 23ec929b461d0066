using System.Security.Cryptography.X509Certificates;
using GrapeCity.ActiveReports.Export.Pdf.Section.Signing;
using GrapeCity.Documents.Pdf.Security;

namespace GrapeCity.ActiveReports.Export.Pdf.Settings
{
	/// <summary>
	/// Signing settings of the page PDF export (<see cref="Page.PdfSettings.SigningInfo"/>): the document is
	/// signed (PdfSigner) exactly when a <see cref="Certificate"/> is given.
	/// </summary>
	public sealed class SigningInfo
	{
		public X509Certificate2 Certificate { get; set; }
		public SignatureStamp Stamp { get; set; } = new SignatureStamp();
		public TimeStamp TimeStamp { get; set; }
		public SignatureFormat Pkcs7SignatureFormat { get; set; }
		/// <summary> Object identifier of the digest algorithm. </summary>
		public string HashAlgorithms { get; set; }
		public string ContactInfo { get; set; }
		public string Reason { get; set; }
		public string Location { get; set; }
		public string SignerName { get; set; }
		/// <summary> Signing time as invariant text; the current time when empty. </summary>
		public string SigningDateTime { get; set; }
		public CertificationLevel? SignatureCertificationLevel { get; set; }
	}
}
