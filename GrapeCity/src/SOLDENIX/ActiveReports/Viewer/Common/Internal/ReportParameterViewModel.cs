/*
 * Exposes one report parameter to a viewer. The class reads type, prompt and flags straight from
 * the wrapped Parameter and keeps two observable lists: the sorted valid values offered for
 * choice, and the selected values. The selected values are a SortableParameterValues bound to the
 * parameter's own Values collection, so adding or removing through that list writes back to the
 * parameter. Each such change raises CollectionChanged, which the owner turns into SelectAll,
 * Values and validation-state updates. Setting Value, toggling SelectAll or refreshing a dependant
 * parameter rebuilds the lists as needed and re-reads State and ExtendedInfo from the parameter's
 * validation result.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using GrapeCity.Viewer.Common.Model;
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using Resources = GrapeCity.ActiveReports.Viewer.Common.Properties.Resources;

	internal sealed class ReportParameterViewModel : ActiveModel, IReportParameter, INotifyPropertyChanged
	{
		/// <summary>
		/// The wrapped parameter. UpdateDependentProperties matches view models by reference to it,
		/// and its Values collection is the one the selected list edits.
		/// </summary>
		private readonly GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter _parameter;
		/// <summary>
		/// Valid values after sorting by the parameter's order settings. Only
		/// ResetValidAndAvailableValues recomputes it, so UpdateCollections compares against this
		/// cached copy.
		/// </summary>
		private GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection _validValues;
		/// <summary>
		/// Wraps _validValues in order, and each item's Index is its position there. The selected
		/// list reuses these indexes to keep selections in offered order.
		/// </summary>
		private ReportParameterViewModel.SortableParameterValues _availableValues;
		/// <summary>
		/// Selected values. InitValuesCollection replaces the whole list and hooks its
		/// CollectionChanged handler to each new instance.
		/// </summary>
		private ReportParameterViewModel.SortableParameterValues _values;
		/// <summary>
		/// Set from the parameter's values in the constructor and by the SelectAll setter; any edit
		/// to the selected list clears it.
		/// </summary>
		private bool _selectAll;
		private ErrorState _state = ErrorState.ExpectValue;
		private string _extendedInfo = string.Empty;
		/// <summary>
		/// ResetValidAndAvailableValues must run before InitValuesCollection, because the selected
		/// list looks up indexes in _availableValues. With defaults enabled, an empty multi-value
		/// parameter receives its matching default values here.
		/// </summary>
		public ReportParameterViewModel(GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter parameter)
		{
			this._parameter = parameter;
			this.ResetValidAndAvailableValues();
			this.InitValuesCollection(true);
			this.UpdateState();
			// With no SelectAllValue defined, SelectAll starts false even if every valid value is
			// selected.
			if (this._parameter.SelectAllValue != null)
			{
				this._selectAll = parameter.Values.Contains(this._parameter.SelectAllValue);
			}
		}
		public string Name
		{
			get
			{
				return this._parameter.Name;
			}
		}
		public ReportParameterType ParameterType
		{
			get
			{
				return ReportParameterViewModel.ConvertDataType(this._parameter.DataType);
			}
		}
		public string Prompt
		{
			get
			{
				return this._parameter.Prompt;
			}
		}
		public bool Nullable
		{
			get
			{
				// Multi-value parameters never report nullable, whatever the parameter itself
				// says.
				return this._parameter.Nullable && !this._parameter.MultiValue;
			}
		}
		public bool MultiLine
		{
			get
			{
				return this._parameter.Multiline;
			}
		}
		public bool DateOnly
		{
			get
			{
				return this._parameter.DateOnly;
			}
		}
		public string DisplayFormat
		{
			get
			{
				return this._parameter.DisplayFormat;
			}
		}
		public bool MultiValue
		{
			get
			{
				return this._parameter.MultiValue;
			}
		}
		public bool DefinesValidValues
		{
			get
			{
				return this._parameter.DefinesValidValues;
			}
		}
		public bool AllowEmpty
		{
			get
			{
				return this._parameter.AllowBlank;
			}
		}
		public object Value
		{
			get
			{
				return this._parameter.CurrentValue;
			}
			set
			{
				// Skipping equal values avoids rebuilding both lists and raising Value when a
				// binding writes the same value back.
				if (object.Equals(this._parameter.CurrentValue, value))
				{
					return;
				}
				this._parameter.CurrentValue = value;
				// State is refreshed before the lists, so handlers of the later change
				// notifications see the new validation result.
				this.UpdateState();
				this.UpdateCollections(true);
				this.RaisePropertyChanged<object>(() => this.Value);
			}
		}
		public IList<IReportParameterValue> AvailableValues
		{
			get
			{
				return this._availableValues;
			}
		}
		public IList<IReportParameterValue> Values
		{
			get
			{
				return this._values;
			}
		}
		public ErrorState State
		{
			get
			{
				return this._state;
			}
			private set
			{
				this.SetProperty<ErrorState>(() => this.State, ref this._state, value);
			}
		}
		public IList<IReportParameter> DependantParameters
		{
			get
			{
				// Each read builds new wrapper objects, so they are separate from any view models
				// the caller already holds and carry their own lists.
				return (from param in this._parameter.DependentParameters.Cast<object>()
				select new ReportParameterViewModel((GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter)param)).Cast<IReportParameter>().ToArray<IReportParameter>();
			}
		}
		public string ExtendedInfo
		{
			get
			{
				// Reading refreshes State and ExtendedInfo from the parameter first, so the text
				// reflects the latest validation even if no change was announced.
				this.UpdateState();
				return this._extendedInfo;
			}
			private set
			{
				this.SetProperty<string>(() => this.ExtendedInfo, ref this._extendedInfo, value);
			}
		}
		public object SelectAllValue => this._parameter.SelectAllValue;
		public bool SelectAll
		{
			get
			{
				return this._selectAll;
			}
			set
			{
				// The parameter's values are cleared in both directions, so deselecting leaves
				// them empty.
				this._parameter.Values.Clear();
				if (value)
				{
					GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue[] value2;
					// A defined SelectAllValue stands for the whole set as a single entry.
					// Otherwise every valid value is added in the parameter's ValidValues order,
					// not the sorted order.
					if (this._parameter.SelectAllValue != null)
					{
						value2 = new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue[]
						{
							this._parameter.SelectAllValue
						};
					}
					else
					{
						value2 = (from GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue x in this._parameter.ValidValues
						select x).ToArray<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue>();
					}
					this._parameter.Values.AddRange(value2);
				}
				this.SetProperty<bool>(() => this.SelectAll, ref this._selectAll, value);
				this.UpdateState();
				// useDefault follows the new flag, so after deselecting the rebuilt selected list
				// does not fall back to defaults and stays empty.
				this.UpdateCollections(value);
			}
		}
		private void UpdateState()
		{
			// The parameter's error message is the fallback text; the validation errors listed
			// below replace it with fixed resource text.
			this.State = ReportParameterViewModel.ConvertState(this._parameter.State);
			this.ExtendedInfo = this._parameter.ErrorMessage;
			// Any other validation state keeps the parameter's own message.
			switch (this._parameter.ValidationState)
			{
			case ParameterValidationError.NullValueAssignedToNonNullableParameter:
			case ParameterValidationError.BlankValueAssignedToNonBlankParameter:
			case ParameterValidationError.ParameterValueIsNotValid:
				this.ExtendedInfo = Resources.ValidationError_ValueRequired;
				return;
			case ParameterValidationError.InvalidDataTypeForParameter:
				this.ExtendedInfo = Resources.ValidationError_InvalidDataType;
				return;
			case ParameterValidationError.ParameterNotValidated:
				this.ExtendedInfo = Resources.ValidationError_NotValidated;
				return;
			default:
				return;
			}
		}
		private void UpdateCollections(bool useDefault)
		{
			// Equality is by count and then position, comparing each item's ParameterValue, so the
			// same values in a different order count as changed.
			if (!this._availableValues.Equals(this._validValues))
			{
				this._availableValues = new ReportParameterViewModel.SortableParameterValues(this._validValues);
				this.RaisePropertyChanged<IList<IReportParameterValue>>(() => this.AvailableValues);
			}
			// Rebuilds the selected list only when it no longer mirrors the parameter's Values
			// position by position, for example after SelectAll replaced them.
			if (!this._values.Equals(this._parameter.Values))
			{
				this.InitValuesCollection(useDefault);
				this.RaisePropertyChanged<IList<IReportParameterValue>>(() => this.Values);
			}
		}
		private void ResetValidAndAvailableValues()
		{
			// IfThenElse chooses the ordering from OrderByDirection: ascending when it is Asc,
			// descending otherwise. Each branch is given OrderByCondition plus label and value key
			// selectors. The available list is then recreated so its indexes match the new order.
			this._validValues = CollectionExtensions2.IfThenElse(this._parameter.ValidValues, () => this._parameter.OrderByDirection == GrapeCity.ActiveReports.PageReportModel.OrderByDirection.Asc, (ParameterValueCollection e) => CollectionExtensions2.OrderBy(e, this._parameter.OrderByCondition, (ParameterValue x) => x.Label, (ParameterValue x) => x.Value), (ParameterValueCollection e) => CollectionExtensions2.OrderByDescending(e, this._parameter.OrderByCondition, (ParameterValue x) => x.Label, (ParameterValue x) => x.Value));
			this._availableValues = new ReportParameterViewModel.SortableParameterValues(this._validValues);
		}
		internal void UpdateDependentProperties(IEnumerable<IReportParameter> parameters)
		{
			// A parameter without dependants has nothing to refresh.
			if (this._parameter.DependentParameters == null || this._parameter.DependentParameters.Count == 0)
			{
				return;
			}
			// Every element of parameters is cast, so each must be a ReportParameterViewModel.
			// Matching is by reference to the same underlying Parameter, so every wrapper of a
			// dependant in the list is refreshed.
			using (IEnumerator<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter> enumerator = Enumerable.Cast<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter>(this._parameter.DependentParameters).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GrapeCity.ActiveReports.Core.Rendering.ReportParameters.Parameter dependentParameter = enumerator.Current;
					foreach (ReportParameterViewModel current in from p in Enumerable.Cast<ReportParameterViewModel>(parameters)
					where object.ReferenceEquals(p._parameter, dependentParameter)
					select p)
					{
						// The reset rebuilds _availableValues from the new sorted values, so
						// UpdateCollections then finds them equal and raises nothing for it. The
						// explicit AvailableValues notification below covers that case.
						current.ResetValidAndAvailableValues();
						current.UpdateCollections(true);
						current.UpdateState();
						current.RaisePropertyChanged<object>(() => current.Value);
						current.RaisePropertyChanged<IList<IReportParameterValue>>(() => current.AvailableValues);
					}
				}
			}
		}
		private void InitValuesCollection(bool useDefault)
		{
			// Passing _availableValues gives each selected item the index of its match in the
			// offered list. Without defaults an empty collection is passed, so nothing is filled
			// in.
			this._values = new ReportParameterViewModel.SortableParameterValues(this._parameter.Values, useDefault ? this._parameter.DefaultValues : new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection(), this._parameter.MultiValue, this._availableValues);
			this._values.CollectionChanged += delegate(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
			{
				// Any edit to the selected list ends select-all.
				this._selectAll = false;
				// When the parameter holds more values than the list shows, the SelectAllValue
				// entry, if present, is removed from the parameter's values.
				if (this._values.Count < this._parameter.Values.Count)
				{
					if (this._parameter.Values.Contains(this._parameter.SelectAllValue))
					{
						this._parameter.Values.Remove(this._parameter.SelectAllValue);
					}
				}
				this.RaisePropertyChanged<bool>(() => this.SelectAll);
				this.RaisePropertyChanged<IList<IReportParameterValue>>(() => this.Values);
				this.UpdateState();
			};
		}
		/// <summary>
		/// MissingValidValue and any unlisted state both become ExpectValue.
		/// </summary>
		private static ErrorState ConvertState(ParameterState state)
		{
			switch (state)
			{
			case ParameterState.HasValidValue:
				return ErrorState.Ok;
			case ParameterState.HasOutstandingDependencies:
				return ErrorState.HasOutstandingDependencies;
			case ParameterState.DynamicValuesUnavailable:
				return ErrorState.DynamicValuesUnavailable;
			case ParameterState.MissingValidValue:
				return ErrorState.ExpectValue;
			default:
				return ErrorState.ExpectValue;
			}
		}
		private static ReportParameterType ConvertDataType(GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterType type)
		{
			switch (type)
			{
			case GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterType.Boolean:
				return ReportParameterType.Bool;
			case GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterType.String:
				return ReportParameterType.String;
			case GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterType.Integer:
				return ReportParameterType.Int;
			case GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterType.Float:
				return ReportParameterType.Float;
			case GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterType.DateTime:
				return ReportParameterType.DateTime;
			default:
				// Parameter types without a viewer counterpart throw instead of being mapped.
				throw new System.ArgumentOutOfRangeException("Unknown DDR datatype: " + type.ToString());
			}
		}
		/// <summary>
		/// Observable list bound to a ParameterValueCollection. Its items are ParameterValueItem
		/// wrappers carrying an ordering index, and inserts and removals are mirrored into the
		/// bound collection before CollectionChanged is raised.
		/// </summary>
		internal sealed class SortableParameterValues : System.Collections.ObjectModel.Collection<IReportParameterValue>, INotifyCollectionChanged
		{
			/// <summary>
			/// Snapshot of the bound collection after the last change; RemoveItem only acts on
			/// values present here.
			/// </summary>
			private GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue[] _oldValues;
			/// <summary>
			/// Starts as a private scratch collection and is switched to the caller's collection
			/// partway through construction. Which collection receives mirrored inserts depends on
			/// that point.
			/// </summary>
			private readonly GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection _values;
			/// <summary>
			/// Set only at the end of multi-value construction, so the constructor's own inserts
			/// append instead of re-sorting. Single-value lists never sort.
			/// </summary>
			private readonly bool _turnOnSorting;
			public event NotifyCollectionChangedEventHandler CollectionChanged;
			public SortableParameterValues(GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection values) : this(values, new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection(), true)
			{
			}
			public SortableParameterValues(GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection values, GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection defaults, bool isMultiValue) : this(values, defaults, isMultiValue, null)
			{
			}
			/// <summary>
			/// Builds the items from values, falling back to defaults when values yields nothing.
			/// When availableValues is given, it limits multi-value items to those with a matching
			/// value and supplies their indexes.
			/// </summary>
			public SortableParameterValues(GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection values, GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection defaults, bool isMultiValue, IList<IReportParameterValue> availableValues)
			{
				// Inserts made before _values is reassigned land here and are discarded, so the
				// caller's collection is not changed by them.
				this._values = new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection();
				int index = 0;
				if (isMultiValue)
				{
					if (availableValues == null)
					{
						foreach (GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue current in from GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue pv in values
						select pv)
						{
							// Without an available list, indexes are simply 0, 1, 2 in source
							// order.
							this.Add(new ReportParameterViewModel.ParameterValueItem(current, index++));
						}
					}
					else
					{
						// Each available entry is removed once matched, so a repeated value yields
						// at most one item per matching offered entry. Values with no match are
						// left out of the list.
						List<IReportParameterValue> list = new List<IReportParameterValue>(availableValues);
						using (IEnumerator<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue> enumerator2 = Enumerable.Cast<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue>(values).GetEnumerator())
						{
							while (enumerator2.MoveNext())
							{
								GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue value = enumerator2.Current;
								// Example: available A(0), B(1), C(2) with values C, A gives item
								// C with index 2, then A with index 0.
								IReportParameterValue reportParameterValue = Enumerable.FirstOrDefault<IReportParameterValue>(list, (IReportParameterValue v) => v.Value.Equals(value.Value));
								if (reportParameterValue != null)
								{
									this.Add(new ReportParameterViewModel.ParameterValueItem(value, reportParameterValue.Index));
									list.Remove(reportParameterValue);
								}
							}
						}
					}
					// From here on, inserts mirror into the caller's collection.
					this._values = values;
					// Defaults apply only when the source collection is empty.
					bool useDefaults = values.Count == 0;
					// These default inserts come after the switch to the caller's collection, so
					// each default is also appended to it as a copy. With an available list, only
					// defaults matching an offered value are added, at that value's index.
					if (useDefaults && availableValues == null)
					{
						foreach (GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue current2 in from GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue pv in defaults
						where !this._values.Contains(pv)
						select pv)
						{
							this.Add(new ReportParameterViewModel.ParameterValueItem(current2, index++));
						}
					}
					else if (useDefaults)
					{
						using (IEnumerator<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue> enumerator4 = (from GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue pv in defaults
						where !this._values.Contains(pv)
						select pv).GetEnumerator())
						{
							while (enumerator4.MoveNext())
							{
								GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue current3 = enumerator4.Current;
								IReportParameterValue reportParameterValue2 = Enumerable.FirstOrDefault<IReportParameterValue>(availableValues, (IReportParameterValue v) => object.Equals(v.Value, current3.Value));
								if (reportParameterValue2 != null)
								{
									this.Add(new ReportParameterViewModel.ParameterValueItem(current3, reportParameterValue2.Index));
								}
							}
						}
					}
					this._turnOnSorting = true;
				}
				else
				{
					// In a single-value list, the first value, or failing that the first default,
					// becomes the only item, and null collections count as empty. This insert
					// precedes the switch below, so a chosen default is not written into the
					// caller's collection.
					GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue parameterValue = Enumerable.FirstOrDefault<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue>(Enumerable.Cast<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue>(values ?? new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection())) ?? Enumerable.FirstOrDefault<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue>(Enumerable.Cast<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue>(defaults ?? new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection()));
					GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue parameterValue2 = parameterValue;
					if (parameterValue2 != null)
					{
						this.Add(new ReportParameterViewModel.ParameterValueItem(parameterValue2, index));
					}
					this._values = values;
				}
				// The snapshot is taken last so the first RemoveItem can find values added by the
				// constructor.
				this.SetOldValues();
			}
			/// <summary>
			/// Any item that is not a ParameterValueItem makes the lists unequal.
			/// </summary>
			public bool Equals(GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValueCollection collection)
			{
				if (base.Count != collection.Count)
				{
					return false;
				}
				for (int i = 0; i < base.Count; i++)
				{
					ReportParameterViewModel.ParameterValueItem item = base[i] as ReportParameterViewModel.ParameterValueItem;
					if (item == null || !item.ParameterValue.Equals(collection[i]))
					{
						return false;
					}
				}
				return true;
			}
			/// <summary>
			/// Clearing also empties the bound collection. The snapshot stays null until the next
			/// InsertItem takes a new one, and that is the only way items return.
			/// </summary>
			protected override void ClearItems()
			{
				base.ClearItems();
				this._values.Clear();
				this._oldValues = null;
				this.RaiseCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
			}
			/// <summary>
			/// With sorting on, the bound collection is rebuilt from all items ordered by Index, as
			/// fresh ParameterValue copies, while this list keeps insertion order. For example,
			/// items C(2) and A(0) plus a new B(1) give A, B, C.
			/// </summary>
			protected override void InsertItem(int index, IReportParameterValue item)
			{
				base.InsertItem(index, item);
				if (this._turnOnSorting)
				{
					List<IReportParameterValue> list = new List<IReportParameterValue>(this);
					list.Sort((IReportParameterValue x, IReportParameterValue y) => x.Index - y.Index);
					this._values.Clear();
					this._values.AddRange((from x in list
					select new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue
					{
						Label = x.Label,
						Value = x.Value
					}).ToArray<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue>());
				}
				else
				{
					// Without sorting, the new value is appended whatever the insert index.
					this._values.Add(new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue
					{
						Label = item.Label,
						Value = item.Value
					});
				}
				this.RaiseCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, new IReportParameterValue[]
				{
					item
				}, index));
				this.SetOldValues();
			}
			protected override void RemoveItem(int index)
			{
				// Only ParameterValueItem entries can be removed.
				ReportParameterViewModel.ParameterValueItem item = base[index] as ReportParameterViewModel.ParameterValueItem;
				if (item == null)
				{
					throw new System.NotSupportedException();
				}
				GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue parameterValue = item.ParameterValue;
				// A value not in the snapshot is not removed from the list at all; only the
				// snapshot is refreshed.
				if (Enumerable.Contains<GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue>(this._oldValues, parameterValue))
				{
					base.RemoveItem(index);
					// CollectionChanged is raised only when the value was also found in the bound
					// collection.
					if (this._values.Contains(parameterValue))
					{
						this._values.Remove(parameterValue);
						this.RaiseCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, new ReportParameterViewModel.ParameterValueItem[]
						{
							item
						}, index));
					}
				}
				this.SetOldValues();
			}
			/// <summary>
			/// Replacing an item in place is not supported.
			/// </summary>
			protected override void SetItem(int index, IReportParameterValue item)
			{
				throw new System.NotSupportedException("RdlxReportParameterValueCollection.SetItem");
			}
			private void RaiseCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
			{
				NotifyCollectionChangedEventHandler handler = this.CollectionChanged;
				if (handler != null)
				{
					handler(this, args);
				}
			}
			/// <summary>
			/// Copies the bound collection into a new array, so later edits to the collection don't
			/// alter the snapshot.
			/// </summary>
			private void SetOldValues()
			{
				this._oldValues = new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue[this._values.Count];
				this._values.CopyTo(this._oldValues, 0);
			}
		}
		/// <summary>
		/// Pairs a ParameterValue with its position in the offered list; Label and Value read
		/// through to it.
		/// </summary>
		internal sealed class ParameterValueItem : IReportParameterValue
		{
			public ParameterValueItem(GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue parameterValue)
			{
				if (parameterValue == null)
				{
					throw new System.ArgumentNullException("parameterValue");
				}
				this.ParameterValue = parameterValue;
				this.Index = 0;
			}
			public ParameterValueItem(GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue parameterValue, int index)
			{
				if (parameterValue == null)
				{
					throw new System.ArgumentNullException("parameterValue");
				}
				this.ParameterValue = parameterValue;
				this.Index = index;
			}
			public GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterValue ParameterValue
			{
				get;
				private set;
			}
			public int Index
			{
				get;
				private set;
			}
			public string Label
			{
				get
				{
					return this.ParameterValue.Label;
				}
			}
			public object Value
			{
				get
				{
					return this.ParameterValue.Value;
				}
			}
			/// <summary>
			/// Two items are equal only with equal values and the same index. The hash uses the
			/// value alone, which stays consistent because equal items share equal values.
			/// </summary>
			public override bool Equals(object obj)
			{
				ReportParameterViewModel.ParameterValueItem other = obj as ReportParameterViewModel.ParameterValueItem;
				return other != null && this.ParameterValue.Equals(other.ParameterValue) && this.Index == other.Index;
			}
			public override int GetHashCode()
			{
				return this.ParameterValue.GetHashCode();
			}
		}
	}
}
