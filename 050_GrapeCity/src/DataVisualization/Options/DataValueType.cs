/*
 * Wraps one value as a script-style number, string, boolean or date, tagged by the string in Type,
 * with implicit conversions and operators that follow script rules. Each constructor fills one
 * typed field, and the internal one also keeps the raw object. Value builds the raw object on
 * demand from whichever typed field is set, and toString, date comparison and the Date conversion
 * read through it. Conversions to double and DateTime use the typed field when Type matches and
 * otherwise pass Value to ObjectUtil. Arithmetic goes through the double conversion, while + joins
 * the two string forms.
 */
using System;
using System.Globalization;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
  public class DataValueType
  {
    /// <summary>
    /// Holds the object that Value returns. The internal constructor sets it; otherwise Value fills
    /// it on first read.
    /// </summary>
    private object rawValue;
    private double? numberValue;
    private DateTime? dateValue;
    private bool? boolValue;
    private string stringValue;
    /// <summary>
    /// Holds "number", "string", "boolean" or "date"; equality, ordering and the conversions all
    /// switch on this tag.
    /// </summary>
    private string type;

    internal DataValueType(object value, string type = (string) null)
    {
      if (value == null)
        throw new ArgumentNullException(nameof (value));
      this.rawValue = value;
      string str = type ?? DataValueType.GetTypeName(value);
      switch (str)
      {
        case "string":
          this.stringValue = (string) value;
          break;
        case "number":
          this.numberValue = new double?(Convert.ToDouble(value));
          break;
        case "boolean":
          this.boolValue = new bool?((bool) value);
          break;
        // A plain DateTime is stored twice: in dateValue, and wrapped as a Date in rawValue. This
        // way Value returns a Date for every date, which the date cases of the comparison
        // operators cast to.
        case "date":
          Date date = value as Date;
          if (date != null)
          {
            this.dateValue = new DateTime?(date.localDateTime);
            break;
          }
          this.dateValue = new DateTime?((DateTime) value);
          this.rawValue = (object) new Date((DateTime) value, (TimeZoneInfo) null);
          break;
        default:
          throw new ArgumentException("value type should be 'number', 'string', 'boolean' or 'date'.");
      }
      this.Type = str;
    }

    /// <summary>
    /// The private constructors serve the implicit operators. They leave rawValue null, so Value
    /// creates it later, and they reject a null input with ArgumentNullException.
    /// </summary>
    private DataValueType(double? value)
    {
      if (!value.HasValue)
        throw new ArgumentNullException(nameof (value));
      this.Type = "number";
      this.numberValue = value;
    }

    private DataValueType(bool? value)
    {
      if (!value.HasValue)
        throw new ArgumentNullException(nameof (value));
      this.Type = "boolean";
      this.boolValue = value;
    }

    private DataValueType(DateTime? value)
    {
      if (!value.HasValue)
        throw new ArgumentNullException(nameof (value));
      this.Type = "date";
      this.dateValue = value;
    }

    public string Type
    {
      get
      {
        return this.type;
      }
      private set
      {
        this.type = value;
      }
    }

    public object Value
    {
      get
      {
        if (this.rawValue != null)
          return this.rawValue;
        // Only one typed field is set, so the order of these checks does not change the result. A
        // date is wrapped with a null time zone, the same way the internal constructor wraps one.
        if (this.numberValue.HasValue)
          this.rawValue = (object) this.numberValue.Value;
        else if (this.boolValue.HasValue)
          this.rawValue = (object) this.boolValue.Value;
        else if (this.dateValue.HasValue)
          this.rawValue = (object) new Date(this.dateValue.Value, (TimeZoneInfo) null);
        else if (this.stringValue != null)
          this.rawValue = (object) this.stringValue;
        return this.rawValue;
      }
    }

    public static implicit operator DataValueType(double value)
    {
      return new DataValueType(new double?(value));
    }

    public static implicit operator double(DataValueType obj)
    {
      if (obj.Type != "number")
        return ObjectUtil.ToDouble(obj.Value);
      return obj.numberValue.Value;
    }

    public static implicit operator DataValueType(double? value)
    {
      if (!value.HasValue)
        return (DataValueType) null;
      return new DataValueType(new double?(value.Value));
    }

    public static implicit operator double?(DataValueType obj)
    {
      // This == is the overloaded operator, which calls the static Equals, where two nulls compare
      // equal. It tests for null without touching Type.
      if (obj == (DataValueType) null)
        return new double?();
      return new double?((double) obj);
    }

    /// <summary>
    /// Convert.ToInt32 rounds to the nearest even integer, so 2.5 becomes 2 and 3.5 becomes 4. NaN
    /// or an out-of-range value throws OverflowException.
    /// </summary>
    public static implicit operator int(DataValueType obj)
    {
      return Convert.ToInt32((double) obj);
    }

    public static implicit operator DataValueType(string value)
    {
      // A null string yields a null wrapper instead of the ArgumentNullException the constructor
      // would throw.
      if (value == null)
        return (DataValueType) null;
      return new DataValueType((object) value, "string");
    }

    public static implicit operator string(DataValueType obj)
    {
      if ((object) obj == null)
        return (string) null;
      return obj.toString();
    }

    public static implicit operator DataValueType(bool value)
    {
      return new DataValueType(new bool?(value));
    }

    public static implicit operator DataValueType(bool? value)
    {
      if (!value.HasValue)
        return (DataValueType) null;
      return new DataValueType(value);
    }

    public static implicit operator DataValueType(DateTime value)
    {
      return new DataValueType(new DateTime?(value));
    }

    public static implicit operator DateTime(DataValueType obj)
    {
      // Only a date-typed value reads dateValue directly; every other type is parsed from Value by
      // ObjectUtil.ToDateTime.
      if (obj.Type == "date")
        return obj.dateValue.Value;
      return ObjectUtil.ToDateTime(obj.Value);
    }

    public static implicit operator DataValueType(DateTime? value)
    {
      if (!value.HasValue)
        return (DataValueType) null;
      return new DataValueType(value);
    }

    public static implicit operator DateTime?(DataValueType obj)
    {
      if ((object) obj == null)
        return new DateTime?();
      return new DateTime?((DateTime) obj);
    }

    public static implicit operator DataValueType(Date value)
    {
      if (value == null)
        return (DataValueType) null;
      return new DataValueType((object) value, "date");
    }

    /// <summary>
    /// For a date, the stored Date in Value is returned as is. Any other type is converted through
    /// ObjectUtil.ToDateTime and wrapped with a null time zone.
    /// </summary>
    public static implicit operator Date(DataValueType obj)
    {
      if ((object) obj == null)
        return (Date) null;
      object obj1 = obj.Value;
      if (obj.Type != "date")
        return new Date(ObjectUtil.ToDateTime(obj1), (TimeZoneInfo) null);
      Date date = obj1 as Date;
      if (date != null)
        return date;
      return new Date(obj.dateValue.Value, (TimeZoneInfo) null);
    }

    /// <summary>
    /// + always concatenates, even for two numbers: 1 + 2 converts each side to "1" and "2" and
    /// returns "12".
    /// </summary>
    public static string operator +(DataValueType left, DataValueType right)
    {
      return (string) left + (string) right;
    }

    public static DataValueType operator -(DataValueType left, DataValueType right)
    {
      double num = (double) left;
      double num2 = (double) right;
      // NaN on either side short-circuits to a NaN wrapper before the subtraction.
      if (double.IsNaN(num) || double.IsNaN(num2))
        return (DataValueType) double.NaN;
      return (DataValueType) (num - num2);
    }

    public static DataValueType operator *(DataValueType left, DataValueType right)
    {
      double num = (double) left;
      double num2 = (double) right;
      if (double.IsNaN(num) || double.IsNaN(num2))
        return (DataValueType) double.NaN;
      return (DataValueType) (num * num2);
    }

    public static DataValueType operator /(DataValueType left, DataValueType right)
    {
      double num = (double) left;
      double num2 = (double) right;
      if (double.IsNaN(num) || double.IsNaN(num2))
        return (DataValueType) double.NaN;
      // A zero divisor is handled by sign instead of by plain division. 0/0 gives NaN, 5/0 gives
      // +Infinity and -5/0 gives -Infinity. Because -0.0 != 0.0 is false, 3 / -0 also reaches this
      // branch and yields +Infinity.
      if (num2 != 0.0)
        return (DataValueType) (num / num2);
      if (num == 0.0)
        return (DataValueType) double.NaN;
      if (num > 0.0)
        return (DataValueType) double.PositiveInfinity;
      return (DataValueType) double.NegativeInfinity;
    }

    public static bool operator <(DataValueType left, DataValueType right)
    {
      // A null operand or mismatched types go to ObjectUtil.Compare, and only a result of exactly
      // -1 counts as less.
      if ((object) left == null || (object) right == null || left.Type != right.Type)
        return ObjectUtil.Compare(left, right) == -1;
      switch (left.Type)
      {
        case "number":
          double? nullable1 = left.numberValue;
          double? nullable2 = right.numberValue;
          // Both values are set for number-typed wrappers. The HasValue terms make the result
          // false unless both exist, and any NaN also compares false.
          return nullable1.GetValueOrDefault() < nullable2.GetValueOrDefault() & nullable1.HasValue & nullable2.HasValue;
        case "boolean":
          // Booleans order as 0 and 1, so only false < true holds.
          return (left.boolValue != false ? 1 : 0) < (right.boolValue != false ? 1 : 0);
        case "date":
          return (Date) left.Value < (Date) right.Value;
        case "string":
          // Strings are ordered by TypeScript.String.Compare, and only a result of -1 counts as
          // less.
          return TypeScript.String.Compare(left.stringValue, right.stringValue) == -1;
        default:
          return false;
      }
    }

    public static bool operator >(DataValueType left, DataValueType right)
    {
      // Mirrors operator <, with a result of exactly 1 meaning greater.
      if ((object) left == null || (object) right == null || left.Type != right.Type)
        return ObjectUtil.Compare(left, right) == 1;
      switch (left.Type)
      {
        case "number":
          double? nullable3 = left.numberValue;
          double? nullable4 = right.numberValue;
          return nullable3.GetValueOrDefault() > nullable4.GetValueOrDefault() & nullable3.HasValue & nullable4.HasValue;
        case "boolean":
          return (left.boolValue != false ? 1 : 0) > (right.boolValue != false ? 1 : 0);
        case "date":
          return (Date) left.Value > (Date) right.Value;
        case "string":
          return TypeScript.String.Compare(left.stringValue, right.stringValue) == 1;
        default:
          return false;
      }
    }

    /// <summary>
    /// Both operators defer to the static Equals. They compare by value, never by reference, so two
    /// null wrappers are equal.
    /// </summary>
    public static bool operator ==(DataValueType left, DataValueType right)
    {
      return DataValueType.Equals(left, right);
    }

    public static bool operator !=(DataValueType left, DataValueType right)
    {
      return !DataValueType.Equals(left, right);
    }

    public override bool Equals(object obj)
    {
      DataValueType dataValueType = obj as DataValueType;
      // A non-wrapper argument goes to object.Equals, a reference check that is false here because
      // obj cannot be this instance.
      if ((object) dataValueType == null)
        return base.Equals(obj);
      return DataValueType.Equals(this, dataValueType);
    }

    /// <summary>
    /// The hash comes from the one typed field that is set, so wrappers with equal numbers, strings
    /// or booleans produce the same hash.
    /// </summary>
    public override int GetHashCode()
    {
      if (this.numberValue.HasValue)
        return this.numberValue.GetHashCode();
      if (this.dateValue.HasValue)
        return this.dateValue.GetHashCode();
      if (this.boolValue.HasValue)
        return this.boolValue.GetHashCode();
      if (this.stringValue != null)
        return this.stringValue.GetHashCode();
      return base.GetHashCode();
    }

    public override string ToString()
    {
      return this.toString();
    }

    /// <summary>
    /// ToLower uses the current culture's casing rules.
    /// </summary>
    public string toLowerCase()
    {
      return this.toString().ToLower();
    }

    /// <summary>
    /// Mimics script formatting: dates use Extensions.toString, booleans become lowercase
    /// "true"/"false", and doubles use the invariant culture, so 1.5 prints as "1.5" in every
    /// locale.
    /// </summary>
    public string toString()
    {
      object obj = this.Value;
      Date date = obj as Date;
      if (date != null)
        return Extensions.toString(date);
      if (obj is bool)
        return ((bool) obj) ? "true" : "false";
      if (obj is double)
        return ((double) obj).ToString((IFormatProvider) CultureInfo.InvariantCulture);
      return obj.ToString();
    }

    /// <summary>
    /// Only numbers and dates have a numeric value. A date gives Date.getTime(), and any other Type
    /// throws NotImplementedException naming the type.
    /// </summary>
    public double valueOf()
    {
      switch (this.Type)
      {
        case "number":
          return this.numberValue.Value;
        case "date":
          return ((Date) this.Value).getTime();
        default:
          throw new NotImplementedException(this.Type);
      }
    }

    public static bool Equals(DataValueType left, DataValueType right)
    {
      // Two nulls are equal and one null is unequal. Because types must match next, number 1 and
      // string "1" are not equal.
      if ((object) left == null || (object) right == null)
        return (object) left == null && (object) right == null;
      if (left.Type != right.Type)
        return false;
      switch (left.Type)
      {
        case "number":
          // Unlike IEEE comparison, two NaN numbers count as equal here, so a NaN wrapper equals
          // itself.
          if (left.numberValue.HasValue && double.IsNaN(left.numberValue.Value) && right.numberValue.HasValue && double.IsNaN(right.numberValue.Value))
            return true;
          double? nullable3 = left.numberValue;
          double? nullable4 = right.numberValue;
          return nullable3.GetValueOrDefault() == nullable4.GetValueOrDefault() && nullable3.HasValue == nullable4.HasValue;
        case "string":
          return left.stringValue == right.stringValue;
        case "boolean":
          bool? nullable1 = left.boolValue;
          bool? nullable2 = right.boolValue;
          return nullable1.GetValueOrDefault() == nullable2.GetValueOrDefault() && nullable1.HasValue == nullable2.HasValue;
        case "date":
          // Dates compare through Date.Equals on the Date objects that Value provides.
          return ((Date) left.Value).Equals((object) (Date) right.Value);
        default:
          throw new NotSupportedException(left.Type);
      }
    }

    /// <summary>
    /// Exact matches are checked first. Any other numeric type that ObjectUtil.IsNumber accepts,
    /// such as an int, maps to "number". An unrecognised type returns null, which makes the
    /// internal constructor throw.
    /// </summary>
    private static string GetTypeName(object value)
    {
      Type type = value.GetType();
      if (type == typeof (string))
        return "string";
      if (type == typeof (double))
        return "number";
      if (type == typeof (bool))
        return "boolean";
      if (type == typeof (DateTime) || type == typeof (Date))
        return "date";
      if (ObjectUtil.IsNumber(value))
        return "number";
      return (string) null;
    }
  }
}
