/*
 * Builds the choices for a chart step of the data binding wizard: which data set to query and
 * which chart plot type to use. The constructor takes a map from data set descriptors to their
 * schema fields, exposes its keys as Queries, preselects the first one, and copies the shared
 * static Groups catalog into PlotTypeGroups. SelectedFields then reads the field array of
 * whichever query is selected, so it follows changes to SelectedQuery without extra bookkeeping.
 * PlotTypeGroup and PlotTypeItem are small holders that pair a display name with a list of items
 * or with a chart template type.
 */
using System.Collections.Generic;
using System.Linq;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools.DataSetFieldsMapProvider;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools.DataSetFieldsMapProvider;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class ChartQueryViewModel : ActiveModel
	{
		/// <summary>
		/// This is the same dictionary instance the caller passed in, and SelectedFields looks it
		/// up on each read, so later edits to the map show through.
		/// </summary>
		private Dictionary<DataSetDescriptor, ISchemaField[]> _dataSetFields;
		/// <summary>
		/// Nullable so that no plot type counts as chosen until the user picks one; the constructor
		/// leaves it null.
		/// </summary>
		private DvChartTemplateType? _selectedPlotType;
		private DataSetDescriptor _selectedQuery;

		public DvChartTemplateType? SelectedPlotType
		{
			get { return _selectedPlotType; }
			set { SetProperty(ref _selectedPlotType, value); }
		}

		public DataSetDescriptor SelectedQuery
		{
			get { return _selectedQuery; }
			set { SetProperty(ref _selectedQuery, value); }
		}

		/// <summary>
		/// The keys are copied once in the constructor, so keys added to the map afterwards do not
		/// appear here.
		/// </summary>
		public DataSetDescriptor[] Queries { get; }

		public List<PlotTypeGroup> PlotTypeGroups { get;  }

		/// <summary>
		/// Shared by every instance: six groups, each listing the template types offered under one
		/// localized heading.
		/// </summary>
		public static PlotTypeGroup[] Groups = new PlotTypeGroup[]
		{
			new PlotTypeGroup(DataBindingWizardResources.PlotGroupCommon,
				new PlotTypeItem(DvChartTemplateType.Column, DataBindingWizardResources.PlotTypeColumn),
				new PlotTypeItem(DvChartTemplateType.Bar, DataBindingWizardResources.PlotTypeBar),
				new PlotTypeItem(DvChartTemplateType.Area, DataBindingWizardResources.PlotTypeArea),
				new PlotTypeItem(DvChartTemplateType.Line, DataBindingWizardResources.PlotTypeLine),
				new PlotTypeItem(DvChartTemplateType.PieStacked, DataBindingWizardResources.PlotTypePie),
				new PlotTypeItem(DvChartTemplateType.DoughnutStacked, DataBindingWizardResources.PlotTypeDoughnut),
				new PlotTypeItem(DvChartTemplateType.Gauge, DataBindingWizardResources.PlotTypeGauge)
			),
			new PlotTypeGroup(DataBindingWizardResources.PlotGroupXY,
				new PlotTypeItem(DvChartTemplateType.Scatter, DataBindingWizardResources.PlotTypeScatter),
				new PlotTypeItem(DvChartTemplateType.Bubble, DataBindingWizardResources.PlotTypeBubble)
			),
			new PlotTypeGroup(DataBindingWizardResources.PlotGroupRange,
				new PlotTypeItem(DvChartTemplateType.RangeArea, DataBindingWizardResources.PlotTypeRangeArea),
				new PlotTypeItem(DvChartTemplateType.RangeBar, DataBindingWizardResources.PlotTypeRangeBar),
				new PlotTypeItem(DvChartTemplateType.RangeColumn, DataBindingWizardResources.PlotTypeRangeColumn)
			),
			new PlotTypeGroup(DataBindingWizardResources.PlotGroupRadar,
				new PlotTypeItem(DvChartTemplateType.RadarArea, DataBindingWizardResources.PlotTypeRadarArea),
				new PlotTypeItem(DvChartTemplateType.RadarScatter, DataBindingWizardResources.PlotTypeRadarScatter),
				new PlotTypeItem(DvChartTemplateType.RadarLine, DataBindingWizardResources.PlotTypeRadarLine),
				new PlotTypeItem(DvChartTemplateType.RadarBubble, DataBindingWizardResources.PlotTypeRadarBubble)
			),
			new PlotTypeGroup(DataBindingWizardResources.PlotGroupFinancial,
				new PlotTypeItem(DvChartTemplateType.Candlestick, DataBindingWizardResources.PlotTypeCandlestick),
				new PlotTypeItem(DvChartTemplateType.HighLowClose, DataBindingWizardResources.PlotTypeHighLowClose),
				new PlotTypeItem(DvChartTemplateType.HighLowOpenClose, DataBindingWizardResources.PlotTypeHighLowOpenClose)
			),
			new PlotTypeGroup(DataBindingWizardResources.PlotGroupAdvanced,
				new PlotTypeItem(DvChartTemplateType.FunnelStacked, DataBindingWizardResources.PlotTypeFunnel),
				new PlotTypeItem(DvChartTemplateType.PyramidStacked, DataBindingWizardResources.PlotTypePyramid),
				new PlotTypeItem(DvChartTemplateType.Gantt, DataBindingWizardResources.PlotTypeGantt),
				new PlotTypeItem(DvChartTemplateType.Spiral, DataBindingWizardResources.PlotTypeSpiral),
				new PlotTypeItem(DvChartTemplateType.Polar, DataBindingWizardResources.PlotTypePolar)
			)
		};

		/// <summary>
		/// Looked up on every read; SelectedQuery must be a key of the map, which holds for any
		/// value taken from Queries.
		/// </summary>
		public ISchemaField[] SelectedFields => _dataSetFields[SelectedQuery];

		public ChartQueryViewModel(Dictionary<DataSetDescriptor, ISchemaField[]> dataSetFields)
		{
			_dataSetFields = dataSetFields;
			Queries = dataSetFields.Keys.ToArray();
			// Copies the array into a new list, so changing this list leaves Groups untouched,
			// although the group objects themselves are shared.
			PlotTypeGroups = new List<PlotTypeGroup>(Groups);
			// With an empty map this is null, leaving no query selected.
			SelectedQuery = Queries.FirstOrDefault();
		}
	}

	internal class PlotTypeGroup
	{
		public string Name { get; }

		public List<PlotTypeItem> PlotTypes { get; }

		public PlotTypeGroup(string name, params PlotTypeItem[] items)
		{
			Name = name;
			PlotTypes = new List<PlotTypeItem>(items);
		}
	}

	internal struct PlotTypeItem
	{
		public string Name { get; }
		public DvChartTemplateType Type { get; }

		public PlotTypeItem(DvChartTemplateType plotType, string name = null)
		{
			Type = plotType;
			// Falls back to the enum member name, so PlotTypeItem(DvChartTemplateType.Gantt) gets
			// the name "Gantt".
			Name = string.IsNullOrEmpty(name) ? plotType.ToString() : name;
		}
	}
}
