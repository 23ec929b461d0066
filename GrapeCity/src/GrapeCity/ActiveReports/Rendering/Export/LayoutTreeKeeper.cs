using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Rendering.Export
{
    /// <summary>
    /// Provides method to obtain <see cref="ILayoutTree"/>
    /// </summary>
    public sealed class LayoutTreeKeeper
    {
        /// <summary>
        /// Repesents the method that handles the <see cref="PageReady"/> event.
        /// </summary>
        public delegate void RenderingPageEventHandler(object sender, RenderingPageEventArgs e);

        /// <summary>
        /// Raised, as each page of the report rendering is completed, giving 
        /// an application the option to change or cancel the rendering.
        /// </summary>
        public event RenderingPageEventHandler PageReady;

        /// <summary>
        /// The <see cref="ILayoutTree"/> to reproduce when exporting.
        /// </summary>
        public ILayoutTree LayoutTree { get; set; }

        /// <summary>
        /// A value indicating whether the document is a paginated document.
        /// </summary>
        public bool IsPaginated { get; set; }

        /// <summary>
        /// The version of report template produced this instance.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Without subscribers no page is ever cancelled.
        /// </summary>
        internal bool IsCancelled(int pageNumber)
        {
            if (PageReady != null)
            {
                RenderingPageEventArgs e = new RenderingPageEventArgs(pageNumber);
                // The layout tree, not this keeper, is passed as sender; each handler may set
                // Cancel, and the last value set decides.
                PageReady(LayoutTree, e);
                if (e.Cancel)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
