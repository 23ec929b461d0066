using GrapeCity.ActiveReports.Rendering.RenderingTree;

namespace GrapeCity.ActiveReports.Rendering.DataBuilder
{
    /// <summary>
    /// A factory to create all report related stuff
    /// </summary>
    public interface IInteractiveReportItemFactory
    {
        /// <summary>
        /// Creates a report item definition according to the given information
        /// </summary>
        /// <param name="args">Contains information about a report item definition</param>
        /// <returns>Report item</returns>
        InteractiveNodeDefinition GetInteractiveDefinition(GetInteractiveDefinitionArgs args);
    }
}
