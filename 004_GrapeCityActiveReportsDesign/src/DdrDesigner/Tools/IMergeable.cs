namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// IMergeable
    /// </summary>
    internal interface IMergeable
    {
        /// <summary>
        /// Merge
        /// </summary>
        object? Merge(object item);
    }
}
