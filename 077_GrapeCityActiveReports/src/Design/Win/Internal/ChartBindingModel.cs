/*
 * Holds the data for choosing a chart: each dataset's schema fields keyed by query name, the
 * chosen query, and the chosen plot type from a fixed catalogue of grouped chart templates. The
 * constructor copies the dictionary's keys into Queries, copies the static Groups catalogue into
 * PlotTypeGroups and selects the first query. SelectedFields reads the fields of the selected
 * query from the dictionary on each access, so SelectedQuery must name an existing key before it
 * is read.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ChartBindingModel : ActiveModel
	{
		/// <summary>
		/// Query name to its schema fields, kept by reference, so later changes to the caller's
		/// dictionary show through SelectedFields, while Queries stays a snapshot taken in the
		/// constructor.
		/// </summary>
		private Dictionary<string, ISchemaField[]> _dataSetFields;

		/// <summary>
		/// Null until a plot type is picked; nothing in this class assigns it.
		/// </summary>
		private DvChartTemplateType? _selectedPlotType;

		private string _selectedQuery;

		public DvChartTemplateType? SelectedPlotType
		{
			get
			{
				return _selectedPlotType;
			}
			set
			{
				SetProperty(ref _selectedPlotType, value, null, "SelectedPlotType");
			}
		}

		public string SelectedQuery
		{
			get
			{
				return _selectedQuery;
			}
			set
			{
				SetProperty(ref _selectedQuery, value, null, "SelectedQuery");
			}
		}

		public string[] Queries { get; }

		public List<PlotTypeGroup> PlotTypeGroups { get; }

		/// <summary>
		/// Looked up on every read: a null SelectedQuery throws ArgumentNullException and a name
		/// missing from the dictionary throws KeyNotFoundException, so with an empty dictionary any
		/// read fails.
		/// </summary>
		public ISchemaField[] SelectedFields => _dataSetFields[SelectedQuery];

		public ChartBindingModel(Dictionary<string, ISchemaField[]> dataSetFields)
		{
			_dataSetFields = dataSetFields;
			// Order follows the dictionary's key enumeration.
			Queries = dataSetFields.Keys.ToArray();
			// Copies the array into a new list, so adding or removing entries here leaves the
			// static Groups array unchanged; the PlotTypeGroup objects themselves are shared with
			// every other instance.
			PlotTypeGroups = new List<PlotTypeGroup>(Groups);
			// Picks the first query, or null when the dictionary is empty.
			SelectedQuery = Queries.FirstOrDefault();
		}

		/// <summary>
		/// Static catalogue shared by all instances: six groups holding 7, 2, 3, 4, 3 and 5
		/// entries, 24 plot types in all, kept in this order in PlotTypeGroups. Pie, doughnut,
		/// funnel and pyramid map to the stacked template types.
		/// </summary>
		public static PlotTypeGroup[] Groups = new PlotTypeGroup[6]
		{
			new PlotTypeGroup(DataBindingWizardResources.PlotGroupCommon, new PlotTypeItem[7]
			{
				new PlotTypeItem(DvChartTemplateType.Column, DataBindingWizardResources.PlotTypeColumn),
				new PlotTypeItem(DvChartTemplateType.Bar, DataBindingWizardResources.PlotTypeBar),
				new PlotTypeItem(DvChartTemplateType.Area, DataBindingWizardResources.PlotTypeArea),
				new PlotTypeItem(DvChartTemplateType.Line, DataBindingWizardResources.PlotTypeLine),
				new PlotTypeItem(DvChartTemplateType.PieStacked, DataBindingWizardResources.PlotTypePie),
				new PlotTypeItem(DvChartTemplateType.DoughnutStacked, DataBindingWizardResources.PlotTypeDoughnut),
				new PlotTypeItem(DvChartTemplateType.Gauge, DataBindingWizardResources.PlotTypeGauge)
			}),
			new PlotTypeGroup(DataBindingWizardResources.PlotGroupXY, new PlotTypeItem[2]
			{
				new PlotTypeItem(DvChartTemplateType.Scatter, DataBindingWizardResources.PlotTypeScatter),
				new PlotTypeItem(DvChartTemplateType.Bubble, DataBindingWizardResources.PlotTypeBubble)
			}),
			new PlotTypeGroup(DataBindingWizardResources.PlotGroupRange, new PlotTypeItem[3]
			{
				new PlotTypeItem(DvChartTemplateType.RangeArea, DataBindingWizardResources.PlotTypeRangeArea),
				new PlotTypeItem(DvChartTemplateType.RangeBar, DataBindingWizardResources.PlotTypeRangeBar),
				new PlotTypeItem(DvChartTemplateType.RangeColumn, DataBindingWizardResources.PlotTypeRangeColumn)
			}),
			new PlotTypeGroup(DataBindingWizardResources.PlotGroupRadar, new PlotTypeItem[4]
			{
				new PlotTypeItem(DvChartTemplateType.RadarArea, DataBindingWizardResources.PlotTypeRadarArea),
				new PlotTypeItem(DvChartTemplateType.RadarScatter, DataBindingWizardResources.PlotTypeRadarScatter),
				new PlotTypeItem(DvChartTemplateType.RadarLine, DataBindingWizardResources.PlotTypeRadarLine),
				new PlotTypeItem(DvChartTemplateType.RadarBubble, DataBindingWizardResources.PlotTypeRadarBubble)
			}),
			new PlotTypeGroup(DataBindingWizardResources.PlotGroupFinancial, new PlotTypeItem[3]
			{
				new PlotTypeItem(DvChartTemplateType.Candlestick, DataBindingWizardResources.PlotTypeCandlestick),
				new PlotTypeItem(DvChartTemplateType.HighLowClose, DataBindingWizardResources.PlotTypeHighLowClose),
				new PlotTypeItem(DvChartTemplateType.HighLowOpenClose, DataBindingWizardResources.PlotTypeHighLowOpenClose)
			}),
			new PlotTypeGroup(DataBindingWizardResources.PlotGroupAdvanced, new PlotTypeItem[5]
			{
				new PlotTypeItem(DvChartTemplateType.FunnelStacked, DataBindingWizardResources.PlotTypeFunnel),
				new PlotTypeItem(DvChartTemplateType.PyramidStacked, DataBindingWizardResources.PlotTypePyramid),
				new PlotTypeItem(DvChartTemplateType.Gantt, DataBindingWizardResources.PlotTypeGantt),
				new PlotTypeItem(DvChartTemplateType.Spiral, DataBindingWizardResources.PlotTypeSpiral),
				new PlotTypeItem(DvChartTemplateType.Polar, DataBindingWizardResources.PlotTypePolar)
			})
		};
	}
}
