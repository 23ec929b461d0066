/*
 * Lets the user edit the border and fill style of the chart series selected in the owning series
 * list page. The constructor builds a heading, a border editor and a fill editor, first bound to
 * detached empty styles, and subscribes to the owner list's selection event. Each selection change
 * runs UpdateUI, which rebinds both editors to the style of the selected series' first data point.
 * The border color is edited through DataPointWrapper, whose setter wraps each write in a
 * ComponentUpdate on the chart's ChartData property.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal class ChartDataSeriesValuesStylePage : ChartPageBase
	{
		StyleBorderEditor _borderEditor;
		ChildPanelHeadingLabel _seriesStyleLabel;
		StyleBackgroundFillEditor _fillEditor;
		private readonly ChartSeriesListPage _ownerList;
		TypedValueEditor _borderColorEditor;

		public ChartDataSeriesValuesStylePage(ChartDesigner designerActionList, ChartSeriesListPage ownerList)
			: base(designerActionList, "Styles_Panel")
		{
			_ownerList = ownerList;
			this.InitializeComponent();
			// UpdateUI must run after InitializeComponent, because it rebinds the editors created
			// there.
			this.UpdateUI();
		}
		private void InitializeComponent()
		{
			using (SuspendLayoutTransaction.Create(this))
			{
				this.Controls.Clear();
				this._seriesStyleLabel = new ChildPanelHeadingLabel(ServiceProvider);
				this._seriesStyleLabel.Dock = System.Windows.Forms.DockStyle.Top;
				this._seriesStyleLabel.TabIndex = 0;
				this._seriesStyleLabel.Text = ChartDataSmartPanel.SeriesStyle;

				this._borderColorEditor = new TypedValueEditor(this.ServiceProvider,
																LayoutStyle.LabelAbove,
																CommonSmartPanel.BorderColorLabel,
																new DataPointWrapper(this.Chart),
																"BorderLineColor");
				var localStyle = new StyleDesigner(new Style(), Chart);
				localStyle.Site = Chart.Site;
				_borderEditor = new StyleBorderEditor(this.ServiceProvider,
					localStyle,
					this.Chart,
					false,
					CommonSmartPanel.LineBorder,
					_borderColorEditor);

				localStyle = new StyleDesigner(new Style(), Chart);
				localStyle.Site = Chart.Site;
				_fillEditor = new StyleBackgroundFillEditor(this.ServiceProvider, localStyle, this.Chart, false, true);
				this.Controls.Add(this._seriesStyleLabel);
				this.Controls.Add(this._borderEditor);
				this.Controls.Add(this._fillEditor);
				this.ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
				_ownerList.SelectedChartSeriesChanged += OnSelectedChartSeriesChanged;
			}
		}

		private void UpdateUI()
		{
			// With no selected series, each editor gets its own new Style sited on the chart, so
			// edits reach no series.
			if (_ownerList.SelectedChartSeries == null)
			{
				var localStyle = new StyleDesigner(new Style(), Chart);
				localStyle.Site = Chart.Site;
				_borderEditor.RebindStyle(localStyle);
				localStyle = new StyleDesigner(new Style(), Chart);
				localStyle.Site = Chart.Site;
				_fillEditor.RebindStyle(localStyle);
			}
			else
			{
				var dataPointCollection = _ownerList.SelectedChartSeries.DataPoints;

				// Only the first data point's style is read and edited; a null or empty collection
				// falls back to a new Style.
				var localStyle = new StyleDesigner(dataPointCollection != null && dataPointCollection.Count > 0 ? dataPointCollection[0].Style : new Style(), Chart);
				localStyle.Site = Chart.Site;
				// A new border color editor is built on each selection, so its wrapper reads the
				// selected series' data points; it is handed to the border editor by RebindStyle.
				this._borderColorEditor = new TypedValueEditor(this.ServiceProvider,
					LayoutStyle.LabelAbove,
					CommonSmartPanel.BorderColorLabel,
					new DataPointWrapper(this.Chart, _ownerList.SelectedChartSeries.DataPoints),
					"BorderLineColor");
				// Both editors are bound to the same StyleDesigner here, unlike the no-selection
				// branch.
				_borderEditor.RebindStyle(localStyle, _borderColorEditor);
				_fillEditor.RebindStyle(localStyle);
			}
		}

		private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
		{
			this.UpdateUI();
		}

		public override Guid UserContext => GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ChartDataValuesSPSeriesStyleContext;

		/// <summary>
		/// IComponent adapter that gives TypedValueEditor a BorderLineColor property to edit; Site
		/// returns the owner's site and ignores assignments.
		/// </summary>
		private sealed class DataPointWrapper : IComponent
		{
			private readonly DesignDataPointCollection _realDataPoints;
			private readonly ReportItem _owner;
			private readonly PropertyDescriptor ChartDataPropertyDescriptor = TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.PageReportModel.Chart))["ChartData"];

			public DataPointWrapper(ReportItem owner)
			{
				_owner = owner;
			}

			public DataPointWrapper(ReportItem owner, DesignDataPointCollection realDataPoints)
			{
				_owner = owner;
				_realDataPoints = realDataPoints;
			}

			[Browsable(false)]
			[TypeConverter(typeof(NullableColorExpressionInfoConverter))]
			[Editor(typeof(ColorTypeEditor), typeof(UITypeEditor))]
			public ExpressionInfo BorderLineColor
			{
				get { return Style.BorderColor.Default; }
				set
				{
					using (new ComponentUpdate(_owner, ChartDataPropertyDescriptor))
					{
						Style.BorderColor.Default = value;
					}
				}
			}

			public Style Style
			{
				get
				{
					// Returns the first real data point's style, or a new Style when the
					// one-argument constructor left the collection null or it has no points.
					if (_realDataPoints != null)
					{
						if (_realDataPoints.Count > 0)
						{
							return _realDataPoints[0].Style;
						}
					}
					return new Style();
				}
			}

			public ISite Site
			{
				get { return _owner.Site; }
				set { }
			}

			public event EventHandler Disposed;

			public void Dispose()
			{
				this.OnDisposed();
			}

			private void OnDisposed()
			{
				if (Disposed != null)
				{
					Disposed(this, EventArgs.Empty);
				}
			}
		}

	}
}
