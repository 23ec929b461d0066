/*
 * Holds the editable list of chart value rows for the data binding wizard, where each row is
 * either a simple value or a start/end value. The constructor fills the list from the plot type:
 * point, Gantt and financial plots get a fixed set of captioned rows and a locked collection,
 * while other plots start empty. The same list backs the CollectionItemsViewModel shown to the
 * user, whose CreateItem hook adds rows through CreateValue. Each row also receives GetValues so
 * it can see its sibling rows. Validation, the duplicate-caption check and CreateValueSettings all
 * walk this list in order.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart
{
    /// <summary>
    /// View model for values.
    /// </summary>
    /// <typeparam name="TValue">Value type.</typeparam>
    internal class ChartValuesViewModel<TValue> : ChartValuesBaseViewModel, IValidatable
        where TValue : ChartValueBaseViewModel
    {
        #region Private variables

        /// <summary>
        /// The one backing list, shared with Values, so rows the editor adds or removes are the
        /// rows validated and exported here.
        /// </summary>
        private List<TValue> _values;
        /// <summary>
        /// Set only inside InitializeValues for the fixed-layout plot types; the constructor reads
        /// it to decide whether add and remove are offered.
        /// </summary>
        private bool _readOnlyCollection;
        private DvChartTemplateType _plotType;
        /// <summary>
        /// All dataset fields as passed in, kept apart from the base Fields and only handed back by
        /// GetAllFields.
        /// </summary>
        private ISchemaField[] _allFields;
        #endregion

        #region Public properties

        /// <summary>
        /// Gets collection of values.
        /// </summary>
        public CollectionItemsViewModel<TValue> Values { get; }

        /// <summary>
        /// Returns count of selecetd values.
        /// </summary>
        public override int CountSelectedValues => _values?.Count ?? 0;

        /// <summary>
        /// Gets fields that are used in chart values.
        /// </summary>
        /// <returns>Fields that are used in chart values.</returns>
        public IEnumerable<ISchemaField> GetSelectedFields()
        {
            // Lazy: the list is read when the caller enumerates, so rows added after this call are
            // included.
            foreach (TValue value in _values)
            {
                var simpleValue = value as ChartValueBaseViewModel;
                if(simpleValue == null)
                {
                    continue;
                }

                // Fields from every row are concatenated in row order; a field used by two rows is
                // yielded twice.
                var valueFields = simpleValue.GetSelectedFields();

                foreach (var field in valueFields)
                    yield return field;
            }
        }

        /// <summary>
        /// Gets a value indicating when control is valid.
        /// </summary>
        public bool IsValid{ get; set; } = true;

        #endregion

        #region ctor

        /// <summary>
        /// Constructor for new instance of <see cref="ChartValuesViewModel{TValue}"/>.
        /// </summary>
        /// <param name="dataSetFields">Datasource dataset fields.</param>
        /// <param name="plotType">Plot type for which view model doesn't have available fields.</param>
        /// <param name="allFields">All dataset fields include functions and.</param>
        public ChartValuesViewModel(ISchemaField[] dataSetFields, DvChartTemplateType plotType, ISchemaField[] allFields) : base(dataSetFields)
        {
            // _plotType must be set before InitializeValues, because IsAggregationAllowed reads
            // the field rather than the argument.
            _allFields = allFields;
            _plotType = plotType;
            InitializeValues(plotType);

            // InitializeValues has already run, so _readOnlyCollection is final here. When it is
            // true, or either field array is null or empty, the editor gets
            // CollectionEditorAction.None; otherwise it gets All.
            var addRemoveEnabled = _readOnlyCollection || dataSetFields == null || dataSetFields.Length == 0 || allFields == null || !allFields.Any();
            var collectionEditorAction = addRemoveEnabled ? CollectionEditorAction.None : CollectionEditorAction.All;

            Values = new CollectionItemsViewModel<TValue>(collectionEditorAction,_values);
            // New rows made in the editor come from CreateValue, which picks its defaults from the
            // current plot type.
            Values.CreateItem = CreateValue;
        }

        /// <summary>
        /// Gets all available fields.
        /// </summary>
        /// <returns>All available fields.</returns>
        public ISchemaField[] GetAllFields()
        {
            return _allFields;
        }

        /// <summary>
        /// Returns true when aggregation should be available.
        /// </summary>
        /// <returns>A value indicating when aggregation should be available.</returns>
        private bool IsAggregationAllowed()
        {
            // Point-style plots (Bubble, RadarBubble, RadarScatter, Scatter) map raw field values
            // to positions, so their rows are built with aggregation turned off.
            return _plotType != DvChartTemplateType.Bubble
                && _plotType != DvChartTemplateType.RadarBubble
                && _plotType != DvChartTemplateType.RadarScatter
                && _plotType != DvChartTemplateType.Scatter;
        }
        #endregion

        #region Private methods

        private TValue CreateValue()
        {
            var provider = new CommonDefaultValuesProvider(Fields);

            if (typeof(TValue) == typeof(ChartSimpleValueViewModel))
            {
                // New simple rows get a null caption and the first default field for the plot
                // type, or null when there are no fields.
                return new ChartSimpleValueViewModel(null, provider.GetFields(_plotType).FirstOrDefault(), GetValues, _plotType, IsAggregationAllowed()) as TValue;
            }
            if (typeof(TValue) == typeof(ChartStartEndValueViewModel))
            {
                var fields = provider.GetFields(_plotType);
                // With fields [A, B, C] the row spans A to B; with only [A] it spans A to A.
                return new ChartStartEndValueViewModel(null, fields.FirstOrDefault(), fields.Count() >= 2 ? fields.ElementAtOrDefault(1) : fields.FirstOrDefault(), GetValues) as TValue;
            }
            // Only the two concrete row types are built; any other TValue fails here when the
            // editor asks for a new row.
            throw new NotSupportedException($"{typeof(TValue)} type is not supported.");
        }

        private List<ChartValueBaseViewModel> GetValues()
        {
            // A fresh copy on each call, so a row that enumerates its siblings does not hold the
            // live list.
            return _values.Cast<ChartValueBaseViewModel>().ToList();
        }

        /// <summary>
        /// One settings model per row, in row order, produced lazily.
        /// </summary>
        public IEnumerable<ChartValueBaseModel> CreateValueSettings()
        {
            foreach (TValue value in _values)
            {
                yield return ((ChartValueBaseViewModel)value).CreateValueSettings();
            }
        }

        /// <summary>
        /// Clamps the index into range, so with two fields an index of 2 gives the second field
        /// instead of throwing.
        /// </summary>
        private ISchemaField GetFieldByIndex(int index, ISchemaField[] fields)
        {
            if (index < 0)
                return fields.FirstOrDefault();

            if (index > fields.Count() - 1)
                return fields.LastOrDefault();

            return fields.ElementAtOrDefault(index);
        }


        /// <summary>
        /// Adds nothing when the field list is null or empty, so a fixed layout may end up with
        /// fewer rows than captions.
        /// </summary>
        private void AddSimpleValue(string caption, ISchemaField[] fields, bool aggregationAllowed, int index, bool isReadOnlyCaption = false)
        {
            if (fields == null || !fields.Any())
            {
                return;
            }

            var field = GetFieldByIndex(index, fields);

            if (field == null)
            {
                return;
            }

            // Only meaningful for simple rows; when TValue is the start/end type the cast yields
            // null and a null entry is added.
            _values.Add(new ChartSimpleValueViewModel(caption, field, GetValues, _plotType, aggregationAllowed, isReadOnlyCaption) as TValue);
        }


        private void InitializeValues(DvChartTemplateType plotType)
        {
            // Rebuilt from scratch; any plot type not listed below leaves the list empty and the
            // collection editable.
            _values = new List<TValue>();
            var isAggregationAllowed = IsAggregationAllowed();
            switch (plotType)
            {
                case DvChartTemplateType.Bubble:
                    // For Bubble with numeric fields [P, Q], X gets P, Y gets Q, and Size is
                    // clamped to Q, so two rows share a field.
                    var bubbleFields = new CommonDefaultValuesProvider(Fields).GetFields(_plotType);
                    AddSimpleValue(ChartData.X, bubbleFields, isAggregationAllowed, 0, true);
                    AddSimpleValue(ChartData.Y, bubbleFields, isAggregationAllowed, 1, true);
                    AddSimpleValue(ChartData.Size, bubbleFields, isAggregationAllowed, 2, true);
                    _readOnlyCollection = true;
                    break;
                case DvChartTemplateType.RadarBubble:
                    var radarBubbleFields = new CommonDefaultValuesProvider(Fields).GetFields(_plotType);
                    AddSimpleValue(DataBindingWizardResources.Value, radarBubbleFields, isAggregationAllowed, 0);
                    AddSimpleValue(DataBindingWizardResources.BubbleSize, radarBubbleFields, isAggregationAllowed, 1);
                    _readOnlyCollection = true;
                    break;
                case DvChartTemplateType.Scatter:
                    var scatterFields = new CommonDefaultValuesProvider(Fields).GetFields(_plotType);
                    AddSimpleValue(ChartData.X, scatterFields, isAggregationAllowed, 0, true);
                    AddSimpleValue(ChartData.Y, scatterFields, isAggregationAllowed, 1, true);
                    _readOnlyCollection = true;
                    break;
                case DvChartTemplateType.RadarScatter:
                    var radarScatterFields = new CommonDefaultValuesProvider(Fields).GetFields(_plotType);
                    AddSimpleValue(DataBindingWizardResources.Value, radarScatterFields, isAggregationAllowed, 0);
                    _readOnlyCollection = true;
                    break;
                // Gantt and the financial layouts draw from every dataset field, with no numeric
                // filter.
                case DvChartTemplateType.Gantt:
                    AddSimpleValue(DataBindingWizardResources.GanttStartValueCaption, Fields, isAggregationAllowed, 0, true);
                    AddSimpleValue(DataBindingWizardResources.GanttEndValueCaption, Fields, isAggregationAllowed, 1, true);
                    _readOnlyCollection = true;
                    break;
                case DvChartTemplateType.Candlestick:
                case DvChartTemplateType.HighLowOpenClose:
                    AddSimpleValue(ChartData.High, Fields, isAggregationAllowed, 0, true);
                    AddSimpleValue(ChartData.Low, Fields, isAggregationAllowed, 1, true);
                    AddSimpleValue(ChartData.Open, Fields, isAggregationAllowed, 2, true);
                    AddSimpleValue(ChartData.Close, Fields, isAggregationAllowed, 3, true);
                    _readOnlyCollection = true;
                    break;
                case DvChartTemplateType.HighLowClose:
                    AddSimpleValue(ChartData.High, Fields, isAggregationAllowed, 0, true);
                    AddSimpleValue(ChartData.Low, Fields, isAggregationAllowed, 1, true);
                    AddSimpleValue(ChartData.Close, Fields, isAggregationAllowed, 2, true);
                    _readOnlyCollection = true;
                    break;
            }
        }
        #endregion

        #region TryGetFirstNotUniqueValueCaption

        /// <summary>
        /// Returns the first caption that occurs more than once, in order of first appearance, or
        /// null when every caption is unique.
        /// </summary>
        internal override string TryGetFirstNotUniqueValueCaption()
        {
            var notUniqueValueCaptions = _values.GroupBy(x => x.Caption)
                .FirstOrDefault(x => x.Count() > 1);

            return notUniqueValueCaptions?.Key;
        }
        #endregion


        #region IValidatable interface

        /// <summary>
        /// Stops at the first row that reports an error, marks this model invalid and selects that
        /// row, so later rows are not checked.
        /// </summary>
        ValidationResult IValidatable.Validate()
        {
            foreach (TValue item in _values)
            {
                var validatable = item as IValidatable;
                if (validatable != null)
                {
                    var result = validatable.Validate();
                    if (result.ErrorCode != ValidationErrorCode.None)
                    {
                        IsValid = false;
                        // Selection changes only when a different row failed, which avoids setting
                        // the same selection again.
                        if (Values.SelectedItem != item)
                            Values.SelectedItem = item;
                        return result;
                    }
                }
            }

            IsValid = true;
            return ValidationResult.Valid;
        }

        #endregion
    }
}
