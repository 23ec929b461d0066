/*
 * Contract for drawing a preview as a Bitmap from the given RenderOptions.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.Base
{
    internal interface IRendererCore
    {
        Bitmap Render(RenderOptions renderOptions);
    }
}
