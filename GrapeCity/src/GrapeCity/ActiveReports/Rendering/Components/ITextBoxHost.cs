using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// A rendered text box: the text box component itself or a proxy standing in for it.
    /// </summary>
    internal interface ITextBoxHost : ITextBox
    {
    }
}
