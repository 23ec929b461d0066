/*
 * Provides an abstract base for layout areas that occupy a fixed integer rectangle and also act as
 * a one-by-one grid cell, so a subclass can be placed straight into a cell array without a
 * wrapper. Position and size are read from Bounds, and the page is found by walking up through
 * Parent. Subclasses supply only Children, and may replace Page.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class LayoutAreaBase2
        : ICellArea, ILayoutArea, ICellSpan
    {
        private Rect<int> _bounds;
        private ILayoutArea _parent;

        public LayoutAreaBase2(Rect<int> bounds, ILayoutArea parent)
        {
            Bounds = bounds;
            Parent = parent;
        }
        /// <summary>
        /// As an ICellSpan the area is its own content with spans of one, which lets
        /// GridArea.NewCell use it unwrapped.
        /// </summary>
        ILayoutArea ICellSpan.Content => this;

        int ICellSpan.RowSpan => 1;

        int ICellSpan.ColSpan => 1;

        public Rect<int> Bounds
        {
            get => _bounds;
            private set => _bounds = value;
        }

        public bool IsInteractive => false;
        public float Left => Bounds.Left;

        public float Top => Bounds.Top;

        public float Width => Bounds.Width;

        public float Height => Bounds.Height;

        /// <summary>
        /// Always hands out the shared null content range rather than tracking a range of its own.
        /// </summary>
        public IContentRange ContentRange => SimpleContentRange2.Null;

        /// <summary>
        /// Every edge flag is fixed to true, so the area presents itself as a single piece with
        /// nothing before or after it in either direction.
        /// </summary>
        public bool IsFirstHorizontally => true;
        public bool IsLastHorizontally => true;

        public bool IsFirstVertically => true;
        public bool IsLastVertically => true;

        public abstract IReadOnlyList<ILayoutArea> Children { get; }
        /// <summary>
        /// Resolves the page recursively through the parent chain; a root with no parent yields
        /// null unless a subclass overrides this, as SectionArea does.
        /// </summary>
        public virtual ILayoutPage Page
        {
            get
            {
                if (Parent == null)
                {
                    return null;
                }
                return Parent.Page;
            }
        }
        public ILayoutArea Parent
        {
            get => _parent;
            private set => _parent = value;
        }
        /// <summary>
        /// Fixed empty identity: no name, no report item and no interactive regions.
        /// </summary>
        public string Name => string.Empty;
        public IReportItem ReportItem => null;
        public IList<InteractiveArea> InteractivityAreas => null;
    }
}
