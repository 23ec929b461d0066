namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents label data item.
    /// </summary>
    public interface ILabelData
    {
        /// <summary>
        /// Gets DataSet name.
        /// </summary>
        string DataSetName { get; }

        /// <summary>
        /// Gets Key.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Gets Label.
        /// </summary>
        string Label { get; }
    }
}
