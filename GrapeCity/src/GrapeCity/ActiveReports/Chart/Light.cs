using System;
using System.Linq;
using System.IO;
using System.Xml;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Globalization;
using GrapeCity.ActiveReports.Chart.Internal;
using Line = GrapeCity.ActiveReports.Chart.Graphics.Line;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// A source of light that illuminates all chart elements.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(LightConverter))]
	public sealed class Light : Item
	{
		private Point3d source;
		private LightType type;
		private float directionalRatio;

		/// <summary>
		/// Specifies the type of the light source.
		/// </summary>
		/// <value>
		/// <para>One of the values of <see cref="LightType" /> enumeration.</para>
		/// <para>The default is <c>Ambient</c>.</para>
		/// </value>
		[LocalizedDescription("Description_Light_Type")]
		[DefaultValue(typeof(LightType), "Ambient")]
		[RefreshProperties(RefreshProperties.All)]
		public LightType Type
		{
			get
			{
				return type;
			}
			set
			{
				// Enum.IsDefined stops casts like (LightType)99 from being stored; the check runs
				// before the equality test, so an invalid value throws even if nothing would
				// change.
				if (!Enum.IsDefined(typeof(LightType), value))
#pragma warning disable MA0025 // Do not throw exceptions from just anywhere.
					throw new InvalidEnumArgumentException(nameof(value), (int)value, typeof(LightType));
#pragma warning restore MA0025
				// IsDirty is raised only on a real change, so assigning the current value again
				// does not force a redraw.
				if (type != value)
				{
					type = value;
					((IGraphItem)this).IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Specifies the <see cref="Point3d" /> coordinates of the light source.
		/// </summary>
		/// <remarks><p>
		/// Illumination for the chart elements is calculated for these coordinates.
		/// </p><p><strong>Point of origin:</strong>
		/// The 3D chart coordinate system originates at the center of the front face of the chart. The positive X-axis runs from the center of the chart, parallel to the back and front panel (as seen by the viewer).
		/// </p></remarks>
		/// <value>
		/// <para>The <see cref="Point3d" /> coordinates of the light source.</para>
		/// <para>The default is <c>(10;40;20)</c>.</para>
		/// </value>
		[LocalizedDescription("Description_Light_Source")]
		[DefaultValue(typeof(Point3d), "10; 40; 20")]
		[RefreshProperties(RefreshProperties.All)]
		public Point3d Source
		{
			get
			{
				return source;
			}
			set
			{
				// Unlike Type and DirectionalRatio, this setter never raises IsDirty and has no
				// equality check; it always re-attaches the point so that the point's own changes
				// reach this light as parent.
				source = value;
				((IGraphItem)value).AttachParent(this);
			}
		}

		/// <summary>
		/// Specifies the directional-vs-ambient light ratio.
		/// </summary>
		/// <remarks><para>
		/// Ratio 0.5 indicates that the ambient and directional lights
		/// are equal.<br /> Ratio 1.0 indicates that the ambient light is not
		/// used; all illumination comes from the directional light.<br /> Ratio
		/// 0.0 indicates that the ambient light is not used; all illumination
		/// comes from the directional light oriented exactly like the ambient light.
		/// </para></remarks>
		/// <value>
		/// <para>The <see cref="Single" /> that indicates the directional-vs-ambient light ratio.</para>
		/// <para>The possible values are <em>[0;1]</em>.</para>
		/// <para>The default is <c>0.5</c>.</para>
		/// </value>
		[LocalizedDescription("Description_Light_DirectionalRatio")]
		[DefaultValue(0.5f)]
		[RefreshProperties(RefreshProperties.All)]
		public float DirectionalRatio
		{
			get
			{
				return directionalRatio;
			}
			set
			{
				// Written as !(value >= 0f) rather than value < 0f so that NaN is rejected too,
				// since every comparison with NaN is false. Valid range is [0;1], both ends
				// included.
				if (!(value >= 0f) || value > 1f)
#pragma warning disable MA0025 // Do not throw exceptions from just anywhere.
					throw new ArgumentException(string.Format(strings.ValuesRange, value, nameof(DirectionalRatio), 0f, 1f), nameof(DirectionalRatio));
#pragma warning restore MA0025
				if (directionalRatio != value)
				{
					directionalRatio = value;
					((IGraphItem)this).IsDirty = true;
				}
			}
		}

		internal override PropertyInfo[] GetThisAndOwnProperties(GraphXmlSerializationContext context)
		{
			return allProperties;
		}

		/// <summary>
		/// Built once per type by reflection: every public instance property except those marked
		/// GraphXmlNonSerializable. Adding a public property makes it serialized unless it carries
		/// that attribute.
		/// </summary>
		private static readonly PropertyInfo[] allProperties = typeof(Light)
			.GetProperties(BindingFlags.Public | BindingFlags.Instance)
			.Where(property => Attribute.GetCustomAttribute(property, typeof(GraphXmlNonSerializableAttribute)) == null)
			.ToArray();

		/// <summary>
		/// Creates a copy of this <see cref="Light" />.
		/// </summary>
		/// <returns>
		/// A copy of this object.
		/// </returns>
		public override object Clone()
		{
			Light light = (Light)base.Clone();
			// The point is cloned and assigned through Source so that the copy owns its own point
			// and re-attaches it as parent; otherwise both lights would share one Point3d.
			light.Source = (Point3d)source.Clone();
			return light;
		}

		/// <summary>
		/// Dirty state is passed to chart items from light source.
		/// </summary>
		protected override bool IsDirty
		{
			// Always false for the light itself; per its summary, dirty state is passed on to the
			// chart items instead.
			get { return false; }
		}

		/// <summary>
		/// Creates an empty <see cref="Light" />.
		/// </summary>
		public Light() : this(new Point3d(10, 40, 20), LightType.Ambient, 0.5f)
		{ }

		/// <overloads>
		/// Creates a <see cref="Light" /> object.
		/// </overloads>
		/// <summary>
		/// Creates a <see cref="Light" /> object attached to a chart.
		/// </summary>
		/// <param name="source">
		/// The <see cref="Point3d" /> coordinates of the light source.
		/// </param>
		/// <param name="type">
		/// One of the values of <see cref="LightType" /> enumeration.
		/// </param>
		/// <param name="directionalRatio">
		/// The directional-vs-ambient light ratio.<br /> Possible values: <em>[0;1]</em>.
		/// </param>
		/// <remarks><para>
		/// Ratio 0.5 indicates that the ambient and directional lights
		/// are equal.<br /> Ratio 1.0 indicates that the ambient light is not
		/// used; all illumination comes from the directional light.<br /> Ratio
		/// 0.0 indicates that the ambient light is not used; all illumination
		/// comes from the directional light oriented exactly like the ambient light.
		/// </para><para>
		/// Illumination for the chart elements is calculated for the specified coordinates.
		/// </para></remarks>
		public Light(Point3d source, LightType type, float directionalRatio)
		{
			// Assigned through the setters, so the range and enum checks also apply to constructor
			// arguments; for example, a ratio of 1.5 throws here.
			Source = source;
			Type = type;
			DirectionalRatio = directionalRatio;
		}

		/// <summary>
		/// Creates a <see cref="Light" /> object using data from XML description.
		/// </summary>
		/// <param name="xml">
		/// Xml string with chart item description.
		/// </param>
		public Light(string xml)
			: this(xml, null)
		{ }

		/// <summary>
		/// Creates a <see cref="Light" /> object using data from XML description.
		/// </summary>
		/// <param name="xml">
		/// Xml string with chart item description.
		/// </param>
		/// <param name="context">
		/// Context used by serializer.
		/// </param>
		public Light(string xml, GraphXmlSerializationContext context)
			: this()
		{
			// The parameterless constructor runs first, so any value not present in the XML keeps
			// its default, e.g. Source (10;40;20) and ratio 0.5.
			XmlDocument document = new XmlDocument();
			document.Load(new StringReader(xml));
			// Only the document's first child node is read. Without a caller context, a new
			// FromXml context is built over this document.
			FromXml(document.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, document, true, false));
		}

		#region Object overriden

		/// <summary>
		/// Checks whether the specified <see cref="Object"/> is equal to the current instance.
		/// </summary>
		/// <param name="obj">
		/// The <see cref="Object"/> to compare with the current instance.
		/// </param>
		/// <returns>
		/// <see langword="true"/> if the specified <see cref="Object"/> is equal to the current instance;
		/// otherwise, <see langword="false"/>.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (!(obj is Light pm))
			{
				// For any non-Light argument, including null, the result is left to the base
				// comparison.
				return base.Equals(obj);
			}
			return Source.Equals(pm.Source) &&
				   Type.Equals(pm.Type) &&
				   DirectionalRatio.Equals(pm.DirectionalRatio);
		}

		/// <summary>
		/// Calculates hash code for this instance.
		/// </summary>
		/// <returns>
		/// Hash code value as a <see cref="Int32" />.
		/// </returns>
		public override int GetHashCode()
		{
			// The base hash is used, while Equals compares values; two equal lights may hash
			// differently, so hashed lookups by value may not find a match.
			return base.GetHashCode();
		}

		#endregion

		[Browsable(false)]
		internal class LightConverter : TxExpandableObjectConverter
		{
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				PropertyDescriptorCollection properties = base.GetProperties(context, value, attributes);
				// For Ambient light, Source and DirectionalRatio are hidden in the property grid;
				// every other type shows all properties.
				if (((Light)value).Type != LightType.Ambient)
				{
					return properties;
				}
				return ChartUtilities.ExcludePropertyDescriptors(properties, new string[] {
					"Source", nameof(Light.DirectionalRatio)
				});
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
					return true;
				return base.CanConvertTo(context, destinationType);
			}

			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == null)
#pragma warning disable MA0012 // Do not raise reserved exception types.
					throw new ArgumentNullException(nameof(destinationType));
#pragma warning restore MA0012 // Do not raise reserved exception types.
				// A null light becomes an empty string instead of going to the base converter.
				if ((destinationType == typeof(string)) &&
					(value == null))
					return "";
				if ((destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) && value != null)
				{
					// If no descriptor can be built, conversion falls through to the base
					// converter.
					System.ComponentModel.Design.Serialization.InstanceDescriptor instanceDescriptor = ChartUtilities.CreateInstanceDescriptor(value, typeof(Light));
					if (instanceDescriptor != null)
						return instanceDescriptor;
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}

			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
					return true;
				return base.CanConvertFrom(context, sourceType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				// Only the exact localized Light name turns into a new default Light; any other
				// string goes to the base converter.
				if (value as string == strings.Light)
					return new Light();
				return base.ConvertFrom(context, culture, value);
			}
		}
	}
}
