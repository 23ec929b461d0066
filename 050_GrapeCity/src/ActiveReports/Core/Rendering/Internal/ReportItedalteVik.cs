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
    /// <summary>
    ///   <cite>Class ReportItedalteVik</cite>
    /// </summary>
    /// <seealso cref="IRenderComponent" />
    internal sealed class ReportItedalteVik : IRectangle, IShape, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, IReportItemContainer, IPageRegion
    {
        /// <summary>
        /// This wrapped item supplies only the style, hidden state, shape data and services; every
        /// other member returns a fixed neutral value.
        /// </summary>
        private readonly IReportItem item;

        /// <summary>
        ///   <cite>Initializes a new instance of the <see cref="ReportItedalteVik"/> class.</cite>
        /// </summary>
        /// <param name="reportItem">The report item.</param>
        /// <exception cref="ArgumentNullException">reportItem</exception>
        public ReportItedalteVik(IReportItem reportItem)
        {
            // The item must not be null, because Style, Hidden and the shape members read it
            // without a null check.
            item = reportItem ?? throw new ArgumentNullException(nameof(reportItem));
        }

        public object GetRenderer(Type rendererType)
        {
            // Only the graphics renderer is offered, and any other renderer type gets null.
            if (rendererType == typeof(IGraphicsRenderer)) {
                return GraphicalRenderer.Instance;
            }
            return null;
        }

        /// <inheritdoc />
        /// <summary>
        ///   <cite>
        /// Gets the name of the component as it is specified in the report definition. If the component does not have a name, the method returns null value or string.Empty.
        /// </cite>
        /// </summary>
        /// <value>
        ///   <cite>The report item name.</cite>
        /// </value>
        public string Name
        {
            get
            {
                // No name, position, size, label or bookmark is given, so this placeholder adds no
                // identity, geometry or navigation of its own.
                return string.Empty;
            }
        }

        /// <inheritdoc />
        public string DataElementName => string.Empty;

        /// <inheritdoc />
        public DataElementOutput DataElementOutput => DataElementOutput.NoOutput;

        /// <inheritdoc />
        /// <summary>
        ///   <cite>
        /// Gets the top offset of the report item as it is specified in the report definition.
        /// </cite>
        /// </summary>
        /// <value>
        ///   <cite>
        /// Top location of the report item.
        /// </cite>
        /// </value>
        public Length TopFromRootContainer
        {
            get
            {
                return Length.Zero;
            }
        }

        /// <inheritdoc />
        /// <summary>
        ///   <cite>Gets the top offset of the report item in the page as it is specified in the report definition.</cite>
        /// </summary>
        /// <value>
        ///   <cite>The top.</cite>
        /// </value>
        public Length Top
        {
            get
            {
                return Length.Zero;
            }
        }

        /// <inheritdoc />
        /// <summary>
        ///   <cite>Gets the left offset of the report item in the page as it is specified in the report definition.</cite>
        /// </summary>
        /// <value>
        ///   <cite>The left.</cite>
        /// </value>
        public Length Left
        {
            get
            {
                return Length.Zero;
            }
        }

        /// <inheritdoc />
        public Length Width
        {
            get
            {
                return Length.Zero;
            }
        }

        /// <inheritdoc />
        public Length Height
        {
            get
            {
                return Length.Zero;
            }
        }

        /// <inheritdoc />
        public string Label
        {
            get
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        public string Bookmark
        {
            get
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        public string ToolTip
        {
            get
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        public int ZIndex
        {
            get
            {
                return 0;
            }
        }

        /// <inheritdoc />
        public IStyle Style
        {
            get
            {
                // The style comes from the wrapped item, so the placeholder draws with the real
                // item's appearance.
                return item.Style;
            }
        }

        /// <inheritdoc />
        public bool Hidden
        {
            get
            {
                // Visibility also follows the wrapped item, so the placeholder is hidden exactly
                // when the item is.
                return item.Hidden;
            }
        }

        /// <inheritdoc />
        public IAction Action
        {
            get
            {
                return null;
            }
        }

        /// <inheritdoc />
        public string ToggleItem
        {
            get
            {
                return string.Empty;
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets a value indicating whether this instance is dynamically hidden.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is dynamically hidden; otherwise, <c>false</c>.
        /// </value>
        public bool IsDynamicallyHidden
        {
            // This is always false, so no dynamic hiding applies beyond the wrapped item's Hidden
            // value.
            get { return false; }
        }

        public string StyleName
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The kinds of device the element is intended to be visible on.
        /// </summary>
        public TargetDeviceKind TargetDevice => TargetDeviceKind.All;

        /// <summary>
        /// If <i>true,</i> the element should be kept as a whole.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [keep together]; otherwise, <c>false</c>.
        /// </value>
        public bool KeepTogether => false;

        public IEnumerable<IRenderComponent> RenderComponents
        {
            // ReportItems is always empty, so this always yields no components.
            get { return ReportItems.OfType<IRenderComponent>(); }
        }

        public IEnumerable<IReportItem> ReportItems
        {
            get { return Enumerable.Empty<IReportItem>(); }
        }

        /// <summary>
        /// A wrapped item that is not a shape falls back to the default radius, so callers never
        /// receive null here.
        /// </summary>
        public IRoundingRadius RoundingRadius => item is IShape shape ? shape.RoundingRadius : DefaultRoundingRadius.Instance;

        /// <summary>
        /// A wrapped item that is not a shape gives the default ShapeStyle value.
        /// </summary>
        public ShapeStyle ShapeStyle => item is IShape shape ? shape.ShapeStyle : default(ShapeStyle);

        /// <inheritdoc />
        /// <summary>
        /// Initializes the specified data context.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <param name="properties">The properties.</param>
        public void Initialize(IDataScope dataContext, IPropertyBag properties)
        {
        }

        /// <inheritdoc />
        /// <summary>
        /// On click.
        /// </summary>
        /// <param name="reportItem">The report item.</param>
        /// <param name="xPosition">The x position.</param>
        /// <param name="yPosition">The y position.</param>
        /// <param name="imageMapId">The image map identifier.</param>
        /// <param name="button">The button.</param>
        /// <returns></returns>
        public ChangeResult OnClick(
          IReportItem reportItem,
          int xPosition,
          int yPosition,
          string imageMapId,
          MouseButton button)
        {
            // Clicks never change anything, since the placeholder carries no action or toggle.
            return ChangeResult.None;
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <param name="serviceType">Type of the service.</param>
        /// <returns></returns>
        public object GetService(Type serviceType)
        {
            // Service lookups go to the wrapped item, so its services stay reachable through the
            // placeholder.
            return item?.GetService(serviceType);
        }

        /// <summary>
        /// Whether to collapse whitespace while rendering.
        /// </summary>
        public bool ConsumeWhiteSpace => false;

        /// <summary>
        /// Page breaks at start and end are disabled, and EndSection is None, so the placeholder
        /// never forces pagination itself.
        /// </summary>
        public bool PageBreakAtStart => false;

        public bool PageBreakAtEnd => false;

        public EndSection EndSection => EndSection.None;
    }
}
