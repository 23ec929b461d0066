using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Chart.Annotations;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using System.Reflection;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Globalization;
using Line = GrapeCity.ActiveReports.Chart.Graphics.Line;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// A set of graphics that symbolizes the chart series, each data point of which represents a separate element -
	/// individual marker.
	/// </summary>
	/// <remarks>There can be specified the marker size, line type and color, fill color, as well as label
	/// of the object related to it.</remarks>
	[Serializable]
	[TypeConverter(typeof(MarkerConverter))]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public sealed class Marker : MouseEnabledItem
	{
		private const float MIN_SIZE_VALUE = 0f;
		private const float MAX_SIZE_VALUE = 500f;
		private const float MIN_FACTOR_VALUE = 0f;
		private const float MAX_FACTOR_VALUE = 100f;

		static Marker()
		{
			// Filled in the static constructor so the property list is ready before any instance
			// is created or serialized.
			allProperties = typeof(Marker).GetProperties(BindingFlags.Public | BindingFlags.Instance)
										  .Where(property => Attribute.GetCustomAttribute(property, typeof(GraphXmlNonSerializableAttribute)) == null)
										  .ToArray();
		}

		private int size;
		private MarkerStyle style;
		private Backdrop backdrop;
		private Line line;
		private LabelInfo label;

		[NonSerialized]
		private SeriesMarker markerNativeObject = null;

		[NonSerialized]
		private int scaleFactor = 0;

		/// <summary>
		/// Gets or sets the marker size.
		/// </summary>
		/// <remarks>
		/// Gets or sets the marker size.
		/// </remarks>
		/// <value>
		/// <para>The <see cref="Int32" /> that indicates the marker size.</para>
		/// <para>The possible values are <em>[0;500]</em>.</para>
		/// <para>The default is <c>10</c>.</para>
		/// </value>
		[LocalizedDescription("Description_Marker_Size")]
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
				// Limits are floats, so the int is widened before comparing; the valid range is 0
				// to 500, both included. The message and parameter name use the field name "size".
				if (value < MIN_SIZE_VALUE || value > MAX_SIZE_VALUE)
#pragma warning disable MA0025 // Do not throw exceptions from just anywhere.
					throw new ArgumentException(string.Format(strings.ValuesRange, value, nameof(size), MIN_SIZE_VALUE, MAX_SIZE_VALUE), nameof(size));
#pragma warning restore MA0025
				if (size != value)
				{
					size = value;
					((IGraphItem)this).IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets the marker type.
		/// </summary>
		/// <remarks>
		/// Gets or sets the marker type.
		/// </remarks>
		/// <value>
		/// <para>The <see cref="MarkerStyle" /> that indicates the marker type.</para>
		/// <para>The default is <c>Triangle</c>.</para>
		/// </value>
		[LocalizedDescription("Description_Marker_Style")]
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
				// Rejects undefined MarkerStyle values before the equality check, so an invalid
				// value throws even if it matches nothing stored.
				if (!Enum.IsDefined(typeof(MarkerStyle), value))
#pragma warning disable MA0025 // Do not throw exceptions from just anywhere.
					throw new InvalidEnumArgumentException(nameof(value), (int)value, typeof(MarkerStyle));
#pragma warning restore MA0025
				if (style != value)
				{
					style = value;
					((IGraphItem)this).IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets color and fill style of the object
		/// </summary>
		/// <value>
		/// <para>The <see cref="Backdrop" /> that indicates color and fill style.</para>
		/// <para>The default's <em>(Default)</em>.</para>
		/// </value>
		/// <remarks>
		/// Gets or sets color and fill style of the object
		/// </remarks>
		[LocalizedDescription("Description_Marker_Backdrop")]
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
				// These child setters do not raise IsDirty; each newly assigned object is attached
				// with this marker as parent.
				backdrop = value;
				((IGraphItem)value).AttachParent(this);
			}
		}

		/// <summary>
		/// Gets or sets the object's line properties.
		/// </summary>
		/// <value>
		/// <para>The <see cref="Line" /> that indicates the line properties.</para>
		/// <para>The default's <em>(Default)</em>.</para>
		/// </value>
		/// <remarks>
		/// Gets or sets the object's line properties.
		/// </remarks>
		[LocalizedDescription("Description_Marker_Line")]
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

		/// <summary>
		/// Gets or sets label for the marker.
		/// </summary>
		/// <remarks>
		/// Gets or sets label for the marker.
		/// </remarks>
		/// <value>
		/// <para>The <see cref="LabelInfo" /> that indicates a label.</para>
		/// <para>The default's <em>(Default)</em>.</para>
		/// </value>
		[LocalizedDescription("Description_Marker_Label")]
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

		/// <summary>
		/// Gets or sets the label distance factor.
		/// </summary>
		/// <value>
		/// <para>The <see cref="Single" /> that indicates the label distance factor.</para>
		/// <para>The possible values are <em>[0;100]</em>.</para>
		/// <para>The default is <c>1</c>.</para>
		/// </value>
		/// <remarks>
		/// Gets or sets the label distance factor.
		/// </remarks>
		[LocalizedDescription("Description_Marker_LabelDistanceFactor")]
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
				// Range 0 to 100, both ends included. A NaN value passes both comparisons and is
				// stored.
				if (value < MIN_FACTOR_VALUE || value > MAX_FACTOR_VALUE)
#pragma warning disable MA0025 // Do not throw exceptions from just anywhere.
					throw new ArgumentOutOfRangeException(string.Format(strings.ValuesRange, value, nameof(labelDistanceFactor), MIN_FACTOR_VALUE, MAX_FACTOR_VALUE), nameof(labelDistanceFactor));
#pragma warning restore MA0025
				if (labelDistanceFactor != value)
				{
					labelDistanceFactor = value;
					((IGraphItem)this).IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Starts at 1 because two of the constructors never assign this property.
		/// </summary>
		float labelDistanceFactor = 1.0f;

		internal override ElementBase CreateDrawElement(int scaleFactor)
		{
			// The native marker is rebuilt when the item is dirty, when nothing is cached yet, or
			// when a nonzero scale differs from the cached one. A scale of 0 reuses the cache
			// built at any earlier scale.
			if (((IGraphItem)this).IsDirty || this.markerNativeObject == null || (scaleFactor != 0 && scaleFactor != this.scaleFactor))
			{
				// Create native object
				this.markerNativeObject = new SeriesMarker();
				this.markerNativeObject.Size = size;
				// Casts between the two enums by number, so MarkerStyle and
				// SeriesMarker.MarkerType must keep matching values.
				this.markerNativeObject.Shape = (SeriesMarker.MarkerType)style;
				this.markerNativeObject.Fill = (BackdropElement)backdrop.CreateBackdropElement(scaleFactor);
				this.markerNativeObject.Outline = line;
				this.markerNativeObject.Label = (IItemRenderer)label.CreateDrawElement(scaleFactor);
				this.markerNativeObject.Weight = LabelDistanceFactor;
				this.markerNativeObject.Visible = true;
				// Attach object to its parent (save mouse events chain)
				if (((IMouseEnabled)this).NeedMouseHandling())
				{
					// The handler is set only on a rebuild. A cached object keeps the mouse state
					// it had when it was built.
					this.markerNativeObject.MouseHandler = this;
				}
				((IGraphItem)this).IsDirty = false;
				// The scale is stored only after a rebuild, and IsDirty is cleared after all
				// children are rebuilt.
				this.scaleFactor = scaleFactor;
			}

			// Runs on every call, including cache hits, so the current anti-alias settings are
			// always applied.
			ApplyAntiAliasMode(this.markerNativeObject);

			return this.markerNativeObject;
		}

		#region Object overriden
		/// <summary>
		/// Checks whether the specified <see cref="Object" /> is equal to the current instance.
		/// </summary>
		/// <param name="obj">
		/// The <see cref="Object" /> to compare with the current instance.
		/// </param>
		/// <returns>
		/// <see langword="true" /> if the specified <see cref="Object" /> is equal to the current instance;
		/// otherwise, <see langword="false" />.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (!(obj is Marker marker))
			{
				return base.Equals(obj);
			}
			// Anti-alias settings count toward equality but not toward GetHashCode; a matching
			// hash is still guaranteed whenever Equals holds.
			return AASettingsEqual(marker) &&
				   Size.Equals(marker.Size) && Style.Equals(marker.Style) && Backdrop.Equals(marker.Backdrop) &&
				   Line.Equals(marker.Line) && Label.Equals(marker.Label) && LabelDistanceFactor.Equals(marker.LabelDistanceFactor);
		}

		/// <summary>
		/// Calculates hash code for this instance.
		/// </summary>
		/// <returns>
		/// Hash code value as a <see cref="Int32" />.
		/// </returns>
		public override int GetHashCode()
		{
			return Size.GetHashCode() ^ Style.GetHashCode() ^ Backdrop.GetHashCode() ^ Line.GetHashCode() ^ Label.GetHashCode() ^ LabelDistanceFactor.GetHashCode();
		}
		#endregion

		/// <summary>
		/// Creates a copy of this <see cref="Marker" />.
		/// </summary>
		/// <returns>
		/// A copy of this object.
		/// </returns>
		public override object Clone()
		{
			Marker marker = (Marker)base.Clone();

			marker.Backdrop = (Backdrop)backdrop.Clone();
			marker.Line = (Line)line.Clone();
			// Assigned through the Label property, so the cloned label is attached to the new
			// marker as its parent, like Backdrop and Line.
			marker.Label = (LabelInfo)label.Clone();
			// Resets the render cache copied by the member-wise clone, so the copy rebuilds on its
			// first draw instead of sharing the original's native object.
			marker.markerNativeObject = null;
			marker.scaleFactor = 0;

			return marker;
		}

		/// <summary>
		/// Creates an empty instance of <see cref="Marker" />.
		/// </summary>
		public Marker()
			: this(10, MarkerStyle.Triangle, new Backdrop(), new Line(), new LabelInfo())
		{ }

		/// <summary>
		/// Creates an instance with the specified anti-aliasing mode.
		/// </summary>
		/// <param name="antiAliasMode">The anti-aliasing mode.</param>
		public Marker(AntiAliasMode antiAliasMode)
			: this(5, MarkerStyle.Triangle, new Backdrop(), new Line(), new LabelInfo(), antiAliasMode)
		{ }

		/// <summary>
		/// Creates a <see cref="Marker" /> object.
		/// </summary>
		/// <param name="size">
		/// The size.
		/// </param>
		/// <param name="style">
		/// One of the values of <see cref="MarkerStyle" /> enumeration.
		/// </param>
		/// <param name="backdrop">
		/// Color and fill style of the object
		/// </param>
		/// <param name="line">
		/// Line properties of the object.
		/// </param>
		/// <param name="label">
		/// Label that is to be bound to the object.
		/// </param>
		public Marker(int size, MarkerStyle style, Backdrop backdrop, Line line, LabelInfo label)
		{
			// Assigned through the setters so the range and enum checks apply; this constructor
			// leaves LabelDistanceFactor at its field default of 1.
			Size = size;
			Style = style;
			Backdrop = backdrop;
			Line = line;
			Label = label;
		}

		/// <summary>
		/// Creates a <see cref="Marker" /> object.
		/// </summary>
		/// <param name="size">
		/// The size.
		/// </param>
		/// <param name="style">
		/// One of the values of <see cref="MarkerStyle" /> enumeration.
		/// </param>
		/// <param name="backdrop">
		/// Color and fill style of the object
		/// </param>
		/// <param name="line">
		/// Line properties of the object.
		/// </param>
		/// <param name="label">
		/// Label that is to be bound to the object.
		/// </param>
		/// <param name="labelDistanceFactor">
		/// The label distance factor.
		/// </param>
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
		/// Creates a <see cref="Marker" /> object with the specified properties.
		/// </summary>
		/// <param name="size">The marker size.</param>
		/// <param name="style">The marker style.</param>
		/// <param name="backdrop">Color and fill style of the object.</param>
		/// <param name="line">Line properties of the object.</param>
		/// <param name="label">Label that is to be bound to the object.</param>
		/// <param name="antiAliasMode">The anti-aliasing mode.</param>
		public Marker(int size, MarkerStyle style, Backdrop backdrop, Line line, LabelInfo label, AntiAliasMode antiAliasMode)
			: base(antiAliasMode)
		{
			// Uses size 5 when called from the anti-alias constructor, while the parameterless
			// constructor uses 10 (the DefaultValue).
			Size = size;
			Style = style;
			Backdrop = backdrop;
			Line = line;
			Label = label;
		}

		/// <summary>
		/// Creates a <see cref="Marker" /> object using data from XML description.
		/// </summary>
		/// <param name="xml">
		/// Xml string with chart item description.
		/// </param>
		public Marker(string xml)
			: this(xml, null)
		{ }

		/// <summary>
		/// Creates a <see cref="Marker" /> object using data from XML description.
		/// </summary>
		/// <param name="xml">
		/// Xml string with chart item description.
		/// </param>
		/// <param name="context">
		/// Context used by serializer.
		/// </param>
		public Marker(string xml, GraphXmlSerializationContext context)
			: this()
		{
			// Defaults from the parameterless constructor stay for anything missing in the XML;
			// only the first child node is read.
			XmlDocument document = new XmlDocument();
			document.Load(new StringReader(xml));
			FromXml(document.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, document, true, false));
		}

		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			return allProperties;
		}

		private static readonly PropertyInfo[] allProperties;

		[Browsable(false)]
		internal sealed class MarkerConverter : TxExpandableObjectConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
					return true;
				return base.CanConvertFrom(context, sourceType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				// Any string, not only known names, is resolved through StyleManager as a named
				// marker style.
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
#pragma warning disable MA0012 // Do not raise reserved exception types.
					throw new ArgumentNullException(nameof(destinationType));
#pragma warning restore MA0012 // Do not raise reserved exception types.
				if ((destinationType == typeof(string)) &&
					(value != null))
					return StyleManager.GetName(value, null);
				if ((destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) && value != null)
				{
					System.ComponentModel.Design.Serialization.InstanceDescriptor instanceDescriptor = ChartUtilities.CreateInstanceDescriptor(value, typeof(Marker));
					if (instanceDescriptor != null)
						return instanceDescriptor;
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
	}
}
