/*
 * Holds a named map tile as tile data text plus its MIME type, all as plain settable strings.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class MapTile
    {
        public MapTile()
        {
        }

        public string Name { get; set; }

        public string TileData { get; set; }

        public string MIMEType { get; set; }
    }
}
