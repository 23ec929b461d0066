using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using static GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents values of style properties.
	/// </summary>
	[System.Serializable]
	public sealed class Style : NamedRdlElement, IValidateable, System.ICloneable
	{
		/// <summary>
		/// font-family default value.
		/// </summary>
		public const string FontFamilyDefault = "Arial";

		/// <summary>
		/// font-style default value.
		/// </summary>
		public const string FontStyleDefault = "Normal";

		/// <summary>
		/// font-size default value.
		/// </summary>
		public const string FontSizeDefault = "10pt";

		/// <summary>
		/// font-weight default value.
		/// </summary>
		public const string FontWeightDefault = "Normal";

		/// <summary>
		/// text-align default value.
		/// </summary>
		public const string TextAlignDefault = "General";

		/// <summary>
		/// text-decoration default value.
		/// </summary>
		public const string TextDecorationDefault = "None";

		/// <summary>
		/// shadow-offset default value.
		/// </summary>
		public const string ShadowOffsetDefault = "0pt";

		/// <summary>
		/// direction default value.
		/// </summary>
		public const string DirectionDefault = "LTR";

		/// <summary>
		/// color default value.
		/// </summary>
		public const string ColorDefault = "Black";

		/// <summary>
		/// vertical-align default value.
		/// </summary>
		public const string VerticalAlignDefault = "Top";

		/// <summary>
		/// background-gradiet-type value.
		/// </summary>
		public const string BackgroundGradientTypeDefault = "None";

		/// <summary>
		/// background-gradient-end-color default value.
		/// </summary>
		public const string BackgroundGradientEndColorDefault = "";

		/// <summary>
		/// background-color default value.
		/// </summary>
		public const string BackgroundColorDefault = "";

		/// <summary>
		/// border-color default value.
		/// </summary>
		public const string BorderColorDefault = "Black";

		/// <summary>
		/// writing-mode default value.
		/// </summary>
		public const string WritingModeDefault = "lr-tb";
		
		/// <summary>
		/// border-style default value.
		/// </summary>
		public const string BorderStyleDefault = "None";
		
		/// <summary>
		/// line border-style default value.
		/// </summary>
		public const string LineBorderStyleDefault = "Solid";
		
		/// <summary>
		/// border-width default value.
		/// </summary>
		public const string BorderWidthDefault = "1pt";
		
		/// <summary>
		/// The default value for heading level
		/// </summary>
		public const string HeadingLevelDefault = "0";
		
		/// <summary>
		/// The default value for shrink-to-fit
		/// </summary>
		public const string ShrinkToFitDefault = "False";

		/// <summary>
		/// The default value for minimum condense rate
		/// </summary>
		public const string MinCondenseRateDefault = "100";

		/// <summary>
		/// Default value for the angle
		/// </summary>
		public const string AngleDefault = "0";

		/// <summary>
		/// The default value for number-style
		/// </summary>
		public const string NumberingStyleDefault = "None";

		/// <summary>
		/// The default value for max-level
		/// </summary>
		public const string MaxLevelDefault = "0";

		/// <summary>
		/// The default value for label
		/// </summary>
		public const string LabelExpressionDefault = "=DocumentMap.Label & Chr(9) & DocumentMap.PageNumber";

		/// <summary>
		/// The default value for leading-char
		/// </summary>
		public const string LeadingCharDefault = "";

		/// <summary>
		/// The default value for text-indent
		/// </summary>
		public const string TextIndentDefault = "0.5in";

		/// <summary>
		/// The default value for wrapmode.
		/// </summary>
		public const string WrapModeDefault = "WordWrap";

		/// <summary>
		/// The default value fot character-spacing
		/// </summary>
		public const string CharacterSpacingDefault = "0in";

		/// <summary>
		/// The default value for texr-justity
		/// </summary>
		public const string TextJustifyDefault = "Auto";

		/// <summary>
		/// The default value for upright-in-vertical-text
		/// </summary>
		public const string UprightInVerticalTextDefault = "None";

		// it's kind of value for style's property
		/// <summary>
		/// Indicates that style's property is inherited from the parent style.
		/// </summary>
		public const string InheritedValue = "Inherit";

		private Style _parent;
		private StyleType _type;

		/// <summary>
		/// These ranges are enforced by the setters and not by Validate. A constant font size of
		/// 0.5pt or 250pt, for example, is rejected as soon as it is assigned.
		/// </summary>
		private static readonly Length MinFontSize = new Length(1.0, Length.Unit.Points);
		private static readonly Length MaxFontSize = new Length(200.0, Length.Unit.Points);
		private static readonly Length MinPadding = new Length(0.0, Length.Unit.Points);
		private static readonly Length MaxPadding = new Length(1000.0, Length.Unit.Points);
		private static readonly Length MinLineHeight = new Length(1.0, Length.Unit.Points);
		private static readonly Length MaxLineHeight = new Length(1000.0, Length.Unit.Points);
		/// <summary>
		/// The min value for text indent
		/// </summary>
		public static readonly Length MinTextIndent = new Length(0.1, Length.Unit.Inches);
		private static readonly Length MaxTextIndent = new Length(10.0, Length.Unit.Inches);

		/// <summary>
		/// The default style instance.
		/// </summary>
		public static readonly Style DefaultStyle = CreateDefaultStyle(false);

		private const int MinHeadingLevel = 0;
		private const int MaxHeadingLevel = int.MaxValue;

		private const int MinMaxLevel = 0;
		private const int MaxMaxLevel = int.MaxValue;

		private BorderColor _borderColor = new BorderColor();
		private BorderStyle _borderStyle = new BorderStyle();
		private BorderWidth _borderWidth = new BorderWidth();
		private BackgroundImage _backgroundImage = new BackgroundImage();

		/// <summary>
		/// Every property starts as "Inherit", so a new Style overrides nothing until a value is
		/// set. StyleName is the exception and starts empty.
		/// </summary>
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _backgroundColor = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _backgroundGradientType = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _backgroundGradientEndColor = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _backgroundHatchType = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _shadowOffset = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _fontStyle = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _fontFamily = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _fontSize = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _fontWeight = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _format = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _textDecoration = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _textAlign = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _verticalAlign = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _color = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _paddingLeft = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _paddingRight = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _paddingTop = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _paddingBottom = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _lineHeight = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _direction = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _wrapMode = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _writingMode = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _language = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _unicodeBiDi = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _calendar = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _numeralLanguage = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _numeralVariant = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _lineSpacing = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _characterSpacing = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _textJustify = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _headingLevel = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _shrinkToFit = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _minCondenseRate = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _angle = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _numberingStyle = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _maxLevel = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _labelExpression = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _leadingChar = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _textIndent = InheritedValue;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _styleName = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _uprightInVerticalText = InheritedValue;

		private string _name = string.Empty;
		private string _parentName = string.Empty;

		/// <summary>
		/// Creates a new default instance of the <see cref="Style"/> class.
		/// </summary>
		public Style()
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="Style"/> class.
		/// </summary>
		/// <param name="name">Style's name.</param>
		/// <param name="parent">Parent style.</param>
		/// <param name="type">Type of style.</param>
		/// <param name="isLineStyle">Indicates whether style is suitable for LineDefinition</param>
		public Style(string name, Style parent, StyleType type, bool isLineStyle = false)
			: this()
		{
			_name = name;
			_parent = parent;
			_type = type;
		}

		// Helper to create Default Style
		/// <summary>
		/// Creates new default instance of the <see cref="Style"/> class.
		/// </summary>
		/// <returns>The new <see cref="Style"/> instance.</returns>
		public static Style CreateDefaultStyle(bool isLineStyle = false)
		{
			// The padding properties reuse ShadowOffsetDefault ("0pt"), and LineHeight reuses
			// BorderWidthDefault ("1pt"). Changing either constant also changes those defaults.
			var defStyle = new Style()
			{
				BackgroundColor = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString,
				BackgroundGradientType = FromString(BackgroundGradientTypeDefault),
				BackgroundGradientEndColor = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString,
				BackgroundHatchType = FromString("Default"),
				ShadowOffset = FromString(ShadowOffsetDefault),
				FontStyle = FromString(FontStyleDefault),
				FontFamily = FromString(FontFamilyDefault),
				FontSize = FromString(FontSizeDefault),
				FontWeight = FromString(FontWeightDefault),
				Format = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString,
				TextDecoration = FromString(TextDecorationDefault),
				TextAlign = FromString(TextAlignDefault),
				VerticalAlign = FromString(VerticalAlignDefault),
				Color = FromString(ColorDefault),
				PaddingLeft = FromString(ShadowOffsetDefault),
				PaddingTop = FromString(ShadowOffsetDefault),
				PaddingRight = FromString(ShadowOffsetDefault),
				PaddingBottom = FromString(ShadowOffsetDefault),
				Direction = FromString(DirectionDefault),
				WrapMode = FromString(WrapModeDefault),
				WritingMode = FromString(WritingModeDefault),
				Language = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString,
				UnicodeBiDi = FromString("Normal"),
				Calendar = FromString("Gregorian"),
				NumeralLanguage = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString,
				NumeralVariant = FromString("1", GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Integer),
				LineSpacing = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString,
				CharacterSpacing = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString,
				TextJustify = FromString(TextJustifyDefault),
				LineHeight = FromString(BorderWidthDefault),
				HeadingLevel = FromString(HeadingLevelDefault),
				ShrinkToFit = FromString(ShrinkToFitDefault),
				MinCondenseRate = FromString(MinCondenseRateDefault, GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Integer),
				Angle = FromString(AngleDefault),
				NumberingStyle = FromString(NumberingStyleDefault),
				MaxLevel = FromString(MaxLevelDefault),
				LabelExpression = FromString(LabelExpressionDefault),
				LeadingChar = FromString(LeadingCharDefault),
				TextIndent = FromString(TextIndentDefault),
				UprightInVerticalText = FromString("None"),
			};
			defStyle.BackgroundImage.Source = ImageSource.External;
			defStyle.BackgroundImage.Value = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			defStyle.BackgroundImage.MIMEType = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			defStyle.BackgroundImage.BackgroundRepeat = FromString("Repeat");

			defStyle.BorderColor.Default = FromString(BorderColorDefault);
			defStyle.BorderColor.Left = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			defStyle.BorderColor.Right = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			defStyle.BorderColor.Top = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			defStyle.BorderColor.Bottom = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;

			// Lines get a solid border by default and other elements get none. Only the Default
			// side is set here. The four sides are left empty, and how an empty side is resolved
			// is decided outside this class.
			defStyle.BorderStyle.Default = isLineStyle ? FromString(LineBorderStyleDefault) : FromString(BorderStyleDefault);
			defStyle.BorderStyle.Left = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			defStyle.BorderStyle.Right = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			defStyle.BorderStyle.Top = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			defStyle.BorderStyle.Bottom = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;

			defStyle.BorderWidth.Default = FromString(BorderWidthDefault);
			defStyle.BorderWidth.Left = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			defStyle.BorderWidth.Right = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			defStyle.BorderWidth.Top = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			defStyle.BorderWidth.Bottom = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;

			return defStyle;
		}

		#region ICloneable Members

		object System.ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Clones current style's instance.
		/// </summary>
		/// <returns>Clone instance.</returns>
		public Style Clone()
		{
			// The expression fields are copied by reference, while the border and background-image
			// objects are cloned. Editing a side on the clone therefore never affects the source.
			// The parent style reference is shared between the two.
			return new Style()
			{
				_backgroundColor = this._backgroundColor,
				_backgroundGradientType = this._backgroundGradientType,
				_backgroundGradientEndColor = this._backgroundGradientEndColor,
				_backgroundHatchType = this._backgroundHatchType,
				_shadowOffset = this._shadowOffset,
				_fontStyle = this._fontStyle,
				_fontFamily = this._fontFamily,
				_fontSize = this._fontSize,
				_fontWeight = this._fontWeight,
				_format = this._format,
				_textDecoration = this._textDecoration,
				_textAlign = this._textAlign,
				_verticalAlign = this._verticalAlign,
				_color = this._color,
				_paddingLeft = this._paddingLeft,
				_paddingRight = this._paddingRight,
				_paddingTop = this._paddingTop,
				_paddingBottom = this._paddingBottom,
				_lineHeight = this._lineHeight,
				_direction = this._direction,
				_wrapMode = this._wrapMode,
				_writingMode = this._writingMode,
				_uprightInVerticalText = this._uprightInVerticalText,
				_language = this._language,
				_unicodeBiDi = this._unicodeBiDi,
				_calendar = this._calendar,
				_numeralLanguage = this._numeralLanguage,
				_numeralVariant = this._numeralVariant,
				_lineSpacing = this._lineSpacing,
				_characterSpacing = this._characterSpacing,
				_textJustify = this._textJustify,
				_headingLevel = this._headingLevel,
				_shrinkToFit = this._shrinkToFit,
				_minCondenseRate = this._minCondenseRate,
				_angle = this._angle,
				_numberingStyle = this._numberingStyle,
				_maxLevel = this._maxLevel,
				_labelExpression = this._labelExpression,
				_leadingChar = this._leadingChar,
				_textIndent = this._textIndent,
				_styleName = this._styleName,
				_name = this._name,
				_parent = this._parent,
				_parentName = this._parentName,
				_type = this._type,
				_borderColor = (BorderColor)((System.ICloneable)this._borderColor).Clone(),
				_borderStyle = (BorderStyle)((System.ICloneable)this._borderStyle).Clone(),
				_borderWidth = (BorderWidth)((System.ICloneable)this._borderWidth).Clone(),
				_backgroundImage = (BackgroundImage)((System.ICloneable)this._backgroundImage).Clone()
			};
		}
		#endregion

		//---Properties

		/// <summary>
		/// Gets a <see cref="BorderColor"/> object.
		/// </summary>
		public BorderColor BorderColor
		{
			get { return this._borderColor; }
		}

		/// <summary>
		/// Gets a <see cref="BorderStyle"/> object.
		/// </summary>
		public BorderStyle BorderStyle
		{
			get { return this._borderStyle; }
		}

		/// <summary>
		/// Gets a <see cref="BorderWidth"/> object.
		/// </summary>
		public BorderWidth BorderWidth
		{
			get { return this._borderWidth; }
		}

		/// <summary>
		/// Gets or sets the value of background-color property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(System.Drawing.Color))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo BackgroundColor
		{
			get { return this._backgroundColor; }
			set { this._backgroundColor = value; }
		}

		/// <summary>
		/// Gets or sets the value of background-gradient-type property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(BackgroundGradientType))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo BackgroundGradientType
		{
			get { return this._backgroundGradientType; }
			set
			{
				// Every validating setter skips "Inherit" first, because that marker is not a
				// valid enum or length value and must stay storable so the property can fall back
				// to its parent.
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateEnum(typeof(BackgroundGradientType));
				this._backgroundGradientType = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of background-gradient-end-color property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(System.Drawing.Color))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo BackgroundGradientEndColor
		{
			get { return this._backgroundGradientEndColor; }
			set { this._backgroundGradientEndColor = value; }
		}

		/// <summary>
		/// Gets a <see cref="BackgroundImage"/> object.
		/// </summary>
		public BackgroundImage BackgroundImage
		{
			get { return this._backgroundImage; }
		}

		/// <summary>
		/// Gets or sets the value of font-style property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(FontStyle))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo FontStyle
		{
			get { return this._fontStyle; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateEnum(typeof(FontStyle));
				this._fontStyle = value;
			}
		}

		/// <summary>
		/// Gets or sets the font family name property.
		/// </summary>
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo FontFamily
		{
			get { return this._fontFamily; }
			set { this._fontFamily = value; }
		}

		/// <summary>
		/// Gets or sets the value of font-size property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(Length))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo FontSize
		{
			get { return this._fontSize; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateLength(MinFontSize, MaxFontSize);
				this._fontSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of font-weight property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(FontWeight))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo FontWeight
		{
			get { return this._fontWeight; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
				{
					// A constant is normalised before enum validation, so a numeric weight is
					// accepted and stored by name. For example, "600" is stored as "SemiBold", and
					// "bold" is stored as "Bold" through the case-insensitive parse. A value that
					// is not constant is stored unchanged and only checked with ValidateEnum.
					if (value.IsConstant)
						value = FromString(ConvertToFontWeight((string)value));
					value.ValidateEnum(typeof(FontWeight));
				}
				this._fontWeight = value;
			}
		}

		/// <summary>
		/// Maps the hundreds scale from 0 to 1000 onto FontWeight names. Any other string goes to
		/// ParseFontWeight, which throws InvalidEnumArgumentException when no enum name matches. A
		/// value between the steps, such as "450", therefore throws.
		/// </summary>
		private string ConvertToFontWeight(string fontWeight)
		{
			switch (fontWeight)
			{
				case "0": return "Lighter";
				case "100": return "Thin";
				case "200": return "ExtraLight";
				case "300": return "Light";
				case "400": return "Normal";
				case "500": return "Medium";
				case "600": return "SemiBold";
				case "700": return "Bold";
				case "800": return "ExtraBold";
				case "900": return "Heavy";
				case "1000": return "Bolder";
				default: return ParseFontWeight(fontWeight);
			}
		}

		/// <summary>
		/// Parses fontweight property valid values.
		/// </summary>
		/// <param name="fontWeight">string value</param>
		/// <returns>FontWeight enum</returns>
		private string ParseFontWeight(string fontWeight)
		{
			FontWeight result;
			// Enum.TryParse also accepts numeric strings, so a number that is not one of the
			// listed steps but is a defined enum value would parse here as that value.
			if (System.Enum.TryParse(fontWeight, true, out result))
				return result.ToString();

			throw new System.ComponentModel.InvalidEnumArgumentException(
				string.Format(GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources.eek,
				fontWeight, nameof(FontWeight)));
		}

		/// <summary>
		/// Gets or sets the value of format property.
		/// </summary>
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Format
		{
			get { return this._format; }
			set { this._format = value; }
		}

		/// <summary>
		/// Gets or sets the value of text-decoration property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(TextDecoration))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo TextDecoration
		{
			get { return this._textDecoration; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateEnum(typeof(TextDecoration));
				this._textDecoration = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of text-align property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(TextAlign))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo TextAlign
		{
			get { return this._textAlign; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateEnum(typeof(TextAlign));
				this._textAlign = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of vertical-align property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(VerticalAlign))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo VerticalAlign
		{
			get { return this._verticalAlign; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateEnum(typeof(VerticalAlign));
				this._verticalAlign = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of color property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(System.Drawing.Color))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Color
		{
			get { return this._color; }
			set { this._color = value; }
		}

		/// <summary>
		/// Gets or sets the value of padding-left property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(Length))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo PaddingLeft
		{
			get { return this._paddingLeft; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateLength(MinPadding, MaxPadding);
				this._paddingLeft = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of padding-right property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(Length))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo PaddingRight
		{
			get { return this._paddingRight; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateLength(MinPadding, MaxPadding);
				this._paddingRight = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of padding-top property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(Length))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo PaddingTop
		{
			get { return this._paddingTop; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateLength(MinPadding, MaxPadding);
				this._paddingTop = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of padding-bottom property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(Length))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo PaddingBottom
		{
			get { return this._paddingBottom; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateLength(MinPadding, MaxPadding);
				this._paddingBottom = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of line-height property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(Length))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LineHeight
		{
			get { return this._lineHeight; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateLength(MinLineHeight, MaxLineHeight);
				this._lineHeight = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of line-spacing property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(Length))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LineSpacing
		{
			get { return this._lineSpacing; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateLength();
				this._lineSpacing = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of character-spacing property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(Length))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo CharacterSpacing
		{
			get { return this._characterSpacing; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateLength();
				this._characterSpacing = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of text-justify property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(TextJustify))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo TextJustify
		{
			get { return this._textJustify; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateEnum(typeof(TextJustify));
				this._textJustify = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of direction property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(Direction))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Direction
		{
			get { return this._direction; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateEnum(typeof(Direction));
				this._direction = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of wrap-mode property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(WrapMode))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo WrapMode
		{
			get { return this._wrapMode; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateEnum(typeof(WrapMode));
				this._wrapMode = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of writing-mode property.
		/// </summary>
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo WritingMode
		{
			get { return this._writingMode; }
			set { this._writingMode = value; }
		}

		/// <summary>
		/// Gets or sets the value of upright-in-vertical-text property.
		/// </summary>
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo UprightInVerticalText
		{
			get { return this._uprightInVerticalText; }
			set { this._uprightInVerticalText = value; }
		}

		/// <summary>
		/// Gets or sets the value of language property.
		/// </summary>
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Language
		{
			get { return this._language; }
			set { this._language = value; }
		}

		/// <summary>
		/// Gets or sets the value of unicode-bidi property.
		/// </summary>
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo UnicodeBiDi
		{
			get { return this._unicodeBiDi; }
			set { this._unicodeBiDi = value; }
		}

		/// <summary>
		/// Gets or sets the value of calendar property.
		/// </summary>
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Calendar
		{
			get { return this._calendar; }
			set { this._calendar = value; }
		}

		/// <summary>
		/// Gets or sets the value of numeral-language property.
		/// </summary>
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo NumeralLanguage
		{
			get { return this._numeralLanguage; }
			set { this._numeralLanguage = value; }
		}

		/// <summary>
		/// Gets or sets the value of numeral-variant property.
		/// </summary>
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo NumeralVariant
		{
			get { return this._numeralVariant; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateInteger(1, 7);
				this._numeralVariant = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of background hatch type property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(BackgroundHatchTypes))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo BackgroundHatchType
		{
			get { return this._backgroundHatchType; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateEnum(typeof(BackgroundHatchTypes));
				this._backgroundHatchType = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of shadow offset property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(Length))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ShadowOffset
		{
			get { return this._shadowOffset; }
			set
			{
				if (!value.IsInheritedValue())
					value.ValidateLength();
				this._shadowOffset = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of HeadingLevel property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(int))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo HeadingLevel
		{
			get { return _headingLevel; }
			set
			{
				if (!value.IsInheritedValue())
					value.ValidateInteger(MinHeadingLevel, MaxHeadingLevel);
				_headingLevel = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of shrink-to-fit property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(bool))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ShrinkToFit
		{
			get { return _shrinkToFit; }
			set
			{
				if (!value.IsInheritedValue())
					value.ValidateBoolean();
				_shrinkToFit = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of min-condense-rate property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(int))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo MinCondenseRate
		{
			get { return _minCondenseRate; }
			set
			{
				if (!value.IsInheritedValue())
					// Range 10% to 100%, because textboxes cannot display text with a scale lower than 10%
					// The smallest value of FontSize is 1pt => 100% is 1pt, 10% is 0.1pt.
					// FontSize is reducible to the minimum=1pt. Although this leads to a rectangle smaller, but we can not go lower.
					value.ValidateInteger(10, 100);
				_minCondenseRate = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of angle property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(float))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Angle
		{
			get { return _angle; }
			set
			{
				if (!value.IsInheritedValue())
					value.ValidateDouble();
				_angle = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of numberingStyle property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(NumberingStyle))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo NumberingStyle
		{
			get { return _numberingStyle; }
			set
			{
				if (!value.IsInheritedValue())
					value.ValidateEnum(typeof(NumberingStyle));
				this._numberingStyle = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of max-level property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(int))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo MaxLevel
		{
			get { return _maxLevel; }
			set
			{
				if (!value.IsInheritedValue())
					value.ValidateInteger(MinMaxLevel, MaxMaxLevel);
				_maxLevel = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of label property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(string))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LabelExpression
		{
			get { return _labelExpression; }
			set { _labelExpression = value; }
		}

		/// <summary>
		/// Gets or sets the value of leading-char property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(string))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LeadingChar
		{
			get { return _leadingChar; }
			set { _leadingChar = value; }
		}

		/// <summary>
		/// Gets or sets the value of text-indent property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(Length))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo TextIndent
		{
			get { return _textIndent; }
			set
			{
				if (!value.IsInheritedValue()) // skip inherited value
					value.ValidateLength(MinTextIndent, MaxTextIndent);
				_textIndent = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of border property,
		/// e.g., default color, style and width.
		/// </summary>
		public Border Border
		{
			// The getter builds a new Border from the Default slots on each call. Changing the
			// returned object does not write back; to change the style, assign a whole Border.
			get { return new Border(BorderStyle.Default, BorderWidth.Default, BorderColor.Default); }
			set
			{
				// Assigning null clears all three Default slots to an empty string, not to
				// "Inherit". Merge then treats the cleared slots as set values and no longer takes
				// them from the external style.
				this.BorderWidth.Default = value != null ? value.Width : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
				this.BorderStyle.Default = value != null ? value.Style : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
				this.BorderColor.Default = value != null ? value.Color : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			}
		}

		/// <summary>
		/// Gets or sets the value of "border-top" property,
		/// e.g., default color, style and width.
		/// </summary>
		public Border TopBorder
		{
			get { return new Border(BorderStyle.Top, BorderWidth.Top, BorderColor.Top); }
			set
			{
				this.BorderWidth.Top = value != null ? value.Width : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
				this.BorderStyle.Top = value != null ? value.Style : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
				this.BorderColor.Top = value != null ? value.Color : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			}
		}

		/// <summary>
		/// Gets or sets the value of "border-bottom" property,
		/// e.g., default color, style and width.
		/// </summary>
		public Border BottomBorder
		{
			get { return new Border(BorderStyle.Bottom, BorderWidth.Bottom, BorderColor.Bottom); }
			set
			{
				this.BorderWidth.Bottom = value != null ? value.Width : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
				this.BorderStyle.Bottom = value != null ? value.Style : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
				this.BorderColor.Bottom = value != null ? value.Color : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			}
		}

		/// <summary>
		/// Gets or sets the value of "border-left" property,
		/// e.g., default color, style and width.
		/// </summary>
		public Border LeftBorder
		{
			get { return new Border(BorderStyle.Left, BorderWidth.Left, BorderColor.Left); }
			set
			{
				this.BorderWidth.Left = value != null ? value.Width : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
				this.BorderStyle.Left = value != null ? value.Style : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
				this.BorderColor.Left = value != null ? value.Color : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			}
		}

		/// <summary>
		/// Gets or sets the value of "border-right" property,
		/// e.g., default color, style and width.
		/// </summary>
		public Border RightBorder
		{
			get { return new Border(BorderStyle.Right, BorderWidth.Right, BorderColor.Right); }
			set
			{
				this.BorderWidth.Right = value != null ? value.Width : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
				this.BorderStyle.Right = value != null ? value.Style : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
				this.BorderColor.Right = value != null ? value.Color : GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString;
			}
		}

		/// <summary>
		/// Gets or sets the value of style-name property.
		/// </summary>
		[GrapeCity.ActiveReports.Rdl.ExpressionBaseType(typeof(string))]
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo StyleName
		{
			get { return _styleName; }
			set { _styleName = value; }
		}

		/// <summary>
		/// Returns every property to "Inherit", including the background image source, so that a
		/// later Merge takes each value from the external style. StyleName, the name and the parent
		/// are left unchanged.
		/// </summary>
		internal void ResetProperties()
		{
			this.BorderColor.Default = InheritedValue;
			this.BorderColor.Left = InheritedValue;
			this.BorderColor.Right = InheritedValue;
			this.BorderColor.Top = InheritedValue;
			this.BorderColor.Bottom = InheritedValue;

			this.BorderStyle.Default = InheritedValue;
			this.BorderStyle.Left = InheritedValue;
			this.BorderStyle.Right = InheritedValue;
			this.BorderStyle.Top = InheritedValue;
			this.BorderStyle.Bottom = InheritedValue;

			this.BorderWidth.Default = InheritedValue;
			this.BorderWidth.Left = InheritedValue;
			this.BorderWidth.Right = InheritedValue;
			this.BorderWidth.Top = InheritedValue;
			this.BorderWidth.Bottom = InheritedValue;

			this.BackgroundImage.Source = ImageSource.Inherited;
			this.BackgroundImage.Value = InheritedValue;
			this.BackgroundImage.MIMEType = InheritedValue;
			this.BackgroundImage.BackgroundRepeat = InheritedValue;

			BackgroundColor = InheritedValue;
			BackgroundGradientType = InheritedValue;
			BackgroundGradientEndColor = InheritedValue;
			BackgroundHatchType = InheritedValue;
			ShadowOffset = InheritedValue;
			FontFamily = InheritedValue;
			FontSize = InheritedValue;
			FontStyle = InheritedValue;
			FontWeight = InheritedValue;
			Format = InheritedValue;
			TextDecoration = InheritedValue;
			TextAlign = InheritedValue;
			VerticalAlign = InheritedValue;
			Color = InheritedValue;
			PaddingBottom = InheritedValue;
			PaddingLeft = InheritedValue;
			PaddingRight = InheritedValue;
			PaddingTop = InheritedValue;
			LineHeight = InheritedValue;
			HeadingLevel = InheritedValue;
			CharacterSpacing = InheritedValue;
			WrapMode = InheritedValue;
			TextJustify = InheritedValue;
			ShrinkToFit = InheritedValue;
			MinCondenseRate = InheritedValue;
			Angle = InheritedValue;
			Calendar = InheritedValue;
			Direction = InheritedValue;
			WritingMode = InheritedValue;
			UnicodeBiDi = InheritedValue;
			NumeralVariant = InheritedValue;
			NumeralLanguage = InheritedValue;
			Language = InheritedValue;
			NumberingStyle = InheritedValue;
			MaxLevel = InheritedValue;
			LabelExpression = InheritedValue;
			LeadingChar = InheritedValue;
			TextIndent = InheritedValue;
			LineSpacing = InheritedValue;
			UprightInVerticalText = InheritedValue;
		}

		/// <summary>
		/// Gets or sets the style's name.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set
			{
				// A name that is null, empty or only whitespace is rejected. The constructor
				// writes the field directly and bypasses this check.
				if (value == null || value.Trim() == string.Empty)
				{
					throw new System.ArgumentException("Style's name can't be empty");
				}
				_name = value;
			}
		}

		internal string ParentName
		{
			get { return _parentName; }
			set { _parentName = value; }
		}

		/// <summary>
		/// Gets or sets the parent style as <see cref="Style"/> instance.
		/// </summary>
		public Style ParentStyle
		{
			get { return _parent; }
			set { _parent = value; }
		}

		/// <summary>
		/// Gets the <see cref="StyleType"/> instance.
		/// </summary>
		public StyleType Type
		{
			get { return _type; }
			internal set { _type = value; }
		}

		/// <summary>
		/// Returns all expressions contained in the object.
		/// <seealso cref="GrapeCity.ActiveReports.Rdl.IExpressionCollection"/>
		/// </summary>
		/// <returns>Array of all expressions contained in the object.</returns>
		public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo[] GetExpressions()
		{
			// The order of this list matters only to callers that index into it. GetHashCode
			// depends on its contents. BackgroundImage.Source and the name fields are not
			// included.
			return new GrapeCity.Enterprise.Data.Expressions.ExpressionInfo[]
			{
				_backgroundColor,
				_backgroundGradientType,
				_backgroundGradientEndColor,
				_fontStyle,
				_fontFamily,
				_fontSize,
				_fontWeight,
				_format,
				_textDecoration,
				_textAlign,
				_verticalAlign,
				_color,
				_paddingLeft,
				_paddingRight,
				_paddingTop,
				_paddingBottom,
				_lineHeight,
				_direction,
				_wrapMode,
				_writingMode,
				_uprightInVerticalText,
				_language,
				_unicodeBiDi,
				_calendar,
				_numeralLanguage,
				_numeralVariant,
				_borderStyle.Default,
				_borderStyle.Left,
				_borderStyle.Right,
				_borderStyle.Top,
				_borderStyle.Bottom,
				_borderColor.Default,
				_borderColor.Left,
				_borderColor.Right,
				_borderColor.Top,
				_borderColor.Bottom,
				_borderWidth.Default,
				_borderWidth.Left,
				_borderWidth.Right,
				_borderWidth.Top,
				_borderWidth.Bottom,
				_backgroundImage.Value,
				_backgroundImage.MIMEType,
				_backgroundImage.BackgroundRepeat,
				_textJustify,
				_lineSpacing,
				_characterSpacing,
				_headingLevel,
				_shrinkToFit,
				_minCondenseRate,
				_angle,
				_numberingStyle,
				_maxLevel,
				_labelExpression,
				_leadingChar,
				_textIndent,
				_backgroundHatchType,
				_shadowOffset,
				_styleName
			};
		}

		#region IValidateable Members

		/// <summary>
		/// Raises an 'object is being validated' event.
		/// </summary>
		/// <param name="context">The object containing the context of validation.</param>
		/// <returns>List of validation errors.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			// Each expression is checked by ExpressionValidator, and then the border and
			// background-image objects add their own entries. The range checks done in the setters
			// are not repeated here.
			if (context == null)
			{
				throw new System.ArgumentNullException("context");
			}

			System.Collections.ArrayList list = new System.Collections.ArrayList();

			// BackgroundColor
			ExpressionValidator.ValidateUnnamedElement(BackgroundColor, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "BackgroundColor", BackgroundColor }, this);

			// BackgroundGradientType
			ExpressionValidator.ValidateUnnamedElement(this.BackgroundGradientType, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "BackgroundGradientType", this.BackgroundGradientType }, this);

			// BackgroundGradientEndColor
			ExpressionValidator.ValidateUnnamedElement(BackgroundGradientEndColor, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "BackgroundGradientEndColor", BackgroundGradientEndColor }, this);

			// FontStyle
			ExpressionValidator.ValidateUnnamedElement(this.FontStyle, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "FontStyle", this.FontStyle }, this);

			// FontFamily
			ExpressionValidator.ValidateUnnamedElement(FontFamily, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "FontFamily", FontFamily }, this);

			// FontSize
			ExpressionValidator.ValidateUnnamedElement(FontSize, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "FontSize", FontSize }, this);

			// FontWeight
			ExpressionValidator.ValidateUnnamedElement(this.FontWeight, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "FontWeight", this.FontWeight }, this);

			// Format
			ExpressionValidator.ValidateUnnamedElement(Format, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "Format", Format }, this);

			// TextDecoration
			ExpressionValidator.ValidateUnnamedElement(this.TextDecoration, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "TextDecoration", this.TextDecoration }, this);

			// TextAlign
			ExpressionValidator.ValidateUnnamedElement(this.TextAlign, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "TextAlign", this.TextAlign }, this);

			// VerticalAlign
			ExpressionValidator.ValidateUnnamedElement(this.VerticalAlign, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "VerticalAlign", this.VerticalAlign }, this);

			// Color
			ExpressionValidator.ValidateUnnamedElement(Color, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "Color", Color }, this);

			// PaddingLeft
			ExpressionValidator.ValidateUnnamedElement(PaddingLeft, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "PaddingLeft", PaddingLeft }, this);

			// PaddingRight
			ExpressionValidator.ValidateUnnamedElement(PaddingRight, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "PaddingRight", PaddingRight }, this);

			// PaddingTop
			ExpressionValidator.ValidateUnnamedElement(PaddingTop, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "PaddingTop", PaddingTop }, this);

			// PaddingBottom
			ExpressionValidator.ValidateUnnamedElement(PaddingBottom, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "PaddingBottom", PaddingBottom }, this);

			// LineHeight
			ExpressionValidator.ValidateUnnamedElement(LineHeight, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "LineHeight", LineHeight }, this);

			// Direction
			ExpressionValidator.ValidateUnnamedElement(this.Direction, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "Direction", this.Direction }, this);

			// WritingMode
			ExpressionValidator.ValidateUnnamedElement(this.WritingMode, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "WritingMode", this.WritingMode }, this);

			// UprightInVerticalText
			ExpressionValidator.ValidateUnnamedElement(UprightInVerticalText, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "UprightInVerticalText", UprightInVerticalText }, this);

			// Language
			ExpressionValidator.ValidateUnnamedElement(Language, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "Language", Language }, this);

			// UnicodeBiDi
			ExpressionValidator.ValidateUnnamedElement(this.UnicodeBiDi, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "UnicodeBiDi", this.UnicodeBiDi }, this);

			// Calendar
			ExpressionValidator.ValidateUnnamedElement(Calendar, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "Calendar", Calendar }, this);

			// NumeralLanguage
			ExpressionValidator.ValidateUnnamedElement(NumeralLanguage, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "NumeralLanguage", NumeralLanguage }, this);

			// NumeralVariant
			ExpressionValidator.ValidateUnnamedElement(NumeralVariant, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "NumeralVariant", NumeralVariant }, this);

			// TextJustify
			ExpressionValidator.ValidateUnnamedElement(this.TextJustify, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "TextJustify", this.TextJustify }, this);

			ExpressionValidator.ValidateUnnamedElement(HeadingLevel, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "HeadingLevel", HeadingLevel }, this);

			ExpressionValidator.ValidateUnnamedElement(ShrinkToFit, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "ShrinkToFit", ShrinkToFit }, this);

			ExpressionValidator.ValidateUnnamedElement(MinCondenseRate, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "MinCondenseRate", MinCondenseRate }, this);
			ExpressionValidator.ValidateUnnamedElement(Angle, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "Angle", Angle }, this);

			// NumberingStyle
			ExpressionValidator.ValidateUnnamedElement(this.NumberingStyle, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "NumberingStyle", this.NumberingStyle }, this);

			// MaxLevel
			ExpressionValidator.ValidateUnnamedElement(MaxLevel, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "MaxLevel", MaxLevel }, this);

			// LabelExpression
			ExpressionValidator.ValidateUnnamedElement(LabelExpression, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "Label", LabelExpression }, this);

			// LeadingChar
			ExpressionValidator.ValidateUnnamedElement(LeadingChar, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "LeadingChar", LeadingChar }, this);

			// TextIndent
			ExpressionValidator.ValidateUnnamedElement(TextIndent, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "TextIndent", TextIndent }, this);
			ExpressionValidator.ValidateUnnamedElement(LineSpacing, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "LineSpacing", LineSpacing }, this);
			ExpressionValidator.ValidateUnnamedElement(CharacterSpacing, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "CharacterSpacing", CharacterSpacing }, this);
			ExpressionValidator.ValidateUnnamedElement(BackgroundHatchType, list, context, "InvalidUnnamedElementExpression", new object[] { "Style", "BackgroundHatchType", BackgroundHatchType }, this);

			list.AddRange(this.BorderColor.Validate(context));
			list.AddRange(this.BorderStyle.Validate(context));
			list.AddRange(this.BorderWidth.Validate(context));
			list.AddRange(this.BackgroundImage.Validate(context));

			return (ValidationEntry[])list.ToArray(typeof(ValidationEntry));
		}

		#endregion

		/// <summary>
		/// Generates hash code for this instance.
		/// <para>INTERNAL: Use only for testing purposes.</para>
		/// </summary>
		/// <returns>Hash code value.</returns>
		public override int GetHashCode()
		{
			// XOR starting from the type's hash. Null expressions are skipped, and two equal
			// expressions in different slots cancel each other out.
			return this.GetExpressions().Where(expression => expression != null).Aggregate(GetType().GetHashCode(), (current, expression) => current ^ expression.GetHashCode());
		}

		/// <summary>
		/// Determines whether the specified object is equal this instance.
		/// <para>INTERNAL: Use only for testing purposes.</para>
		/// </summary>
		/// <param name="obj">The object to evaluate.</param>
		/// <returns>True if the objects are equal; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			var other = obj as Style;
			if (other != null)
			{
				// Values are compared with the == operator of ExpressionInfo. The parent style is
				// compared by reference, so two styles that are equal field by field but hold
				// different parent instances are not equal.
				if (this._backgroundColor == other.BackgroundColor)
					if (this._backgroundGradientType == other.BackgroundGradientType)
						if (this._backgroundGradientEndColor == other.BackgroundGradientEndColor)
							if (this._fontStyle == other.FontStyle)
								if (this._fontFamily == other.FontFamily)
									if (this._fontSize == other.FontSize)
										if (this._fontWeight == other.FontWeight)
											if (this._format == other.Format)
												if (this._textDecoration == other.TextDecoration)
													if (this._textAlign == other.TextAlign)
														if (this._verticalAlign == other.VerticalAlign)
															if (this._paddingLeft == other.PaddingLeft)
																if (this._paddingRight == other.PaddingRight)
																	if (this._paddingTop == other.PaddingTop)
																		if (this._paddingBottom == other.PaddingBottom)
																			if (this._lineHeight == other.LineHeight)
																				if (this._direction == other.Direction)
																					if (this._writingMode == other.WritingMode)
																						if (this._uprightInVerticalText == other.UprightInVerticalText)
																							if (this._language == other.Language)
																								if (this._unicodeBiDi == other.UnicodeBiDi)
																									if (this._calendar == other.Calendar)
																										if (this._numeralLanguage == other.NumeralLanguage)
																											if (this._numeralVariant == other.NumeralVariant)
																												if (this._borderStyle.Default == other.BorderStyle.Default)
																													if (this._borderStyle.Left == other.BorderStyle.Left)
																														if (this._borderStyle.Right == other.BorderStyle.Right)
																															if (this._borderStyle.Top == other.BorderStyle.Top)
																																if (this._borderStyle.Bottom == other.BorderStyle.Bottom)
																																	if (this._borderColor.Default == other.BorderColor.Default)
																																		if (this._borderColor.Left == other.BorderColor.Left)
																																			if (this._borderColor.Right == other.BorderColor.Right)
																																				if (this._borderColor.Top == other.BorderColor.Top)
																																					if (this._borderColor.Bottom == other.BorderColor.Bottom)
																																						if (this._borderWidth.Default == other.BorderWidth.Default)
																																							if (this._borderWidth.Left == other.BorderWidth.Left)
																																								if (this._borderWidth.Right == other.BorderWidth.Right)
																																									if (this._borderWidth.Top == other.BorderWidth.Top)
																																										if (this._borderWidth.Bottom == other.BorderWidth.Bottom)
																																											if (this._backgroundImage.Value == other.BackgroundImage.Value)
																																												if (this._backgroundImage.MIMEType == other.BackgroundImage.MIMEType)
																																													if (this._backgroundImage.BackgroundRepeat == other.BackgroundImage.BackgroundRepeat)
																																														if (this._textJustify == other.TextJustify)
																																															if (this._lineSpacing == other.LineSpacing)
																																																if (this._characterSpacing == other.CharacterSpacing)
																																																	if (this._headingLevel == other.HeadingLevel)
																																																		if (this._shrinkToFit == other.ShrinkToFit)
																																																			if (this._minCondenseRate == other._minCondenseRate)
																																																				if (this._angle == other.Angle)
																																																					if (this._numberingStyle == other.NumberingStyle)
																																																						if (this._maxLevel == other.MaxLevel)
																																																							if (this._labelExpression == other.LabelExpression)
																																																								if (this._leadingChar == other.LeadingChar)
																																																									if (this._textIndent == other.TextIndent)
																																																										if (this._backgroundHatchType == other.BackgroundHatchType)
																																																											if (this._shadowOffset == other.ShadowOffset)
																																																												if (this._color == other.Color)
																																																													if (this._wrapMode == other.WrapMode)
																																																														if (this._styleName == other.StyleName)
																																																															if (this._name == other.Name)
																																																																if (this._parent == other.ParentStyle)
																																																																	if (this._parentName == other.ParentName)
																																																																		if (this._type == other.Type)
																																																																			return true;
			}
			return false;
		}

		/// <summary>
		/// Merges the values of two style objects.
		/// </summary>
		/// <param name="local">First style containing modified values by an ActiveReports template.</param>
		/// <param name="external">Second style containing original values.</param>
		/// <returns>Merge result style with the local value modified if any or the external value.</returns>
		public static Style Merge(Style local, Style external)
		{
			if (local == null)
			{
				throw new System.ArgumentNullException(nameof(local));
			}

			if (external == null)
			{
				// With no external style, inherited local values fall back to the defaults of
				// DefaultStyle. Those defaults use a non-line border style, so a line style merged
				// this way gets "None" rather than "Solid" unless it sets a border style itself.
				external = DefaultStyle;
			}

			System.Func<System.Func<Style, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo> mergeValue =
				(getter) =>
				{
					var localValue = getter(local);
					// A local value counts as set unless it is the "Inherit" marker, so an empty
					// string on the local side wins and hides the external value. Because the
					// result is assigned through the public setters, every taken value is
					// validated again, and a constant font weight such as "700" is rewritten to
					// its enum name on the way in.
					return localValue.IsInheritedValue() ? getter(external) : localValue;
				};

			// Each border and background-image object is filled in place through a nested
			// initializer, because those properties are get-only and expose objects the new style
			// owns. Name, parent, type and style name are not carried over, so the merged style
			// keeps the defaults the parameterless constructor gives it.
			return new Style
			{
				// background properties
				BackgroundColor = mergeValue(s => s.BackgroundColor),
				BackgroundGradientType = mergeValue(s => s.BackgroundGradientType),
				BackgroundGradientEndColor = mergeValue(s => s.BackgroundGradientEndColor),
				BackgroundHatchType = mergeValue(s => s.BackgroundHatchType),

				// justification properties
				ShadowOffset = mergeValue(s => s.ShadowOffset),
				FontStyle = mergeValue(s => s.FontStyle),
				FontFamily = mergeValue(s => s.FontFamily),
				FontSize = mergeValue(s => s.FontSize),
				FontWeight = mergeValue(s => s.FontWeight),
				Format = mergeValue(s => s.Format),
				TextDecoration = mergeValue(s => s.TextDecoration),
				TextAlign = mergeValue(s => s.TextAlign),
				VerticalAlign = mergeValue(s => s.VerticalAlign),
				Color = mergeValue(s => s.Color),
				PaddingLeft = mergeValue(s => s.PaddingLeft),
				PaddingTop = mergeValue(s => s.PaddingTop),
				PaddingRight = mergeValue(s => s.PaddingRight),
				PaddingBottom = mergeValue(s => s.PaddingBottom),
				Direction = mergeValue(s => s.Direction),
				WrapMode = mergeValue(s => s.WrapMode),
				WritingMode = mergeValue(s => s.WritingMode),
				UprightInVerticalText = mergeValue(s => s.UprightInVerticalText),
				Language = mergeValue(s => s.Language),
				UnicodeBiDi = mergeValue(s => s.UnicodeBiDi),
				Calendar = mergeValue(s => s.Calendar),
				NumeralLanguage = mergeValue(s => s.NumeralLanguage),
				NumeralVariant = mergeValue(s => s.NumeralVariant),
				LineSpacing = mergeValue(s => s.LineSpacing),
				CharacterSpacing = mergeValue(s => s.CharacterSpacing),
				TextJustify = mergeValue(s => s.TextJustify),
				LineHeight = mergeValue(s => s.LineHeight),
				HeadingLevel = mergeValue(s => s.HeadingLevel),
				ShrinkToFit = mergeValue(s => s.ShrinkToFit),
				MinCondenseRate = mergeValue(s => s.MinCondenseRate),
				Angle = mergeValue(s => s.Angle),
				NumberingStyle = mergeValue(s => s.NumberingStyle),
				MaxLevel = mergeValue(s => s.MaxLevel),
				LabelExpression = mergeValue(s => s.LabelExpression),
				LeadingChar = mergeValue(s => s.LeadingChar),
				TextIndent = mergeValue(s => s.TextIndent),
				BorderColor =
				{
					Default = mergeValue(s => s.BorderColor.Default),
					Left = mergeValue(s => s.BorderColor.Left),
					Right = mergeValue(s => s.BorderColor.Right),
					Top = mergeValue(s => s.BorderColor.Top),
					Bottom = mergeValue(s => s.BorderColor.Bottom)
				},
				BorderStyle =
				{
					Default = mergeValue(s => s.BorderStyle.Default),
					Left = mergeValue(s => s.BorderStyle.Left),
					Right = mergeValue(s => s.BorderStyle.Right),
					Top = mergeValue(s => s.BorderStyle.Top),
					Bottom = mergeValue(s => s.BorderStyle.Bottom)
				},
				BorderWidth =
				{
					Default = mergeValue(s => s.BorderWidth.Default),
					Left = mergeValue(s => s.BorderWidth.Left),
					Right = mergeValue(s => s.BorderWidth.Right),
					Top = mergeValue(s => s.BorderWidth.Top),
					Bottom = mergeValue(s => s.BorderWidth.Bottom)
				},
				BackgroundImage =
				{
					Value = mergeValue(s => s.BackgroundImage.Value),
					MIMEType = mergeValue(s => s.BackgroundImage.MIMEType),
					BackgroundRepeat = mergeValue(s => s.BackgroundImage.BackgroundRepeat),
					Source = local.BackgroundImage.Source == ImageSource.Inherited
						? external.BackgroundImage.Source
						: local.BackgroundImage.Source
				}
			};
		}
	}
}
