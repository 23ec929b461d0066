/*
 * Adapts a section-report Parameter to the viewer's parameter interface and supports only boolean,
 * string and date types. The constructor derives a typed value from the parameter's Value text,
 * falling back first to its DefaultValue and then to a type default. It also records formatting
 * details, namely numeric booleans and a surrounding quote character, so that ConvertValue writes
 * values back in the same style. Setting Value validates by conversion, writes the converted text
 * back to the parameter, and reports failures through State and ExtendedInfo instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal sealed class ReportParameter : ActiveModel, IReportParameter
	{
		/// <summary>
		/// Shared empty read-only lists, returned because these parameters expose no value lists or
		/// dependencies.
		/// </summary>
		private static readonly IList<IReportParameterValue> __valuesStub = new List<IReportParameterValue>().AsReadOnly();
		private static readonly IList<IReportParameterValue> __availValuesStub = new List<IReportParameterValue>().AsReadOnly();
		private static readonly IList<IReportParameter> __dependentParametersStub = new List<IReportParameter>().AsReadOnly();

		private readonly Parameter _param;
		private readonly CultureInfo _culture;
		private object _value;
		private ErrorState _state;
		private string _extendedInfo;

		/// <summary>
		/// These are fixed in the constructor and drive both Validate and ConvertValue.
		/// </summary>
		private readonly ReportParameterType _type;
		private readonly bool _useNumForBool;
		private readonly string _strQuoteChar;

		public ReportParameter(Parameter param, CultureInfo culture = null)
		{
			if (param == null)
				throw new ArgumentNullException("param");
			_param = param;
			_culture = culture;
			_state = ErrorState.Ok;
			_extendedInfo = "";
			_value = null;
			
			string defVal = _param.DefaultValue;
			// Decides only whether DefaultValue is used as a fallback when Value is empty.
			bool defValFromExpression = !string.IsNullOrEmpty(defVal);

			switch (_param.Type)
			{
				case Parameter.DataType.Boolean:
					_type = ReportParameterType.Bool;
					if (!string.IsNullOrEmpty(_param.Value))
					{
						var strValue = _param.Value;
						// Value text of 0 or 1 switches output to the numeric form; otherwise the
						// first letter decides, so True or t gives true, while yes or false gives
						// false.
						_useNumForBool = strValue == "0" || strValue == "1";
						_value = strValue == "1" || strValue.ToLowerInvariant()[0] == 't';
					}
					else if(defValFromExpression)
					{
						
						_useNumForBool = defVal == "0" || defVal == "1" ;
						_value = defVal == "1" || defVal.ToLowerInvariant()[0] == 't';
					}
					else
					{
						_value = false;
					}

					// An empty parameter Value is filled with the derived value in the matching
					// format, e.g. a default of 1 writes 1 back, and having no default writes
					// false.
					if (string.IsNullOrEmpty(_param.Value))
						_param.Value = ConvertValue(_value);

					break;
				case Parameter.DataType.String:
					_type = ReportParameterType.String;
					_strQuoteChar = string.Empty;
					if (!string.IsNullOrEmpty(_param.Value))
					{
						var strVal = _param.Value.Trim();
						// One leading quote is stripped and remembered, and a trailing quote of
						// either kind is also removed, so 'abc' yields abc with the quote
						// character ' that ConvertValue adds back.
						if (strVal.StartsWith("\"") || strVal.StartsWith("'"))
						{
							_strQuoteChar = strVal.Substring(0, 1);
							strVal = strVal.Substring(1);
							if (strVal.EndsWith("\"") || strVal.EndsWith("'"))
								strVal = strVal.Substring(0, strVal.Length - 1);
						}
						_value = strVal;
					}
					else if(defValFromExpression)
					{
						var strVal = defVal.Trim();
						if (strVal.StartsWith("\"") || strVal.StartsWith("'"))
						{
							_strQuoteChar = strVal.Substring(0, 1);
							strVal = strVal.Substring(1);
							if (strVal.EndsWith("\"") || strVal.EndsWith("'"))
								strVal = strVal.Substring(0, strVal.Length - 1);
						}
						_value = strVal;
					}
					else
					{
						_value = string.Empty;
					}

					if (string.IsNullOrEmpty(_param.Value))
						_param.Value = ConvertValue(_value);

					break;
				case Parameter.DataType.Date:
					_type = ReportParameterType.DateTime;
					DateTime dt;
					// Parsing uses the supplied culture, or the current culture when none was
					// given; ConvertValue formats with the same culture.
					if (DateTime.TryParse(_param.Value,
										  _culture ?? CultureInfo.CurrentCulture,
										  DateTimeStyles.None,
										  out dt))
						_value = dt;
					else if (defValFromExpression)
					{
						try
						{
							_value = DateTime.Parse(defVal, _culture ?? CultureInfo.CurrentCulture);
						}
						catch
						{
							// An unparseable default falls back to the current time instead of
							// failing construction.
							_value = DateTime.Now;
						}
					}
					else
					{
						_value = DateTime.Now;
					}
					
					// A non-empty but unparseable Value text is kept as it is, while the model
					// value holds the fallback.
					if (string.IsNullOrEmpty(_param.Value))
						_param.Value = ConvertValue(_value);

					break;
				default:
					// Any other parameter data type is rejected at construction.
					throw new InvalidEnumArgumentException();
			}
		}

		public ReportParameterType ParameterType { get { return _type; } }

		public string Prompt
		{
			get
			{
				// Falls back to the key, then to an empty string, when no prompt text is set.
				return !string.IsNullOrEmpty(_param.Prompt) ? _param.Prompt : _param.Key ?? string.Empty;
			}
		}

		public bool DefinesValidValues
		{
			get { return false; }
		}

		public string Name
		{
			get { return _param.Key; }
		}

		public bool Nullable
		{
			get { return false; }
		}

		public bool MultiLine
		{
			get { return false; }
		}

		public bool MultiValue
		{
			get { return false; }
		}

		/// <summary>
		/// Currently return true.
		/// </summary>
		public bool AllowEmpty
		{
			get { return true; }
		}

		/// <summary>
		/// Currently return true.
		/// </summary>
		public bool DateOnly
		{
			get { return true; }
		}

		public string DisplayFormat { get { return _param.DisplayFormat; } }

		public object Value
		{
			get
			{
				return _value;
			}
			set
			{
				try
				{
					// On success, the converted value is stored and written back as parameter
					// text, and the error state is cleared.
					SetProperty(() => Value, ref _value, Validate(value));
					_param.Value = ConvertValue(_value);
					State = ErrorState.Ok;
					ExtendedInfo = string.Empty;
				}
				catch (Exception e)
				{
					// On conversion failure, the raw input is still stored, but the parameter text
					// keeps its previous value and the exception message is exposed through
					// ExtendedInfo.
					SetProperty(() => Value, ref _value, value);
					State = ErrorState.ValidationFailed;
					ExtendedInfo = e.Message;
				}
			}
		}

		/// <summary>
		/// Conversion doubles as validation: Convert throws for input it cannot turn into the
		/// target type, e.g. abc for a date, and the Value setter catches that.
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

		public IList<IReportParameterValue> AvailableValues
		{
			get { return __availValuesStub; }
		}

		public IList<IReportParameterValue> Values
		{
			get { return __valuesStub; }
		}

		public ErrorState State
		{
			get { return _state; }
			private set { SetProperty(() => State, ref _state, value); }
		}

		public IList<IReportParameter> DependantParameters
		{
			get { return __dependentParametersStub; }
		}

		public string ExtendedInfo
		{
			get { return _extendedInfo; }
			private set
			{
				SetProperty(() => ExtendedInfo, ref _extendedInfo, value);
			}
		}

		public bool SelectAll { get; set; }

		public object SelectAllValue { get { return null; } }

		/// <summary>
		/// Formats a typed value as parameter text in the style recorded by the constructor, e.g.
		/// true in numeric style gives 1, and abc with a double-quote character gives "abc"; a null
		/// string becomes empty between the quotes.
		/// </summary>
		private string ConvertValue(object value)
		{
			switch (_type)
			{
				case ReportParameterType.Bool:
					var boolVal = (bool)value;

					return _useNumForBool
						? boolVal ? "1" : "0"
						: boolVal ? "true" : "false";

				case ReportParameterType.String:
					var strVal = (string)value ?? string.Empty;

					return _strQuoteChar + strVal + _strQuoteChar;

				case ReportParameterType.DateTime:
					var dtVal = (DateTime)value;
					return dtVal.ToString(_culture ?? CultureInfo.CurrentCulture);
				default:
					throw new InvalidEnumArgumentException();
			}
		}
	}
}
