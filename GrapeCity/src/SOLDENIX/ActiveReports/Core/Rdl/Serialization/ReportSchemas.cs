/*
 * Maps report definition XML namespace URIs to NamespaceUriIdentifier values and back, tells which
 * URIs are report definition namespaces, pulls the year out of a URI, and hands out the parsed XSD
 * schemas. The schemas are read from resources embedded in this assembly and parsed once, inside
 * the static initializer. So the first use of ReportSchemas pays for reading and parsing all
 * twelve of them. If any resource is missing or malformed, that first use fails with
 * TypeInitializationException and the type stays unusable. The namespace lookups read only the
 * constants and a set that nothing here modifies after initialization.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml.Schema;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    /// <summary>
    /// ReportDefinition schema processing functions
    /// </summary>
    internal sealed class ReportSchemas
    {
        /// <summary>
        /// These are full manifest resource names, so they go straight to GetManifestResourceStream
        /// rather than through EmbeddedResourceLoader, whose prefix differs.
        /// </summary>
        private const string BaseResourceNamespace = "GrapeCity.ActiveReports.Rdl.AssemblyResources";
        private const string Rdl2003SchemaResourceFileName = BaseResourceNamespace + ".ReportDefinition_2003-10.xsd";
        private const string Rdl2003NamespaceUri = "http://schemas.microsoft.com/sqlserver/reporting/2003/10/reportdefinition";
        private const string Rdl2005SchemaResourceFileName = BaseResourceNamespace + ".ReportDefinition_2005-01.xsd";
        private const string Rdl2005NamespaceUri = "http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition";
        private const string SnippetSchemaResourceFileName = BaseResourceNamespace + ".Snippet_2005-02.xsd";
        private const string SnippetNamespaceUri = "http://schemas.calrorenamics.com/reporting/2005/02/snippet";
        /// <summary>
        /// This is the only internal URI. It maps to and from RdlExtension, but it is absent from
        /// RdlNamespaces and has no schema in Schemas.
        /// </summary>
        internal const string DDRdlExtensionNamespaceUri = "http://schemas.calrorenamics.com/reporting/2005/02/reportdefinition";
        private const string Rdl2008SchemaResourceFileName = BaseResourceNamespace + ".ReportDefinition_2008-01.xsd";
        private const string Rdl2008NamespaceUri = "http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition";
        private const string Rdl2010SchemaResourceFileName = BaseResourceNamespace + ".ReportDefinition_2010-01.xsd";
        private const string Rdl2010NamespaceUri = "http://schemas.microsoft.com/sqlserver/reporting/2010/01/reportdefinition";
        private const string Rdl2011SchemaResourceFileName = BaseResourceNamespace + ".ReportDefinition_2011-01.xsd";
        private const string Rdl2011NamespaceUri = "http://schemas.microsoft.com/sqlserver/reporting/2011/01/reportdefinition";
        private const string Rdl2012SchemaResourceFileName = BaseResourceNamespace + ".ReportDefinition_2012-01.xsd";
        private const string Rdl2012NamespaceUri = "http://schemas.microsoft.com/sqlserver/reporting/2012/01/reportdefinition";
        private const string Rdl2013SchemaResourceFileName = BaseResourceNamespace + ".ReportDefinition_2013-01.xsd";
        private const string Rdl2013NamespaceUri = "http://schemas.microsoft.com/sqlserver/reporting/2013/01/reportdefinition";
        private const string Rdl2016SchemaResourceFileName = BaseResourceNamespace + ".ReportDefinition_2016-01.xsd";
        private const string Rdl2016NamespaceUri = "http://schemas.microsoft.com/sqlserver/reporting/2016/01/reportdefinition";
        private const string ArRdl2022SchemaResourceFileName = BaseResourceNamespace + ".ActiveReportDefinition_2022-01.xsd";
        private const string ArRdl2022NamespaceUri = "http://cdn.grapecity.com/ActiveReports/reporting/2022/01/reportdefinition";
        private const string ArRdl2023_04SchemaResourceFileName = BaseResourceNamespace + ".ActiveReportDefinition_2023-04.xsd";
        private const string ArRdl2023_04NamespaceUri = "http://cdn.grapecity.com/ActiveReports/reporting/2023/04/reportdefinition";
        private const string ArRdl2023_08SchemaResourceFileName = BaseResourceNamespace + ".ActiveReportDefinition_2023-08.xsd";
        private const string ArRdl2023_08NamespaceUri = "http://cdn.grapecity.com/ActiveReports/reporting/2023/08/reportdefinition";

        /// <summary>
        /// Private so the class cannot be instantiated; every member is static.
        /// </summary>
        private ReportSchemas()
        {
        }

        /// <summary>
        /// Exact, case-sensitive lookup in RdlNamespaces. The snippet and extension URIs return
        /// false, and so does null.
        /// </summary>
        public static bool IsRdlNamespace(string ns)
        {
            return RdlNamespaces.Contains(ns);
        }

        /// <summary>
        /// Inverse of GetNamespaceUriIdentifier for the listed values. Default, and any enum value
        /// without a case, yield ReportNamespaceUri, which is the 2005 URI.
        /// </summary>
        public static string GetRdlNamespaceUri(NamespaceUriIdentifier namespaceUriIdentifier)
        {
            switch (namespaceUriIdentifier)
            {
                case NamespaceUriIdentifier.Default: return ReportNamespaceUri;
                case NamespaceUriIdentifier.Rdl2003: return Rdl2003NamespaceUri;
                case NamespaceUriIdentifier.Snippet: return SnippetNamespaceUri;
                case NamespaceUriIdentifier.Rdl2005: return Rdl2005NamespaceUri;
                case NamespaceUriIdentifier.Rdl2008: return Rdl2008NamespaceUri;
                case NamespaceUriIdentifier.Rdl2010: return Rdl2010NamespaceUri;
                case NamespaceUriIdentifier.Rdl2011: return Rdl2011NamespaceUri;
                case NamespaceUriIdentifier.Rdl2012: return Rdl2012NamespaceUri;
                case NamespaceUriIdentifier.Rdl2013: return Rdl2013NamespaceUri;
                case NamespaceUriIdentifier.Rdl2016: return Rdl2016NamespaceUri;
                case NamespaceUriIdentifier.Ar2022: return ArRdl2022NamespaceUri;
                case NamespaceUriIdentifier.Ar2023_04: return ArRdl2023_04NamespaceUri;
                case NamespaceUriIdentifier.Ar2023_08: return ArRdl2023_08NamespaceUri;
                case NamespaceUriIdentifier.RdlExtension: return DDRdlExtensionNamespaceUri;
            }
            return ReportNamespaceUri;
        }

        /// <summary>
        /// Exact ordinal comparisons run before the prefix fallback, so an exact match is never
        /// overridden by it. Null, empty and unknown URIs yield Default. Because ReportNamespaceUri
        /// equals the 2005 URI, that URI matches the first comparison and yields Default.
        /// </summary>
        public static NamespaceUriIdentifier GetNamespaceUriIdentifier(string namespaceUri)
        {
            if (string.IsNullOrEmpty(namespaceUri)) 
                return NamespaceUriIdentifier.Default;
            if (string.CompareOrdinal(namespaceUri, ReportNamespaceUri) == 0) 
                return NamespaceUriIdentifier.Default;
            if (string.CompareOrdinal(namespaceUri, Rdl2003NamespaceUri) == 0) 
                return NamespaceUriIdentifier.Rdl2003;
            if (string.CompareOrdinal(namespaceUri, DDRdlExtensionNamespaceUri) == 0) 
                return NamespaceUriIdentifier.RdlExtension;
            if (string.CompareOrdinal(namespaceUri, SnippetNamespaceUri) == 0) 
                return NamespaceUriIdentifier.Snippet;
            if (string.CompareOrdinal(namespaceUri, Rdl2005NamespaceUri) == 0) 
                return NamespaceUriIdentifier.Rdl2005;
            if (string.CompareOrdinal(namespaceUri, Rdl2008NamespaceUri) == 0) 
                return NamespaceUriIdentifier.Rdl2008;
            if (string.CompareOrdinal(namespaceUri, Rdl2010NamespaceUri) == 0) 
                return NamespaceUriIdentifier.Rdl2010;
            if (string.CompareOrdinal(namespaceUri, Rdl2011NamespaceUri) == 0) 
                return NamespaceUriIdentifier.Rdl2011;
            if (string.CompareOrdinal(namespaceUri, Rdl2012NamespaceUri) == 0) 
                return NamespaceUriIdentifier.Rdl2012;
            if (string.CompareOrdinal(namespaceUri, Rdl2013NamespaceUri) == 0) 
                return NamespaceUriIdentifier.Rdl2013;
            if (string.CompareOrdinal(namespaceUri, Rdl2016NamespaceUri) == 0) 
                return NamespaceUriIdentifier.Rdl2016;
            if (string.CompareOrdinal(namespaceUri, ArRdl2022NamespaceUri) == 0) 
                return NamespaceUriIdentifier.Ar2022;
            if (string.CompareOrdinal(namespaceUri, ArRdl2023_04NamespaceUri) == 0) 
                return NamespaceUriIdentifier.Ar2023_04;
            if (string.CompareOrdinal(namespaceUri, ArRdl2023_08NamespaceUri) == 0) 
                return NamespaceUriIdentifier.Ar2023_08;
            // Any other URI under the prefix shared by the three Ar namespaces maps to the newest
            // one. For example, a 2024/01 report definition URI under that prefix yields
            // Ar2023_08, and GetRdlNamespaceUri then returns the 2023/08 URI, not the input.
            if (namespaceUri.StartsWith("http://cdn.grapecity.com/ActiveReports/reporting/"))
            {
                return NamespaceUriIdentifier.Ar2023_08;
            }
            return NamespaceUriIdentifier.Default;
        }

        /// <summary>
        /// True only for Ar2022, Ar2023_04 and Ar2023_08, which includes the fallback result for
        /// unknown URIs under their shared prefix.
        /// </summary>
        internal static bool IsActiveReportsIdentifier(NamespaceUriIdentifier identifier)
        {
            bool result;
            switch (identifier)
            {
                case NamespaceUriIdentifier.Ar2022:
                case NamespaceUriIdentifier.Ar2023_04:
                case NamespaceUriIdentifier.Ar2023_08:
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// The 2005 URI is the default, and ReportNamespaceUri is initialized from it, so the
        /// Default identifier and this URI map to each other.
        /// </summary>
        private static string DefaultNamespaceUri => Rdl2005NamespaceUri;

        /// <summary>
        /// Returns the shared array built once at type initialization, not a copy, so a change a
        /// caller makes to it or to its schemas is seen by every later caller.
        /// </summary>
        public static XmlSchema[] GetSchemas()
        {
            return Schemas;
        }

        /// <summary>
        /// Captures the four-digit year that comes before a two-digit month and
        /// "/reportdefinition"; Groups[1] is the named year group because it is the only group. For
        /// ".../2016/01/reportdefinition" the result is 2016. The snippet URI ends in "snippet", so
        /// it gives null, as does any URI with no match. With several matches the last one wins,
        /// and a null argument makes Matches throw ArgumentNullException.
        /// </summary>
        public static int? GetRdlVersionFromNamespace(string namespaceUri)
        {
            var regex = new Regex(@"/(?<year>\d{4})/\d\d/reportdefinition");
            int? year = null;
            foreach (Match match in regex.Matches(namespaceUri))
            {
                year = Convert.ToInt32(match.Groups[1].Value);
            }
            return year;
        }

        #region Schema Initialization
        /// <summary>
        /// The eleven report definition namespaces accepted by IsRdlNamespace; the snippet and
        /// extension URIs are not included.
        /// </summary>
        private static readonly HashSet<string> RdlNamespaces = new HashSet<string>() 
        {
            Rdl2003NamespaceUri,
            Rdl2005NamespaceUri,
            Rdl2008NamespaceUri,
            Rdl2010NamespaceUri,
            Rdl2011NamespaceUri,
            Rdl2012NamespaceUri,
            Rdl2013NamespaceUri,
            Rdl2016NamespaceUri,
            ArRdl2022NamespaceUri,
            ArRdl2023_04NamespaceUri,
            ArRdl2023_08NamespaceUri
        };
        /// <summary>
        /// Static initializers run in textual order, so these strings must stay above Schemas. If
        /// they were moved below it, they would still be null when ParseSchema runs, and it would
        /// throw.
        /// </summary>
        private static string Rdl2003SchemaString = ReadSchemaResource(Rdl2003SchemaResourceFileName);
        private static string Rdl2005SchemaString = ReadSchemaResource(Rdl2005SchemaResourceFileName);
        private static string SnippetSchemaString = ReadSchemaResource(SnippetSchemaResourceFileName);
        private static string Rdl2008SchemaString = ReadSchemaResource(Rdl2008SchemaResourceFileName);
        private static string Rdl2010SchemaString = ReadSchemaResource(Rdl2010SchemaResourceFileName);
        private static string Rdl2011SchemaString = ReadSchemaResource(Rdl2011SchemaResourceFileName);
        private static string Rdl2012SchemaString = ReadSchemaResource(Rdl2012SchemaResourceFileName);
        private static string Rdl2013SchemaString = ReadSchemaResource(Rdl2013SchemaResourceFileName);
        private static string Rdl2016SchemaString = ReadSchemaResource(Rdl2016SchemaResourceFileName);
        private static string ArRdl2022SchemaString = ReadSchemaResource(ArRdl2022SchemaResourceFileName);
        private static string ArRdl2023_04SchemaString = ReadSchemaResource(ArRdl2023_04SchemaResourceFileName);
        private static string ArRdl2023_08SchemaString = ReadSchemaResource(ArRdl2023_08SchemaResourceFileName);
        /// <summary>
        /// Depends only on a constant, so its place among the initializers does not change its
        /// value.
        /// </summary>
        public static readonly string ReportNamespaceUri = DefaultNamespaceUri;
        /// <summary>
        /// Twelve schemas, one per resource read above including the snippet, in the same order as
        /// the strings; the extension namespace has no schema.
        /// </summary>
        private static readonly XmlSchema[] Schemas = new XmlSchema[]
        {
            ParseSchema(Rdl2003SchemaString),
            ParseSchema(Rdl2005SchemaString),
            ParseSchema(SnippetSchemaString),
            ParseSchema(Rdl2008SchemaString),
            ParseSchema(Rdl2010SchemaString),
            ParseSchema(Rdl2011SchemaString),
            ParseSchema(Rdl2012SchemaString),
            ParseSchema(Rdl2013SchemaString),
            ParseSchema(Rdl2016SchemaString),
            ParseSchema(ArRdl2022SchemaString),
            ParseSchema(ArRdl2023_04SchemaString),
            ParseSchema(ArRdl2023_08SchemaString)
        };

        /// <summary>
        /// Throws InvalidOperationException when the name is not in the manifest, which surfaces as
        /// TypeInitializationException because this runs during static initialization. Disposing
        /// the reader also disposes the resource stream, and the reader decodes as UTF-8 unless a
        /// byte order mark indicates another encoding.
        /// </summary>
        private static string ReadSchemaResource(string resourceName)
        {
            Stream stream = typeof(ReportSchemas).Assembly.GetManifestResourceStream(resourceName);
            if (stream == null) throw new InvalidOperationException("Schema Resource not found.");
            using (TextReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The null check catches a schema string field that is read before its initializer has
        /// run. XmlSchema.Read with a null handler throws XmlSchemaException on a malformed schema
        /// rather than returning it.
        /// </summary>
        private static XmlSchema ParseSchema(string schemaString)
        {
            if (schemaString == null) throw new NullReferenceException("schemaString");
            return XmlSchema.Read(new StringReader(schemaString), null);
        }
        #endregion
    }
}
