/*
 * Signs a GcPdf document with a certificate and writes the signed result to a stream, optionally
 * with a visible stamp on one page. Sign first builds a signature field whose widget carries the
 * stamp drawing and adds it to the document's form. It then builds signature properties from the
 * same SigningInfo, links the field to them and passes both to doc.Sign. Stamp rectangles are
 * scaled by 72 into points, and report alignment, certification and hash settings are mapped onto
 * the PDF library's types.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export.Pdf.Settings;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Pdf;
using GrapeCity.Documents.Pdf.AcroForms;
using GrapeCity.Documents.Pdf.Graphics;
using GrapeCity.Documents.Pdf.Security;
using GrapeCity.Documents.Text;
using TextAlignment = GrapeCity.Documents.Text.TextAlignment;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.GcPdf
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class PdfSigner
	{
		/// <summary>
		/// The field is added to the form before signing, and the same instance is set on the
		/// properties that doc.Sign writes. A null fonts argument falls back to
		/// FontsFactory.Instance.
		/// </summary>
		public static void Sign(GcPdfDocument doc, SigningInfo info, Stream output, IFontsFactory? fonts = null)
		{
			var field = CreateSignatureField(doc, info.Stamp, fonts ?? FontsFactory.Instance);
			doc.AcroForm.Fields.Add(field);
			var properties = CreateSignatureProperties(info);
			properties.SignatureField = field;
			doc.Sign(properties, output);
		}

		private static SignatureField CreateSignatureField(GcPdfDocument doc, SignatureStamp stamp,
			IFontsFactory iFontsFactory)
		{
			var result = new SignatureField();
			// PageIndex counts from 1: values of 1 or more step down by one, and anything below 1
			// picks the first page. An index past the end is then clamped to the last page, so
			// PageIndex 5 in a 3-page document gives 4, which becomes 2.
			var pageNum = stamp.PageIndex >= 1 ? stamp.PageIndex - 1 : 0;
			pageNum = pageNum > doc.Pages.Count - 1 ? doc.Pages.Count - 1 : pageNum;
			result.Widget.Page = doc.Pages[pageNum];
			if (stamp.VisibilityType == VisibilityType.Invisible)
			{
				result.Widget.Rect = new RectangleF(0, 0, 0, 0);
			}
			else
			{
				result.Widget.Rect = ConvertRectangle(stamp.Bounds);
				// The appearance form has its own origin, so only the width and height come from
				// the bounds, and the image and text rectangles are relative to the widget's
				// corner.
				var stampRect = new RectangleF(0, 0, result.Widget.Rect.Width, result.Widget.Rect.Height);
				var form = new FormXObject(doc, stampRect);
				if (stamp.VisibilityType == VisibilityType.ImageText || 
				    stamp.VisibilityType == VisibilityType.Image)
				{
					// The same rectangle serves as target and bounds; BestFit scales the image
					// into it, centred vertically.
					var imageRect = ConvertRectangle(stamp.ImageRectangle);
					form.Graphics.DrawImage(stamp.Image, imageRect, imageRect,
						new ImageAlign
						{
							AlignHorz = ConvertImageAlignment(stamp.ImageAlignment),
							AlignVert = ImageAlignVert.Center,
							BestFit = true
						}, 1f);
				}

				// Text drawn after this goes into the same form and lands on top of any image.
				result.Widget.AppearanceStreams.Normal.Default = form;
				if (stamp.VisibilityType == VisibilityType.ImageText || 
				    stamp.VisibilityType == VisibilityType.Text)
				{
					var textRect = ConvertRectangle(stamp.TextRectangle);
					var textFormat = new TextFormat
					{
						ForeColor = stamp.TextColor,
						FontSize = stamp.Font.Size,
						FontBold = stamp.Font.Weight == FontWeight.Bold,
						Underline = stamp.Font.Decoration.HasFlag(FontDecoration.Underline),
						DoubleUnderline = stamp.Font.Decoration.HasFlag(FontDecoration.Overline),
						Strikethrough = stamp.Font.Decoration.HasFlag(FontDecoration.Linethrough),
						FontItalic = stamp.Font.Style == GrapeCity.ActiveReports.Drawing.FontStyle.Italic
					};
					// The first resolved font is used directly; when none resolves, the font is
					// requested by family name only.
					var fonts = iFontsFactory.GetFonts(stamp.Font);
					if (fonts.Count > 0)
					{
						textFormat.Font = fonts[0];
					}
					else
					{
						textFormat.FontName = stamp.Font.Family;
					}
					var layout = new TextLayout(form.Graphics.Resolution)
					{
						FontCollection = fonts,
						ParagraphAlignment = ParagraphAlignment.Center,
						TextAlignment = ConvertTextAlignment(stamp.TextAlignment),
						MaxWidth = textRect.Width,
						MaxHeight = textRect.Height,
					};
					if (iFontsFactory is IFontScope scope)
					{
						layout.FontFallbackScope = scope.FontFallbackScope;
					}
					layout.Append(stamp.Text, textFormat);
					form.Graphics.DrawTextLayout(layout, textRect.Location);
				}
			}

			return result;
		}

		private static SignatureProperties CreateSignatureProperties(SigningInfo signingInfo)
		{
			// An empty hash algorithm OID falls back to SHA256.
			var builder = new Pkcs7SignatureBuilder(signingInfo.Certificate,
				Pkcs7SignatureBuilder.SignatureFormat.Advanced)
			{
				Format = signingInfo.Pkcs7SignatureFormat,
				HashAlgorithm = string.IsNullOrEmpty(signingInfo.HashAlgorithms)
					? OID.HashAlgorithms.SHA256
					: ConvertHashAlgorithm(new OID(signingInfo.HashAlgorithms))
			};
			// This compares the raw OID text, so an empty value also passes. On runtimes with a
			// major version below 5, any algorithm other than SHA1 gets a generator that wraps the
			// builder.
			if (signingInfo.HashAlgorithms != OID.HashAlgorithms.SHA1.ID && Environment.Version.Major < 5)
			{
				builder.SignatureGenerator = GetSignatureGenerator(builder);
			}
			// SignatureAppearance stays null, so the widget stream from CreateSignatureField is
			// the only appearance set here. A null certification level leaves
			// DocumentAccessPermissions null.
			var properties = new SignatureProperties
			{
				ContactInfo = signingInfo.ContactInfo,
				Location = signingInfo.Location,
				Reason = signingInfo.Reason,
				TimeStamp = signingInfo.TimeStamp,
				DocumentAccessPermissions = ConvertCertificationLevel(signingInfo.SignatureCertificationLevel),
				SignatureBuilder = builder,
				SignatureAppearance = null
			};
			if (!string.IsNullOrEmpty(signingInfo.SignerName))
			{
				properties.SignerName = signingInfo.SignerName;
			}
			// The text is parsed with the invariant culture and read as local time; text that does
			// not parse is ignored and the signing time stays unset.
			if (!string.IsNullOrEmpty(signingInfo.SigningDateTime) &&
			    DateTime.TryParse(signingInfo.SigningDateTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime dateTime))
			{
				properties.SigningDateTime = dateTime;
			}

			return properties;
		}

		/// <summary>
		/// NoInlining keeps this a separate JIT unit, so BuilderSignatureGenerator is resolved only
		/// when the branch calling it runs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static IPkcs7SignatureGenerator? GetSignatureGenerator(Pkcs7SignatureBuilder builder)
		{
			return new BuilderSignatureGenerator(builder);
		}

		/// <summary>
		/// Maps a parsed OID onto the library's predefined instance; any unknown algorithm becomes
		/// SHA256.
		/// </summary>
		private static OID ConvertHashAlgorithm(OID hashAlgorithm)
		{
			if (hashAlgorithm.Equals(OID.HashAlgorithms.MD2))
			{
				return OID.HashAlgorithms.MD2;
			}

			if (hashAlgorithm.Equals(OID.HashAlgorithms.MD5))
			{
				return OID.HashAlgorithms.MD5;
			}

			if (hashAlgorithm.Equals(OID.HashAlgorithms.SHA1))
			{
				return OID.HashAlgorithms.SHA1;
			}

			if (hashAlgorithm.Equals(OID.HashAlgorithms.SHA224))
			{
				return OID.HashAlgorithms.SHA224;
			}

			if (hashAlgorithm.Equals(OID.HashAlgorithms.SHA256))
			{
				return OID.HashAlgorithms.SHA256;
			}

			if (hashAlgorithm.Equals(OID.HashAlgorithms.SHA384))
			{
				return OID.HashAlgorithms.SHA384;
			}

			if (hashAlgorithm.Equals(OID.HashAlgorithms.SHA512))
			{
				return OID.HashAlgorithms.SHA512;
			}

			if (hashAlgorithm.Equals(OID.HashAlgorithms.RIPEMD128))
			{
				return OID.HashAlgorithms.RIPEMD128;
			}

			if (hashAlgorithm.Equals(OID.HashAlgorithms.RIPEMD160))
			{
				return OID.HashAlgorithms.RIPEMD160;
			}

			if (hashAlgorithm.Equals(OID.HashAlgorithms.RIPEMD256))
			{
				return OID.HashAlgorithms.RIPEMD256;
			}

			if (hashAlgorithm.Equals(OID.HashAlgorithms.GOST3411))
			{
				return OID.HashAlgorithms.GOST3411;
			}

			return OID.HashAlgorithms.SHA256;
		}

		/// <summary>
		/// Null and any level not listed map to null, which leaves document permissions unset.
		/// </summary>
		private static AccessPermissions? ConvertCertificationLevel(CertificationLevel? permissions)
		{
			if (permissions.HasValue)
			{
				switch (permissions.Value)
				{
					case CertificationLevel.FormFilling:
						return AccessPermissions.ChangeForm;
					case CertificationLevel.FormFillingAnnotations:
						return AccessPermissions.ChangeBasic;
					case CertificationLevel.NoChangesAllowed:
						return AccessPermissions.DisableChanges;
				}
			}
			return null;
		}

		/// <summary>
		/// Any value other than Center or Left aligns right.
		/// </summary>
		private static ImageAlignHorz ConvertImageAlignment(Alignment alignment)
		{
			switch (alignment)
			{
				case Alignment.Center:
					return ImageAlignHorz.Center;
				case Alignment.Left:
					return ImageAlignHorz.Left;
				case Alignment.Right:
					return ImageAlignHorz.Right;
				default:
					return ImageAlignHorz.Right;
			}
		}

		/// <summary>
		/// Left and Right map to the leading and trailing edges; any other value falls back to
		/// trailing, as Right does.
		/// </summary>
		private static TextAlignment ConvertTextAlignment(Alignment alignment)
		{
			switch (alignment)
			{
				case Alignment.Center:
					return TextAlignment.Center;
				case Alignment.Left:
					return TextAlignment.Leading;
				case Alignment.Right:
					return TextAlignment.Trailing;
				default:
					return TextAlignment.Trailing;
			}
		}

		/// <summary>
		/// Each component is multiplied by 72, so (0.5, 1, 2, 0.75) becomes (36, 72, 144, 54). An
		/// empty rectangle returns all zeros directly.
		/// </summary>
		private static RectangleF ConvertRectangle(RectangleF rect)
		{
			if (rect == RectangleF.Empty)
			{
				return new Rectangle(0, 0, 0, 0);
			}

			return new RectangleF(InchesToPoints(rect.X), InchesToPoints(rect.Y), InchesToPoints(rect.Width), InchesToPoints(rect.Height));
		}

		private static float InchesToPoints(float inches)
		{
			return inches * 72F;
		}
	}
}
