using System;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

using System.Runtime.Serialization;
using System.Linq;
using System.IO;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;


using expr = GrapeCity.ActiveReports.Chart.Drawing;

namespace GrapeCity.ActiveReports.Chart.Graphics
{
	/// <summary>
	/// Represents background of some object.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(Converter))]
#if NETFRAMEWORK
	[Editor(typeof(GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor), typeof(UITypeEditor))]
#endif
	[global::System.Serializable()]
	public class Backdrop : DrawCustomizableItem, IDisposable
	{
		#region Variables
		private BackdropStyle style;
		private Color color1 = Color.White;
		private Color color2 = Color.Black;
		private GradientType gradientType;
		private HatchStyle hatchStyle;
		private expr.Image picture;
		private PicturePutStyle pictureAlignment;
		private byte alpha = 255;
		[NonSerialized]
		BackdropElement backdrop;
		[NonSerialized]
		int cachedKey;
		bool needsToRecalcGraphicsValues = true;
		private RectangleF bounds = RectangleF.Empty;
		private bool isInvertedY;
		private BackdropStyle graphicsBackdropStyle;
		private Color graphicsColor1;
		private Color graphicsColor2;
		#endregion

		static readonly PropertyInfo[] AllProperties;

		static Backdrop()
		{
			AllProperties = typeof(Backdrop)
				.GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(
					x => System.Attribute.GetCustomAttribute(x, typeof(GraphXmlNonSerializableAttribute)) == null
				).ToArray();
		}

		internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext by)
		{
			return AllProperties;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the backdrop style (none, solid color filling, gradient filling, pattern filling, picture).
		/// </summary>
		[DefaultValue(typeof(BackdropStyle), "Solid")]
		[RefreshProperties(RefreshProperties.All)]
		public BackdropStyle Style
		{
			get { return style; }
			set
			{
				if (!Enum.IsDefined(typeof(BackdropStyle), value))
				{
					throw new InvalidEnumArgumentException(ResourceStringTable.GetResourceString(17246), (int)value, typeof(BackdropStyle));
				}
				if (style != value)
				{
					style = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the backdrop color used in solid, gradient, pattern backdrop styles.
		/// </summary>
		[DefaultValue(typeof(Color), "White")]
		[RefreshProperties(RefreshProperties.All)]
		public Color Color
		{
			get { return color1; }
			set
			{
				if (value.IsEmpty || value.ToString().Length == 0)
					return;
				if (color1.ToArgb() != value.ToArgb())
				{
					color1 = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the secondary backdrop color used in gradient, pattern backdrop styles.
		/// </summary>
		[DefaultValue(typeof(Color), "Black")]
		[RefreshProperties(RefreshProperties.All)]
		public Color Color2
		{
			get { return color2; }
			set
			{
				if (value.IsEmpty || value.ToString().Length == 0)
					return;
				if (color2 != value)
				{
					color2 = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the gradient type. Property makes sence if BackdropStyle is gradient. In this case on it depends how color and color2 are distributed.
		/// </summary>
		[Editor(typeof(GrapeCity.ActiveReports.Chart.Win.Editors.GradientEditor), typeof(UITypeEditor))]
		[DefaultValue(typeof(GradientType), "Vertical")]
		[RefreshProperties(RefreshProperties.All)]
		public GradientType Gradient
		{
			get { return gradientType; }
			set
			{
				if (!Enum.IsDefined(typeof(GradientType), value))
				{
					throw new InvalidEnumArgumentException(ResourceStringTable.GetResourceString(17277), (int)value, typeof(GradientType));
				}
				if (gradientType != value)
				{
					gradientType = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the pattern filling type.
		/// </summary>
		[Editor(typeof(GrapeCity.ActiveReports.Chart.Win.Editors.PatternEditor), typeof(UITypeEditor))]
		[DefaultValue(typeof(HatchStyle), "DottedGrid")]
		[RefreshProperties(RefreshProperties.All)]
		public HatchStyle Pattern
		{
			get { return hatchStyle; }
			set
			{
				if (!Enum.IsDefined(typeof(HatchStyle), value))
				{
					throw new InvalidEnumArgumentException(ResourceStringTable.GetResourceString(17162), (int)value, typeof(HatchStyle));
				}
				if (hatchStyle != value)
				{
					hatchStyle = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the pattern image to use in backgound.
		/// </summary>
		[Editor(typeof(GrapeCity.ActiveReports.Chart.Win.Editors.PictureEditor), typeof(UITypeEditor))]
		[DefaultValue(null)]
		[RefreshProperties(RefreshProperties.All)]
		[XmlIgnore]
		public expr.Image Picture
		{
			get
			{
				return picture;
			}
			set
			{
				picture = value;
				NotifyOnAnyPropertyChange(value);
			}
		}

		/// <summary>
		/// Gets or sets the picture allignment used in picture backdrop.
		/// </summary>
		[DefaultValue(typeof(PicturePutStyle), "Stretched")]
		[RefreshProperties(RefreshProperties.All)]
		public PicturePutStyle PictureAlignment
		{
			get { return pictureAlignment; }
			set
			{
				if (!Enum.IsDefined(typeof(PicturePutStyle), value))
				{
					throw new InvalidEnumArgumentException(ResourceStringTable.GetResourceString(17154), (int)value, typeof(PicturePutStyle));
				}
				if (pictureAlignment != value)
				{
					pictureAlignment = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the alpha parameter that will be applied to backdrop color.
		/// </summary>
		[DefaultValue((byte)255)]
		[RefreshProperties(RefreshProperties.All)]
		public byte Alpha
		{
			get { return alpha; }
			set
			{
				if (alpha != value)
				{
					alpha = value;
					NotifyOnAnyPropertyChange(value);
				}
			}
		}

		internal RectangleF PictureBounds
		{
			get
			{
				if (bounds == RectangleF.Empty)
					bounds = new RectangleF(0, 0, 1, 1);
				if (style == BackdropStyle.Picture)
				{
					if (Picture == null)
						return bounds;
					var point = bounds.Location;
					SizeF size = new SizeF(Picture.Width, Picture.Height);

					switch (PictureAlignment)
					{
						case PicturePutStyle.Stretched:
							return bounds;
						case PicturePutStyle.Tiled:
							point.Y += bounds.Height - size.Height;
							break;
						case PicturePutStyle.Centered:
							point.X += (bounds.Width - size.Width) / 2;
							point.Y += (bounds.Height - size.Height) / 2;
							break;
						case PicturePutStyle.Top:
							point.X += (bounds.Width - size.Width) / 2;
							if (InvertedY)
								point.Y += bounds.Height - size.Height;
							break;
						case PicturePutStyle.Bottom:
							point.X += (bounds.Width - size.Width) / 2;
							if (!InvertedY)
								point.Y += bounds.Height - size.Height;
							break;
						case PicturePutStyle.Left:
							point.Y += (bounds.Height - size.Height) / 2;
							break;
						case PicturePutStyle.Right:
							point.X += bounds.Width - size.Width;
							point.Y += (bounds.Height - size.Height) / 2;
							break;
					}
					return new RectangleF(point.X, point.Y, size.Width, size.Height);
				}
				return bounds;
			}
		}

		/// <summary>
		/// Use this property to set the inversion of the Y coordinate.
		/// by default made same as for point, but can be changed it case of Bounds location calculation.
		/// </summary>
		internal bool InvertedY
		{
			get { return isInvertedY; }
			set { isInvertedY = value; }
		}

		internal BackdropStyle GraphicsStyle
		{
			get
			{
				AssureGraphicsValuesAreLoaded();
				return graphicsBackdropStyle;
			}
		}

		internal Color GraphicsColor1
		{
			get
			{
				AssureGraphicsValuesAreLoaded();
				return graphicsColor1;
			}
			set { graphicsColor1 = value; }
		}

		internal Color GraphicsColor2
		{
			get
			{
				AssureGraphicsValuesAreLoaded();
				return graphicsColor2;
			}
			set { graphicsColor2 = value; }
		}
		#endregion

		internal bool IsEffectivelyTransparent
		{
			get
			{
				if (Style == BackdropStyle.None)
					return true;
				if (Alpha == 0)
					return true;
				if (Style == BackdropStyle.Solid)
					if (Color == System.Drawing.Color.Empty || Color.A == 0)
						return true;
				if ((Style == BackdropStyle.Gradient) || (Style == BackdropStyle.Pattern))
				{
					if ((Color == System.Drawing.Color.Empty) || Color.A == 0)
					{
						if (Color2 == System.Drawing.Color.Empty)
							return true;
						if (Color2.A == 0)
							return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the backdrop is not fully opaque.
		/// </summary>
		[Browsable(false)]
		public bool HasTransparency
		{
			get
			{
				if (Style == BackdropStyle.None)
					return true;
				if (Alpha < 255)
					return true;
				if (Style == BackdropStyle.Solid)
					if (Color == System.Drawing.Color.Empty || Color.A < 255)
						return true;
				if ((Style == BackdropStyle.Gradient) || (Style == BackdropStyle.Pattern))
				{
					if ((Color == System.Drawing.Color.Empty) || Color.A < 255)
						return true;
					if ((Color2 == System.Drawing.Color.Empty) || Color2.A < 255)
						return true;
				}
				if (Style == BackdropStyle.Picture)
					return Picture != null;
				return false;
			}
		}

		public void CopyFrom(Backdrop backdrop)
		{
			this.color1 = backdrop.color1;
			this.color2 = backdrop.color2;
			this.gradientType = backdrop.gradientType;
			this.hatchStyle = backdrop.hatchStyle;
			this.style = backdrop.style;
			this.picture = backdrop.picture;
			this.pictureAlignment = backdrop.pictureAlignment;
			this.alpha = backdrop.alpha;
			NotifyOnAnyPropertyChange(false);
		}

		public void Serialize(SerializationInfo info, bool isLoading)
		{
			if (isLoading)
			{
				color1 = (Color)info.GetValue(ResourceStringTable.GetResourceString(17196), typeof(Color));
				color2 = (Color)info.GetValue(ResourceStringTable.GetResourceString(17190), typeof(Color));
				gradientType = (GradientType)info.GetValue(ResourceStringTable.GetResourceString(17209), typeof(GradientType));
				hatchStyle = (HatchStyle)info.GetValue(ResourceStringTable.GetResourceString(17100), typeof(HatchStyle));
				style = (BackdropStyle)info.GetValue(ResourceStringTable.GetResourceString(17117), typeof(BackdropStyle));
				picture = (expr::Image)info.GetValue(ResourceStringTable.GetResourceString(17142), typeof(expr::Image));
				pictureAlignment = (PicturePutStyle)info.GetValue(ResourceStringTable.GetResourceString(17077), typeof(PicturePutStyle));
				alpha = (byte)info.GetValue(ResourceStringTable.GetResourceString(16986), typeof(byte));
				return;
			}
			info.AddValue(ResourceStringTable.GetResourceString(17196), color1);
			info.AddValue(ResourceStringTable.GetResourceString(17190), color2);
			info.AddValue(ResourceStringTable.GetResourceString(17209), gradientType);
			info.AddValue(ResourceStringTable.GetResourceString(17100), hatchStyle);
			info.AddValue(ResourceStringTable.GetResourceString(17117), style);
			info.AddValue(ResourceStringTable.GetResourceString(17142), picture);
			info.AddValue(ResourceStringTable.GetResourceString(17077), pictureAlignment);
			info.AddValue(ResourceStringTable.GetResourceString(16986), alpha);
		}

		#region Constructors

		/// <summary>
		/// Creates Backdrop with default settings: solid white filling.
		/// </summary>
		public Backdrop()
			: this(BackdropStyle.Solid, Color.White, Color.Black, GradientType.Vertical, HatchStyle.DottedGrid, null, PicturePutStyle.Stretched)
		{
		}

		/// <summary>
		/// Creates a Backdrop with provided antialiasing mode. Default settings: solid white filling.
		/// </summary>
		/// <param name="antiAliasMode">Determines what kind of anti-aliasine to use with backdrop.</param>
		public Backdrop(AntiAliasMode antiAliasMode)
			: this(BackdropStyle.Solid, Color.White, Color.Black, GradientType.Vertical, HatchStyle.DottedGrid, null, PicturePutStyle.Stretched, antiAliasMode)
		{
		}

		/// <summary>
		/// Creates Backdrop filled with predefined solid color.
		/// </summary>
		/// <param name="color">A color to use.</param>
		public Backdrop(Color color)
			: this()
		{
			Style = BackdropStyle.Solid;
			Color = color;
		}

		/// <summary>
		/// Creates a Backdrop with predefined solid color and provided antialiasing mode.
		/// </summary>
		/// <param name="color">A color to use.</param>
		/// <param name="antiAliasMode">Determines what kind of anti-aliasine to use with backdrop.</param>
		public Backdrop(Color color, AntiAliasMode antiAliasMode)
			: this(antiAliasMode)
		{
			Style = BackdropStyle.Solid;
			Color = color;
		}
	
		/// <summary>
		/// Creates Backdrop filled with predefined solid color and with setted alpha.
		/// </summary>
		/// <param name="color">A color to use.</param>
		/// <param name="alpha">Alpha channel.</param>
		public Backdrop(Color color, byte alpha)
			: this()
		{
			Style = BackdropStyle.Solid;
			Color = color;
			Alpha = alpha;
		}

		/// <summary>
		/// Creates Backdrop filled with predefined solid color and with setted alpha.
		/// </summary>
		/// <param name="color">A color to use.</param>
		/// <param name="alpha">Alpha channel.</param>
		/// <param name="antiAliasMode">Determines what kind of anti-aliasine to use with backdrop.</param>
		public Backdrop(Color color, byte alpha, AntiAliasMode antiAliasMode)
			: this(antiAliasMode)
		{
			Style = BackdropStyle.Solid;
			Color = color;
			Alpha = alpha;
		}

		/// <summary>
		/// Creates Backdrop filled with gradient of two colors.
		/// </summary>
		/// <param name="gradient">Gradient type.</param>
		/// <param name="color">A color to use.</param>
		/// <param name="color2">Secondary color.</param>
		public Backdrop(GradientType gradient, Color color, Color color2)
			: this()
		{
			Style = BackdropStyle.Gradient;
			Color = color;
			Color2 = color2;
			Gradient = gradient;
		}

		/// <summary>
		/// Creates Backdrop filled with gradient of two colors.
		/// </summary>
		/// <param name="gradient">Gradient type.</param>
		/// <param name="color">A color to use.</param>
		/// <param name="color2">Secondary color.</param>
		/// <param name="antiAliasMode">Determines what kind of anti-aliasine to use with backdrop.</param>
		public Backdrop(GradientType gradient, Color color, Color color2, AntiAliasMode antiAliasMode)
			: this(antiAliasMode)
		{
			Style = BackdropStyle.Gradient;
			Color = color;
			Color2 = color2;
			Gradient = gradient;
		}

		/// <summary>
		/// Creates Backdrop filled with pattern.
		/// </summary>
		/// <param name="pattern">Hatch pattern to use.</param>
		/// <param name="color">A color(foreground) to use.</param>
		/// <param name="color2">Secondary color(background).</param>
		public Backdrop(HatchStyle pattern, Color color, Color color2)
			: this()
		{
			Style = BackdropStyle.Pattern;
			Color = color;
			Color2 = color2;
			Pattern = pattern;
		}

		/// <summary>
		/// Creates Backdrop filled with pattern.
		/// </summary>
		/// <param name="pattern">Hatch pattern to use.</param>
		/// <param name="color">A color(foreground) to use.</param>
		/// <param name="color2">Secondary color(background).</param>
		/// <param name="antiAliasMode">Determines what kind of anti-aliasine to use with backdrop.</param>
		public Backdrop(HatchStyle pattern, Color color, Color color2, AntiAliasMode antiAliasMode)
			: this(antiAliasMode)
		{
			Style = BackdropStyle.Pattern;
			Color = color;
			Color2 = color2;
			Pattern = pattern;
		}

		/// <summary>
		/// Creates Backdrop filled with picture.
		/// </summary>
		/// <param name="picture">Image to use.</param>
		/// <param name="pictureAlignment">Determines how to place image on the background.</param>
		public Backdrop(expr.Image picture, PicturePutStyle pictureAlignment)
			: this()
		{
			Style = BackdropStyle.Picture;
			Picture = picture;
			PictureAlignment = pictureAlignment;
		}

		/// <summary>
		/// Creates Backdrop filled with picture.
		/// </summary>
		/// <param name="picture">Image to use.</param>
		/// <param name="pictureAlignment">Determines how to place image on the background.</param>
		/// <param name="antiAliasMode">Determines what kind of anti-aliasine to use with backdrop.</param>
		public Backdrop(expr.Image picture, PicturePutStyle pictureAlignment, AntiAliasMode antiAliasMode)
			: this(antiAliasMode)
		{
			Style = BackdropStyle.Picture;
			Picture = picture;
			PictureAlignment = pictureAlignment;
		}

		/// <summary>
		/// Creates Backdrop.
		/// </summary>
		/// <param name="style">Backdrop style.</param>
		/// <param name="color">A color. Used in gradient and pattern church.</param>
		/// <param name="color2">Secondary color. Used in gradient and pattern church.</param>
		/// <param name="gradient">Gradient type.</param>
		/// <param name="pattern">Hatch pattern type.</param>
		/// <param name="picture">Picture.</param>
		/// <param name="pictureAlignment">Orientation of picture.</param>
		public Backdrop(BackdropStyle style, Color color, Color color2, GradientType gradient, HatchStyle pattern, expr::Image picture, PicturePutStyle pictureAlignment)
			: this(style, color, color2, gradient, pattern, picture, pictureAlignment, (byte)255)
		{
		}

		/// <summary>
		/// Creates Backdrop.
		/// </summary>
		/// <param name="style">Backdrop style.</param>
		/// <param name="color">A color. Used in gradient and pattern church.</param>
		/// <param name="color2">Secondary color. Used in gradient and pattern church.</param>
		/// <param name="gradient">Gradient type.</param>
		/// <param name="pattern">Hatch pattern type.</param>
		/// <param name="picture">Picture.</param>
		/// <param name="pictureAlignment">Orientation of picture.</param>
		/// <param name="antiAliasMode">Determines what kind of anti-aliasine to use with backdrop.</param>
		public Backdrop(BackdropStyle style, Color color, Color color2, GradientType gradient, HatchStyle pattern, expr::Image picture, PicturePutStyle pictureAlignment, AntiAliasMode antiAliasMode)
			: this(style, color, color2, gradient, pattern, picture, pictureAlignment, (byte)255, antiAliasMode)
		{
		}

		/// <summary>
		/// Creates Backdrop.
		/// </summary>
		/// <param name="style">Backdrop style.</param>
		/// <param name="color">A color. Used in gradient and pattern church.</param>
		/// <param name="color2">Secondary color. Used in gradient and pattern church.</param>
		/// <param name="gradient">Gradient type.</param>
		/// <param name="pattern">Hatch pattern type.</param>
		/// <param name="picture">Picture.</param>
		/// <param name="pictureAlignment">Orientation of picture.</param>
		/// <param name="alpha">Alpha channel.</param>
		public Backdrop(BackdropStyle style, Color color, Color color2, GradientType gradient, HatchStyle pattern, expr::Image picture, PicturePutStyle pictureAlignment, byte alpha)
		{
			this.Style = style;
			this.Color = color;
			this.Color2 = color2;
			this.Gradient = gradient;
			this.Pattern = pattern;
			this.Picture = picture;
			this.PictureAlignment = pictureAlignment;
			this.Alpha = alpha;
		}

		/// <summary>
		/// Creates Backdrop.
		/// </summary>
		/// <param name="style">Backdrop style.</param>
		/// <param name="color">A color. Used in gradient and pattern church.</param>
		/// <param name="color2">Secondary color. Used in gradient and pattern church.</param>
		/// <param name="gradient">Gradient type.</param>
		/// <param name="pattern">Hatch pattern type.</param>
		/// <param name="picture">Picture.</param>
		/// <param name="pictureAlignment">Orientation of picture.</param>
		/// <param name="alpha">Alpha channel.</param>
		/// <param name="antiAliasMode">Determines what kind of anti-aliasine to use with backdrop.</param>
		public Backdrop(BackdropStyle style, Color color, Color color2, GradientType gradient, HatchStyle pattern, expr.Image picture, PicturePutStyle pictureAlignment, byte alpha, AntiAliasMode antiAliasMode)
			: base (antiAliasMode)
		{
			this.Style = style;
			this.Color = color;
			this.Color2 = color2;
			this.Gradient = gradient;
			this.Pattern = pattern;
			this.Picture = picture;
			this.PictureAlignment = pictureAlignment;
			this.Alpha = alpha;
		}

		/// <summary>
		/// Creates Backdrop from xml string.
		/// </summary>
		/// <param name="xml">String with xml representation of a backdrop.</param>
		public Backdrop(string xml)
			: this(xml, null)
		{
		}

		/// <summary>
		/// Creates Backdrop from xml string.
		/// </summary>
		/// <param name="xml">String with xml representation of a backdrop.</param>
		/// <param name="context">A serialization context used for loading the backdrop.</param>
		public Backdrop(string xml, GraphXmlSerializationContext context)
			: this()
		{
			XmlDocument xd = new XmlDocument();
			xd.Load(new StringReader(xml));
			FromXml(xd.FirstChild, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, xd, true, false));
        }
        #endregion

        internal override ElementBase CreateDrawElement(int cacheKey)
		{
			if (((IGraphItem)this).IsDirty || backdrop == null || (cacheKey != 0 && cacheKey != cachedKey))
			{
				backdrop = new BackdropElement(this);
				((IGraphItem)this).IsDirty = false;
				cachedKey = cacheKey;
				ApplyAntiAliasMode(backdrop);
			}
			return (ElementBase)backdrop.Clone();
		}

        
        /// <summary>
        /// Compares to another Backdrop object for equality.
        /// </summary>
        /// <param name="obj">Backdrop to compare with.</param>
        /// <returns>True if backdrops are equal, false otherwise.</returns>
        public override bool Equals(object obj)
		{
			var compareTo = obj as Backdrop;
			if (compareTo != null)
			{
				Backdrop bd = compareTo;
				var result = Style.Equals(bd.Style);
				if (!result || style == BackdropStyle.None)
					return result;
				switch (style)
				{
					case BackdropStyle.Solid:
						result = result && Color.Equals(bd.Color);
						break;
					case BackdropStyle.Gradient:
						result = result && Color.Equals(bd.Color) && Color2.Equals(bd.Color2) && Gradient.Equals(bd.Gradient);
						break;
					case BackdropStyle.Pattern:
						result = result && Color.Equals(bd.Color) && Color2.Equals(bd.Color2) && Pattern.Equals(bd.Pattern);
						break;
					case BackdropStyle.Picture:
						result = result && PictureAlignment.Equals(bd.PictureAlignment);
						if (Picture == null)
							result = result && (bd.Picture == null);
						else
							result = result && Picture.Equals(bd.Picture);
						break;
				}
				result = result && Alpha.Equals(bd.Alpha);
				return result && this.AASettingsEqual(bd);
			}
			return base.Equals(obj);
		}

		/// <summary>
		/// Gets hash code for an instance of Backdrop object.
		/// </summary>
		/// <returns>Hash code for an instance of Backdrop object.</returns>
		public override int GetHashCode()
		{
			int hash = this.Style.GetHashCode() ^ Alpha.GetHashCode();
			switch (style)
			{
				case BackdropStyle.Solid:
					hash ^= Color.GetHashCode();
					break;
				case BackdropStyle.Gradient:
					hash = hash ^ Color.GetHashCode() ^ Color2.GetHashCode() ^ Gradient.GetHashCode();
					break;
				case BackdropStyle.Pattern:
					hash = hash ^ Color.GetHashCode() ^ Color2.GetHashCode() ^ Pattern.GetHashCode();
					break;
				case BackdropStyle.Picture:
					hash ^= PictureAlignment.GetHashCode();
					if (Picture != null)
						hash ^= Picture.GetHashCode();
					break;
			}
			return hash;
		}

		protected override void NotifyOnAnyPropertyChange(object newValue)
		{
			base.NotifyOnAnyPropertyChange(newValue);
			needsToRecalcGraphicsValues = true;
		}

		void AssureGraphicsValuesAreLoaded()
		{
			if (!needsToRecalcGraphicsValues)
				return;
			RecalcGraphicsValues();
		}

		void RecalcGraphicsValues()
		{
			needsToRecalcGraphicsValues = false;
		
			if (style == BackdropStyle.None)
			{
				graphicsColor1 = Color.Transparent;
				graphicsBackdropStyle = BackdropStyle.Transparent;
				return;
			}
			if (style == BackdropStyle.Solid && Color == Color.Transparent)
			{
				graphicsBackdropStyle = BackdropStyle.Transparent;
				return;
			}

			graphicsBackdropStyle = style;

			Color colorWithAlpha = CalcColorWithAlpha(alpha, Color);
			Color color2WithAlpha = CalcColorWithAlpha(alpha, Color2);

			if (style == BackdropStyle.Solid)
			{
				graphicsColor1 = colorWithAlpha;
				return;
			}
			if (this.Style == BackdropStyle.Pattern)
			{
				graphicsColor1 = colorWithAlpha;
				graphicsColor2 = color2WithAlpha;
				return;
			}
			if (style == BackdropStyle.Gradient)
			{
				if (Gradient == GradientType.FromCenter || Gradient == GradientType.FromCorner)
				{
					if (Gradient == GradientType.FromCenter)
					{
						graphicsColor1 = colorWithAlpha;
						graphicsColor2 = color2WithAlpha;
					}
					else
					{
						graphicsColor1 = color2WithAlpha;
						graphicsColor2 = colorWithAlpha;
					}
					return;
				}
				else
				{
					graphicsColor1 = colorWithAlpha;
					graphicsColor2 = color2WithAlpha;
					return;
				}
			}
			if (style == BackdropStyle.Picture)
			{
				if (Picture != null)
				{
					return;
				}
				else
				{
					graphicsBackdropStyle = BackdropStyle.Transparent;
					return;
				}
			}
		}

		/// <summary>
		/// Fit backdrop of this particular object to show rectangle
		/// Means, overwrite image size with provided rectangle size
		/// </summary>
		/// <param name="rectangle">Rectangle of object to wich to FIT</param>
		public void FitToRectangle(RectangleF rectangle)
		{
			bounds = rectangle;
		}

		public void FitToRectangle(PointF[] points)
		{
			var rectangle =
				new RectangleF(points[0], new SizeF(points[2]) - new SizeF(points[0]));

			FitToRectangle(rectangle);
		}

		private static Color CalcColorWithAlpha(byte alpha, Color color)
		{
			return 
				alpha == 255 
				? color 
				: Color.FromArgb((int)(byte)((alpha * color.A) / 256), color);
		}

		#region ICloneable Members

		public override object Clone()
		{
			Backdrop result = (Backdrop)base.Clone();
			if (picture != null)
				result.picture = (expr.Image)picture.Clone();
			result.backdrop = null;
			result.cachedKey = 0;
			return result;
		}

		#endregion
		#region IDisposable Members

		public void Dispose()
		{
			if (picture != null)
				picture.Dispose();
		}

		#endregion

		[System.ComponentModel.Browsable(false)]
		public class Converter : TxExpandableObjectConverter
		{
			public override PropertyDescriptorCollection GetProperties(System.ComponentModel.ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				PropertyDescriptorCollection result = null;
				PropertyDescriptorCollection properties = ChartUtilities.ExcludePropertyDescriptors(base.GetProperties(context, value, attributes), new string[] { ResourceStringTable.GetResourceString(17004) });
				switch (((Backdrop)value).Style)
				{
					case BackdropStyle.Solid:
						result = ChartUtilities.ExcludePropertyDescriptors(properties, new string[] { ResourceStringTable.GetResourceString(16842), ResourceStringTable.GetResourceString(17022), ResourceStringTable.GetResourceString(16837), ResourceStringTable.GetResourceString(17014), ResourceStringTable.GetResourceString(16933) });
						break;
					case BackdropStyle.Gradient:
						result = ChartUtilities.ExcludePropertyDescriptors(properties, new string[] { ResourceStringTable.GetResourceString(17022), ResourceStringTable.GetResourceString(17014), ResourceStringTable.GetResourceString(16933) });
						break;
					case BackdropStyle.Pattern:
						result = ChartUtilities.ExcludePropertyDescriptors(properties, new string[] { ResourceStringTable.GetResourceString(16842), ResourceStringTable.GetResourceString(17014), ResourceStringTable.GetResourceString(16933) });
						break;
					case BackdropStyle.Picture:
						result = ChartUtilities.ExcludePropertyDescriptors(properties, new string[] { ResourceStringTable.GetResourceString(16835), ResourceStringTable.GetResourceString(16842), ResourceStringTable.GetResourceString(17022), ResourceStringTable.GetResourceString(16837) });
						break;
					case BackdropStyle.Transparent:
						result = ChartUtilities.ExcludePropertyDescriptors(properties, new string[] { ResourceStringTable.GetResourceString(16835), ResourceStringTable.GetResourceString(16842), ResourceStringTable.GetResourceString(17022), ResourceStringTable.GetResourceString(16837), ResourceStringTable.GetResourceString(17014), ResourceStringTable.GetResourceString(16933), ResourceStringTable.GetResourceString(16860) });
						break;
				}
				if (result == null)
				{
					result = properties;
				}
				return result.Sort(new string[] { ResourceStringTable.GetResourceString(16854), ResourceStringTable.GetResourceString(16835), ResourceStringTable.GetResourceString(16842), ResourceStringTable.GetResourceString(17022), ResourceStringTable.GetResourceString(16837), ResourceStringTable.GetResourceString(17014), ResourceStringTable.GetResourceString(16933) });
			}

			public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
					return true;
				return base.CanConvertFrom(context, sourceType);
			}

			public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				if (value is string)
				{
					return StyleManager.GetValue(typeof(Backdrop), (string)value);
				}
				return base.ConvertFrom(context, culture, value);
			}

			public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
					return true;
				if (destinationType == typeof(string))
					return true;
				return base.CanConvertTo(context, destinationType);
			}

			public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == null)
				{
					throw new ArgumentNullException(ResourceStringTable.GetResourceString(16889));
				}
				if (destinationType == typeof(string))
				{
					if (value != null)
						return StyleManager.GetName(value, null);
				}
				if ((destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) && (value != null))
				{
					System.ComponentModel.Design.Serialization.InstanceDescriptor id = ChartUtilities.CreateInstanceDescriptor(value, typeof(Backdrop));
					if (id != null)
						return id;
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
	}
}
