/*
 * Wraps one layout item in a fixed-size item flagged Arrangement2.All. The size comes from the
 * caller instead of being copied from the wrapped item.
 */
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents a value added to Page.Margins.
    /// </summary>
    internal sealed class FullWrapper : SizedItem, ILayoutWrapper, ILayoutItem
    {
        private ILayoutItem _value;
        public ILayoutItem Content
        {
            get => _value;
            private set => _value = value;
        }
        
        /// <summary>
        /// horizontal and vertical become the wrapper's Width and Height.
        /// </summary>
        public FullWrapper(object marginsHolder, int horizontal, int vertical, ILayoutItem value)
            :base(marginsHolder, horizontal, vertical, Arrangement2.All)
        {
            Content = value;
        }
    }
}
