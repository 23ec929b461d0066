/*
 * Builds a vertical panel that edits a report item's fill style. It shows a caption label and then
 * three indented editors, for the fill color, the gradient style and the gradient end color. Each
 * editor is bound through _reportItem to one sub-property of the fill-style value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using GrapeCity.ActiveReports.Design.Resources.Dashboard;

    internal partial class FillStyleEditor : StackPanel
    {
        public FillStyleEditor(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor fillStyleProperty)
        {
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
            _reportItem = reportItem ?? throw new ArgumentNullException("reportItem");
            _fillStyleProperty = fillStyleProperty ?? throw new ArgumentNullException("fillStyleProperty");
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            object value = _fillStyleProperty.GetValue(_reportItem);
            StyleDescriptors.TypeDescriptorProvider typeDescriptorProvider = new StyleDescriptors.TypeDescriptorProvider();
            PropertyDescriptorCollection properties = typeDescriptorProvider.GetProperties(value);
            PropertyDescriptor propertyDescriptor = properties[FillStyleProperties.GradientStylePropertyName];
            PropertyDescriptor fillColorProperty = properties[FillStyleProperties.FillColorPropertyName];
            PropertyDescriptor gradientEndColorProperty = properties[FillStyleProperties.GradientEndColorPropertyName];
            using (new LayoutSuspender((Control)this))
            {
                _fillLabel = new SparklineTitleLabel(_serviceProvider)
                {
                    Dock = DockStyle.Top,
                    Text = Resources.FillStyleCaption
                };
                PropertyEditor propertyEditor = new PropertyEditor(_serviceProvider, Resources.FillStyleColor1Label, BindingFactory.Create(fillColorProperty, _reportItem));
                propertyEditor.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, propertyEditor.ControlInfo, 1);
                PropertyEditor propertyEditor2 = new PropertyEditor(_serviceProvider, Resources.FillStyleGradientStyleLabel, BindingFactory.Create(propertyDescriptor, _reportItem));
                propertyEditor2.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, propertyEditor2.ControlInfo, 1);
                PropertyEditor propertyEditor3 = new PropertyEditor(_serviceProvider, Resources.FillStyleColor2Label, BindingFactory.Create(gradientEndColorProperty, _reportItem));
                propertyEditor3.Margin = MarginHelper.UpdateMarginByIndent(Padding.Empty, propertyEditor3.ControlInfo, 1);
                base.Controls.Add((Control)_fillLabel);
                base.Controls.Add((Control)propertyEditor);
                base.Controls.Add((Control)propertyEditor2);
                base.Controls.Add((Control)propertyEditor3);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Label
        {
            get
            {
                return _fillLabel.Text;
            }
            set
            {
                _fillLabel.Text = value;
            }
        }
    }
}
