/*
 * Builds the style page for the selected series. Unlike the labels and markers pages, it rebuilds
 * every editor on each selection change instead of rebinding. Fill and border editing go through a
 * StyleDesigner over the series Style. Border colour goes through the nested DataSeriesWrapper,
 * which exposes the Style's default border colour as a typed property and writes it inside a
 * ComponentUpdate on the chart. The selected plot's type decides which editors are shown.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using DS.Documents.Imaging;
using SmartPanels = GrapeCity.ActiveReports.Design.Resources.SmartPanels;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartDataSeriesValuesStylePage : ChartPageBase
	{
		private readonly ChartPlotDataSeriesListPage _ownerList;


		private const string OpacityPropName = "Opacity";

        public ChartDataSeriesValuesStylePage(DvChartDesigner chartDesigner, ChartPlotDataSeriesListPage ownerList)
			: base(chartDesigner, "DataSeriesStyles_Panel")
		{
			_ownerList = ownerList;
            if (_ownerList.SelectedChartSeries != null)
	            CreateEditors(_ownerList.SelectedChartSeries);
	        _ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
		}

		/// <summary>
		/// The constructor calls this with relayout false, and the change handler calls it with
		/// true. The flag is passed to ResumeLayout, so an immediate relayout happens only when
		/// replacing editors on a page already shown. chartSeries must be non-null, because
		/// chartSeries.DataLabel is read directly below.
		/// </summary>
		private void CreateEditors(DataSeriesDesigner chartSeries, bool relayout = false)
		{
			// A fresh Style stands in when the series or its component has no style, so the
			// designer always has an object to bind to.
			var style = new StyleDesigner(chartSeries?.Component?.Style ?? new Style(), Chart) { Site = Chart.Site };
			var sectionHeader = PanelHeader(ChartData.SeriesStyle);
			var borderColorEditor = Editor(new DataSeriesWrapper(this.Chart, chartSeries), nameof(DataSeriesWrapper.BorderLineColor), SmartPanels.Common.BorderColorLabel);
			var borderEditor = new DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleBorderEditor(ServiceProvider, style, Chart, false, SmartPanels.Common.Line, borderColorEditor);
			var connectingLineEditor = new LineStyleEditor(ServiceProvider, chartSeries.DataLabel.Line, SmartPanels.DvChart.ConnectingLineGroupLabel);
			// Opacity binds directly to the series designer, not to its Style.
			var opacity = Editor(chartSeries, OpacityPropName, SmartPanels.DvChart.OpacityLabel);
			var backgroundColor = Editor(style, nameof(Style.BackgroundColor), ChartData.BackgroundFillLabel);
			
			// Clearing before adding makes repeated calls replace the previous editor set instead
			// of stacking a second one under it.
			SuspendLayout();
			Controls.Clear();

			// All editors are created above, but only some are added. A Line plot gets opacity,
			// border and connecting line but no background fill. Pie, Doughnut and Sunburst drop
			// the connecting line too. Any other type gets all four.
			switch (ChartDesigner.SelectedPlot.Component.Type)
			{
				case PlotType.Line:
				case PlotType.Radar:
				case PlotType.PolarArea:
				case PlotType.PolarBar:
				case PlotType.PolarColumn:
				case PlotType.CandleStick:
					Controls.Add(Stack(true,
						sectionHeader,
						Category(ChartData.CommonGroup,
							opacity),
						borderEditor,
						connectingLineEditor));
					break;

				case PlotType.Pie:
				case PlotType.Doughnut:
				case PlotType.Sunburst:
					Controls.Add(Stack(true,
						sectionHeader,
						Category(ChartData.CommonGroup,
							opacity),
						borderEditor));
					break;
				default:
					Controls.Add(Stack(true,
						sectionHeader,
						Category(ChartData.CommonGroup,
							opacity,
							backgroundColor),
						borderEditor,
						connectingLineEditor));
					break;
			}

			ResumeLayout(relayout);
		}

		private void DiscardComponent()
		{
			SuspendLayout();
			Controls.Clear();
			ResumeLayout(true);
		}


		/// <summary>
		/// A null selection empties the page. Any other selection, including the same series again,
		/// rebuilds the editors from scratch.
		/// </summary>
		private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
		{
			if (_ownerList.SelectedChartSeries == null)
			{
				DiscardComponent();
				return;
			}
			CreateEditors(_ownerList.SelectedChartSeries, true);
		}

        public override Guid UserContext
		{
			get { return SmartPanelContexts.DvChartDataSeriesStylesPage; }
		}

		/// <summary>
		/// Wrapps data series object to make possible to use ttyped value editors to work with property style of the series
		/// </summary>
		private sealed class DataSeriesWrapper : System.ComponentModel.IComponent
		{
            /// <summary>
            /// _series is the series being edited, and _owner is the chart report item.
            /// </summary>
            private readonly DataSeriesDesigner _series;
            private readonly ReportItem _owner;

		    /// <summary>
		    /// The chart is used both as the source of Site and as the target of the
		    /// ComponentUpdate scope when writing.
		    /// </summary>
		    public DataSeriesWrapper(ReportItem owner, DataSeriesDesigner seriesDesigner)
			{
				_owner = owner;
                _series = seriesDesigner;
			}

            [System.ComponentModel.Browsable(false)]
			[System.ComponentModel.TypeConverter(typeof(DdrDesigner.Tools.NullableColorExpressionInfoConverter))]
			[System.ComponentModel.Editor(typeof(DdrDesigner.Editors.ColorEditor.ColorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
			public Enterprise.Data.Expressions.ExpressionInfo BorderLineColor
			{
				// This returns ExpressionInfo.EmptyString when the series has no style or no
				// border colour, so the colour editor never receives null.
				get { return Style?.BorderColor?.Default ?? Enterprise.Data.Expressions.ExpressionInfo.EmptyString; }
				set
				{
					// The write happens inside a ComponentUpdate scope on the owning chart, not on
					// the series.
					using (new ComponentUpdate(_owner))
					{
						Style.BorderColor.Default = value;
					}
				}
			}

			/// <summary>
			/// When the series has no component, each read yields a separate new Style, so a value
			/// set through BorderLineColor is not kept in that case.
			/// </summary>
			public Style Style => _series?.Component?.Style ?? new Style();

			public System.ComponentModel.ISite Site
			{
				get
				{
					// The site is borrowed from the chart by casting it to Component. Assigning a
					// site is not supported and throws.
					return ((System.ComponentModel.Component)_owner).Site;
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			public event EventHandler Disposed;

			/// <summary>
			/// Dispose only raises Disposed, since the wrapper holds no resources of its own.
			/// </summary>
			public void Dispose()
			{
				OnDisposed();
			}

			private void OnDisposed()
			{
				Disposed?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
