using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Xml;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// Represents nullable Boolean value.
    /// </summary>
    [Serializable, TypeConverter(typeof(Converter))]
    public struct NullableBoolean : IComparable
    {
        private readonly bool _hasValue;
        private readonly bool _value;

        /// <summary>
        /// Initializes new instance of the <see cref="NullableBoolean">NullableBoolean</see> class with the specified value.
        /// </summary>
        /// <param name="value">A Boolean value.</param>
        public NullableBoolean(bool value)
        {
            _hasValue = true;
            _value = value;
        }
        /// <summary>
        /// Initializes new instance of the <see cref="NullableBoolean">NullableBoolean</see> class by deserializing state from XML.
        /// </summary>
        /// <param name="xml">XML string to deserialize state from.</param>
        public NullableBoolean(string xml)
            :this(xml, null)
        {
        }
        /// <summary>
        /// Initializes new instance of the <see cref="NullableBoolean">NullableBoolean</see> class by deserializing state from XML.
        /// </summary>
        /// <param name="xml">XML string to deserialize state from.</param>
        /// <param name="context">Serialization context.</param>
        public NullableBoolean(string xml, GraphXmlSerializationContext context)
        {
            // Both fields must be assigned before the struct constructor can run other code; an
            // unparsable or empty document leaves the value unset.
            _hasValue = false;
            _value = false;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // DTD processing is prohibited and no resolver is set, so the XML cannot pull in
            // external entities.
            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null };
            using (System.Xml.XmlReader reader = XmlReader.Create(new System.IO.StringReader(xml), settings))
            {
                doc.Load(reader);
            }
            if (doc.FirstChild != null)
            {
                string valueAsString = doc.FirstChild.InnerText;
                // Boolean.TryParse accepts "True" or "False" in any case; anything else leaves the
                // value unset and the stored bool false.
                _hasValue = !String.IsNullOrEmpty(valueAsString) && Boolean.TryParse(valueAsString, out _value);
            }
        }

        /// <summary>
        /// Ordering rule: an unset value sorts before any set value, two unset values are equal,
        /// and false sorts before true.
        /// </summary>
        private static int Compare(NullableBoolean n1, NullableBoolean n2)
        {
            if (n1._hasValue)
            {
                return n2._hasValue ? Comparer.Default.Compare(n1._value, n2._value) : 1;
            }
            return n2._hasValue ? -1 : 0;
        }


        /// <summary>
        /// Provides a conversion of a <see cref="Boolean"/> value to a<see cref="NullableBoolean"/> by supplying a new <see cref="NullableBoolean"/>.
        /// </summary>
        /// <param name="value">A Boolean value.</param>
        public static implicit operator NullableBoolean(bool value)
        {
            return new NullableBoolean(value);
        }

        /// <summary>
        /// Provides a conversion of a <see cref="NullableBoolean"/> value to a<see cref="Boolean"/> by supplying a new <see cref="Boolean"/>.
        /// </summary>
        /// <param name="value">A NullableBoolean value.</param>
        public static explicit operator Boolean(NullableBoolean value)
        {
            // An unset value converts to false, so the cast cannot tell "auto" from false.
            return value._value;
        }


        public static bool operator ==(NullableBoolean x, NullableBoolean y)
        {
            // Both branches reduce to the same comparison, which treats two unset values as equal.
            return x._hasValue ? x.Equals(y) : y.Equals(x);
        }

        public static bool operator !=(NullableBoolean x, NullableBoolean y)
        {
            return x._hasValue ? !x.Equals(y) : !y.Equals(x);
        }

        /// <summary>
        /// Compares this NullableBoolean instance to another object. NullableBooleans are the same if they both have the same value or both are empty
        /// </summary>
        /// <param name="other">The Object to compare to.</param>
        /// <returns>true if the obj parameter is an instance of NullableBoolean class and all values are the same or both are empty.</returns>
        public override bool Equals(object other)
        {
            return other is NullableBoolean && CompareTo((NullableBoolean)other) == 0;
        }

        /// <summary>
        /// Compares this NullableBoolean instance to another object. NullableBooleans are the same if they both have the same value or both are empty
        /// </summary>
        /// <param name="other">The Object to compare to.</param>
        /// <returns>true if the other parameter has the same value or both are empty.</returns>
        public bool Equals(NullableBoolean other)
        {
            return Compare(this, other) == 0;
        }

        /// <summary>
        /// Returns the hash code for this NullableBoolean.
        /// </summary>
        /// <returns>The hash code for NullableBoolean.</returns>
        public override int GetHashCode()
        {
            // Unset hashes to 0, the same as false.
            return _hasValue ? _value.GetHashCode() : 0;
        }

        /// <summary>
        /// Converts the value of the current NullableBoolean object to its equivalent String representation.
        /// </summary>
        /// <returns>The String representation of the current NullableBoolean object.</returns>
        public override string ToString()
        {
            return _hasValue ? _value.ToString() : String.Empty;
        }

        int IComparable.CompareTo(object other)
        {
            // A non-NullableBoolean argument throws an InvalidCastException, and null throws a
            // NullReferenceException on unboxing.
            return CompareTo((NullableBoolean)other);
        }

        /// <summary>
        /// Compares this NullableBoolean object to another NullableBoolean object and comparison result which is an integer that indicates whether the value in other 
        /// is less than, equal to, or greater than this NullableBoolean instance value.
        /// </summary>
        /// <returns>An signed 32-bit integer value indicating whether the value of the other is less than, equal to, or greater than
        /// the value of this NullableBoolean instance. Return values are: 
        /// Value Condition 
        /// Less than zero  This NullableBoolean is ordered before other. 
        /// Zero    This NullableBoolean is ordered at the same position in the sort order as other. 
        /// Greater than zero   This NullableBoolean is ordered after other.
        /// </returns>
        public int CompareTo(NullableBoolean other)
        {
            return Compare(this, other);
        }
        
        /// <summary>
        /// Determines whether current instance of NullableBoolean has a value.
        /// </summary>
        public bool HasValue
        {
            get { return _hasValue; }
        }
        /// <summary>
        /// Determines whether current instance of NullableBoolean has a Boolean value.
        /// </summary>
        public bool Value
        {
            get { return _value; }
        }
        #region TypeConverter
        internal sealed class Converter : BooleanConverter
        {
            TypeConverter.StandardValuesCollection values;
            const string NullValueString = "Auto";
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value is string)
                {
                    string nullableBooleanAsString = ((string)value).Trim();
                    // Empty, whitespace-only or "Auto" input gives the unset value; the null test
                    // cannot succeed after Trim.
                    if ((null == nullableBooleanAsString) || (0 == nullableBooleanAsString.Length) || (nullableBooleanAsString == NullValueString))
                    {
                        return new NullableBoolean();
                    }
                    else
                    {
                        // The untrimmed input goes to BooleanConverter, which parses it as true or
                        // false.
                        return new NullableBoolean((bool)base.ConvertFrom(context, culture, value));
                    }
                }
                return base.ConvertFrom(context, culture, value);
            }
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    NullableBooleanWrapper nullableBooleanWrapper = new NullableBooleanWrapper(value);
                    if (nullableBooleanWrapper.HasValue)
                    {
                        return nullableBooleanWrapper.Value.ToString();
                    }
                    // Unset values show as "Auto", matching what ConvertFrom accepts back.
                    return NullValueString;
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                if (null == values)
                {
                     // Null stands for the "Auto" entry in the drop-down; the list is built once
                     // per converter instance.
                     values = new TypeConverter.StandardValuesCollection( new ArrayList { null, new NullableBoolean(true), new NullableBoolean(false) });
                }
                return values;
            }
            private class NullableBooleanWrapper : GrapeCity.ActiveReports.Chart.Internal.PropertyValueHelper
            {
                private readonly object _wrapper;

                public NullableBooleanWrapper(object wrapper)
                {
                    _wrapper = wrapper;
                }

                public bool HasValue
                {
                    get
                    {
                        NullableBoolean nb = new NullableBoolean();
                        // The lambda names the property to read from the wrapped value; the local
                        // instance is never read.
                        return GetPropertyValue(_wrapper, (NullableBoolean @_) => nb.HasValue);
                    }
                }
                public bool Value
                {
                    get
                    {
                        NullableBoolean nb = new NullableBoolean();
                        return GetPropertyValue(_wrapper, (NullableBoolean @_) => nb.Value);
                    }
                }
            }
        }
        #endregion
    }
}
