/*
 * Holds the fill settings for a chart backdrop: a style (solid, gradient, pattern, picture or
 * transparent), two colours, a gradient type, a hatch pattern, a picture with its alignment, an
 * alpha, and a rectangle the fill is fitted to. The public setters keep the raw values and raise a
 * dirty flag. The Color, Color2 and ResolvedStyle getters call EnsureResolved, which reruns
 * Resolve only when that flag is set. Resolve scales each colour's alpha by the fill alpha and
 * maps a transparent solid fill to the Transparent style. Equals, GetHashCode, IsTransparent and
 * IsNoFill all read these resolved colours through the getters.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using HatchStyle = GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Fill settings for a backdrop. The Color and Color2 getters lazily fold Alpha into resolved
    /// copies of the stored colours whenever a setting has changed.
    /// </summary>
    internal sealed class BackdropFill : ICloneable
    {
        /// <summary>
        /// Copies the raw colours, not the resolved ones, and then sets the dirty flag, so the next
        /// read reapplies alpha. The fit rectangle and the fit-request flag are not copied.
        /// </summary>
        public void CopyFrom(BackdropFill source)
        {
            color = source.color;
            color2 = source.color2;
            gradient = source.gradient;
            pattern = source.pattern;
            style = source.style;
            picture = source.picture;
            pictureAlignment = source.pictureAlignment;
            alpha = source.alpha;
            isDirty = true;
        }

        /// <summary>
        /// The defaults are Solid, white, black, no gradient, DottedGrid, no picture, Stretched and
        /// alpha 255. At 255, ApplyAlpha returns each colour unchanged.
        /// </summary>
        public BackdropFill() : this(BackdropStyle.Solid, Color.White, Color.Black, GradientType.None, HatchStyle.DottedGrid, null, PicturePutStyle.Stretched, 255) { }

        /// <summary>
        /// Each specialised constructor first runs the defaults through this(), so any setting it
        /// does not name keeps its default value.
        /// </summary>
        public BackdropFill(Color fillColor) : this()
        {
            this.Style = BackdropStyle.Solid;
            this.Color = fillColor;
        }

        public BackdropFill(Color fillColor, byte fillAlpha) : this()
        {
            this.Style = BackdropStyle.Solid;
            this.Color = fillColor;
            this.Alpha = fillAlpha;
        }

        public BackdropFill(GradientType gradientType, Color fillColor, Color fillColor2) : this()
        {
            this.Style = BackdropStyle.Gradient;
            this.Color = fillColor;
            this.Color2 = fillColor2;
            this.Gradient = gradientType;
        }

        public BackdropFill(HatchStyle hatchStyle, Color fillColor, Color fillColor2) : this()
        {
            this.Style = BackdropStyle.Pattern;
            this.Color = fillColor;
            this.Color2 = fillColor2;
            this.Pattern = hatchStyle;
        }

        public BackdropFill(ImageInfo image, PicturePutStyle imageAlignment) : this()
        {
            this.Style = BackdropStyle.Picture;
            this.Picture = image;
            this.PictureAlignment = imageAlignment;
        }


        /// <summary>
        /// Field initialisers run before any constructor body. Because the Color setters ignore
        /// empty colours, passing Color.Empty to a constructor leaves white in place.
        /// </summary>
        private Color color = Color.White;
        private Color color2 = Color.White;
        private Color resolvedColor = Color.White;
        private Color resolvedColor2 = Color.White;
        /// <summary>
        /// This is true whenever a setting that Resolve depends on has changed since the last
        /// resolve. While it is false, resolvedColor, resolvedColor2 and resolvedStyle are current.
        /// </summary>
        private bool isDirty = true;
        /// <summary>
        /// RectangleF.Empty means "not fitted yet". FitRectangle turns it into a unit square.
        /// </summary>
        private RectangleF fitBounds = System.Drawing.RectangleF.Empty;

        /// <summary>
        /// Every value goes through its property setter, so an undefined enum value throws
        /// ArgumentException here and an empty colour is skipped.
        /// </summary>
        public BackdropFill(BackdropStyle fillStyle, Color fillColor, Color fillColor2, GradientType gradientType, HatchStyle hatchStyle, ImageInfo image, PicturePutStyle imageAlignment, byte fillAlpha)
        {
            this.Style = fillStyle;
            this.Color = fillColor;
            this.Color2 = fillColor2;
            this.Gradient = gradientType;
            this.Pattern = hatchStyle;
            this.Picture = image;
            this.PictureAlignment = imageAlignment;
            this.Alpha = fillAlpha;
        }

        /// <summary>
        /// Reads the resolved colours. A gradient counts as transparent only when both colours are
        /// transparent. Pattern and picture fills count only through the Transparent style.
        /// </summary>
        public bool IsTransparent
        {
            get {
                return this.Style == BackdropStyle.Transparent ||
                    this.Style == BackdropStyle.Solid && this.Color == Color.Transparent ||
                    this.Style == BackdropStyle.Gradient && this.Color == Color.Transparent && this.Color2 == Color.Transparent;
            }
        }

        private BackdropStyle style;
        public BackdropStyle Style
        {
            get {
                return this.style;
            }
            set {
                // Enum.IsDefined rejects values cast from integers that have no named member.
                if (!System.Enum.IsDefined(typeof(BackdropStyle), value))
                    throw new ArgumentException("Invalid Style enum value");

                if (this.style != value)
                {
                    this.style = value;
                    this.isDirty = true;
                }
            }
        }

        public Color Color
        {
            get {
                this.EnsureResolved();
                return this.resolvedColor;
            }
            set {
                // An empty colour is ignored rather than stored, so assigning Color.Empty never
                // clears a colour that was set earlier.
                if ((value.IsEmpty) || (value.ToString().Length == 0))
                    return;
                // The comparison uses ARGB values. Assigning a named colour with the same ARGB as
                // the stored one keeps the old value and does not mark the fill dirty.
                if (this.color.ToArgb() != value.ToArgb())
                {
                    this.color = value;
                    this.isDirty = true;
                }
            }
        }

        public Color Color2
        {
            get {
                this.EnsureResolved();
                return this.resolvedColor2;
            }
            set {
                if ((value.IsEmpty) || (value.ToString().Length == 0))
                    return;
                // Here System.Drawing's Color equality is used, which also compares name and
                // state. A named colour and an unnamed one with the same ARGB therefore count as
                // different and mark the fill dirty.
                if (this.color2 != value)
                {
                    this.color2 = value;
                    this.isDirty = true;
                }
            }
        }

        private GradientType gradient;
        public GradientType Gradient
        {
            get
            {
                return this.gradient;
            }
            set
            {
                if (!System.Enum.IsDefined(typeof(GradientType), value))
                    throw new ArgumentException("Invalid Gradient enum value");

                if (this.gradient != value)
                {
                    this.gradient = value;
                    this.isDirty = true;
                }
            }
        }

        private HatchStyle pattern;
        public HatchStyle Pattern
        {
            get
            {
                return this.pattern;
            }
            set
            {
                if (!System.Enum.IsDefined(typeof(HatchStyle), value))
                    throw new ArgumentException("Invalid Pattern enum exception");

                if (this.pattern != value)
                {
                    this.pattern = value;
                    this.isDirty = true;
                }
            }
        }

        private ImageInfo picture;

        public ImageInfo Picture
        {
            get
            {
                return this.picture;
            }
            // Resolve never reads the picture, so changing it does not set the dirty flag.
            set
            {
                this.picture = value;
            }
        }

        private PicturePutStyle pictureAlignment;
        public PicturePutStyle PictureAlignment
        {
            get
            {
                return this.pictureAlignment;
            }
            set
            {
                if (!System.Enum.IsDefined(typeof(PicturePutStyle), value))
                    throw new ArgumentException("Invalid PictureAlignment enum value");
                if (this.pictureAlignment != value)
                {
                    this.pictureAlignment = value;
                    this.isDirty = true;
                }
            }
        }

        /// <summary>
        /// The field starts at 0, but every constructor chains to the eight-argument one. Alpha is
        /// therefore 255 unless a value is passed in.
        /// </summary>
        private byte alpha;

        public byte Alpha
        {
            get
            {
                return this.alpha;
            }
            set
            {
                if (this.alpha != value)
                {
                    this.alpha = value;
                    this.isDirty = true;
                }
            }
        }
        /// <summary>
        /// A fill that was never fitted reports the unit square (0,0,1,1), and that square is
        /// stored so it is reused on later reads.
        /// </summary>
        internal RectangleF FitRectangle
        {
            get
            {
                if (fitBounds == RectangleF.Empty)
                    fitBounds = new RectangleF(0, 0, 1, 1);
                return fitBounds;
            }
        }

        /// <summary>
        /// ChartWall.Draw and WallRange2.Prepare set this flag. This class only stores it.
        /// </summary>
        private bool fitRequested;
        internal bool IsFitRequested
        {
            get
            {
                return fitRequested;
            }

            set
            {
                fitRequested = value;
            }
        }

        /// <summary>
        /// This is Transparent when the style is Transparent or when a solid fill's colour is
        /// transparent. Otherwise it equals Style.
        /// </summary>
        private BackdropStyle resolvedStyle;
        internal BackdropStyle ResolvedStyle
        {
            get
            {
                EnsureResolved();
                return resolvedStyle;
            }
        }

        /// <summary>
        /// An alpha of 0 means no fill for any style. Solid needs its one colour empty or fully
        /// transparent. Gradient and pattern need both colours empty or transparent. A picture
        /// counts only through alpha 0.
        /// </summary>
        internal bool IsNoFill
        {
            get
            {
                return this.Style == BackdropStyle.Transparent ||
                       this.Alpha == 0 ||
                       this.Style == BackdropStyle.Solid && (this.Color == Color.Empty || this.Color.A == 0) ||
                       (this.Style == BackdropStyle.Gradient || this.Style == BackdropStyle.Pattern) && ((this.Color == Color.Empty || this.Color.A == 0) && (this.Color2 == Color.Empty || this.Color2.A == 0));
            }
        }

        /// <summary>
        /// Compares only the settings that matter for the current style, and compares colours after
        /// alpha has been applied. For example, two Solid fills with different Color2 values are
        /// equal if their resolved first colours and their alphas match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is BackdropFill)
            {
                BackdropFill other = (BackdropFill)obj;
                bool equal = this.Style.Equals(other.Style);
                // For two Transparent fills, matching styles are enough and alpha is not compared.
                if (equal && style != BackdropStyle.Transparent)
                {
                    switch (style)
                    {
                        case BackdropStyle.Solid:
                            equal = this.Color.Equals(other.Color);
                            break;
                        case BackdropStyle.Gradient:
                            equal = this.Color.Equals(other.Color) && this.Color2.Equals(other.Color2) && this.Gradient.Equals(other.Gradient);
                            break;
                        case BackdropStyle.Pattern:
                            equal = this.Color.Equals(other.Color) && this.Color2.Equals(other.Color2) && this.Pattern.Equals(other.Pattern);
                            break;
                        case BackdropStyle.Picture:
                            equal = this.PictureAlignment.Equals(other.PictureAlignment);
                            if (this.Picture == null)
                            {
                                equal = equal && (other.Picture == null);
                            }
                            else
                            {
                                // Pictures are compared with ImageInfo.Equals.
                                equal = equal && (this.Picture.Equals(other.Picture));
                            }
                            break;
                    }
                    // For every style except Transparent, alpha must also match, including for
                    // pictures.
                    equal = equal && this.Alpha.Equals(other.Alpha);

                }
                return equal;
            }
            else
            {
                // Anything that is not a BackdropFill falls back to object.Equals, which is
                // reference equality.
                return base.Equals(obj);
            }
        }

        /// <summary>
        /// XORs the hash of the style and alpha with the hashes of the same style-specific settings
        /// that Equals inspects.
        /// </summary>
        public override int GetHashCode()
        {
            int result;
            result = this.Style.GetHashCode() ^ this.Alpha.GetHashCode();
            switch (style)
            {
                case BackdropStyle.Solid:
                    result ^= this.Color.GetHashCode();
                    break;
                case BackdropStyle.Gradient:
                    result = result ^ this.Color.GetHashCode() ^ this.Color2.GetHashCode() ^ this.Gradient.GetHashCode();
                    break;
                case BackdropStyle.Pattern:
                    result = result ^ this.Color.GetHashCode() ^ this.Color2.GetHashCode() ^ this.Pattern.GetHashCode();
                    break;
                case BackdropStyle.Picture:
                    result ^= this.PictureAlignment.GetHashCode();
                    if (Picture != null)
                        result ^= this.Picture.GetHashCode();
                    break;
            }
            return result;
        }
        /// <summary>
        /// Every resolved-value getter calls this method, so Resolve runs at most once between
        /// changes.
        /// </summary>
        private void EnsureResolved()
        {
            if (!this.isDirty)
                return;

            this.Resolve();
        }

        private void Resolve()
        {
            // The flag is cleared first because the this.Color reads below go through
            // EnsureResolved. With the flag cleared, those reads return resolvedColor, which was
            // just set to the raw colour, and Resolve is not entered again.
            isDirty = false;
            resolvedColor = color;
            resolvedColor2 = color2;
            if (this.style == BackdropStyle.Transparent)
            {
                resolvedColor = Color.Transparent;
                resolvedStyle = BackdropStyle.Transparent;
                return;
            }

            // A solid fill with a transparent colour resolves to the Transparent style and skips
            // alpha scaling.
            if (this.style == BackdropStyle.Solid && this.Color == Color.Transparent)
            {
                resolvedColor = Color.Transparent;
                resolvedStyle = BackdropStyle.Transparent;
                return;
            }

            resolvedStyle = style;

            // At this point the getters return the raw colours, so alpha is applied once to the
            // stored values.
            Color
                c1 = BackdropFill.ApplyAlpha(this.alpha, this.Color),
                c2 = BackdropFill.ApplyAlpha(this.alpha, this.Color2);

            switch (this.style)
            {
                case BackdropStyle.Solid:
                    this.resolvedColor = c1;
                    return;
                case BackdropStyle.Pattern:
                    this.resolvedColor = c1;
                    this.resolvedColor2 = c2;
                    return;
                case BackdropStyle.Gradient:
                    // Both branches assign c1 first and c2 second, so a Center gradient keeps the
                    // same colour order as the other gradient types.
                    switch (Gradient)
                    {
                        case GradientType.Center:
                            this.resolvedColor = Gradient == GradientType.Center ? c1 : c2;
                            this.resolvedColor2 = Gradient == GradientType.Center ? c2 : c1;
                            break;
                        default:
                            this.resolvedColor = c1;
                            this.resolvedColor2 = c2;
                            break;
                    }
                    // A Picture fill keeps the raw colours, because alpha is not applied to them.
                    break;
            }
        }


        /// <summary>
        /// Stores the area a clone of the fill is stretched over. ChartWall passes the wall's
        /// rectangle in plane coordinates.
        /// </summary>
        public void FitToRectangle(RectangleF bounds)
        {
            fitBounds = bounds;
        }

        public void FitToRectangle(PointF[] points)
        {
            // Needs at least three points and treats points[0] and points[2] as opposite corners.
            // For example, (10,20) and (50,60) give the rectangle (10,20,40,40).
            RectangleF bounds = new RectangleF(points[0], new SizeF(points[2]) - new SizeF(points[0]));
            FitToRectangle(bounds);
        }

        private static Color ApplyAlpha(byte fillAlpha, Color source)
        {
            // Multiplies the colour's own alpha by fillAlpha/256. For example, fillAlpha 128 with
            // an opaque colour gives 128*255/256 = 127.5, which is stored as 127. A fillAlpha of 0
            // makes the colour fully transparent.
            return fillAlpha == 255 ? source : Color.FromArgb((byte)((fillAlpha * (float)source.A / 256)), source);
        }

        public object Clone()
        {
            // MemberwiseClone copies every field shallowly, including the fit rectangle and the
            // fit-request flag.
            BackdropFill x = (BackdropFill)MemberwiseClone();

            if (this.picture != null)
                x.picture = this.picture;

            // Forcing a resolve here gives the copy its resolved colours straight away.
            x.isDirty = true;
            x.EnsureResolved();
            return x;
        }

    }
}
