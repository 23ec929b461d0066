using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Chart.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart.Styling;
using Image = GrapeCity.ActiveReports.Chart.Drawing.Image;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Graphics
{
    /// <summary>
    /// Describes graphics for a background in a ComplexShape.
    /// </summary>
    [Serializable]
#if !DESIGN
    [TypeConverter(typeof(Converter))]
    [Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
#endif
    public class Backdrop : DrawCustomizableItem, IDisposable
    {
        #region Attributes

        private Color color1 = Color.White;
        private Color color2 = Color.Black;
        private BackdropStyle style;
        private GradientType gradientType;
        private HatchStyle hatchStyle;
        bool needsToRecalcGraphicsValues = true;
        private Image picture;
        private PicturePutStyle pictureAlignment;

        private byte alpha;

        private bool isInvertedY;
        private RectangleF bounds = RectangleF.Empty;
        private BackdropStyle graphicsBackdropStyle;
        private Color graphicsColor1;
        private Color graphicsColor2;

        [NonSerialized]
        private BackdropElement coreObj;
        [NonSerialized]
        private int curGeneration;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating how to fill a background.
        /// </summary>
#if !DESIGN
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(BackdropStyle), "Solid")]
#endif
        public BackdropStyle Style
        {
            get { return style; }
            set
            {
                if (!Enum.IsDefined(typeof(BackdropStyle), value)) throw new InvalidEnumArgumentException("Style", (int)value, typeof(BackdropStyle));
                if (style != value)
                {
                    style = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }
        /// <summary>
        /// Gets or sets Color property. (To provide code readability.)
        /// </summary>
#if !DESIGN
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(System.Drawing.Color), "White")]
#endif
        public System.Drawing.Color Color
        {
            get { return color1; }
            set
            {
                if (value.IsEmpty || value.ToString().Length == 0)
                    return;
                if (color1.ToArgb() != value.ToArgb())
                {
                    color1 = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }
        /// <summary>
        /// Gets or sets Color2 property. (To provide code readability.)
        /// </summary>
#if !DESIGN
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Color), "Black")]
#endif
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
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating how to align a gradient.
        /// </summary>
