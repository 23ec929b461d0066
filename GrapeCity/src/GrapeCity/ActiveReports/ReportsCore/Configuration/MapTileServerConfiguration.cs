/*
 * Obsolete settings holder for a map tile server's app ID, connection limit and timeout.
 */
using System;

namespace GrapeCity.ActiveReports.ReportsCore.Configuration
{
    [Obsolete("Use TileProviders instead")]
	public class MapTileServerConfiguration
	{
		public string AppID { get; set; }

		public int MaxConnections { get; set; }

		public int Timeout { get; set; }
	}
}
