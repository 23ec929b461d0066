/*
 * Sized item with no content that fills a layout slot; it is zero-sized unless it is built through
 * New with explicit dimensions.
 */
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class PlaceholderItem : SizedItem
    {
        public PlaceholderItem(object container)
            :base(container, 0, 0, Arrangement2.None)
        {
        }
        
        private PlaceholderItem()
            :base(null, 0, 0, Arrangement2.None)
        {
        }

        private PlaceholderItem(int w, int h)
            :base(null, w, h, Arrangement2.None)
        {
        }

        public static PlaceholderItem New(int w, int h)
        {
            return new PlaceholderItem(w, h);
        }
        
        /// <summary>
        /// Shared zero-sized instance with no container, used by the empty grid cell.
        /// </summary>
        public static readonly ILayoutItem Instance = new PlaceholderItem();
    }
}
