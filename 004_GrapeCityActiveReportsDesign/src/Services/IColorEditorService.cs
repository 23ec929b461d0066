/*
 * Exposes a shared ColorEditor instance.
 */
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.Services
{
    internal interface IColorEditorService
    {
        ColorEditor Editor { get; }
    }
}
