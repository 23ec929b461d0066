/*
 * Signs an existing PDF. The input stream is loaded into a new GcPdfDocument, the metadata and the
 * encryption handler are optionally replaced, and the settings of a PdfSignature are copied into a
 * SigningInfo. PdfSigner.Sign then writes the signed document to the output stream. Null streams
 * throw ArgumentNullException before any work starts. Every later failure, including enum-name
 * mismatches and null signature parts, is rethrown as a PdfSigningException with the original as
 * inner exception.
 */
using System;
using System.Globalization;
using System.IO;
using GrapeCity.ActiveReports.Core.Export.Pdf.GcPdf;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Export.Pdf.Section;
using GrapeCity.ActiveReports.Export.Pdf.Section.Signing;
using GrapeCity.ActiveReports.Export.Pdf.Settings;
using GrapeCity.ActiveReports.Export.Pdf.Win.AR.PDFRender;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Pdf;
using GrapeCity.Documents.Pdf.Security;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.Signing
{
	internal static class PdfSignatureExtension
	{
		public static void SignDigitally(this PdfSignature _signature, Stream inputStream, Stream output,
			IPdfDocumentOptions options, PdfVersion version, StandardSecurityHandlerRev6 sh)
		{
			if (inputStream == null)
			{
				throw new ArgumentNullException(nameof(inputStream));
			}
			if (output == null)
			{
				throw new ArgumentNullException(nameof(output));
			}
			try
			{
				GcPdfDocument document = new GcPdfDocument("YOUR-LICENSE-KEY");
				document.Load(inputStream);
				// With null options the metadata loaded from the input document is kept as it is.
				if (options != null)
				{
					document.Metadata = PdfExport.CreateMetadata(options, version);
				}
				if (sh != null)
				{
					document.Security.EncryptHandler = sh;
				}

				// Enum conversions below go by member name (ToString then Enum.Parse), so each
				// source value needs a member of the same name in the target enum, or Enum.Parse
				// throws. The timestamp is included only when the signature has one.
				var info = new SigningInfo()
				{
					Certificate = _signature.Certificate,
					Location = _signature.Location.Value,
					SignerName = _signature.Name.Value,
					ContactInfo = _signature.Contact.Value,
					Reason = _signature.Reason.Value,
					Pkcs7SignatureFormat = _signature.SignatureFormat,
					HashAlgorithms = PdfSignatureHelper.GetHashAlgorithms(_signature.SignatureDigestAlgorithm),
					SigningDateTime = _signature.SignDate.Value.ToString(CultureInfo.InvariantCulture),
					SignatureCertificationLevel =
						(Settings.CertificationLevel) Enum.Parse(typeof(Settings.CertificationLevel), _signature.CertificationLevel.ToString()),
					TimeStamp = _signature.TimeStamp == null
						? null
						: new TimeStamp(_signature.TimeStamp.ServerUrl.ToString(), _signature.TimeStamp.UserName,
							_signature.TimeStamp.Password, null),
					Stamp = new SignatureStamp()
					{
						Bounds = _signature.Stamp.Bounds,
						Font = ConvertToFontDescriptor(_signature.Stamp.Font),
						ImageAlignment = (Settings.Alignment) Enum.Parse(typeof(Section.Signing.Alignment),
							_signature.Stamp.TextAlignment.ToString()),
						ImageRectangle = _signature.Stamp.ImageRectangle,
						PageIndex = _signature.Stamp.PageIndex,
						Text = PdfSignatureHelper.PrepareText(_signature),
						TextAlignment = (Settings.Alignment) Enum.Parse(typeof(Section.Signing.Alignment),
							_signature.Stamp.TextAlignment.ToString()),
						TextColor = _signature.Stamp.TextColor,
						TextRectangle = _signature.Stamp.TextRectangle,
						VisibilityType =
							(Settings.VisibilityType) Enum.Parse(typeof(Settings.VisibilityType),
								_signature.VisibilityType.ToString())
					}
				};
				// Sign is called inside the using block so the stream behind the stamp image is
				// still open while signing runs.
				if (_signature.Stamp.Image != null)
				{
					using (var input = new MemoryStream(_signature.Stamp.Image.Data))
					{
						input.Position = 0;
						Image image = Image.FromStream(input, false, 0);
						info.Stamp.Image = image;
						PdfSigner.Sign(document, info, output);
					}
				}
				else
				{
					PdfSigner.Sign(document, info, output);
				}
			}
			catch (Exception ex)
			{
				throw new PdfSigningException("Signing failed", ex);
			}
		}
	
		/// <summary>
		/// Maps the drawing font to a FontInfo; the size is taken in points. Underline and
		/// strikeout combine as flags, so a font with both gives Underline | Strikethrough.
		/// </summary>
		private static FontInfo ConvertToFontDescriptor(Document.Drawing.Font font)
		{
			FontStyle style = font.Italic ? FontStyle.Italic : FontStyle.Normal;
			FontWeight weight = font.Bold ? FontWeight.Bold : FontWeight.Normal;
			FontDecoration decoration = font.Underline ? FontDecoration.Underline : FontDecoration.None;
			if (font.Strikeout)
			{
				decoration |= FontDecoration.Strikethrough;
			}

			return new FontInfo(font.Name, font.SizeInPoints, style, weight, decoration);
		}
	}
}
