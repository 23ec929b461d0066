/*
 * Builds a designer panel for a report item's fill. It reads the fill value through the given
 * descriptor, splits it into sub-properties with a property-group converter, and stacks a bold
 * section caption above three indented editors: first color, gradient style and gradient end
 * color.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
	internal class FillStylePanel : VerticalStackPanel
	{
		private readonly IServiceProvider _serviceProvider;
		private readonly ReportItem _reportItem;
		private readonly PropertyDescriptor _fillStyleProperty;
		private SectionLabel _fillLabel;

		public FillStylePanel(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor fillStyleProperty)
		{
			this._serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
			this._reportItem = reportItem ?? throw new ArgumentNullException(nameof(reportItem));
			this._fillStyleProperty = fillStyleProperty ?? throw new ArgumentNullException(nameof(fillStyleProperty));
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var fillStyle = this._fillStyleProperty.GetValue(this._reportItem);
			var converter = new CustomPropertyGroup.CustomPropertyGroupConverter();
			var propertiesFill = converter.GetProperties(fillStyle);
			var gradientStildProperty = propertiesFill[GradientProperties.GradientStylePropertyName];
			var fillColorProperty = propertiesFill[GradientProperties.FillColorPropertyName];
			var gradientEndColorProperty = propertiesFill[GradientProperties.GradientEndColorPropertyName];

			using (new LayoutSuspender(this))
			{
				this._fillLabel = new SectionLabel(this._serviceProvider)
				{
					Dock = DockStyle.Top
				};
				this._fillLabel.Text = Resources.FillStyleCaption;

				var fillColor = new PropertyEditor(this._serviceProvider, Resources.FillStyleColor1Label, fillColorProperty, this._reportItem);
				fillColor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, fillColor.ControlInfo, 1);
				var fillStyleB = new PropertyEditor(this._serviceProvider, Resources.FillStyleGradientStyleLabel, gradientStildProperty, this._reportItem);
				fillStyleB.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, fillStyleB.ControlInfo, 1);
				var fillColorB = new PropertyEditor(this._serviceProvider, Resources.FillStyleColor2Label, gradientEndColorProperty, this._reportItem);
				fillColorB.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, fillColorB.ControlInfo, 1);

				Controls.Add(this._fillLabel);
				Controls.Add(fillColor);
				Controls.Add(fillStyleB);
				Controls.Add(fillColorB);
			}
		}

		/// <summary>
		/// Reads or replaces the caption text of the section label created in the constructor,
		/// which starts as the default fill caption.
		/// </summary>
		public string Label
		{
			get => this._fillLabel.Text;
			set => this._fillLabel.Text = value;
		}
	}
}
