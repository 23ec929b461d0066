using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Reflection;

using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart.Globalization;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Styling;
using Color = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Determines the display properties of a border.
	/// </summary>
	[
	Serializable,
	TypeConverter(typeof(Converter)),
	Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
	]
	public sealed class Border : Item
	{
		/// <summary>
		/// Allowed ShadowWeight range, inclusive. Examples: 0 means no shadow and 20 is accepted,
		/// while 21 or -1 throws.
		/// </summary>
		private const float		MIN_SHADOWWEIGHT_VALUE = 0F;
		private const float		MAX_SHADOWWEIGHT_VALUE = 20F;

		private GrapeCity.ActiveReports.Chart.Graphics.Line	line;
		private int				shadowWeight;
		private Color			shadowColor;

		/// <summary>
		/// The cached render element and the generation it was built for are excluded from
		/// serialization. They are rebuilt on demand by getCoreBorder.
		/// </summary>
		[NonSerialized]
		private LineElement coreObj;
		[NonSerialized]
		private int curGeneration;

		#region ICloneable Members
		/// <summary>
		/// The line is cloned so the copy can change it without affecting this border. The cache is
		/// cleared so the clone builds its own render element instead of sharing this one.
		/// </summary>
		public override object Clone()
		{
			Border clonedObj = (Border)base.Clone();
			clonedObj.Line = (GrapeCity.ActiveReports.Chart.Graphics.Line)this.line.Clone();
			clonedObj.coreObj = null;
			clonedObj.curGeneration = 0;
			return clonedObj;
		}

		/// <summary>
		/// Public instance properties are reflected once per type, excluding those marked
		/// GraphXmlNonSerializable. The XML serializer reuses this array for every border, whatever
		/// the context.
		/// </summary>
		private static readonly PropertyInfo[] AllProperties;

		static Border()
		{
			AllProperties = typeof(Border).GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
		}

		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			return AllProperties;
		}


		#endregion

		#region Constructors

		/// <summary>Initializes a new instance of the Border class.</summary>
		/// <overload>Initializes a new instance of the Border class.</overload>
		public Border()
			: this( new GrapeCity.ActiveReports.Chart.Graphics.Line(), 0)
		{
		}

		/// <summary>Initializes a new instance of the Border class.</summary>
		/// <param name="line">Border line.</param>
		public Border(GrapeCity.ActiveReports.Chart.Graphics.Line line)
			: this( line, 0 )
		{
		}

		/// <summary>Initializes a new instance of the Border class.</summary>
		/// <param name="line">Border line.</param>
		/// <param name="shadowWeight">Shadow width border in pixels.</param>
		public Border(GrapeCity.ActiveReports.Chart.Graphics.Line line, int shadowWeight)
			: this( line, shadowWeight, Color.Gray )
		{
		}

		/// <summary>Initializes a new instance of the Border class.</summary>
		/// <param name="line">Border line.</param>
		/// <param name="shadowWeight">Shadow width border in pixels.</param>
		/// <param name="shadowColor">Border shadow color.</param>
		public Border(GrapeCity.ActiveReports.Chart.Graphics.Line line, int shadowWeight, Color shadowColor)
		{
			// The assignments go through the property setters, so a null line becomes a default
			// Line and an out-of-range weight throws here. The colour is stored directly, so an
			// empty colour is kept rather than ignored.
			Line = line;
			ShadowWeight = shadowWeight;
			this.shadowColor = shadowColor;
		}

		public Border(string xml)
			: this(xml, null)
		{
		}

		public Border(string xml, GraphXmlSerializationContext context)
			: this()
		{
			this.FromXml(xml, context);
		}

		#endregion

		#region Properties -- chart display

		/// <summary>
		/// Gets or sets the settings for the line that makes up the border.
		/// </summary>
		/// <value>
		/// A <see cref="GrapeCity.ActiveReports.Chart.Graphics.Line"/> that represents the border line.
		/// </value>
		[
		LocalizedDescription("Description_Border_Line"),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(typeof(GrapeCity.ActiveReports.Chart.Graphics.Line), "(Default)")
		]
		public GrapeCity.ActiveReports.Chart.Graphics.Line Line
		{
			get
			{
				return line;
			}
			set
			{
				GrapeCity.ActiveReports.Chart.Graphics.Line newLine = value;
				if (newLine == null)
				{
					newLine = new GrapeCity.ActiveReports.Chart.Graphics.Line();
				}
				// Reference comparison, so assigning an equal but distinct Line still replaces it
				// and raises a change notification.
				if ((object)line != (object)newLine)
				{
					line = newLine;
					NotifyOnAnyPropertyChange(newLine);
				}
			}
		}

		/// <summary>
		/// Gets or sets the shadow weight for the border.
		/// </summary>
		/// <value>
		/// A <see cref="System.Int32"/> value that represents the border shadow weight in pixels.
		/// </value>
		[
		LocalizedDescription("Description_Border_ShadowWeight"),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(0)
		]
		public int ShadowWeight
		{
			get
			{
				return shadowWeight;
			}
			set
			{
				// The int is compared against float limits. Any integer from 0 to 20 passes, and
				// anything else throws with the range in the message.
				if (value < MIN_SHADOWWEIGHT_VALUE || value > MAX_SHADOWWEIGHT_VALUE)
				{
					throw new ArgumentException(string.Format(strings.ExceptionArgumentInvalidRange, value, "ShadowWeight", MIN_SHADOWWEIGHT_VALUE, MAX_SHADOWWEIGHT_VALUE), "ShadowWeight");
				}
				if (shadowWeight != value)
				{
					shadowWeight = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the shadow color for the border.
		/// </summary>
		/// <value>
		/// A <see cref="Color"/> that represents the border shadow color.
		/// The default value is <see cref="Color.Gray"/>.
		/// </value>
		[
		LocalizedDescription("Description_Border_ShadowColor"),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(typeof(Color), "Gray")
		]
		public Color ShadowColor
		{
			get
			{
				return shadowColor;
			}
			set
			{
				// An empty colour is ignored silently and the previous shadow colour is kept, so
				// this setter never clears the colour.
				if (value.IsEmpty || value.ToString().Length == 0)
				{
					return;
				}
				if (shadowColor != value)
				{
					shadowColor = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		#endregion

		#region Graph core obj access

		/// <summary>
		/// Returns the cached render element, rebuilding it when the border is dirty, when nothing
		/// is cached yet, or when a nonzero generation differs from the one cached. Generation 0
		/// reuses any cache. Example: a border built for generation 3 is rebuilt when asked for 4,
		/// but reused when asked for 0 or 3.
		/// </summary>
		internal LineElement getCoreBorder(int generation)
		{
			if (((IGraphItem)this).IsDirty || coreObj == null || (generation != 0 && generation != curGeneration))
			{
				coreObj = new LineElement();
				coreObj.Line = line;
				coreObj.ShadowWeight = shadowWeight;
				coreObj.ShadowColor = ShadowColor;
				((IGraphItem)this).IsDirty = false;
				curGeneration = generation;
			}
			return coreObj;
		}

		#endregion

		/// <summary>
		/// Borders are equal when line, shadow weight and shadow colour all match. Any other type,
		/// including null, is unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is Border)
			{
				Border b=(Border)obj;
				if (Line.Equals(b.Line) && ShadowWeight.Equals(b.ShadowWeight) && ShadowColor.Equals(b.ShadowColor))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// A constant hash keeps equal borders in the same bucket even when they are mutated after
		/// insertion. Every border lands in one bucket, though, so hashed lookups become linear
		/// scans.
		/// </summary>
		public override int GetHashCode()
		{
			return 0;
		}

		/// <summary>
		/// Implements a <see cref="ExpandableObjectConverter"/> 
		/// that is used to convert the <see cref="Border"/> 
		/// type to InstanceDescriptor, see <see cref="ConstructorResolver.GetBestConstructor(object, Type)"/>
		/// and string, see <see cref="StyleManager"/>.
		/// </summary>
		[Browsable(false)]
		public class Converter : TxExpandableObjectConverter
		{
			/// <summary>
			/// Returns the properties for this instance of a type,
			/// sorted in the order indicated by Line, ShadowWeight and ShadowColor.
			/// </summary>
			/// <param name="context">An <see cref="ITypeDescriptorContext"/>
			/// that specifies the context for this converter. This parameter or
			/// properties of this parameter can be a null reference.</param>
			/// <param name="value">An <see cref="Object"/>
			/// that specifies the type of array for which to get properties.</param>
			/// <param name="attributes">An array of type <see cref="Attribute"/>
			/// that is used as a filter.</param>
			/// <returns>
			/// The value is always a <see cref="PropertyDescriptorCollection"/>
			/// that contains the property descriptions for the specified value object.
			/// If no properties are found, this method returns a null reference.
			/// </returns>
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				// Orders the designer grid as line, then weight, then colour.
				return base.GetProperties(context, value, attributes).Sort(new string[] { "Line", "ShadowWeight", "ShadowColor" });
			}

			/// <overload>See base the <see cref="TypeConverter"/></overload>
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if( sourceType == typeof( string ) )
				{
					return true;
				}
				return base.CanConvertFrom( context, sourceType );
			}

			/// <summary>
			/// Converts an object from type of <see cref="String"/>
			/// using a specified context and culture information.
			/// If the value parameter is a string, the <see cref="StyleManager"/> 
			/// is used to get the value by the name.
			/// </summary>
			/// <param name="context">An <see cref="ITypeDescriptorContext"/> that specifies the context for this converter.
			/// This parameter or properties of this parameter can be a null reference.</param>
			/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
			/// <param name="value">The <see cref="Object"/> to convert.</param>
			/// <returns>
			/// The value is the <see cref="Object"/> that represents the converted value.
			/// </returns>
			/// <overload>See base the <see cref="TypeConverter"/></overload>
			/// <seealso cref="StyleManager"/>
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if( value is string )
				{
					// Strings are resolved as style names registered for Border.
					return StyleManager.GetValue( typeof( Border ), (string)value );
				}
				return base.ConvertFrom( context, culture, value );
			}

			/// <overload>See base the <see cref="TypeConverter"/></overload>
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if( destinationType == typeof( System.ComponentModel.Design.Serialization.InstanceDescriptor ) )
				{
					// One can call the Border's constructor to initialize the instance.
					return true;
				}
				return base.CanConvertTo( context, destinationType );
			}

			/// <summary>
			/// Converts the given object to another type.
			/// If a destination type is <see cref="System.ComponentModel.Design.Serialization.InstanceDescriptor"/>,
			/// the best constructor is searched by <see cref="ConstructorResolver.GetBestConstructor(object, Type)"/>.
			/// If a destination type is <see cref="String"/>, 
			/// the name of object will get from the <see cref="StyleManager"/>.
			/// If a destination type is another, then base implementation is called.
			/// </summary>
			/// <param name="context">An <see cref="ITypeDescriptorContext"/>
			/// that specifies the context for this converter. This
			/// parameter or properties of this parameter can be a null reference.</param>
			/// <param name="culture">The <see cref="CultureInfo"/> to use as
			/// the current culture.</param>
			/// <param name="value">The <see cref="Object"/> to convert.</param>
			/// <param name="destinationType">The <see cref="Type"/> to
			/// convert the value parameter to.</param>
			/// <returns>
			/// An <see cref="Object"/> that represents the converted value.
			/// </returns>
			/// <overload>See base the <see cref="TypeConverter"/></overload>
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if( destinationType == null )
				{
					throw new ArgumentNullException("destinationType");
				}
				if( destinationType == typeof(string) && value != null )
				{
					// A null value skips the name lookup and goes to the base converter.
					return StyleManager.GetName( value, null );
				}
				if( destinationType == typeof( System.ComponentModel.Design.Serialization.InstanceDescriptor ) && value != null )
				{
					System.ComponentModel.Design.Serialization.InstanceDescriptor instanceDescriptor = ConstructorResolver.GetBestConstructor( value, typeof( Border ) );
					if (instanceDescriptor != null)
					{
						return instanceDescriptor;
					}
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
	}
}
