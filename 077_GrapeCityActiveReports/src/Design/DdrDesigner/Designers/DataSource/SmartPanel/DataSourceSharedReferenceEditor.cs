/*
 * Edits a data source's shared reference through a single TypedValueEditor, labelled above and
 * bound to the DataSourceReference property. The bound property is registered to send update
 * notifications for the report's DataSources property; the report is taken from the designer
 * host's root component. When the editor's value changes, the non-null value read from the bound
 * property is written back as the editor's value. Layout places the editor with an indent across
 * the client width and caches the resulting size until the next OnLayout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class DataSourceSharedReferenceEditor : DesignerActionContainer
    {
        private readonly GrapeCity.ActiveReports.PageReportModel.DataSource _dataSource;
        private TypedValueEditor _typedValueSharedReference;
        /// <summary>
        /// Stays false while InitializeComponent builds the editor, so DoLayout does nothing if
        /// layout or bounds changes arrive before the editor exists.
        /// </summary>
        private bool _isInitialized;
        private PropertyDescriptor _propertyDescriptor;
        /// <summary>
        /// Size.Empty means no layout has been computed yet; DoLayout only recomputes while the
        /// cache is empty.
        /// </summary>
        private Size _cachedLayoutSize = Size.Empty;

        public DataSourceSharedReferenceEditor(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource) :
            base(serviceProvider, false)
        {
            _dataSource = dataSource;
            InitializeComponent();
        }
        
        /// <summary>
        /// Height is taken from the editor's Bottom, and the flag is set only at the end, so any
        /// DoLayout during construction returns the empty cache.
        /// </summary>
        private void InitializeComponent()
        {
            _isInitialized = false;
            SuspendLayout();
            var refProperty = ComponentProperty.Create(_dataSource, nameof(_dataSource.DataSourceReference), typeof(ReferenceFileActionTypeEditor));
            refProperty.AddComponentUpdateNotification(GetReport(), DataSourcesDescriptor);
            _typedValueSharedReference = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
            DataSourceSmartPanel.Reference, refProperty);
            _typedValueSharedReference.ValueChanged += OnSharedReferenceValueChanged;
            Controls.Add(_typedValueSharedReference);
            Height = _typedValueSharedReference.Bottom;
            ResumeLayout(false);
            _isInitialized = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (_typedValueSharedReference != null)
            {
                _typedValueSharedReference.ValueChanged -= OnSharedReferenceValueChanged;
            }
            base.Dispose(disposing);
        }

        private void OnSharedReferenceValueChanged(object sender, EventArgs e)
        {
            // The value is read back from the component property, not from the sender, and only a
            // non-null value is applied.
            var refProperty = _typedValueSharedReference.ComponentProperty.GetValue();
            if (refProperty != null)
            {
                var refDataSourceName = (string)refProperty;
                SetDataSourceName(refDataSourceName);
            }
        }

        /// <summary>
        /// Converts the editor's current value to its string form with
        /// StringExpressionInfoConverter.
        /// </summary>
        public string GetSharedRefrenceValue()
        {
            var converter = new StringExpressionInfoConverter();
            return converter.ConvertToString(_typedValueSharedReference.Value);
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Only width changes trigger layout; the height is then replaced by the laid-out
            // height. DoLayout returns any cached size unchanged, and the cache is cleared only in
            // OnLayout.
            if (width != Width)
            {
                var size = DoLayout();
                if (height != size.Height)
                {
                    height = size.Height;
                    specified |= BoundsSpecified.Height;
                }
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        private void SetDataSourceName(string refDataSourceName)
        {
            _typedValueSharedReference.Value = refDataSourceName;
        }

        private PropertyDescriptor DataSourcesDescriptor
        {
            get
            {
                if (_propertyDescriptor == null)
                {
                    // The DataSources descriptor is looked up once and reused for later
                    // notifications.
                    _propertyDescriptor = TypeDescriptor.GetProperties(typeof(PageReportModel.Report))[nameof(PageReportModel.Report.DataSources)];
                }
                return _propertyDescriptor;
            }
        }

        private PageReportModel.Report GetReport()
        {
            // Returns null when the root component is not a PageReport, and that null is what gets
            // passed to AddComponentUpdateNotification.
            if (!(ServiceProvider.GetService<IDesignerHost>().RootComponent is PageReport pageReport))
            {
                return null;
            }

            return pageReport.Report;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Clearing the cache before DoLayout forces a fresh measurement on every layout pass.
            _cachedLayoutSize = Size.Empty;
            DoLayout();
        }

        private Size DoLayout()
        {
            if (_isInitialized && _cachedLayoutSize.IsEmpty)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    var specified = BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width;

                    var tempY = 0;
                    var indention = GrapeCity.ActiveReports.Design.Controls.LayoutUtils.GetIndention(ControlRendering, _typedValueSharedReference);
                    // The height argument is ignored because Height is not in specified, so the
                    // editor keeps its own height. For example, a client width of 200 with an
                    // indent of 16 gives x 16 and width 184.
                    _typedValueSharedReference.SetBounds(indention, tempY, ClientSize.Width - indention, 0, specified);
                    tempY = _typedValueSharedReference.Bottom;

                    // The cached size uses the container's current Width and the editor's bottom
                    // edge as its height.
                    _cachedLayoutSize = new Size(Width, tempY);
                }
            }

            return _cachedLayoutSize;
        }

        /// <summary>
        /// proposedSize is ignored; the desired size is always the laid-out or cached size.
        /// </summary>
        public override Size GetDesiredSize(Size proposedSize)
        {
            return DoLayout();
        }
    }
}
