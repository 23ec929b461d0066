/*
 * Builds the report type list by starting from the default sequence and applying the section's
 * add, remove and clear elements in document order. Element names match in any case, while any
 * other element name aborts with ConfigurationErrorsException.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Design.Configuration;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ReportTypesSectionHandler : IConfigurationSectionHandler
	{
		private const string ElementAdd = "add";
		private const string ElementRemove = "remove";
		private const string ElementClear = "clear";
		private const string AttrName = "name";
		private const string AttrDefault = "default";

		public object Create(object parent, object configContext, XmlNode section)
		{
			// ToList makes a new list, so the edits below never change the default sequence
			// itself.
			var result = ((IEnumerable<ReportTypes>)ReportTypeDefaults.DefaultReportTypesSequence).ToList();
			foreach (XmlNode node in section.ChildNodes)
			{
				// Comments, whitespace and other non-element children are ignored.
				if (node.NodeType != XmlNodeType.Element)
				{
					continue;
				}

				string elementName = node.Name.ToLowerInvariant();
				switch (elementName)
				{
					case ElementClear:
						// For example, a clear followed by one add drops every default and leaves
						// only the added value.
						result.Clear();
						break;
					case ElementRemove:
						// This TryParse overload is case-sensitive, so the name must match a
						// member's spelling exactly, and unparseable names are ignored; Remove
						// drops only the first occurrence.
						if (System.Enum.TryParse(XmlAttributeLookup.FindAttributeIgnoreCase(node.Attributes, AttrName), out ReportTypes removeReportType))
						{
							result.Remove(removeReportType);
						}

						break;
					case ElementAdd:
						if (System.Enum.TryParse(XmlAttributeLookup.FindAttributeIgnoreCase(node.Attributes, AttrName), out ReportTypes addReportType))
						{
							// Add does not check for duplicates, so adding a type already in the
							// list makes it appear twice.
							result.Add(addReportType);
						}

						break;
					default:
						throw new ConfigurationErrorsException($"Unknown element '{node.Name}' in <ReportWizardReportTypes> section.");
				}
			}
			return new ReportTypesConfiguration {ReportTypes = result};
		}
	}
}
