using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
    /// <summary>    
    /// Abstract base for <see cref="IContentRange"/> implementations.
    /// </summary>
    [System.Serializable]
    public abstract class ContentRange : IContentRange
    {
        /// <summary>
        /// Specifies a value that identifies an object's owner
        /// </summary>
        public abstract IReportItem Owner { get; }
    }
}
