/*
 * Reads the map tile server section into a MapTileServerConfiguration. AppID, MaxConnections and
 * Timeout child elements set the matching properties, other elements are ignored, and a later
 * duplicate overwrites an earlier one.
 */
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using System.Configuration;
using System.Xml;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class MapTileServerSectionHandler : IConfigurationSectionHandler
	{
		private const string AppIdPropertyName = "AppID";
		private const string MaxConnectionsPropertyName = "MaxConnections";
		private const string TimeoutPropertyName = "Timeout";

		public object Create(object parent, object configContext, XmlNode section)
		{
			MapTileServerConfiguration cfg = new MapTileServerConfiguration();

			foreach (XmlNode node in section.ChildNodes)
			{
				switch (node.Name)
				{
					case AppIdPropertyName:
						cfg.AppID = node.InnerText;
						break;
					case MaxConnectionsPropertyName:
						cfg.MaxConnections = TryParseAsInt(node.InnerText, 0);
						break;
					case TimeoutPropertyName:
						cfg.Timeout = TryParseAsInt(node.InnerText, 0);
						break;
				}
			}

			return cfg;
		}

		/// <summary>
		/// Non-numeric or out-of-range text yields the default. Callers pass 0, so MaxConnections
		/// "ten" becomes 0.
		/// </summary>
		private static int TryParseAsInt(string input, int defaultValue)
		{
			return int.TryParse(input, out int output) ? output : defaultValue;
		}
	}
}
