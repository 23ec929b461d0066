/*
 * Edits a data source's DataSourceReference through a TypedValueEditor with its label above and a
 * FromFileActionEditor attached. It registers component-update notifications against the owning
 * report's DataSources property. When the editor's value changes, the non-null property value is
 * written back into the editor. Layout indents the editor, stretches it to the remaining client
 * width and caches the resulting size. GetDesiredSize, and SetBoundsCore on width changes, use
 * that size to fix the control's height.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    // Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
    using GrapeCity.ActiveReports.Core.Rendering.Tools;
    internal sealed class DataSourceSharedReferenceEditor: DesignerActionContainer
    {
        private PageReportModel.DataSource _dataSource;
        private TypedValueEditor _typedValueSharedReference;
        /// <summary>
        /// Gates DoLayout, so layout passes during construction do nothing until the editor has
        /// been created and added.
        /// </summary>
        private bool _isInitialized;
        private PropertyDescriptor _propertyDescriptor;
        /// <summary>
        /// Size.Empty marks the cache as stale. OnLayout resets it so the next DoLayout recomputes.
        /// </summary>
        private Size _cachedLayoutSize = Size.Empty;

        public DataSourceSharedReferenceEditor(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource) : base(serviceProvider, false)
        {
            _dataSource = dataSource;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _isInitialized = false;
            SuspendLayout();

            var componentProperty = ComponentProperty.Create(_dataSource, "DataSourceReference", typeof(FromFileActionEditor));
            componentProperty.AddComponentUpdateNotification(GetReport(), DataSourcesDescriptor);

            _typedValueSharedReference = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DataSourceSmartPanel.Reference, componentProperty);
            _typedValueSharedReference.ValueChanged += OnSharedReferenceValueChanged;
            Controls.Add(_typedValueSharedReference);
            Height = _typedValueSharedReference.Bottom;
            ResumeLayout(false);
            _isInitialized = true;
        }

        protected override void Dispose(bool disposing)
        {
            // The handler is detached whether or not disposing is true.
            if (_typedValueSharedReference != null)
            {
                _typedValueSharedReference.ValueChanged -= OnSharedReferenceValueChanged;
            }
            base.Dispose(disposing);
        }

        private void OnSharedReferenceValueChanged(object sender, EventArgs e)
        {
            object value = _typedValueSharedReference.ComponentProperty.GetValue();
            // Null values are ignored. A non-null value is cast to string, so any other type would
            // throw InvalidCastException.
            if (value != null)
            {
                string strValue = (string)value;
                SetDataSourceName(strValue);
            }
        }

        public string GetSharedRefrenceValue()
        {
            var converter = new StringExpressionInfoConverter();
            return converter.ConvertToString(_typedValueSharedReference.Value);
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Only a width change triggers layout. The caller's height is then replaced with the
            // height DoLayout reports, which may be the cached one, and Height is added to the
            // specified bounds so the base applies it.
            if (width != Width)
            {
                var cs = DoLayout();
                if (height != cs.Height)
                {
                    height = cs.Height;
                    specified |= BoundsSpecified.Height;
                }
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        private void SetDataSourceName(string value)
        {
            _typedValueSharedReference.Value = value;
        }

        private PropertyDescriptor DataSourcesDescriptor
        {
            get
            {
                if (_propertyDescriptor == null)
                {
                    // Looked up once through TypeDescriptor and then reused.
                    _propertyDescriptor = TypeDescriptor.GetProperties(typeof(PageReportModel.Report))["DataSources"];
                }
                return _propertyDescriptor;
            }
        }

        private PageReportModel.Report GetReport()
        {
            var component = ServiceProvider.GetService<System.ComponentModel.Design.IDesignerHost>().RootComponent as PageReport;
            // Returns null when the designer's root component is not a PageReport. That null
            // reaches AddComponentUpdateNotification unchanged.
            if (component == null)
            {
                return null;
            }
            return component.Report;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // The cache is cleared before DoLayout, so every layout pass recomputes the editor
            // bounds.
            _cachedLayoutSize = Size.Empty;
            DoLayout();
        }

        private Size DoLayout()
        {
            if (_isInitialized)
            {
                if (_cachedLayoutSize.IsEmpty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        // Height is left out of the specified bounds, so the editor keeps its own
                        // height and the 0 passed for height is ignored.
                        var specified = BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width;
                        var top = 0;
                        var left = LayoutUtils.GetIndention(ControlRendering, _typedValueSharedReference);
                        // Width is the client width minus the indent. For example, a client width
                        // of 250 and an indent of 16 give 234.
                        _typedValueSharedReference.SetBounds(left, top, ClientSize.Width - left, 0, specified);
                        top = _typedValueSharedReference.Bottom;
                        // The cached width is the whole control's width. The cached height is the
                        // editor's bottom edge, which becomes the control's desired height.
                        _cachedLayoutSize = new Size(Width, top);
                    }
                }
            }
            // Returns Size.Empty until initialization has finished.
            return _cachedLayoutSize;
        }

        public override Size GetDesiredSize(Size constrainingSize)
        {
            return DoLayout();
        }
    }
}
