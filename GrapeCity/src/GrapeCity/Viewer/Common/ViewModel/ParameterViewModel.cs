/*
 * Wraps one report parameter as a bindable view model, translating between the parameter's typed
 * value, its text form and a list of selectable options. The constructor subscribes to changes of
 * the parameter's state, value, available values, selected values and select-all flag, and
 * re-raises matching property notifications so bound controls refresh. Edits flow the other way
 * through the Value, StringValue, IsValueNull, SelectAll and option setters, which write into the
 * parameter. Conversion and validation failures are turned into ErrorType values or passed to the
 * error handler. UpdateInternal resyncs the view from the parameter while a flag suppresses
 * per-option reselection notifications.
 */
namespace GrapeCity.Viewer.Common.ViewModel
{
    using GrapeCity.ActiveReports.Viewer.Common.Properties;
    using GrapeCity.Viewer.Common.Model;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;

    public class ParameterViewModel : ActiveModel
    {
        /// <summary>
        /// The wrapped parameter; every value, state and option query reads from it, so it is the
        /// single source of truth.
        /// </summary>
        private readonly IReportParameter _param;
        private IList<ParameterOptionViewModel> _options;
        private VisualRepresentation _representation;
        private bool _isValueNull;
        /// <summary>
        /// Receives exceptions from setters and option callbacks; may be null, in which case those
        /// exceptions are dropped.
        /// </summary>
        private readonly IErrorHandler _consumer;
        /// <summary>
        /// Explicit error set by the setters; when null, ErrorType derives the error from the
        /// parameter state instead.
        /// </summary>
        private ParameterViewModelErrorType? _errorType;
        /// <summary>
        /// True only while UpdateInternal runs; the Values listener returns early and the Value
        /// setter raises Value and StringValue itself.
        /// </summary>
        private bool _internalChange;
        /// <summary>
        /// Parsing uses the current culture because no format provider is passed. Leading or
        /// trailing signs, parentheses, exponents and currency symbols are accepted, so "(1.5e2)"
        /// parses to -150. Group separators are not accepted, so a thousands-separated number
        /// throws FormatException.
        /// </summary>
        private const NumberStyles NumberStyle = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowParentheses | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent | NumberStyles.AllowCurrencySymbol;

        /// <summary>
        /// Set only for multi-value parameters by CreateOptions; the Value listener relies on it
        /// being non-null whenever MultiValue is true.
        /// </summary>
        private ParameterOptionViewModel _selectAllParameterOptionViewModel;

        /// <summary>
        /// When model is null, IsRunningInsideVisualStudio stays null and IsRunningInsideFlatEUD
        /// returns false.
        /// </summary>
        public ParameterViewModel(IReportParameter param, ViewerModel model) : this(param, (IErrorHandler)model)
        {
            IsRunningInsideVisualStudio = model?.IsRunningInsideVisualStudio;
            IsRunningInsideFlatEUD = () => model?.IsRunningInsideFlatEUD ?? false;
        }

