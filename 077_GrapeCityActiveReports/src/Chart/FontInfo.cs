using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart.Styling;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Characterizes text on the chart.
	/// </summary>
	[TypeConverter(typeof(Converter))]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Serializable]
	public sealed class FontInfo : Item
	{
		private const string DEFAULT_FONT_FAMILY = "Arial";
		private const int DEFAULT_FONT_SIZE = 10;

		private Color color;
		private Drawing.Font font;
		private float angle;

		#region Direct rendering LabelFont (get + cache)
		/// <summary>
		/// Return a font class suitable for direct rendering.
		/// The returned object is cached to prevent unnecessary allocation.
		/// </summary>
		[NonSerialized]
		internal GrapeCity.ActiveReports.Chart.Internal.LabelFont coreObj = null;
		[NonSerialized]
		private int curGeneration = 0;

		/// <summary>
		/// The cached font is rebuilt when the item is dirty, when none exists yet, or when a
		/// nonzero generation differs from the one it was built for. Generation 0 never forces a
		/// rebuild.
		/// </summary>
		internal LabelFont getCoreFont(int generation)
		{
			if (((IGraphItem)this).IsDirty || null == coreObj || (0 != generation && generation != curGeneration))
			{
				coreObj = new LabelFont();
				coreObj.Color = Color;
				coreObj.SysFont = this.Font;
				coreObj.Angle = this.Angle;
				((IGraphItem)this).IsDirty = false;
				curGeneration = generation;
			}
			return coreObj;
		}
		#endregion

		/// <summary>
		/// Makes a deep copy of the current <see cref="FontInfo"/> object.
		/// </summary>
		/// <returns>Returns a deep copy of the current <see cref="FontInfo"/> object.</returns>
		#region Clone implementation

		public override object Clone()
		{
			FontInfo cloneFont = (FontInfo)base.Clone();
			// The font is cloned so the copy does not share a mutable font. The render cache is
			// reset so the copy builds its own.
			cloneFont.font = (Drawing.Font)this.font.Clone();
			cloneFont.coreObj = null;
			cloneFont.curGeneration = 0;
			return cloneFont;
		}
		#endregion

		/// <summary>
		/// Computed once per type: all public instance properties except those marked
		/// GraphXmlNonSerializable.
		/// </summary>
		private static readonly PropertyInfo[] AllProperties =
			typeof (FontInfo).GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null)
				.ToArray();

		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			return AllProperties;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FontInfo"/>
		/// with specified color, font and angle.
		/// </summary>
		/// <param name="color">
		/// The font <see cref="Color"/> of a <see cref="FontInfo"/>.
		/// </param>
		/// <param name="font">
		/// The parameters of a <see cref="FontInfo"/> font.
		/// </param>
		/// <param name="angle">
		/// The angle for the font.
		/// </param>
		public FontInfo(Color color, Drawing.Font font, float angle)
		{
			this.Color = color;
			this.Font = font;
			this.Angle = angle;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FontInfo"/>
		/// with specified color and font.
		/// </summary>
		/// <param name="color">
		/// The font <see cref="Color"/> of a <see cref="FontInfo"/>.
		/// </param>
		/// <param name="font">
		/// The parameters of a <see cref="FontInfo"/> font.
		/// </param>
		public FontInfo(Color color, Drawing.Font font)
			: this(color, font, 0.0f)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FontInfo"/>.
		/// </summary>
		public FontInfo()
			: this(Color.Black, new Drawing.Font(DEFAULT_FONT_FAMILY, DEFAULT_FONT_SIZE))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FontInfo"/>
		/// with specified parameters taken from XML string.
		/// </summary>
		/// <param name="xml">
		/// An XML-string containing <see cref="FontInfo"/> parameters.
		/// </param>
		public FontInfo(string xml)
			: this(xml, null)
		{
		}

		/// <summary>
		/// Defaults come from the parameterless constructor first, so properties missing from the
		/// XML keep their defaults.
		/// </summary>
		public FontInfo(string xml, GraphXmlSerializationContext context)
			: this()
		{
			FromXml(xml, context);
		}

		/// <summary>
		/// Gets or sets the font color of a <see cref="FontInfo"/>.
		/// </summary>
		[LocalizedDescription("Description_FontInfo_Color")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Color), "Black")]
		public Color Color
		{
			get
			{
				return color;
			}
			set
			{
				// An empty colour, or one whose text form is empty, is ignored and the old colour
				// stays.
				if (value.IsEmpty ||
					 value.ToString().Length == 0
					)
					return;

				if (color != value)
				{
					color = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets angle for the <see cref="FontInfo"/>.
		/// </summary>
		[LocalizedDescription("Description_FontInfo_Angle")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(0f)]
		public float Angle
		{
			get
			{
				return angle;
			}
			set
			{
				// The angle is normalized into [-180, 180]. For example, 370 becomes 10 and 270
				// becomes -90.
				float val = (float)Math.IEEERemainder(value, 360);
				if (angle != val)
				{
					angle = val;
					NotifyOnAnyPropertyChange(val);
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Drawing.Font" /> used for this
		/// <see cref="FontInfo"/>.
		/// </summary>
		[LocalizedDescription("Description_FontInfo_Font")]
		[RefreshProperties(RefreshProperties.All)]
		[XmlIgnore]
		public Drawing.Font Font
		{
			get
			{
				return font;
			}
			set
			{
				Drawing.Font val = value;
				// A null font is replaced with the 10-point default, so Font is never null.
				if (val == null)
					val = new GrapeCity.ActiveReports.Chart.Drawing.Font(DEFAULT_FONT_FAMILY, 10);

				if (font != val)
				{
					font = val;
					NotifyOnAnyPropertyChange(val);
				}
			}
		}

		/// <summary>
		/// Returns a value indicating whether this <see cref="FontInfo"/>
		/// is equal to the specified <see cref="FontInfo"/>.
		/// </summary>
		/// <param name="obj">
		/// A <see cref="Object"/> to compare with a current instance.
		/// </param>
		public override bool Equals(object obj)
		{
			if (obj is FontInfo)
			{
				FontInfo compObj = (FontInfo)obj;
				return (Color.Equals(compObj.Color) &&
					Font.Equals(compObj.Font) &&
					Angle.Equals(compObj.Angle));
			}
			return false;
		}

		public override int GetHashCode()
		{
			// A constant hash keeps equal instances in the same bucket while the fields stay
			// mutable.
			return 0;
		}

		#region FontInfoConverter

#pragma warning disable 1591
		[Browsable(false)]
		internal class Converter : TxExpandableObjectConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
					return true; // We allow evaluation here

				return base.CanConvertFrom(context, sourceType);
			}

			public override object ConvertFrom(
				ITypeDescriptorContext context,
				CultureInfo culture,
				object value)
			{
				if (value is string)
				{
					// Text is resolved through the style manager by name, not parsed as font
					// fields.
					return StyleManager.GetValue(typeof(FontInfo), (string)value);
				}
				return base.ConvertFrom(context, culture, value);
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(InstanceDescriptor))
					return true;
				return base.CanConvertTo(context, destinationType);
			}

			public override object
				ConvertTo(
				ITypeDescriptorContext context,
				CultureInfo culture,
				object value,
				Type destinationType)
			{
				if (destinationType == null)
					throw new ArgumentNullException("destinationType");

				if (destinationType == typeof(string) && value != null)
				{
					return StyleManager.GetName(value, null);
				}

				if (destinationType == typeof(InstanceDescriptor) && value != null)
				{
					// When no constructor matches, the base converter handles the conversion.
					InstanceDescriptor descr = ConstructorResolver.GetBestConstructor(value, typeof(FontInfo));
					if (descr != null)
						return descr;
				}

				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
#pragma warning restore 1591

		#endregion
	}
}
