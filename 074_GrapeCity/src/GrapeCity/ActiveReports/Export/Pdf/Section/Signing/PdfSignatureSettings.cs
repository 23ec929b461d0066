using System;

namespace GrapeCity.ActiveReports.Export.Pdf.Section.Signing
{
	/// <summary>
	/// Signature digest algorithm.
	/// </summary>
	public enum SignatureDigestAlgorithm
	{
		/// <summary>
		/// Secure Hash Algorithm with 160-bit digest.
		/// </summary>
		SHA1,
		/// <summary>
		/// Secure Hash Algorithm 2 with 256-bit digest.
		/// </summary>
		SHA256,
		/// <summary>
		/// Secure Hash Algorithm 2 with 384-bit digest.
		/// </summary>
		SHA384,
		/// <summary>
		/// Secure Hash Algorithm 2 with 512-bit digest.
		/// </summary>
		SHA512
	}

	/// <summary>
	/// Security level after signing the PDF document.
	/// </summary>
	public enum CertificationLevel
	{
		/// <summary>
		/// Normal PDF signature. Changes to the document are allowed after signing.
		/// </summary>
		NotCertified = 0,
		/// <summary>
		/// After signing the PDF document, no further changes are permitted.
		/// </summary>
		NoChangesAllowed = 1,
		/// <summary>
		/// After signing the PDF document, the only changes permitted are filling in forms and further signing.
		/// </summary>
		FormFilling = 2,
		/// <summary>
		/// After signing the PDF document, the only changes permitted are filling in forms, further signing and annotations.
		/// </summary>
		FormFillingAnnotations = 3
	}

	/// <summary>
	/// Signature format.
	/// </summary>
	public enum SignatureFormat
	{
		/// <summary>
		/// Signatures based on PKCS7 detached data (SHA256 or above recommended).
		/// </summary>
		adbe_pkcs7_detached,
		/// <summary>
		/// Signatures based on CAdES detached data (SHA256 or above recommended).
		/// </summary>
		ETSI_CAdES_detached,
		/// <summary>
		/// Deprecated in PDF 2.0.
		/// </summary>
		[Obsolete("Deprecated in PDF 2.0")]
		adbe_pkcs7_sha1
	}

	/// <summary>
	/// Type of signature visibility.
	/// </summary>
	public enum VisibilityType
	{
		/// <summary>
		/// Do not add visual appearance of signature.
		/// </summary>
		Invisible,
		/// <summary>
		/// Visual appearance of signature consists of text.
		/// </summary>
		Text,
		/// <summary>
		/// Visual appearance of signature consists of image.
		/// </summary>
		Image,
		/// <summary>
		/// Visual appearance of signature consists of image and text.
		/// </summary>
		ImageText
	}

	/// <summary>
	/// Image position alignment within the signature's visibility bounds.
	/// </summary>
	public enum Alignment
	{
		/// <summary>
		/// Aligned to right
		/// </summary>
		Right,
		/// <summary>
		/// Aligned to left
		/// </summary>
		Left,
		/// <summary>
		/// Aligned to center
		/// </summary>
		Center
	}
}
