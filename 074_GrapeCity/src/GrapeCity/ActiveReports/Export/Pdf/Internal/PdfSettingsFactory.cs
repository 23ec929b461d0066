/*
 * Builds a PdfSettings from the page export Settings in two passes. First, reflection copies
 * name-value entries onto the public properties and fields whose names match, and onto the members
 * of class-typed values one level down. Entries are converted from invariant-culture text, and a
 * missing entry uses the member's DefaultValueAttribute. Then typed helpers copy the parts that
 * need real conversion: watermark, signing and stamp, custom properties, metadata, attachments,
 * compression and pagination. SetCustomProperties appends to the source settings'
 * AdditionalMetadata, so it must run before SetAdditionalMetadataSettings copies that list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Export.Pdf.Page;
using GrapeCity.ActiveReports.Export.Pdf.Section.Signing;
using GrapeCity.ActiveReports.Export.Pdf.Settings;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.Documents.Pdf;
using GrapeCity.Documents.Pdf.Security;

namespace GrapeCity.ActiveReports.Export.Pdf.Internal
{
	internal class PdfSettingsFactory
	{
		public static PdfSettings ApplySettings(GrapeCity.ActiveReports.Export.Pdf.Page.Settings settings)
		{
			var pdfSettings = new PdfSettings();
			var collection = (NameValueCollection)settings;
			// These four keys are removed before the reflection pass so they aren't converted by
			// name. The typed helpers below set their targets instead.
			collection.Remove("Compression");
			collection.Remove("AdditionalMetadata");
			collection.Remove("Attachments");
			collection.Remove("SignatureFormat");

			// Both flags are true, so top-level class members get a nested pass, and member
			// conversion errors are swallowed.
			ApplyTo(collection, pdfSettings, true, true);
			SetWatermarkSettings(settings, pdfSettings.Watermark);
			SetSigningInfoSettings(settings, pdfSettings.SigningInfo);
			SetSigningInfoStampSettings(settings, pdfSettings.SigningInfo.Stamp);
			SetCustomProperties(settings);
			SetAdditionalMetadataSettings(settings, pdfSettings.AdditionalMetadata);
			SetAttachmentsSettings(settings, pdfSettings.Attachments);
			SetRenderingSettings(settings, pdfSettings.RenderingInfo, pdfSettings.PageSettings);
			return pdfSettings;
		}

		/// <summary>
		/// Members are read from the target's runtime type, not from T.
		/// </summary>
		private static void ApplyTo<T>(NameValueCollection settings, T target, bool setInnerSetting = false, bool suppressExceptions = true)
		{
			SetProperties(target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public), settings, target, setInnerSetting, suppressExceptions);
			SetFields(target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public), settings, target, setInnerSetting, suppressExceptions);
		}
		private static void SetProperties<T>(PropertyInfo[] properties, NameValueCollection settings, T target, bool setInnerSetting, bool suppressExceptions)
		{
			foreach (var property in properties)
			{
				// Indexers have parameters and no name-based entry, so they are skipped.
				if (property.GetMethod.GetParameters().Length > 0)
				{
					continue;
				}

				try
				{
					// If the collection has no entry and no default applies, this returns the
					// member's current value, so the later assignment changes nothing.
					var value = ConvertValue(settings, property, property.PropertyType, () => property.GetValue(target, null));
					// The same collection is applied to the nested object, so a key sets
					// same-named members at both levels. The nested call passes false, which keeps
					// the recursion to a single level.
					if (setInnerSetting && value != null && value.GetType().IsClass && !(value is string))
					{
						ApplyTo(settings, value, false, suppressExceptions);
					}

					// Read-only properties still have their inner object filled above, but are not
					// assigned.
					if (property.GetSetMethod() == null)
						continue;
					property.SetValue(target, value, null);
				}
				catch (TargetInvocationException targetInvocationException)
				{
					// A member's own exception is rethrown even when suppressExceptions is true;
					// one with no inner exception is swallowed.
					if (targetInvocationException.InnerException != null)
					{
						throw targetInvocationException.InnerException;
					}
				}
				catch (Exception)
				{
					// Conversion failures such as FormatException leave the member unchanged
					// unless the caller asked for exceptions.
					if (!suppressExceptions)
					{
						throw;
					}
				}
			}
		}

		private static void SetFields<T>(FieldInfo[] fields, NameValueCollection settings, T target, bool setInnerSetting, bool suppressExceptions)
		{
			foreach (var field in fields)
			{
				try
				{
					var value = ConvertValue(settings, field, field.FieldType, () => field.GetValue(target));
					if (setInnerSetting && value != null && value.GetType().IsClass)
					{
						// The nested call takes the default suppressExceptions of true rather than
						// the caller's flag.
						ApplyTo(settings, value, false);
					}
					field.SetValue(target, value);
				}
				catch (TargetInvocationException targetInvocationException)
				{
					if (targetInvocationException.InnerException != null)
					{
						throw targetInvocationException.InnerException;
					}
				}
				catch (Exception)
				{
					if (!suppressExceptions)
					{
						throw;
					}
				}
			}
		}

		private static object ConvertValue(
			NameValueCollection settings, MemberInfo member, Type type, Func<object> getCurrentValue)
		{
			// When a key has several entries, NameValueCollection.Get returns them joined by
			// commas.
			var valueStr = settings.Get(member.Name);

            if (string.IsNullOrEmpty(valueStr))
            {
                var defaultValueAttr = member.CustomAttributes.FirstOrDefault(ca=> ca.AttributeType == typeof(DefaultValueAttribute));

                object defaultValue;

                if (defaultValueAttr != null )
                {
                    // The single-argument DefaultValue constructors store the value directly, for
                    // example DefaultValue(true) gives a boxed bool.
                    if (defaultValueAttr.ConstructorArguments.Count == 1)
                    {
                        defaultValue = defaultValueAttr.ConstructorArguments[0].Value;
                    }
                    else if (defaultValueAttr.ConstructorArguments.Count == 2)
                    {
                        var t = defaultValueAttr.ConstructorArguments[0].Value as Type;
                        var val = defaultValueAttr.ConstructorArguments[1].Value as string;
                        defaultValue = t == typeof(Color) ? ColorExtension.ToColor(val) : ((object)null);
                    }
                    else
                    {
                        defaultValue = null;
                    }
                }
                else
                {
                    defaultValue = null;
                }
                if (defaultValue != null)
                {
                    // A default of exactly the member's type is returned as is. Otherwise it is
                    // formatted with the invariant culture and parsed below. For example,
                    // DefaultValue(1) on a float member becomes "1" and then 1f. An enum default
                    // arrives as its underlying integer, which Enum.Parse accepts as text.
                    if (type == defaultValue.GetType())
                    {
                        return defaultValue;
                    }
                    valueStr = Convert.ToString(defaultValue, CultureInfo.InvariantCulture);
                }
                else
                {
                    // With no entry and no default, the current value is kept.
                    return getCurrentValue.Invoke();
                }
            }
            // Reached only when a default formats to an empty string; the empty string is returned
            // as it is.
            if (string.IsNullOrEmpty(valueStr))
			{
				return valueStr;
			}

			if (type == typeof(string))
			{
				return valueStr;
			}

			if (type == typeof(bool))
			{
				// Invariant parsing here accepts "True" or "False" in any case.
				return Convert.ToBoolean(valueStr, CultureInfo.InvariantCulture);
			}

			if (type == typeof(int))
			{
				return Convert.ToInt32(valueStr, CultureInfo.InvariantCulture);
			}

			if (type == typeof(short))
			{
				return Convert.ToInt16(valueStr, CultureInfo.InvariantCulture);
			}

			if (type == typeof(char))
			{
				return Convert.ToChar(valueStr, CultureInfo.InvariantCulture);
			}

			if (type == typeof(float))
			{
				return Convert.ToSingle(valueStr, CultureInfo.InvariantCulture);
			}

			if (type == typeof(double))
			{
				return Convert.ToDouble(valueStr, CultureInfo.InvariantCulture);
			}

			if (type == typeof(Encoding))
			{
				int codepage;
				// Numeric text is taken as a code page, for example "65001" gives UTF-8. Any other
				// text is taken as an encoding name, such as "utf-8".
				return int.TryParse(valueStr, NumberStyles.Any, CultureInfo.InvariantCulture, out codepage) ? Encoding.GetEncoding(codepage) : Encoding.GetEncoding(valueStr);
			}

			if (type == typeof(Color))
			{
				return ColorExtension.ToColor(valueStr);
			}

			if (type.IsEnum)
			{
				// Matching is case-insensitive, and numeric text is accepted as the underlying
				// value.
				return Enum.Parse(type, valueStr, true);
			}

			// Any other member type with a non-empty entry yields null, and that null is then
			// assigned to the member.
			return null;
		}

		private static TimeStamp GetTimeStampSettings(GrapeCity.ActiveReports.Export.Pdf.Page.Settings settings)
		{
            // Without a configured timestamp server the signing info gets no timestamp.
            if (settings.SignatureTimeStamp != null)
            {
                return new TimeStamp(settings.SignatureTimeStamp.ServerUrl.OriginalString, settings.SignatureTimeStamp.UserName, settings.SignatureTimeStamp.Password);
            }

			return null;
		}

		private static X509Certificate2 GetCertificate(GrapeCity.ActiveReports.Export.Pdf.Page.Settings settings)
		{
			// A missing or nonexistent certificate file gives null instead of an exception.
			if (!string.IsNullOrEmpty(settings.SignatureCertificateFileName) && File.Exists(settings.SignatureCertificateFileName))
			{
				// The key is loaded into the user key set and marked exportable.
				return new X509Certificate2(File.ReadAllBytes(settings.SignatureCertificateFileName), settings.SignatureCertificatePassword, X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.Exportable);
			}

			return null;
		}

		private static void SetAttachmentsSettings(GrapeCity.ActiveReports.Export.Pdf.Page.Settings settings, ICollection<GrapeCity.ActiveReports.Core.Export.Pdf.Settings.AttachmentInfo> collection)
		{
			// Each attachment is copied into the core AttachmentInfo type and appended; the target
			// collection is not cleared first.
			foreach (var info in settings.Attachments)
			{
				var attachmentInfo = new GrapeCity.ActiveReports.Core.Export.Pdf.Settings.AttachmentInfo
				{
					Name = info.Name,
					MIMEType = info.MIMEType,
					CreationDate = info.CreationDate,
					ModificationDate = info.ModificationDate,
					Relationship = info.Relationship,
					Content = info.Content,
					Description = info.Description
				};

				collection.Add(attachmentInfo);
			}
		}
		private static void SetCustomProperties(GrapeCity.ActiveReports.Export.Pdf.Page.Settings settings)
		{
			// Each named custom property becomes a metadata entry in the pdfx namespace, and
			// entries with no name are skipped. The entries are added to the source settings, so
			// each call to ApplySettings appends them again.
			if (settings.CustomProperties.Count > 0)
			{
				var standardPdfNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
				{
					"Title",
					"Author",
					"Subject",
					"Keywords",
					"Creator",
					"Producer",
					"CreationDate",
					"ModDate",
					"Trapped"
				};

				foreach (var property in settings.CustomProperties)
				{
					if (!String.IsNullOrEmpty(property.Name))
					{
						// The check is case-insensitive against the standard document information
						// keys, for example "title" conflicts with "Title".
						if (standardPdfNames.Contains(property.Name))
							throw new ArgumentException($"Custom property name '{property.Name}' conflicts with a standard PDF property name.");

						var info = new AdditionalMetadataInfo
						{
							Namespace = AdditionalMetadataNamespace.NsAdobeComPdfx,
							Key = property.Name,
							Value = property.Value,
						};
						settings.AdditionalMetadata.Add(info);
					}
				}
			}
		}
		private static void SetAdditionalMetadataSettings(GrapeCity.ActiveReports.Export.Pdf.Page.Settings settings, ICollection<GrapeCity.ActiveReports.Core.Export.Pdf.Settings.AdditionalMetadataInfo> collection)
		{
			foreach (var info in settings.AdditionalMetadata)
			{
				var pdfInfo = new GrapeCity.ActiveReports.Core.Export.Pdf.Settings.AdditionalMetadataInfo
				{
					Namespace = info.Namespace,
					Key = info.Key,
					Value = info.Value
				};

				collection.Add(pdfInfo);
			}
		}
		private static void SetWatermarkSettings(GrapeCity.ActiveReports.Export.Pdf.Page.Settings settings, WatermarkSettings data)
		{
			data.Title = settings.WatermarkTitle;
			data.Angle = settings.WatermarkAngle;
			// A null watermark font name falls back to SettingNames.DefaultFontName.
			data.Font = new FontInfo(settings.WatermarkFontName ?? SettingNames.DefaultFontName, settings.WatermarkFontSize, settings.WatermarkFontStyle);
			data.Color = settings.WatermarkColor;
			data.PrintOnly = settings.WatermarkPrintOnly;
		}
		private static void SetSigningInfoSettings(GrapeCity.ActiveReports.Export.Pdf.Page.Settings settings, SigningInfo data)
		{
			data.Pkcs7SignatureFormat = settings.SignatureFormat;
			// The digest is mapped to an OID and stored as that OID's string form.
			data.HashAlgorithms = GetHashAlgorithm(settings.SignatureDigestAlgorithm).ToString();
			data.ContactInfo = settings.SignatureContact?.Value;
			data.TimeStamp = GetTimeStampSettings(settings);
			data.Certificate = GetCertificate(settings);
			data.Reason = settings.SignatureReason;
			data.Location = settings.SignatureLocation;
			data.SigningDateTime = settings.SignatureSignDate;

			// The level is cast by numeric value only when one is set; otherwise the target keeps
			// its own.
			if (settings.SignatureCertificationLevel.HasValue)
			{
				data.SignatureCertificationLevel = (Settings.CertificationLevel)settings.SignatureCertificationLevel.Value;
			}
		}

		private static OID GetHashAlgorithm(SignatureDigestAlgorithm algorithm)
		{
			switch (algorithm)
			{
				case SignatureDigestAlgorithm.SHA1:
					return OID.HashAlgorithms.SHA1;
				case SignatureDigestAlgorithm.SHA256:
					return OID.HashAlgorithms.SHA256;
				case SignatureDigestAlgorithm.SHA384:
					return OID.HashAlgorithms.SHA384;
				case SignatureDigestAlgorithm.SHA512:
					return OID.HashAlgorithms.SHA512;
				// Any unlisted digest value falls back to SHA1.
				default:
					return OID.HashAlgorithms.SHA1;
			}
		}

		private static void SetSigningInfoStampSettings(GrapeCity.ActiveReports.Export.Pdf.Page.Settings settings, SignatureStamp data)
		{
			data.Font = new FontInfo(settings.SignatureStampFontName ?? SettingNames.DefaultFontName, settings.SignatureStampFontSize, settings.SignatureStampFontStyle);
			data.Text = settings.SignatureStampCustomText;
			// Nullable stamp settings left unset keep whatever the target already holds.
			data.PageIndex = settings.SignatureStampPageIndex ?? data.PageIndex;
			data.TextColor = settings.SignatureStampTextColor ?? data.TextColor;

			if (settings.SignatureStampImageAlignment != null)
			{
				data.ImageAlignment = ConvertAlignment(settings.SignatureStampImageAlignment.Value);
			}

			if (settings.SignatureStampTextAlignment != null)
			{
				data.TextAlignment = ConvertAlignment(settings.SignatureStampTextAlignment.Value);
			}

			data.ImageRectangle = settings.SignatureStampImageRectangle ?? data.ImageRectangle;
			data.TextRectangle = settings.SignatureStampTextRectangle ?? data.TextRectangle;

			string fileName = settings.SignatureStampImageFileName;
			// Reading the file and detecting its MIME type happen outside the try block, so errors
			// there propagate. A failure in conversion or loading leaves data.Image as it was.
			if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
			{
				var imageData = File.ReadAllBytes(fileName);
				var format = ImageHelper.GetMimeType(imageData);
				try
				{
					var inputImg = new Extensibility.Rendering.ImageInfo(new MemoryStream(imageData), format);
					var img = ImageConverterService.InstanceExport.Convert(inputImg);
					data.Image = Documents.Drawing.Image.FromStream(img.Stream, false);
				}
				catch
				{
					// ignore image errors
				}
			}
			// The visibility type is cast by numeric value into the settings enum.
			data.Bounds = settings.SignatureStampBounds ?? data.Bounds;
			data.VisibilityType = (Settings.VisibilityType)settings.SignatureVisibilityType;
		}

		private static Settings.Alignment ConvertAlignment(Section.Signing.Alignment signingAlignment)
		{
			switch (signingAlignment)
			{
				case Section.Signing.Alignment.Left:
					return Settings.Alignment.Left;
				case Section.Signing.Alignment.Right:
					return Settings.Alignment.Right;
				case Section.Signing.Alignment.Center:
					return Settings.Alignment.Center;
				// Any unlisted alignment maps to Center.
				default:
					return Settings.Alignment.Center;
			}
		}

		private static void SetRenderingSettings(GrapeCity.ActiveReports.Export.Pdf.Page.Settings settings, RenderingInfo renderingInfo, PageControllerSettings pageInfo)
		{
			// The boolean setting becomes Optimal when true and NoCompression when false.
			renderingInfo.Compression = settings.Compression ? System.IO.Compression.CompressionLevel.Optimal : System.IO.Compression.CompressionLevel.NoCompression;
			pageInfo.IsPaginated = settings.Pagination;
		}
	}
}
