/*
 * View models behind the data binding wizard's pages: choosing a query and plot type for a chart,
 * picking fields per dataset, choosing a data region kind, holding the dataset list, and picking a
 * data source. ChartDataModel and FieldSelectionModel both read a dictionary, supplied by the
 * caller, that maps each dataset descriptor to its fields. DataRegionOption and DataSourceButton
 * each get a reset callback from their owner. Their Select command runs that callback to clear
 * sibling selections before marking itself selected. DataSourceSelectionModel2 then turns a
 * button's Selected change into its own SelectedDataSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common;
using IDataSetField =
	GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField;
using DataSchema2 = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView;
using GrapeCity.ActiveReports.Design.Configuration;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using Image = System.Drawing.Image;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Chart page state. Queries is a snapshot of the dictionary's keys in enumeration order, and
	/// the first key becomes the initial SelectedQuery. With an empty dictionary SelectedQuery is
	/// the type's default, which is not a key, so reading SelectedFields throws.
	/// </summary>
	internal class ChartDataModel : ActiveModel
	{
		private readonly Dictionary<DataSetFieldMapper.DataSetDescriptor, IDataSetField[]> _dataSetFields;
		private DataSetFieldMapper.DataSetDescriptor _selectedQuery;
		/// <summary>
		/// Null means no plot type has been chosen; the constructor leaves it null.
		/// </summary>
		private DvChartTemplateType? _selectedPlotType;
		public DvChartTemplateType? SelectedPlotType
		{
			get => _selectedPlotType;
			set => SetProperty(ref _selectedPlotType, value);
		}

		public DataSetFieldMapper.DataSetDescriptor SelectedQuery
		{
			get => _selectedQuery;
			set => SetProperty(ref _selectedQuery, value);
		}

		public DataSetFieldMapper.DataSetDescriptor[] Queries { get; }

		public List<PlotGroup> PlotTypeGroups { get; }

		/// <summary>
		/// Looked up in the caller's dictionary on every read, so it follows SelectedQuery without
		/// caching.
		/// </summary>
		public IDataSetField[] SelectedFields => _dataSetFields[SelectedQuery];

		public ChartDataModel(Dictionary<DataSetFieldMapper.DataSetDescriptor, IDataSetField[]> dataSetFields)
		{
			_dataSetFields = dataSetFields;
			Queries = dataSetFields.Keys.ToArray();
			// Copies the static array into a per-instance list, so adding or removing groups here
			// leaves Groups untouched, though the PlotGroup objects themselves are shared.
			PlotTypeGroups = new List<PlotGroup>(Groups);
			SelectedQuery = Queries.FirstOrDefault();
		}

		/// <summary>
		/// Catalog of six groups holding 24 plot types (7, 2, 3, 4, 3 and 5), in the order given.
		/// Pie, doughnut, funnel and pyramid map to the Stacked template variants. Names come from
		/// resources.
		/// </summary>
		public static PlotGroup[] Groups =
		{
			new PlotGroup(DataBindingWizardResources.PlotGroupCommon,
				new PlotType2(DvChartTemplateType.Column, DataBindingWizardResources.PlotTypeColumn),
				new PlotType2(DvChartTemplateType.Bar, DataBindingWizardResources.PlotTypeBar),
				new PlotType2(DvChartTemplateType.Area, DataBindingWizardResources.PlotTypeArea),
				new PlotType2(DvChartTemplateType.Line, DataBindingWizardResources.PlotTypeLine),
				new PlotType2(DvChartTemplateType.PieStacked, DataBindingWizardResources.PlotTypePie),
				new PlotType2(DvChartTemplateType.DoughnutStacked,
					DataBindingWizardResources.PlotTypeDoughnut),
				new PlotType2(DvChartTemplateType.Gauge, DataBindingWizardResources.PlotTypeGauge)),
			new PlotGroup(DataBindingWizardResources.PlotGroupXY,
				new PlotType2(DvChartTemplateType.Scatter, DataBindingWizardResources.PlotTypeScatter),
				new PlotType2(DvChartTemplateType.Bubble, DataBindingWizardResources.PlotTypeBubble)),
			new PlotGroup(DataBindingWizardResources.PlotGroupRange,
				new PlotType2(DvChartTemplateType.RangeArea, DataBindingWizardResources.PlotTypeRangeArea),
				new PlotType2(DvChartTemplateType.RangeBar, DataBindingWizardResources.PlotTypeRangeBar),
				new PlotType2(DvChartTemplateType.RangeColumn,
					DataBindingWizardResources.PlotTypeRangeColumn)),
			new PlotGroup(DataBindingWizardResources.PlotGroupRadar,
				new PlotType2(DvChartTemplateType.RadarArea, DataBindingWizardResources.PlotTypeRadarArea),
				new PlotType2(DvChartTemplateType.RadarScatter,
					DataBindingWizardResources.PlotTypeRadarScatter),
				new PlotType2(DvChartTemplateType.RadarLine, DataBindingWizardResources.PlotTypeRadarLine),
				new PlotType2(DvChartTemplateType.RadarBubble,
					DataBindingWizardResources.PlotTypeRadarBubble)),
			new PlotGroup(DataBindingWizardResources.PlotGroupFinancial,
				new PlotType2(DvChartTemplateType.Candlestick,
					DataBindingWizardResources.PlotTypeCandlestick),
				new PlotType2(DvChartTemplateType.HighLowClose,
					DataBindingWizardResources.PlotTypeHighLowClose),
				new PlotType2(DvChartTemplateType.HighLowOpenClose,
					DataBindingWizardResources.PlotTypeHighLowOpenClose)),
			new PlotGroup(DataBindingWizardResources.PlotGroupAdvanced,
				new PlotType2(DvChartTemplateType.FunnelStacked,
					DataBindingWizardResources.PlotTypeFunnel),
				new PlotType2(DvChartTemplateType.PyramidStacked,
					DataBindingWizardResources.PlotTypePyramid),
				new PlotType2(DvChartTemplateType.Gantt, DataBindingWizardResources.PlotTypeGantt),
				new PlotType2(DvChartTemplateType.Spiral, DataBindingWizardResources.PlotTypeSpiral),
				new PlotType2(DvChartTemplateType.Polar, DataBindingWizardResources.PlotTypePolar))
		};
	}

	internal class PlotGroup
	{
		public string Name { get; }
		public List<PlotType2> PlotTypes { get; }

		/// <summary>
		/// The params array is copied into a new list, so later changes to the caller's array do
		/// not reach PlotTypes.
		/// </summary>
		public PlotGroup(string name, params PlotType2[] items)
		{
			Name = name;
			PlotTypes = new List<PlotType2>(items);
		}
	}

	/// <summary>
	/// A chart template type paired with a display name.
	/// </summary>
	internal struct PlotType2
	{
		public string Name { get; }
		public DvChartTemplateType Type { get; }

		public PlotType2(DvChartTemplateType plotType, string name = null)
		{
			Type = plotType;
			// A null or empty name falls back to the enum name, e.g. new
			// PlotType2(DvChartTemplateType.Gantt) gets "Gantt". default(PlotType2) skips this and
			// has a null Name.
			Name = string.IsNullOrEmpty(name) ? plotType.ToString() : name;
		}
	}

	internal class FieldSelectionModel : ActiveModel
	{
		private IDataSetField[] _fields;
		private readonly Dictionary<DataSetFieldMapper.DataSetDescriptor, IDataSetField[]> _dataSetFields = new Dictionary<DataSetFieldMapper.DataSetDescriptor, IDataSetField[]>();
		public FieldSelectionModel(Dictionary<DataSetFieldMapper.DataSetDescriptor, IDataSetField[]> dataSetFields)
		{
			// From here on the model reads the caller's dictionary itself, so keys added to it
			// later show up in DataSets.
			_dataSetFields = dataSetFields;
		}

		/// <summary>
		/// Starts as an empty array rather than null, while Fields stays null until
		/// UpdateFieldsByDataSet finds a match.
		/// </summary>
		private IReadOnlyCollection<IDataSetField> _selectedFields = Array.Empty<IDataSetField>();

		public IDataSetField[] Fields
		{
			get => _fields;
			set => SetProperty(ref _fields, value);
		}

		public IReadOnlyCollection<DataSetFieldMapper.DataSetDescriptor> DataSets => _dataSetFields.Keys;

		public IReadOnlyCollection<IDataSetField> SelectedFields
		{
			get => _selectedFields;
			set => SetProperty(ref _selectedFields, value);
		}
		public DataSetFieldMapper.DataSetDescriptor SelectedDatasetDescriptor { get; set; }

		/// <summary>
		/// A null descriptor is ignored. An unknown one is still recorded as
		/// SelectedDatasetDescriptor, but Fields keeps its previous value.
		/// SelectedDatasetDescriptor is a plain auto-property, so only the Fields change goes
		/// through SetProperty.
		/// </summary>
		public void UpdateFieldsByDataSet(DataSetFieldMapper.DataSetDescriptor dataSetDescriptor)
		{
			if (dataSetDescriptor == null) return;
			SelectedDatasetDescriptor = dataSetDescriptor;
			if (_dataSetFields.TryGetValue(dataSetDescriptor, out var value))
				Fields = value;
		}
	}

	/// <summary>
	/// One selectable card per data region kind, built from a DataRegionOption2 whose type, enabled
	/// flag and hint are copied once and never change.
	/// </summary>
	internal class DataRegionOption : ActiveModel
	{
		private bool _selected;
		private readonly Action<DataRegionOption> _resetSelection;

		public DataRegionOption(DataRegionOption2 option,
			Action<DataRegionOption> resetSelection, IDelegateCommand nextCommnd = null)
		{
			_resetSelection = resetSelection;
			DataRegionType = option.RegionType;
			Enabled = option.Enabled;
			Hint = option.Hint;
			Next = nextCommnd;
			InitCommand();
		}

		private void InitCommand()
		{
			// The owner's reset runs first so other options are cleared before this one is set.
			// Next is read when the command runs, so a Next assigned after construction is still
			// refreshed. The command can execute only when Enabled.
			Select = new DelegateCommand(() =>
			{
				_resetSelection(this);
				Selected = true;
				Next?.RaiseCanExecuteChanged();
			}, () => Enabled);
		}

		/// <summary>
		/// Five region types have captions. Any other value throws an AggregateException whose
		/// message is the text "DataRegionType". Description and Image follow the same mapping.
		/// </summary>
		public string Caption =>
			DataRegionType switch
			{
				DataRegionType.Table => DataBindingWizardResources.TableDataRegionSelectCaption,
				DataRegionType.Tablix => DataBindingWizardResources.TablixDataRegionSelectCaption,
				DataRegionType.Chart => DataBindingWizardResources.ChartDataRegionSelectCaption,
				DataRegionType.AIBased => DataBindingWizardResources.AIDataRegionsSelectCaption,
				DataRegionType.CacheAIBased => DataBindingWizardResources.CacheAIDataRegionsSelectCaption,
				_ => throw new AggregateException(nameof(DataRegionType))
			};

		public string Description =>
			DataRegionType switch
			{
				DataRegionType.Table => DataBindingWizardResources.TableDataRegionDescription,
				DataRegionType.Tablix => DataBindingWizardResources.TablixDataRegionDescription,
				DataRegionType.Chart => DataBindingWizardResources.ChartDataRegionDescription,
				DataRegionType.AIBased => DataBindingWizardResources.AIDataRegionsSelectDescription,
				DataRegionType.CacheAIBased => DataBindingWizardResources.CacheAIDataRegionsSelectDescription,
				_ => throw new AggregateException(nameof(DataRegionType))
			};

		public Image Image =>
			DataRegionType switch
			{
				DataRegionType.Table => DataBindingWizardResources.Table,
				DataRegionType.Tablix => DataBindingWizardResources.Tablix,
				DataRegionType.Chart => DataBindingWizardResources.Chart,
				DataRegionType.AIBased => DataBindingWizardResources.AIBased,
				DataRegionType.CacheAIBased => DataBindingWizardResources.FromSavedAI32,
				_ => throw new AggregateException(nameof(DataRegionType))
			};

		public DataRegionType DataRegionType { get; }

		public bool Selected
		{
			get => _selected;
			set => SetProperty(() => Selected, ref _selected, value);
		}
		public bool Enabled { get; }

		public HintLink? Hint { get; }

		public IDelegateCommand Select { get; private set; }

		public IDelegateCommand Next { get; set; }
	}

	/// <summary>
	/// Datasets collection model
	/// </summary>
	internal sealed class DataSetCollectionModel : ActiveModel, DataSourceWizard.IDataSetsProvider
	{
		/// <summary>
		/// Each new list entry is a QueryModel sharing the same validator, parameter picker
		/// callback, provider name and validation-settings lookup. The list's add command is run
		/// once up front when it is non-null.
		/// </summary>
		public DataSetCollectionModel(ParentViewModel validator, Action<Action<ParameterInfo2>, string> selectParameterFn, string providerName, Func<Query, DataSourceWizard.QueryValidationSettings> getQueryValidationSettings)
		{
			DataSets = new DataSetListViewModel<QueryModel>(() => new QueryModel(validator,
				selectParameterFn, providerName, getQueryValidationSettings));
			DataSets.AddCommand?.Execute(null);
		}

		/// <summary>
		/// Explicit interface view exposing the list's items as IDataSetItem for the data source
		/// wizard.
		/// </summary>
		IEnumerable<IDataSetItem> DataSourceWizard.IDataSetsProvider.DataSets => DataSets?.Items;

		public DataSetListViewModel<QueryModel> DataSets { get; }
	}

	/// <summary>
	/// Mutable description of a dataset: query text, command type, parameters, schema and fields,
	/// plus a parent link and parent field name.
	/// </summary>
	internal class DataSetDefinition
	{
		public DataSetDefinition Parent;
		public string ParentFieldName;
		public string DataSetName;
		public string CommandText;
		public QueryCommandType CommandType;
		public List<QueryParameter> QueryParameters;

		public DataSchema2 Schema { get; set; }

		public DataSetFieldInfo[] Fields { get; set; }
	}

	internal class DataSetFieldInfo
	{
		public DataSetFieldInfo(string name, string dataField, Type dataType)
		{
			Name = name;
			DataField = dataField;
			DataType = dataType;
		}

		public string Name { get; }
		public string DataField { get; }
		public Type DataType { get; }
	}

	/// <summary>
	/// Item list whose CreateItem is replaced so each created item gets an automatic name.
	/// </summary>
	internal class NamedItemCollection<T> : ItemListModel<T> where T : DataSetItem
	{
		private readonly Func<T> _createDataSetFn;
		/// <summary>
		/// Per-collection counter that only moves forward, so names are not reused after items are
		/// removed or renamed.
		/// </summary>
		private int _lastNameIndex = 1;

		public NamedItemCollection(Func<T> createDataSet) : base(null)
		{
			_createDataSetFn = createDataSet;
			CreateItem = CreateNewItem;
		}

		private T CreateNewItem()
		{
			var item = _createDataSetFn();
			// The name is set after the factory returns. Setting DataSetName also resets
			// IsDataSetNameValid to true on the new item.
			item.DataSetName = GetNextName();
			return item;
		}

		/// <summary>
		/// Post-increment: the first call returns "DataSet1" and leaves the counter at 2.
		/// </summary>
		private string GetNextName() => $"DataSet{_lastNameIndex++}";
	}

	/// <summary>
	/// Type of data source selection model
	/// </summary>
	internal class DataSourceSelectionModel2 : ActiveModel
	{
		private readonly IDelegateCommand _next;
		private List<DataSourceType> _dataSourceTypes;
		private DataSourceDescriptor[] _dataProviders;
		private readonly List<DataSourceButton> _buttonsVM;
		private DataSourceDescriptor _selectedDataSource;

		/// <summary>
		/// Builds one button per provider and wires each button's selection into
		/// SelectedDataSource.
		/// </summary>
		public DataSourceSelectionModel2(DataSourceDescriptor[] dataProviders, IDelegateCommand next)
		{
			_next = next;
			_dataProviders = dataProviders;
			// Categories keep this fixed order and are dropped when no provider has them, e.g.
			// providers only in the File and Custom categories give [File, Custom].
			_dataSourceTypes = (new[] { DataSourceType.DataBase, DataSourceType.File, DataSourceType.WebAPI, DataSourceType.Programmatic, DataSourceType.Custom })
				.Where(x => _dataProviders.Any(y => x == y.Category))
				.ToList();
			// GetIcon throws InvalidOperationException for a descriptor missing from Icons, so
			// construction fails unless every provider has an icon entry.
			_buttonsVM = _dataProviders.Select(CreateDataSourceButton).ToList();

			foreach (var button in _buttonsVM)
			{
				// The handler ignores the new value and always assigns this button's descriptor to
				// SelectedDataSource.
				button.Listen(m => m.Selected, () => SelectedDataSource = button.DataSource);
				// The MSSQL button is set directly, bypassing its Select command. Because the
				// listener is already attached, SelectedDataSource starts as MSSQL. Without an
				// MSSQL provider it stays null.
				if (button.DataSource.Type == DataBindingWizard.DataSources.MSSQLServer)
				{
					button.Selected = true;
				}
			}
		}

		public DataSourceDescriptor SelectedDataSource
		{
			get => _selectedDataSource;
			set => SetProperty(() => SelectedDataSource, ref _selectedDataSource, value);
		}

		internal List<DataSourceButton> ButtonsVM => _buttonsVM;

		internal IList<DataSourceType> AvailableDataSourceTypes => _dataSourceTypes;

		/// <summary>
		/// Built once per type and shared by every instance: ten descriptors mapped to transparent
		/// copies of their small icons.
		/// </summary>
		private static readonly Dictionary<DataSourceDescriptor, Bitmap> Icons =
			new Dictionary<DataSourceDescriptor, Bitmap>
			{
				{ DataSourceDescriptor.Json, DataBindingWizardResources.JSON_small.MakeTransparentCopy() },
				{ DataSourceDescriptor.XLS, DataBindingWizardResources.XLS_small.MakeTransparentCopy() },
				{ DataSourceDescriptor.CSV, DataBindingWizardResources.CSV_small.MakeTransparentCopy() },
				{ DataSourceDescriptor.JsonAPI, DataBindingWizardResources.json_api_small.MakeTransparentCopy() },
				{ DataSourceDescriptor.XML, DataBindingWizardResources.XML_small.MakeTransparentCopy() },
				{ DataSourceDescriptor.MSSQLServer, DataBindingWizardResources.MSSQLSERVER_small.MakeTransparentCopy() },
				{ DataSourceDescriptor.MySQL, DataBindingWizardResources.MySQL_small.MakeTransparentCopy() },
				{ DataSourceDescriptor.SQLite, DataBindingWizardResources.sqlite_small.MakeTransparentCopy() },
				{ DataSourceDescriptor.PostgreSQL, DataBindingWizardResources.PostgreSQL_small.MakeTransparentCopy() },
				{ DataSourceDescriptor.Object, DataBindingWizardResources.object_small.MakeTransparentCopy() },
			};

		private DataSourceButton CreateDataSourceButton(DataSourceDescriptor dataSource) =>
			new DataSourceButton(_next, GetIcon(dataSource), dataSource.Category, dataSource, ResetSelection);

		/// <summary>
		/// Clears every other selected button and only writes those currently true. The button's
		/// command runs this before setting its own Selected. Since the listener does not check the
		/// value, that order makes the current button's change the last one to reach
		/// SelectedDataSource.
		/// </summary>
		private void ResetSelection(DataSourceButton current)
		{
			foreach (var button in _buttonsVM)
			{
				if (button == current) continue;
				if (button.Selected) button.Selected = false;
			}
		}

		private Bitmap GetIcon(DataSourceDescriptor dataSourceDescriptor) =>
			Icons.TryGetValue(dataSourceDescriptor, out var result) ?
				result : throw new System.InvalidOperationException();
	}
}
