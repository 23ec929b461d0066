using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Globalization;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// Represents series values marker style.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Converter))]
    [Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public sealed class Marker : MouseEnabledItem
    {
        int size;
        private const float MIN_SIZE_VALUE = 0;
        private const float MAX_SIZE_VALUE = 500;
        private const float MIN_FACTOR_VALUE = 0;
        private const float MAX_FACTOR_VALUE = 100;

        [Internal.LocalizedDescription("Description_Marker_Size")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(10)]
        public int Size
        {
            get
            {
                return size;
            }
            set
            {
                // Size must lie in 0 to 500; the int is compared against float limits, which holds
                // for this range.
                if (value < MIN_SIZE_VALUE || value > MAX_SIZE_VALUE)
                    throw new ArgumentException(string.Format(strings.ExceptionArgumentInvalidRange, value, "Size", MIN_SIZE_VALUE, MAX_SIZE_VALUE), "Size");

                if (size != value)
                {
                    size = value;
                    ((IGraphItem)this).IsDirty = true;
                }
            }
        }
        MarkerStyle style;
        [Internal.LocalizedDescription("Description_Marker_Style")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(MarkerStyle), "Triangle")]
        public MarkerStyle Style
        {
            get
            {
                return style;
            }
            set
            {
                if (!Enum.IsDefined(typeof(MarkerStyle), value))
                    throw new InvalidEnumArgumentException("MarkerStyle", (int)value, typeof(MarkerStyle));

                if (style != value)
                {
                    style = value;
                    ((IGraphItem)this).IsDirty = true;
                }
            }
        }
        Backdrop backdrop;
        [Internal.LocalizedDescription("Description_Marker_Backdrop")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(Backdrop), "(Default)")]
        public Backdrop Backdrop
        {
            get
            {
                return backdrop;
            }
            set
            {
                backdrop = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }
        Line line;
        [Internal.LocalizedDescription("Description_Marker_Line")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(Line), "(Default)")]
        public Line Line
        {
            get
            {
                return line;
            }
            set
            {
                line = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }
        LabelInfo label;
        [Internal.LocalizedDescription("Description_Marker_Label")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(typeof(LabelInfo), "(Default)")]
        public LabelInfo Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
                ((IGraphItem)value).AttachParent(this);
            }
        }
        float labelDistanceFactor = 1.0f;
        [Internal.LocalizedDescription("Description_Marker_LabelDistanceFactor")]
        [DefaultValue(1.0f)]
        [RefreshProperties(RefreshProperties.All)]
        public float LabelDistanceFactor
        {
            get
            {
                return labelDistanceFactor;
            }
            set
            {
                // The factor must lie in 0 to 100; NaN passes these comparisons unchecked.
                if (value < MIN_FACTOR_VALUE || value > MAX_FACTOR_VALUE)
                    throw new ArgumentOutOfRangeException(string.Format(strings.ExceptionArgumentInvalidRange, value, "LabelDistanceFactor", MIN_FACTOR_VALUE, MAX_FACTOR_VALUE), "LabelDistanceFactor");

                if (labelDistanceFactor != value)
                {
                    labelDistanceFactor = value;
                    ((IGraphItem)this).IsDirty = true;
                }
            }
        }        

		#region Property transfer
        /// <summary>
        /// The cached core marker and its generation are runtime state and are not serialized.
        /// </summary>
        [NonSerialized]
        GrapeCity.ActiveReports.Chart.Internal.SeriesMarker coreMarker;
        [NonSerialized]
        int curGeneration;

        static readonly PropertyInfo[] AllProperties = typeof(Marker).GetProperties(BindingFlags.Instance | BindingFlags.Public)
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
            Marker new_obj = (Marker)base.Clone();

			// Backdrop and Line are cloned and attached through their setters so the copy owns
			// them.
			new_obj.Backdrop = (Backdrop)backdrop.Clone();
			new_obj.Line = (Line)line.Clone();
			// The label is cloned and attached through its setter as well, so the copy owns
			// it.
			new_obj.Label = (LabelInfo)label.Clone();

			// Clearing the cache forces the copy to build its own core marker on first use instead
			// of sharing this one's.
			new_obj.coreMarker = null;
			new_obj.curGeneration = 0;

			return new_obj;
		}

		#endregion

        /// <summary>
        /// Initializes new instance of the <see cref="Marker">Marker</see> class with default settings.
        /// </summary>
        public Marker()
			: this(10, MarkerStyle.Triangle, new Backdrop(), new Line(), new LabelInfo())
		{
			
		}
        /// <summary>
        /// Initializes new instance of the <see cref="Marker">Marker</see> class with the specified settings.
        /// </summary>
		/// <param name="antiAliasMode">Anti-aliasing settings</param>
		public Marker(AntiAliasMode antiAliasMode) :
			this(5, MarkerStyle.Triangle, new Backdrop(), new Line(), new LabelInfo(), antiAliasMode)
		{}
		/// <summary>
		/// Initializes new instance of the <see cref="Marker">Marker</see> class with the specified settings.
		/// </summary>
		/// <param name="size">Size of a marker in pixels.</param>
		/// <param name="style">Name of the predefined style for a marker.</param>
		/// <param name="backdrop">Backdrop settings for a marker.</param>
        /// <param name="line">Line settings for a marker.</param>
		/// <param name="label">Settings for a marker's label.</param>
        public Marker(int size, MarkerStyle style, Backdrop backdrop, Line line, LabelInfo label)
		{
			// Setters run in this order; a range or enum failure on Size or Style throws before
			// any child object is attached.
			Size = size;
			Style = style;
            Backdrop = backdrop;
            Line = line;
            Label = label;
		}
		/// <summary>
		/// Initializes new instance of the <see cref="Marker">Marker</see> class with the specified settings.
		/// </summary>
		/// <param name="size">Size of a marker in pixels.</param>
		/// <param name="style">Name of the predefined style for a marker.</param>
		/// <param name="backdrop">Backdrop settings for a marker.</param>
		/// <param name="line">Line settings for a marker.</param>
		/// <param name="label">Settings for a marker's label.</param>
        /// <param name="labelDistanceFactor">Factor for distance from data point to series value label.</param>
		public Marker(int size, MarkerStyle style, Backdrop backdrop, Line line, LabelInfo label, float labelDistanceFactor)
		{
			Size = size;
			Style = style;
			Backdrop = backdrop;
			Line = line;
			Label = label;
			LabelDistanceFactor = labelDistanceFactor;
		}
		/// <summary>
		/// Initializes new instance of the <see cref="Marker">Marker</see> class with the specified settings.
		/// </summary>
		/// <param name="size">Size of a marker in pixels.</param>
		/// <param name="style">Name of the predefined style for a marker.</param>
		/// <param name="backdrop">Backdrop settings for a marker.</param>
        /// <param name="line">Line settings for a marker.</param>
		/// <param name="label">Settings for a marker's label.</param>
		/// <param name="antiAliasMode">Anti-aliasing settings</param>
		public Marker(int size, MarkerStyle style, Backdrop backdrop, Line line, LabelInfo label, AntiAliasMode antiAliasMode) :
			base(antiAliasMode)
		{
			Size = size;
			Style = style;
			Backdrop = backdrop;
			Line = line;
			Label = label;
		}
        /// <summary>
        /// Initializes new instance of the <see cref="Marker">Marker</see> class by deserializing state from XML.
        /// </summary>
        /// <param name="xml">XML string to deserialize state from.</param>
        public Marker(string xml)
            : this(xml, null)
        {
        }
        /// <summary>
        /// Initializes new instance of the <see cref="Marker">Marker</see> class by deserializing state from XML.
        /// </summary>
        /// <param name="xml">XML string to deserialize state from.</param>
        /// <param name="context">Serialization context.</param>
        public Marker(string xml, GraphXmlSerializationContext context)
            :this()
        {
            FromXml(xml, context);
        }
        /// <summary>
        /// The core marker is rebuilt when dirty, when none is cached, or when a nonzero generation
        /// differs from the cached one; generation 0 reuses the cache.
        /// </summary>
        internal override Internal.ElementBase ToCoreObject(int generation)
        {
            if (((IGraphItem)this).IsDirty || coreMarker == null || (generation != 0 && generation != curGeneration))
            {
                coreMarker = new GrapeCity.ActiveReports.Chart.Internal.SeriesMarker();
                coreMarker.Size = size;
                coreMarker.Type = (GrapeCity.ActiveReports.Chart.Internal.SeriesMarker.MarkerType)style;
                // Backdrop and Label are converted to core objects with the same generation, but
                // the Line object is handed over as it is.
                coreMarker.Backdrop = (GrapeCity.ActiveReports.Chart.Internal.BackdropElement)backdrop.GetCoreObject(generation);
                coreMarker.Line = line;
                coreMarker.Label = (GrapeCity.ActiveReports.Chart.Internal.DataLabel2)label.ToCoreObject(generation);
                coreMarker.LabelDistanceFactor = LabelDistanceFactor;
                coreMarker.Visible = true;

                // The marker is registered as mouse handler only when the chart root needs hit
                // testing.
                if (((IMouseEnabled)this).NeedMouseHandling())
                    coreMarker.ControlMouseHandler = this;

                ((IGraphItem)this).IsDirty = false;
                // The generation is stored after the dirty flag is cleared so the next call with
                // the same generation reuses this object.
                curGeneration = generation;
            }
            // Anti-aliasing is applied on every call, including when the cached object is
            // returned, so changes to it take effect without a rebuild.
            ApplyAASettingsToCoreObject(coreMarker);
            return coreMarker;
        }
        /// <summary>
        /// Compares this Marker instance to another object. Markers are the same if they are both have the same property values.
        /// </summary>
        /// <param name="obj">The Object to compare to.</param>
        /// <returns>true if the obj parameter is an instance of Marker class and all property values are the same.</returns>
        public override bool Equals(object obj)
        {
            if (obj is Marker)
            {
                Marker item = (Marker)obj;
                return 
                    AASettingsEqual(item) &&
                    Size.Equals(item.Size) &&
                    LabelDistanceFactor.Equals(item.LabelDistanceFactor) &&
                    Style.Equals(item.Style) &&
                    Backdrop.Equals(item.Backdrop) &&
                    Line.Equals(item.Line) &&
                    Label.Equals(item.Label);
            }
            else
                return false;
        }
        /// <summary>
        /// Returns the hash code for this Marker.
        /// </summary>
        /// <returns>The hash code for Marker.</returns>
        public override int GetHashCode()
        {
            // Constant hash, kept consistent with an Equals over mutable properties.
            return 0;
        }
        #region Converter
        [Browsable(false)]
        sealed internal class Converter : TxExpandableObjectConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                    return true;
                return base.CanConvertFrom(context, sourceType);
            }
            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                // Any string is looked up as a named style in StyleManager rather than parsed.
                if (value is string)
                    return StyleManager.GetValue(typeof(Marker), (string)value);
                return base.ConvertFrom(context, culture, value);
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
                // Turning a marker into text gives its style name, so the grid and the string
                // converter round-trip through StyleManager.
                if (destinationType == typeof(string))
                    if (value != null)
                        return GrapeCity.ActiveReports.Chart.Styling.StyleManager.GetName(value, null);
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) && value != null)
                {
                    System.ComponentModel.Design.Serialization.InstanceDescriptor id = Internal.ConstructorResolver.GetBestConstructor(value, typeof(Marker));
                    if (id != null)
                        return id;
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
        #endregion Converter
    }
}
