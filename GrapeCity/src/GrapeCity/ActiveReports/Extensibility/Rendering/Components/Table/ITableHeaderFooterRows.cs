namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table
{
    /// <summary>
    /// The header / footer cells for a table.
    /// </summary>
    public interface ITableHeaderFooterRows : IItemCollection<ITableRow>
    {
        /// <summary>
        /// Gets a value indicating whether this table header/ footer repeats on a new page.
        /// </summary>
        bool RepeatOnNewPage { get; }

        /// <summary>
        /// Gets a value indicating whether this table header/ footer prints at bottom.
        /// </summary>
        bool PrintAtBottom { get; }
    }
}
