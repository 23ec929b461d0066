/*
 * Records clickable regions for one layout area by adding entries to its InteractivityAreas list.
 * AddAction moves each rectangle from area-local to page coordinates by adding the area's Left and
 * Top. Hyperlinks also get the paged content offset and may be skipped on other pages. AddArea
 * names each entry from the area name and a running counter. Toggle and sorting requests are
 * accepted but record nothing, and RenderInteractiveArea adds ready-made areas unchanged.
 */
using System;
using System.Drawing;
using System.Numerics;

using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Allows to build interactivity areas while rendering within some context.
    /// </summary>
    internal sealed class LayoutAreaActionRecorder : IInteractiveAreaSink
    {
        /// <summary>
        /// Context - layout area.
        /// </summary>
        private readonly ILayoutArea _area;

        /// <summary>
        /// Internal counter.
        /// </summary>
        private int _counter;

        public LayoutAreaActionRecorder(ILayoutArea area)
        {
            _area = area;
        }

        /// <summary>
        /// Returns false only when the area has no interactivity list; a hyperlink skipped for
        /// being on another page still returns true. The pageNumber and transform arguments are not
        /// used.
        /// </summary>
        public Boolean AddAction(ActionBase action, RectangleF area, Int32 pageNumber, Matrix3x2 transform)
        {
            if (_area.InteractivityAreas == null)
            {
                return false;
            }

            if (action is HyperLinkAction)
            {
                // When the content range is not paged, the defaults mean no offset and page 1.
                PointF offset = PointF.Empty;
                Int32 currentPageNumber = 1;

                IPagedContentRange contentContext = _area.ContentRange as IPagedContentRange;
                if (contentContext != null)
                {
                    offset = contentContext.Offset;
                    currentPageNumber = contentContext.CurrentPageNumber;
                }

                IStaticContentRange staticContentRange = _area.ContentRange as IStaticContentRange;
                if (staticContentRange != null)
                {
                    // The paged offset is applied only when the range is also static; for example
                    // a rectangle at (10,20) with offset (0,500) becomes (10,520).
                    area = new RectangleF(new PointF(area.X + offset.X, area.Y + offset.Y), area.Size);
                }

                // Adding the area's own position gives page coordinates; with Left 100 and Top
                // 200, a rectangle at (10,520) is recorded at (110,720).
                RegionEx invalidated = RegionEx.CreateRegion(new RectangleF(area.Location + new SizeF(_area.Left, _area.Top), area.Size));
                // The hyperlink is kept when there is no static range, no page, or the range's
                // current page equals this area's page number.
                if (staticContentRange == null || _area.Page == null || 
                    currentPageNumber == _area.Page.PageNumber)
                {
                    this.AddArea(invalidated, action);
                }

            }
            else
            {
                RegionEx invalidated = RegionEx.CreateRegion(new RectangleF(area.Location + new SizeF(_area.Left, _area.Top), area.Size));
                this.AddArea(invalidated, action);
            }

            return true;
        }

        /// <summary>
        /// Entry names are built as area name plus counter, so an area named "Link" yields "Link0",
        /// "Link1" and so on. The counter advances only here.
        /// </summary>
        private void AddArea(RegionEx area, ActionBase action, Tooltip toolTip = null)
        {


            _area.InteractivityAreas.Add(new InteractiveArea(
                _area.Name + this._counter.ToString(),
                area,
                action, toolTip));

            this._counter++;
        }

        public void AddToggle(String bookmarkLink, Int32 pageNumber, RectangleF area)
        {
        }

        public void AddSorting(String bookmarkLink, Int32 pageNumber, RectangleF area)
        {
        }

        public void RenderInteractiveArea(InteractiveArea area, Matrix3x2 transform)
        {
            // Unlike AddAction, the area is stored without any offset and the counter is
            // untouched. When the list is null, the area is silently dropped.
            _area.InteractivityAreas?.Add(area);
        }
    }
}
