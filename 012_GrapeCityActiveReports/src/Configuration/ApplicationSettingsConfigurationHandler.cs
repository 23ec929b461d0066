/*
 * Parses a configuration section of add and clear child elements into a NameValueCollection of
 * settings, in document order, so a later add with the same key overwrites an earlier one and
 * clear discards everything read before it. Any other element aborts parsing with a configuration
 * error.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Xml;

namespace GrapeCity.ActiveReports.Configuration
{
	/// <summary>
	/// Handles loading of application settings in config file.
	/// </summary>
	class ApplicationSettingsConfigurationHandler : IConfigurationSectionHandler
	{
		const string ElementAdd = "add";
		const string AttrKey = "key";
		const string AttrValue = "value";
		const string ElementClear = "clear";

		const string EnableSampleReportsForReportWizard = "EnableSampleReportsForReportWizard";

		public object Create(object parent, object configContext, XmlNode section)
		{
			if (!(section is XmlElement))
				return null;

			NameValueCollection settings = new NameValueCollection();

			foreach (XmlNode node in section)
			{
				if (node.NodeType != XmlNodeType.Element)
					continue;

				switch (node.Name)
				{
					case ElementAdd:
						{
							string key = node.Attributes[AttrKey]?.Value;
							string value = node.Attributes[AttrValue]?.Value;
							// Entries whose key or value is missing or empty are skipped, and the
							// EnableSampleReportsForReportWizard key is always dropped, so it can
							// never appear in the result.
							if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value) && key != EnableSampleReportsForReportWizard)
							{
								settings[key] = value;
							}
						}
						break;
					case ElementClear:
						settings.Clear();
						break;
					default:
						throw new ConfigurationErrorsException("Unknown element '" + node.Name + "' in <" + section.Name + ">.");
				}
			}

			return settings;
		}
	}
}