        public ParameterViewModel(IReportParameter param, IErrorHandler consumer)
        {
            _param = param;
            _consumer = consumer;

            // Starts true only for a nullable parameter whose value is null; a non-nullable null
            // value is not treated as "null checked".
            _isValueNull = Nullable && _param.Value == null;
            _representation = GetRepresentation(param);
            _options = CreateOptions(param);

            param.Listen(p => p.State, () =>
                                       {
                                           this.RaisePropertyChanged(() => Enabled);
                                           this.RaisePropertyChanged(() => ErrorType);
                                           this.RaisePropertyChanged(() => ExtendedInfo);
                                           // Representation depends on State (outstanding
                                           // dependencies select a list), so it is recomputed
                                           // here; its setter raises nothing, hence the explicit
                                           // notification.
                                           RepresentedWith = GetRepresentation(param);
                                           this.RaisePropertyChanged(() => RepresentedWith);
                                       });

            param.Listen(p => p.Value,
                         () =>
                         {
                             this.RaisePropertyChanged(() => Value);
                             this.RaisePropertyChanged(() => ValueEnabled);
                             this.RaisePropertyChanged(() => StringValue);
                             if (Nullable)
                             {
                                 // A value change from outside also moves the null checkbox, but
                                 // only for nullable parameters.
                                 this.SetProperty(() => IsValueNull, ref _isValueNull, param.Value == null);
                             }

                             if (param.MultiValue)
                             {
                                 // Any value change clears the select-all option, which was built
                                 // with SelectAll as its getter and MultiValueSetter as its
                                 // setter.
                                 _selectAllParameterOptionViewModel.Selected = false;
                             }
                         });

            param.Listen(m => m.AvailableValues, () =>
                                                 {
                                                     // Options are rebuilt, not patched, so previously
                                                     // returned option objects become detached from the
                                                     // list.
                                                     _options = CreateOptions(param);
                                                     this.RaisePropertyChanged(() => Options);
                                                 });

            param.Listen(p => p.Values, () =>
                                        {
                                            // During UpdateInternal each option is set
                                            // individually, so re-raising Selected on all options
                                            // for every Values change is skipped.
                                            if (_internalChange)
                                            {
                                                return;
                                            }

                                            Options.ForEach(o => o.RaiseSelectedChanged());
                                        }
            );

            param.Listen(p => p.SelectAll, () => this.RaisePropertyChanged(() => SelectAll));

            if (ParamWithRelativeDate != null)
            {
                ParamWithRelativeDate.Listen(p => p.IsRelativeDate, () => this.RaisePropertyChanged(() => IsRelativeDate));
            }
        }

        [Obsolete]
        public ParameterViewModel(IReportParameter param) : this(param, (ViewerModel)null)
        {
        }

        /// <summary>
        /// Pushes the parameter's current selection or value back into the view. For multi-value
        /// parameters each option's Selected is recomputed, skipping the select-all entry;
        /// otherwise the value is reassigned so the Value setter raises Value and StringValue.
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
                        {
                            continue;
                        }

