/*
 * Whether the data visualizer dialog returns a color or an image.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs
{
    internal enum DataVisualizerReturnType
    {
        Color,
        Image
    }
}
