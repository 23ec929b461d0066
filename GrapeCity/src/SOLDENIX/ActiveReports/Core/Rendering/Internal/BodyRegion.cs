/*
 * Presents an IBody as a rectangle-shaped report item and page region, so layout code can handle
 * the body like any other container. Style, child report items and service lookups are forwarded
 * to the wrapped body. Every other member returns a fixed neutral value: zero position and size,
 * empty names and texts, no action, not hidden, no page breaks and no end section.
 * RenderComponents is built from the body's items, keeping only those that also implement
 * IRenderComponent.
 */
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using System;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using IRectangle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRectangle;
using IShape = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IShape;
using IStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle;
using EndSection = GrapeCity.ActiveReports.Layout.EndSection;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class BodyRegion:
        IRectangle, IShape, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, IReportItemContainer, IPageRegion
    {
        private readonly IBody body;

        /// <summary>
        /// A null body is rejected here, so Style, ReportItems and GetService can dereference the
        /// field without checking.
        /// </summary>
        public BodyRegion(IBody body)
        {
            if (body == null)
            {
                throw new ArgumentNullException("body");
            }

            this.body = body;
        }

        public string Name => string.Empty;
        public string DataElementName => string.Empty;
        public DataElementOutput DataElementOutput => DataElementOutput.NoOutput;
        public Length Top => Length.Zero;
        public Length Left => Length.Zero;
        public Length Width => Length.Zero;
        public Length Height => Length.Zero;
        public string Label => string.Empty;
        public string Bookmark => string.Empty;
        public string ToolTip => string.Empty;
        public int ZIndex => 0;
        public IStyle Style => body.Style;
        public bool Hidden => false;
        public IAction Action => null;
        public string ToggleItem => string.Empty;
        public bool IsDynamicallyHidden => false;
        public string StyleName => string.Empty;
        public TargetDeviceKind TargetDevice => TargetDeviceKind.All;
        public bool KeepTogether => false;
        /// <summary>
        /// OfType is lazy, so body.ReportItems is re-read and re-filtered on each enumeration;
        /// items that are not IRenderComponent are skipped.
        /// </summary>
        public IEnumerable<IRenderComponent> RenderComponents => ReportItems.OfType<IRenderComponent>();
        public IEnumerable<IReportItem> ReportItems => body.ReportItems;
        /// <summary>
        /// Every corner comes from the shared empty-radius instance, so this region adds no rounded
        /// corners of its own.
        /// </summary>
        public IRoundingRadius RoundingRadius => EmptyRoundingRadius.Instance;
        public ShapeStyle ShapeStyle => ShapeStyle.Rectangle;
        /// <summary>
        /// Both flags are false and EndSection is None, so ReportItemExtensions2.GetPageBreak gives
        /// BreakLocation.None for this region and GetNewPage gives EndSection.None.
        /// </summary>
        public bool PageBreakAtStart => false;
        public bool PageBreakAtEnd => false;
        public EndSection EndSection => EndSection.None;

        /// <summary>
        /// Left empty: the region has no data scope or properties of its own to set up.
        /// </summary>
        public void Initialize(IDataScope dataScope, IPropertyBag props)
        {
        }

        public ChangeResult OnClick(IReportItem sender, int x, int y, string reportItemPath, MouseButton mb)
        {
            return ChangeResult.None;
        }

        /// <summary>
        /// Only a body that itself implements IRenderComponent can answer; for any other body this
        /// returns null for every service type.
        /// </summary>
        public object GetService(Type serviceType) => (body as IRenderComponent)?.GetService(serviceType);

        public bool ConsumeWhiteSpace => false;
    }
}
