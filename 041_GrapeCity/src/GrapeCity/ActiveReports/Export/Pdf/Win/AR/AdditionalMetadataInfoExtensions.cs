/*
 * Writes extra metadata entries into a GcPdfDocument. Entries in the AdobePdfx namespace become
 * document custom properties. Every other entry is added to the XMP metadata under the namespace
 * URI that ToStringValue maps from its enum value. Entries are applied one by one, so an exception
 * partway leaves the earlier entries already in the document.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Export.Pdf.Section;
using GrapeCity.Documents.Pdf;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.AR
{
	internal static class AdditionalMetadataInfoExtensions
	{
		private const string PurlOrgNamespace = "http://purl.org/dc/elements/1.1/";
		private const string AdobeXapNamespace = "http://ns.adobe.com/xap/1.0/";
		private const string AdobePdfNamespace = "http://ns.adobe.com/pdf/1.3/";
		private const string AdobePdfxNamespace = "http://ns.adobe.com/pdfx/1.3/";

		private static string ToStringValue(this AdditionalMetadataNamespace value)
		{
			switch (value)
			{
				case AdditionalMetadataNamespace.PurlOrg:
					return AdditionalMetadataInfoExtensions.PurlOrgNamespace;
				case AdditionalMetadataNamespace.AdobeXap:
					return AdditionalMetadataInfoExtensions.AdobeXapNamespace;
				case AdditionalMetadataNamespace.AdobePdf:
					return AdditionalMetadataInfoExtensions.AdobePdfNamespace;
				case AdditionalMetadataNamespace.AdobePdfx:
					return AdditionalMetadataInfoExtensions.AdobePdfxNamespace;
				default:
					// Any enum value outside the four mapped cases fails here, and the message
					// carries only its integer value.
					throw new ArgumentException(((int) value).ToString());
			}
		}

		public static void SetAdditionalMetadata(this GcPdfDocument document, ICollection<AdditionalMetadataInfo> additionalMetadata)
		{
			foreach (var metadata in additionalMetadata)
			{
				// AdobePdfx entries never reach ToStringValue; they are stored as custom
				// properties rather than XMP properties.
				if (metadata.Namespace == AdditionalMetadataNamespace.AdobePdfx)
				{
					document.SetCustomProperty(metadata.Key, metadata.Value);
				}
				else
				{
					document.Metadata.AddProperty(metadata.Namespace.ToStringValue(), metadata.Key, metadata.Value);
				}
			}
		}
	}
}
