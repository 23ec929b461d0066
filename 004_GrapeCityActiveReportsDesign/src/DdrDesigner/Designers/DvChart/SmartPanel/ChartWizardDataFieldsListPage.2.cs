/*
 * Builds the data-fields step of the chart wizard, whose editors depend on the selected plot's
 * chart type. When the step is entered, SelectedStepChanging disposes the previous editors and
 * RefreshUIControls creates new ones from the GetValuesEditor, GetCategoriesEditor and
 * GetDetailsEditor switches. For gauges it adds pointer and gauge-label editors in place of
 * categories and details. ApplyProperties writes the editors' values back through
 * ChartWizardFieldEditorBase and then adjusts the plot's detail and color encodings. DoLayout
 * stacks the visible editors under a heading label and caches the resulting size until _cachedSize
 * is reset.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartWizardDataFieldsListPage : ChartPageBase, IChartWizardPage
	{
		#region Fields (8)

		private ChartWizardContext _context;
		private ControlGroupHeadingLabel _label;
		private DesignerActionContainer _dateFieldEditor;
		private DesignerActionContainer _categoryEditor;
		private DesignerActionContainer _detailsEditor;
		private DesignerActionContainer _pointerEditor;
		private DesignerActionContainer _gaugeLabeleEditor;
		/// <summary>
		/// Size.Empty marks the layout as not computed; RefreshUIControls and OnLayout reset it to
		/// force DoLayout to place the controls again.
		/// </summary>
		private Size _cachedSize = Size.Empty;
		#endregion Fields

		#region Constructors (1)

		public ChartWizardDataFieldsListPage(ChartWizardContext context) : base(context.ChartDesigner, "ChartWizard_DataFieldsPanel")
		{
			_context = context;
			_label = new ControlGroupHeadingLabel(ServiceProvider)
			{
				Text = DvChartSmartPanel.ChartWizardDataValuesGroupLabel
			};
			AutoScroll = true;
		}

		#endregion Constructors

		#region Methods (5)

		public void SelectedStepChanging(DesignerActionPage s, bool r)
		{
			// When r is true nothing is rebuilt; otherwise the controls are recreated for the
			// plot's current chart type.
			if (r)
				return;
			RefreshUIControls();
		}

		public void ApplyProperties()
		{
			// Each editor is cast to ChartWizardFieldEditorBase, so every editor the Get*Editor
			// switches create must derive from it. Null editors, such as categories for pie or
			// details for gauge, are skipped.
			if (_dateFieldEditor != null)
			{
				((ChartWizardFieldEditorBase)_dateFieldEditor).ApplyProperties();
			}
			if (_categoryEditor != null)
			{
				((ChartWizardFieldEditorBase)_categoryEditor).ApplyProperties();
			}
			if (_detailsEditor != null)
			{
				((ChartWizardFieldEditorBase)_detailsEditor).ApplyProperties();
			}

			// The first detail encoding having any value whose expression is blank or whitespace.
			var lastDetails = ChartDesigner.SelectedPlot.Encodings.Details.FirstOrDefault(x => x.Values.Any(y => string.IsNullOrWhiteSpace(y.Expression.ToString())));
			var isEmpty = ChartDesigner.SelectedPlot.Encodings.Details.Count == 0;
			// With more than one value encoding, a blank detail is replaced by a color value named
			// "VALUESNAME". If there are no details, one is just added, and details that all have
			// expressions are left alone. With one value encoding or none, nothing changes.
			if (ChartDesigner.SelectedPlot.Encodings.Values.Count > 1)
			{
				if (lastDetails != null)
				{
					ChartDesigner.RemoveDetailFromPlot(lastDetails);
					ChartDesigner.AddColorValueToPlot("VALUESNAME");
				}
				else
				{
					if (isEmpty)
					{
						ChartDesigner.AddColorValueToPlot("VALUESNAME");
					}
				}
			}
		}

		private void RefreshUIControls()
		{
			// The previous editors are disposed before Controls.Clear replaces them with a new
			// set.
			if (_dateFieldEditor != null)
				_dateFieldEditor.Dispose();
			if (_categoryEditor != null)
				_categoryEditor.Dispose();
			if (_detailsEditor != null)
				_detailsEditor.Dispose();

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				var plotChartType = ChartDesigner.SelectedPlot.Component.PlotChartType;
				_dateFieldEditor = GetValuesEditor(plotChartType);
				_categoryEditor = GetCategoriesEditor(plotChartType);
				_detailsEditor = GetDetailsEditor(plotChartType);
				// For Gauge, GetCategoriesEditor and GetDetailsEditor both return null. The
				// values, pointer and label editors sit under the GaugeRanges heading instead.
				if(plotChartType == PlotChartType.Gauge)
				{
					_label.Text = DvChartSmartPanel.GaugeRanges;
					_pointerEditor = new ChartWizardPointerEditor(ServiceProvider, _context.ChartDesigner);
					_gaugeLabeleEditor = new ChartWizardGaugeLabelEditor(ServiceProvider, _context.ChartDesigner);
					Controls.Add(_label);
					Controls.Add(_dateFieldEditor);
					Controls.Add(_pointerEditor);
					Controls.Add(_gaugeLabeleEditor);
				}
				else
				{
					_label.Text = DvChartSmartPanel.ChartWizardDataValuesGroupLabel;
					Controls.Add(_label);
					Controls.Add(_dateFieldEditor);
					Controls.Add(_categoryEditor);
					Controls.Add(_detailsEditor);
				}
			}
			// Clearing the cache makes DoLayout place the new controls instead of returning the
			// old size.
			_cachedSize = Size.Empty;
			DoLayout();
		}

		private DesignerActionContainer GetCategoriesEditor(PlotChartType plotChartType)
		{
			// Bubble, pie, donut, scatter and gauge types get no category editor; every other type
			// gets ChartWizardCategoryEditor.
			switch (plotChartType)
			{
				case PlotChartType.Bubble:
				case PlotChartType.BubbleScaled:
				case PlotChartType.Pie:
				case PlotChartType.Donut:
				case PlotChartType.ExplodedPie:
				case PlotChartType.Scatter:
				case PlotChartType.ScatterWithStraightLinesAndMarkers:
				case PlotChartType.Gauge:
					return null;
				default:
					return new ChartWizardCategoryEditor(ServiceProvider, _context.ChartDesigner);
			}
		}

		private DesignerActionContainer GetDetailsEditor(PlotChartType plotChartType)
		{
			// Clustered and stacked bars, strip lines and step lines get the grouped subcategory
			// editor, and pie, donut and exploded pie get the pie variant. Candlestick,
			// HighLowClose, OHLC and Gauge get none; all other types get the plain subcategory
			// editor.
			switch (plotChartType)
			{
				case PlotChartType.BarClustered:
				case PlotChartType.StripLine:
				case PlotChartType.BarStacked:
				case PlotChartType.StepLineNonStacked:
				case PlotChartType.StepLineStacked:
					return new ChartWizardSubcategoryWithGroupEditor(ServiceProvider, ChartDesigner, GetDetailsEditorLabel(plotChartType));
				case PlotChartType.Donut:
				case PlotChartType.Pie:
				case PlotChartType.ExplodedPie:
					return new ChartWizardSubcategoryPieEditor(ServiceProvider, ChartDesigner, GetDetailsEditorLabel(plotChartType));
				case PlotChartType.Candlestick:
				case PlotChartType.HighLowClose:
				case PlotChartType.OHLC:
				case PlotChartType.Gauge:
					return null;
				default:
					return new ChartWizardSubcategoryEditor(ServiceProvider, ChartDesigner, GetDetailsEditorLabel(plotChartType));
			}
		}

		private string GetDetailsEditorLabel(PlotChartType plotChartType)
		{
			// The listed types get the subcategories heading and all others the categories
			// heading; for example Bar gets subcategories and Pie gets categories.
			switch (plotChartType)
			{
				case PlotChartType.PlotArea:
				case PlotChartType.ScatterWithStraightLines:
				case PlotChartType.StripLine:
				case PlotChartType.Bar:
				case PlotChartType.StepLineNonStacked:
				case PlotChartType.StepLineStacked:
				case PlotChartType.BarClustered:
				case PlotChartType.BarStacked:
				case PlotChartType.Range:
				case PlotChartType.RangeColumn:
				case PlotChartType.RangeBar:
				case PlotChartType.RangeScatter:
					return DvChartSmartPanel.ChartWizardDataSubcategoriesGroupLabel;
				default:
					return DvChartSmartPanel.ChartWizardDataCategoriesGroupLabel;
			}
		}

		private DesignerActionContainer GetValuesEditor(PlotChartType plotChartType)
		{
			switch (plotChartType)
			{
				case PlotChartType.Scatter:
				case PlotChartType.ScatterWithStraightLinesAndMarkers:
					return new ChartWizardDataFieldScatterEditor(ServiceProvider, ChartDesigner);
				case PlotChartType.Bubble:
				case PlotChartType.BubbleScaled:
					return new ChartWizardDataFieldBubbleEditor(ServiceProvider, ChartDesigner);
				case PlotChartType.Range:
					return new ChartWizardDataFieldRangeEditor(ServiceProvider, ChartDesigner);
				case PlotChartType.RangeBar:
				case PlotChartType.RangeColumn:
				case PlotChartType.RangeScatter:
					return new ChartWizardRangeDataFieldGeneralEditor(ServiceProvider, ChartDesigner);
				case PlotChartType.HighLowClose:
					return new ChartWizardDataFieldHLCEditor(ServiceProvider, ChartDesigner);
				case PlotChartType.OHLC:
				case PlotChartType.Candlestick:
					return new ChartWizardDataFieldCandleStickEditor(ServiceProvider, ChartDesigner);
				default:
					return new ChartWizardDataFieldGeneralEditor(ServiceProvider, ChartDesigner);
			}
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			// _label is null until the constructor body has run, so layout requests before that
			// are ignored.
			if (_label == null)
			{
				return;
			}
			_cachedSize = Size.Empty;
			DoLayout();
		}

		private Size DoLayout()
		{
			if (_cachedSize == Size.Empty)
			{
				if (_dateFieldEditor == null)
				{
					return _cachedSize;
				}

				using (new SuspendLayoutTransaction(this, true))
				{
					// Each editor gets the full client width and is passed height 0. The next one
					// starts 6 pixels below the previous editor's Bottom. For example, a label
					// bottom of 20 puts the values editor at 26; if that editor ends at 120, the
					// categories editor starts at 126.
					var labelBottom = _label.Bottom + 6;

					_dateFieldEditor.SetBounds(0, labelBottom, ClientSize.Width, 0);
					var lastBottom = _dateFieldEditor?.Bottom ?? 0;

					if (_categoryEditor != null)
					{
						_categoryEditor.SetBounds(0,
							(_dateFieldEditor?.Bottom ?? 0) + 6, 
							ClientSize.Width, 0);

						lastBottom = _categoryEditor?.Bottom ?? 0;
					}
					if (_detailsEditor != null)
					{
						// Details start below the lower of the values and categories editors, so
						// they still follow the values editor when categories is null.
						_detailsEditor.SetBounds(0,
							Math.Max(_dateFieldEditor?.Bottom ?? 0, _categoryEditor?.Bottom ?? 0) + 6,
							ClientSize.Width, 0);

						lastBottom = _detailsEditor?.Bottom ?? 0;
					}
					// The pointer and label editors stay in their fields after a switch away from
					// Gauge, while Controls.Clear has removed them. The Contains checks keep them
					// out of the layout.
					if (_pointerEditor != null && Controls.Contains(_pointerEditor))
					{
						_pointerEditor.SetBounds(0, lastBottom + 6, ClientSize.Width, 0);
						lastBottom = _pointerEditor.Bottom;
					}
					if (_gaugeLabeleEditor != null && Controls.Contains(_gaugeLabeleEditor))
					{
						_gaugeLabeleEditor.SetBounds(0, lastBottom + 6, ClientSize.Width, 0);
						lastBottom = _gaugeLabeleEditor.Bottom;
					}
					// Cached as client width by the bottom of the last placed editor, and returned
					// unchanged until _cachedSize is reset.
					_cachedSize = new Size(ClientSize.Width, lastBottom);
				}
			}
			return _cachedSize;
		}

		#endregion Methods

		public override Guid UserContext
		{
			get { return DesignerActionPageUserContext.Resources.ChartWizardDataFieldsContext; }
		}


		#region Dispose

		protected override void Dispose(bool disposing)
		{
			// The three data editors are disposed and their fields cleared before the base
			// disposes the page.
			if (_dateFieldEditor != null)
				_dateFieldEditor.Dispose();
			if (_categoryEditor != null)
				_categoryEditor.Dispose();
			if (_detailsEditor != null)
				_detailsEditor.Dispose();
			_dateFieldEditor = null;
			_categoryEditor = null;
			_detailsEditor = null;
			base.Dispose(disposing);
		}

		#endregion
	}
}
