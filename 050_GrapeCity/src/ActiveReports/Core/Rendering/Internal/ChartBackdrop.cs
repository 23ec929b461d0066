/*
 * Holds the fill settings of a chart element: a style, two colors, a gradient, a hatch pattern, a
 * picture and an alpha. Setters check enum values and set isDirty when a value changes. Reading
 * Color, Color2 or ResolvedBackdropStyle runs ResolveColors once per dirty cycle. ResolveColors
 * folds alpha into the color fields in place and turns a transparent solid fill into the
 * Transparent style. Equals and GetHashCode compare only the fields that matter for the current
 * style.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Specifies the properties of backdrop settings for chart elements.
	/// </summary>
	/// <remarks>
	/// This object define a chart element graphical attributes such as color, 
	/// gradient, image, etc.
	/// </remarks>
	internal sealed class ChartBackdrop : ICloneable
	{
		private Color color = Color.White;
		private Color color2 = Color.White;
		private BackdropStyle style;
		private GradientType gradient;
		private HatchStyle pattern;
		private ImageInfo picture;
		private PicturePutStyle pictureAlignment;
		private byte alpha;
		private bool isDirty = true;
		private bool needsRefresh;
		private BackdropStyle resolvedStyle;
		private System.Drawing.RectangleF fitBounds = System.Drawing.RectangleF.Empty;

		/// <summary>
		/// Copies the fill settings but not fitBounds, needsRefresh or resolvedStyle. The copy is
		/// marked dirty so that it resolves its colors again.
		/// </summary>
		public void CopyFrom(ChartBackdrop backdrop)
		{
			this.color = backdrop.color;
			this.color2 = backdrop.color2;
			this.gradient = backdrop.gradient;
			this.pattern = backdrop.pattern;
			this.style = backdrop.style;
			this.picture = backdrop.picture;
			this.pictureAlignment = backdrop.pictureAlignment;
			this.alpha = backdrop.alpha;
			this.isDirty = true;
		}
		/// <summary>
		/// All other constructors chain here first, so fields not set by them keep these defaults:
		/// solid white, Color2 black, alpha 255.
		/// </summary>
		public ChartBackdrop()
			: this(BackdropStyle.Solid, Color.White, Color.Black, GradientType.None, HatchStyle.DottedGrid, null, PicturePutStyle.Stretched, 255)
		{
		}

		public ChartBackdrop(System.Drawing.Color color) : this()
		{
			this.Style = BackdropStyle.Solid;
			this.Color = color;
		}

		public ChartBackdrop(System.Drawing.Color color, byte alpha) : this()
		{
			this.Style = BackdropStyle.Solid;
			this.Color = color;
			this.Alpha = alpha;
		}

		public ChartBackdrop(GradientType gradient, System.Drawing.Color color, System.Drawing.Color color2) : this()
		{
			this.Style = BackdropStyle.Gradient;
			this.Color = color;
			this.Color2 = color2;
			this.Gradient = gradient;
		}

		public ChartBackdrop(HatchStyle pattern, System.Drawing.Color color, System.Drawing.Color color2) : this()
		{
			Style = BackdropStyle.Pattern;
			Color = color;
			Color2 = color2;
			Pattern = pattern;
		}

		public ChartBackdrop(ImageInfo picture, PicturePutStyle pictureAlignment) : this()
		{
			this.Style = BackdropStyle.Picture;
			this.Picture = picture;
			this.PictureAlignment = pictureAlignment;
		}


		/// <summary>
		/// Assigns through the properties, so the enum values are checked and an out-of-range one
		/// throws ArgumentException.
		/// </summary>
		public ChartBackdrop(BackdropStyle style, System.Drawing.Color color, System.Drawing.Color color2, GradientType gradient, HatchStyle pattern, ImageInfo picture, PicturePutStyle pictureAlignment, byte alpha)
		{
			Style = style;
			Color = color;
			Color2 = color2;
			Gradient = gradient;
			Pattern = pattern;
			Picture = picture;
			PictureAlignment = pictureAlignment;
			Alpha = alpha;
		}

		public bool IsTransparent
		{
			get
			{
				// Narrower than IsNoFill: it ignores the Alpha property and empty colors, and
				// treats a Pattern fill as never transparent.
				return ((Style == BackdropStyle.Transparent) ||
					(Style == BackdropStyle.Solid && Color == Color.Transparent) ||
					(Style == BackdropStyle.Gradient && Color == Color.Transparent && Color2 == Color.Transparent));
			}
		}

		public BackdropStyle Style
		{
			get
			{
				return this.style;
			}
			set
			{
				if (!Enum.IsDefined(typeof(BackdropStyle), value))
				{
					throw new System.ArgumentException("Invalid Style enum value");
				}
				if (style != value)
				{
					this.style = value;
					isDirty = true;
				}
			}
		}
		public System.Drawing.Color Color
		{
			get
			{
				EnsureResolved();
				return this.color;
			}
			set
			{
				// Empty colors are ignored, so the current color stays. The comparison by ARGB
				// means a named color and an unnamed one with the same channels leave the dirty
				// flag unset.
				if (value.IsEmpty || value.ToString().Length == 0)
					return;
				if (color.ToArgb() != value.ToArgb())
				{
					color = value;
					isDirty = true;
				}
			}
		}

		public System.Drawing.Color Color2
		{
			get
			{
				EnsureResolved();
				return this.color2;
			}
			set
			{
				if (value.IsEmpty || value.ToString().Length == 0)
					return;
				if (color2 != value)
				{
					color2 = value;
					isDirty = true;
				}
			}
		}
		public GradientType Gradient
		{
			get { return this.gradient; }
			set
			{
				if (!Enum.IsDefined(typeof(GradientType), value))
				{
					throw new System.ArgumentException("Invalid Gradient enum value");
				}
				if (gradient != value)
				{
					gradient = value;
					isDirty = true;
				}
			}
		}
		public HatchStyle Pattern
		{
			get { return pattern; }
			set
			{
				if (!Enum.IsDefined(typeof(HatchStyle), value))
				{
					throw new System.ArgumentException("Invalid Pattern enum exception");
				}
				if (pattern != value)
				{
					pattern = value;
					isDirty = true;
				}
			}
		}

		public ImageInfo Picture
		{
			get { return picture; }
			set { picture = value; }
		}

		public PicturePutStyle PictureAlignment
		{
			get { return pictureAlignment; }
			set
			{
				if (!Enum.IsDefined(typeof(PicturePutStyle), value))
				{
					throw new System.ArgumentException("Invalid PictureAlignment enum value");
				}
				if (pictureAlignment != value)
				{
					pictureAlignment = value;
					isDirty = true;
				}
			}
		}
		public byte Alpha
		{
			get
			{
				return alpha;
			}
			set
			{
				if (alpha != value)
				{
					alpha = value;
					isDirty = true;
				}
			}
		}

		internal System.Drawing.RectangleF FitBounds
		{
			get
			{
				// A fill that was never fitted falls back to the unit rectangle (0,0,1,1) on first
				// read.
				if (fitBounds == System.Drawing.RectangleF.Empty)
				{
					fitBounds = new System.Drawing.RectangleF(0, 0, 1, 1);
				}
				return fitBounds;
			}
		}
		internal bool NeedsRefresh
		{
			get { return needsRefresh; }
			set
			{
				if (needsRefresh != value)
				{
					needsRefresh = value;
				}
			}
		}
		internal BackdropStyle ResolvedBackdropStyle
		{
			get
			{
				EnsureResolved();
				return resolvedStyle;
			}
		}
		internal bool IsNoFill
		{
			get
			{
				// True when nothing would show: the Transparent style, a solid color that is empty
				// or has a zero alpha channel, a gradient or pattern whose two colors are both
				// like that, or an Alpha property of 0.
				return (Style == BackdropStyle.Transparent ||
					(
						Style == BackdropStyle.Solid &&
						(Color == Color.Empty || Color.A == 0)
						||
						((Style == BackdropStyle.Gradient || Style == BackdropStyle.Pattern)
						&& (Color == Color.Empty || Color.A == 0) &&
						(Color2 == Color.Empty || Color2.A == 0))
					) || Alpha == 0);
			}
		}
		public override bool Equals(object obj)
		{
			bool result;
			// Reading Color and Color2 here resolves both objects, so the compared colors already
			// include alpha.
			if (obj is ChartBackdrop)
			{
				ChartBackdrop backdrop = (ChartBackdrop)obj;
				result = Style.Equals(backdrop.Style);
				// Two Transparent backdrops are equal by style alone, whatever their colors or
				// alpha.
				if (result && style != BackdropStyle.Transparent)
				{
					switch (style)
					{
						case BackdropStyle.Solid:
							result = Color.Equals(backdrop.Color);
							break;
						case BackdropStyle.Gradient:
							result = (Color.Equals(backdrop.Color) && Color2.Equals(backdrop.Color2) && Gradient.Equals(backdrop.Gradient));
							break;
						case BackdropStyle.Pattern:
							result = (Color.Equals(backdrop.Color) && Color2.Equals(backdrop.Color2) && Pattern.Equals(backdrop.Pattern));
							break;
						case BackdropStyle.Picture:
							result = PictureAlignment.Equals(backdrop.PictureAlignment);
							if (Picture is null)
							{
								result = result && (backdrop.Picture is null);
							}
							else
							{
								result = result && Picture.Equals(backdrop.Picture);
							}
							break;
					}
					result = result && Alpha.Equals(backdrop.Alpha);
				}
			}
			else
			{
				// Any other object type falls back to object.Equals, which is reference equality.
				result = base.Equals(obj);
			}
			return result;
		}
		public override int GetHashCode()
		{
			// Only the fields that Equals checks for each style are mixed in, so equal backdrops
			// of the same style get equal hashes.
			int num = Style.GetHashCode() ^ Alpha.GetHashCode();
			switch (style)
			{
				case BackdropStyle.Solid:
					num ^= Color.GetHashCode();
					break;
				case BackdropStyle.Gradient:
					num = (num ^ Color.GetHashCode() ^ Color2.GetHashCode() ^ Gradient.GetHashCode());
					break;
				case BackdropStyle.Pattern:
					num = (num ^ Color.GetHashCode() ^ Color2.GetHashCode() ^ Pattern.GetHashCode());
					break;
				case BackdropStyle.Picture:
					num ^= PictureAlignment.GetHashCode();
					if (Picture is object)
					{
						num ^= Picture.GetHashCode();
					}
					break;
			}
			return num;
		}
		private void EnsureResolved()
		{
			if (isDirty)
			{
				ResolveColors();
			}
		}
		private void ResolveColors()
		{
			// Cleared before the Color and Color2 getters are read below, so those getters return
			// the raw fields instead of calling back into ResolveColors.
			isDirty = false;
			if (style == BackdropStyle.Transparent)
			{
				color = Color.Transparent;
				resolvedStyle = BackdropStyle.Transparent;
				return;

			}
			if (style == BackdropStyle.Solid && Color == Color.Transparent)
			{
				color = Color.Transparent;
				resolvedStyle = BackdropStyle.Transparent;
				return;
			}
			resolvedStyle = style;
			// From here on the resolved colors replace the stored ones, so Color later returns the
			// value with alpha already applied.
			Color first = ApplyAlpha(alpha, Color);
			Color second = ApplyAlpha(alpha, Color2);
			if (style == BackdropStyle.Solid)
			{
				color = first;
				return;
			}
			if (Style == BackdropStyle.Pattern)
			{
				color = first;
				color2 = second;
				return;
			}
			if (style == BackdropStyle.Gradient)
			{
				if (Gradient == GradientType.Center || Gradient == GradientType.Center)
				{
					color = ((Gradient == GradientType.Center) ? first : second);
					color2 = ((Gradient == GradientType.Center) ? second : first);
					return;
				}
				color = first;
				color2 = second;
			}
		}
		public void FitToRectangle(System.Drawing.RectangleF rectangle)
		{
			fitBounds = rectangle;
		}
		public void FitToRectangle(System.Drawing.PointF[] points)
		{
			// Expects at least three points, with points[2] the corner opposite points[0]. For
			// example, (10,20) and (110,70) give a 100×50 rectangle at (10,20).
			System.Drawing.RectangleF r = new System.Drawing.RectangleF (points[0], new System.Drawing.SizeF(points[2]) - new System.Drawing.SizeF(points[0]));
			FitToRectangle(r);
		}
		private static Color ApplyAlpha(byte alpha, Color source)
		{
			// Scales the existing alpha channel instead of replacing it. With alpha 128 and source
			// A 255, 128*255/256 = 127 in integer division. An alpha of 255 returns the source
			// unchanged.
			if (alpha != 255)
			{
				return Color.FromArgb((byte)(alpha * source.A / 256), source);
			}
			return source;
		}
		public object Clone()
		{
			// MemberwiseClone shares the same ImageInfo reference. The copy is marked dirty and
			// resolved at once, so its colors are final before it is returned.
			ChartBackdrop backdrop = (ChartBackdrop)MemberwiseClone();
			if ((picture != null )&& (picture is ImageInfo))
				backdrop.picture = picture;
			backdrop.isDirty = true;
			backdrop.EnsureResolved();return backdrop;
		}
	}
}
