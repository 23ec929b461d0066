using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
    /// <summary>
    /// Type description with minimal subset of properties for UI.
    /// </summary>
    public struct ChartPaletteInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChartPaletteInfo"/> structure.
        /// </summary>
        /// <param name="key">The key of the palette.</param>
        /// <param name="name">The description (for UI).</param>
        /// <param name="type">Is the palette have to be created according the standard?</param>
        public ChartPaletteInfo(string key, string name, ChartPaletteType type)
            : this()
        {
            Key = key;
            Name = name;
            Type = type;
        }

        /// <summary>
        /// Gets the key of the palette.
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// Gets the description (for UI).
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets a value indicating whether the palette have to be created according the standard.
        /// It is used in designer.
        /// </summary>
        public ChartPaletteType Type { get; }
    }
}
