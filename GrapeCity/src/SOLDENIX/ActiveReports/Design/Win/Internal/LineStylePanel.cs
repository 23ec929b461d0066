/*
 * Builds a designer panel for a report item's line style: a bold section caption over one indented
 * row. A nested column panel splits the line-style value through the descriptor's own converter
 * and places line color and line width editors side by side.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
	internal class LineStylePanel : VerticalStackPanel
	{
		private readonly IServiceProvider _serviceProvider;
		private readonly ReportItem _reportItem;
		private readonly PropertyDescriptor _lineStyleProperty;
		private SectionLabel _lineStyleLabel;

		public LineStylePanel(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor lineStyleProperty)
		{
			this._serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
			this._reportItem = reportItem ?? throw new ArgumentNullException(nameof(reportItem));
			this._lineStyleProperty = lineStyleProperty ?? throw new ArgumentNullException(nameof(lineStyleProperty));
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			using (new LayoutSuspender(this))
			{
				this._lineStyleLabel = new SectionLabel(this._serviceProvider)
				{
					Dock = DockStyle.Top
				};
				this._lineStyleLabel.Text = Resources.LineStyleCaption;

				Controls.Add(this._lineStyleLabel);

				Control lineStyle = new LineStyleEditor2(this._serviceProvider, this._reportItem, this._lineStyleProperty);
				lineStyle.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, this._serviceProvider, 1);

				Controls.Add(lineStyle);
			}
		}

		/// <summary>
		/// Reads or replaces the caption text of the section label created in the constructor.
		/// </summary>
		public string Label
		{
			get => this._lineStyleLabel.Text;
			set => this._lineStyleLabel.Text = value;
		}

		private class LineStyleEditor2 : ColumnPanel
		{
			private readonly IServiceProvider _serviceProvider;
			private readonly ReportItem _reportItem;
			private readonly PropertyDescriptor _lineStyleProperty;

			/// <summary>
			/// Arguments are not checked here; the outer panel's constructor has already rejected
			/// nulls before creating this editor.
			/// </summary>
			public LineStyleEditor2(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor lineStyleProperty)
			{
				this._serviceProvider = serviceProvider;
				this._reportItem = reportItem;
				this._lineStyleProperty = lineStyleProperty;
				InitializeComponent();
			}

			/// <summary>
			/// Takes the color and width sub-properties by name from the current line-style value;
			/// the 3-pixel right and left margins leave a 6-pixel gap between the two editors.
			/// </summary>
			private void InitializeComponent()
			{
				using (new LayoutSuspender(this))
				{
					var lineStyle = this._lineStyleProperty.GetValue(this._reportItem);
					var propertiesLine = this._lineStyleProperty.Converter.GetProperties(lineStyle);
					var colorProperty = propertiesLine[LineProperties.LineColorPropertyName];
					var widthProperty = propertiesLine[LineProperties.LineWidthPropertyName];

					var lineColor = new PropertyEditor(this._serviceProvider, Resources.LineStyleColorLabel, colorProperty, this._reportItem);
					lineColor.Margin = new Padding(0, 0, 3, 0);
					Controls.Add(lineColor);

					var lineWidth = new PropertyEditor(this._serviceProvider, Resources.LineStyleWidthLabel, widthProperty, this._reportItem);
					lineWidth.Margin = new Padding(3, 0, 0, 0);
					Controls.Add(lineWidth);
				}
			}
		}
	}
}
