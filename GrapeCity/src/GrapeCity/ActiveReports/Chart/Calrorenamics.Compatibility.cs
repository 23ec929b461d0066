using System;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	#region KeyValuePair
	/// <summary>
	/// A value that should be set to series custom attributes
	/// </summary>
	[Serializable]
    [System.ComponentModel.TypeConverter(typeof(KeyValuePair.KeyValuePairConverter))]
    public sealed class KeyValuePair
    {
		private readonly string _key;
		private readonly object _value;
		private readonly ICustomPropertyValueValidator _validator;
        private readonly bool _isPointOverridable = true;

        private KeyValuePair() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="GrapeCity.ActiveReports.Chart.KeyValuePair"/> class.
		/// </summary>
		/// <param name="key">The key to be set</param>
		/// <param name="value">The value to be set</param>
        public KeyValuePair(string key, object value) : this(key, value, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GrapeCity.ActiveReports.Chart.KeyValuePair"/> class.
        /// </summary>
        /// <param name="key">The key to be set</param>
        /// <param name="value">The value to be set</param>
        /// <param name="isPointOverridable">Indicates whether to allow point properties to override this key-value pair</param>
        public KeyValuePair(string key, object value, bool isPointOverridable)
		{
			_key = key;
			_value = value;
            _isPointOverridable = isPointOverridable;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="GrapeCity.ActiveReports.Chart.KeyValuePair"/> class.
        /// </summary>
        /// <param name="key">The key to be set</param>
        /// <param name="value">The value to be set</param>
        /// <param name="validator">The validator of the value</param>
        public KeyValuePair(string key, object value, ICustomPropertyValueValidator validator) : this(key, value, validator, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GrapeCity.ActiveReports.Chart.KeyValuePair"/> class.
        /// </summary>
        /// <param name="key">The key to be set</param>
        /// <param name="value">The value to be set</param>
        /// <param name="validator">The validator of the value</param>
        /// <param name="isPointOverridable">Indicates whether to allow point properties to override this key-value pair</param>
        public KeyValuePair(string key, object value, ICustomPropertyValueValidator validator, bool isPointOverridable)
        {
            _key = key;
            _value = value;
            _validator = validator;
            _isPointOverridable = isPointOverridable;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value { get { return _value; } }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>The key.</value>
        public string Key { get { return _key; } }

        /// <summary>
        /// Gets the validator.
        /// </summary>
        /// <value>The validator.</value>
        public ICustomPropertyValueValidator Validator
        {
            get { return _validator; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="GrapeCity.ActiveReports.Chart.KeyValuePair"/> is overridable for point properties.
        /// </summary>
        /// <value><c>true</c> if allow point properties to override this key-value pair; otherwise, <c>false</c>.</value>
        public bool IsPointOverridable
        {
            get { return _isPointOverridable; }
        }

        /// <summary>
        /// Type converter for <see cref="KeyValuePair"/>
        /// </summary>
        internal sealed class KeyValuePairConverter : System.ComponentModel.TypeConverter
        {

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                    return true;
                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                {
                    // The accessor reads Key and Value through property expressions. The lambda's
                    // captured null variable is only used to name the property; it is never
                    // dereferenced here.
                    var obj = new KeyValuePairAccessor(value);
                    // Only the (string, object) constructor is emitted. The validator and
                    // IsPointOverridable are not written into designer code, so a regenerated pair
                    // gets no validator and IsPointOverridable true.
                    return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(KeyValuePair).GetConstructor(new Type[] { typeof(string), typeof(object) }),
                        new object[] { obj.Key2, obj.Value2 });
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }

            internal class KeyValuePairAccessor : PropertyExpressionHelper
            {
                private readonly object _obj;

                public KeyValuePairAccessor(object obj)
                {
                    _obj = obj;
                }

                public string Key2
                {
                    get
                    {
                        // The null variable only provides a typed member expression for
                        // GetPropertyValue to resolve against obj.
                        KeyValuePair pair = null;
                        object obj = _obj; 
                        return GetPropertyValue<KeyValuePair, string>(obj, p => pair.Key);
                    }
                }

                public object Value2
                {
                    get
                    {
                        KeyValuePair pair = null;
                        object obj = _obj;
                        return GetPropertyValue<KeyValuePair, object>(obj, p => pair.Value);
                    }
                }
            }
        }
    }
    #endregion

    #region NumericRangeValidator
    /// <summary>
    /// This class validates if value lies within a range.
    /// </summary>
    /// <example>
    ///		? new NumericRangeValidator(1,10,true).Validate(0) --> fail
    ///		? new NumericRangeValidator(1,10,true).Validate(1) --> pass
    ///		? new NumericRangeValidator(1,10,false).Validate(1) --> fail
    ///		? new NumericRangeValidator(1,10,false).Validate(2) --> pass
    ///		? new NumericRangeValidator(1,10,false).Validate(9) --> pass
    ///		? new NumericRangeValidator(1,10,false).Validate(10) --> fail
    /// </example>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(NumericRangeValidator.NumericRangeValidatorConverter))]
    public sealed class NumericRangeValidator : ICustomPropertyValueValidator
    {
    	private readonly double _min;
        private readonly double _max;
        private double _delta;

        /// <summary>
        /// Creates a new instance of the <see cref="NumericRangeValidator"/> class.
        /// </summary>
        /// <param name="min">minimum value</param>
        /// <param name="isInclusive">if true we allow equal values to minimum</param>
        public NumericRangeValidator(double min, bool isInclusive)
        {
            _min = min;
            _max = double.MaxValue;

    		SetDelta(isInclusive);
        }

    	/// <summary>
    	/// Creates a new instance of the <see cref="NumericRangeValidator"/> class.
    	/// </summary>
    	/// <param name="min">minimum value</param>
    	/// <param name="max">maximum value</param>
    	/// <param name="isInclusive">if true we allow equal values to minimum and maximum</param>
    	public NumericRangeValidator(double min, double max, bool isInclusive)
        {
            _min = min;
            _max = max;

			SetDelta(isInclusive);
        }

        /// <summary>
        /// Gets the minimum value.
        /// </summary>
        /// <value>The minimum value.</value>
        public double Min
        {
            get { return _min; }
        }

        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        /// <value>The maximum value.</value>
        public double Max
        {
            get { return _max; }
        }

		/// <summary>
		/// Gets the delta.
		/// </summary>
		/// <value>The delta.</value>
		public double Delta
		{
			get { return _delta; }
		}

		private void SetDelta(bool isInclusive)
		{
			if (isInclusive)
			{
				_delta = 0d;
			}
			else
			{
				_delta = double.Epsilon;
			}
		}

        /// <summary>
        /// Validates the value
        /// </summary>
        /// <exception cref="System.ArgumentException">if value falls outside the range</exception>
        /// <param name="value">value to validate</param>
        public void Validate(object value)
        {
            // Any IConvertible input is accepted, including numeric strings parsed with the
            // invariant culture. A null becomes 0 and is then range-checked. Non-convertible or
            // malformed values throw InvalidCastException or FormatException, not
            // ArgumentException.
            double doubleValue = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            bool isInclusive = _delta == 0d;
    		// Exclusivity is read back from the delta alone: zero means inclusive, anything else
    		// means exclusive. The delta itself is never added to a bound; comparisons switch
    		// between < and <= instead. For example, with min 1, inclusive accepts 1 and exclusive
    		// rejects it.
    		if (isInclusive ? doubleValue < _min : doubleValue <= _min)
            {
				throw new ArgumentException("Value must be greater than " + (_delta == 0d ? "or equal " : "") + "to " + _min.ToString());
            }
            // The single-bound constructor sets max to double.MaxValue. An exclusive validator
            // therefore rejects double.MaxValue itself, while an inclusive one accepts it.
            if (isInclusive ? doubleValue > _max : doubleValue >= _max)
            {
				throw new ArgumentException("Value must be less than " + (_delta == 0d ? "or equal " : "") + "to " + _max.ToString());
            }
        }

        /// <summary>
        /// Gets any value that will be accepted by the validator.
        /// </summary>
        /// <returns></returns>
        public object GetAnyValidValue()
        {
            try
            {
                Validate(0);
                return 0;
            }
            catch (ArgumentException)
            {
            }
            // When inclusive, either bound is itself valid, as long as min is not above max. The
            // sentinel checks skip a bound that was left at the type's extreme value.
            if (_delta == 0d)
            {
                if (_min != double.MinValue)
                {
                    return _min;
                }
                if (_max != double.MaxValue)
                {
                    return _max;
                }
                return 0;
            }
            if (_min != double.MinValue)
            {
                // Exclusive case: step one unit inside the bound. For example, with an exclusive
                // range of 1 to 10, this returns 2. With an exclusive range of 0 to 0.5, min + 1
                // fails and max - 1 fails, so the midpoint 0.25 is returned.
                var result = _min + 1d;
                try
                {
                    Validate(result);
                    return result;
                }
                catch (ArgumentException)
                {
                }
            }
            if (_max != double.MaxValue)
            {
                var result = _max - 1d;
                try
                {
                    Validate(result);
                    return result;
                }
                catch (ArgumentException)
                {
                }
            }
            // The midpoint is returned without validation. When min + max exceeds double.MaxValue
            // it becomes infinity.
            return (_min + _max)/2;
        }

        /// <summary>
        /// Type converter for <see cref="NumericRangeValidator"/>
        /// </summary>
        internal sealed class NumericRangeValidatorConverter : System.ComponentModel.TypeConverter
        {

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                    return true;
                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                {
                    // A null value falls through to the base converter, which is expected to fail
                    // for InstanceDescriptor.
                    if (value != null)
                    {
                        var obj = new NumericRangeValidatorAccessor(value);
                        // Max equal to double.MaxValue is how the two-argument constructor is
                        // recognised. It is emitted in that shorter form so that designer code
                        // round-trips to the same state.
                        if (obj.MaxValue == double.MaxValue)
                        {
                            return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(NumericRangeValidator).GetConstructor(new[] { typeof(double), typeof(bool) }),
                                new object[] { obj.MinValue, obj.DeltaValue == 0d });
                        }
                        return new System.ComponentModel.Design.Serialization.InstanceDescriptor(typeof(NumericRangeValidator).GetConstructor(new[] { typeof(double), typeof(double), typeof(bool) }),
                            new object[] { obj.MinValue, obj.MaxValue, obj.DeltaValue == 0d });
                    }
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }

            internal class NumericRangeValidatorAccessor : PropertyExpressionHelper
            {
                private readonly object _obj;

                public NumericRangeValidatorAccessor(object obj)
                {
                    _obj = obj;
                }

                public double MinValue
                {
                    get
                    {
                        // Same pattern as KeyValuePairAccessor: the null instance only names the
                        // property for the expression helper.
                        NumericRangeValidator validator = null;
                        object obj = _obj;
                        return GetPropertyValue<NumericRangeValidator, double>(obj, p => validator.Min);
                    }
                }

                public double MaxValue
                {
                    get
                    {
                        NumericRangeValidator validator = null;
                        object obj = _obj;
                        return GetPropertyValue<NumericRangeValidator, double>(obj, p => validator.Max);
                    }
                }

                public double DeltaValue
                {
                    get
                    {
                        NumericRangeValidator validator = null;
                        object obj = _obj;
                        return GetPropertyValue<NumericRangeValidator, double>(obj, p => validator.Delta);
                    }
                }
            }
        }
    }
    #endregion

    #region DataPoint
    /// <summary>
    /// Structure representing series data point.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(DataPoint.DataPointConverter))]
    public sealed class DataPoint : Item, StandardProperties
    {
		private static readonly PropertyInfo[] AllProperties;

		static DataPoint()
		{
			// Cached once per type. It holds every public instance property except those marked
			// GraphXmlNonSerializable. XValue and YValues are excluded and written by hand in
			// ToXml and FromXml instead.
			AllProperties = typeof(DataPoint).GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
		}

		internal override PropertyInfo[] GetProperties(GraphXmlSerializationContext context)
		{
			return AllProperties;
		}

		/// <summary>
		/// Creates a copy of this object.
		/// </summary>
		/// <returns></returns>
        public override object Clone()
		{
			// The base clone is shallow, so mutable members are copied here. XValue is only
			// deep-copied when it implements ICloneable; strings and boxed numbers are shared as
			// they are.
			var res = (DataPoint) base.Clone();
			var xValueCloneable = xValue as ICloneable;
			res.XValue = xValueCloneable == null ? xValue : xValueCloneable.Clone();
			// Clone dereferences yValues and properties unconditionally. It throws if either was
			// set to null.
			res.YValues = (DoubleArray) yValues.Clone();
			res.Properties = (CustomProperties) properties.Clone();
			return res;
		}

		/// <summary>
		/// Indicates whether this object is dirty. Dirty objects are those that has been changed since creation (currently only from a chart wizards (design-time chart representation change);
		/// is used by serialization services to account for deserialization target object contents. When such object is deserialized into an existing instance, serializer skips
		/// properties that are identical in the original and deserialized objects. This applies to all reference-type properties (such as sub-objects and/or collections).
		/// This applies to all reference types (such as sub-objects and/or collections).
		/// </summary>
		protected override bool IsDirty
		{
			get
			{
				// Always reports not dirty, so the serializer never treats a data point as
				// changed. The setter still forwards to the base class.
				return false;
			}
			set { base.IsDirty = value; }
		}

		#region Member variables

		private CustomProperties properties = new CustomProperties();
		private object xValue;
        private DoubleArray yValues;
        private bool isEmpty;
        private NullableBoolean displayInLegend;
        private string legendText = string.Empty;

        #endregion Member variables

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPoint"/> class.
        /// </summary>
        public DataPoint() : this(1)
        {
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="DataPoint"/> class.
		/// </summary>
		public DataPoint(int yValuesCount)
		{
			((IGraphItem) properties).AttachParent(this);
			// A negative count throws OverflowException from the array allocation.
			YValues = new DoubleArray(new double[yValuesCount]);
		}

        ///  <summary>
        ///  Initializes a new instance of the <see cref="DataPoint"/> class.
        ///  </summary>
        ///  <param name="xValue">The X-axis value of the point.</param>
        ///  <param name="yValues">The array of Y-axes values.</param>
        ///  <param name="isEmpty">If true, this point won't be drawn.</param>
        public DataPoint(object xValue, DoubleArray yValues, bool isEmpty) : this(1)
        {
			this.xValue = xValue;
            this.YValues = yValues;
            this.isEmpty = isEmpty;
        }

		///  <summary>
		///  Initializes a new instance of the <see cref="DataPoint"/> class.
		///  </summary>
		///  <param name="xValue">The X-axis value of the point.</param>
		///  <param name="yValues">The array of Y-axes values.</param>
		///  <param name="isEmpty">If true, this point won't be drawn.</param>
		///  <param name="displayInLegend">Determines whether the data point is listed in the Legend of the chart</param>
		///  <param name="legendText">A custom value that replaces the default data point name in its Legend element of the chart</param>
		public DataPoint(object xValue, DoubleArray yValues, bool isEmpty, bool displayInLegend, string legendText) : this()
		{
			this.xValue = xValue;
			// These overloads assign the fields directly, bypassing the setters. No change
			// notifications are raised, and passing non-empty legend text does not force
			// DisplayInLegend here.
			this.yValues = yValues;
			this.isEmpty = isEmpty;
			// The bool converts to NullableBoolean. This overload therefore never leaves
			// DisplayInLegend at its Auto default.
			this.displayInLegend = displayInLegend;
			this.legendText = legendText;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPoint"/> class.
        /// </summary>
        /// <param name="xValue">The X-axis value of the point.</param>
        /// <param name="yValues">The array of Y-axes values.</param>
        /// <param name="isEmpty">If true, this point won't be drawn.</param>
        /// <param name="properties">The custom properties.</param>
        public DataPoint(object xValue, DoubleArray yValues, bool isEmpty, CustomProperties properties) : this()
        {
            this.xValue = xValue;
            this.YValues = yValues;
            this.isEmpty = isEmpty;
            this.Properties = properties;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="DataPoint"/> class.
		/// </summary>
		/// <param name="xValue">The X-axis value of the point.</param>
		/// <param name="yValues">The array of Y-axes values.</param>
		/// <param name="isEmpty">If true, this point won't be drawn.</param>
		/// <param name="properties">The custom properties.</param>
		///  <param name="displayInLegend">Determines whether the data point is listed in the Legend of the chart</param>
		///  <param name="legendText">A custom value that replaces the default data point name in its Legend element of the chart</param>
		public DataPoint(object xValue, DoubleArray yValues, bool isEmpty, CustomProperties properties, bool displayInLegend, string legendText) : this()
		{
			this.xValue = xValue;
			this.yValues = yValues;
			this.isEmpty = isEmpty;
			this.Properties = properties;
			this.displayInLegend = displayInLegend;
			this.legendText = legendText;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPoint"/> class.
        /// </summary>
        /// <param name="xml"></param>
        public DataPoint(string xml) : this(xml, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPoint"/> class.
        /// </summary>
        /// <param name="xml">The XML string that represents the instance state.</param>
        /// <param name="context">The <see cref="GraphXmlSerializationContext"/> object. If it is null,
        /// a new instance of <see cref="GraphXmlSerializationContext"/> class will be created.</param>
        public DataPoint(string xml, GraphXmlSerializationContext context) : this()
        {
            var doc = new System.Xml.XmlDocument();
            // Load throws XmlException on malformed input. The document's first child must be the
            // data point element itself; an XML declaration would become the first child instead.
            doc.Load(new StringReader(xml));
            // When no context is passed, a FromXml context over this document is created.
            FromXmlInternal(doc.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
        }

        /// <summary>
        /// The custom properties object.
        /// </summary>
		[LocalizedDescription("Description_DataPoint_Properties")]
		[RefreshProperties(RefreshProperties.All)]
        public CustomProperties Properties
        {
            get { return properties; }
			set 
			{ 
				// Reference comparison: assigning an equal but distinct collection still replaces
				// it and raises a notification.
				if (properties != value) 
				{ 
					properties = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DataPoint"/> is empty: an empty point won't be drawn on a chart.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if empty; otherwise, <c>false</c>.
        /// </value>
		[LocalizedDescription("Description_DataPoint_IsEmpty")]
        [DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
        public bool IsEmpty
        {
            get { return isEmpty; }
            set
            {
                if (isEmpty != value)
                {
                    isEmpty = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Y-axes values.
        /// </summary>
        /// <value>
        /// The Y-axes values.
        /// </value>
		[LocalizedDescription("Description_DataPoint_YValues")]
		[GraphXmlNonSerializable]
		public DoubleArray YValues
		{
            get { return yValues; }
            set
            {
				if (yValues != value)
				{
					yValues = value;
					NotifyOnAnyPropertyChange(value);
				}
            }
        }
 
        /// <summary>
        /// Gets or sets the X-axis value.
        /// </summary>
        /// <value>The X-axis value.</value>
        [LocalizedDescription("Description_DataPoint_XValue")]
		[RefreshProperties(RefreshProperties.All)]
        [System.ComponentModel.TypeConverter(typeof(DataPointXValueConverter))]
		[GraphXmlNonSerializable]
		public object XValue
		{
			get { return xValue; }
			set
			{
				// Uses reference inequality on object. A boxed number equal in value to the
				// current one still counts as a change.
				if (xValue != value)
				{
					xValue = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether to display the associated data point in the chart legend.
		/// The legend item name could be customized via <see cref="DataPoint.LegendText"/>.
		/// </summary>
		[LocalizedDescription("Description_DataPoint_DisplayInLegend")]
		[DefaultValue(typeof(NullableBoolean), "Auto")]
		[RefreshProperties(RefreshProperties.All)]
		public NullableBoolean DisplayInLegend
		{
            get { return displayInLegend; }
            set
            {
                if (displayInLegend != value)
                {
                    displayInLegend = value;
                    NotifyOnAnyPropertyChange(value);
                }
            }
		}


		/// <summary>
		/// Gets or sets the custom text to be displayed in the chart legend.
		/// </summary>
		[LocalizedDescription("Description_DataPoint_LegendText")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string LegendText
		{
			get
			{
				return legendText;
			}
			set
			{
				if (legendText != value)
				{
					legendText = value;

					// Non-empty legend text switches DisplayInLegend on. Clearing the text does
					// not switch it back off.
					if (legendText != null && legendText.Length > 0)
						DisplayInLegend = true;

					NotifyOnAnyPropertyChange(value);
				}
			}
		}

        #region Properties introduced from object tree information

		/// <summary>
		/// Gets or sets the data point backdrop.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[GraphXmlNonSerializable]
        public Backdrop Backdrop
        {
            get
            {
                // The styling properties hold no fields of their own. They read from and write to
                // the custom properties under series-defined keys, so they are serialized with
                // Properties rather than on their own.
                return (Backdrop)Properties[Series.GetPropertyKey(CustomPropertyType.Backdrop)];
            }
            set
            {
                Properties[Series.GetPropertyKey(CustomPropertyType.Backdrop)] = value;
            }
        }

		/// <summary>
		/// Gets or sets the data point line (border).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[GraphXmlNonSerializable]
		public Line BorderLine
		{
			get
			{
				return (Line)Properties[Series.GetPropertyKey(CustomPropertyType.BorderLine)];
			}
			set
			{
				Properties[Series.GetPropertyKey(CustomPropertyType.BorderLine)] = value;
			}
		}

		/// <summary>
		/// Gets or sets the data point fill.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[GraphXmlNonSerializable]
		public Line Line
        {
            get
            {
                return (Line)Properties[Series.GetPropertyKey(CustomPropertyType.Line)];
            }
            set
            {
                Properties[Series.GetPropertyKey(CustomPropertyType.Line)] = value;
            }
        }

		/// <summary>
		/// Gets or sets the data point marker.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[GraphXmlNonSerializable]
		public Marker Marker
        {
            get
            {
                return (Marker)Properties[Series.GetPropertyKey(CustomPropertyType.Marker)];
            }
            set
            {
                Properties[Series.GetPropertyKey(CustomPropertyType.Marker)] = value;
            }
        }

		/// <summary>
		/// Gets or sets the data point tooltip.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[GraphXmlNonSerializable]
		public LabelInfo Tooltip
        {
            get
            {
                return (LabelInfo)Properties[Series.GetPropertyKey(CustomPropertyType.Tooltip)];
            }
            set
            {
                Properties[Series.GetPropertyKey(CustomPropertyType.Tooltip)] = value;
            }
        }

        #endregion

        internal override void FromXml(System.Xml.XmlNode xmlNode, GraphXmlSerializationContext context)
        {
            FromXmlInternal(xmlNode, context);
        }

        private void FromXmlInternal(System.Xml.XmlNode xmlNode, GraphXmlSerializationContext context)
        {
            // Base properties are read first. XValue and YValues are then applied only if their
            // elements are present, otherwise the current values are kept.
            base.FromXml(xmlNode, context);
            var x = xmlNode["XValue"];
            if (x != null)
            {
                {
                    double d;
                    // An X value that parses as a number with the invariant culture becomes a
                    // double; otherwise the raw text is kept as a string. For example, "2.5"
                    // becomes 2.5 and "Q1" stays "Q1". An empty element yields an empty string,
                    // not null.
                    if (double.TryParse(x.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                        XValue = d;
                    else
                        XValue = x.InnerText;
                }
            }
            var y = xmlNode["YValues"];
            if (y != null)
                YValues = new DoubleArray(y.InnerText, CultureInfo.InvariantCulture);
        }

        internal override System.Xml.XmlNode ToXml(string element, GraphXmlSerializationContext context)
        {
            var xmlNode = base.ToXml(element, context);
            System.Xml.XmlNode node = context.Doc.CreateElement("XValue");
            // Null is written as empty text. On read-back it therefore becomes an empty string
            // rather than null.
            System.Xml.XmlText text = context.Doc.CreateTextNode(XValue == null ? "" : string.Format(CultureInfo.InvariantCulture, "{0}", XValue));
            node.AppendChild(text);
            xmlNode.AppendChild(node);
            node = context.Doc.CreateElement("YValues");
            // The invariant culture is used on both write and read, so the values round-trip
            // regardless of the machine's locale.
            text = context.Doc.CreateTextNode(YValues == null ? "" : YValues.ToString(CultureInfo.InvariantCulture));
            node.AppendChild(text);
            xmlNode.AppendChild(node);
            return xmlNode;
        }

        internal sealed class DataPointXValueConverter : System.ComponentModel.TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                    return true;
                return base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture,
                                               object value)
            {
                object convertedValue;
                if (value is string)
                {
                    try
                    {
                        // Parsing uses the caller's culture, not the invariant one. A null culture
                        // falls back to the current culture. Text that is not a number stays a
                        // string, but an out-of-range number throws OverflowException, which is
                        // not caught.
                        convertedValue = double.Parse((string)value, culture);
                    }
                    catch (FormatException)
                    {
                        convertedValue = value;
                    }
                }
                else
                {
                    return base.ConvertFrom(context, culture, value);
                }
                return convertedValue;
            }
        }

	    internal sealed class DataPointConverter : TxExpandableObjectConverter
        {

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                    return true;
                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
                                             Type destinationType)
            {
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                {
                    // Creating the designer descriptor is delegated to ChartUtilities, so the
                    // constructor it chooses is not decided here.
                    return ChartUtilities.CreateInstanceDescriptor(value, typeof(DataPoint));
                }
                if (destinationType == typeof(string))
                {
                    var val = value as DataPoint;
                    if (val != null)
                    {
                        var point = val;
                        var builder = new StringBuilder();
                        // Builds a summary such as "X:3 Y:5", or "X:3 Y:{5,7}" when there are
                        // several Y values. The exact separator depends on DoubleArray.ToString
                        // with the given culture.
                        if (point.xValue != null)
                            builder.Append("X:").Append(point.xValue.ToString());
                        if (point.yValues != null)
                        {
                            if (builder.Length > 0)
                                builder.Append(" ");
                            builder.Append("Y:");
                        }
                        if (point.yValues != null)
                        {
                            if (point.yValues.Length > 1)
                                builder.Append("{").Append(point.yValues.ToString(culture)).Append("}");
                            else
                                builder.Append(point.yValues.ToString(culture));
                        }
                        return builder.ToString();
                    }
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
	}
    #endregion
}
