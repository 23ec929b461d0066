namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The icons of the map layer types that the map designer's layer list draws (MapLayersGlyph). The tree holds no
    /// such images: blank 16x16 placeholders.
    /// </summary>
    internal static class MapLayerTypesIcons
    {
        internal static global::System.Drawing.Bitmap TileLayer => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap PointLayer => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap PolygonLayer => new global::System.Drawing.Bitmap(16, 16);
        internal static global::System.Drawing.Bitmap LineLayer => new global::System.Drawing.Bitmap(16, 16);
    }
}
