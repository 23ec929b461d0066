using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
  /// <summary>
  /// Represents an object that can have boolean value or can be null.
  /// </summary>
  [TypeConverter(typeof(NullableBoolean.NullableBooleanConverter))]
  [Serializable]
  public struct NullableBoolean : IComparable
  {
    /// <summary>
    /// The default value of this struct has no value, so default(NullableBoolean) and new
    /// NullableBoolean() both stand for the automatic setting.
    /// </summary>
    private bool _hasValue;
    private bool _value;

    /// <summary>
    /// Initializes a new instance of the <see cref="NullableBoolean"/> structure.
    /// </summary>
    /// <param name="value">The value of the structure.</param>
    public NullableBoolean(bool value)
    {
      _hasValue = true;
      this._value = value;
    }

    public NullableBoolean(string xml)
      : this(xml, null)
    {
    }

    public NullableBoolean(string xml, GraphXmlSerializationContext context)
    {
      _hasValue = false;
      this._value = false;
      var xmlDoc = new XmlDocument();
      xmlDoc.Load(new StringReader(xml));
      // An empty document leaves both fields false, so the result has no value.
      if (xmlDoc.FirstChild != null)
      {
        var valueText = xmlDoc.FirstChild.InnerText;
        // Text that is empty or does not parse as a boolean leaves the struct without a value;
        // TryParse then also resets the stored value to false.
        _hasValue = !string.IsNullOrEmpty(valueText) && bool.TryParse(valueText, out _value);
      }
    }

    /// <summary>
    /// Ordering puts a missing value before any value and false before true, and two missing values
    /// compare as equal.
    /// </summary>
    private static int Comp(NullableBoolean x, NullableBoolean y)
    {
      if (x._hasValue)
      {
        return y._hasValue ? Comparer.Default.Compare(x._value, y._value) : 1;
      }

      return y._hasValue ? -1 : 0;
    }

    /// <summary>
    /// Performs an implicit conversion from the <see cref="T:System.Boolean"/> type to the <see cref="T:NullableBoolean"/> type.
    /// </summary>
    /// <param name="value">The boolean value to convert.</param>
    /// <returns>A new instance of the nullable boolean value that contains the specified boolean value.</returns>
    public static implicit operator NullableBoolean(bool value)
    {
      return new NullableBoolean(value);
    }

    /// <summary>
    /// Performs an explicit conversion from the <see cref="T:NullableBoolean"/> type to the <see cref="T:System.Boolean"/> type.
    /// </summary>
    /// <param name="value">The nullable boolean value to convert.</param>
    /// <returns>The boolean value contained in the nullable boolean value.</returns>
    public static explicit operator bool(NullableBoolean value)
    {
      // A missing value converts to false here without any error, because the stored value is
      // false whenever no value was set.
      return value._value;
    }

    /// <summary>
    /// Compares two nullable boolean values for equality.
    /// </summary>
    /// <param name="x">The first nullable boolean value to compare.</param>
    /// <param name="y">The second nullable boolean value to compare.</param>
    /// <returns>true if the two nullable boolean values are equal; otherwise, false.</returns>
    public static bool operator ==(NullableBoolean x, NullableBoolean y)
    {
      // When the left side has no value, the call is turned around so that equality is always
      // judged by the same three-way comparison.
      return x._hasValue ? x.Equals(y) : y.Equals(x);
    }

    /// <summary>
    /// Computes a comparison of two nullable boolean values to determine equality.
    /// </summary>
    /// <param name="x">The first nullable boolean value to compare.</param>
    /// <param name="y">The second nullable boolean value to compare.</param>
    /// <returns>true if the two nullable boolean values are not equal; otherwise, false.</returns>
    public static bool operator !=(NullableBoolean x, NullableBoolean y)
    {
      return x._hasValue ? !x.Equals(y) : !y.Equals(x);
    }

    /// <summary>
    /// Determines whether the specified <see cref="NullableBoolean"/> object is equal to this instance.
    /// </summary>
    /// <param name="other">The object to compare to this instance.</param>
    /// <returns>
    ///   <b>true</b> if this instance is equal to the specified object; otherwise, <b>false</b>.
    /// </returns>
    public override bool Equals(object other)
    {
      return other is NullableBoolean && CompareTo((NullableBoolean)other) == 0;
    }

    /// <summary>
    /// Determines whether the specified <see cref="NullableBoolean"/> object is equal to this object.
    /// </summary>
    /// <param name="other">The object to compare to this instance.</param>
    /// <returns>
    ///   <b>true</b> if this instance is equal to the specified object; otherwise, <b>false</b>.
    /// </returns>
    public bool Equals(NullableBoolean other)
    {
      return Comp(this, other) == 0;
    }

    /// <summary>
    /// Returns a hash for this instance.
    /// </summary>
    /// <returns>A hash for the current <see cref="NullableBoolean"/>.</returns>
    public override int GetHashCode()
    {
      // Every value without a value hashes to 0, which agrees with Comp treating all of them as
      // equal.
      return _hasValue ? _value.GetHashCode() : 0;
    }

    /// <summary>
    /// Converts the value of this instance to its equivalent <see cref="T:System.String"/> representation.
    /// </summary>
    /// <returns>
    /// The <see cref="T:System.String"/> representation of the boolean value of this instance, or an empty string if there is no value.
    /// </returns>
    public override string ToString()
    {
      return _hasValue ? _value.ToString() : string.Empty;
    }

    #region IComparable Members

    int IComparable.CompareTo(object obj)
    {
      // A value of another type makes the cast throw, and null throws as well, because this is an
      // unboxing to a struct.
      return CompareTo((NullableBoolean)obj);
    }

    #endregion

    #region CompareTo Members

    /// <summary>
    /// Compares this instance of the nullable boolean object with another object of the same type
    /// and returns an integer that indicates whether this instance precedes, follows, or appears in the same position in the sort order as the specified object.
    /// </summary>
    /// <param name="other">The object to compare.</param>
    /// <returns>
    /// A signed integer that indicates the relative order of this instance and <i>obj</i>.
    /// Less than 0 - this instance precedes <i>obj</i>.
    /// 0 - this instance is in the same position in the sort order as <i>obj</i>.
    /// Greater than 0 - this instance follows <i>obj</i>.
    /// </returns>
    public int CompareTo(NullableBoolean other)
    {
      return Comp(this, other);
    }

    #endregion

    /// <summary>
    /// Determines whether the nullable type has a value.
    /// </summary>
    /// <returns>
    /// <b>true</b> if the <see cref="NullableBoolean"/> object has a value; otherwise, <b>false</b>.
    /// </returns>
    public bool HasValue
    {
      get { return _hasValue; }
    }

    /// <summary>
    /// Returns the value of the current nullable boolean object if a value is assigned to it.
    /// </summary>
    public bool Value
    {
      get { return _value; }
    }

    internal sealed class NullableBooleanConverter : BooleanConverter
    {
      private StandardValuesCollection _standardValues;

      private const string NullValueString = "Auto";

      public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
      {
        if (value is string)
        {
          string text = ((string)value).Trim();
          // Blank text, or text that matches the resource string, produces the value with no
          // value; any other text goes to the boolean parser, which throws on text it cannot read.
          if (text == string.Empty || text == ResourceStringTable.GetResourceString(23581))
          {
            return new NullableBoolean();
          }
          return new NullableBoolean((bool)base.ConvertFrom(context, culture, value));
        }
        return base.ConvertFrom(context, culture, value);
      }


      public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
      {
        if (destinationType == typeof(string))
        {
          var nb = new NullableBooleanPropertyAccessor(value);
          // Formatting goes through the property accessor, so the displayed text comes from
          // whatever the accessor reads for HasValue and Value on the target.
          return nb.EvaluateHasValue
            ? nb.EvaluateValue.ToString()
            : ResourceStringTable.GetResourceString(23587);
        }
        return base.ConvertTo(context, culture, value, destinationType);
      }

      public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
        // The list is built once per converter and then reused; its first entry is null, which is
        // the choice offered for the automatic setting.
        if (_standardValues == null)
          _standardValues = new StandardValuesCollection(new object[] { null, new NullableBoolean(true), new NullableBoolean(false) });
        return _standardValues;
      }

      internal class NullableBooleanPropertyAccessor : PropertyExpressionHelper
      {
        private readonly object _target;

        public NullableBooleanPropertyAccessor(object target)
        {
          _target = target;
        }

        public bool EvaluateHasValue
        {
          get
          {
            NullableBoolean nullableValue = default(NullableBoolean);
            return GetPropertyValue<NullableBoolean, bool>(_target, v => nullableValue.HasValue);
          }
        }

        public bool EvaluateValue
        {
          get
          {
            NullableBoolean nullableValue = default(NullableBoolean);
            return GetPropertyValue<NullableBoolean, bool>(_target, v => nullableValue.Value);
          }
        }
      }
    }
  }
}
