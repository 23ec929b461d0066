/*
 * Wraps a single chart data value that can be a number, string, boolean or date, tagging it with a
 * Type string and keeping the value in the matching typed field. Values come in through implicit
 * conversions or the internal object constructor. They leave through implicit conversions back to
 * CLR types, the lazily built Value property, toString and valueOf. Arithmetic operators convert
 * both sides to double and wrap the result as a number value. Comparison and equality operators
 * dispatch on Type and fall back to ObjectUtil when the types differ or a side is null.
 */
using System;
using System.Globalization;
using JsAlias = GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
	/// <summary>
	/// The data value type.
	/// </summary>
	public class DataValueType
	{
		/// <summary>
		/// Holds the value as handed out by Value; the object constructor fills it at once, while
		/// the typed constructors leave it null so Value builds it on first read.
		/// </summary>
		private object _data;
		/// <summary>
		/// Only the field matching Type is set; the other typed fields stay null.
		/// </summary>
		private double? _numberValue;
		private DateTime? _dateValue;
		private bool? _booleanValue;
		private string _stringValue;

		/// <summary>
		/// One of "number", "string", "boolean" or "date", assigned only by the constructors.
		/// </summary>
		private string _type;

		/// <summary>
		/// Data type.
		/// </summary>
		public string Type
		{
			get => _type;
			private set => _type = value;
		}


		/// <summary>
		/// Classifies value with GetTypeOfObject unless toDataType overrides it, then stores it in
		/// the typed field. An unrecognised runtime type with no override reaches the default
		/// branch and throws ArgumentException; an override that does not fit the value, such as
		/// "boolean" for a double, fails in the cast instead.
		/// </summary>
		internal DataValueType(object value, string toDataType = null)
		{
			if(value == null)
			{
				throw new ArgumentNullException("value");
			}

			string type = DataValueType.GetTypeOfObject(value);
			_data = value;

			if(toDataType != null)
			{
				type = toDataType;
			}

			switch(type)
			{
				case "date":
					// A Date is kept as the _data object and its local DateTime is copied out; a
					// DateTime is wrapped in a new Date so Value hands out a Date for this type.
					if(value is JsAlias.Date date)
					{
						this._dateValue = date.localDateTime;
					}
					else
					{
						DateTime dateTime = (DateTime)value;
						this._dateValue = dateTime;
						_data = new JsAlias.Date(dateTime);
					}
					break;
				case "number":
					this._numberValue = Convert.ToDouble(value);
					break;
				case "string":
					this._stringValue = (string)value;
					break;
				case "boolean":
					this._booleanValue = (bool)value;
					break;
				default:
					throw new ArgumentException("value type should be 'number', 'string', 'boolean' or 'date'.");
			}
			Type = type;
		}

		/// <summary>
		/// These nullable constructors back the implicit conversions; a value without HasValue
		/// throws, but the public nullable conversions return null before reaching them.
		/// </summary>
		DataValueType( double? value)
		{
			if(!value.HasValue)
			{
				throw new ArgumentNullException("value");
			}
			Type = "number";
			_numberValue = value;
		}

		DataValueType(bool? value)
		{
			if(!value.HasValue)
			{
				throw new ArgumentNullException("value");
			}
			Type = "boolean";
			_booleanValue = value;
		}

		DataValueType(DateTime? value)
		{
			if(!value.HasValue)
			{
				throw new ArgumentNullException("value");
			}
			Type = "date";
			_dateValue = value;
		}

		/// <summary>
		/// Value.
		/// </summary>
		public object Value
		{
			get
			{
				// Returns the cached object when present; otherwise it is built from the typed
				// fields in the order number, boolean, date, string and cached, so repeated reads
				// of a date return the same Date instance.
				if(_data != null)
				{
					return _data;
				}
				if(_numberValue.HasValue)
				{
					_data = _numberValue.Value;
				}
				else if(_booleanValue.HasValue)
				{
					_data = _booleanValue.Value;
				}
				else if(_dateValue.HasValue)
				{
					_data = new JsAlias.Date(_dateValue.Value);
				}
				else if(_stringValue != null)
				{
					_data = _stringValue;
				}
				return _data;
			}
		}

		/// <summary>
		/// Implicit convert from double to DataValueType.
		/// </summary>
		public static implicit operator DataValueType(double value)
		{
			return new DataValueType(value);
		}

		/// <summary>
		/// Implicit convert from DataValueType to Double.
		/// </summary>
		public static implicit operator double(DataValueType obj)
		{
			if(obj.Type == "number")
			{
				return obj._numberValue.Value;
			}
			return ObjectUtil.ToDouble(obj.Value);
		}

		/// <summary>
		/// Implicit convert from Double Nullable to DataValueType.
		/// </summary>
		public static implicit operator DataValueType(double? value)
		{
			if(!value.HasValue)
			{
				return null;
			}
			return new DataValueType(value.Value);
		}

		/// <summary>
		/// Implicit convert from DataValueType to Double Nullable.
		/// </summary>
		public static implicit operator double?(DataValueType obj)
		{
			// Null maps to null here instead of reaching the non-nullable conversion, which would
			// dereference it.
			if(obj == null)
			{
				return null;
			}
			return (double)obj;
		}

		/// <summary>
		/// Implicit convert from DataValueType to Int32.
		/// </summary>
		public static implicit operator int(DataValueType obj)
		{
			// Convert.ToInt32 rounds half to even, so 2.5 gives 2 and 3.5 gives 4; NaN or values
			// outside the Int32 range throw OverflowException.
			return Convert.ToInt32((double)obj);
		}

		/// <summary>
		/// Implicit convert from String to DataValueType.
		/// </summary>
		public static implicit operator DataValueType(string value)
		{
			if(value == null)
			{
				return null;
			}
			// The explicit "string" tag skips GetTypeOfObject and stores the text in _stringValue.
			return new DataValueType(value, "string");
		}

		/// <summary>
		/// Implicit convert from DataValueType to String.
		/// </summary>
		public static implicit operator string(DataValueType obj)
		{
			if (obj == null)
			{
				return null;
			}
			return obj.toString();
		}

		/// <summary>
		/// Implicit convert from Boolean to DataValueType.
		/// </summary>
		public static implicit operator DataValueType(bool value)
		{
			return new DataValueType(value);
		}

		/// <summary>
		/// Implicit convert from Boolean Nullable to DataValueType.
		/// </summary>
		public static implicit operator DataValueType(bool? value)
		{
			if(!value.HasValue)
			{
				return null;
			}
			return new DataValueType(value);
		}

		/// <summary>
		/// Implicit convert from DateTime to DataValueType.
		/// </summary>
		public static implicit operator DataValueType(DateTime value)
		{
			return new DataValueType(value);
		}

		/// <summary>
		/// Implicit convert from DataValueType to DateTime.
		/// </summary>
		public static implicit operator DateTime(DataValueType obj)
		{
			// obj must not be null; non-date values go through ObjectUtil.ToDateTime with their
			// Value object.
			if(obj.Type == "date")
			{
				return obj._dateValue.Value;
			}
			return ObjectUtil.ToDateTime(obj.Value);
		}

		/// <summary>
		/// Implicit convert from DateTime Nullable to DataValueType.
		/// </summary>
		public static implicit operator DataValueType(DateTime? value)
		{
			if(!value.HasValue)
			{
				return null;
			}
			return new DataValueType(value);
		}

		/// <summary>
		/// Implicit convert from DataValueType to DateTime Nullable.
		/// </summary>
		public static implicit operator DateTime?(DataValueType obj)
		{
			if(obj == null)
			{
				return null;
			}
			return (DateTime)obj;
		}

		/// <summary>
		/// Implicit convert from Date to DataValueType.
		/// </summary>
		public static implicit operator DataValueType(Date value)
		{
			if(value == null)
			{
				return null;
			}
			return new DataValueType(value, "date");
		}

		/// <summary>
		/// Implicit convert from DataValueType to Date.
		/// </summary>
		public static implicit operator Date(DataValueType obj)
		{
			if(obj is null)
			{
				return null;
			}
			var val = obj.Value;
			// For a date the Date held by Value is returned as is, so callers share that instance;
			// other types are converted through ObjectUtil.ToDateTime.
			if(obj.Type == "date")
			{
				var date = val as Date;
				if(date == null)
				{
					return new Date(obj._dateValue.Value);
				}
				return date;
			}
			return new Date(ObjectUtil.ToDateTime(val));
		}

		/// <summary>
		/// Addition
		/// </summary>
		public static string operator +(DataValueType left, DataValueType right)
		{
			// Both sides go through the string conversion, so this always concatenates: numbers 1
			// and 2 give "12", not 3. A null side becomes a null string, which C# concatenation
			// treats as empty.
			return (string)left + (string)right;
		}

		/// <summary>
		/// Subtract
		/// </summary>
		public static DataValueType operator -(DataValueType left, DataValueType right)
		{
			// Both sides pass through the double conversion, so neither may be null; a NaN side
			// short-circuits to NaN, and the double result is wrapped back through the implicit
			// double conversion.
			double l = left;
			double r = right;

			if(double.IsNaN(l) || double.IsNaN(r))
			{
				return double.NaN;
			}
			return l - r;
		}

		/// <summary>
		/// Multiply
		/// </summary>
		public static DataValueType operator *(DataValueType left, DataValueType right)
		{
			double l = left;
			double r = right;

			if(double.IsNaN(l) || double.IsNaN(r))
			{
				return double.NaN;
			}

			return l * r;
		}

		/// <summary>
		/// Divide
		/// </summary>
		public static DataValueType operator /(DataValueType left, DataValueType right)
		{
			double l = left;
			double r = right;

			if(double.IsNaN(l) || double.IsNaN(r))
			{
				return double.NaN;
			}

			// Division by zero takes its result from l alone: 0/0 gives NaN, 5/0 positive infinity
			// and -5/0 negative infinity, whatever the sign of the zero divisor.
			if(r != 0)
			{
				return l / r;
			}

			if(l == 0)
			{
				return double.NaN;
			}

			if(l > 0)
			{
				return double.PositiveInfinity;
			}

			return double.NegativeInfinity;
		}

		/// <summary>
		/// Less Than
		/// </summary>
		public static bool operator <(DataValueType left, DataValueType right)
		{
			// Null sides or mixed types are ranked by ObjectUtil.Compare, read as less-than only
			// when it returns exactly -1.
			if(left is null || right is null || left.Type != right.Type)
			{
				return ObjectUtil.Compare(left, right) == -1;
			}

			switch(left.Type)
			{
				case "number":
					var lN = left._numberValue;
					var rN = right._numberValue;
					// The lifted < is already false when either side lacks a value, and any
					// comparison with NaN is false, so NaN is never less than anything.
					return lN < rN && lN.HasValue && rN.HasValue;
				case "string":
					// Strings order by LocaleCompare; again only an exact -1 counts.
					return JsAlias.String.LocaleCompare(left._stringValue, right._stringValue) == -1;
				case "date":
					return (Date)left.Value < (Date)right.Value;
				case "boolean":
					// false ranks as 0 and anything else as 1, so only false < true holds.
					int lB = left._booleanValue != false ? 1 : 0;
					int rB = right._booleanValue != false ? 1 : 0;
					return lB < rB;
				default:
					return false;
			}
		}

		/// <summary>
		/// Larger Than
		/// </summary>
		public static bool operator >(DataValueType left, DataValueType right)
		{
			// Mirrors the less-than operator, with 1 in place of -1 and each comparison reversed.
			if(left is null || right is null || left.Type != right.Type)
			{
				return ObjectUtil.Compare(left, right) == 1;
			}

			switch(left.Type)
			{
				case "number":
					var lN = left._numberValue;
					var rN = right._numberValue;
					return lN > rN && lN.HasValue && rN.HasValue;
				case "string":
					return JsAlias.String.LocaleCompare(left._stringValue, right._stringValue) == 1;
				case "date":
					return (Date)left.Value > (Date)right.Value;
				case "boolean":
					int lB = left._booleanValue != false ? 1 : 0;
					int rB = right._booleanValue != false ? 1 : 0;
					return lB > rB;
				default:
					return false;
			}
		}

		/// <summary>
		/// Strictly equal to
		/// </summary>
		public static bool operator ==(DataValueType left, DataValueType right)
		{
			// Resolves to the static Equals below, so two NaN numbers compare equal here, unlike
			// plain double ==.
			return Equals(left, right);
		}

		/// <summary>
		/// Not equal to
		/// </summary>
		public static bool operator !=(DataValueType left, DataValueType right)
		{
			return !Equals(left, right);
		}

		/// <summary>
		/// Equal to
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj is DataValueType dataValue)
			{
				return Equals(this, dataValue);
			}
			// base is object, so a non-DataValueType argument is compared by reference, which
			// yields false.
			return base.Equals(obj);
		}

		/// <summary>
		/// Get HashCode
		/// </summary>
		public override int GetHashCode()
		{
			// Hashes only the typed field for the current Type, so equal numbers, strings and
			// booleans share a hash code.
			switch(Type)
			{
				case "number":
					return _numberValue.GetHashCode();
				case "date":
					return _dateValue.GetHashCode();
				case "boolean":
					return _booleanValue.GetHashCode();
				case "string":
					return _stringValue.GetHashCode();
				default:
					return base.GetHashCode();
			}
		}

		#region String Methods
		/// <summary>
		/// toString
		/// </summary>
		public override string ToString()
		{
			return toString();
		}

		/// <summary>
		/// toLowerCase
		/// </summary>
		public string toLowerCase()
		{
			// ToLower applies the current culture's casing rules.
			return toString().ToLower();
		}
		#endregion

		/// <summary>
		/// Get the string value
		/// </summary>
		public string toString()
		{
			// Bools print as lowercase "true" or "false", and doubles use the invariant culture,
			// so 1.5 prints "1.5" under any locale; other objects, such as a boxed int kept by the
			// object constructor, use their own ToString.
			var val = this.Value;
			var date = val as JsAlias.Date;
			if(date != null)
			{
				return date.toString();
			}
			if(val is bool boolean)
			{
				return boolean ? "true" : "false";
			}
			if(val is double number)
			{
				return number.ToString(CultureInfo.InvariantCulture);
			}
			return val.ToString();
		}

		/// <summary>
		/// Get the number value
		/// </summary>
		public double valueOf()
		{
			// Only numbers and dates convert; a date yields its Date getTime value, and string or
			// boolean values throw NotImplementedException carrying the type name.
			switch(Type)
			{
				case "number":
					return _numberValue.Value;
				case "date":
					return ((JsAlias.Date)Value).getTime();
				case "string":
				case "boolean":
				default:
					throw new NotImplementedException(Type);
			}
		}

		private static string GetTypeOfObject(object value)
		{
			// Exact type checks come first; other numeric types fall to ObjectUtil.IsNumberValue,
			// and null is returned for anything unrecognised so the constructor rejects it unless
			// toDataType overrides.
			System.Type type = value.GetType();
			if(type == typeof(string))
			{
				return "string";
			}
			if(type == typeof(double))
			{
				return "number";
			}
			if(type == typeof(bool))
			{
				return "boolean";
			}
			if(type == typeof(DateTime) || type == typeof(JsAlias.Date))
			{
				return "date";
			}
			if(ObjectUtil.IsNumberValue(value))
			{
				return "number";
			}
			return null;
		}

		/// <summary>
		/// The DataValueType equals to.
		/// </summary>
		public static bool Equals(DataValueType left, DataValueType right)
		{
			// Casting to object makes these plain reference checks, so the overloaded == is not
			// re-entered.
			bool leftObjIsNull = (object)left == null;
			bool rightObjIsNull = (object)right == null;
			//both are null
			if(leftObjIsNull && rightObjIsNull)
			{
				return true;
			}

			if(leftObjIsNull || rightObjIsNull)
			{
				return false;
			}

			//Both different data types are not equal
			if(left.Type != right.Type)
			{
				return false;
			}

			switch(left.Type)
			{
				case "number":
					// Two NaN numbers count as equal so that equality is reflexive; otherwise both
					// the value and its presence must match.
					if(left._numberValue.HasValue && double.IsNaN(left._numberValue.Value) && right._numberValue.HasValue && double.IsNaN(right._numberValue.Value))
					{
						return true;
					}
					return left._numberValue.GetValueOrDefault() == right._numberValue.GetValueOrDefault() && left._numberValue.HasValue == right._numberValue.HasValue;
				case "string":
					return left._stringValue == right._stringValue;
				case "date":
					// Dates compare through Date.Equals on the Value objects, which Value creates
					// on demand.
					return ((Date)left.Value).Equals((Date)right.Value);
				case "boolean":
					var a = left._booleanValue;
					var b = right._booleanValue;
					return a.GetValueOrDefault() == b.GetValueOrDefault() && a.HasValue == b.HasValue;
				default:
					// Constructors only assign the four handled type names, so values built by
					// this class do not reach this branch.
					throw new NotSupportedException(left.Type);
			}
		}
	}
}
