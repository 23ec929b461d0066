/*
 * Builds the list of value slots for a chart in a data-binding wizard and turns it into value
 * settings. ChartValueList<T> fills fixed slots for chart types that need a set number of values.
 * It picks each slot's source field by position from a field list, which DefaultFieldSelector
 * narrows to numeric fields for bubble and scatter plots, falling back to all fields when none are
 * numeric. The list is wrapped in an ItemListModel whose editing actions depend on whether slots
 * were fixed, and CreateValue supplies new items. CreateValueSettings yields ChartValue objects
 * that ValueSettings can hold inside a ChartDataRegion.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using DdrDesigner.Services.Infrastructure.ReportData;
	using DataBindingWizard.ViewModels.DataRegion.Chart;
	using DdrDesigner.Designers.DvChart;
	using DataBindingWizard;
	using Resources.SmartPanels;
	using System.Collections.Generic;
	using System.Linq;
	using System;
	/// <summary>
	/// Value list for one chart, seeded from the plot type and validated item by item, where T is
	/// the view-model kind each entry holds.
	/// </summary>
	internal class ChartValueList<T> : FieldSelectionBase, IValidatable where T : ValueItemBase
    {
        private List<T> _values;
        /// <summary>
        /// Set to true only by InitializeValues for chart types with a fixed set of slots, and read
        /// once by the constructor to choose the editor actions.
        /// </summary>
        private bool _readOnlyCollection;
        private ActiveReports.Design.DdrDesigner.Designers.DvChart.DvChartTemplateType _plotType;

        /// <summary>
        /// Kept apart from the base Fields (the data set's fields) and only handed back through
        /// GetAllFields; it also takes part in the editor-action check.
        /// </summary>
        private ISchemaField[] _allFields;

        public ItemListModel<T> Values { get; }

        /// <summary>
        /// Starts true and is rewritten by every Validate call.
        /// </summary>
        public bool IsValid { get; set; } = true;

        public override int CountSelectedValues
        {
            get
            {
                if (_values == null)
                {
                    return 0;
                }

                return _values.Count;
            }
        }

        /// <summary>
        /// Lazy iterator over the list as it stands when enumerated, flattening each entry's fields
        /// and skipping null entries.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ISchemaField> GetSelectedFields()
        {
            foreach (var value in _values)
            {
                if (value == null)
                {
                    continue;
                }

                foreach (var field in value.GetSelectedFields())
                {
                    yield return field;
                }
            }
        }

        public ChartValueList(DdrDesigner.Services.Infrastructure.ReportData.ISchemaField[] dataSetFields, DvChartTemplateType plotType, ISchemaField[] allFields) : base(dataSetFields)
        {
            _allFields = allFields;
            // Must be assigned before InitializeValues, because that method and the helpers it
            // calls read _plotType rather than their argument.
            _plotType = plotType;
            InitializeValues(plotType);
            // Adding, removing and moving are turned off when the chart type fixed its slots in
            // InitializeValues, or when either field array is null or empty, because a new value
            // would have no source field to point at.
            var editorAction = _readOnlyCollection || dataSetFields == null || dataSetFields.Length == 0 || (allFields == null || !allFields.Any())
				  ? DataBindingWizard.ViewModels.CollectionEditorAction.None
                : DataBindingWizard.ViewModels.CollectionEditorAction.All;
            Values = new ItemListModel<T>(editorAction, _values);
            // Hooked up after the model exists, so items added through the editor are built by
            // CreateValue with the current plot type.
            Values.CreateItem = CreateValue;
        }

        public ISchemaField[] GetAllFields()
        {
            return _allFields;
        }

        /// <summary>
        /// Aggregation is turned off for the four point-based types (Bubble, RadarBubble,
        /// RadarScatter, Scatter) and allowed for every other type.
        /// </summary>
        private bool IsAggregationAllowed()
        {
            return !(_plotType == DvChartTemplateType.Bubble
                || _plotType == DvChartTemplateType.RadarBubble
                || _plotType == DvChartTemplateType.RadarScatter
                || _plotType == DvChartTemplateType.Scatter);
        }

        /// <summary>
        /// Builds a blank item with a null caption from the selector's fields, and throws
        /// NotSupportedException for any T other than the two view models. If the selector returns
        /// no fields, the source field is null.
        /// </summary>
        private T CreateValue()
        {
            var types = new DefaultFieldSelector(Fields);
            if (typeof(T) == typeof(ChartValueViewModel))
            {
                return new ChartValueViewModel(
                    null,
                    types.GetFields(_plotType).FirstOrDefault(),
                    GetValues,
                    _plotType,
                    IsAggregationAllowed()) as T;
            }

            if (typeof(T) == typeof(FieldRangeViewModel))
            {
                var fields = types.GetFields(_plotType);
                return new FieldRangeViewModel(
                    null,
                    fields.FirstOrDefault(),
                    fields.Count() >= 2 ? fields.ElementAtOrDefault(1) : fields.FirstOrDefault(),
                    GetValues) as T;
            }

            throw new NotSupportedException($"{typeof(T)} type is not supported.");
        }

        /// <summary>
        /// Each call returns a new list of the current entries, so items get a snapshot rather than
        /// the backing list itself.
        /// </summary>
        private List<ValueItemBase> GetValues()
        {
            return _values.Cast<ValueItemBase>().ToList();
        }

        public System.Collections.Generic.IEnumerable<ChartValue> CreateValueSettings()
        {
            foreach (var value in _values)
            {
                yield return value.CreateValueSettings();
            }
        }

        /// <summary>
        /// Clamps the index into range, so a slot past the end reuses the last field; for example,
        /// Bubble with fields [A, B] maps X to A, Y to B and Size to B.
        /// </summary>
        private DdrDesigner.Services.Infrastructure.ReportData.ISchemaField GetFieldByIndex(int index,
            ISchemaField[] fields)
        {
            //  for charts allow to create input field for missing inputs
            if (index < 0)
            {
                return fields.FirstOrDefault();
            }

            if (index > fields.Count() - 1)
            {
                return fields.LastOrDefault();
            }

            return fields.ElementAtOrDefault(index);
        }

        private void AddSimpleValue(string caption, ISchemaField[] fields, bool aggregationAllowed, int index, bool isReadOnlyCaption = false)
        {
            // No slot is added when there are no fields, so a fixed chart type can end up with
            // fewer slots than it names.
            if ((fields == null || !fields.Any()))
            {
                return;
            }

            var sourceField = GetFieldByIndex(index, fields);
            if (sourceField == null)
            {
                return; //there is no fields available for missing value
            }

            _values.Add(new ChartValueViewModel(
                caption,
                sourceField,
                GetValues,
                _plotType,
                aggregationAllowed,
                isReadOnlyCaption) as T);
        }

        /// <summary>
        /// Starts from a new empty list and adds one slot per required value in a fixed order, with
        /// slot i bound by default to field i.
        /// </summary>
        private void InitializeValues(DvChartTemplateType plotType)
        {
            _values = new List<T>();
            var agregationAllowed = IsAggregationAllowed();
            ISchemaField[] fields;
            switch (plotType)
            {
                // Any chart type not listed keeps an empty, editable list.
                default:
                    return;
                // The bubble and scatter families use the selector-narrowed fields. Their slots
                // feed the constructor's read-only check through _readOnlyCollection.
                case DvChartTemplateType.Bubble:
                    fields = new DefaultFieldSelector(Fields).GetFields(_plotType);
                    AddSimpleValue(ChartData.X, fields, agregationAllowed, 0, true);
                    AddSimpleValue(ChartData.Y, fields, agregationAllowed, 1, true);
                    AddSimpleValue(ChartData.Size, fields, agregationAllowed, 2, true);
                    _readOnlyCollection = true;
                    return;
                case DvChartTemplateType.RadarBubble:
                    var radarBubblefields = new DefaultFieldSelector(Fields).GetFields(_plotType);
                    // Unlike Bubble and Scatter, the radar variants leave their captions editable.
                    AddSimpleValue(DataBindingWizardResources.Value, radarBubblefields, agregationAllowed, 0);
                    AddSimpleValue(DataBindingWizardResources.BubbleSize, radarBubblefields, agregationAllowed, 1);
                    _readOnlyCollection = true;
                    return;
                case DvChartTemplateType.Scatter:
                    var scatterfields = new DefaultFieldSelector(Fields).GetFields(_plotType);
                    AddSimpleValue(ChartData.X, scatterfields, agregationAllowed, 0, true);
                    AddSimpleValue(ChartData.Y, scatterfields, agregationAllowed, 1, true);
                    _readOnlyCollection = true;
                    return;
                case DvChartTemplateType.RadarScatter:
                    var fieldsRadarScatter = new DefaultFieldSelector(Fields).GetFields(_plotType);
                    AddSimpleValue(DataBindingWizardResources.Value, fieldsRadarScatter, agregationAllowed, 0);
                    _readOnlyCollection = true;
                    return;
                // Gantt, the stock charts and the groups below use the data set's fields
                // unfiltered.
                case DvChartTemplateType.Gantt:
                    AddSimpleValue(DataBindingWizardResources.GanttStartValueCaption, Fields, agregationAllowed, 0, true);
                    AddSimpleValue(DataBindingWizardResources.GanttEndValueCaption, Fields, agregationAllowed, 1, true);
                    _readOnlyCollection = true;
                    break;
                // Candlestick and HighLowOpenClose share the same four slots in High, Low, Open,
                // Close order.
                case DvChartTemplateType.Candlestick:
                case DvChartTemplateType.HighLowOpenClose:
                    AddSimpleValue(ChartData.High, Fields, agregationAllowed, 0, true);
                    AddSimpleValue(ChartData.Low, Fields, agregationAllowed, 1, true);
                    AddSimpleValue(ChartData.Open, Fields, agregationAllowed, 2, true);
                    AddSimpleValue(ChartData.Close, Fields, agregationAllowed, 3, true);
                    _readOnlyCollection = true;
                    break;
                case DvChartTemplateType.HighLowClose:
                    AddSimpleValue(ChartData.High, Fields, agregationAllowed, 0, true);
                    AddSimpleValue(ChartData.Low, Fields, agregationAllowed, 1, true);
                    AddSimpleValue(ChartData.Close, Fields, agregationAllowed, 2, true);
                    _readOnlyCollection = true;
                    break;
                // These cases and the Polar group below behave like the default: the list stays
                // empty and the collection stays editable.
                case DvChartTemplateType.Spiral:
                case DvChartTemplateType.SpiralStacked:
                case DvChartTemplateType.SpiralPercent:
                    // Only one value (Y) field is supported by Spiral, SpiralStacked and SpiralPercent charts
                    break;
                case DvChartTemplateType.Polar:
                case DvChartTemplateType.PolarStacked:
                case DvChartTemplateType.PolarPercent:
                case DvChartTemplateType.RadarArea:
                    // Only one value (Y) field is supported by Polar, PolarStacked, PolarPercent and RadarArea charts
                    break;
            }
        }

        /// <summary>
        /// Returns the first caption that occurs more than once, in order of first appearance, or
        /// null when all captions differ. Two null captions also yield null, the same result as
        /// having no duplicates.
        /// </summary>
        internal override string TryGetFirstNotUniqueValueCaption()
        {
            return _values.GroupBy(x => x.Caption)
                .FirstOrDefault(x => x.Count() > 1)
                ?.Key;
        }

        /// <summary>
        /// Checks entries in list order and stops at the first one whose result has an error. It
        /// marks the list invalid, selects the failing entry and returns its result. Entries that
        /// are not IValidatable are skipped, and an empty list counts as valid.
        /// </summary>
        global::GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationResult IValidatable.Validate()
        {
            global::GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationResult validationResult = default;

            foreach (var dv in _values)
            {
                if (!(dv is IValidatable validator))
                {
                    continue;
                }

                validationResult = validator.Validate();
                if (validationResult.ErrorCode != global::GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationErrorCode.None)
                {
                    IsValid = false;
                    // Assigns the selection only when it changes, so an already selected item is
                    // not set again.
                    if (!ReferenceEquals(Values.SelectedItem, dv))
                    {
                        Values.SelectedItem = dv;
                    }

                    return validationResult;
                }
            }

            IsValid = true;
            return global::GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationResult.Valid;
        }
    }

    /// <summary>
    /// Settings bag for a chart data region, holding the grouping, range, style, data set and value
    /// choices; its region type is always Chart.
    /// </summary>
    internal class ChartDataRegion : ReportWizardSettings
	{
		public CategoryGrouping2 CategoriesSettings { get; set; }

		public SeriesGrouping2 SeriesSettings { get; set; }

		public GaugeSettings ChartRangesSettings { get; set; }

		public ActiveReports.Design.DdrDesigner.Designers.DvChart.DvChartTemplateType PlotType { get; set; }

		public IStyleNode StylesRootNode { get; set; }

		public string DataSetName { get; set; }

		public ValueSettings ValuesSettings { get; set; }

		public override ActiveReports.Design.DataBindingWizard.ViewModels.DataRegionType? DataRegionType
		{
			get
			{
				return ActiveReports.Design.DataBindingWizard.ViewModels.DataRegionType.Chart;
			}
		}
	}
	/// <summary>
	/// Category grouping choice, made of the grouping field and its sort order.
	/// </summary>
	internal class CategoryGrouping2
	{
		public ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.SortingType Sorting { get; set; }
		public ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField GroupBy { get; set; }
	}

	/// <summary>
	/// Series grouping choice, made of the grouping field, its sort order and a layout type.
	/// </summary>
	internal class SeriesGrouping2
	{
		public ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.SortingType Sorting { get; set; }

		public ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField GroupBy { get; set; }

		public ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart.LayoutType LayoutType { get; set; }
	}

	internal class ValueSettings
	{
		public System.Collections.Generic.IEnumerable<ChartValue> Values { get; set; }
	}

	/// <summary>
	/// Base for one produced value setting; ValueType tells consumers which subclass they hold.
	/// </summary>
	internal abstract class ChartValue
	{
		public abstract DataBindingWizard.ViewModels.DataRegion.Chart.ChartValueType ValueType { get; }

		public string Caption { get; set; }
	}

	/// <summary>
	/// Single-field value with an aggregate, reported as the Default value type.
	/// </summary>
	internal class AggregateChartValue : ChartValue
	{
		public DataBindingWizard.ViewModels.DataRegion.Chart.AggregateType Aggregate { get; set; }

		public DdrDesigner.Services.Infrastructure.ReportData.ISchemaField Field { get; set; }

		public override DataBindingWizard.ViewModels.DataRegion.Chart.ChartValueType ValueType
		{
			get
			{
				return DataBindingWizard.ViewModels.DataRegion.Chart.ChartValueType.Default;
			}
		}
	}

	/// <summary>
	/// Value spanning a start field and an end field, reported as the Range value type.
	/// </summary>
	internal class RangeChartValue : ChartValue
	{
		public DdrDesigner.Services.Infrastructure.ReportData.ISchemaField StartField { get; set; }

		public DdrDesigner.Services.Infrastructure.ReportData.ISchemaField EndField { get; set; }

		public override DataBindingWizard.ViewModels.DataRegion.Chart.ChartValueType ValueType
		{
			get
			{
				return DataBindingWizard.ViewModels.DataRegion.Chart.ChartValueType.Range;
			}
		}
	}

	/// <summary>
	/// Chooses candidate fields for a plot type. For the four point-based types it keeps only
	/// numeric fields and falls back to the whole array when none are numeric; every other type
	/// gets the array unchanged.
	/// </summary>
	internal sealed class DefaultFieldSelector : FieldProviderBase
	{
		private ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField[] _allFields;

		public DefaultFieldSelector(DdrDesigner.Services.Infrastructure.ReportData.ISchemaField[] allFields)
		{
			_allFields = allFields;
		}

		public override DdrDesigner.Services.Infrastructure.ReportData.ISchemaField[] GetFields(DvChartTemplateType plotType)
		{
			switch (plotType)
			{
				case DvChartTemplateType.Bubble:
				case DvChartTemplateType.RadarBubble:
				case DvChartTemplateType.Scatter:
				case DvChartTemplateType.RadarScatter:
					var fields = new NumericFieldSelector(_allFields).GetFields(plotType);
					if (fields.Count() <= 0)
					{
						return _allFields;
					}

					return fields;
			}

			return _allFields;
		}
	}

	/// <summary>
	/// Ignores the plot type and keeps the fields that pass the base class's IsNumericFieldType
	/// check, preserving their order.
	/// </summary>
	internal sealed class NumericFieldSelector : FieldProviderBase
	{
		private ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField[] _allFields;

		public NumericFieldSelector(DdrDesigner.Services.Infrastructure.ReportData.ISchemaField[] allFields)
		{
			_allFields = allFields;
		}

		public override DdrDesigner.Services.Infrastructure.ReportData.ISchemaField[] GetFields(DvChartTemplateType plotType)
		{
			return _allFields.Where(IsNumericFieldType).ToArray();
		}
	}
}
