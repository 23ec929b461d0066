using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Globalization;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Border class, to create, subscribe and unsubscribe events on changing various attributes
	/// </summary>
	[Serializable]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
	[TypeConverter(typeof(Converter))]
	public sealed class Border : Item
	{
		#region Constants declaration

		private const float MIN_SHADOWWEIGHT_VALUE = 0f;
		private const float MAX_SHADOWWEIGHT_VALUE = 20f;

		#endregion //Constants declaration

		#region Fields declaration

		// graph element
		private Line line;

		// Shadow weight value
		private int shadowWeight;

		// Shadow color
		private Color shadowColor;

		[NonSerialized]
		private LineBorderElement _element;

		[NonSerialized]
		private int _elementKey;

		#endregion // Fields declaration
		public override object Clone()
		{
			Border clone = (Border)base.Clone();
		// The line is cloned so that the copy and the original do not share one Line instance. The
		// cached drawing element and its key are cleared, so the clone builds its own snapshot on
		// first use.
		clone.Line = (Line)line.Clone();
		clone._element = null;
clone._elementKey = 0;
			return clone;
		}

		#region Default properties

		private static readonly PropertyInfo[] AllProperties;

		static Border()
		{
			// Computed once per type: the public instance properties without
			// GraphXmlNonSerializableAttribute are the ones written to and read from XML.
			AllProperties = typeof(Border)
				.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(property => Attribute.GetCustomAttribute(property, typeof(GraphXmlNonSerializableAttribute)) == null)
				.ToArray();
		}

		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			return AllProperties;
		}

		#endregion

		#region constructor
		/// <summary>
		/// Default constructor
		/// </summary>
		public Border()
			: this(new Line(), 0)
		{
		}

		/// <summary>
		/// Construct instance of Border class with specified parameters
		/// </summary>
		/// <param name="line">Line structure defining how to draw line</param>
		public Border(Line line)
			: this(line, 0)
		{
		}

		/// <summary>
		/// Construct instance of Border class with specified parameters
		/// </summary>
		/// <param name="line">Line structure defining how to draw line</param>
		/// <param name="shadowWeight">Shadow weight</param>
		public Border(Line line, int shadowWeight)
			: this(line, shadowWeight, Color.Gray)
		{
		}
		/// <summary>
		/// Construct instance of Border class with specified parameters
		/// </summary>
		/// <param name="line">Line structure defining how to draw line</param>
		/// <param name="shadowWeight">Shadow weight</param>
		/// <param name="shadowColor">Shadow color</param>
		public Border(Line line, int shadowWeight, Color shadowColor)
		{
			Line = line;
			// The weight goes through the property so the 0 to 20 range check also applies to
			// constructor input.
			ShadowWeight = shadowWeight;
			// The colour is written to the field directly, bypassing the property, so Color.Empty
			// can be stored here even though the setter would reject it.
			this.shadowColor = shadowColor;
		}

		/// <summary>
		/// Constructs instance of <see cref="Border"/> with specified parameters
		/// </summary>
		/// <param name="xml">XML string with arguments of constructor</param>
		public Border(string xml)
			: this(xml, null)
		{
		}

		/// <summary>
		/// Constructs instance of <see cref="Border"/> with specified parameters
		/// </summary>
		/// <param name="xml">XML string with arguments of constructor</param>
		/// <param name="context">Context of deserialization</param>
		public Border(string xml, GraphXmlSerializationContext context)
			: this()
		{
			var doc = new XmlDocument();
			doc.Load(new System.IO.StringReader(xml));
			// Only the root element of the document is read. When no context is passed, a
			// from-XML context is created over this document.
			this.FromXml(doc.DocumentElement, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
		}
		#endregion // constructor

		#region Public properties
		/// <summary>
		/// Gets or sets a line structure defining how to draw line
		/// </summary>
		/// <value>
		/// A <see cref="Line"/> value object defining how to draw line
		/// </value>
		[LocalizedDescription("Description_Border_Line")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Line), "(Default)")]
		public Line Line
		{
			get { return line; }
			set
			{
				// A null line is replaced with a default Line, so the Line getter never returns
				// null. Equals and GetHashCode call into Line without a null check and depend on
				// this.
				Line value2 = value;
				if (value2 == null)
					value2 = new Line();

				// Assigning the same instance again neither notifies nor marks a change. A new but
				// equal Line instance still counts as a change.
				if (!ReferenceEquals(line, value2))
				{
					line = value2;
					NotifyOnAnyPropertyChange(value2);
				}
			}
		}

		/// <summary>
		/// Gets or sets a shadow weight
		/// </summary>
		[LocalizedDescription("Description_Border_ShadowWeight")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(0)]
		public int ShadowWeight
		{
			get { return shadowWeight; }
			set
			{
				// The int is compared against float limits, so the accepted range is 0 to 20
				// inclusive. Any other value throws before the field changes, which leaves the old
				// weight in place.
				if ((float)value < MIN_SHADOWWEIGHT_VALUE || (float)value > MAX_SHADOWWEIGHT_VALUE)
					throw new ArgumentException(string.Format(strings.Error_ValueOutOfRange, value, ResourceStringTable.GetResourceString(21167), MIN_SHADOWWEIGHT_VALUE, MAX_SHADOWWEIGHT_VALUE), ResourceStringTable.GetResourceString(21167));

				// Notification fires only on an actual change, so reassigning the same weight
				// leaves the item unchanged.
				if (shadowWeight != value)
				{
					shadowWeight = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets Shadow color for the color.
		/// </summary>
		[LocalizedDescription("Description_Border_ShadowColor")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Color), "Gray")]
		public Color ShadowColor
		{
			get { return shadowColor; }
			set
			{
				// An empty colour is ignored rather than stored, so ShadowColor keeps its previous
				// value. The default constructor therefore keeps Gray when it is given
				// Color.Empty.
				if (value.IsEmpty)
				{
					return;
				}
				if (!value.ToString().Any()) return;
				// Change notification fires only when the value actually differs, so setting the
				// same colour again leaves the item unchanged.
				if (shadowColor != value)
				{
					shadowColor = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}
		#endregion // Public properties

		internal LineBorderElement BuildSnapshot(int key)
		{
			// Rebuilds the cached element when the item is marked dirty, when nothing is cached
			// yet, or when a non-zero key differs from the one it was built with. A key of 0 never
			// forces a rebuild, so callers passing 0 get whatever snapshot is cached.
			if (((IGraphItem)this).IsDirty || _element == null || (key != 0 && key != _elementKey))
			{
				this._element = new LineBorderElement();
				_element.BorderLine = line;
				_element.Margin = shadowWeight;
				_element.FillColor = ShadowColor;
				((IGraphItem)this).IsDirty = false;
				_elementKey = key;
			}

			return _element;
		}

		#region Object overrides implementation

		/// <summary>
		/// With overriding of Equals, it is important that you also override GetHashCode, because two objects 
		/// that are considered equal must return the same hash code. Also, if you don't override GetHashCode, 
		/// the following warning appears: warning CS0659: give Type over Overrides Object.Equals(object 
		/// o) but does not override Object.GetHashCode().
		/// </summary>
		public override bool Equals(object obj)
		{
			Border b = obj as Border;
			if (b != null)
			{
				Border value = (Border)obj;
				if (Line.Equals(value.Line))
				if (ShadowWeight.Equals(value.ShadowWeight))
				{
					Color c = ShadowColor;
					return c.Equals(value.ShadowColor);
				}
				return false;
			}
			// A non-Border argument falls through to the base comparison.
			return base.Equals(obj);
		}

		/// <summary>
		/// With overriding of Equals, it is important that you also override GetHashCode, because two objects 
		/// that are considered equal must return the same hash code. Also, if you don't override GetHashCode, 
		/// the following warning appears: warning CS0659: give Type over Overrides Object.Equals(object 
		/// o) but does not override Object.GetHashCode().
		/// </summary>
		public override int GetHashCode()
		{
			// Combines the same three values that Equals compares, so borders that compare equal
			// hash the same.
			return Line.GetHashCode() ^ ShadowWeight.GetHashCode() ^ ShadowColor.GetHashCode();
		}

		#endregion // Object overrides implementation

		/// <summary>
		/// Converts object properties to instance descriptors.
		/// </summary>
		[Browsable(false)]
		public class Converter : TxExpandableObjectConverter
		{
			/// <summary>
			/// Overrides the GetProperties method to return an alphabatized list of property descriptors
			/// </summary>
			/// <returns></returns>
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				PropertyDescriptorCollection pds = base.GetProperties(context, value, attributes);
				// Orders the property grid entries by the three listed names rather than
				// alphabetically.
				return pds.Sort(new string[] { ResourceStringTable.GetResourceString(21176), ResourceStringTable.GetResourceString(21181), ResourceStringTable.GetResourceString(21070) });
			}

			///<summary>
			///Returns true if this type converter can convert an object of the given type to the 
			///type of this converter.
			///</summary>
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
				{
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}
			///<summary>
			///Converts the given object to the type of this converter, using the specified context and 
			///and culture information.
			///</summary>
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (value is string)
				{
					// A string is treated as a style name and looked up through StyleManager.
					return StyleManager.GetValue(typeof(Border), (string)value);
				}
				return base.ConvertFrom(context, culture, value);
			}

			///<summary>
			///Returns true if this converter can convert the object to the given type.
			///</summary>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(InstanceDescriptor))
				{
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}
			///<summary>
			///Converts the given object to another type.
			///</summary>
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == null)
					throw new ArgumentNullException(ResourceStringTable.GetResourceString(21082));

				if (destinationType == typeof(string) && value != null)
				{
					// Converting to string yields the style name of the value, so ConvertFrom can
					// turn it back into a Border.
					return StyleManager.GetName(value, null);
				}
				if (destinationType == typeof(InstanceDescriptor) && value != null)
				{
					// If no descriptor can be built, the conversion falls back to the base
					// converter.
					InstanceDescriptor descriptor = ChartUtilities.CreateInstanceDescriptor(value, typeof(Border));
					if (descriptor != null)
						return descriptor;
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}

		}
	}
}
