/*
 * Adapts one section-report Parameter to the viewer's IReportParameter contract, and supports only
 * boolean, string and date parameters. The constructor derives the type and an initial value from
 * the parameter's default-value text. It also records formatting hints, a numeric boolean form and
 * a quote character, which ConvertValue uses to write values back into the parameter's Value
 * string. Setting Value converts the input, stores it and mirrors it into the Parameter. A failed
 * conversion keeps the raw input and records the error in State and ExtendedInfo. The value lists
 * and flags are fixed.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using GrapeCity.Viewer.Common.Model;
    using ParameterDataType = GrapeCity.ActiveReports.SectionReportModel.Parameter.DataType;
    using GrapeCity.ActiveReports.SectionReportModel;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;

    internal sealed class ReportParameterModel : ActiveModel, IReportParameter
    {
        private readonly Parameter _param;

        private object _value;

        private ErrorState _state;

        private string _extendedInfo;

        private readonly ReportParameterType _type;

        /// <summary>
        /// Set when the boolean default is exactly "0" or "1", so values written back use the same
        /// numeric form.
        /// </summary>
        private readonly bool _useNumForBool;

        /// <summary>
        /// Quote character stripped from a quoted string default, or empty otherwise; ConvertValue
        /// wraps every written string in it.
        /// </summary>
        private readonly string _strQuoteChar;

        public ReportParameterModel(Parameter param)
        {
            if (param == null)
            {
                throw new ArgumentNullException(nameof(param));
            }

            _param = param;
            _state = ErrorState.Ok;
            _extendedInfo = "";
            _value = null;

            var hasDefValue = !string.IsNullOrEmpty(_param.DefaultValue);
            switch (_param.Type)
            {
                case ParameterDataType.Boolean:
                    {
                        _type = ReportParameterType.Bool;
                        _value = false;
                        if (hasDefValue)
                        {
                            // Example: a default of "1" gives true and numeric output, "True"
                            // gives true written back as "true", "0" gives false written as "0",
                            // and "yes" gives false.
                            _useNumForBool = _param.DefaultValue == "0" || _param.DefaultValue == "1";
                            _value = _param.DefaultValue == "1" ||
                                (!string.IsNullOrEmpty(_param.DefaultValue) && _param.DefaultValue.ToLowerInvariant()[0] == 't');
                        }
                        break;
                    }

                case ParameterDataType.String:
                    {
                        _type = ReportParameterType.String;
                        _strQuoteChar = string.Empty;
                        _value = string.Empty;
                        if (hasDefValue)
                        {
                            // Example: a default of 'abc' in single quotes yields the value abc
                            // and the quote character ', so it is written back as 'abc'. The
                            // closing quote is removed whichever of the two kinds it is.
                            var strVal = _param.DefaultValue.Trim();
                            if (strVal.StartsWith("\"") || strVal.StartsWith("'"))
                            {
                                _strQuoteChar = strVal.Substring(0, 1);
                                strVal = strVal.Substring(1);
                                if (strVal.EndsWith("\"") || strVal.EndsWith("'"))
                                {
                                    strVal = strVal.Substring(0, strVal.Length - 1);
                                }
                            }
                            _value = strVal;
                        }
                        break;
                    }

                case ParameterDataType.Date:
                    {
                        _type = ReportParameterType.DateTime;
                        // The current time is the fallback; a default that does not parse is
                        // swallowed and leaves it in place.
                        _value = DateTime.Now;
                        if (hasDefValue)
                        {
                            try
                            {
                                _value = DateTime.Parse(_param.DefaultValue);
                            }
                            catch { }
                        }
                        // Only the date branch writes back during construction, and only to fill
                        // an empty parameter Value with the formatted initial date.
                        if (string.IsNullOrEmpty(_param.Value))
                            _param.Value = ConvertValue(_value);
                        break;
                    }

                default:
                    // Any parameter type other than these three is rejected.
                    throw new InvalidEnumArgumentException();
            }
        }

        #region IReportParameter

        #region Helper Fields
        /// <summary>
        /// Shared empty read-only lists returned by every instance, because this model never offers
        /// valid, selected or dependent values.
        /// </summary>
        private static readonly IList<IReportParameterValue> __valuesStub = new List<IReportParameterValue>().AsReadOnly();
        private static readonly IList<IReportParameterValue> __availValuesStub = new List<IReportParameterValue>().AsReadOnly();
        private static readonly IList<IReportParameter> __dependentParametersStub = new List<IReportParameter>().AsReadOnly();
        #endregion Helper Fields

        public ReportParameterType ParameterType => _type;

        /// <summary>
        /// Falls back to the key when no prompt is set, and then to an empty string.
        /// </summary>
        public string Prompt => string.IsNullOrEmpty(_param.Prompt) ? _param.Key ?? string.Empty : _param.Prompt;

        public bool DefinesValidValues => false;

        public string Name => _param.Key;

        public bool Nullable => false;

        public bool MultiLine => false;

        public bool MultiValue => false;

        public bool AllowEmpty => true;

        public bool DateOnly => true;

        public string DisplayFormat => _param.DisplayFormat;

        public object Value
        {
            get => _value;
            set
            {
                // On success the converted value is stored and its string form is copied into the
                // Parameter. Any earlier error state is then cleared.
                try
                {
                    SetProperty(() => Value, ref _value, Validate(value));
                    _param.Value = ConvertValue(_value);
                    State = ErrorState.Ok;
                    ExtendedInfo = string.Empty;
                }
                catch (Exception e)
                {
                    // On failure the raw input is still stored and returned by Value, but the
                    // Parameter's Value string is left unchanged. Example: assigning "abc" to a
                    // Bool parameter makes Convert.ToBoolean throw a FormatException, so State
                    // becomes ValidationFailed and ExtendedInfo holds its message.
                    SetProperty(() => Value, ref _value, value);
                    State = ErrorState.ValidationFailed;
                    ExtendedInfo = e.Message;
                }
            }
        }

        /// <summary>
        /// Uses System.Convert rules, which throw for text that does not parse. A null input gives
        /// false, an empty string or DateTime.MinValue rather than an error.
        /// </summary>
        private object Validate(object value)
        {
            switch (_type)
            {
                case ReportParameterType.Bool:
                    return Convert.ToBoolean(value);
                case ReportParameterType.String:
                    return Convert.ToString(value);
                case ReportParameterType.DateTime:
                    return Convert.ToDateTime(value);
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        public IList<IReportParameterValue> AvailableValues => __availValuesStub;
        
        public IList<IReportParameterValue> Values => __valuesStub;

        public ErrorState State
        {
            get => _state;
            private set => SetProperty(() => State, ref _state, value);
        }

        public IList<IReportParameter> DependantParameters => __dependentParametersStub;

        public string ExtendedInfo
        {
            get => _extendedInfo;
            private set => SetProperty(() => ExtendedInfo, ref _extendedInfo, value);
        }

        public bool SelectAll { get; set; }

        public object SelectAllValue => null;
        #endregion

        /// <summary>
        /// Produces the text stored in Parameter.Value. The casts expect the value to already have
        /// the parameter's type, as Validate and the constructor produce.
        /// </summary>
        private string ConvertValue(object value)
        {
            switch (_type)
            {
                case ReportParameterType.Bool:
                    var bValue = (bool)value;
                    if (_useNumForBool)
                        return bValue ? "1" : "0";
                    return bValue ? "true" : "false";
                case ReportParameterType.String:
                    // A null string becomes empty, so a quoted empty value is written as just the
                    // two quote characters.
                    var strValue = (string)value ?? string.Empty;
                    return _strQuoteChar + strValue + _strQuoteChar;
                case ReportParameterType.DateTime:
                    var dateValue = (DateTime) value;
                    // Formats with the current culture, the same culture the constructor's
                    // DateTime.Parse reads defaults with.
                    return dateValue.ToString();
                default:
                    throw new InvalidEnumArgumentException();
            }
        }
    }
}
