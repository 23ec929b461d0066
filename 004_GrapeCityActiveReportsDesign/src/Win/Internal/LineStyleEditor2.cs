/*
 * Builds a vertical panel that edits a report item's line style. It shows a caption label and then
 * one indented row holding two editors, for line color and line width. The nested row panel reads
 * the line-style sub-properties through the property's type converter and binds each editor
 * through _reportItem.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using GrapeCity.ActiveReports.Design.Resources.Dashboard;

    internal partial class LineStyleEditor2 : StackPanel
    {
        private partial class LineStyleFields : RowPanel
        {
            /// <summary>
            /// This constructor does not check its arguments for null. The outer constructor checks
            /// them before it creates the row.
            /// </summary>
            public LineStyleFields(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor lineStyleProperty)
            {
                _serviceProvider = serviceProvider;
                _reportItem = reportItem;
                _lineStyleProperty = lineStyleProperty;
                InitializeComponent();
            }

            private void InitializeComponent()
            {
                using (new LayoutSuspender(this))
                {
                    object value = _lineStyleProperty.GetValue(_reportItem);
                    PropertyDescriptorCollection properties = _lineStyleProperty.Converter.GetProperties(value);
                    PropertyDescriptor lineColorProperty = properties[LineStyleProperties.LineColorPropertyName];
                    PropertyDescriptor lineWidthProperty = properties[LineStyleProperties.LineWidthPropertyName];
                    PropertyEditor propertyEditor = new PropertyEditor(_serviceProvider, Resources.LineStyleColorLabel, BindingFactory.Create(lineColorProperty, _reportItem))
                    {
                        Margin = new Padding(0, 0, 3, 0)
                    };
                    base.Controls.Add(propertyEditor);
                    PropertyEditor propertyEditor2 = new PropertyEditor(_serviceProvider, Resources.LineStyleWidthLabel, BindingFactory.Create(lineWidthProperty, _reportItem))
                    {
                        Margin = new Padding(3, 0, 0, 0)
                    };
                    base.Controls.Add(propertyEditor2);
                }
            }
        }

        public LineStyleEditor2(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor lineStyleProperty)
        {
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
            _reportItem = reportItem ?? throw new ArgumentNullException("reportItem");
            _lineStyleProperty = lineStyleProperty ?? throw new ArgumentNullException("lineStyleProperty");
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            using (new LayoutSuspender((Control)this))
            {
                _lineStyleLabel = new SparklineTitleLabel(_serviceProvider)
                {
                    Dock = DockStyle.Top,
                    Text = Resources.LineStyleCaption
                };
                base.Controls.Add((Control)_lineStyleLabel);
                Control value = new LineStyleFields(_serviceProvider, _reportItem, _lineStyleProperty)
                {
                    Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1)
                };
                base.Controls.Add(value);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Label
        {
            get
            {
                return _lineStyleLabel.Text;
            }
            set
            {
                _lineStyleLabel.Text = value;
            }
        }
    }
}