                        // Matching is by label, using the same "(null)" substitution as
                        // CreateOptions, so two options sharing a label are selected together. For
                        // example, a selected entry with a DBNull value selects the option
                        // labelled "(null)".
                        option.Selected = _param.Values.Any(value => string.Equals(value.Value != DBNull.Value && value.Value != null ? value.Label : "(null)", option.Label));
                    }
                }
                else
                {
                    Value = _param.Value;
                }
            }
            finally
            {
                // Reset in finally so a throwing setter cannot leave notifications suppressed.
                _internalChange = false;
            }
        }

        /// <summary>
        /// Builds the option list from the available values. A multi-value list starts with a
        /// select-all entry at index 0, and the real options follow from index 1. A single-value
        /// list has no such entry and starts at 0.
        /// </summary>
        private IList<ParameterOptionViewModel> CreateOptions(IReportParameter param)
        {
            var available = param.AvailableValues;
            if (!param.MultiValue)
            {
                // For single-value parameters, entries with identical Value and Label collapse to
                // the first one; multi-value lists keep duplicates.
                available = available.GroupBy(av => new {av.Value, av.Label})
                                     .Select(g => g.FirstOrDefault())
                                     .ToList();
            }

            // The extra slot covers the select-all entry.
            var options = new List<ParameterOptionViewModel>(available.Count + 1);

            if (param.MultiValue)
            {
                void MultiValueSetter(bool b)
                {
                    try
                    {
                        // A failing SelectAll assignment is reported to the handler instead of
                        // propagating into the option's Selected setter.
                        SelectAll = b;
                    }
                    catch (Exception ex)
                    {
                        _consumer?.HandleError(ex);
                    }
                }

                _selectAllParameterOptionViewModel = new ParameterOptionViewModel(0,
                                                                                  Resources.MultivalueParameter_SelectAll,
                                                                                  () => SelectAll,
                                                                                  MultiValueSetter);
                options.Add(_selectAllParameterOptionViewModel);
            }
            // Either 1 or 0 depending on whether the select-all entry was added.
            int index = options.Count;
            // The projection is lazy, so index is captured by the closure and incremented as
            // AddRange enumerates it, giving consecutive indices.
            var collection = available
                            .Select(
                                value =>
                                {
                                    var label = value.Value != DBNull.Value && value.Value != null
                                        ? value.Label
                                        : "(null)";

                                    // An option counts as selected when the parameter's Values
                                    // holds an entry with the same Index and an equal Value, not
                                    // merely an equal label.
                                    Func<bool> g = () => param.Values.Any(v => v.Index == value.Index && Equals(value.Value, v.Value));

                                    return new
                                           {
                                               value,
                                               label,
                                               g,
                                               s = new Action<bool>((sel) =>
                                                                    {
                                                                        // Single-value parameters ignore option selection
                                                                        // here, and a request matching the current state is
                                                                        // a no-op, avoiding duplicate Add or Remove calls.
                                                                        if (!param.MultiValue || g() == sel)
                                                                        {
                                                                            return;
                                                                        }

                                                                        try
                                                                        {
                                                                            if (sel)
                                                                            {
                                                                                param.Values.Add(value);
                                                                            }
                                                                            else
                                                                            {
                                                                                param.Values.Remove(value);
                                                                            }
                                                                        }
                                                                        catch (Exception ex)
                                                                        {
                                                                            _consumer?.HandleError(ex);
                                                                        }
                                                                    })
                                           };
                                })
                            .Select(p => new ParameterOptionViewModel(index++, p.label, p.g, p.s, p.value.Value));
            options.AddRange(collection);

            // Returned read-only; changes happen by rebuilding the list in the AvailableValues
            // listener.
            return options.AsReadOnly();
        }

        /// <summary>
        /// Checks run in priority order: multi-value first, then multi-line for String, Int or
        /// Float only, then a list when values are offered, dependencies are outstanding, or valid
        /// values are defined. For example, a multi-line DateTime parameter with available values
        /// gets SelectOneFromMany.
        /// </summary>
        private static VisualRepresentation GetRepresentation(IReportParameter param)
        {
            if (param.MultiValue)
            {
                return VisualRepresentation.MultiValue;
            }

            if (param.MultiLine &&
                (param.ParameterType == ReportParameterType.String || param.ParameterType == ReportParameterType.Int || param.ParameterType == ReportParameterType.Float))
            {
                return VisualRepresentation.MultiLine;
            }

            if ((param.AvailableValues != null && param.AvailableValues.Count > 0) ||
                param.State == ErrorState.HasOutstandingDependencies ||
                param.DefinesValidValues)
            {
                return VisualRepresentation.SelectOneFromMany;
            }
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
                // Setting Value to null first also sets the backing field and raises its
                // notifications before SetProperty runs.
                if (value)
                {
                    Value = null;
                }

                this.SetProperty(() => IsValueNull, ref _isValueNull, value);
                this.RaisePropertyChanged(() => ValueEnabled);
                // Unchecking null leaves the value unchanged; for a parameter that does not allow
                // empty values this immediately flags a required value.
                if (value == false && _param.AllowEmpty == false)
                {
                    ErrorType = ParameterViewModelErrorType.ValidationErrorValueRequired;
                    this.RaisePropertyChanged(() => ExtendedInfo);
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

        public string ExtendedInfo
        {
            get
            {
                // Supplies a default message only when the parameter itself has no extended info
                // and a value is required.
                if (string.IsNullOrEmpty(_param.ExtendedInfo) && ErrorType == ParameterViewModelErrorType.ValidationErrorValueRequired)
                {
                    return Resources.ValidationError_ValueRequired;
                }

                return _param.ExtendedInfo;
            }
        }

        /// <summary>
        /// Null when the parameter lacks relative-date support; the relative-date properties below
        /// dereference it, so callers should check SupportRelativeDate first.
        /// </summary>
        private IReportParameterWithRelativeDate ParamWithRelativeDate => _param as IReportParameterWithRelativeDate;

        public bool SupportRelativeDate => ParamWithRelativeDate != null;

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

        public bool ValueEnabled
        {
            // Value input is disabled only when the parameter is nullable and marked null.
            get { return !IsValueNull || !Nullable; }
        }

        public bool Enabled
        {
            get
            {
                // Input is blocked while the parameter awaits dependencies, is communicating or is
                // being validated.
                return _param.State != ErrorState.HasOutstandingDependencies && _param.State != ErrorState.Communicating && _param.State != ErrorState.IsValidation;
            }
        }

        public ParameterViewModelErrorType? ErrorType
        {
            get
            {
                // An explicit error from a setter takes precedence over the state-derived one.
                if (_errorType != null)
                {
                    return _errorType.Value;
                }
                if (_param.State == ErrorState.ExpectValue && string.IsNullOrEmpty(_param.ExtendedInfo))
                {
                    return ParameterViewModelErrorType.ValidationErrorValueRequired;
                }
                // Any state other than None not matched above, including ExpectValue with extended
                // info present, maps to Extended.
                return _param.State == ErrorState.None ? (ParameterViewModelErrorType?)null : ParameterViewModelErrorType.Extended;
            }
            private set { this.SetProperty(() => ErrorType, ref _errorType, value); }
        }

        public ReportParameterType ParameterType
        {
            get { return _param.ParameterType; }
        }

        public string ParameterName
        {
            get { return _param.Name; }
        }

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
                {
                    return Convert.ToString(_param.Value);
                }

                return string.Empty;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                ErrorType = null;

                if (value.Length == 0)
                {
                    // An empty string stays empty only for String parameters that allow empty
                    // values; every other case becomes null, which also marks the value as null.
                    Value = ParameterType == ReportParameterType.String && _param.AllowEmpty ? string.Empty : (object)null;
                    return;
                }

                try
                {
                    Value = ConvertToTyped(value, ParameterType);
                }
                catch (Exception ex)
                {
                    // Parse failures from ConvertToTyped become a validation error rather than an
                    // exception; other exceptions propagate to the caller.
                    if (ex is ArgumentNullException || ex is FormatException || ex is OverflowException)
                    {
                        ErrorType = ParameterViewModelErrorType.ValidationErrorInvalidParameterValue;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        public object Value
        {
            get { return _param.Value; }
            set
            {
                // Clears any earlier validation error before attempting the new value.
                ErrorType = null;

                if (value == null)
                {
                    _param.Value = value;
                    _isValueNull = true;
                }
                else
                {
                    try
                    {
                        switch (ParameterType)
                        {
                            case ReportParameterType.DateTime:
                                // Direct unboxing casts require the boxed type to match exactly; a
                                // mismatch throws InvalidCastException, which is swallowed below.
                                _param.Value = (DateTime)value;
                                break;
                            case ReportParameterType.Bool:
                                _param.Value = (bool)value;
                                break;
                            case ReportParameterType.String:
                                _param.Value = value;
                                break;
                            case ReportParameterType.Int:
                                // Convert.ToInt64 rounds non-integral numbers to even, so 2.5
                                // becomes 2 and 3.5 becomes 4.
                                _param.Value = Convert.ToInt64(value);
                                break;
                            case ReportParameterType.Float:

                                if (value is double)
                                {
                                    _param.Value = (double)value;
                                }
                                else
                                {
                                    // Values that are neither double nor a boxed float throw
                                    // InvalidCastException here, so a boxed int is rejected.
                                    _param.Value = (float)value;
                                }

                                break;
                            default:
                                throw new ArgumentOutOfRangeException("Unknown type: " + value.GetType());
                        }
                    }
                    catch (InvalidCastException)
                    {
                        // Rejected casts and formats leave the parameter, _isValueNull and all
                        // notifications unchanged.
                        return;
                    }
                    catch (FormatException)
                    {
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Other failures, such as the unknown-type case, go to the handler and
                        // likewise stop before any notification.
                        _consumer?.HandleError(ex);
                        return;
                    }

                    _isValueNull = false;
                }

                // Outside UpdateInternal these two notifications are left to the constructor's
                // Value listener.
                if (_internalChange)
                {
                    this.RaisePropertyChanged(() => Value);
                    this.RaisePropertyChanged(() => StringValue);
                }

                this.RaisePropertyChanged(() => IsValueNull);
                this.RaisePropertyChanged(() => ValueEnabled);
                this.RaisePropertyChanged(() => ExtendedInfo);
            }
        }

        public bool SelectAll
        {
            get { return _param.SelectAll; }
            set
            {
                _param.SelectAll = value;
                this.RaisePropertyChanged(() => SelectAll);
            }
        }

        public Func<bool> IsRunningInsideVisualStudio { get; }
        public Func<bool> IsRunningInsideFlatEUD { get; }

        /// <summary>
        /// Converts text to the parameter's CLR type: strings pass through, Int uses
        /// Convert.ToInt64 so "1.5" throws FormatException, and Float uses double.Parse with
        /// NumberStyle. These exceptions are caught by the StringValue setter.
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
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
