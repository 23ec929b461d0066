/*
 * Model and view contracts for the section report design surface. Model items wrap a report
 * component through IReportItem and its typed form: a report holds sections, and a section holds
 * controls, has a height and points back to its report. A control item keeps its bounds in float
 * coordinates and knows its section. IControlItemView is the on-screen side of one control. It has
 * an integer pixel rectangle, renders the control and its adornments, hit-tests client points,
 * picks cursors, builds decoration items and supplies snap points. It also links back to its
 * IControlItem and SectionSurface. ISectionItemView exposes the views of a section's controls and
 * can highlight a chosen set of them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
    internal interface IActiveReportItem : IReportItem<SectionReport>
    {
        float PrintWidth { get; }
        IList<ISectionItem> Sections { get; }

        void UpdateWidth(float width);
    }

    internal interface IControlItem : IReportItem<ARControl>
    {
        RectangleF Bounds { get; }
        RectangleF EffectiveBoundsWithinSection { get; }
        ISectionItem Section { get; }

        /// <summary>
        /// UpdateBounds and AdjustNewBounds take the same hit-test point and size delta; only
        /// AdjustNewBounds returns a RectangleF, and UpdateBounds returns nothing.
        /// </summary>
        void UpdateBounds(HitTestPoints hitTestPoints, SizeF deltaSize);

        RectangleF AdjustNewBounds(HitTestPoints hitTestPoints, SizeF deltaSize);

        PointF GetMovingPoint(HitTestPoints hitTestPoints);
    }

    internal interface IControlItemView : ISnapPointProvider
    {
        /// <summary>
        /// This is an integer System.Drawing.Rectangle, unlike the RectangleF bounds of the model
        /// item.
        /// </summary>
        System.Drawing.Rectangle Bounds { get; }

        List<RectangleF> AdornmentBoundsCollection { get; }

        void Render(IRenderContext context);

        void RenderAdornments(IRenderContext context, bool isActive);

        /// <summary>
        /// HitTest and AdornmentHitTest both map a client point to HitTestPoints; the result can be
        /// passed on to GetCursor or GetDecorations.
        /// </summary>
        HitTestPoints HitTest(Point clientLocation);

        HitTestPoints AdornmentHitTest(Point clientLocation);

        Cursor GetCursor(HitTestPoints hitTestPoint);

        IEnumerable<DecorationLayer.DecorationItem> GetDecorations(PointF ruler, PointF vruler);

        IEnumerable<DecorationLayer.DecorationItem> GetDecorations(HitTestPoints hitTestPoints, SizeF deltaSize, DecorationViewOptions viewOptions);

        IControlItem ControlItem { get; }
        SectionSurface Surface { get; }
    }

    internal interface IControlsContainerItem
    {
        IEnumerable<IControlItem> Controls { get; }
    }

    internal interface IDesignSurfaceItem
    {
        void Render(Graphics g);

        System.Drawing.Rectangle Bounds { get; set; }

        Behaviors.IBehavior Behavior { get; }
    }

    internal interface ILineControlItem
    {
        PointF StartPoint { get; }
        PointF EndPoint { get; }
    }

    internal interface IPageBreakControlItem
    {
        float Position { get; }
    }

    internal interface IRenderContext
    {
        Graphics Graphics { get; }
    }

    internal interface IReportItem
    {
        IComponent ReportItem { get; }
    }

    internal interface IReportItem<T> : IReportItem
        where T : IComponent
    {
        /// <summary>
        /// The new keyword hides the IComponent-typed property with one of type T. An implementer
        /// supplies both, and code that only knows IReportItem still gets the component.
        /// </summary>
        new T ReportItem { get; }
    }

    /// <summary>
    /// A section is both a control container and a typed wrapper around a Section model object.
    /// </summary>
    internal interface ISectionItem : IControlsContainerItem, IReportItem<SectionReportModel.Section>
    {
        float Height { get; }
        Color BackColor { get; }
        IActiveReportItem Report { get; }
        bool IsInherited { get; }

        void UpdateHeight(float height);
    }

    internal interface ISectionItemView
    {
        void HighlightControls(IEnumerable<IControlItem> controls);

        void RemoveHighlight();

        IEnumerable<IControlItemView> ControlViews { get; }
    }
}
