/*
 * Builds a captioned panel of three indented property editors, for fill color, gradient style and
 * gradient end color, each bound to the report item through sub-properties of its fill style
 * value.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class FillStyleEditor : DesignerPanelBase
	{
		public FillStyleEditor(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor fillStyleProperty)
		{
			_serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
			_reportItem = reportItem ?? throw new ArgumentNullException("reportItem");
			_fillStyleProperty = fillStyleProperty ?? throw new ArgumentNullException("fillStyleProperty");
			// The arguments are checked first because building the layout reads the fill style
			// value through them.
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			object obj = _fillStyleProperty.GetValue(_reportItem);
			ICustomItemHost.FillStyleDescriptor fillStyleDescriptor = new ICustomItemHost.FillStyleDescriptor();
			PropertyDescriptorCollection properties = fillStyleDescriptor.GetProperties(obj);
			PropertyDescriptor gradientStyleProperty = properties[ChartPropertyNames.GradientStylePropertyName];
			PropertyDescriptor fillColorProperty = properties[ChartPropertyNames.FillColorPropertyName];
			PropertyDescriptor gradientEndColor = properties[ChartPropertyNames.GradientEndColorPropertyName];

			using (new LayoutSuspender(this))
			{
				//
				// _fillLabel
				//
				_fillLabel = new BoldLabel(_serviceProvider);
				_fillLabel.Dock = System.Windows.Forms.DockStyle.Top;
				_fillLabel.Text = Resources.FillStyleCaption;
				//
				// propertyContainerColor1
				//
				var propertyContainerColor1 = new PropertyEditor(_serviceProvider, Resources.FillStyleColor1Label, BindingFactory.Create(fillColorProperty, _reportItem));
				propertyContainerColor1.Margin = LayoutHelper.UpdateMarginByIndent(System.Windows.Forms.Padding.Empty, propertyContainerColor1.ControlInfo, 1);
				//
				// propertyContainerGradientStyle
				//
				var propertyContainerGradientStyle = new PropertyEditor(_serviceProvider, Resources.FillStyleGradientStyleLabel, BindingFactory.Create(gradientStyleProperty, _reportItem));
				propertyContainerGradientStyle.Margin = LayoutHelper.UpdateMarginByIndent(System.Windows.Forms.Padding.Empty, propertyContainerGradientStyle.ControlInfo, 1);
				//
				// propertyContainerColor2
				//
				var propertyContainerColor2 = new PropertyEditor(_serviceProvider, Resources.FillStyleColor2Label, BindingFactory.Create(gradientEndColor, _reportItem));
				propertyContainerColor2.Margin = LayoutHelper.UpdateMarginByIndent(System.Windows.Forms.Padding.Empty, propertyContainerColor2.ControlInfo, 1);
				//
				// Controls
				//
				Controls.Add(_fillLabel);
				Controls.Add(propertyContainerColor1);
				Controls.Add(propertyContainerGradientStyle);
				Controls.Add(propertyContainerColor2);
			}
		}

		public string Label
		{
			get => _fillLabel.Text;
			set => _fillLabel.Text = value;
		}
	}
}
