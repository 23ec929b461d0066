/*
 * Optional view-model capability that exposes advanced connection properties as an untyped object.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal interface IConnectionWithAdvancedPropertiesViewModel
    {
        object AdvancedProperties { get; }
    }
}
