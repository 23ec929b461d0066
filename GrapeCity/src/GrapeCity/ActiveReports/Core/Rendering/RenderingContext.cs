using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Layout;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering
{
    /// <summary>
    /// Represents the context in which one or inter-related items are rendered into a single region.
    /// For example a title "page" rendered in a title band area.
    /// </summary>
    public sealed class RenderingContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RenderingContext"/> class
        /// </summary>
        /// <param name="pageInfo">The page info service object</param>
        /// <param name="themeIndex">The theme index</param>
        /// <param name="layoutArea">The layout area</param>
        /// <exception cref="ArgumentNullException">If the <paramref name="pageInfo"/> parameter is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">If the <paramref name="themeIndex"/> parameter is negative. </exception>
        public RenderingContext(IPageInformationService pageInfo, int themeIndex, ILayoutArea layoutArea = null)
        {
            // The theme index is checked before pageInfo, so a negative index throws first even
            // when pageInfo is also null.
            if (themeIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(themeIndex));
            PageInfo = pageInfo ?? throw new ArgumentNullException(nameof(pageInfo));
            ThemeIndex = themeIndex;
            // LayoutArea may be null, as it is for items whose layout has no layout areas.
            LayoutArea = layoutArea;
        }

        /// <summary>
        /// This constructor is for Tablix rendering. It reuses the public checks and then sets the
        /// column layout areas, which stay null through the public constructor.
        /// </summary>
        internal RenderingContext(IPageInformationService pageInfo, int themeIndex, ILayoutArea layoutArea, IEnumerable<ILayoutArea> columnItems) : this(pageInfo, themeIndex, layoutArea) => ColumnItems = columnItems;

        /// <summary>
        /// The information about current page's dimensions
        /// </summary>
        public IPageInformationService PageInfo { get; }

        /// <summary>
        /// The index of theme which should be used for rendering
        /// </summary>
        public int ThemeIndex { get; }
        /// <summary>
        /// Provides access to the object which defines rendering region for RDL elements, like Image, MICR, etc.
        /// <see langword="null"/> for RDL elements whichs layouting model doesn't contain instances of <see cref="ILayoutArea"/>, e.g. RichText.
        /// </summary>
        public ILayoutArea LayoutArea { get; }
        /// <summary>
        /// Provides access to the layout areas of the individual columns of a Tablix.
        /// </summary>
        internal IEnumerable<ILayoutArea> ColumnItems { get; }
    }
}
