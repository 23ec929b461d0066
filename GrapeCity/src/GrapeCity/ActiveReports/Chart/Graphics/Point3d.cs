/*
 * Holds a mutable 3D point for chart graphics. Each of its three float coordinates is limited to
 * an absolute value of at most 1e20, and any change to a coordinate raises the item's dirty flag.
 * The constructors and the converter's string parsing assign through the property setters, so the
 * range check applies to them too. The nested converter turns "x;y;z" text into a point and back
 * using the supplied culture, and can also produce an InstanceDescriptor. Equality compares the
 * three coordinates by value.
 */
namespace GrapeCity.ActiveReports.Chart.Graphics
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Globalization;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using GrapeCity.ActiveReports.Chart.Internal;
	using System.Xml;

	/// <summary>
	/// Represents a single point. 
	/// </summary>
	/// <seealso cref="Item"/>
	[Serializable]
	[TypeConverter(typeof(Point3d.Point3dConverter))]
	public sealed class Point3d : Item
	{
		/// <summary>
		/// Copies X, Y and Z, in that order, into a new Vector3.
		/// </summary>
		internal Vector3 ToInternalPoint() => new Vector3(X, Y, Z);

		#region Constants

		/// <summary>
		/// The maximum value of the coordinate values.
		/// </summary>
		private const float MAX_COORDINATE_VALUE = 1e20f;

		#endregion Constants

		#region Fields

		/// <summary>
		/// Computed once, when the type is initialized: the public instance properties, inherited
		/// ones included, that do not carry GraphXmlNonSerializableAttribute.
		/// </summary>
		private static readonly PropertyInfo[] AllProperties = typeof(Point3d).
		  GetProperties(BindingFlags.Instance | BindingFlags.Public).
		  Where(property => Attribute.GetCustomAttribute(property,
			typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
		private float x;
		private float y;
		private float z;

		#endregion Fields

		/// <summary>
		/// Ignores the context and returns the same cached array on every call, so a caller that
		/// changed its elements would change what all later calls see.
		/// </summary>
		internal override PropertyInfo[] GetProperties(GraphXmlSerializationContext context)
		{
			return AllProperties;
		}


		#region Properties


		/// <summary>
		/// The x-Coordinate.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(0f)]
		public float X
		{
			get { return x; }
			// Rejects a value whose magnitude exceeds MAX_COORDINATE_VALUE before touching the
			// field, so a failed set leaves x unchanged; for example 2e20 and -2e20 throw, while
			// exactly 1e20 is accepted.
			set
			{
				// Ensure the value is within the valid range.
				float absA = Math.Abs(value);
				if (absA > MAX_COORDINATE_VALUE) //-V3106
					throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, Translations.Args_MustBeBetween,
					   value, "x", MAX_COORDINATE_VALUE), "x");

				// Only a real change marks the item dirty; assigning the current value again
				// leaves the flag alone.
				if (this.x != value)
				{
					this.x = value;
					((IGraphItem)this).IsDirty = true;
				}
			}
		}

		/// <summary>
		/// The y-Coordinate.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(0f)]
		public float Y
		{
			get { return y; }
			// Same range rule and change-only dirty marking as X, applied to y.
			set
			{
				float absA = Math.Abs(value);
				if (absA > MAX_COORDINATE_VALUE) //-V3106
					throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, Translations.Args_MustBeBetween,
					   value, "y", MAX_COORDINATE_VALUE), "y");

				if (this.y != value)
				{
					this.y = value;
					((IGraphItem)this).IsDirty = true;
				}
			}
		}

		/// <summary>
		/// The z-Coordinate.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(500f)]
		public float Z
		{
			get { return z; }
			// Same rule as X; the parameterless constructor starts z at 500, which matches the
			// DefaultValue attribute above.
			set
			{
				float absA = Math.Abs(value);
				if (absA > MAX_COORDINATE_VALUE) //-V3106
					throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, Translations.Args_MustBeBetween,
					   value, "z", MAX_COORDINATE_VALUE), "z");

				if (this.z != value)
				{
					this.z = value;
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

		#endregion Properties

		public override object Clone()
		{
			return base.Clone();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public Point3d()
		  : this(0f, 0f, 500f)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">The x-Coordinate</param>
		/// <param name="y">The y-Coordinate</param>
		/// <param name="z">The z-Coordinate</param>
		public Point3d(float x, float y, float z)
		{
			// Assigning through the properties rather than the fields makes each argument pass the
			// range check, so an out-of-range argument throws an ArgumentException naming that
			// coordinate.
			this.X = x;
			this.Y = y;
			this.Z = z;
		}
		public Point3d(string xml)
			: this(xml, null)
		{
		}
		/// <summary>
		/// Starts from the default point (0, 0, 500) via this(), so any coordinate that FromXml
		/// does not set keeps its default value.
		/// </summary>
		public Point3d(string xml, GraphXmlSerializationContext context)
			: this()
		{
			XmlDocument doc = new XmlDocument();
			// A null XmlResolver keeps Load from resolving external resources, such as DTDs or
			// entities, that the text refers to.
			doc.XmlResolver = null;
			doc.Load(new System.IO.StringReader(xml));
			// The document's first child node is handed to FromXml; when no context is given, a
			// new one is built for the FromXml direction over this document.
			FromXml(doc.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
		}

		/// <summary>
		/// Convert this Point to string representation.
		/// </summary>
		/// <returns>string representation of the point.</returns>
		public override string ToString()
		{
			// Formats with the current culture, unlike the converter, which uses the culture it is
			// given; for example (1.5, 2, 500) gives "1.5;2;500" under an English culture.
			return string.Format("{0};{1};{2}", x, y, z);
		}

		/// <summary>
		/// Compares two points.
		/// </summary>
		/// <param name="obj">the point to compare to</param>
		/// <returns>true, if this instance equals obj</returns>
		public override bool Equals(object obj)
		{
			Point3d p = obj as Point3d;
			// Compares coordinates with float.Equals; any argument that is not a Point3d, null
			// included, is left to the base implementation.
			return p != null ? X.Equals(p.X) && Y.Equals(p.Y) && Z.Equals(p.Z) : base.Equals(obj);
		}



		/// <summary>
		/// Retrieves the hashCode of the point.
		/// </summary>
		/// <returns> the hash of the point.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#region TypeConverter
		[Browsable(false)]
		internal sealed class Point3dConverter : TxExpandableObjectConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				// Plain strings are accepted here; every other source type is decided by the base
				// converter.
				if (sourceType == typeof(string))
					return true;
				return base.CanConvertFrom(context, sourceType);
			}
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (value is string)
					return _Parse((string)value, culture);
				return base.ConvertFrom(context, culture, value);
			}

			/// <summary>
			/// Splits on ';' and parses the first three parts with the given culture. Fewer than
			/// three parts throws IndexOutOfRangeException, extra parts are ignored, and a
			/// coordinate beyond 1e20 throws from the setter. Example: "1;2;3" gives X=1, Y=2, Z=3.
			/// </summary>
			Point3d _Parse(string value, CultureInfo culture)
			{
				string[] strs = ((string)value).Split(new char[] { ';' });
				// We always pick up the NumberFormatInfo from the culture.
				return new Point3d(
					float.Parse(strs[0], culture),
					float.Parse(strs[1], culture),
					float.Parse(strs[2], culture));
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				// InstanceDescriptor is reported here; every other destination, string included,
				// is answered by the base converter.
				if (destinationType == typeof(InstanceDescriptor))
					return true;
				return base.CanConvertTo(context, destinationType);
			}
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == null)
					throw new System.ArgumentNullException("destinationType");

				// The values are read through Point3dAccessor, each is formatted with the supplied
				// culture, and they are joined by ';'; under a German culture (1.5, 2, 500)
				// becomes "1,5;2;500".
				if (destinationType == typeof(string) && value != null)
				{
					Point3dAccessor accessor = new Point3dAccessor(value);
					return
					  accessor.XValue.ToString(culture) + ";" +
					  accessor.YValue.ToString(culture) + ";" +
					  accessor.ZValue.ToString(culture);
				}
				else if (destinationType == typeof(InstanceDescriptor) && value != null)
				{
					// If no descriptor can be created, control falls through to the base converter
					// instead of returning null.
					InstanceDescriptor id = ChartUtilities.CreateInstanceDescriptor(value, typeof(Point3d));
					if (id != null)
						return id;
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}

			/// <summary>
			/// Reads coordinate values from the target object through
			/// PropertyExpressionHelper.GetPropertyValue, given an expression that names the
			/// property.
			/// </summary>
			internal class Point3dAccessor : PropertyExpressionHelper
			{
				private readonly object target;

				public Point3dAccessor(object target)
				{
					this.target = target;
				}

				public float XValue
				{
					get
					{
						Point3d point = null;
						return GetPropertyValue<Point3d, float>(target, p => point.X);
					}
				}

				public float YValue
				{
					get
					{
						Point3d point = null;
						return GetPropertyValue<Point3d, float>(target, p => point.Y);
					}
				}

				public float ZValue
				{
					get
					{
						Point3d point = null;
						return GetPropertyValue<Point3d, float>(target, p => point.Z);
					}
				}
			}
		}
		#endregion TypeConverter
	}
}
