using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV
{
    /// <summary>
    /// They rule properties.
    /// </summary>
    public interface IRuleProperty
    {
        /// <summary>
        /// Target property.
        /// </summary>
        TargetProperty TargetProperty { get; }

        /// <summary>
        /// Value.
        /// </summary>
        object Value { get; }
    }
}
