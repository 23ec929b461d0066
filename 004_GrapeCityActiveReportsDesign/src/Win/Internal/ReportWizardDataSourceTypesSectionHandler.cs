/*
 * Configuration section handler that turns a ReportWizardDataSourceTypes section into the list of
 * data source types the report wizard offers. It starts from the default sequence and applies
 * clear, remove and add elements in document order. It reads each element's name attribute
 * case-insensitively through XmlAttributeLookup.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Xml;
using GrapeCity.ActiveReports.Design.Configuration;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ReportWizardDataSourceTypesSectionHandler : IConfigurationSectionHandler
	{
		/// <summary>
		/// The default sequence; Create edits and returns a copy of it, so the edits of one call
		/// do not carry over to the next.
		/// </summary>
		public static readonly List<DataSourceType> DefaultDataSourceTypesSequence = new List<DataSourceType>
		{
			DataSourceType.DataBase,
			DataSourceType.File,
			DataSourceType.WebAPI,
			DataSourceType.Programmatic,
		};

		private const string ElementAdd = "add";
		private const string ElementRemove = "remove";
		private const string ElementClear = "clear";

		private const string AttrName = "name";

		public object Create(object parent, object configContext, XmlNode section)
		{
			DataSourceType dataSourceType = default(DataSourceType);
			List<DataSourceType> dataSourceTypes = new List<DataSourceType>(DefaultDataSourceTypesSequence);
			foreach (XmlNode childNode in section.ChildNodes)
			{
				// Comments, whitespace and other non-element nodes are skipped.
				if (childNode.NodeType != XmlNodeType.Element)
					continue;

				// Element names match regardless of case, so <Add> acts like <add>.
				string name = childNode.Name.ToLowerInvariant();
				switch (name)
				{
					case ElementClear:
						dataSourceTypes.Clear();
						break;
					case ElementRemove:
						// A missing or unparsable name makes the element a no-op rather than an
						// error; List.Remove drops only the first matching entry.
						if (!DataSourceType.TryParse(XmlAttributeLookup.FindAttributeIgnoreCase(childNode.Attributes, AttrName), out DataSourceType removingDataSourceType))
							break;

						dataSourceTypes.Remove(removingDataSourceType);
						break;
					case ElementAdd:
						if (!DataSourceType.TryParse(XmlAttributeLookup.FindAttributeIgnoreCase(childNode.Attributes, AttrName), out dataSourceType))
							break;

						// Appends at the end and allows duplicates, so adding a type already
						// present lists it twice.
						dataSourceTypes.Add(dataSourceType);
						break;
					default:
						// Any other element name stops loading with a configuration error.
						throw new ConfigurationErrorsException(string.Format("Unknown element '{0}' in <ReportWizardDataSourceTypes> section.", childNode.Name));
				}
			}
			return new ReportWizardDataSourceTypesConfiguration { DataSourceTypes = dataSourceTypes };
		}

	}
	
}
