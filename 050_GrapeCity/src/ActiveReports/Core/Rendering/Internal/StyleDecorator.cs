/*
 * Wraps a report item's style so rendering code can change a few values for one render without
 * altering the wrapped style. Most getters pass straight through to the wrapped style. Color, text
 * alignment, background color and the font family, style, weight and decoration return an override
 * when one has been set. Two one-way flags can hide the background image or force every padding to
 * zero, and the font size is held locally and can be replaced by SetFontSize. Members of the
 * extended and upright-text interfaces are read from the wrapped style when it implements them,
 * with fixed fallbacks otherwise.
 */
using System.IO;
using Drawing = GrapeCity.ActiveReports.Drawing;
using Ext = GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using PRM = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class StyleDecorator : Ext.IStyleExtended, Ext.IStyle, Ext.IUprightTextStyle
	{
		#region Fields

		/// <summary>
		/// Source for every value that is not overridden; it is read on each call, so changes to it
		/// show through everywhere except FontSize.
		/// </summary>
		readonly Ext.IStyle _style;
		/// <summary>
		/// Override fields hold null to mean "use the wrapped value", so calling an Override method
		/// with null restores pass-through for that member.
		/// </summary>
		string _color;
		string _textAlign;
		PRM.Length _fontSize;
		/// <summary>
		/// Set only by SuppressBackgroundImage and never cleared here, so background image
		/// suppression lasts for the decorator's lifetime.
		/// </summary>
		bool _suppressBackgroundImage;
		/// <summary>
		/// Set only by SetPaddingsToZero and never cleared, so once set all four Padding getters
		/// return Length.Zero.
		/// </summary>
		bool _zeroPaddings;
		string _fontStyle;
		/// <summary>
		/// Explicit font, set only by SetFontSize; while non-null, the FontInfo getter returns it
		/// and ignores later family, style, weight or decoration overrides.
		/// </summary>
		Drawing.FontInfo _fontInfo;
		string _fontFamily;
		string _textDecoration;
		string _fontWeight;
		string _backgroundColor;

		#endregion Fields

		#region Constructors

		public StyleDecorator(Ext.IStyle style)
		{
			_style = style;
			// The size is read once here, so FontSize keeps the construction-time value until
			// SetFontSize replaces it, even if the wrapped style later reports another size.
			this.FontSize = style.FontSize;
		}

		#endregion Constructors

		#region Properties

		public bool IsStatic
		{
			get
			{
				// A wrapped style without the extended interface counts as not static.
				var sex = this._style as Ext.IStyleExtended;
				return sex != null && sex.IsStatic;
			}
		}

		private Ext.IStyleExtended ExtendedStyle
		{
			get
			{
				return this._style as Ext.IStyleExtended;
			}
		}

		public string FontFamily
		{
			get
			{
				return _fontFamily ?? _style.FontFamily;
			}
		}

		public string FontStyle
		{
			get { return _fontStyle ?? _style.FontStyle; }
		}

		public string TextDecoration
		{
			get
			{
				return _textDecoration ?? _style.TextDecoration;
			}
		}

		public string FontWeight
		{
			get
			{
				return _fontWeight ?? _style.FontWeight;
			}
		}

		public PRM.Length FontSize
		{
			get
			{
				return _fontSize;
			}
			private set
			{
				this._fontSize = value;
			}
		}

		public PRM.Length DefaultBorderWidth
		{
			get
			{
				return _style.DefaultBorderWidth;
			}
		}

		public PRM.Length LeftBorderWidth
		{
			get
			{
				return _style.LeftBorderWidth;
			}
		}

		public PRM.Length TopBorderWidth
		{
			get
			{
				return _style.TopBorderWidth;
			}
		}

		public PRM.Length RightBorderWidth
		{
			get
			{
				return _style.RightBorderWidth;
			}
		}

		public PRM.Length BottomBorderWidth
		{
			get
			{
				return _style.BottomBorderWidth;
			}
		}

		public string DefaultBorderStyle
		{
			get
			{
				return _style.DefaultBorderStyle;
			}
		}

		public string LeftBorderStyle
		{
			get
			{
				return _style.LeftBorderStyle;
			}
		}

		public string TopBorderStyle
		{
			get
			{
				return _style.TopBorderStyle;
			}
		}

		public string RightBorderStyle
		{
			get
			{
				return _style.RightBorderStyle;
			}
		}

		public string BottomBorderStyle
		{
			get
			{
				return _style.BottomBorderStyle;
			}
		}

		public string BackgroundColor
		{
			get
			{
				return _backgroundColor ?? _style.BackgroundColor;
			}
		}

		public string DefaultBorderColor
		{
			get
			{
				return _style.DefaultBorderColor;
			}
		}

		public string LeftBorderColor
		{
			get
			{
				return _style.LeftBorderColor;
			}
		}

		public string TopBorderColor
		{
			get
			{
				return _style.TopBorderColor;
			}
		}

		public string RightBorderColor
		{
			get
			{
				return _style.RightBorderColor;
			}
		}

		public string BottomBorderColor
		{
			get
			{
				return _style.BottomBorderColor;
			}
		}

		/// <summary>
		/// While suppression is on, the value and MIME type become empty strings, the stream
		/// becomes null and the source becomes its default, so each image member reports "no image"
		/// in its own form.
		/// </summary>
		public object BackgroundImageValue
		{
			get
			{
				return this._suppressBackgroundImage ? string.Empty : _style.BackgroundImageValue;
			}
		}

		public PRM.ImageSource BackgroundImageSource
		{
			get
			{
				return this._suppressBackgroundImage ? default(PRM.ImageSource) : _style.BackgroundImageSource;
			}
		}

		public string BackgroundImageMimeType
		{
			get
			{
				return this._suppressBackgroundImage ? string.Empty : _style.BackgroundImageMimeType;
			}
		}

		public string BackgroundRepeat
		{
			get
			{
				return _style.BackgroundRepeat;
			}
		}

		public Stream BackgroundImage
		{
			get
			{
				return this._suppressBackgroundImage ? null : _style.BackgroundImage;
			}
		}

		/// <summary>
		/// Only the four padding getters check _zeroPaddings; borders and all other spacing members
		/// still come from the wrapped style.
		/// </summary>
		public PRM.Length PaddingLeft
		{
			get
			{
				return _zeroPaddings ? PRM.Length.Zero : _style.PaddingLeft;
			}
		}

		public PRM.Length PaddingTop
		{
			get
			{
				return _zeroPaddings ? PRM.Length.Zero : _style.PaddingTop;
			}
		}

		public PRM.Length PaddingRight
		{
			get
			{
				return _zeroPaddings ? PRM.Length.Zero : _style.PaddingRight;
			}
		}

		public PRM.Length PaddingBottom
		{
			get
			{
				return _zeroPaddings ? PRM.Length.Zero : _style.PaddingBottom;
			}
		}

		public string WritingMode
		{
			get
			{
				return _style.WritingMode;
			}
		}

		public string UprightInVerticalText
		{
			get
			{
				// If the wrapped style lacks the upright-text interface, the result falls back to "None".
				return (_style as Ext.IUprightTextStyle)?.UprightInVerticalText ?? "None";
			}
		}

		public string Direction
		{
			get
			{
				return _style.Direction;
			}
		}

		public string WrapMode
		{
			get
			{
				return _style.WrapMode;
			}
		}

		public string Color
		{
			get
			{
				return _color ?? _style.Color;
			}
		}

		public string TextAlign
		{
			get
			{
				return _textAlign ?? _style.TextAlign;
			}
		}

		public string TextJustify
		{
			get
			{
				return _style.TextJustify;
			}
		}

		public string VerticalAlign
		{
			get
			{
				return _style.VerticalAlign;
			}
		}

		public string Format
		{
			get
			{
				return _style.Format;
			}
		}

		public PRM.Length LineHeight
		{
			get
			{
				return _style.LineHeight;
			}
		}

		public string Language
		{
			get
			{
				return _style.Language;
			}
		}

		public string BackgroundGradientType
		{
			get
			{
				return _style.BackgroundGradientType;
			}
		}

		public string BackgroundGradientEndColor
		{
			get
			{
				return _style.BackgroundGradientEndColor;
			}
		}

		public string Calendar
		{
			get
			{
				return _style.Calendar;
			}
		}

		public string NumeralLanguage
		{
			get
			{
				return _style.NumeralLanguage;
			}
		}

		public int NumeralVariant
		{
			get
			{
				return _style.NumeralVariant;
			}
		}

		public PRM.Length LineSpacing
		{
			get
			{
				return _style.LineSpacing;
			}
		}

		public PRM.Length CharacterSpacing
		{
			get
			{
				return _style.CharacterSpacing;
			}
		}

		public PRM.Length ShadowOffset
		{
			get
			{
				return _style.ShadowOffset;
			}
		}

		public bool ShrinkToFit
		{
			get
			{
				return _style.ShrinkToFit;
			}
		}

		public int MinCondenseRate
		{
			get
			{
				return _style.MinCondenseRate;
			}
		}

		public float Angle
		{
			get
			{
				return _style.Angle;
			}
		}

		public int HeadingLevel
		{
			get
			{
				return _style.HeadingLevel;
			}
		}

		public int MaxLevel
		{
			get
			{
				return _style.MaxLevel;
			}
		}

		public string LeadingChar
		{
			get
			{
				return _style.LeadingChar;
			}
		}

		public string LabelExpression
		{
			get
			{
				return _style.LabelExpression;
			}
		}

		public bool DisplayPageNumber
		{
			get
			{
				return _style.DisplayPageNumber;
			}
		}

		public PRM.Length TextIndent
		{
			get
			{
				return _style.TextIndent;
			}
		}

		public Drawing.StringFormatEx GetStringFormat(float boundHeight)
		{
			// Returns null when the wrapped style lacks the extended interface, so callers get no
			// string format rather than a default one.
			var s = this._style as Ext.IStyleExtended;
			return s?.GetStringFormat(boundHeight);
		}

		public PRM.BorderDrawingStyle DefaultBorderStyleValue
		{
			get
			{
				// With an extended wrapped style its parsed value is used; otherwise the default
				// border style string is parsed here through StyleParsers.
				return this.ExtendedStyle?.DefaultBorderStyleValue
					?? StyleParsers.ParseBorderStyle(this._style.DefaultBorderStyle);
			}
		}

		public PRM.BorderDrawingStyle? LeftBorderStyleValue
		{
			get
			{
				// The per-side values have no string-parsing fallback: they are null whenever the
				// wrapped style is not extended.
				return this.ExtendedStyle?.LeftBorderStyleValue;
			}
		}

		public PRM.BorderDrawingStyle? TopBorderStyleValue
		{
			get
			{
				return this.ExtendedStyle?.TopBorderStyleValue;
			}
		}

		public PRM.BorderDrawingStyle? RightBorderStyleValue
		{
			get
			{
				return this.ExtendedStyle?.RightBorderStyleValue;
			}
		}

		public PRM.BorderDrawingStyle? BottomBorderStyleValue
		{
			get
			{
				return this.ExtendedStyle?.BottomBorderStyleValue;
			}
		}

		public bool NeedsFormatting
		{
			get
			{
				// Without the extended interface, formatting is reported as not needed.
				return this.ExtendedStyle?.NeedsFormatting ?? false;
			}
		}

		public System.Globalization.CultureInfo Culture
		{
			get
			{
				// An extended wrapped style supplies its own culture; otherwise one is built from
				// this decorator's Language and Calendar.
				return this.ExtendedStyle != null ? this.ExtendedStyle.Culture : this.Culture_();
			}
		}

		private System.Globalization.CultureInfo Culture_()
		{
			// An unknown or unmapped language gives null from CultureFromLanguage, so the current
			// thread culture is used as the base before the calendar is applied.
			return GrapeCity.ActiveReports.Rendering.Tools.CultureInfoExt.SetCalendar(
				CultureHelper.CultureFromLanguage(this.Language) ?? System.Globalization.CultureInfo.CurrentCulture
				, this.Calendar
				);
		}

		public Drawing.FontInfo FontInfo
		{
			get
			{
				// An explicit font comes first, then the wrapped style's font but only while the
				// sizes still match and no font member is overridden, so a resized or overridden
				// decorator never reuses the wrapped font; otherwise a font is built from the
				// effective family, size, style, weight and decoration.
				return _fontInfo
				?? (ExtendedStyle?.FontSize == FontSize && _fontFamily == null && _fontStyle == null && _fontWeight == null && _textDecoration == null ? ExtendedStyle.FontInfo : null)
				?? new Drawing.FontInfo(this.FontFamily, this.FontSize.ToPoints(), this.FontStyle, this.FontWeight, this.TextDecoration);
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Affects only the Padding getters and cannot be undone through this class.
		/// </summary>
		public void SetPaddingsToZero()
		{
			this._zeroPaddings = true;
		}

		/// <summary>
		/// Affects only BackgroundColor; gradient colors and border colors still come from the
		/// wrapped style.
		/// </summary>
		internal void OverrideBackgroundColor(string a)
		{
			_backgroundColor = a;
		}

		/// <summary>
		/// Changes FontInfo only while no explicit font exists; after SetFontSize the cached font
		/// keeps its earlier family, so this must be called first to take effect there.
		/// </summary>
		internal void OverrideFontFamily(string a)
		{
			_fontFamily = a;
		}

		internal void OverrideFontStyle(string a)
		{
			this._fontStyle = a;
		}

		internal void OverrideFontWeight(string a)
		{
			this._fontWeight = a;
		}

		internal void OverrideTextDecoration(string a)
		{
			this._textDecoration = a;
		}

		/// <summary>
		/// The argument is in points. Example: on a 10pt wrapped style with no overrides,
		/// SetFontSize(8) sets FontSize to 8pt, the sizes no longer match so FontInfo builds a new
		/// 8pt font, and that font is stored; a later SetFontSize(12) keeps its family, style,
		/// weight and decoration and only changes the size to 12.
		/// </summary>
		internal void SetFontSize(float a)
		{
			FontSize = new PRM.Length(a, PRM.Length.Unit.Point);
			// FontSize is already updated at this point, so the font resolved here reflects
			// current overrides and is reused from the wrapped style only if the new size equals
			// the wrapped size.
			if (_fontInfo == null) _fontInfo = FontInfo;
			// The font is rebuilt so its size always equals the new FontSize, even when the
			// previous step returned the wrapped style's font unchanged.
			this._fontInfo = new Drawing.FontInfo(_fontInfo.Family, FontSize.ToPoints(), _fontInfo.Style, _fontInfo.Weight, _fontInfo.Decoration);
		}

		internal void SuppressBackgroundImage()
		{
			this._suppressBackgroundImage = true;
		}

		/// <summary>
		/// Affects only the text Color; border colors still come from the wrapped style.
		/// </summary>
		internal void OverrideColor(string a)
		{
			_color = a;
		}

		internal void OverrideTextAlign(string a)
		{
			_textAlign = a;
		}

		#endregion Methods
	}
}
