/*
 * Adapts one report parameter for a viewer's parameter panel: it turns typed text into the
 * parameter's type, tracks null and error state and exposes selectable options. The
 * ParameterViewModel constructor subscribes to the parameter's State, Value, AvailableValues,
 * Values and SelectAll changes and re-raises the matching view-model notifications, rebuilding the
 * options when available values change. Each ParameterOptionViewModel stores no selection of its
 * own; its getter and setter delegates read and edit the parameter's Values list. The
 * _internalChange flag marks re-syncs made by UpdateInternal. ReportPaneViewModel builds
 * single-page and multi-page view models over one pane model and forwards its IsActive flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using GrapeCity.Viewer.Common.Model;
using DesignToolDetector = GrapeCity.Viewer.Common.DesignModeDetector;

namespace GrapeCity.Viewer.Common.ViewModel
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ParameterViewModel : ActiveModel
	{
		private readonly IReportParameter _param;
		private IList<ParameterOptionViewModel> _options;
		private VisualRepresentation _representation;
		private bool _isValueNull;
		private readonly IErrorHandler _consumer;
		/// <summary>
		/// When non-null this explicit error wins over the error derived from the parameter's
		/// State; setting it null falls back to the derived one.
		/// </summary>
		private ParameterViewModelErrorType? _errorType;
		/// <summary>
		/// True only while UpdateInternal runs: the Values listener then skips its per-option
		/// refresh, and the Value setter raises Value and StringValue itself.
		/// </summary>
		private bool _internalChange;
		/// <summary>
		/// Used only for Float parsing; with a culture using '.' as decimal separator, " (1.5e3) "
		/// parses to -1500 because parentheses mean negative.
		/// </summary>
		private const NumberStyles NumberStyle = NumberStyles.AllowLeadingWhite
			| NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign
			| NumberStyles.AllowParentheses | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent
			| NumberStyles.AllowCurrencySymbol;
		/// <summary>
		/// Created only for multi-value parameters; the Value listener touches it only in that
		/// case.
		/// </summary>
		private ParameterOptionViewModel _selectAllParameterOptionViewModel;

		public ParameterViewModel(IReportParameter param, ViewerModel model) : this(param, (IErrorHandler)model)
		{
			// Stores the model's delegate as is, so it stays null when no model is given; the
			// FlatEUD delegate instead reads the model lazily and yields false without one.
			IsRunningInsideVisualStudio = model?.IsRunningInsideVisualStudio;
			IsRunningInsideFlatEUD = () => model?.IsRunningInsideFlatEUD ?? false;
		}

		public ParameterViewModel(IReportParameter param, IErrorHandler consumer)
		{
			_param = param;
			_consumer = consumer;
			// Only nullable parameters can start in the null state.
			_isValueNull = Nullable && _param.Value == null;
			_representation = GetRepresentation(param);
			_options = CreateOptions(param);

			param.Listen(p => p.State, () =>
			{
				RaisePropertyChanged(() => Enabled);
				RaisePropertyChanged(() => ErrorType);
				RaisePropertyChanged(() => ExtendedInfo);
				// A state change can switch the control, e.g. HasOutstandingDependencies turns a
				// plain value into SelectOneFromMany.
				RepresentedWith = GetRepresentation(param);
				RaisePropertyChanged(() => RepresentedWith);
			});
			param.Listen(p => p.Value, () =>
			{
				RaisePropertyChanged(() => Value);
				RaisePropertyChanged(() => ValueEnabled);
				RaisePropertyChanged(() => StringValue);
				if (Nullable)
					SetProperty(() => IsValueNull, ref _isValueNull, param.Value == null);
				// Any value change clears the select-all tick; the option's setter returns early
				// when SelectAll is already false.
				if (param.MultiValue)
					_selectAllParameterOptionViewModel.Selected = false;
			});
			param.Listen(m => m.AvailableValues, () =>
			{
				// Replaces every option view model, so bindings must read Options again after the
				// notification.
				_options = CreateOptions(param);
				RaisePropertyChanged(() => Options);
			});
			param.Listen(p => p.Values, () =>
			{
				// Skipped during UpdateInternal, which sets each option's Selected itself.
				if (!_internalChange)
					Options.ForEach(o => o.RaiseSelectedChanged());
			});
			param.Listen(p => p.SelectAll, () => RaisePropertyChanged(() => SelectAll));
			if (ParamWithRelativeDate != null)
			{
				ParamWithRelativeDate.Listen(p => p.IsRelativeDate, () => RaisePropertyChanged(() => IsRelativeDate));
			}
		}

		[Obsolete]
		public ParameterViewModel(IReportParameter param) : this(param, (ViewerModel)null)
		{
		}

		/// <summary>
		/// Pulls the parameter's current state back into the view model. For multi-value parameters
		/// an option counts as chosen when some value's label matches its label, with null or
		/// DBNull values labelled "(null)"; if that differs from the option's Index-and-Value
		/// check, the option's setter adds or removes the value in the parameter.
		/// </summary>
		internal void UpdateInternal()
		{
			_internalChange = true;
			try
			{
				if (_param.MultiValue)
				{
					foreach (var option in _options)
					{
						if (option == _selectAllParameterOptionViewModel)
							continue;
						option.Selected = _param.Values.Any(value => string.Equals(value.Value != DBNull.Value && value.Value != null ? value.Label : "(null)", option.Label));
					}
				}
				else
				{
					// Going through the setter re-coerces the value, and because _internalChange
					// is set it raises Value and StringValue.
					Value = _param.Value;
				}
			}
			finally
			{
				_internalChange = false;
			}
		}

		private IList<ParameterOptionViewModel> CreateOptions(IReportParameter param)
		{
			var availableValues = param.AvailableValues;
			// Single-valued lists drop repeats of the same Value and Label pair, e.g. two entries
			// (1, "A") become one; multi-value lists keep them.
			if (!param.MultiValue)
				availableValues = availableValues
					.GroupBy(av => new { av.Value, av.Label })
					.Select(g => g.FirstOrDefault()).ToList();
			// One extra slot for the select-all option.
			List<ParameterOptionViewModel> list = new List<ParameterOptionViewModel>(availableValues.Count + 1);
			if (param.MultiValue)
			{
				// Errors from setting SelectAll go to the error handler instead of reaching the
				// caller.
				var ac = (Action<bool>)(b =>
				{
					try
					{
						SelectAll = b;
					}
					catch (Exception ex)
					{
						_consumer?.HandleError(ex);
					}
				});
				_selectAllParameterOptionViewModel = new ParameterOptionViewModel(0,
					Resources.MultivalueParameter_SelectAll,
					() => SelectAll, ac, null);
				list.Add(_selectAllParameterOptionViewModel);
			}
			// Option indexes start at 1 after select-all (index 0) or at 0 without it.
			int index = list.Count;
			var options = availableValues
				.Select(value => new { value, label = value.Value != DBNull.Value && value.Value != null ? value.Label : "(null)" })
				.Select(v => new { v, selected = new Func<bool>(() => param.Values.Any(x => x.Index == v.value.Index && Equals(v.value.Value, x.Value)))})
				.Select(v => new { v, ac = new Action<bool>(sel =>
				{
					// Single-valued options cannot be toggled here, and a request matching the
					// current state does nothing.
					if (!param.MultiValue || v.selected() == sel)
						return;
					try
					{
						if (sel)
							param.Values.Add(v.v.value);
						else
							param.Values.Remove(v.v.value);
					}
					catch (Exception ex)
					{
						_consumer?.HandleError(ex);
					}
				})})
				.Select(v => new ParameterOptionViewModel(
					index++,
					v.v.v.label,
					v.v.selected,
					v.ac,
					v.v.v.value.Value));
			list.AddRange(options);
			return list.AsReadOnly();
		}

		/// <summary>
		/// Checked in order: multi-value first, then multi-line only for String, Int and Float,
		/// then a list when there are available values, outstanding dependencies or defined valid
		/// values. A multi-line DateTime with available values therefore gets SelectOneFromMany.
		/// </summary>
		private static VisualRepresentation GetRepresentation(IReportParameter param)
		{
			if (param.MultiValue)
				return VisualRepresentation.MultiValue;
			if (param.MultiLine && (param.ParameterType == ReportParameterType.String
				|| param.ParameterType == ReportParameterType.Int
				|| param.ParameterType == ReportParameterType.Float))
				return VisualRepresentation.MultiLine;
			if ((param.AvailableValues != null && param.AvailableValues.Count > 0)
				|| (param.State == ErrorState.HasOutstandingDependencies
				|| param.DefinesValidValues))
				return VisualRepresentation.SelectOneFromMany;
			return VisualRepresentation.SingleValue;
		}

		public IList<ParameterOptionViewModel> Options
		{
			get { return _options; }
		}

		public bool IsValueNull
		{
			get { return _isValueNull; }
			set
			{
				// Clearing Value already marks the state null; the SetProperty call then raises
				// the change.
				if (value)
					Value = null;
				SetProperty(() => IsValueNull, ref _isValueNull, value);
				RaisePropertyChanged(() => ValueEnabled);
				// Unticking null on a parameter that forbids empty values flags "value required"
				// at once.
				if (!value && !_param.AllowEmpty)
				{
					ErrorType = ParameterViewModelErrorType.ValidationErrorValueRequired;
					RaisePropertyChanged(() => ExtendedInfo);
				}
			}
		}

		public string Prompt
		{
			get { return _param.Prompt; }
		}

		public bool Nullable
		{
			get { return _param.Nullable; }
		}

		public bool MultiLine
		{
			get { return _param.MultiLine; }
		}

		public bool DateOnly
		{
			get { return _param.DateOnly; }
		}

		public string DisplayFormat
		{
			get { return _param.DisplayFormat; }
		}

		/// <summary>
		/// The parameter's own text wins; the stock message appears only when that text is empty
		/// and the value-required error is set.
		/// </summary>
		public string ExtendedInfo
		{
			get
			{
				if (string.IsNullOrEmpty(_param.ExtendedInfo))
				{
					if (ErrorType == ParameterViewModelErrorType.ValidationErrorValueRequired)
						return Resources.ValidationError_ValueRequired;
				}
				return _param.ExtendedInfo;
			}
		}

		private IReportParameterWithRelativeDate ParamWithRelativeDate
		{
			get { return _param as IReportParameterWithRelativeDate; }
		}

		public bool SupportRelativeDate
		{
			get { return ParamWithRelativeDate != null; }
		}

		public bool IsRelativeDate
		{
			get { return ParamWithRelativeDate.IsRelativeDate; }
			set { ParamWithRelativeDate.IsRelativeDate = value; }
		}

		public RelativeDatePart StartDatePart
		{
			get { return ParamWithRelativeDate.StartDatePart; }
			set { ParamWithRelativeDate.StartDatePart = value; }
		}

		public RelativeDatePart ShiftDatePart
		{
			get { return ParamWithRelativeDate.ShiftDatePart; }
			set { ParamWithRelativeDate.ShiftDatePart = value; }
		}

		public RelativeDatePart RangeDatePart
		{
			get { return ParamWithRelativeDate.RangeDatePart; }
			set { ParamWithRelativeDate.RangeDatePart = value; }
		}

		/// <summary>
		/// False only for a nullable parameter whose value is null.
		/// </summary>
		public bool ValueEnabled
		{
			get { return !IsValueNull || !Nullable; }
		}

		/// <summary>
		/// Input is blocked while dependencies are outstanding, the parameter is communicating or
		/// validation is running.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return _param.State != ErrorState.HasOutstandingDependencies
					&& _param.State != ErrorState.Communicating
					&& _param.State != ErrorState.IsValidation;
			}
		}

		/// <summary>
		/// ExpectValue without extended info means value required; ExpectValue with info, or any
		/// other non-Ok state, means Extended.
		/// </summary>
		public ParameterViewModelErrorType? ErrorType
		{
			get
			{
				if (_errorType != null)
					return _errorType.Value;
				if (_param.State == ErrorState.ExpectValue && string.IsNullOrEmpty(_param.ExtendedInfo))
					return ParameterViewModelErrorType.ValidationErrorValueRequired;
				if (_param.State != ErrorState.Ok)
					return ParameterViewModelErrorType.Extended;
				return null;
			}
			private set { SetProperty(() => ErrorType, ref _errorType, value); }
		}

		public ReportParameterType ParameterType
		{
			get { return _param.ParameterType; }
		}

		public string ParameterName
		{
			get { return _param.Name; }
		}

		/// <summary>
		/// The setter raises no notification; the State listener raises it after assigning.
		/// </summary>
		public VisualRepresentation RepresentedWith
		{
			get { return _representation; }
			set { _representation = value; }
		}

		public string StringValue
		{
			get
			{
				if (_param.Value != null)
					return Convert.ToString(_param.Value);
				return string.Empty;
			}
			set
			{
				// An empty string, not null, stands for "no value".
				if (value == null)
					throw new ArgumentNullException();
				ErrorType = null;
				if (value.Length == 0)
				{
					// Empty text becomes an empty string only for String parameters that allow it;
					// otherwise the value becomes null, which marks it null.
					Value = ParameterType == ReportParameterType.String && _param.AllowEmpty ? string.Empty : (object)null;
					return;
				}
				try
				{
					Value = ConvertToTyped(value, ParameterType);
				}
				catch (Exception ex)
				{
					// Only these parse failures become an invalid-value error, e.g. "abc" for an
					// Int; any other exception propagates.
					if (ex is ArgumentNullException || ex is FormatException || ex is OverflowException)
						ErrorType = ParameterViewModelErrorType.ValidationErrorInvalidParameterValue;
					else
						throw;
				}
			}
		}

		public object Value
		{
			get { return _param.Value; }
			set
			{
				// Each assignment starts by clearing the explicit error.
				ErrorType = null;
				if (value == null)
				{
					_param.Value = null;
					_isValueNull = true;
				}
				else
				{
					try
					{
						switch (ParameterType)
						{
							case ReportParameterType.DateTime:
								_param.Value = (DateTime)value;
								break;
							case ReportParameterType.Bool:
								_param.Value = (bool)value;
								break;
							case ReportParameterType.String:
								_param.Value = value;
								break;
							case ReportParameterType.Int:
								// Convert.ToInt64 rounds to even, so 2.5 stores 2 and "12" stores
								// 12.
								_param.Value = Convert.ToInt64(value);
								break;
							case ReportParameterType.Float:
								_param.Value = Convert.ToDouble(value);
								break;
							default:
								throw new ArgumentOutOfRangeException("Unknown type: " + value.GetType());
						}
					}
					catch (InvalidCastException)
					{
						return;
					}
					catch (FormatException)
					{
						return;
					}
					catch (Exception ex)
					{
						_consumer.HandleError(ex);
						return;
					}
					// Reached only after a successful assignment.
					_isValueNull = false;
				}

				// Outside internal updates the setter leaves Value and StringValue notifications
				// to other code.
				if (_internalChange)
				{
					RaisePropertyChanged(() => Value);
					RaisePropertyChanged(() => StringValue);
				}

				RaisePropertyChanged(() => IsValueNull);
				RaisePropertyChanged(() => ValueEnabled);
				RaisePropertyChanged(() => ExtendedInfo);
			}
		}

		public bool SelectAll
		{
			get { return _param.SelectAll; }
			set
			{
				_param.SelectAll = value;
				RaisePropertyChanged(() => SelectAll);
			}
		}

		public Func<bool> IsRunningInsideVisualStudio { get; }

		public Func<bool> IsRunningInsideFlatEUD { get; }

		/// <summary>
		/// The Convert calls use the current culture; Bool accepts only text such as "True" or
		/// "false". An unknown type throws ArgumentOutOfRangeException, which StringValue does not
		/// catch.
		/// </summary>
		private static object ConvertToTyped(string value, ReportParameterType type)
		{
			switch (type)
			{
				case ReportParameterType.String:
					return value;
				case ReportParameterType.DateTime:
					return Convert.ToDateTime(value);
				case ReportParameterType.Bool:
					return Convert.ToBoolean(value);
				case ReportParameterType.Int:
					return Convert.ToInt64(value);
				case ReportParameterType.Float:
					return double.Parse(value, NumberStyle);
			}
			throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// The selection state lives in the parameter and is reached through the delegates, so the
	/// getter always reads live data.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ParameterOptionViewModel : ActiveModel
	{
		private readonly Action<bool> _selectedSet;
		private readonly Func<bool> _selectedGet;

		internal ParameterOptionViewModel(int index, string label, Func<bool> selectedGet, Action<bool> selectedSet, object value)
		{
			_selectedSet = selectedSet;
			_selectedGet = selectedGet;
			Label = label;
			Value = value;
			Index = index;
		}

		public int Index { get; private set; }

		public string Label { get; private set; }

		public object Value { get; private set; }

		public bool Selected
		{
			get { return _selectedGet(); }
			set
			{
				// Skips the delegate and the notification when nothing would change.
				if (value == Selected)
					return;
				_selectedSet(value);
				RaisePropertyChanged(() => Selected);
			}
		}

		public override string ToString()
		{
			return Label;
		}

		/// <summary>
		/// Lets the owner refresh bindings after the parameter's Values change elsewhere.
		/// </summary>
		internal void RaiseSelectedChanged()
		{
			RaisePropertyChanged(() => Selected);
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ReportPaneViewModel : ActiveModel
	{
		public ReportPaneViewModel(
			IApplicationContext context,
			ReportPaneModel model,
			ViewerModel viewerModel)
		{
			// All three dependencies are required; each null throws with the argument's name.
			if (context == null)
				throw new ArgumentNullException("context");
			if (model == null)
				throw new ArgumentNullException("model");
			if (viewerModel == null)
				throw new ArgumentNullException("viewerModel");

			_model = model;
			_viewerModel = viewerModel;
			// The IsActive listener is attached only when not running inside a design tool.
			if (DesignToolDetector.NotInDesignTool)
			{
				_model.Listen(m => m.IsActive, () => RaisePropertyChanged(() => IsActive));
			}
			// Both page view models share the same viewer model, pane model and context.
			SinglePageViewModel = new SinglePageViewModel(viewerModel, model, context);
			MultiPageViewModel = new MultiPageViewModel(viewerModel, model, context);
		}

		public bool IsActive
		{
			get { return _model.IsActive; }
			set { _model.IsActive = value; }
		}

		public Color GrayedAreaColor
		{
			get { return _viewerModel.GrayedAreaColor; }
		}

		public MultiPageViewModel MultiPageViewModel { get; private set; }

		public SinglePageViewModel SinglePageViewModel { get; private set; }

		private readonly ViewerModel _viewerModel;
		private readonly ReportPaneModel _model;
	}
}
