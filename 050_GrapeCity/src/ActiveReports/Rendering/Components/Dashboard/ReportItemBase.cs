/*
 * Exposes a report item's name, layout, style and visibility by reading named entries from a
 * property bag supplied to Initialize. Initialize must run before any other member is used,
 * because the protected DataScope and PropertyBag accessors return the fields it sets without a
 * null check. Service requests go through the bag's "Report" entry, and the table-of-contents
 * anchor uses that path to find a document map provider. Clicks change nothing, and the item has
 * no child render components.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Rendering.Components.Dashboard
{
    internal abstract class ReportItemBase : IReportItem, IToggleReceiver, ITocAnchoredItem
    {
        /// <summary>
        /// Set only by Initialize; DataScope hands it out unchecked, so reads before Initialize see
        /// null.
        /// </summary>
        private IDataScope? _dataScope;
        private IPropertyBag? _propertyBag;
        private ReportItem? _reportItemDefinition;
        /// <summary>
        /// Cached visibility: null until the first read or an explicit set.
        /// </summary>
        private bool? _hidden;
        #region Protected Properties
        /// <summary>
        /// Gets the scope of the <see cref="ReportItemBase" />.
        /// </summary>
        protected IDataScope DataScope => _dataScope!;
        /// <summary>
        /// Gets the property bag for the <see cref="ReportItemBase" />.
        /// </summary>
        protected IPropertyBag PropertyBag => _propertyBag!;

        /// <summary>
        /// Filled with an 'as' cast in Initialize, so it is null when the "ReportItemDefinition"
        /// entry is absent or of another type.
        /// </summary>
        internal ReportItem ReportItemDefinition => _reportItemDefinition!;
        #endregion
        #region IRenderComponent Members
        /// <inheritdoc/>
        public object? GetService(Type serviceType)
        {
            // The report is looked up again on every call and is not cached; an entry of another
            // type gives null.
            var report = PropertyBag.GetValue("Report") as IReport;

            // An IReport request is answered with the bag entry itself rather than by asking the
            // report.
            if (serviceType == typeof(IReport))
            {
                return report;
            }

            // Any other service type is delegated to the report; without a report the result is
            // null.
            return report?.GetService(serviceType);
        }

        /// <inheritdoc/>
        public IEnumerable<IRenderComponent> RenderComponents => Enumerable.Empty<IRenderComponent>();
        #endregion
        #region ISpreadsheetComponent Members

        /// <inheritdoc/> 
        public virtual void Initialize(IDataScope dataContext, IPropertyBag properties)
        {
            // Only properties is checked; a null dataContext is stored as given.
            if (properties == null)
            {
                throw new ArgumentNullException(nameof(properties));
            }
            _dataScope = dataContext;
            _propertyBag = properties;
            _reportItemDefinition = properties.GetValue("ReportItemDefinition") as ReportItem;
        }
        #endregion
        #region IInteractiveItem Members
        /// <inheritdoc/> 
        public ChangeResult OnClick(IReportItem? reportItem, int xPosition, int yPosition, string? imageMapId,
            MouseButton button)
        {
            // Position, button and image map id are ignored, so the result is ChangeResult.None
            // for every click.
            return ChangeResult.None;
        }
        #endregion
        #region IReportItem Members
        /// <inheritdoc/>
        public string Name => (string)PropertyBag.GetValue("Name")!;
        /// <inheritdoc/>
        public string DataElementName => (string)PropertyBag.GetValue("DataElementName");
        /// <inheritdoc/>
        public DataElementOutput DataElementOutput => (DataElementOutput)PropertyBag.GetValue("DataElementOutput");
        /// <inheritdoc/>
        public GrapeCity.ActiveReports.PageReportModel.Length Top => (GrapeCity.ActiveReports.PageReportModel.Length)PropertyBag.GetValue("Top");
        /// <inheritdoc/>
        public GrapeCity.ActiveReports.PageReportModel.Length Left => (GrapeCity.ActiveReports.PageReportModel.Length)PropertyBag.GetValue("Left");
        /// <inheritdoc/>
        public GrapeCity.ActiveReports.PageReportModel.Length Width => (GrapeCity.ActiveReports.PageReportModel.Length)PropertyBag.GetValue("Width");
        /// <inheritdoc/>
        public GrapeCity.ActiveReports.PageReportModel.Length Height => (GrapeCity.ActiveReports.PageReportModel.Length)PropertyBag.GetValue("Height");
        /// <inheritdoc/>
        public string Bookmark => Convert.ToString(PropertyBag.GetValue("Bookmark"))!;
        /// <inheritdoc/>
        public string ToolTip => Convert.ToString(PropertyBag.GetValue("ToolTip"))!;
        /// <inheritdoc/>
        public string Label => Convert.ToString(PropertyBag.GetValue("Label"))!;
        /// <inheritdoc/>
        public int ZIndex => (int)PropertyBag.GetValue("ZIndex");
        /// <inheritdoc/>
        public IStyle Style => (IStyle)PropertyBag.GetValue("Style");

        /// <summary>
        /// Convert.ToBoolean turns a null "Hidden" entry into false, so an item without that entry
        /// is visible.
        /// </summary>
        private bool GetOriginalVisibility() => Convert.ToBoolean(PropertyBag.GetValue("Hidden"));
        /// <inheritdoc/>
        public bool Hidden
        {
            get
            {
                // A HiddenFunc delegate overrides both the cached and the set value and runs on
                // every read, so visibility can differ between reads.
                if (PropertyBag.GetValue("HiddenFunc") is Func<bool> f)
                {
                    return f();
                }
                // The first read caches the bag value, so later changes to the "Hidden" entry are
                // not seen.
                if (!_hidden.HasValue)
                {
                    _hidden = GetOriginalVisibility();
                }
                return _hidden.Value;
            }

            // A set value is used by later reads, but a HiddenFunc entry still takes precedence.
            set { _hidden = value; }
        }

        /// <inheritdoc/>
        public IAction? Action => null;

        /// <inheritdoc/>
        public string ToggleItem => (string)PropertyBag.GetValue("ToggleItem")!;

        /// <inheritdoc/>
        public bool IsDynamicallyHidden => (bool)PropertyBag.GetValue("IsDynamicallyHidden")!;

        /// <inheritdoc/>
        public string? StyleName => ReportItemDefinition.StyleName;

        /// <inheritdoc/>
        public GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind TargetDevice =>
            (GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind)PropertyBag.GetValue("Target")!;

        /// <summary>
        /// Virtual so derived items can supply their own rule; the base reads the "KeepTogether"
        /// entry.
        /// </summary>
        public virtual bool KeepTogether => (bool)PropertyBag.GetValue("KeepTogether")!;

        /// <summary>
        /// Resolved through GetService on each access, so it follows whatever report the "Report"
        /// entry holds.
        /// </summary>
        private IDocumentMapProvider? DocumentMapProvider => GetService(typeof(IDocumentMapProvider)) as IDocumentMapProvider;

        /// <summary>
        /// The anchor is the bookmark of this item's document map node, or empty when no provider
        /// is available.
        /// </summary>
        string ITocAnchoredItem.Anchor => DocumentMapProvider == null ? string.Empty : DocumentMapProvider.FindNode(this).Bookmark;

        #endregion
    }
}
