/*
 * Converts extra XMP metadata entries between a flat name-value settings collection, a list of
 * AdditionalMetadataInfo objects, and a GcPdfDocument. Each entry is a namespace, key and value
 * triple. The namespace enum maps to and from one of four fixed URIs, and any other value throws
 * ArgumentException. UpdateSettings writes triples under index-suffixed keys, SetSettings reads
 * them back in the same order, and SetAdditionalMetadata applies the list to a document.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using GrapeCity.ActiveReports.Core.Export.Pdf.Settings;

namespace GrapeCity.ActiveReports.Core.Export.Pdf.Page.Tagging
{
	internal static class MetadataExtensions
	{
		private const string PurlOrgNamespace = "http://purl.org/dc/elements/1.1/";
		private const string AdobeXapNamespace = "http://ns.adobe.com/xap/1.0/";
		private const string AdobePdfNamespace = "http://ns.adobe.com/pdf/1.3/";
		private const string AdobePdfxNamespace = "http://ns.adobe.com/pdfx/1.3/";

		/// <summary>
		/// Enum-to-URI half of the mapping; FromAdditionalMetadataNamespaceRaw is its exact
		/// inverse, so written settings read back to the same enum value.
		/// </summary>
		private static string ToAdditionalMetadataNamespaceRaw(this AdditionalMetadataNamespace ns)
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
					throw new ArgumentException(((int)ns).ToString());
			}
		}

		private static AdditionalMetadataNamespace FromAdditionalMetadataNamespaceRaw(string ns)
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

		/// <summary>
		/// Writes entries under keys suffixed by index, with the first unsuffixed:
		/// AdditionalMetadataKey, AdditionalMetadataKey1, AdditionalMetadataKey2. Keys from a
		/// longer earlier list are removed.
		/// </summary>
		public static void UpdateSettings(this NameValueCollection collection, IEnumerable<AdditionalMetadataInfo> settings)
		{
			if (collection == null || settings == null)
				return;
			int i = 0;
			foreach (var additionalMetadataInfo in settings)
			{
				string postFix = i > 0 ? i.ToString() : string.Empty;

				collection["AdditionalMetadataNamespace" + postFix] = additionalMetadataInfo.Namespace.ToAdditionalMetadataNamespaceRaw();
				collection["AdditionalMetadataKey" + postFix] = additionalMetadataInfo.Key;
				collection["AdditionalMetadataValue" + postFix] = additionalMetadataInfo.Value;

				++i;
			}
			// Continues from the first index past the entries just written and removes triples
			// until an index has none of the three keys. With three earlier entries and one new
			// one, suffixes 1 and 2 are removed and the loop stops at 3.
			for (; ; ++i)
			{
				string postFix = i > 0 ? i.ToString() : string.Empty;
				// Re-read on each pass because Remove changes the key set.
				var keys = collection.AllKeys;
				if (!keys.Contains("AdditionalMetadataNamespace" + postFix) &&
					!keys.Contains("AdditionalMetadataKey" + postFix) &&
					!keys.Contains("AdditionalMetadataValue" + postFix))
					break;
				collection.Remove("AdditionalMetadataNamespace" + postFix);
				collection.Remove("AdditionalMetadataKey" + postFix);
				collection.Remove("AdditionalMetadataValue" + postFix);
			}
		}

		/// <summary>
		/// Reads triples from index 0 upward and stops at the first index missing any of the three
		/// keys. An unrecognised namespace URI throws instead of being skipped.
		/// </summary>
		public static void SetSettings(this NameValueCollection settings, ICollection<AdditionalMetadataInfo> collection)
		{
			var dict = settings.AllKeys.ToDictionary(key => key, key => settings[key]);
			int i = 0;
			while (true)
			{
				string postFix = i > 0 ? i.ToString() : string.Empty;
				if (!dict.TryGetValue("AdditionalMetadataNamespace" + postFix, out string namespaceRaw) ||
					!dict.TryGetValue("AdditionalMetadataKey" + postFix, out string key) ||
					!dict.TryGetValue("AdditionalMetadataValue" + postFix, out string value))
					break;
				var info = new AdditionalMetadataInfo { Namespace = FromAdditionalMetadataNamespaceRaw(namespaceRaw), Key = key, Value = value };
				collection.Add(info);
				++i;
			}
		}

		public static void SetAdditionalMetadata(this GrapeCity.Documents.Pdf.GcPdfDocument document, ICollection<AdditionalMetadataInfo> additionalMetadata)
		{
			foreach (var metadataInfo in additionalMetadata)
			{
				// PDFX entries become document custom properties rather than XMP properties; all
				// others go into the metadata under their namespace URI.
				if (metadataInfo.Namespace == AdditionalMetadataNamespace.NsAdobeComPdfx)
				{
					document.SetCustomProperty(metadataInfo.Key, metadataInfo.Value);
					continue;
				}
				document.Metadata.AddProperty(metadataInfo.Namespace.ToAdditionalMetadataNamespaceRaw(), metadataInfo.Key, metadataInfo.Value);
			}
		}
	}
}
