/*
 * Two processing modes passed to converter items such as XamlFile.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public enum ProcessingMode
    {
        MinAr6Update,
        FullUpdate
    }
}
