using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// KeyValuePair class
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Converter))]
	public sealed class KeyValuePair
	{
        private readonly string _key;
        private readonly object _value;
        private readonly ICustomPropertyValueValidator _validator;
        /// <summary>
        /// Defaults to true for the private parameterless constructor.
        /// </summary>
        private readonly bool _isPointOverridable = true;

        private KeyValuePair(){}
        
        /// <summary>
		/// Constructor
		/// </summary>
		/// <param name="key">The key</param>
		/// <param name="value">The value</param>
		public KeyValuePair(string key, object value) : this(key, value, true){}
        
        /// <summary>
		/// Constructor
		/// </summary>
		/// <param name="key">The key</param>
		/// <param name="value">The value</param>
		/// <param name="isPointOverridable">True is this properties can be overrided by series or point customizations</param>
		public KeyValuePair(string key, object value, bool isPointOverridable)
        {
            _key = key;
            _value = value;
            _isPointOverridable = isPointOverridable;
        }

        /// <summary>
		/// Constructor
		/// </summary>
		/// <param name="key">The key</param>
		/// <param name="value">The value</param>
		/// <param name="validator">Validator of value</param>
		public KeyValuePair(string key, object value, ICustomPropertyValueValidator validator) : this(key, value, validator, true) 
        {}
        
        /// <summary>
		/// Constructor
		/// </summary>
		/// <param name="key">The key</param>
		/// <param name="value">The value</param>
		/// <param name="validator">Validator of value</param>
		/// <param name="isPointOverridable">True is this properties can be overrided by series or point customizations</param>
		public KeyValuePair(string key, object value, ICustomPropertyValueValidator validator, bool isPointOverridable)
        {
            _key = key;
            _value = value;
            _validator = validator;
            _isPointOverridable = isPointOverridable;
        }

        /// <summary>
		/// The value
		/// </summary>
		public object Value
        {
            get { return _value; }
        }

        /// <summary>
		/// The key
		/// </summary>
        public string Key
        {
            get { return _key; }
        }

        /// <summary>
        /// Validator
        /// </summary>
        public ICustomPropertyValueValidator Validator
        {
            get { return _validator; }
        }

        /// <summary>
        /// This properties can be overrided by series or point customizations
        /// </summary>
        public bool IsPointOverridable
        {
            get { return _isPointOverridable; }
        }

        internal sealed class Converter : TypeConverter
        {
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(InstanceDescriptor))
                {
                    return true;
                }
                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(InstanceDescriptor))
                {
                    var wrapper = new KeyValuePairWrapper(value);
                    // Generated code uses the (key, value) constructor only, so a validator and a
                    // false IsPointOverridable do not appear in it.
                    return new InstanceDescriptor(typeof(KeyValuePair).GetConstructor(new Type[] { typeof(string), typeof(object) }), new object[] { wrapper.Key, wrapper.Value });
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }

            /// <summary>
            /// Reads Key and Value through PropertyValueHelper from the object handed to the
            /// converter.
            /// </summary>
            private class KeyValuePairWrapper : PropertyValueHelper
            {
                private readonly object _wrapper;
                public KeyValuePairWrapper(object wrapper)
                {
                    _wrapper = wrapper;
                }

                public string Key
                {
                    get
                    {
                        KeyValuePair pair = null;
                        // The lambda body names the property to read; the captured null pair is
                        // never dereferenced by the lambda's parameter.
                        return GetPropertyValue<KeyValuePair, string>(_wrapper, (KeyValuePair @_) => pair.Key); 
                    }
                }

                public object Value
                {
                    get
                    {
                        KeyValuePair pair = null;
                        return GetPropertyValue<KeyValuePair, object>(_wrapper, (KeyValuePair @_) => pair.Value); 
                    }
                }
            }
        }
	}
}
