using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
    /// <summary>
    /// Describes the view of the laid out content tree.
    /// </summary>
    public struct LayoutState
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutState" /> structure.
        /// </summary>
        /// <param name="layoutTree">The layout tree.</param>
        /// <param name="targetDevice">The target device.</param>
        /// <param name="lastPageLaidOut">Index of the last page laid out.</param>
        public LayoutState(ILayoutTree layoutTree, ITargetDevice targetDevice, int lastPageLaidOut)
            : this(layoutTree, targetDevice, lastPageLaidOut, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutState"/> structure.
        /// </summary>
        /// <param name="layoutTree">The layout tree.</param>
        /// <param name="targetDevice">The target device.</param>
        /// <param name="lastPageLaidOut">Index of the last page laid out.</param>
        /// <param name="isLastInDocument">Is this layout state valid for the last page of the report</param>
        public LayoutState(ILayoutTree layoutTree, ITargetDevice targetDevice, int lastPageLaidOut, bool isLastInDocument)
            : this()
        {
            // Chaining to this() first clears every field, which the compiler requires before the
            // auto-properties of a struct can be assigned.
            LayoutTree = layoutTree;
            TargetDevice = targetDevice;
            LastPage = lastPageLaidOut;
            IsLastInDocument = isLastInDocument;
        }

        /// <summary>
        /// Gets the layout tree.
        /// </summary>
        public ILayoutTree LayoutTree { get; private set; }

        /// <summary>
        /// Gets the target device.
        /// </summary>
        public ITargetDevice TargetDevice { get; private set; }

        /// <summary>
        /// Gets the last page laid out.
        /// </summary>
        public int LastPage { get; private set; }

        /// <summary>
        /// Is this layout state valid for the last page of the report
        /// </summary>
        public readonly bool IsLastInDocument;
    }

    /// <summary>
    /// Stores layout-related settings.
    /// </summary>
    public struct LayoutInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutInfo"/> structure.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="targetDevice">The target device.</param>
        /// <param name="textMetrixProvider">The text metrix provider.</param>
        public LayoutInfo(Extensibility.Rendering.Components.IReport report, ITargetDevice targetDevice, ITextMetricsProvider textMetrixProvider)
            : this(report, targetDevice, textMetrixProvider, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutInfo"/> structure.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="targetDevice">The target device.</param>
        /// <param name="textMetrixProvider">The text metrix provider.</param>
        /// <param name="notificationCallback">The notification callback.</param>
        public LayoutInfo(Extensibility.Rendering.Components.IReport report, ITargetDevice targetDevice, ITextMetricsProvider textMetrixProvider, LayoutNotificationCallback notificationCallback)
            : this()
        {
            // TextMetricsProvider is a readonly field and can only be set here. The other members
            // keep public setters.
            TargetDevice = targetDevice;
            Report = report;
            NotificationCallback = notificationCallback;
            TextMetricsProvider = textMetrixProvider;
        }

        /// <summary>
        /// Gets or sets the target device.
        /// </summary>
        public ITargetDevice TargetDevice { get; set; }

        /// <summary>
        /// Gets or sets the report.
        /// </summary>
        public Extensibility.Rendering.Components.IReport Report { get; set; }

        /// <summary>
        /// Gets or sets the report notification callback.
        /// </summary>
        public LayoutNotificationCallback NotificationCallback { get; set; }

        /// <summary>
        /// Gets the text metrics provider.
        /// </summary>
        public readonly ITextMetricsProvider TextMetricsProvider;
    }

    /// <summary>
    /// Specified the input parameters to the layout method, as well as a content range to start laying out from.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    public struct LayoutContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutContext"/> structure.
        /// </summary>
        /// <param name="metricsProvider">The metrics provider.</param>
        /// <param name="contentRange">The content range.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="availableSize">Size of the available.</param>
        /// <param name="reportItemSize">Size of the report item, if specified.</param>
        public LayoutContext(ITextMetricsProvider metricsProvider, IContentRange contentRange, LayoutDirection direction, SizeF availableSize, SizeF reportItemSize = default(SizeF))
            : this()
        {
            // Nothing is validated. When ReportItemSize is left at its default, it is an empty
            // size.
            MetricsProvider = metricsProvider;
            ContentRange = contentRange;
            LayoutDirection = direction;
            AvailableSize = availableSize;
            ReportItemSize = reportItemSize;
        }

        /// <summary>
        /// Gets a text metrics provider to be used while performing the layout.
        /// </summary>
        public ITextMetricsProvider MetricsProvider { get; private set; }

        /// <summary>
        /// Gets the content range to start laying out from.
        /// </summary>
        public IContentRange ContentRange { get; private set; }

        /// <summary>
        /// Gets the direction of layout.
        /// </summary>
        public LayoutDirection LayoutDirection { get; private set; }

        /// <summary>
        /// Gets the size available for the layout of the LayoutField object.
        /// </summary>
        public SizeF AvailableSize { get; private set; }

        /// <summary>
        /// Gets the size of the report item.
        /// </summary>
        public SizeF ReportItemSize { get; private set; }

        /// <summary>
        /// Makes a copy of layout context based on last layout result.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>New layout context.</returns>
        /// <remarks>
        /// New layout context is created by passing the specified layout result's
        /// content range to this context, and replacing available size with either
        /// minimal bound between this context's available size and result's actual size.
        /// This effectively requests to layout the rest of content from the layout result,
        /// but assigns the available space allowed actually by the result.
        /// </remarks>
        public LayoutContext AdjustFromResult(LayoutResult result)
        {
            // Each dimension is clamped separately to the smaller of the actual size and the
            // available size. For example, actual 500x300 with available 400x600 gives 400x300.
            // The direction, metrics provider and report item size are carried over unchanged.
            return new LayoutContext(MetricsProvider, result.ContentRange, LayoutDirection,
                new SizeF(Math.Min(result.ActualSize.Width, AvailableSize.Width), Math.Min(result.ActualSize.Height, AvailableSize.Height)),
                ReportItemSize);
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="LayoutContext"/> performs horizontal layout.
        /// </summary>
        /// <value><c>true</c> if performs horizontal layout; otherwise, <c>false</c>.</value>
        public bool HorizontalLayout { get { return (LayoutDirection & LayoutDirection.Horizontal) == LayoutDirection.Horizontal; } }

        /// <summary>
        /// Gets a value indicating whether this <see cref="LayoutContext"/> performs vertical layout.
        /// </summary>
        /// <value><c>true</c> if performs vertical layout; otherwise, <c>false</c>.</value>
        public bool VerticalLayout { get { return (LayoutDirection & LayoutDirection.Vertical) == LayoutDirection.Vertical; } }
    }
}
