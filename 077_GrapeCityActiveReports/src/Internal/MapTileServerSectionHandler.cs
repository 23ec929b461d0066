/*
 * Reads the AppID, MaxConnections and Timeout child elements of a configuration section into a
 * MapTileServerConfiguration; other elements are ignored, and a repeated element overwrites the
 * earlier value.
 */
using System.Xml;
using System.Configuration;
using GrapeCity.ActiveReports.ReportsCore.Configuration;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class MapTileServerSectionHandler : IConfigurationSectionHandler
	{
		private const string AppIdPropertyName = "AppID";
		private const string MaxConnectionsPropertyName = "MaxConnections";
		private const string TimeoutPropertyName = "Timeout";

		public object Create(object parent, object context, XmlNode section)
		{

			var cfg = new MapTileServerConfiguration();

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
		/// Returns the parsed number, or defaultValue if parsing fails; Create passes 0, so
		/// MaxConnections text of "ten" or an empty string yields 0.
		/// </summary>
		private static int TryParseAsInt(string value, int defaultValue)
		{
			int result;
			return int.TryParse(value, out result) ? result : defaultValue;
		}
	}
}
