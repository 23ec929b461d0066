using System;
using System.Drawing;
using System.Linq;
using System.Collections;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
	/// <summary>
	/// Defines Rdl Style.
	/// </summary>
	[Serializable]
	public sealed class Style : IExpressionSource, IValidateable, ICloneable
	{
		/// <summary>
		/// Gets the default value of the Style.FontFamily property.
		/// </summary>
		public const string FontFamilyDefault = "Arial";

		/// <summary>
		/// Gets the default value of the Style.FontStyle property.
		/// </summary>
		public const string FontStyleDefault = "Normal";

		/// <summary>
		/// Gets the default value of the Style.FontSize property.
		/// </summary>
		public const string FontSizeDefault = "10pt";

		/// <summary>
		/// Gets the default value of the Style.FontWeight property.
		/// </summary>
		public const string FontWeightDefault = "Normal";

		/// <summary>
		/// Gets the default value of the Style.TextAlign property.
		/// </summary>
		public const string TextAlignDefault = "General";

		/// <summary>
		/// Gets the default value of the Style.TextDecoration property.
		/// </summary>
		public const string TextDecorationDefault = "None";

		/// <summary>
		/// Gets the default value of the Style.ShadowOffset property.
		/// </summary>
		public const string ShadowOffsetDefault = "0pt";

		/// <summary>
		/// Gets the default value of the Style.Direction property.
		/// </summary>
		public const string DirectionDefault = "LTR";

		/// <summary>
		/// Gets the default value of the Style.Color property.
		/// </summary>
		public const string ColorDefault = "Black";

		/// <summary>
		/// Gets the default value of the Style.VerticalAlign property.
		/// </summary>
		public const string VerticalAlignDefault = "Top";

		/// <summary>
		/// Gets the default value of the Style.BackgroundGradientType property.
		/// </summary>
		public const string BackgroundGradientTypeDefault = "None";

		/// <summary>
		/// Gets the default value of the Style.BackgroundGradientEndColor property.
		/// </summary>
		public const string BackgroundGradientEndColorDefault = "";

		/// <summary>
		/// Gets the default value of the Style.BackgroundColor property.
		/// </summary>
		public const string BackgroundColorDefault = "";

		/// <summary>
		/// Gets the default value of the Style.BorderColor property.
		/// </summary>
		public const string BorderColorDefault = "Black";

		/// <summary>
		/// Gets the default value of the Style.WritingMode property.
		/// </summary>
		public const string WritingModeDefault = "lr-tb";

		/// <summary>
		/// Gets the default value of the Style.BorderStyle property.
		/// </summary>
		public const string BorderStyleDefault = "None";

		/// <summary>
		/// Gets the default value of the Style.BorderStyle property for lines.
		/// </summary>
		public const string LineBorderStyleDefault = "Solid";

		/// <summary>
		/// Gets the default value of the Style.BorderWidth property.
		/// </summary>
		public const string BorderWidthDefault = "1pt";

		/// <summary>
		/// Gets the default value of the Style.HeadingLevel property.
		/// </summary>
		public const string HeadingLevelDefault = "0";

		/// <summary>
		/// Gets the default value of the Style.ShrinkToFit property.
		/// </summary>
		public const string ShrinkToFitDefault = "False";

		/// <summary>
		/// Gets the default value of the Style.MinCondenseRate property.
		/// </summary>
		public const string MinCondenseRateDefault = "100";

		/// <summary>
		/// Gets the default value of the Style.Angle property.
		/// </summary>
		public const string AngleDefault = "0";

		/// <summary>
		/// Gets the default value of the Style.NumberingStyle property.
		/// </summary>
		public const string NumberingStyleDefault = "None";

		/// <summary>
		/// Gets the default value of the Style.MaxLevel property.
		/// </summary>
		public const string MaxLevelDefault = "0";

		/// <summary>
		/// Gets the default value of the Style.LabelExpression property.
		/// </summary>
		public const string LabelExpressionDefault = "=DocumentMap.Label & Chr(9) & DocumentMap.PageNumber";

		/// <summary>
		/// Gets the default value of the Style.LeadingChar property.
		/// </summary>
		public const string LeadingCharDefault = "";

		/// <summary>
		/// Gets the default value of the Style.TextIndent property.
		/// </summary>
		public const string TextIndentDefault = "0.5in";

		/// <summary>
		/// Gets the default value of the Style.WrapMode property.
		/// </summary>
		public const string WrapModeDefault = "WordWrap";

		/// <summary>
		/// Gets the default value of the Style.CharacterSpacing property.
		/// </summary>
		public const string CharacterSpacingDefault = "0in";

		/// <summary>
		/// Gets the default value of the Style.TextJustify property.
		/// </summary>
		public const string TextJustifyDefault = "Auto";

		/// <summary>
		/// Gets the default value of the Style.UprightInVerticalText property.
		/// </summary>
		public const string UprightInVerticalTextDefault = "None";

		/// <summary>
		/// Gets the value of inherited values
		/// </summary>
		public const string InheritedValue = "Inherit";

		private Style _parent;
		private StyleType _type;

		private BorderColor _borderColor = new BorderColor();
		private BorderStyle _borderStyle = new BorderStyle();
		private BorderWidth _borderWidth = new BorderWidth();
		private BackgroundImage _backgroundImage = new BackgroundImage();
		/// <summary>
		/// A string assigned to an ExpressionInfo field converts to an expression, so every style
		/// property starts as "Inherit". Setters accept that value without validation.
		/// </summary>
		private ExpressionInfo _backgroundColor = InheritedValue;
		private ExpressionInfo _backgroundGradientType = InheritedValue;
		private ExpressionInfo _backgroundGradientEndColor = InheritedValue;
		private ExpressionInfo _backgroundHatchType = InheritedValue;
		private ExpressionInfo _shadowOffset = InheritedValue;
		private ExpressionInfo _fontStyle = InheritedValue;
		private ExpressionInfo _fontFamily = InheritedValue;
		private ExpressionInfo _fontSize = InheritedValue;
		private ExpressionInfo _fontWeight = InheritedValue;
		private ExpressionInfo _format = InheritedValue;
		private ExpressionInfo _textDecoration = InheritedValue;
		private ExpressionInfo _textAlign = InheritedValue;
		private ExpressionInfo _verticalAlign = InheritedValue;
		private ExpressionInfo _color = InheritedValue;
		private ExpressionInfo _paddingLeft = InheritedValue;
		private ExpressionInfo _paddingRight = InheritedValue;
		private ExpressionInfo _paddingTop = InheritedValue;
		private ExpressionInfo _paddingBottom = InheritedValue;
		private ExpressionInfo _lineHeight = InheritedValue;
		private ExpressionInfo _direction = InheritedValue;
		private ExpressionInfo _wrapMode = InheritedValue;
		private ExpressionInfo _writingMode = InheritedValue;
		private ExpressionInfo _language = InheritedValue;
		private ExpressionInfo _unicodeBiDi = InheritedValue;
		private ExpressionInfo _calendar = InheritedValue;
		private ExpressionInfo _numeralLanguage = InheritedValue;
		private ExpressionInfo _numeralVariant = InheritedValue;

		private ExpressionInfo _lineSpacing = InheritedValue;
		private ExpressionInfo _characterSpacing = InheritedValue;
		private ExpressionInfo _textJustify = InheritedValue;
		private ExpressionInfo _headingLevel = InheritedValue;
		private ExpressionInfo _shrinkToFit = InheritedValue;
		private ExpressionInfo _minCondenseRate = InheritedValue;
		private ExpressionInfo _angle = InheritedValue;
		private ExpressionInfo _numberingStyle = InheritedValue;
		private ExpressionInfo _maxLevel = InheritedValue;
		private ExpressionInfo _labelExpression = InheritedValue;
		private ExpressionInfo _leadingChar = InheritedValue;
		private ExpressionInfo _textIndent = InheritedValue;

		/// <summary>
		/// StyleName starts as an empty expression, not as "Inherit".
		/// </summary>
		private ExpressionInfo _styleName = ExpressionInfo.EmptyString;
		private ExpressionInfo _uprightInVerticalText = InheritedValue;

		private string _name = string.Empty;
		private string _parentName = string.Empty;

		private static readonly Length MinFontSize = new Length("1pt");
		private static readonly Length MaxFontSize = new Length("200pt");
		private static readonly Length MinPadding = new Length("0pt");
		private static readonly Length MaxPadding = new Length("1000pt");
		private static readonly Length MinLineHeight = new Length("1pt");
		private static readonly Length MaxLineHeight = new Length("1000pt");
		/// <summary>
		/// Gets the minimum rext intendation value
		/// </summary>
		public static readonly Length MinTextIndent = new Length("0.1in");
		private static readonly Length MaxTextIndent = new Length("10in");

		/// <summary>
		/// Gets the default style.
		/// </summary>
		public static readonly Style DefaultStyle = CreateDefaultStyle(false);

		private const int MinHeadingLevel = 0;
		private const int MaxHeadingLevel = int.MaxValue;

		private const int MinMaxLevel = 0;
		private const int MaxMaxLevel = int.MaxValue;

		/// <summary>
		/// Initializes a new instance of the Style class.
		/// </summary>
		public Style()
		{
		}

		/// <summary>
		/// Initializes a new instance of the Style class.
		/// </summary>
		/// <param name="name">The name of the style.</param>
		/// <param name="parent">The parent Style.</param>
		/// <param name="type">The type of controls this style belongs to.</param>
		/// <param name="isLineStyle">Specifies the value indicating whether the style is applied for lines.</param>
		public Style(string name, Style parent, StyleType type, bool isLineStyle = false) : this()
		{
			_name = name;
			_parent = parent;
			_type = type;
		}

		/// <summary>
		/// Creates default styles
		/// </summary>
		/// <param name="isLineStyle">Line style flag</param>
		/// <returns>A new Style</returns>
		public static Style CreateDefaultStyle(bool isLineStyle = false)
		{
			// The defaults give concrete values in place of "Inherit". Padding reuses
			// ShadowOffsetDefault ("0pt"), and LineHeight reuses BorderWidthDefault ("1pt"). Every
			// value passes through a setter and must satisfy its validation.
			var style = new Style
			{
				BackgroundColor = ExpressionInfo.EmptyString,
				BackgroundGradientType = ExpressionInfo.Parse(BackgroundGradientTypeDefault),
				BackgroundGradientEndColor = ExpressionInfo.EmptyString,
				BackgroundHatchType = ExpressionInfo.Parse(BackgroundHatchTypes.Default.ToString()),
				ShadowOffset = ExpressionInfo.Parse(ShadowOffsetDefault),
				FontStyle = ExpressionInfo.Parse(FontStyleDefault),
				FontFamily = ExpressionInfo.Parse(FontFamilyDefault),
				FontSize = ExpressionInfo.Parse(FontSizeDefault),
				FontWeight = ExpressionInfo.Parse(FontWeightDefault),
				Format = ExpressionInfo.EmptyString,
				TextDecoration = ExpressionInfo.Parse(TextDecorationDefault),
				TextAlign = ExpressionInfo.Parse(TextAlignDefault),
				VerticalAlign = ExpressionInfo.Parse(VerticalAlignDefault),
				Color = ExpressionInfo.Parse(ColorDefault),
				PaddingLeft = ExpressionInfo.Parse(ShadowOffsetDefault),
				PaddingTop = ExpressionInfo.Parse(ShadowOffsetDefault),
				PaddingRight = ExpressionInfo.Parse(ShadowOffsetDefault),
				PaddingBottom = ExpressionInfo.Parse(ShadowOffsetDefault),
				Direction = ExpressionInfo.Parse(DirectionDefault),
				WrapMode = ExpressionInfo.Parse(WrapModeDefault),
				WritingMode = ExpressionInfo.Parse(WritingModeDefault),
				Language = ExpressionInfo.EmptyString,
				UnicodeBiDi = ExpressionInfo.Parse("Normal"),
				Calendar = ExpressionInfo.Parse("Gregorian"),
				NumeralLanguage = ExpressionInfo.EmptyString,
				NumeralVariant = ExpressionInfo.Parse("1", ExpressionResultType.Integer),
				LineSpacing = ExpressionInfo.EmptyString,
				CharacterSpacing = ExpressionInfo.EmptyString,
				TextJustify = ExpressionInfo.Parse(TextJustifyDefault),
				LineHeight = ExpressionInfo.Parse(BorderWidthDefault),
				HeadingLevel = ExpressionInfo.Parse(HeadingLevelDefault),
				ShrinkToFit = ExpressionInfo.Parse(ShrinkToFitDefault),
				MinCondenseRate = ExpressionInfo.Parse(MinCondenseRateDefault, ExpressionResultType.Integer),
				Angle = ExpressionInfo.Parse(AngleDefault),
				NumberingStyle = ExpressionInfo.Parse(PageReportModel.NumberingStyle.None.ToString()),
				MaxLevel = ExpressionInfo.Parse(MaxLevelDefault),
				LabelExpression = ExpressionInfo.Parse(LabelExpressionDefault),
				LeadingChar = ExpressionInfo.Parse(LeadingCharDefault),
				TextIndent = ExpressionInfo.Parse(TextIndentDefault),
				UprightInVerticalText = ExpressionInfo.Parse(PageReportModel.UprightInVerticalText.None.ToString()),
				BackgroundImage =
				{
					Source = ImageSource.External,
					Value = ExpressionInfo.EmptyString,
					MIMEType = ExpressionInfo.EmptyString,
					BackgroundRepeat = ExpressionInfo.Parse(BackgroundRepeat.Repeat.ToString())
				},
				BorderColor =
				{
					Default = ExpressionInfo.Parse(BorderColorDefault),
					Left = ExpressionInfo.EmptyString,
					Right = ExpressionInfo.EmptyString,
					Top = ExpressionInfo.EmptyString,
					Bottom = ExpressionInfo.EmptyString
				},
				BorderStyle =
				{
					Default = isLineStyle ? ExpressionInfo.Parse(LineBorderStyleDefault) : ExpressionInfo.Parse(BorderStyleDefault),
					Left = ExpressionInfo.EmptyString,
					Right = ExpressionInfo.EmptyString,
					Top = ExpressionInfo.EmptyString,
					Bottom = ExpressionInfo.EmptyString
				},
				BorderWidth =
				{
					Default = ExpressionInfo.Parse(BorderWidthDefault),
					Left = ExpressionInfo.EmptyString,
					Right = ExpressionInfo.EmptyString,
					Top = ExpressionInfo.EmptyString,
					Bottom = ExpressionInfo.EmptyString,
				},
			};
			return style;
		}

		/// <summary>
		/// The explicit interface member returns the typed Clone result as object.
		/// </summary>
		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Clone this StyleDefinition
		/// </summary>
		public Style Clone()
		{
			// The new style receives the same ExpressionInfo instances and the same parent
			// reference. The four composite objects (border colour, style, width and background
			// image) are cloned through ICloneable, so editing them on the copy does not touch
			// this style. Field initializers are bypassed here, and the validating setters do not
			// run.
			return new Style()
			{
				_backgroundColor = _backgroundColor,
				_backgroundGradientType = _backgroundGradientType,
				_backgroundGradientEndColor = _backgroundGradientEndColor,
				_backgroundHatchType = _backgroundHatchType,
				_shadowOffset = _shadowOffset,
				_fontStyle = _fontStyle,
				_fontFamily = _fontFamily,
				_fontSize = _fontSize,
				_fontWeight = _fontWeight,
				_format = _format,
				_textDecoration = _textDecoration,
				_textAlign = _textAlign,
				_verticalAlign = _verticalAlign,
				_color = _color,
				_paddingLeft = _paddingLeft,
				_paddingRight = _paddingRight,
				_paddingTop = _paddingTop,
				_paddingBottom = _paddingBottom,
				_lineHeight = _lineHeight,
				_direction = _direction,
				_wrapMode = _wrapMode,
				_writingMode = _writingMode,
				_uprightInVerticalText = _uprightInVerticalText,
				_language = _language,
				_unicodeBiDi = _unicodeBiDi,
				_calendar = _calendar,
				_numeralLanguage = _numeralLanguage,
				_numeralVariant = _numeralVariant,

				_lineSpacing = _lineSpacing,
				_characterSpacing = _characterSpacing,
				_textJustify = _textJustify,
				_headingLevel = _headingLevel,
				_shrinkToFit = _shrinkToFit,
				_minCondenseRate = _minCondenseRate,
				_angle = _angle,
				_numberingStyle = _numberingStyle,
				_maxLevel = _maxLevel,
				_labelExpression = _labelExpression,
				_leadingChar = _leadingChar,
				_textIndent = _textIndent,
				_styleName = _styleName,

				_name = _name,
				_parent = _parent,
				_parentName = _parentName,
				_type = _type,

				_borderColor = (BorderColor)((ICloneable)_borderColor).Clone(),
				_borderStyle = (BorderStyle)((ICloneable)_borderStyle).Clone(),
				_borderWidth = (BorderWidth)((ICloneable)_borderWidth).Clone(),
				_backgroundImage = (BackgroundImage)((ICloneable)_backgroundImage).Clone()
			};
		}

		/// <summary>
		/// Gets a StyleBorderColor instance, specifying the <see cref="Style.Border"/> value.
		/// </summary>
		public BorderColor BorderColor => _borderColor;

		/// <summary>
		/// Gets a StyleBorderStyle instance, specifying the <see cref="Style.BorderStyle"/> values.
		/// </summary>
		public BorderStyle BorderStyle => _borderStyle;
		/// <summary>
		/// Gets a StyleBorderWidth instance, specifying the <see cref="Style.BorderWidth"/> values.
		/// </summary>
		public BorderWidth BorderWidth => _borderWidth;

		/// <summary>
		/// Gets or sets the BackgroundColor Style property.
		/// </summary>
		[ExpressionBaseType(typeof(Color))]
		public ExpressionInfo BackgroundColor
		{
			get { return _backgroundColor; }
			set { _backgroundColor = value; }
		}

		/// <summary>
		/// Gets or sets the BackgroundGradientType Style property.
		/// </summary>
		[ExpressionBaseType(typeof(BackgroundGradientType))]
		public ExpressionInfo BackgroundGradientType
		{
			get
			{
				return _backgroundGradientType;
			}
			set
			{
				// "Inherit" bypasses enum validation. Any other value must name a
				// BackgroundGradientType member.
				if (!value.IsInheritedValue())
				{
					value.ValidateEnum(typeof(BackgroundGradientType));
				}

				_backgroundGradientType = value;
			}
		}

		/// <summary>
		/// Gets or sets the BackgroundGradientEndColor Style property.
		/// </summary>
		[ExpressionBaseType(typeof(Color))]
		public ExpressionInfo BackgroundGradientEndColor
		{
			get { return _backgroundGradientEndColor; }
			set { _backgroundGradientEndColor = value; }
		}

		/// <summary>
		/// Gets BackgroundImage
		/// </summary>
		public BackgroundImage BackgroundImage => _backgroundImage;

		/// <summary>
		/// Gets or sets the FontStyle Style property.
		/// </summary>
		[ExpressionBaseType(typeof(FontStyle))]
		public ExpressionInfo FontStyle
		{
			get
			{
				return _fontStyle;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					value.ValidateEnum(typeof(GrapeCity.ActiveReports.Drawing.FontStyle));
				}

				_fontStyle = value;
			}
		}

		/// <summary>
		/// Gets or sets the FontFamily Style property.
		/// </summary>
		public ExpressionInfo FontFamily
		{
			get
			{
				return _fontFamily;
			}
			set
			{
				_fontFamily = value;
			}
		}

		/// <summary>
		/// Gets or sets the FontSize Style property.
		/// </summary>
		[ExpressionBaseType(typeof(Length))]
		public ExpressionInfo FontSize
		{
			get
			{
				return _fontSize;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					// A FontSize constant must lie between 1pt and 200pt. "Inherit" skips the
					// check.
					value.ValidateLength(MinFontSize, MaxFontSize);
				}

				_fontSize = value;
			}
		}

		/// <summary>
		/// Gets or sets the FontWeight Style property.
		/// </summary>
		[ExpressionBaseType(typeof(FontWeight))]
		public ExpressionInfo FontWeight
		{
			get
			{
				return _fontWeight;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					// Only constant expressions are normalized. For example, "700" becomes "Bold"
					// before the enum check. Non-constant expressions go straight to ValidateEnum.
					if (value.IsConstant)
					{
						value = ExpressionInfo.FromString(ConvertToFontWeight((string)value));
					}

					value.ValidateEnum(typeof(FontWeight));
				}

				_fontWeight = value;
			}
		}

		/// <summary>
		/// Converts RDL FontWeight expression into RPL one
		/// </summary>
		/// <param name="fontWeight">RDL font weight</param>
		/// <returns>RPL font weight</returns>
		private string ConvertToFontWeight(string fontWeight)
		{
			// Numeric weights map only at exact hundreds from 0 to 1000. Any other text, including
			// "650", goes to ParseFontWeight.
			switch (fontWeight)
			{
				case "0":
					return "Lighter";
				case "100":
					return "Thin";
				case "200":
					return "ExtraLight";
				case "300":
					return "Light";
				case "400":
					return "Normal";
				case "500":
					return "Medium";
				case "600":
					return "SemiBold";
				case "700":
					return "Bold";
				case "800":
					return "ExtraBold";
				case "900":
					return "Heavy";
				case "1000":
					return "Bolder";
				default:
					return ParseFontWeight(fontWeight);
			}
		}

		/// <summary>
		/// Parses RDL font weight as specified in specification
		/// </summary>
		/// <param name="fontWeight">RDL font weight</param>
		/// <returns>RPL font weight</returns>
		private string ParseFontWeight(string fontWeight)
		{
			// The parse ignores case, so "bold" is returned as "Bold". Text that is not a
			// FontWeight name throws InvalidEnumArgumentException, so the setter fails before the
			// field changes.
			if (Enum.TryParse(fontWeight, true, out FontWeight parsedFontWeight))
				return parsedFontWeight.ToString();

			throw new System.ComponentModel.InvalidEnumArgumentException(string.Format(AssemblyResources.Resources.ES0013, fontWeight, nameof(FontWeight)));
		}

		/// <summary>
		/// Gets or sets the Format Style property.
		/// </summary>
		public ExpressionInfo Format
		{
			get
			{
				return _format;
			}
			set
			{
				_format = value;
			}
		}

		/// <summary>
		/// Gets or sets the TextDecoration Style property.
		/// </summary>
		[ExpressionBaseType(typeof(TextDecoration))]
		public ExpressionInfo TextDecoration
		{
			get
			{
				return _textDecoration;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					value.ValidateEnum(typeof(TextDecoration));
				}

				_textDecoration = value;
			}
		}

		/// <summary>
		/// Gets or sets the TextAlign Style property.
		/// </summary>
		[ExpressionBaseType(typeof(TextAlign))]
		public ExpressionInfo TextAlign
		{
			get
			{
				return _textAlign;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					value.ValidateEnum(typeof(TextAlign));
				}

				_textAlign = value;
			}
		}

		/// <summary>
		/// Gets or sets the VerticalAlign Style property.
		/// </summary>
		[ExpressionBaseType(typeof(VerticalAlign))]
		public ExpressionInfo VerticalAlign
		{
			get
			{
				return _verticalAlign;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					value.ValidateEnum(typeof(VerticalAlign));
				}

				_verticalAlign = value;
			}
		}

		/// <summary>
		/// Gets or sets the Color Style property.
		/// </summary>
		[ExpressionBaseType(typeof(Color))]
		public ExpressionInfo Color
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
			}
		}

		/// <summary>
		/// Gets or sets the PaddingLeft Style property.
		/// </summary>
		[ExpressionBaseType(typeof(Length))]
		public ExpressionInfo PaddingLeft
		{
			get
			{
				return _paddingLeft;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					// Padding must lie between 0pt and 1000pt, so a negative padding is rejected.
					value.ValidateLength(MinPadding, MaxPadding);
				}

				_paddingLeft = value;
			}
		}

		/// <summary>
		/// Gets or sets the PaddingRight Style property.
		/// </summary>
		[ExpressionBaseType(typeof(Length))]
		public ExpressionInfo PaddingRight
		{
			get
			{
				return _paddingRight;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					value.ValidateLength(MinPadding, MaxPadding);
				}

				_paddingRight = value;
			}
		}

		/// <summary>
		/// Gets or sets the PaddingTop Style property.
		/// </summary>
		[ExpressionBaseType(typeof(Length))]
		public ExpressionInfo PaddingTop
		{
			get
			{
				return _paddingTop;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					value.ValidateLength(MinPadding, MaxPadding);
				}

				_paddingTop = value;
			}
		}

		/// <summary>
		/// Gets or sets the PaddingBottom Style property.
		/// </summary>
		[ExpressionBaseType(typeof(Length))]
		public ExpressionInfo PaddingBottom
		{
			get
			{
				return _paddingBottom;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					value.ValidateLength(MinPadding, MaxPadding);
				}

				_paddingBottom = value;
			}
		}

		/// <summary>
		/// Gets or sets the LineHeight Style property.
		/// </summary>
		[ExpressionBaseType(typeof(Length))]
		public ExpressionInfo LineHeight
		{
			get
			{
				return _lineHeight;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					// LineHeight must lie between 1pt and 1000pt.
					value.ValidateLength(MinLineHeight, MaxLineHeight);
				}

				_lineHeight = value;
			}
		}

		/// <summary>
		/// Gets or sets the LineSpacing Style property.
		/// </summary>
		[ExpressionBaseType(typeof(Length))]
		public ExpressionInfo LineSpacing
		{
			get
			{
				return _lineSpacing;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					// ValidateLength is called with no bounds here, unlike FontSize and padding.
					value.ValidateLength();
				}

				_lineSpacing = value;
			}
		}

		/// <summary>
		/// Gets or sets the CharacterSpacing Style property.
		/// </summary>
		[ExpressionBaseType(typeof(Length))]
		public ExpressionInfo CharacterSpacing
		{
			get
			{
				return _characterSpacing;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					value.ValidateLength();
				}

				_characterSpacing = value;
			}
		}

		/// <summary>
		/// Gets or sets the TextJustify Style property.
		/// </summary>
		[ExpressionBaseType(typeof(TextJustify))]
		public ExpressionInfo TextJustify
		{
			get
			{
				return _textJustify;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					value.ValidateEnum(typeof(TextJustify));
				}

				_textJustify = value;
			}
		}

		/// <summary>
		/// Gets or sets the Direction Style property.
		/// </summary>
		[ExpressionBaseType(typeof(Direction))]
		public ExpressionInfo Direction
		{
			get
			{
				return _direction;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					value.ValidateEnum(typeof(Direction));
				}

				_direction = value;
			}
		}

		/// <summary>
		/// Gets or sets the WrapMode Style property.
		/// </summary>
		[ExpressionBaseType(typeof(WrapMode))]
		public ExpressionInfo WrapMode
		{
			get
			{
				return _wrapMode;
			}
			set
			{
				if (!value.IsInheritedValue())
				{
					value.ValidateEnum(typeof(WrapMode));
				}

				_wrapMode = value;
			}
		}

		/// <summary>
		/// Gets or sets the WritingMode Style property.
		/// </summary>
		public ExpressionInfo WritingMode
		{
			get
			{
				return _writingMode;
			}
			set
			{
				_writingMode = value;
			}
		}

		/// <summary>
		/// Gets or sets the UprightInVerticalText Style property.
		/// </summary>
		public ExpressionInfo UprightInVerticalText
		{
			get { return _uprightInVerticalText; }
			set { _uprightInVerticalText = value; }
		}
		/// <summary>
		/// Gets or sets the Language Style property
		/// </summary>
		public ExpressionInfo Language
		{
			get { return _language; }
			set { _language = value; }
		}

		/// <summary>
		/// Gets or sets the UnicodeBiDi Style property
		/// </summary>
		public ExpressionInfo UnicodeBiDi
		{
			get { return _unicodeBiDi; }
			set { _unicodeBiDi = value; }
		}

		/// <summary>
		/// Gets or sets the Calendar Style property
		/// </summary>
		public ExpressionInfo Calendar
		{
			get { return _calendar; }
			set { _calendar = value; }
		}

		/// <summary>
		/// Gets or sets the NumeralLanguage Style property
		/// </summary>
		public ExpressionInfo NumeralLanguage
		{
			get { return _numeralLanguage; }
			set { _numeralLanguage = value; }
		}

		/// <summary>
		/// Gets or sets the NumeralVariant Style property
		/// </summary>
		public ExpressionInfo NumeralVariant
		{
			get { return _numeralVariant; }
			set
			{
				if (!value.IsInheritedValue())
				{
					// NumeralVariant is limited to the integers 1 through 7.
					value.ValidateInteger(1, 7);
				}
				_numeralVariant = value;
			}
		}

		/// <summary>
		/// Gets or sets the BackgroundHatchType Style property.
		/// </summary>
		[ExpressionBaseType(typeof(BackgroundHatchTypes))]
		public ExpressionInfo BackgroundHatchType
		{
			get { return _backgroundHatchType; }
			set
			{
				if (!value.IsInheritedValue())
				{
					value.ValidateEnum(typeof(BackgroundHatchTypes));
				}
				_backgroundHatchType = value;
			}
		}

		/// <summary>
		/// Gets or sets the ShadowOffset Style property.
		/// </summary>
		[ExpressionBaseType(typeof(Length))]
		public ExpressionInfo ShadowOffset
		{
			get { return _shadowOffset; }
			set
			{
				if (!value.IsInheritedValue())
				{
					value.ValidateLength();
				}

				_shadowOffset = value;
			}
		}

		/// <summary>
		/// Gets or sets the HeadingLevel Style property.
		/// </summary>
		[ExpressionBaseType(typeof(int))]
		public ExpressionInfo HeadingLevel
		{
			get { return _headingLevel; }
			set
			{
				if (!value.IsInheritedValue())
				{
					// HeadingLevel accepts any integer from 0 up to int.MaxValue.
					value.ValidateInteger(MinHeadingLevel, MaxHeadingLevel);
				}

				_headingLevel = value;
			}
		}

		/// <summary>
		/// Gets or sets the ShrinkToFit Style property.
		/// </summary>
		[ExpressionBaseType(typeof(bool))]
		public ExpressionInfo ShrinkToFit
		{
			get { return _shrinkToFit; }
			set
			{
				if (!value.IsInheritedValue())
				{
					// ShrinkToFit must be a boolean expression.
					value.ValidateBoolean();
				}

				_shrinkToFit = value;
			}
		}

		/// <summary>
		/// Gets or sets the MinCondenseRate Style property.
		/// </summary>
		[ExpressionBaseType(typeof(int))]
		public ExpressionInfo MinCondenseRate
		{
			get { return _minCondenseRate; }
			set
			{
				if (!value.IsInheritedValue())
				{
					// MinCondenseRate is limited to 10 through 100. The default of "100" sits at
					// the upper bound.
					value.ValidateInteger(10, 100);
				}

				_minCondenseRate = value;
			}
		}

		/// <summary>
		/// Gets or sets the Angle Style property.
		/// </summary>
		[ExpressionBaseType(typeof(float))]
		public ExpressionInfo Angle
		{
			get { return _angle; }
			set
			{
				if (!value.IsInheritedValue())
				{
					// Angle accepts any double, with no range limit.
					value.ValidateAnyDouble();
				}

				_angle = value;
			}
		}

		/// <summary>
		/// Gets or sets the NumberingStyle Style property.
		/// </summary>
		[ExpressionBaseType(typeof(NumberingStyle))]
		public ExpressionInfo NumberingStyle
		{
			get { return _numberingStyle; }
			set
			{
				if (!value.IsInheritedValue())
				{
					value.ValidateEnum(typeof(NumberingStyle));
				}

				_numberingStyle = value;
			}
		}

		/// <summary>
		/// Gets or sets the MaxLevel Style property.
		/// </summary>
		[ExpressionBaseType(typeof(int))]
		public ExpressionInfo MaxLevel
		{
			get { return _maxLevel; }
			set
			{
				if (!value.IsInheritedValue())
				{
					// MaxLevel accepts any integer from 0 up to int.MaxValue.
					value.ValidateInteger(MinMaxLevel, MaxMaxLevel);
				}

				_maxLevel = value;
			}
		}

		/// <summary>
		/// Gets or sets the LabelExpression Style property.
		/// </summary>
		[ExpressionBaseType(typeof(string))]
		public ExpressionInfo LabelExpression
		{
			get { return _labelExpression; }
			set
			{
				_labelExpression = value;
			}
		}

		/// <summary>
		/// Gets or sets the LeadingChar Style property.
		/// </summary>
		[ExpressionBaseType(typeof(string))]
		public ExpressionInfo LeadingChar
		{
			get { return _leadingChar; }
			set { _leadingChar = value; }
		}

		/// <summary>
		/// Gets or sets the TextIndent Style property.
		/// </summary>
		[ExpressionBaseType(typeof(Length))]
		public ExpressionInfo TextIndent
		{
			get { return _textIndent; }
			set
			{
				if (!value.IsInheritedValue())
				{
					// TextIndent must lie between 0.1in and 10in. The default of "0.5in" falls
					// inside that range.
					value.ValidateLength(MinTextIndent, MaxTextIndent);
				}

				_textIndent = value;
			}
		}

		/// <summary>
		/// Gets or sets the Border Style property.
		/// </summary>
		public Border Border
		{
			get
			{
				// A new Border is built from the Default entries on every read, so changing the
				// returned object does not change this style.
				return new Border(BorderStyle.Default, BorderWidth.Default, BorderColor.Default);
			}
			set
			{
				// Assigning null, or a Border with null parts, stores an empty expression, not
				// "Inherit".
				BorderWidth.Default = (value?.Width) ?? ExpressionInfo.EmptyString;
				BorderStyle.Default = (value?.Style) ?? ExpressionInfo.EmptyString;
				BorderColor.Default = (value?.Color) ?? ExpressionInfo.EmptyString;
			}
		}

		/// <summary>
		/// Gets or sets the Border Style property.
		/// </summary>
		public Border TopBorder
		{
			get
			{
				// The Top entries are combined into a new Border on each read.
				return new Border(BorderStyle.Top, BorderWidth.Top, BorderColor.Top);
			}
			set
			{
				// Null parts become empty expressions, as with Border.
				BorderWidth.Top = (value?.Width) ?? ExpressionInfo.EmptyString;
				BorderStyle.Top = (value?.Style) ?? ExpressionInfo.EmptyString;
				BorderColor.Top = (value?.Color) ?? ExpressionInfo.EmptyString;
			}
		}

		/// <summary>
		/// Gets or sets the Border Style property.
		/// </summary>
		public Border BottomBorder
		{
			get
			{
				return new Border(BorderStyle.Bottom, BorderWidth.Bottom, BorderColor.Bottom);
			}
			set
			{
				BorderWidth.Bottom = (value?.Width) ?? ExpressionInfo.EmptyString;
				BorderStyle.Bottom = (value?.Style) ?? ExpressionInfo.EmptyString;
				BorderColor.Bottom = (value?.Color) ?? ExpressionInfo.EmptyString;
			}
		}

		/// <summary>
		/// Gets or sets the Border Style property.
		/// </summary>
		public Border LeftBorder
		{
			get
			{
				return new Border(BorderStyle.Left, BorderWidth.Left, BorderColor.Left);
			}
			set
			{
				BorderWidth.Left = (value?.Width) ?? ExpressionInfo.EmptyString;
				BorderStyle.Left = (value?.Style) ?? ExpressionInfo.EmptyString;
				BorderColor.Left = (value?.Color) ?? ExpressionInfo.EmptyString;
			}
		}

		/// <summary>
		/// Gets or sets the Border Style property.
		/// </summary>
		public Border RightBorder
		{
			get
			{
				return new Border(BorderStyle.Right, BorderWidth.Right, BorderColor.Right);
			}
			set
			{
				BorderWidth.Right = (value?.Width) ?? ExpressionInfo.EmptyString;
				BorderStyle.Right = (value?.Style) ?? ExpressionInfo.EmptyString;
				BorderColor.Right = (value?.Color) ?? ExpressionInfo.EmptyString;
			}
		}

		/// <summary>
		/// Gets or sets the StyleName Style property to use conditional style
		/// </summary>
		[ExpressionBaseType(typeof(string))]
		public ExpressionInfo StyleName
		{
			get { return _styleName; }
			set { _styleName = value; }
		}

		internal void ResetProperties()
		{
			// The reset goes through the public setters. Each one receives "Inherit", which every
			// validating setter accepts without a check. Background image Source uses the
			// ImageSource.Inherited enum value instead.
			BorderColor.Default = InheritedValue;
			BorderColor.Left = InheritedValue;
			BorderColor.Right = InheritedValue;
			BorderColor.Top = InheritedValue;
			BorderColor.Bottom = InheritedValue;
			BorderStyle.Default = InheritedValue;
			BorderStyle.Left = InheritedValue;
			BorderStyle.Right = InheritedValue;
			BorderStyle.Top = InheritedValue;
			BorderStyle.Bottom = InheritedValue;
			BorderWidth.Default = InheritedValue;
			BorderWidth.Left = InheritedValue;
			BorderWidth.Right = InheritedValue;
			BorderWidth.Top = InheritedValue;
			BorderWidth.Bottom = InheritedValue;
			BackgroundImage.Source = ImageSource.Inherited;
			BackgroundImage.Value = InheritedValue;
			BackgroundImage.MIMEType = InheritedValue;
			BackgroundImage.BackgroundRepeat = InheritedValue;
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
		/// Gets or sets the name of the Style.
		/// </summary>
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				// Null and whitespace-only names throw. The constructor assigns _name directly, so
				// it does not apply this check.
				if (value == null || value.Trim() == string.Empty)
				{
					throw new ArgumentException("Style's name can't be empty");
				}
				_name = value;
			}
		}

		internal string ParentName
		{
			get
			{
				return _parentName;
			}
			set
			{
				_parentName = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of the Style.
		/// </summary>
		public StyleType Type
		{
			get { return _type; }
			internal set { _type = value; }
		}

		/// <summary>
		/// Gets the parent style.
		/// </summary>
		public Style ParentStyle
		{
			get { return _parent; }
			set { _parent = value; }
		}

		/// <summary>
		/// Возвращает <see cref="ExpressionInfo"/> атрибутов стиля.
		/// </summary>
		/// <returns>Атрибуты стиля.</returns>
		public ExpressionInfo[] GetExpressions()
		{
			// GetHashCode depends on this list. An expression added to the style needs to appear
			// here for it to affect the hash.
			return new ExpressionInfo[]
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

		/// <summary>
		/// Validates the Style.
		/// </summary>
		/// <param name="context">The context to validate with.</param>
		/// <returns>The validation information.</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			// A null context throws ArgumentNullException before any entries are collected.
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			ArrayList entries = new ArrayList();

			ReportComponentValidation.AddExpressionWarning(BackgroundColor, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(BackgroundColor), this.BackgroundColor }, this);
			ReportComponentValidation.AddExpressionWarning(BackgroundGradientType, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(BackgroundGradientType), this.BackgroundGradientType }, this);
			ReportComponentValidation.AddExpressionWarning(BackgroundGradientEndColor, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(BackgroundGradientEndColor), this.BackgroundGradientEndColor }, this);
			ReportComponentValidation.AddExpressionWarning(FontStyle, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(FontStyle), this.FontStyle }, this);
			ReportComponentValidation.AddExpressionWarning(FontFamily, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(FontFamily), this.FontFamily }, this);
			ReportComponentValidation.AddExpressionWarning(FontSize, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(FontSize), this.FontSize }, this);
			ReportComponentValidation.AddExpressionWarning(FontWeight, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(FontWeight), this.FontWeight }, this);
			ReportComponentValidation.AddExpressionWarning(Format, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(Format), this.Format }, this);
			ReportComponentValidation.AddExpressionWarning(TextDecoration, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(TextDecoration), this.TextDecoration }, this);
			ReportComponentValidation.AddExpressionWarning(TextAlign, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(TextAlign), this.TextAlign }, this);
			ReportComponentValidation.AddExpressionWarning(VerticalAlign, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(VerticalAlign), this.VerticalAlign }, this);
			ReportComponentValidation.AddExpressionWarning(Color, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(Color), this.Color }, this);
			ReportComponentValidation.AddExpressionWarning(PaddingLeft, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(PaddingLeft), this.PaddingLeft }, this);
			ReportComponentValidation.AddExpressionWarning(PaddingRight, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(PaddingRight), this.PaddingRight }, this);
			ReportComponentValidation.AddExpressionWarning(PaddingTop, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(PaddingTop), this.PaddingTop }, this);
			ReportComponentValidation.AddExpressionWarning(PaddingBottom, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(PaddingBottom), this.PaddingBottom }, this);
			ReportComponentValidation.AddExpressionWarning(LineHeight, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(LineHeight), this.LineHeight }, this);
			ReportComponentValidation.AddExpressionWarning(Direction, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(Direction), this.Direction }, this);
			ReportComponentValidation.AddExpressionWarning(WritingMode, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(WritingMode), this.WritingMode }, this);
			ReportComponentValidation.AddExpressionWarning(UprightInVerticalText, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(UprightInVerticalText), this.UprightInVerticalText }, this);
			ReportComponentValidation.AddExpressionWarning(Language, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(Language), this.Language }, this);
			ReportComponentValidation.AddExpressionWarning(UnicodeBiDi, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(UnicodeBiDi), this.UnicodeBiDi }, this);
			ReportComponentValidation.AddExpressionWarning(Calendar, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(Calendar), this.Calendar }, this);
			ReportComponentValidation.AddExpressionWarning(NumeralLanguage, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(NumeralLanguage), this.NumeralLanguage }, this);
			ReportComponentValidation.AddExpressionWarning(NumeralVariant, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(NumeralVariant), this.NumeralVariant }, this);
			ReportComponentValidation.AddExpressionWarning(TextJustify, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(TextJustify), this.TextJustify }, this);
			ReportComponentValidation.AddExpressionWarning(HeadingLevel, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(HeadingLevel), this.HeadingLevel }, this);
			ReportComponentValidation.AddExpressionWarning(ShrinkToFit, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(ShrinkToFit), this.ShrinkToFit }, this);
			ReportComponentValidation.AddExpressionWarning(MinCondenseRate, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(MinCondenseRate), this.MinCondenseRate }, this);
			ReportComponentValidation.AddExpressionWarning(Angle, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(Angle), this.Angle }, this);
			ReportComponentValidation.AddExpressionWarning(NumberingStyle, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(NumberingStyle), this.NumberingStyle }, this);
			ReportComponentValidation.AddExpressionWarning(MaxLevel, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(MaxLevel), this.MaxLevel }, this);
			// LabelExpression is reported under the name "Label".
			ReportComponentValidation.AddExpressionWarning(LabelExpression, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), "Label", this.LabelExpression }, this);
			ReportComponentValidation.AddExpressionWarning(LeadingChar, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(LeadingChar), this.LeadingChar }, this);
			ReportComponentValidation.AddExpressionWarning(TextIndent, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(TextIndent), this.TextIndent }, this);
			ReportComponentValidation.AddExpressionWarning(LineSpacing, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(LineSpacing), this.LineSpacing }, this);
			ReportComponentValidation.AddExpressionWarning(CharacterSpacing, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(CharacterSpacing), this.CharacterSpacing }, this);
			ReportComponentValidation.AddExpressionWarning(BackgroundHatchType, entries, context, "InvalidUnnamedElementExpression", new object[] { nameof(Style), nameof(BackgroundHatchType), this.BackgroundHatchType }, this);

			// The border and background image objects add their own entries after the per-property
			// warnings.
			entries.AddRange(this.BorderColor.Validate(context));
			entries.AddRange(this.BorderStyle.Validate(context));
			entries.AddRange(this.BorderWidth.Validate(context));
			entries.AddRange(this.BackgroundImage.Validate(context));

			// Every added item must be a ValidationEntry, or the typed ToArray throws
			// InvalidCastException.
			return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		public override int GetHashCode()
		{
			// The hash starts from the type's hash and XORs in each non-null expression. Two equal
			// expressions cancel each other out. Name, parent and type are left out of the hash.
			// Equals also compares them, so equal styles still produce equal hashes.
			return GetExpressions().Where(expression => expression != null).Aggregate(GetType().GetHashCode(), (current, expression) => current ^ expression.GetHashCode());
		}

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object.</param>
		public override bool Equals(object obj)
		{
			Style other = obj as Style;

			// Style does not overload ==, so the parent comparison matches only when both hold the
			// same instance. The name and type comparisons are by value.
			if (other != null && this._backgroundColor == other.BackgroundColor
				&& this._backgroundGradientType == other.BackgroundGradientType
				&& this._backgroundGradientEndColor == other.BackgroundGradientEndColor
				&& this._fontStyle == other.FontStyle
				&& this._fontFamily == other.FontFamily
				&& this._fontSize == other.FontSize
				&& this._fontWeight == other.FontWeight
				&& this._format == other.Format
				&& this._textDecoration == other.TextDecoration
				&& this._textAlign == other.TextAlign
				&& this._verticalAlign == other.VerticalAlign
				&& this._paddingLeft == other.PaddingLeft
				&& this._paddingRight == other.PaddingRight
				&& this._paddingTop == other.PaddingTop
				&& this._paddingBottom == other.PaddingBottom
				&& this._lineHeight == other.LineHeight
				&& this._direction == other.Direction
				&& this._writingMode == other.WritingMode
				&& this._uprightInVerticalText == other.UprightInVerticalText
				&& this._language == other.Language
				&& this._unicodeBiDi == other.UnicodeBiDi
				&& this._calendar == other.Calendar
				&& this._numeralLanguage == other.NumeralLanguage
				&& this._numeralVariant == other.NumeralVariant
				&& this._borderStyle.Default == other.BorderStyle.Default
				&& this._borderStyle.Left == other.BorderStyle.Left
				&& this._borderStyle.Right == other.BorderStyle.Right
				&& this._borderStyle.Top == other.BorderStyle.Top
				&& this._borderStyle.Bottom == other.BorderStyle.Bottom
				&& this._borderColor.Default == other.BorderColor.Default
				&& this._borderColor.Left == other.BorderColor.Left
				&& this._borderColor.Right == other.BorderColor.Right
				&& this._borderColor.Top == other.BorderColor.Top
				&& this._borderColor.Bottom == other.BorderColor.Bottom
				&& this._borderWidth.Default == other.BorderWidth.Default
				&& this._borderWidth.Left == other.BorderWidth.Left
				&& this._borderWidth.Right == other.BorderWidth.Right
				&& this._borderWidth.Top == other.BorderWidth.Top
				&& this._borderWidth.Bottom == other.BorderWidth.Bottom
				&& this._backgroundImage.Value == other.BackgroundImage.Value
				&& this._backgroundImage.MIMEType == other.BackgroundImage.MIMEType
				&& this._backgroundImage.BackgroundRepeat == other.BackgroundImage.BackgroundRepeat
				&& this._textJustify == other.TextJustify
				&& this._lineSpacing == other.LineSpacing
				&& this._characterSpacing == other.CharacterSpacing

				&& this._headingLevel == other.HeadingLevel
				&& this._shrinkToFit == other.ShrinkToFit
				&& this._minCondenseRate == other._minCondenseRate
				&& this._angle == other.Angle
				&& this._numberingStyle == other.NumberingStyle
				&& this._maxLevel == other.MaxLevel
				&& this._labelExpression == other.LabelExpression
				&& this._leadingChar == other.LeadingChar
				&& this._textIndent == other.TextIndent

				&& this._backgroundHatchType == other.BackgroundHatchType
				&& this._shadowOffset == other.ShadowOffset

				&& this._color == other.Color
				&& this._wrapMode == other.WrapMode
				&& this._styleName == other.StyleName

				&& this._name == other.Name
				&& this._parent == other.ParentStyle
				&& this._parentName == other.ParentName
				&& this._type == other.Type)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Performs merge of two styles: local and external from Style Sheets.
		/// </summary>
		/// <param name="local">Local style with non-empty values only.</param>
		/// <param name="external">External style from Style Sheet.</param>
		/// <returns>Merge styles.</returns>
		public static Style Merge(Style local, Style external)
		{
			if (local == null)
				throw new ArgumentNullException(nameof(local));
			// A missing external style falls back to DefaultStyle, so every inherited local value
			// ends up with a concrete default, such as "10pt" for FontSize.
			if (external == null)
				external = DefaultStyle;

			// Local helper for the merge: a local value wins unless it is "Inherit", in which case
			// the external style's value is used. For example, a local FontSize of "12pt" is kept,
			// while an inherited local Color takes the external Color.
			ExpressionInfo Merge(Func<Style, ExpressionInfo> getter)
			{
				var l = getter(local);
				if (!l.IsInheritedValue())
				{
					return l;
				}

				return getter(external);
			}

			// The merged values go through the public setters, so enum and length checks run again
			// here. A constant that fails a setter's check throws from Merge. Name, ParentStyle
			// and Type are not set, so the result keeps the constructor defaults.
			Style result = new Style
			{
				BackgroundColor = Merge(s => s.BackgroundColor),
				BackgroundGradientType = Merge(s => s.BackgroundGradientType),
				BackgroundGradientEndColor = Merge(s => s.BackgroundGradientEndColor),
				BackgroundHatchType = Merge(s => s.BackgroundHatchType),
				ShadowOffset = Merge(s => s.ShadowOffset),
				FontStyle = Merge(s => s.FontStyle),
				FontFamily = Merge(s => s.FontFamily),
				FontSize = Merge(s => s.FontSize),
				FontWeight = Merge(s => s.FontWeight),
				Format = Merge(s => s.Format),
				TextDecoration = Merge(s => s.TextDecoration),
				TextAlign = Merge(s => s.TextAlign),
				VerticalAlign = Merge(s => s.VerticalAlign),
				Color = Merge(s => s.Color),
				PaddingLeft = Merge(s => s.PaddingLeft),
				PaddingTop = Merge(s => s.PaddingTop),
				PaddingRight = Merge(s => s.PaddingRight),
				PaddingBottom = Merge(s => s.PaddingBottom),
				Direction = Merge(s => s.Direction),
				WrapMode = Merge(s => s.WrapMode),
				WritingMode = Merge(s => s.WritingMode),
				UprightInVerticalText = Merge(s => s.UprightInVerticalText),
				Language = Merge(s => s.Language),
				UnicodeBiDi = Merge(s => s.UnicodeBiDi),
				Calendar = Merge(s => s.Calendar),
				NumeralLanguage = Merge(s => s.NumeralLanguage),
				NumeralVariant = Merge(s => s.NumeralVariant),

				LineSpacing = Merge(s => s.LineSpacing),
				CharacterSpacing = Merge(s => s.CharacterSpacing),
				TextJustify = Merge(s => s.TextJustify),
				LineHeight = Merge(s => s.LineHeight),
				HeadingLevel = Merge(s => s.HeadingLevel),
				ShrinkToFit = Merge(s => s.ShrinkToFit),
				MinCondenseRate = Merge(s => s.MinCondenseRate),
				Angle = Merge(s => s.Angle),
				NumberingStyle = Merge(s => s.NumberingStyle),
				MaxLevel = Merge(s => s.MaxLevel),
				LabelExpression = Merge(s => s.LabelExpression),
				LeadingChar = Merge(s => s.LeadingChar),
				TextIndent = Merge(s => s.TextIndent),

				BorderColor =
				{
					Default = Merge(s => s.BorderColor.Default),
					Left = Merge(s => s.BorderColor.Left),
					Right = Merge(s => s.BorderColor.Right),
					Top = Merge(s => s.BorderColor.Top),
					Bottom = Merge(s => s.BorderColor.Bottom),
				},
				BorderStyle =
				{
					Default = Merge(s => s.BorderStyle.Default),
					Left = Merge(s => s.BorderStyle.Left),
					Right = Merge(s => s.BorderStyle.Right),
					Top = Merge(s => s.BorderStyle.Top),
					Bottom = Merge(s => s.BorderStyle.Bottom),
				},
				BorderWidth =
				{
					Default = Merge(s => s.BorderWidth.Default),
					Left = Merge(s => s.BorderWidth.Left),
					Right = Merge(s => s.BorderWidth.Right),
					Top = Merge(s => s.BorderWidth.Top),
					Bottom = Merge(s => s.BorderWidth.Bottom),
				},
				BackgroundImage =
				{
					Value = Merge(s => s.BackgroundImage.Value),
					MIMEType = Merge(s => s.BackgroundImage.MIMEType),
					BackgroundRepeat = Merge(s => s.BackgroundImage.BackgroundRepeat),
					Source = local.BackgroundImage.Source == ImageSource.Inherited ? external.BackgroundImage.Source : local.BackgroundImage.Source,
				}
			};

			return result;
		}
	}
}
