/*
 * Renderers draw a StyleTree into a Bitmap; ConfigurableRenderer also accepts a T through Setup.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface ConfigurableRenderer<T> : IReportItemRenderer
    {
        void Setup(T instance);
    }

    internal interface IReportItemRenderer
    {
        Bitmap Render(StyleTree context);
    }
}
