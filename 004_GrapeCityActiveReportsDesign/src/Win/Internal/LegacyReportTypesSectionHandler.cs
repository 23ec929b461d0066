/*
 * Reads a configuration section of ReportType elements into a ReportTypesConfiguration. Create
 * starts with an empty list, and GetSequenceReportTypes lazily yields each element's Name
 * attribute parsed as a ReportTypes value. The parsed sequence replaces the empty list only when
 * it is non-empty.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Design.Configuration;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// ReportTypes selection configuration section handler.
	/// Use custom configuration parser.
	/// </summary>
	internal sealed class LegacyReportTypesSectionHandler : IConfigurationSectionHandler
	{
		private const string ReportTypeSectionName = "ReportType";
		private const string ReportTypeNameAttribute = "Name";

		public object Create(object parent, object configContext, XmlNode section)
		{
			var result = new ReportTypesConfiguration
			{
				ReportTypes = new List<ReportTypes>()
			};
			if (section == null)
			{
				return result;
			}

			var reportTypes = GetSequenceReportTypes(section);
			// Count() runs the lazy iterator once to test for at least one parsed value, but the
			// iterator itself is what gets stored, so each later enumeration walks the XML nodes
			// again.
			if (reportTypes != null && reportTypes.Count() > 0)
			{
				result.ReportTypes = reportTypes;
			}

			return result;
		}

		private IEnumerable<ReportTypes> GetSequenceReportTypes(XmlNode node)
		{
			XmlNodeList reportTypeNodes = node.SelectNodes(ReportTypeSectionName);
			if (reportTypeNodes == null || reportTypeNodes.Count <= 0)
			{
				yield break;
			}

			for (int index = 0; index < reportTypeNodes.Count; index++)
			{
				// A node without a Name attribute gives null, and TryParse returns false for null,
				// empty or unknown text, so such entries are skipped rather than reported.
				string val = reportTypeNodes[index]?.Attributes[ReportTypeNameAttribute]?.Value;
				if (ParseEnumeration(val, out ReportTypes reportType))
				{
					yield return reportType;
				}
			}
		}

		/// <summary>
		/// Matching ignores case, and numeric text such as "2" also parses, even to a value the
		/// enum does not define.
		/// </summary>
		private bool ParseEnumeration<T>(string value, out T result) where T : struct
		{
			return System.Enum.TryParse(value, true, out result);
		}
	}
}
