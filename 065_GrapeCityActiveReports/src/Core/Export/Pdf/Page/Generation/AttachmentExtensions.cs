/*
 * Converts PDF file attachments between a flat NameValueCollection of settings, AttachmentInfo
 * objects and embedded files in a GcPdfDocument. UpdateSettings writes each attachment as a
 * numbered group of keys, with dates in PDF date-string form and content as UTF-8 text.
 * SetSettings parses those groups back into AttachmentInfo items. SetAttachments then embeds each
 * item as a file specification and, when asked, also lists it among the document's associated
 * files.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.Export.Pdf.Section.Internal;
using GrapeCity.ActiveReports.Core.Export.Pdf.Settings;
using GcPdfDocument = GrapeCity.Documents.Pdf.GcPdfDocument;
using EmbeddedFileStream = GrapeCity.Documents.Pdf.EmbeddedFileStream;
using FileSpecification = GrapeCity.Documents.Pdf.FileSpecification;
using PdfDateTime = GrapeCity.Documents.Pdf.PdfDateTime;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Generation
{
	internal static class AttachmentExtensions
	{
		#region Settings
		private static byte[] ToBytes(this string value)
		{
			return Encoding.UTF8.GetBytes(value);
		}

		private static string ToStr(this byte[] bytes)
		{
			return Encoding.UTF8.GetString(bytes);
		}

		public static void UpdateSettings(this NameValueCollection collection, IEnumerable<AttachmentInfo> settings)
		{
			if (collection == null || settings == null)
				return;
			var index = 0;
			foreach (var setting in settings)
			{
				// Numbering matches SetSettings: the first attachment's keys carry no suffix, the
				// second's end in 1, and so on.
				var number = index > 0 ? index.ToString() : string.Empty;
				collection[$"AttachmentFileName{number}"] = setting.Name;
				// A null MIME type and absent dates are stored as empty strings; SetSettings
				// treats an empty date as absent, while an empty MIME type is read back as empty
				// text.
				collection[$"AttachmentFileMimeType{number}"] = setting.MIMEType ?? string.Empty;
				collection[$"AttachmentFileCreationDate{number}"] = !setting.CreationDate.HasValue ? string.Empty : setting.CreationDate.Value.ToDateString();
				collection[$"AttachmentFileModificationDate{number}"] = !setting.ModificationDate.HasValue ? string.Empty : setting.ModificationDate.Value.ToDateString();
				collection[$"AttachmentFileRelationship{number}"] = setting.Relationship.ToString();
				// Content is stored as its UTF-8 decoding and is turned back into bytes with UTF-8
				// encoding when read.
				collection[$"AttachmentFileContent{number}"] = setting.Content.ToStr();
				collection[$"AttachmentFileDescription{number}"] = setting.Description;
				index++;
			}
		}

		/// <summary>
		/// UTC values end in Z; other values carry their offset with the colon turned into an
		/// apostrophe plus a trailing one, so an offset of +02:00 is written as +02'00'.
		/// </summary>
		private static string ToDateString(this DateTime value)
		{
			if (value.Kind == DateTimeKind.Utc)
				return "D:" + value.ToString("yyyyMMddHHmmssZ", CultureInfo.InvariantCulture);
			return "D:" + value.ToString("yyyyMMddHHmmsszzz", CultureInfo.InvariantCulture).Replace(':', '\'') + "'";
		}

		public static void SetSettings(this NameValueCollection settings, ICollection<AttachmentInfo> collection)
		{
			var parameters = settings.AllKeys.ToDictionary(i => i, i => settings[i]);
			var index = 0;
			while (true)
			{
				var number = index > 0 ? index.ToString() : string.Empty;
				// Only the name and content keys are required; when either is missing for an
				// index, reading stops there and later groups are ignored.
				if (!parameters.TryGetValue($"AttachmentFileName{number}", out var name) ||
					!parameters.TryGetValue($"AttachmentFileContent{number}", out var attachmentContent))
				{
					break;
				}
				var item = new AttachmentInfo
				{
					Name = name,
					Content = attachmentContent.ToBytes()
				};
				if (parameters.TryGetValue($"AttachmentFileMimeType{number}", out string mimeType))
					item.MIMEType = mimeType;
				if (parameters.TryGetValue($"AttachmentFileCreationDate{number}", out string creationDate) && !string.IsNullOrEmpty(creationDate))
				{
					// Substring(2) drops the D: prefix. The UTC form is tried first, then the
					// offset form is restored by trimming the final apostrophe and turning the
					// remaining one back into a colon. A value matching neither form leaves the
					// date null.
					if (DateTime.TryParseExact(creationDate.Substring(2), "yyyyMMddHHmmssZ", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var dt))
					{
						item.CreationDate = dt;
					}
					else if (DateTime.TryParseExact(creationDate.Substring(2).TrimEnd('\'').Replace('\'', ':'), "yyyyMMddHHmmsszzz", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dt))
					{
						item.CreationDate = dt;
					}
				}
				if (parameters.TryGetValue($"AttachmentFileModificationDate{number}", out string modificationDate) && !string.IsNullOrEmpty(modificationDate))
				{
					if (DateTime.TryParseExact(modificationDate.Substring(2), "yyyyMMddHHmmssZ", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var dt))
					{
						item.ModificationDate = dt;
					}
					else if (DateTime.TryParseExact(modificationDate.Substring(2).TrimEnd('\'').Replace('\'', ':'), "yyyyMMddHHmmsszzz", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dt))
					{
						item.ModificationDate = dt;
					}
				}
				// The relationship name is matched case-insensitively; an empty or unknown name
				// keeps the property's default value.
				if (parameters.TryGetValue($"AttachmentFileRelationship{number}", out string relationship) && !string.IsNullOrEmpty(relationship) &&
					Enum.TryParse(relationship, true, out Relationship rel))
				{
					item.Relationship = rel;
				}
				if (parameters.TryGetValue($"AttachmentFileDescription{number}", out string description))
					item.Description = description;                
				collection.Add(item);
				index++;
			}
		}
		#endregion

		public static void SetAttachments(this GcPdfDocument document, ICollection<AttachmentInfo> _attachments, bool addToAssociatedFiles = false)
		{
			foreach (var attachment in _attachments)
			{
				var stream = EmbeddedFileStream.FromBytes(document, attachment.Content);
				// A blank MIME type falls back to one derived from the file name by GetMimeType.
				stream.MimeType = string.IsNullOrWhiteSpace(attachment.MIMEType) ? attachment.Name.GetMimeType() : attachment.MIMEType;
				stream.CreationDate = attachment.CreationDate.HasValue ? new PdfDateTime(attachment.CreationDate.Value) : (PdfDateTime?)null;
				stream.ModificationDate = attachment.ModificationDate.HasValue ? new PdfDateTime(attachment.ModificationDate.Value) : (PdfDateTime?)null;
				var spec = FileSpecification.FromEmbeddedFile(stream, attachment.Description);
				spec.File.FileName = attachment.Name;
				spec.UnicodeFile.FileName = attachment.Name;
				// Associated files get Unspecified instead of None, and None on a plain embedded
				// file leaves the relationship entry null.
				var relationship = attachment.Relationship == Relationship.None && addToAssociatedFiles
					? Relationship.Unspecified
					: attachment.Relationship;
				spec.File.Owner.Relationship = relationship == Relationship.None ? null : relationship.ToString();
				// Each attachment is keyed by its name in the document's embedded files
				// collection.
				document.EmbeddedFiles.Add(attachment.Name, spec);
				if (!addToAssociatedFiles) 
					continue;
				document.AssociatedFiles.Add(spec);
			}
		}
	}
}
