/*
 * Moves extra PDF metadata entries between three forms: a flat NameValueCollection of settings, a
 * collection of AdditionalMetadataInfo objects, and a GcPdfDocument. UpdateSettings writes each
 * entry as a numbered trio of namespace, key and value keys. SetSettings reads those trios back
 * using the same numbering. SetAdditionalMetadata writes the entries into the document. Namespaces
 * travel as URI strings in the settings, so the two private mapping methods must stay exact
 * inverses of each other.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using GrapeCity.ActiveReports.Core.Export.Pdf.Settings;
using GcPdfDocument = GrapeCity.Documents.Pdf.GcPdfDocument;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Generation
{
	internal static class AdditionalMetadataExtensions
	{
		#region Settings

		#region Namespace Constants

		private const string PurlOrgNamespace = "http://purl.org/dc/elements/1.1/";
		private const string AdobeXapNamespace = "http://ns.adobe.com/xap/1.0/";
		private const string AdobePdfNamespace = "http://ns.adobe.com/pdf/1.3/";
		private const string AdobePdfxNamespace = "http://ns.adobe.com/pdfx/1.3/";

		#endregion

		/// <summary>
		/// Any enum value without a case here throws, so a new namespace member needs a matching
		/// constant and a case in both mapping methods.
		/// </summary>
		private static string ToUriString(this AdditionalMetadataNamespace ns)
		{
			switch (ns)
			{
				case AdditionalMetadataNamespace.PurlOrg:
					return PurlOrgNamespace;
				case AdditionalMetadataNamespace.NsAdobeComXap:
					return AdobeXapNamespace;
				case AdditionalMetadataNamespace.NsAdobeComPdf:
					return AdobePdfNamespace;
				case AdditionalMetadataNamespace.NsAdobeComPdfx:
					return AdobePdfxNamespace;
				default:
					throw new ArgumentException(ns.ToString());
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive on the full URI string, including the trailing
		/// slash; any other text throws rather than being skipped.
		/// </summary>
		private static AdditionalMetadataNamespace ToAdditionalMetadataNamespace(string ns)
		{
			switch (ns)
			{
				case PurlOrgNamespace:
					return AdditionalMetadataNamespace.PurlOrg;
				case AdobeXapNamespace:
					return AdditionalMetadataNamespace.NsAdobeComXap;
				case AdobePdfNamespace:
					return AdditionalMetadataNamespace.NsAdobeComPdf;
				case AdobePdfxNamespace:
					return AdditionalMetadataNamespace.NsAdobeComPdfx;
				default:
					throw new ArgumentException($"Unknown namespace '{ns}");
			}
		}
		
		public static void UpdateSettings(this NameValueCollection collection, IEnumerable<AdditionalMetadataInfo> settings)
		{
			if (collection == null || settings == null)
				return;
			var index = 0;
			foreach (var setting in settings)
			{
				// The first entry gets no suffix and later ones get their index, so three entries
				// produce AdditionalMetadataKey, AdditionalMetadataKey1 and
				// AdditionalMetadataKey2.
				var number = index > 0 ? index.ToString() : string.Empty;
				collection[$"AdditionalMetadataNamespace{number}"] = setting.Namespace.ToUriString();
				collection[$"AdditionalMetadataKey{number}"] = setting.Key;
				collection[$"AdditionalMetadataValue{number}"] = setting.Value;
				index++;
			}
		}

		public static void SetSettings(this NameValueCollection settings, ICollection<AdditionalMetadataInfo> collection)
		{
			var parameters = settings.AllKeys.ToDictionary(i => i, i => settings[i]);
			var index = 0;
			while (true)
			{
				var number = index > 0 ? index.ToString() : string.Empty;
				// Reading stops at the first index missing any of the three keys, so a gap in the
				// numbering hides every later entry.
				if (!parameters.TryGetValue($"AdditionalMetadataNamespace{number}", out var metadataNamespace) ||
					!parameters.TryGetValue($"AdditionalMetadataKey{number}", out var key) ||
					!parameters.TryGetValue($"AdditionalMetadataValue{number}", out var value))
				{
					break;
				}
				var item = new AdditionalMetadataInfo
				{
					Namespace = ToAdditionalMetadataNamespace(metadataNamespace),
					Key = key,
					Value = value
				};
				collection.Add(item);
				index++;
			}
		}
		#endregion

		public static void SetAdditionalMetadata(this GcPdfDocument document, ICollection<AdditionalMetadataInfo> additionalMetadata)
		{
			foreach (var metadata in additionalMetadata)
			{
				// Entries in the pdfx namespace become custom document properties, while all
				// others are added to document.Metadata under their namespace URI.
				if (metadata.Namespace == AdditionalMetadataNamespace.NsAdobeComPdfx)
					document.SetCustomProperty(metadata.Key, metadata.Value);
				else
					document.Metadata.AddProperty(metadata.Namespace.ToUriString(), metadata.Key, metadata.Value);
			}
		}
	}
}
