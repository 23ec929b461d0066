/*
 * Map layer backed by tiles. It stores tile style, a secure-connection flag and a provider as
 * expressions, plus a mutable list of embedded tiles. The constructor builds these three
 * expressions from the Defaults strings, which also serve as their DefaultValue attributes, so a
 * new layer starts with Road style and secure connection off.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class MapTileLayer : MapLayer
    {
        /// <summary>
        /// Values TileStyle is typed against; Road is the default.
        /// </summary>
        public enum MapTileStyle
        {
            Road = 0,
            Aerial = 1,
            Hybrid = 2
        }

        public static class Defaults
        {
            public const string TileStyle = "Road";
            public const string UseSecureConnection = "False";
            public const string TileProvider = "Bing";
        }

        private readonly IList<MapTile> _mapTiles = new List<MapTile>();

        public MapTileLayer()
        {
            TileStyle = ExpressionInfo.FromString(Defaults.TileStyle);
            UseSecureConnection = ExpressionInfo.FromString(Defaults.UseSecureConnection);
            Provider = ExpressionInfo.FromString(Defaults.TileProvider);
        }

        [ExpressionBaseType(typeof(MapTileStyle))]
        [DefaultValue(typeof(ExpressionInfo), Defaults.TileStyle)]
        public ExpressionInfo TileStyle { get; set; }

        public IList<MapTile> MapTiles => _mapTiles;

        [ExpressionBaseType(typeof(bool))]
        [DefaultValue(typeof(ExpressionInfo), Defaults.UseSecureConnection)]
        public ExpressionInfo UseSecureConnection { get; set; }

        [ExpressionBaseType(typeof(string))]
        [DefaultValue(typeof(ExpressionInfo), Defaults.TileProvider)]
        public ExpressionInfo Provider { get; set; }

        /// <summary>
        /// Appends TileStyle, UseSecureConnection and Provider after the base layer's expressions.
        /// MapTiles contributes nothing because tiles hold plain strings, not expressions.
        /// </summary>
        internal override IEnumerable<ExpressionInfo> GetExpressions() => base.GetExpressions().Concat(new[] { TileStyle, UseSecureConnection, Provider });
    }
}
