/*
 * Moves PDF attachment descriptions between three forms: a flat name-value settings collection, a
 * list of AttachmentInfo objects, and embedded files in a GcPdfDocument. UpdateSettings flattens
 * each attachment into index-suffixed keys. SetSettings reads the same keys back in index order,
 * and SetAttachments embeds the list into the document. Dates travel as PDF date strings, content
 * as UTF-8 text, and the relationship as its enum name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.Export.Pdf.Section.Internal;
using GrapeCity.ActiveReports.Core.Export.Pdf.Settings;
using GrapeCity.Documents.Pdf;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging
{
	internal static class AttachmentExtensions
	{
		private static byte[] GetBytes(string val) { return Encoding.UTF8.GetBytes(val); }

		private static string GetString(byte[] val) { return Encoding.UTF8.GetString(val); }

		public static void UpdateSettings(this NameValueCollection collection, IEnumerable<AttachmentInfo> settings)
		{
			if (collection == null || settings == null)
				return;
			int i = 0;
			foreach (var attachment in settings)
			{
				// Index 0 gets no suffix and later indexes use their number, so the second
				// attachment writes AttachmentFileName1; SetSettings depends on this scheme.
				string postFix = i > 0 ? i.ToString() : string.Empty;

				collection["AttachmentFileName" + postFix] = attachment.Name;
				// A missing MIME type or date is stored as an empty string, and SetSettings skips
				// empty dates when reading back.
				collection["AttachmentFileMimeType" + postFix] = attachment.MIMEType ?? string.Empty;
				collection["AttachmentFileCreationDate" + postFix] = attachment.CreationDate == null ? string.Empty : ConvertDateTimeToPdfDate(attachment.CreationDate.Value);
				collection["AttachmentFileModificationDate" + postFix] = attachment.ModificationDate == null ? string.Empty : ConvertDateTimeToPdfDate(attachment.ModificationDate.Value);
				collection["AttachmentFileRelationship" + postFix] = attachment.Relationship.ToString();
				collection["AttachmentFileContent" + postFix] = GetString(attachment.Content);
				collection["AttachmentFileDescription" + postFix] = attachment.Description;

				++i;
			}
		}

		/// <summary>
		/// Builds the "D:" PDF date form. UTC values end with a literal Z. Other kinds take the
		/// offset with its colon turned into an apostrophe and a closing apostrophe added, so
		/// +02:00 is written as +02'00'.
		/// </summary>
		private static string ConvertDateTimeToPdfDate(DateTime d)
		{
			if (d.Kind == DateTimeKind.Utc)
			{
				return "D:" + d.ToString("yyyyMMddHHmmssZ", CultureInfo.InvariantCulture);
			}
			else
			{
				return "D:" + d.ToString("yyyyMMddHHmmsszzz", CultureInfo.InvariantCulture).Replace(':', '\'') + '\'';
			}
		}

		/// <summary>
		/// Reads from the unsuffixed keys upward and stops at the first index lacking a name or
		/// content key, so entries after a gap are not read; results are appended to the given
		/// collection.
		/// </summary>
		public static void SetSettings(this NameValueCollection settings, ICollection<AttachmentInfo> collection)
		{
			var dict = settings.AllKeys.ToDictionary(key => key, key => settings[key]);
			int i = 0;
			while (true)
			{
				string postFix = i > 0 ? i.ToString() : string.Empty;

				if (!dict.TryGetValue("AttachmentFileName" + postFix, out string name) ||
					!dict.TryGetValue("AttachmentFileContent" + postFix, out string content))
					break;
				var info = new AttachmentInfo { Name = name, Content = GetBytes(content) };

				if (dict.TryGetValue("AttachmentFileMimeType" + postFix, out string mimeType))
					info.MIMEType = mimeType;
				if (dict.TryGetValue("AttachmentFileCreationDate" + postFix, out string stringTempCreation) && !string.IsNullOrEmpty(stringTempCreation))
				{
					// Substring(2) drops the "D:" prefix. The trailing-Z form is tried first, then
					// the offset form with apostrophes turned back into a colon, so +02'00' parses
					// as +02:00. If neither matches, the date stays unset.
					if (DateTime.TryParseExact(stringTempCreation.Substring(2), "yyyyMMddHHmmssZ",
					CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var temp))
						info.CreationDate = temp;
					else if (DateTime.TryParseExact(stringTempCreation.Substring(2).TrimEnd('\'').Replace('\'', ':'), "yyyyMMddHHmmsszzz",
					CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out temp))
						info.CreationDate = temp;
				}
				if (dict.TryGetValue("AttachmentFileModificationDate" + postFix, out string stringTempModification) && !string.IsNullOrEmpty(stringTempModification))
				{
					if (DateTime.TryParseExact(stringTempModification.Substring(2), "yyyyMMddHHmmssZ",
					 CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var temp))
						info.ModificationDate = temp;
					else if (DateTime.TryParseExact(stringTempModification.Substring(2).TrimEnd('\'').Replace('\'', ':'), "yyyyMMddHHmmsszzz",
					CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out temp))
						info.ModificationDate = temp;
				}
				// The name is matched case-insensitively, and an empty or unknown name leaves the
				// default.
				if (dict.TryGetValue("AttachmentFileRelationship" + postFix, out string stringTemp) && !string.IsNullOrEmpty(stringTemp) &&
					Enum.TryParse(stringTemp, true, out Relationship temp2))
					info.Relationship = temp2;
				if (dict.TryGetValue("AttachmentFileDescription" + postFix, out string description))
					info.Description = description;
				collection.Add(info);
				++i;
			}
		}

		public static void SetAttachments(this GcPdfDocument document, ICollection<AttachmentInfo> _attachments)
		{
			foreach (var attachment in _attachments)
			{
				var stream = EmbeddedFileStream.FromBytes(document, attachment.Content);
				// A blank MIME type falls back to one derived from the file name.
				stream.MimeType = string.IsNullOrWhiteSpace(attachment.MIMEType) ? attachment.Name.GetMimeType() : attachment.MIMEType;

				stream.CreationDate = attachment.CreationDate == null ? (PdfDateTime?)null : new PdfDateTime(attachment.CreationDate.Value);
				stream.ModificationDate = attachment.ModificationDate == null ? (PdfDateTime?)null : new PdfDateTime(attachment.ModificationDate.Value);

				FileSpecification spec = FileSpecification.FromEmbeddedFile(stream, attachment.Description);
				spec.File.FileName = attachment.Name;
				// Relationship.None is written as null rather than as the name None.
				spec.File.Owner.Relationship = attachment.Relationship == Relationship.None ? null : attachment.Relationship.ToString();

				document.EmbeddedFiles.Add(attachment.Name, spec);
			}
		}
	}
}
