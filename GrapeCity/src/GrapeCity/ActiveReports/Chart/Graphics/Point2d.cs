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
	[TypeConverter(typeof(Point2d.Point2dConverter))]
	public sealed class Point2d : Item
	{
		private float x;
		private float y;

		/// <summary>
		/// Built once per type by reflection: every public instance property not marked
		/// GraphXmlNonSerializable, returned for any context.
		/// </summary>
		private static readonly PropertyInfo[] AllProperties = typeof(Point2d).
		  GetProperties(BindingFlags.Instance | BindingFlags.Public).
		  Where(property => Attribute.GetCustomAttribute(property,
			typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();

		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			return AllProperties;
		}


		#region Properties

		/// <summary>
		/// The x-Coordinate.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		public float X
		{
			get { return x; }
			set
			{
				// Only a real change marks the item dirty, so assigning the current value leaves
				// the flag alone.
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
		public float Y
		{
			get { return y; }
			set
			{
				if (this.y != value)
				{
					this.y = value;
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
		public Point2d()
		  : this(0f, 0f)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">The x-Coordinate</param>
		/// <param name="y">The y-Coordinate</param>
		public Point2d(float x, float y)
		{
			this.X = x;
			this.Y = y;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="p">the PointF structure, used to initialize the instance</param>
		public Point2d(PointF p)
		{
			this.X = p.X;
			this.Y = p.Y;
		}
		public Point2d(string xml)
			: this(xml, null)
		{
		}
		public Point2d(string xml, GraphXmlSerializationContext context)
			: this()
		{
			XmlDocument doc = new XmlDocument();
			// A null resolver keeps the document from fetching external DTDs or entities while
			// loading.
			doc.XmlResolver = null;
			doc.Load(new System.IO.StringReader(xml));
			// The first child node is read as the point, so the text must start with that element,
			// not with a declaration or comment. With no context given, a FromXml context over
			// this document is built.
			FromXml(doc.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, true, false));
		}

		/// <summary>
		/// Convert this Point to string representation.
		/// </summary>
		/// <returns>string representation of the point.</returns>
		public override string ToString()
		{
			// Formats with the current culture, so the decimal separator can differ from the one
			// the converter uses.
			return string.Format("{0};{1}", x, y);
		}

		/// <summary>
		/// Compares two points.
		/// </summary>
		/// <param name="obj">the point to compare to</param>
		/// <returns>true, if this instance equals obj</returns>
		public override bool Equals(object obj)
		{
			Point2d p = obj as Point2d;
			// float.Equals treats NaN as equal to NaN, so two NaN points compare equal. Arguments
			// that are not a Point2d go to the base comparison.
			return (object)p != null ? X.Equals(p.X) && Y.Equals(p.Y) : base.Equals(obj);
		}

		/// <summary>
		/// Compares two points.
		/// </summary>
		/// <param name="p1">point 1</param>
		/// <param name="p2">point 2</param>
		/// <returns>true, if p1 equals p2</returns>
		public static bool operator ==(Point2d p1, Point2d p2)
		{
			// Two nulls are equal, and a null left side equals only null.
			return (object)p1 != null ? p1.Equals(p2) : (object)p2 == null;
		}

		/// <summary>
		/// Compares two points.
		/// </summary>
		/// <param name="p1">point 1</param>
		/// <param name="p2">point 2</param>
		/// <returns>true, if p1 does not equal p2</returns>
		public static bool operator !=(Point2d p1, Point2d p2)
		{
			return !(p1 == p2);
		}

		/// <summary>
		/// Retrieves the hashCode of the point.
		/// </summary>
		/// <returns> the hash of the point.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// A null point makes this conversion throw NullReferenceException.
		/// </summary>
		public static implicit operator PointF(Point2d p)
		{
			return
			  new PointF(p.X, p.Y);
		}

		public static implicit operator Point2d(PointF p)
		{
			return new Point2d(p);
		}

		public float Length
		{
			// Distance from the origin, e.g. (3, 4) gives 5.
			get { return (float)Math.Sqrt(X * X + Y * Y); }
		}

		#region TypeConverter
		[Browsable(false)]
		internal sealed class Point2dConverter : TxExpandableObjectConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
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

			Point2d _Parse(string value, CultureInfo culture)
			{
				// Splits on ';' rather than ',' so cultures with a comma decimal separator still
				// parse, e.g. "1,5;2" in such a culture gives (1.5, 2). Fewer than two parts
				// throws IndexOutOfRangeException, and parts after the second are ignored.
				string[] strs = ((string)value).Split(new char[] { ';' });
				// We always pick up the NumberFormatInfo from the culture.
				return new Point2d(float.Parse(strs[0], culture), float.Parse(strs[1], culture));
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(InstanceDescriptor))
					return true;
				return base.CanConvertTo(context, destinationType);
			}
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == null)
					throw new System.ArgumentNullException("destinationType");

				// Writes the same "x;y" layout that _Parse reads, formatted with the given
				// culture.
				if (destinationType == typeof(string) && value != null)
				{
					Point2dAccessor accessor = new Point2dAccessor(value);
					return
					  accessor.XValue.ToString(culture) + ";" +
					  accessor.YValue.ToString(culture);
				}
				else if (destinationType == typeof(InstanceDescriptor) && value != null)
				{
					InstanceDescriptor id = ChartUtilities.CreateInstanceDescriptor(value, typeof(Point2d));
					// When no descriptor can be built, the base conversion is used.
					if (id != null)
						return id;
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}

			internal class Point2dAccessor : PropertyExpressionHelper
			{
				private readonly object target;
				public Point2dAccessor(object target)
				{
					this.target = target;
				}

				public float XValue
				{
					get
					{
						Point2d point = null;
						return GetPropertyValue<Point2d, float>(target, p => point.X);
					}
				}

				public float YValue
				{
					get
					{
						Point2d point = null;
						return GetPropertyValue<Point2d, float>(target, p => point.Y);
					}
				}
			}
		}
		#endregion TypeConverter
	}
}
