using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Chart.Globalization;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Graphics
{
	/// <summary>
	/// Represents a line with a color, a style and a weight.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Converter))]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public sealed class Line : Item
	{
		private const float MIN_WEIGHT_VALUE = 0.0f;
		private const float MAX_WEIGHT_VALUE = 20.0f;

		/// <summary>
		/// Built once for the type: every public instance property without
		/// GraphXmlNonSerializableAttribute. A new public property becomes part of the XML form
		/// unless it carries that attribute.
		/// </summary>
		private static readonly PropertyInfo[] AllProperties = typeof(Line).GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(
			prop => Attribute.GetCustomAttribute(prop, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();

		private Color _color;
		private int _weight;
		private LineStyle _lineStyle;

		/// <summary>
		/// Returns the same cached list whatever context is passed in.
		/// </summary>
		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext by) => AllProperties;

		/// <summary>
		/// Gets or sets the color.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Color), "Black")]
		[LocalizedDescription("Description_LineColor")]
		public Color Color
		{
			get { return _color; }
			set
			{
				// An empty colour is ignored rather than rejected, so the previous colour stays.
				if (value.IsEmpty || value.ToString().Length == 0)
					return;
				// IsDirty is raised only on a real change; assigning the current value leaves it
				// untouched.
				if (_color != value)
				{
					_color = value;
					((IGraphItem)this).IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the weight.
		/// </summary>
		/// <exception cref="ArgumentException">The value is less than <see cref="MIN_WEIGHT_VALUE"/> or greater than <see cref="MAX_WEIGHT_VALUE"/>.</exception>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(1)]
		[LocalizedDescription("Description_LineWeight")]
		public int Weight
		{
			get { return _weight; }
			set
			{
				// The range is inclusive: 0 and 20 are accepted, while -1 or 21 throws.
				if (value < MIN_WEIGHT_VALUE || value > MAX_WEIGHT_VALUE)
					throw new ArgumentException(string.Format(strings.ExceptionArgumentInvalidRange, value, "Weight", MIN_WEIGHT_VALUE, MAX_WEIGHT_VALUE), "Weight");
				if (_weight != value)
				{
					_weight = value;
					((IGraphItem)this).IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the style.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(LineStyle), "Solid")]
		[LocalizedDescription("Description_LineStyle")]
		public LineStyle Style
		{
			get { return _lineStyle; }
			set
			{
				// Rejects integers cast to LineStyle that name no member, for example
				// (LineStyle)999.
				if (!Enum.IsDefined(typeof(LineStyle), value))
					throw new InvalidEnumArgumentException(@"Line.Style", (int)value, typeof(LineStyle));
				if (_lineStyle != value)
				{
					_lineStyle = value;
					((IGraphItem)this).IsDirty = true;
				}
			}
		}

		protected override bool IsDirty
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Initializes a new instance of the class with the color Black and the weight 1.
		/// </summary>
		public Line()
			: this(Color.Black, 1, LineStyle.Solid)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="Line"/> class with the specified color, weight of 1 and the style of solid.
		/// </summary>
		/// <param name="color">The color.</param>
		public Line(Color color)
			: this(color, 1, LineStyle.Solid)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="Line"/> class with the specified color, weight and the style of solid.
		/// </summary>
		/// <param name="color">The color.</param>
		/// <param name="weight">The weight.</param>
		public Line(Color color, int weight)
			: this(color, weight, LineStyle.Solid)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="Line"/> class with the specified color, weight of 1 and the specified style.
		/// </summary>
		/// <param name="color">The color.</param>
		/// <param name="style">The style.</param>
		public Line(Color color, LineStyle style)
			: this(color, 1, style)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="Line"/> class with the specified color, weight and the specified style.
		/// </summary>
		/// <param name="color">The color.</param>
		/// <param name="weight">The weight.</param>
		/// <param name="style">The style.</param>
		public Line(Color color, int weight, LineStyle style)
		{
			// Assigning through the properties applies their checks. An out-of-range weight or an
			// undefined style throws from the constructor, and an empty colour leaves the colour
			// field at its default, which is itself empty.
			Color = color;
			Weight = weight;
			Style = style;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Line"/> class from the specified XML string.
		/// </summary>
		/// <param name="xml">The XML string.</param>
		/// <exception cref="XmlException">Failed to parse the XML string.</exception>
		public Line(string xml)
			: this(xml, null)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="Line"/> class from the specified XML string.
		/// </summary>
		/// <param name="xml">The XML string.</param>
		/// <param name="context">The deserialization context.</param>
		/// <exception cref="XmlException">Failed to parse the XML string.</exception>
		public Line(string xml, GraphXmlSerializationContext context)
			: this()
		{
			// The chained this() first sets Black, 1 and Solid, so any value the XML does not
			// carry keeps that default. Without a context, a FromXml context bound to this
			// document is created.
			var stringReader = new System.IO.StringReader(xml);
			var document = new XmlDocument();
			document.Load(stringReader);
			// Only the document's first child node is read.
			FromXml(document.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, document, true, false));
		}

		/// <summary>
		/// Determines whether the specified object is equal to this object.
		/// </summary>
		/// <param name="obj">The object to compare with this object.</param>
		public override bool Equals(object obj)
		{
			// Non-Line objects, including null, fall back to the base comparison. Color.Equals
			// also compares the colour's name, so Color.Red and Color.FromArgb(255, 0, 0) make two
			// lines unequal.
			var second = obj as Line;
			if(second == null)
				return base.Equals(obj);
			var first = (Line)obj;
			return Color.Equals(first.Color) && Weight.Equals(first.Weight) && Style.Equals(first.Style);
		}

		/// <summary>
		/// Returns the hash code.
		/// </summary>
		public override int GetHashCode()
		{
			// XOR of the same three fields Equals compares, so equal lines always hash alike.
			return Color.GetHashCode() ^ Weight.GetHashCode() ^ Style.GetHashCode();
		}

		/// <summary>
		/// Specify that this class should not be visible in the properties.
		/// </summary>
		[Browsable(false)]
		public class Converter : TxExpandableObjectConverter
		{
			/// <summary>
			/// Returns a collection of properties for the type of array specified by the value parameter.
			/// </summary>
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				// Fixes the property grid order to Color, Weight, Style.
				return base.GetProperties(context, value, attributes).Sort(new string[] { nameof(Color), nameof(Weight), nameof(Style) });
			}

			/// <summary>
			/// Converts the given object to the type of this converter.
			/// </summary>
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
				{
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}

			/// <summary>
			/// Converts the given object to the type of this converter.
			/// </summary>
			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				if (value is string)
				{
					// Exactly three ';'-separated parts, such as "Red;2;Solid", build a line
					// directly: colour by name, weight parsed with the given culture, style by
					// member name. A bad number throws FormatException and an unknown style throws
					// ArgumentException. Any other text is looked up as a named style in
					// StyleManager.
					var source = ((string)value).Split(new[] { ';' });
					if (source.Length == 3)
					{
						return new Line(Color.FromName(source[0]), int.Parse(source[1], culture), (LineStyle)Enum.Parse(typeof(LineStyle), source[2]));
					}
					return StyleManager.GetValue(typeof(Line), (string)value);
				}
				return base.ConvertFrom(context, culture, value);
			}

			/// <summary>
			/// Converts the given value object to the specified type, using the specified context and culture information.
			/// </summary>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(InstanceDescriptor))
				{
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}

			/// <summary>
			/// Converts the given value object to the specified type, using the specified context and culture information.
			/// </summary>
			/// <param name="context">An System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
			/// <param name="culture">The <see cref="T:System.Globalization.CultureInfo"/> to use as the current culture.</param>
			/// <param name="value">The object to convert.</param>
			/// <param name="destinationType">The type to return.</param>
			/// <returns>If the method succeeds, an <see cref="T:System.Object"/> that represents the converted value; otherwise, returns a null reference.</returns>
			/// <exception cref="T:System.ArgumentNullException">destinationType is null.</exception>
			/// <exception cref="T:System.NotSupportedException">The conversion cannot be performed.</exception>
			/// <filterpriority>2</filterpriority>
			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == null)
				{
					throw new ArgumentNullException(@"destinationType");
				}
				if (destinationType == typeof(string) && value != null)
				{
					// The text form comes from StyleManager, with null as the second argument,
					// unlike SeriesLineConverter.
					return StyleManager.GetName(value, null);
				}
				if (destinationType == typeof(InstanceDescriptor) && value != null)
				{
					// A null descriptor from the helper falls through to the base conversion.
					var instance = ChartUtilities.CreateInstanceDescriptor(value, typeof(Line));
					if(instance != null) 
						return instance;
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}

		/// <summary>
		/// The series level converter for line color
		/// </summary>
		public class SeriesLineConverter : Converter
		{
			/// <summary>
			/// Returns a fresh instance on every call: Black, weight 1, style None.
			/// </summary>
			private static Line noLine()
			{
				return new Line(Color.Black, 1, LineStyle.None);
			}

			/// <summary>
			/// Converts the given object to the type of this converter.
			/// </summary>
			/// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext"/> that provides the context information.</param>
			/// <param name="culture">An optional <see cref="T:System.Globalization.CultureInfo"/> for the type conversion.</param>
			/// <param name="value">The object to convert.</param>
			/// <returns>An <see cref="T:System.Object"/> that represents the converted value.</returns>
			/// <exception cref="T:System.NotSupportedException">The conversion cannot be performed.</exception>
			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				if(value is string)
				{
					// Blank text or resource string 17038 yields the no-line value. The trimmed
					// text is used only for this check; the split below works on the original
					// value.
					var str = (value as string).Trim();
					if(string.IsNullOrWhiteSpace(str) || str == ResourceStringTable.GetResourceString(17038))
						return noLine();

					var source = ((string)value).Split(new[] { ';' });
					// Unlike the base converter, anything other than three parts throws instead of
					// being looked up as a named style.
					if (source.Length != 3)
					{
						throw new ArgumentException(ResourceStringTable.GetResourceString(17028));
					}
					return new Line(Color.FromName(source[0]), int.Parse(source[1], culture), (LineStyle)Enum.Parse(typeof(LineStyle), source[2]));
				}
				return base.ConvertFrom(context, culture, value);
			}

			/// <summary>
			/// Converts the given value object to the specified type, using the specified context and culture information.
			/// </summary>
			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
			{
				if(destinationType == null)
				{
					throw new ArgumentNullException(@"destinationType");
				}

				if(destinationType == typeof(string) && value != null)
				{
					// The no-line value is passed to StyleManager as the second argument.
					return StyleManager.GetName(value, noLine());
				}

				if(destinationType == typeof(InstanceDescriptor) && value != null)
				{
					var instance = ChartUtilities.CreateInstanceDescriptor(value, typeof(Line));
					if(instance != null) return instance;
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
	}
}
