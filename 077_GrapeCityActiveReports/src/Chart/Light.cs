using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Globalization;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Represents light source for 3D rendering.
	/// </summary>
    [Serializable]
	[TypeConverter(typeof(Converter))]
    public sealed class Light : Item
	{
        private Point3d source;
        [Internal.LocalizedDescription("Description_Light_Type")]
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
                // Rejects integer casts that name no LightType member.
                if (!Enum.IsDefined(typeof(LightType), value))
                    throw new InvalidEnumArgumentException("LightType", (int)value, typeof(LightType));

                // Re-setting the same type leaves the dirty flag alone.
                if (type != value)
                {
                    type = value;
                    ((IGraphItem)this).IsDirty = true;
                }
            }
        }
        [Internal.LocalizedDescription("Description_Light_Source")]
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
                // Unlike the other setters, this always attaches the point even if it equals the
                // old value; a null point throws after the field is already set.
                source = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }
        [Internal.LocalizedDescription("Description_Light_DirectionalRatio")]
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
                // Written with negations so that NaN, which fails every comparison, is also
                // rejected; the valid range is 0 to 1 inclusive.
                if (!(value >= 0) || !(value <= 1))
                    throw new ArgumentException(string.Format(strings.ExceptionArgumentInvalidRange, value, "DirectionalRatio", 0f, 1f), "DirectionalRatio");

                if (directionalRatio != value)
                {
                    directionalRatio = value;
                    ((IGraphItem)this).IsDirty = true;
                }
            }
        }

		#region Property transfer

        LightType type;
        float directionalRatio;

        /// <summary>
        /// Computed once per type: every public instance property not marked non-serializable is
        /// written to XML.
        /// </summary>
        static readonly PropertyInfo[] AllProperties = typeof(Light).GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();

        internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            return AllProperties;
        }
		#endregion Property transfer

		#region ICloneable Members
        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
		public override object Clone()
		{
            Light new_obj = (Light)base.Clone();

			// The point is cloned so the copy and the original never share a mutable Source, and
			// assigning it through the setter attaches the copy.
			new_obj.Source = (Point3d)source.Clone();
			return new_obj;
		}
		#endregion

		#region IGraphItem implementation
        /// <summary>
        /// Gets a value indicating whether the light settings need to be refreshed.
        /// </summary>
        protected override bool IsDirty
        {
            // Always false, so this light never reports itself as needing refresh.
            get
            {
                return false;
            }
        }
		#endregion

		/// <summary>
		/// Initializes new instance of the <see cref="Light">Light</see> class with default settings.
		/// </summary>
        public Light()
			: this(new Point3d(10, 40, 20), LightType.Ambient, 0.5f)
		{
			
		}
		/// <summary>
		/// Initializes new instance of the <see cref="Light">Light</see> class with the specified settings.
		/// </summary>
		/// <param name="source">Source coordinates.</param>
        /// <param name="type">Type of light source.</param>
		/// <param name="directionalRatio">Source coordinates ratio applied to sum colors.</param>
		public Light(Point3d source, LightType type, float directionalRatio )
		{
			// Source is assigned first so the point is attached before the validated setters can
			// throw.
			Source = source;
			Type = type;
			DirectionalRatio = directionalRatio;
		}
        /// <summary>
        /// Initializes new instance of the <see cref="Light">Light</see> class by deserializing state from XML.
        /// </summary>
        /// <param name="xml">XML string to deserialize state from.</param>
        public Light(string xml)
            : this(xml, null)
        {
        }
        /// <summary>
        /// Initializes new instance of the <see cref="Light">Light</see> class by deserializing state from XML.
        /// </summary>
        /// <param name="xml">XML string to deserialize state from.</param>
        /// <param name="context">Serialization context.</param>
        public Light(string xml, GraphXmlSerializationContext context)
            :this()
        {
            // Defaults are set by this() first, so any property absent from the XML keeps its
            // default value.
            FromXml(xml, context);
        }
        /// <summary>
        /// Compares this Light instance to another object. Lights are the same if they both have the same property values.
        /// </summary>
        /// <param name="obj">The Object to compare to.</param>
        /// <returns>true if the obj parameter is an instance of Light class and all property values are the same.</returns>
        public override bool Equals(object obj)
        {
            if (obj is Light)
            {
                Light item = (Light)obj;
                return
                    Source.Equals(item.Source) &&
                    Type.Equals(item.Type) &&
                    DirectionalRatio.Equals(item.DirectionalRatio);
            }
            else
                return false;
        }
        /// <summary>
        /// Returns the hash code for this Light.
        /// </summary>
        /// <returns>The hash code for Light.</returns>
        public override int GetHashCode()
        {
            // Constant hash, matching Equals over mutable properties.
            return 0;
        }
        #region Converter
        [Browsable(false)]
        internal class Converter : TxExpandableObjectConverter
        {
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                PropertyDescriptorCollection props = base.GetProperties(context, value, attributes);
                // For Ambient light, Source and DirectionalRatio are hidden in the property grid because
                // they have no effect.
                if (((Light)value).Type == LightType.Ambient)
                    return Internal.ConstructorResolver.excludeProperties(props, "Source", "DirectionalRatio");
                return props;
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
                    throw new ArgumentNullException("destinationType");
                // The grid shows an empty string for any non-null light instead of a type name.
                if (destinationType == typeof(string) && value != null)
                    return "";
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) && value != null)
                {
                    System.ComponentModel.Design.Serialization.InstanceDescriptor id = Internal.ConstructorResolver.GetBestConstructor(value, typeof(Light));
                    if (id != null)
                        return id;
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
                // Only the text "(Default)" is turned into a default light; other strings fall to
                // the base converter.
                if (value as string == "(Default)")
                    return new Light();
                return base.ConvertFrom(context, culture, value);
            }
        }
        #endregion
	}
}
