/*
 * Embeds each attachment as a file in the PDF, keyed in EmbeddedFiles by its Name. Attachments are
 * processed in collection order, and the first one without content throws, leaving the earlier
 * ones embedded.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Export.Pdf.Section;
using GrapeCity.Documents.Pdf;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR
{
	internal static class AttachmentInfoExtensions
	{
		public static void SetAttachments(this GcPdfDocument document, ICollection<AttachmentInfo> _attachments)
		{
			foreach (var ai in _attachments)
			{
				if (ai.Content == null)
				{
					throw new ArgumentNullException(nameof(ai.Content), "Parameter 'Content' cannot be empty");
				}

				var embeddedFile = EmbeddedFileStream.FromBytes(document, ai.Content);

				// A blank or whitespace MIMEType falls back to a lookup by file name, so
				// "report.csv" with no type gets whatever MimeTypeMap returns for that name.
				embeddedFile.MimeType = string.IsNullOrWhiteSpace(ai.MIMEType)
					? MimeTypeMap.GetMimeType(ai.Name)
					: ai.MIMEType;

				embeddedFile.CreationDate = ai.CreationDate == null ? null : (PdfDateTime?) new PdfDateTime(ai.CreationDate.Value);
				embeddedFile.ModificationDate =
					ai.ModificationDate == null ? null : (PdfDateTime?) new PdfDateTime(ai.ModificationDate.Value);
				FileSpecification fileSpec = FileSpecification.FromEmbeddedFile(embeddedFile, ai.Description);
				// Relationship.Undefined is written as no relationship at all; any other value is
				// stored as its enum name.
				fileSpec.File.Owner.Relationship = ai.Relationship == Relationship.Undefined ? null : ai.Relationship.ToString();
				fileSpec.File.FileName = ai.Name;
				document.EmbeddedFiles.Add(ai.Name, fileSpec);
			}
		}
	}
}
