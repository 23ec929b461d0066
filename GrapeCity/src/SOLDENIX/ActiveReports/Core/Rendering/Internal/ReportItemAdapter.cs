/*
 * Wraps an IReportItem as an IRectangle that passes on only the wrapped item's style, hidden flag,
 * shape geometry and service lookups. Every position, size, name, action and pagination property
 * returns a fixed zero, empty, false or none value. The layout engine gets its drawing from
 * GetRenderer, which hands out the shared GraphicalRenderer instance for IGraphicsRenderer and
 * nothing else. ReportItems is empty, so the adapter acts as one rectangle with no children.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
    sealed class ReportItemAdapter : GrapeCity.ActiveReports.Extensibility.Rendering.Components.IRectangle
    {
        readonly IReportItem riItem;
        public ReportItemAdapter(IReportItem reportItem)
        {
            // A null item throws here, so riItem is never null after construction.
            if (reportItem == null) throw new ArgumentNullException(nameof(reportItem));
            this.riItem = reportItem;
        }

        public object GetRenderer(Type serviceType)
        {
            // Any other service type gets null, so only graphics rendering is supported.
            if (serviceType == typeof(IGraphicsRenderer))
            {
                return GraphicalRenderer.Instance;
            }

            return null;
        }
        public string Name => string.Empty;
        public string DataElementName => string.Empty;
        public DataElementOutput DataElementOutput => DataElementOutput.NoOutput;
        public Length TopFromRootContainer =>  Length.Zero;
        public Length Top => Length.Zero;
        public Length Left => Length.Zero;
        public Length Width => Length.Zero;
        public Length Height => Length.Zero;
        public string Label => string.Empty;
        public string Bookmark => string.Empty;
        public string ToolTip => string.Empty;
        public int ZIndex => 0;
        public IStyle Style => riItem.Style;
        public bool Hidden => riItem.Hidden;
        public IAction Action => null;
        public string ToggleItem => string.Empty;
        public bool IsDynamicallyHidden => false;
        public string StyleName => string.Empty;
        public TargetDeviceKind TargetDevice => TargetDeviceKind.All;
        public bool KeepTogether => false;
        /// <summary>
        /// ReportItems is always empty, so this sequence is always empty too.
        /// </summary>
        public IEnumerable<IRenderComponent> RenderComponents => ReportItems.OfType<IRenderComponent>();
        public IEnumerable<IReportItem> ReportItems => Enumerable.Empty<IReportItem>();
        /// <summary>
        /// Items that are not IShape get the empty radius here and the plain rectangle style below.
        /// </summary>
        public IRoundingRadius RoundingRadius => riItem is IShape shape? shape.RoundingRadius: EmptyRoundingRadius.Instance;
        public ShapeStyle ShapeStyle => riItem is IShape shape ? shape.ShapeStyle : ShapeStyle.Rectangle;
        public bool PageBreakAtStart => false;
        public bool PageBreakAtEnd => false;
        public EndSection EndSection => EndSection.None;

        /// <summary>
        /// The data scope and property bag are ignored; the adapter has no state to set up.
        /// </summary>
        public void Initialize(IDataScope dataScope, IPropertyBag propertyBag) { }

        public ChangeResult OnClick(IReportItem selectedItem, int pageNumber, int docPageNumber, string hyperlink, MouseButton button)
            => ChangeResult.None;

        /// <summary>
        /// Service lookups go to the wrapped item, unlike GetRenderer, which answers on its own.
        /// </summary>
        public object GetService(Type serviceType) => riItem?.GetService(serviceType);

        public bool ConsumeWhiteSpace => false; 
    }
}
