/*
 * Builds and holds the editable list of chart value bindings for a chart wizard, chosen by plot
 * type. ChartViewModelFactory picks which fields are offered and which value item type is used.
 * ChartValuesViewModel then seeds a fixed set of slots for the plot types that need one and wraps
 * the list in a CollectionEditor2. The same list backs the editor, the GetValues callback handed
 * to every item, validation, duplicate-caption checks and CreateValueSettings, so items added or
 * removed through the editor are seen by all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ChartViewModelFactory
	{
		/// <summary>
		/// Chooses the offered fields by plot type, while the full field array is always passed as
		/// allFields. The result is cast with as, so it is null when the built view model is not a
		/// TViewModel.
		/// </summary>
		public static TViewModel Create<TViewModel>(ISchemaField[] fields, DvChartTemplateType plotType)
			where TViewModel : ChartViewModelBase
		{
			switch (plotType)
			{
				case DvChartTemplateType.Gantt:
					{
						// Gantt offers only what DateFieldFilter returns. When that is empty,
						// every field is offered instead so the slots still get fields.
						var arguments = new DateFieldFilter(fields).GetFields(plotType);
						if (!arguments.Any())
							arguments = fields;
						return new ChartValuesViewModel<ChartFieldValue>(arguments, plotType, fields) as TViewModel;
					}

				case DvChartTemplateType.Pyramid:
				case DvChartTemplateType.Funnel:
				case DvChartTemplateType.FunnelStacked:
					{
						// Same fallback as for Gantt, using the NumericFieldFilter result.
						var arguments = new NumericFieldFilter(fields).GetFields(plotType);
						if (!arguments.Any())
							arguments = fields;
						return new ChartValuesViewModel<ChartFieldValue>(arguments, plotType, fields) as TViewModel;
					}
				case DvChartTemplateType.RangeBar:
				case DvChartTemplateType.RangeColumn:
				case DvChartTemplateType.RangeArea:
					// Range plots use ChartRangeValue items, which bind two fields each.
					return new ChartValuesViewModel<ChartRangeValue>(fields, plotType, fields) as TViewModel;
				default:
					return new ChartValuesViewModel<ChartFieldValue>(fields, plotType, fields) as TViewModel;
			}
		}
	}

	internal abstract class ChartViewModelBase : ActiveModel
	{
		public ISchemaField[] Fields { get; }

		public ChartViewModelBase(ISchemaField[] fields)
		{
			Fields = fields;
		}

		public abstract int CountSelectedValues { get; }
		internal abstract string TryGetFirstNotUniqueValueCaption();
	}

	internal class ChartValuesViewModel<T> : ChartViewModelBase, IValidatable
		where T : ChartValueBase
	{
		#region Private Members

		/// <summary>
		/// Shared list of value items. It is the backing collection of Values and is read by
		/// GetValues, so it must exist before Values is built.
		/// </summary>
		private List<T> _toolbarModels;
		/// <summary>
		/// Set by InitializeArguments for plot types with fixed slots; true makes the editor allow
		/// no add or remove actions.
		/// </summary>
		private bool _readOnly;
		private DvChartTemplateType _plotType;
		private ISchemaField[] _allFields;

		#endregion

		public bool IsValid { get; set; } = true;

		#region Public Members

		public CollectionEditor2<T> Values { get; }

		/// <summary>
		/// Zero when the list was never created.
		/// </summary>
		public override int CountSelectedValues => _toolbarModels?.Count ?? 0;

		public IEnumerable<ISchemaField> GetSelectedFields()
		{
			foreach (var argument in _toolbarModels)
			{
				if (argument == null)
					continue;
				foreach (var field in argument.GetSelectedFields())
					yield return field;
			}
		}

		#endregion

		#region Constructors

		public ChartValuesViewModel(ISchemaField[] availableSchemaFields, DvChartTemplateType plotType, ISchemaField[] allFields)
			: base(availableSchemaFields)
		{
			_allFields = allFields;
			_plotType = plotType;
			// Must run before Values is created, because it fills _toolbarModels and sets
			// _readOnly, and both are read on the next line.
			InitializeArguments(plotType);
			Values = new CollectionEditor2<T>(_readOnly ? CollectionEditorAction.None : CollectionEditorAction.All, _toolbarModels);
			// Items added through the editor come from CreateArgument.
			Values.CreateItem = CreateArgument;
		}

		#endregion

		#region Methods

		public ISchemaField[] GetAllFields() => _allFields;

		/// <summary>
		/// False only for Bubble, RadarBubble, RadarScatter and Scatter; this flag is passed to
		/// every ChartFieldValue this class creates.
		/// </summary>
		private bool IsAggregationAllowed() =>
			!(_plotType is DvChartTemplateType.Bubble or DvChartTemplateType.RadarBubble or
				DvChartTemplateType.RadarScatter or DvChartTemplateType.Scatter);

		/// <summary>
		/// Builds a new item with no caption, bound to the first field FallbackFieldFilter returns,
		/// or to null when it returns none.
		/// </summary>
		private T CreateArgument()
		{
			var availableFieldsFilter = new FallbackFieldFilter(Fields);
			if ((typeof(T) == typeof(ChartFieldValue)))
			{
				return new ChartFieldValue(null, availableFieldsFilter.GetFields(_plotType).FirstOrDefault(), GetValues, _plotType, IsAggregationAllowed()) as T;
			}
			else if (typeof(T) == typeof(ChartRangeValue))
			{
				var availableFields = availableFieldsFilter.GetFields(_plotType);
				var field = availableFields.FirstOrDefault();
				// With two or more fields the second becomes the value field. With one field both
				// bindings use it, e.g. fields [Start] gives Start for both.
				var valueField = availableFields.Count() >= 2 ? availableFields.ElementAtOrDefault(1) : availableFields.FirstOrDefault();
				return new ChartRangeValue(null, field, valueField, GetValues) as T;
			}

			// Reached for any other ChartValueBase subtype.
			throw new NotSupportedException($"{typeof(T)} type is not supported.");
		}

		/// <summary>
		/// Given to each item as a callback so it can see its siblings; each call returns a new
		/// list.
		/// </summary>
		private List<ChartValueBase> GetValues()
		{
			return _toolbarModels.Cast<ChartValueBase>().ToList();
		}

		public IEnumerable<ChartValueSettingsBase> CreateValueSettings()
		{
			foreach (var toolbarModel in _toolbarModels)
			{
				yield return toolbarModel.CreateValueSettings();
			}
		}

		/// <summary>
		/// Clamps the index into the array. With fields [A, B], index 2 returns B and index -1
		/// returns A, and an empty array returns null.
		/// </summary>
		private ISchemaField GetFieldByIndex(int index, ISchemaField[] fields)
		{
			if (index < 0)
				return fields.FirstOrDefault();
			if (index > fields.Count() - 1)
				return fields.LastOrDefault();
			return fields.ElementAtOrDefault(index);
		}

		private void InitializeArguments(DvChartTemplateType plotType)
		{
			_toolbarModels = new List<T>();
			bool isAggregationAllowed = IsAggregationAllowed();
			// Plot types not listed start with an empty, editable list. Scatter and bubble types
			// map their slots onto the FallbackFieldFilter result, while Gantt and the stock types
			// map onto Fields directly.
			switch (plotType)
			{
				case DvChartTemplateType.Bubble:
					{
						var arguments = new FallbackFieldFilter(Fields).GetFields(_plotType);
						_toolbarModels.Add(new ChartFieldValue(ChartDataSmartPanel.X, GetFieldByIndex(0, arguments), GetValues, _plotType, isAggregationAllowed, true) as T);
						_toolbarModels.Add(new ChartFieldValue(ChartDataSmartPanel.Y, GetFieldByIndex(1, arguments), GetValues, _plotType, isAggregationAllowed, true) as T);
						_toolbarModels.Add(new ChartFieldValue(ChartDataSmartPanel.Size, GetFieldByIndex(2, arguments), GetValues, _plotType, isAggregationAllowed, true) as T);
						_readOnly = true;
					}
					break;
				case DvChartTemplateType.RadarBubble:
					{
						var arguments = new FallbackFieldFilter(Fields).GetFields(_plotType);
						_toolbarModels.Add(new ChartFieldValue(DataBindingWizardResources.Value, GetFieldByIndex(0, arguments), GetValues, _plotType, isAggregationAllowed) as T);
						_toolbarModels.Add(new ChartFieldValue(DataBindingWizardResources.BubbleSize, GetFieldByIndex(1, arguments), GetValues, _plotType, isAggregationAllowed, true) as T);
						_readOnly = true;
					}
					break;
				case DvChartTemplateType.Scatter:
					{
						var arguments = new FallbackFieldFilter(Fields).GetFields(_plotType);
						_toolbarModels.Add(new ChartFieldValue(ChartDataSmartPanel.X, GetFieldByIndex(0, arguments), GetValues, _plotType, isAggregationAllowed, true) as T);
						_toolbarModels.Add(new ChartFieldValue(ChartDataSmartPanel.Y, GetFieldByIndex(1, arguments), GetValues, _plotType, isAggregationAllowed, true) as T);
						_readOnly = true;
					}
					break;
				case DvChartTemplateType.RadarScatter:
					{
						var arguments = new FallbackFieldFilter(Fields).GetFields(_plotType);
						_toolbarModels.Add(new ChartFieldValue(DataBindingWizardResources.Value, GetFieldByIndex(0, arguments), GetValues, _plotType, isAggregationAllowed) as T);
						_readOnly = true;
					}
					break;
				case DvChartTemplateType.Gantt:
					{
						// Fields here already holds what the factory chose for Gantt: the date
						// fields, or all fields.
						_toolbarModels.Add(new ChartFieldValue(DataBindingWizardResources.GanttStartValueCaption, GetFieldByIndex(0, Fields), GetValues, _plotType, isAggregationAllowed, true) as T);
						_toolbarModels.Add(new ChartFieldValue(DataBindingWizardResources.GanttEndValueCaption, GetFieldByIndex(1, Fields), GetValues, _plotType, isAggregationAllowed, true) as T);
						_readOnly = true;
					}
					break;
				case DvChartTemplateType.Candlestick:
				case DvChartTemplateType.HighLowOpenClose:
					{
						_toolbarModels.Add(new ChartFieldValue(ChartDataSmartPanel.High, GetFieldByIndex(0, Fields), GetValues, _plotType, isAggregationAllowed, true) as T);
						_toolbarModels.Add(new ChartFieldValue(ChartDataSmartPanel.Low, GetFieldByIndex(1, Fields), GetValues, _plotType, isAggregationAllowed, true) as T);
						_toolbarModels.Add(new ChartFieldValue(ChartDataSmartPanel.Open, GetFieldByIndex(2, Fields), GetValues, _plotType, isAggregationAllowed, true) as T);
						_toolbarModels.Add(new ChartFieldValue(ChartDataSmartPanel.Close, GetFieldByIndex(3, Fields), GetValues, _plotType, isAggregationAllowed, true) as T);
						_readOnly = true;
					}
					break;
				case DvChartTemplateType.HighLowClose:
					{
						_toolbarModels.Add(new ChartFieldValue(ChartDataSmartPanel.High, GetFieldByIndex(0, Fields), GetValues, _plotType, isAggregationAllowed, true) as T);
						_toolbarModels.Add(new ChartFieldValue(ChartDataSmartPanel.Low, GetFieldByIndex(1, Fields), GetValues, _plotType, isAggregationAllowed, true) as T);
						_toolbarModels.Add(new ChartFieldValue(ChartDataSmartPanel.Close, GetFieldByIndex(2, Fields), GetValues, _plotType, isAggregationAllowed, true) as T);
						_readOnly = true;
					}
					break;
			}
		}

		internal override string TryGetFirstNotUniqueValueCaption()
		{
			// Returns the first caption used by more than one item, e.g. captions High, Low, High
			// give High; returns null when all are distinct.
			var notUniqueGroup = _toolbarModels.GroupBy(g => g.Caption).FirstOrDefault(g => g.Count() > 1);
			return notUniqueGroup?.Key;
		}

		/// <summary>
		/// Stops at the first item with a nonzero ErrorCode, marks this model invalid, selects that
		/// item in the editor and returns its result. IsValid is reset to true only when every item
		/// passes.
		/// </summary>
		ValidationResult IValidatable.Validate()
		{
			ValidationResult result = default;
			foreach (var vm in _toolbarModels)
			{
				var validatable = (IValidatable)vm;
				if (validatable == null)
					continue;
				result = validatable.Validate();
				if (result.ErrorCode == 0)
					continue;
				IsValid = false;
				if (Values.SelectedItem != vm)
					Values.SelectedItem = vm;
				return result;
			}
			IsValid = true;
			return ValidationResult.Valid;
		}

		#endregion
	}
}
