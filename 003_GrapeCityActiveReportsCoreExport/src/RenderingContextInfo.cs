using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    /// <summary>
    /// Holds all required classes for renderer to install render context.
    /// </summary>
    public class RenderingContextInfo
    {
        /// <summary>
        /// Snapshot limited interactivity stays false unless the five-argument constructor is used.
        /// </summary>
        public RenderingContextInfo(HtmlSettings settings, ILayoutArea layoutArea, ILinkProvider linkProvider, IMetadataDictionary bookmarkDictionary)
        {
            Settings = settings;
            LayoutArea = layoutArea;
            LinkProvider = linkProvider;
            BookmarkDictionary = bookmarkDictionary;
        }

        public RenderingContextInfo(HtmlSettings settings, ILayoutArea layoutArea, ILinkProvider linkProvider, IMetadataDictionary bookmarkDictionary, bool isSnapshotLimitedInteractivity) :
            this(settings, layoutArea, linkProvider, bookmarkDictionary)
        {
            IsSnapshotLimitedInteractivity = isSnapshotLimitedInteractivity;
        }

        /// <summary>
        /// Contains access to rendering settings.
        /// </summary>
        public HtmlSettings Settings { get; }

        /// <summary>
        /// Contains information about currently \ rendering area.
        /// </summary>
        public ILayoutArea LayoutArea { get; }

        /// <summary>
        /// Link provider for rendering context.
        /// </summary>
        public ILinkProvider LinkProvider { get; }

        /// <summary>
        /// Metadata dictionary that contains information about Bookmarks.
        /// </summary>
        public IMetadataDictionary BookmarkDictionary { get; }

        /// <summary>
        /// Dedicated for PBI snapshot report rendering.
        /// Indicates that the PBI snapshot report render mode, which may contain the limitation of interactivity.
        /// </summary>
        public bool IsSnapshotLimitedInteractivity { get; private set; }
    }
}
