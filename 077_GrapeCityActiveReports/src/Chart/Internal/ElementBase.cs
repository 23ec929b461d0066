/*
 * Empty abstract root class; DrawableElement derives from it.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal abstract class ElementBase
    {
        protected ElementBase()
        {
        }
    }
}
