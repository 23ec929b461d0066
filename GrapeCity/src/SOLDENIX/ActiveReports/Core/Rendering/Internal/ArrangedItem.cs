/*
 * Builds fixed-size layout items that carry an explicit Arrangement2. The private constructor
 * passes everything straight to SizedItem, so New is the only way in.
 */
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Instances are created only through New.
    /// </summary>
    internal sealed class ArrangedItem : SizedItem
    {
        private ArrangedItem(object container, int w, int h, Arrangement2 a)
            :base (container, w, h, a)
        {
        }

        /// <summary>
        /// Each call returns a new object. Instances are never cached or shared.
        /// </summary>
        public static ArrangedItem New(object container, int w, int h, Arrangement2 a = Arrangement2.None)
        {
            return new ArrangedItem(container, w, h, a);
        }
    }
}