#if !DESIGN
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(GradientType), "Vertical")]
		[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.GradientEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
#endif
        public GradientType Gradient
        {
            get { return gradientType; }
            set
            {
                if (!Enum.IsDefined(typeof(GradientType), value)) throw new InvalidEnumArgumentException("Gradient", (int)value, typeof(GradientType));
                if (gradientType != value)
                {
                    gradientType = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating what style of hatching to use.
        /// </summary>
#if !DESIGN
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(HatchStyle), "DottedGrid")]
		[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.PatternEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
#endif
        public HatchStyle Pattern
        {
            get { return hatchStyle; }
            set
            {
                if (!Enum.IsDefined(typeof(HatchStyle), value)) throw new InvalidEnumArgumentException("Pattern", (int)value, typeof(HatchStyle));
                if (hatchStyle != value)
                {
                    hatchStyle = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }
        /// <summary>
        /// Gets or sets an image to fill a Backdrop.
        /// </summary>
#if !DESIGN
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue((string)null)]
		[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.PictureEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
#endif
        [XmlIgnore]
        public Image Picture
        {
            get { return picture; }
            set
            {
                picture = value;
                this.NotifyOnAnyPropertyChange(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating how to put image.
        /// </summary>
#if !DESIGN
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(PicturePutStyle), "Stretched")]
#endif
        public PicturePutStyle PictureAlignment
        {
            get { return pictureAlignment; }
            set
            {
                if (!Enum.IsDefined(typeof(PicturePutStyle), value)) throw new InvalidEnumArgumentException("PictureAlignment", (int)value, typeof(PicturePutStyle));
                if (pictureAlignment != value)
                {
                    pictureAlignment = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets value of transparency (0-255).
        /// </summary>
#if !DESIGN
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue((byte)255)]
#endif
        public byte Alpha
        {
            get { return alpha; }
            set
            {
                if (alpha != value)
                {
                    alpha = value;
                    this.NotifyOnAnyPropertyChange(value);
                }
            }
        }

        internal RectangleF Bounds
        {
            get
            {
                if (this.bounds == RectangleF.Empty)
                    this.bounds = new RectangleF(0, 0, 1, 1);
                if (this.style == BackdropStyle.Picture && this.Picture != null)
                {
                    PointF point = this.bounds.Location;
                    float w = this.Picture.Width;
                    float h = this.Picture.Height;
                    switch (this.PictureAlignment)
                    {
                        case PicturePutStyle.Stretched:
                            return this.bounds;

                        case PicturePutStyle.Tiled:
                            point.Y += this.bounds.Height - h;
                            break;

                        case PicturePutStyle.Centered:
                            point.X += (this.bounds.Width - w) / 2;
                            point.Y += (this.bounds.Height - h) / 2;
                            break;

                        case PicturePutStyle.Top:
                            point.X += (this.bounds.Width - w) / 2;
                            if (this.IsInvertedY)
                                point.Y += this.bounds.Height - h;
                            break;
                        case PicturePutStyle.Bottom:
                            point.X += (this.bounds.Width - w) / 2;
                            if (!this.IsInvertedY)
                                point.Y += this.bounds.Height - h;
                            break;

                        case PicturePutStyle.Left:
                            point.Y += (this.bounds.Height - h) / 2;
                            break;

                        case PicturePutStyle.Right:
                            point.X += this.bounds.Width - w;
                            point.Y += (this.bounds.Height - h) / 2;
                            break;

                        default:
                            break;
                    }
                    return new RectangleF(point.X, point.Y, w, h);

                }
                else
                {
                    return this.bounds;
                }
            }
        }

        internal bool IsInvertedY
        {
            get { return isInvertedY; }
            set { isInvertedY = value; }
        }

        internal BackdropStyle GraphicsBackdropStyle
        {
            get { recalcGraphicsValues(); return graphicsBackdropStyle; }
        }

        internal Color GraphicsColor1
        {
            get { recalcGraphicsValues(); return graphicsColor1; }
            set { graphicsColor1 = value; }
        }

        internal Color GraphicsColor2
        {
            get { recalcGraphicsValues(); return graphicsColor2; }
            set { graphicsColor2 = value; }
        }

        internal bool IsInvisible
        {
            get
            {
                return
                Style == BackdropStyle.Transparent || Alpha == 0 ||
                (Style == BackdropStyle.Solid && (Color == Color.Empty || Color.A == 0)) ||
                ((Style == BackdropStyle.Gradient || Style == BackdropStyle.Pattern) && (Color == Color.Empty || Color.A == 0) && (Color2 == Color.Empty || Color2.A == 0));
            }
        }

        [Browsable(false)]
        public bool HasTransparency
        {
            get
            {
                return !(
                    Style != BackdropStyle.Transparent && Alpha >= 255 &&
                    (Style != BackdropStyle.Solid || (Color != Color.Empty && Color.A >= 255)) &&
                    ((Style != BackdropStyle.Gradient && Style != BackdropStyle.Pattern) || (Color != Color.Empty && Color.A >= 255 && Color2 != Color.Empty && Color2.A >= 255))
                ) || (Style == BackdropStyle.Picture && Picture != null);
            }
        }
        #endregion

        #region CopyFrom
        /// <summary>
        /// Copies from the given Backdrop to this Backdrop.
        /// </summary>
        /// <param name="backdrop"> Source Backdrop to copy from.</param>
        public void CopyFrom(Backdrop backdrop)
        {
            color1 = backdrop.color1;
            color2 = backdrop.color2;
            gradientType = backdrop.gradientType;
            hatchStyle = backdrop.hatchStyle;
            style = backdrop.style;
            picture = backdrop.picture;
            pictureAlignment = backdrop.pictureAlignment;
            alpha = backdrop.alpha;
            this.NotifyOnAnyPropertyChange(false);
        }
        #endregion

        #region Serialization
        public void Serialize(SerializationInfo info, bool isLoading)
        {
            if (isLoading)
            {
                this.color1 = (Color)info.GetValue("Color", typeof(Color));
                this.color2 = (Color)info.GetValue("Color2", typeof(Color));
                this.gradientType = (GradientType)info.GetValue("GradientType", typeof(GradientType));
                this.hatchStyle = (HatchStyle)info.GetValue("HatchStyle", typeof(HatchStyle));
                this.style = (BackdropStyle)info.GetValue("BackdropStyle", typeof(BackdropStyle));
                this.picture = (Image)info.GetValue("Picture", typeof(Image));
                this.pictureAlignment = (PicturePutStyle)info.GetValue("PictureAlignment", typeof(PicturePutStyle));
                this.alpha = (byte)info.GetValue("Alpha", typeof(byte));
            }
            else
            {
                info.AddValue("Color", this.color1);
                info.AddValue("Color2", this.color2);
                info.AddValue("GradientType", this.gradientType);
                info.AddValue("HatchStyle", this.hatchStyle);
                info.AddValue("BackdropStyle", this.style);
                info.AddValue("Picture", this.picture);
                info.AddValue("PictureAlignment", this.pictureAlignment);
                info.AddValue("Alpha", this.alpha);
            }
        }

        internal override System.Reflection.PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            return AllProperties;
        }
        private static readonly PropertyInfo[] AllProperties;
        static Backdrop() {
            AllProperties = typeof(Backdrop).GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(
                p => (Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null)
                ).ToArray();
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The <see cref="Backdrop"/> constructor.
        /// </summary>
        public Backdrop()
            : this(BackdropStyle.Solid,
            Color.White, Color.Black,
            GradientType.Vertical,
            HatchStyle.DottedGrid,
            null,
            PicturePutStyle.Stretched)
        { }

        /// <summary>
        /// The <see cref="Backdrop"/> constructor.
        /// </summary>
        /// <param name="antiAliasMode">Antialias mode</param>
        public Backdrop(AntiAliasMode antiAliasMode)
            : this(BackdropStyle.Solid,
            Color.White, Color.Black,
            GradientType.Vertical,
            HatchStyle.DottedGrid,
            null,
            PicturePutStyle.Stretched,
            antiAliasMode)
        { }

        /// <summary>
        /// The constructor for solid brush backdrop.
        /// </summary>
        /// <param name="color">Backdrop color.</param>
        public Backdrop(Color color)
            : this()
        {
            this.Style = BackdropStyle.Solid;
            this.Color = color;
        }

        /// <summary>
        /// The constructor for solid brush backdrop.
        /// </summary>
        /// <param name="color">Backdrop color.</param>
        /// <param name="antiAliasMode">Antialias mode.</param>
        public Backdrop(Color color, AntiAliasMode antiAliasMode)
            : this(antiAliasMode)
        {
            this.Style = BackdropStyle.Solid;
            this.Color = color;
        }

        /// <summary>
        /// The constructor for solid semi-transparent brush backdrop.
        /// </summary>
        /// <param name="color">Backdrop color.</param>
        /// <param name="alpha">Transparency (0-255).</param>
        public Backdrop(Color color, byte alpha)
            : this()
        {
            this.Style = BackdropStyle.Solid;
            this.Color = color;
            this.Alpha = alpha;
        }

        /// <summary>
        /// The constructor for solid semi-transparent brush backdrop.
        /// </summary>
        /// <param name="color">Backdrop color.</param>
        /// <param name="alpha">Transparency (0-255).</param>
        /// <param name="antiAliasMode">Antialias mode.</param>
        public Backdrop(Color color, byte alpha, AntiAliasMode antiAliasMode)
            : this(antiAliasMode)
        {
            this.Style = BackdropStyle.Solid;
            this.Color = color;
            this.Alpha = alpha;
        }

        /// <summary>
        /// The constructor for gradient brush backdrop.
        /// </summary>
        /// <param name="gradient">Gradient type.</param>
        /// <param name="color">First color of gradient.</param>
        /// <param name="color2">Second color of gradient.</param>
        public Backdrop(GradientType gradient, Color color, Color color2)
            : this()
        {
            this.Style = BackdropStyle.Gradient;
            this.Color = color;
            this.Color2 = color2;
            this.Gradient = gradient;
        }

        /// <summary>
        /// The constructor for gradient brush backdrop.
        /// </summary>
        /// <param name="gradient">Gradient type.</param>
        /// <param name="color">First color of gradient.</param>
        /// <param name="color2">Second color of gradient.</param>
        /// <param name="antiAliasMode">Antialias mode.</param>
        public Backdrop(GradientType gradient, Color color, Color color2, AntiAliasMode antiAliasMode)
            : this(antiAliasMode)
        {
            this.Style = BackdropStyle.Gradient;
            this.Color = color;
            this.Color2 = color2;
            this.Gradient = gradient;
        }
        /// <summary>
        /// The constructor for hatch brush backdrop.
        /// </summary>
        /// <param name="pattern">Hatch drawing style.</param>
        /// <param name="color">First color of hatch draw.</param>
        /// <param name="color2">Second color of hatch draw.</param>
        public Backdrop(HatchStyle pattern, Color color, Color color2)
            : this()
        {
            this.Style = BackdropStyle.Pattern;
            this.Color = color;
            this.Color2 = color2;
            this.Pattern = pattern;
        }

        /// <summary>
        /// The constructor for hatch brush backdrop.
        /// </summary>
        /// <param name="pattern">Hatch drawing style.</param>
        /// <param name="color">First color of hatch draw.</param>
        /// <param name="color2">Second color of hatch draw.</param>
        /// <param name="antiAliasMode">Antialias mode.</param>
        public Backdrop(HatchStyle pattern, Color color, Color color2, AntiAliasMode antiAliasMode)
            : this(antiAliasMode)
        {
            this.Style = BackdropStyle.Pattern;
            this.Color = color;
            this.Color2 = color2;
            this.Pattern = pattern;
        }

        /// <summary>
        /// The constructor for image fill backdrop.
        /// </summary>
        /// <param name="picture">Image for filling.</param>
        /// <param name="pictureAlignment">Alignment for image</param>
        public Backdrop(Image picture, PicturePutStyle pictureAlignment)
            : this()
        {
            this.Style = BackdropStyle.Picture;
            this.Picture = picture;
            this.PictureAlignment = pictureAlignment;
        }

        /// <summary>
        /// The constructor for image fill backdrop.
        /// </summary>
        /// <param name="picture">Image for filling.</param>
        /// <param name="pictureAlignment">Alignment for image</param>
        /// <param name="antiAliasMode">Antialias mode.</param>
        public Backdrop(Image picture, PicturePutStyle pictureAlignment, AntiAliasMode antiAliasMode)
            : this(antiAliasMode)
        {
            this.Style = BackdropStyle.Picture;
            this.Picture = picture;
            this.PictureAlignment = pictureAlignment;
        }

        /// <summary>
        /// The constructor for backdrop with all properties set.
        /// </summary>
        /// <param name="style">Backdrop style.</param>
        /// <param name="color">Backdrop color.</param>
        /// <param name="color2">Second color for gradient or hatch.</param>
        /// <param name="gradient">Gradient type.</param>
        /// <param name="pattern">Hatch style.</param>
        /// <param name="picture">Image for filling.</param>
        /// <param name="pictureAlignment">Alignment for image</param>
        public Backdrop(BackdropStyle style, Color color, Color color2, GradientType gradient,
            HatchStyle pattern, Image picture, PicturePutStyle pictureAlignment)
            : this(style, color, color2, gradient, pattern, picture, pictureAlignment, 255)
        { }

        /// <summary>
        /// The constructor for backdrop with all properties set.
        /// </summary>
        /// <param name="style">Backdrop style.</param>
        /// <param name="color">Backdrop color.</param>
        /// <param name="color2">Second color for gradient or hatch.</param>
        /// <param name="gradient">Gradient type.</param>
        /// <param name="pattern">Hatch style.</param>
        /// <param name="picture">Image for filling.</param>
        /// <param name="pictureAlignment">Alignment for image</param>
        /// <param name="antiAliasMode">Antialias mode.</param>
        public Backdrop(BackdropStyle style, Color color, Color color2, GradientType gradient,
            HatchStyle pattern, Image picture, PicturePutStyle pictureAlignment, AntiAliasMode antiAliasMode)
            : this(style, color, color2, gradient, pattern, picture, pictureAlignment, 255, antiAliasMode)
        { }

        /// <summary>
        /// The constructor for backdrop with all properties set.
        /// </summary>
        /// <param name="style">Backdrop style.</param>
        /// <param name="color">Backdrop color.</param>
        /// <param name="color2">Second color for gradient or hatch.</param>
        /// <param name="gradient">Gradient type.</param>
        /// <param name="pattern">Hatch style.</param>
        /// <param name="picture">Image for filling.</param>
        /// <param name="pictureAlignment">Alignment for image</param>
        /// <param name="alpha">Transparency (0-255).</param>
        public Backdrop(BackdropStyle style, Color color, Color color2, GradientType gradient,
            HatchStyle pattern, Image picture, PicturePutStyle pictureAlignment, byte alpha)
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
        /// The constructor for backdrop with all properties set.
        /// </summary>
        /// <param name="style">Backdrop style.</param>
        /// <param name="color">Backdrop color.</param>
        /// <param name="color2">Second color for gradient or hatch.</param>
        /// <param name="gradient">Gradient type.</param>
        /// <param name="pattern">Hatch style.</param>
        /// <param name="picture">Image for filling.</param>
        /// <param name="pictureAlignment">Alignment for image</param>
        /// <param name="alpha">Transparency (0-255).</param>
        /// <param name="antiAliasMode">Antialias mode.</param>
        public Backdrop(BackdropStyle style, Color color, Color color2, GradientType gradient,
            HatchStyle pattern, Image picture, PicturePutStyle pictureAlignment, byte alpha, AntiAliasMode antiAliasMode)
            : base(antiAliasMode)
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

        public Backdrop(string xml) : this(xml, null) { }

        public Backdrop(string xml, GraphXmlSerializationContext context) : this() {
            FromXml(xml, context);
        }

        #endregion Constructors

        #region External effects

        internal override ElementBase ToCoreObject(int generation)
        {
            if (((IGraphItem)this).IsDirty || coreObj == null || (generation != 0 && (generation != curGeneration)))
            {
                coreObj = new BackdropElement(this);
                ((IGraphItem)this).IsDirty = false;
                curGeneration = generation;
                ApplyAASettingsToCoreObject(coreObj);
            }
            return (ElementBase)coreObj.Clone();
        }
        #endregion


        /// <summary>
        /// compare with other Backdrop
        /// </summary>
        /// <param name="obj">Backdrop object</param>
        /// <returns>true if same</returns>
        public override bool Equals(object obj)
        {
            if (obj is Backdrop)
            {
                Backdrop b = (Backdrop)obj;

                bool isequal = Style == b.Style;

                if (isequal && style != BackdropStyle.Transparent)
                {
                    switch (style)
                    {
                        case BackdropStyle.Solid:
                            isequal = Color == b.Color;
                            break;
                        case BackdropStyle.Gradient:
                            isequal = Color == b.Color && Color2 == b.Color2 && Gradient == b.Gradient;
                            break;
                        case BackdropStyle.Pattern:
                            isequal = Color == b.Color && Color2 == b.Color2 && Pattern == b.Pattern;
                            break;
                        case BackdropStyle.Picture:
                            isequal = PictureAlignment == b.PictureAlignment;
                            //Images can be equal even if they are not the same object, so do not change the arguments order here
                            if (this.Picture == null)
                                isequal = isequal && b.Picture == null;
                            else
                                isequal = isequal && this.Picture.Equals(b.Picture);
                            break;
                    }
                    isequal = isequal && this.Alpha.Equals(b.Alpha);
                    isequal = isequal && AASettingsEqual(b);
                }
                return isequal;
            }
            return false;
        }

        /// <summary>
        /// Retreives hash code
        /// </summary>
        /// <returns>hash code</returns>
        public override int GetHashCode()
        {
            int result = Style.GetHashCode() ^ Alpha.GetHashCode();
            switch (this.style)
            {
                case BackdropStyle.Solid:
                    result ^= Color.GetHashCode();
                    break;
                case BackdropStyle.Gradient:
                    result = result ^ Color.GetHashCode() ^ Color2.GetHashCode() ^ Gradient.GetHashCode();
                    break;
                case BackdropStyle.Pattern:
                    result = result ^ Color.GetHashCode() ^ Color2.GetHashCode() ^ Pattern.GetHashCode();
                    break;
                case BackdropStyle.Picture:
                    result ^= PictureAlignment.GetHashCode();
                    if (this.Picture != null)
                    {
                        result = result ^ this.Picture.GetHashCode();
                    }
                    break;
            }
            return result;
        }

        protected override void NotifyOnAnyPropertyChange(object newValue)
        {
            base.NotifyOnAnyPropertyChange(newValue);
            needsToRecalcGraphicsValues = true;
        }
        private void recalcGraphicsValues()
        {
            if (!needsToRecalcGraphicsValues) return;
            this.PrepareEffectiveColors();
        }

        #region PrepareEffectiveColors

        private void PrepareEffectiveColors()
        {
            needsToRecalcGraphicsValues = false;
            if (this.style == BackdropStyle.Transparent)
            {
                this.graphicsColor1 = Color.Transparent;
                this.graphicsBackdropStyle = BackdropStyle.Transparent;
                return;
            }
            else if (this.style == BackdropStyle.Solid && this.Color == Color.Transparent)
            {
                this.graphicsBackdropStyle = BackdropStyle.Transparent;
                return;
            }

            this.graphicsBackdropStyle = style;
            Color c1 = GetEffectiveColor(alpha, this.Color);
            Color c2 = GetEffectiveColor(alpha, this.Color2);

            if (this.style == BackdropStyle.Solid)
            {
                this.graphicsColor1 = c1;
                return;
            }

            if (this.Style == BackdropStyle.Pattern)
            {
                this.graphicsColor1 = c1;
                this.graphicsColor2 = c2;
                return;
            }

            if (this.style == BackdropStyle.Gradient)
            {
                if (this.Gradient == GradientType.FromCenter || this.Gradient == GradientType.FromCorner)
                {
                    graphicsColor1 = Gradient == GradientType.FromCenter ? c1 : c2;
                    graphicsColor2 = Gradient == GradientType.FromCenter ? c2 : c1;
                }
                else
                {
                    this.graphicsColor1 = c1;
                    this.graphicsColor2 = c2;
                }
                return;
            }

            if (this.style == BackdropStyle.Picture)
            {
                if (Picture == null)
                    this.graphicsBackdropStyle = BackdropStyle.Transparent;
                return;
            }
        }
        #endregion

        public void FitToRectangle(RectangleF rectangle)
        {
            this.bounds = rectangle;
        }

        public void FitToRectangle(PointF[] points)
        {
            RectangleF rctngl = new RectangleF(
                points[0], new SizeF(points[2]) - new SizeF(points[0])
            );

            this.FitToRectangle(rctngl);
        }

        private static Color GetEffectiveColor(byte alpha, Color color)
        {
            if (alpha != 255)
            {
                return Color.FromArgb((byte)((alpha * color.A) >> 8), color);
            }
            return color;
        }

        #region Clone
        public override object Clone()
        {
            Backdrop b = (Backdrop)base.Clone();
            if (this.picture != null)
                b.picture = (Image)this.picture.Clone();
            b.coreObj = null;
            b.curGeneration = 0;
            return b;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (picture != null)
                picture.Dispose();
        }

        #endregion

		/// <summary>
        /// A converter class for Backdrop object.
        /// </summary>
        [Browsable(false)]
        public class Converter : TxExpandableObjectConverter
        {
            /// <summary>
            /// Gets properies for ExpandableObject drop-down box.
            /// </summary>
            /// <param name="context">Context.</param>
            /// <param name="value">Value.</param>
            /// <param name="attributes">Attributes.</param>
            /// <returns></returns>
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                PropertyDescriptorCollection c1, c2 = null;
                c1 = ConstructorResolver.excludeProperties(base.GetProperties(context, value, attributes), new string[] { "AntiAliasMode" });
                switch (((Backdrop)value).Style)
                {
                    case BackdropStyle.Gradient:
                        c2 = ConstructorResolver.excludeProperties(c1, new String[] { "Pattern", "Picture", "PictureAlignment" });
                        break;
                    case BackdropStyle.Pattern:
                        c2 = ConstructorResolver.excludeProperties(c1, new String[] { "Gradient", "Picture", "PictureAlignment" });
                        break;
                    case BackdropStyle.Picture:
                        c2 = ConstructorResolver.excludeProperties(c1, new String[] { "Color", "Gradient", "Pattern", "Color2" });
                        break;
                    case BackdropStyle.Solid:
                        c2 = ConstructorResolver.excludeProperties(c1, new String[] { "Gradient", "Pattern", "Color2", "Picture", "PictureAlignment" });
                        break;
                    case BackdropStyle.Transparent:
                        c2 = ConstructorResolver.excludeProperties(c1, new String[] { "Color", "Gradient", "Pattern", "Color2", "Picture", "PictureAlignment", "Alpha" });
                        break;
                }
                if (c2 == null) c2 = c1;
                return c2.Sort(new string[] { "Style", "Color", "Gradient", "Pattern", "Color2", "Picture", "PictureAlignment" });
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string)) return true;
                return base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value is string)
                    return StyleManager.GetValue(typeof(Backdrop), (string)value);
                return base.ConvertFrom(context, culture, value);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(InstanceDescriptor) || destinationType == typeof(string)) return true;
                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == null)
                    throw new ArgumentNullException("destinationType");

                if ((destinationType == typeof(string)) && (value != null))
                {
                    return StyleManager.GetName(value, null);
                }
                if ((destinationType == typeof(InstanceDescriptor)) && (value != null))
                {
                    InstanceDescriptor descriptor = ConstructorResolver.GetBestConstructor(value, typeof(Backdrop));
                    if (descriptor != null)
                    {
                        return descriptor;
                    }
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

    }
}
