/*
 * Converts a report style between XML and a Style object in both directions. ReadElement walks the
 * children of a Style element and dispatches each one by local name. Nested groups (border colors,
 * styles and widths, per-side borders, background image) go to helper readers, and each helper
 * consumes input up to its own end tag. While reading, the class records the position of the
 * current child and whether a default border color was seen. WriteContent first builds lists of
 * the values that are not inherited and border flags, then emits them in a fixed order, or emits
 * nothing when every list is empty and no image data exists.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	/// <summary>
	/// Serializer for the Style element. Reading and writing share no state except the fields set
	/// during a read, so DefaultBorderColorMissing is only meaningful after ReadElement has run on
	/// this object.
	/// </summary>
	internal sealed class StyleSerializer : SerializerBase
	{
		/// <summary>
		/// Element names shared by ReadElement and GetV2StyleAttributes, so the reader and the
		/// writer spell these elements the same way.
		/// </summary>
		private const string NameElementName = "Name";
		private const string ParentElementName = "Parent";
		private const string TypeElementName = "Type";

		private const string CharacterSpacingElementName = "CharacterSpacing";
		private const string LineSpacingElementName = "LineSpacing";
		private const string TextJustifyElementName = "TextJustify";
		private const string WrapModeElementName = "WrapMode";
		private const string HeadingLevelElementName = "HeadingLevel";
		private const string ShrinkToFitElementName = "ShrinkToFit";
		private const string MinCondenseRateElementName = "MinCondenseRate";
		private const string AngleElementName = "Angle";
		private const string NumberingStyleElementName = "NumberingStyle";
		private const string MaxLevelElementName = "MaxLevel";
		private const string LabelExpressionElementName = "LabelExpression";
		private const string LeadingCharElementName = "LeadingChar";
		private const string TextIndentElementName = "TextIndent";
		private const string StyleNameElementName = "StyleName";

		/// <summary>
		/// Target filled by ReadElement when it is supplied through the second constructor. When it
		/// is null, each read creates a fresh Style. WriteContent declares a local with the same
		/// name, so writing never looks at this field.
		/// </summary>
		private readonly Style instance;

		public StyleSerializer(ImportManager manager) : base(manager)
		{
		}

		public StyleSerializer(ImportManager manager, Style instance) : base(manager)
		{
			this.instance = instance;
		}

		/// <summary>
		/// Also used by ReadElement as the end-tag name that ends its loop, so it must match the
		/// element being read.
		/// </summary>
		public override string ElementName
		{
			get { return "Style"; }
		}

		///<inheritdoc/>
		public override Type ObjectType
		{
			get { return typeof(Style); }
		}

		/// <summary>
		/// Reports, after a read, whether no default border color was found. It stays true unless a
		/// BorderColor/Default child was read, or a Border element was read while
		/// BorderColor.Default already held a non-empty value.
		/// </summary>
		public bool DefaultBorderColorMissing
		{
			get { return defaultMissing; }
		}

		#region Read

		/// <summary>
		/// Line and column of the most recently started child element, kept for error reporting by
		/// the NumeralVariant and BackgroundImage/Source checks. Only ReadElement, ReadStyleBorder
		/// and ReadBackgroundImage update them. The border color, style and width readers leave
		/// them unchanged.
		/// </summary>
		private int lastLineNumber;
		private int lastLinePosition;
		/// <summary>
		/// Reset to true at the start of every ReadElement, so the value reflects only the last
		/// Style element read.
		/// </summary>
		private bool defaultMissing = true;

		///<inheritdoc/>
        protected override object ReadElement(RdlXmlReader reader)
        {
            // Reusing the supplied instance means properties absent from the XML keep whatever
            // values that object already had.
            var ret = instance ?? new Style();
            defaultMissing = true;

            // A self-closing <Style/> has no children and no end tag, so looping here would read
            // past it into the parent's content.
            if (reader.IsEmptyElement)
                return ret;

            // Each pass handles one node. The loop ends at the matching </Style>. Helpers called
            // for nested groups read through their own end tags, so closing tags inside those
            // groups never reach this check.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Captured before the value is read, so a later validation error points at the
                    // start of this child element.
                    lastLineNumber = reader.LineNumber;
                    lastLinePosition = reader.LinePosition;

                    switch (reader.LocalName)
                    {
                        case NameElementName:
                            ret.Name = reader.ReadString();
                            break;
                        case ParentElementName:
                            ret.ParentName = reader.ReadString();
                            break;
                        case TypeElementName:
                            // Enum.Parse is case-sensitive in this overload and throws
                            // ArgumentException for a name that is not a StyleType member. The
                            // exception is not caught in this method.
                            ret.Type = (StyleType)Enum.Parse(typeof(StyleType), reader.ReadString());
                            break;
                        case LineSpacingElementName:
                            // LineSpacing and CharacterSpacing share bounds taken from
                            // ValidationUtils, converted to points. The other length checks in
                            // this method pass fixed numbers instead.
                            ret.LineSpacing = DeserializationValidator.ValidateLengthExpression(reader.ReadString(), LineSpacingElementName,
                                ValidationUtils.lengthMin.ToPoints(), ValidationUtils.lengthMax.ToPoints());
                            break;
                        case CharacterSpacingElementName:
                            ret.CharacterSpacing = DeserializationValidator.ValidateLengthExpression(reader.ReadString(), CharacterSpacingElementName,
                                ValidationUtils.lengthMin.ToPoints(), ValidationUtils.lengthMax.ToPoints());
                            break;
                        case TextJustifyElementName:
                            ret.TextJustify = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case WrapModeElementName:
                            ret.WrapMode = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case StyleNameElementName:
                            ret.StyleName = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case HeadingLevelElementName:
                            ret.HeadingLevel = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case ShrinkToFitElementName:
                            ret.ShrinkToFit = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case MinCondenseRateElementName:
                            // Unlike the neighbouring cases, this expression is parsed with a
                            // float result type.
                            ret.MinCondenseRate = ExpressionInfo.FromString(reader.ReadString(), ExpressionResultType.Float);
                            break;
                        case AngleElementName:
                            ret.Angle = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case NumberingStyleElementName:
                            ret.NumberingStyle = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case MaxLevelElementName:
                            ret.MaxLevel = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case LabelExpressionElementName:
                            ret.LabelExpression = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case LeadingCharElementName:
                            ret.LeadingChar = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case TextIndentElementName:
                            ret.TextIndent = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "BorderColor":
                            ReadBorderColor(reader, ret.BorderColor);
                            break;
                        case "BorderStyle":
                            ReadBorderStyle(reader, ret.BorderStyle);
                            break;
                        case "BorderWidth":
                            ReadBorderWidth(reader, ret.BorderWidth);
                            break;
                        case "BackgroundColor":
                            ret.BackgroundColor = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "BackgroundGradientType":
                            ret.BackgroundGradientType = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "BackgroundGradientEndColor":
                            ret.BackgroundGradientEndColor = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "BackgroundImage":
                            ReadBackgroundImage(reader, ret.BackgroundImage);
                            break;
                        case "BackgroundHatchType":
                            ret.BackgroundHatchType = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "FontStyle":
                            ret.FontStyle = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "FontFamily":
                            ret.FontFamily = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "FontSize":
                            // Font size is checked against the range 1 to 200. Padding below uses
                            // 0 to 1000, and LineHeight uses 1 to 1000.
                            ret.FontSize = DeserializationValidator.ValidateLengthExpression(reader.ReadString(), "FontSize", 1f, 200f);
                            break;
                        case "FontWeight":
                            ret.FontWeight = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "Format":
                            ret.Format = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "ShadowOffset":
                            ret.ShadowOffset = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "TextDecoration":
                            ret.TextDecoration = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "TextAlign":
                            ret.TextAlign = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "VerticalAlign":
                            ret.VerticalAlign = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "Color":
                            ret.Color = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "PaddingLeft":
                            ret.PaddingLeft = DeserializationValidator.ValidateLengthExpression(reader.ReadString(), "PaddingLeft", 0f, 1000f);
                            break;
                        case "PaddingRight":
                            ret.PaddingRight = DeserializationValidator.ValidateLengthExpression(reader.ReadString(), "PaddingRight", 0f, 1000f);
                            break;
                        case "PaddingTop":
                            ret.PaddingTop = DeserializationValidator.ValidateLengthExpression(reader.ReadString(), "PaddingTop", 0f, 1000f);
                            break;
                        case "PaddingBottom":
                            ret.PaddingBottom = DeserializationValidator.ValidateLengthExpression(reader.ReadString(), "PaddingBottom", 0f, 1000f);
                            break;
                        case "LineHeight":
                            ret.LineHeight = DeserializationValidator.ValidateLengthExpression(reader.ReadString(), "LineHeight", 1f, 1000f);
                            break;
                        case "Direction":
                            ret.Direction = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "WritingMode":
                            ret.WritingMode = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "UprightInVerticalText":
                            ret.UprightInVerticalText = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "Language":
                            ret.Language = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "UnicodeBiDi":
                            ret.UnicodeBiDi = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "Calendar":
                            ret.Calendar = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "NumeralLanguage":
                            ret.NumeralLanguage = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "NumeralVariant":
                            // Parsed as a float expression, but only a constant is range-checked.
                            // The constant is evaluated, turned back into text and validated as an
                            // integer from 1 to 7 at the recorded position. For example, "3"
                            // passes and "9" falls outside the range. An expression that is not
                            // constant skips the check and is stored as written.
                            var tmpNumVariant = ExpressionInfo.FromString(reader.ReadString(), ExpressionResultType.Float);
                            if (tmpNumVariant.IsConstant)
                            {
                                DeserializationValidator.ValidateInteger(tmpNumVariant.EvalConst(false).ToString(), "NumeralVariant", 1, 7, lastLineNumber, lastLinePosition);
                            }
                            ret.NumeralVariant = tmpNumVariant;
                            break;
                        case "Border":
                            // ReadStyleBorder does not touch BorderColor. The check below
                            // therefore sees a default color read earlier in this element, or one
                            // already present on a reused instance.
                            ret.Border = ReadStyleBorder(reader);
                            if (!ret.BorderColor.Default.IsEmptyString)
                                defaultMissing = false;
                            break;
                        case "TopBorder":
                            ret.TopBorder = ReadStyleBorder(reader);
                            break;
                        case "LeftBorder":
                            ret.LeftBorder = ReadStyleBorder(reader);
                            break;
                        case "RightBorder":
                            ret.RightBorder = ReadStyleBorder(reader);
                            break;
                        case "BottomBorder":
                            ret.BottomBorder = ReadStyleBorder(reader);
                            break;
                        default:
                            // Skip moves past the whole unknown element, including its children,
                            // so nested content cannot be mistaken for style properties.
                            reader.Skip();
                            break;
                    }
                }
                else if ((reader.NodeType == XmlNodeType.EndElement) && (ElementName == reader.LocalName))
                {
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads one border element (Border or any per-side variant) into a new Border. The
        /// element's own name is remembered so the loop stops at its matching end tag rather than
        /// at an inner &lt;/Style&gt;. Values are stored as raw expressions without range checks,
        /// unlike the width values in ReadBorderWidth.
        /// </summary>
        private Border ReadStyleBorder(RdlXmlReader reader)
        {
            var element = reader.LocalName;
	        var ret = new Border();

			// An empty border element yields a Border with nothing set.
			if (reader.IsEmptyElement)
            {
                return ret;
            }

			while (reader.Read())
			{
                if (reader.NodeType == XmlNodeType.Element)
                {
                    lastLineNumber = reader.LineNumber;
                    lastLinePosition = reader.LinePosition;

                    switch (reader.LocalName)
                    {
                        // This "Style" is the border line style child, not the outer Style
                        // element. The end-tag check below compares against the border's own name,
                        // so this child never ends the outer read.
                        case "Style":
                            ret.Style = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "Color":
                            ret.Color = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        case "Width":
                            ret.Width = ExpressionInfo.FromString(reader.ReadString());
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == element)
                {
                    break;
                }
            }
			return ret;
		}

		/// <summary>
		/// Fills the given BorderWidth in place from its Default/Top/Bottom/Left/Right children.
		/// Every width is checked against the range 0.25 to 20. Side values go through
		/// ReadDefaultWidth, which lets an empty value through unchecked, while Default is always
		/// validated.
		/// </summary>
		private void ReadBorderWidth(RdlXmlReader reader, BorderWidth borderWidth)
        {
            var element = reader.LocalName;

            if (reader.IsEmptyElement)
                return;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.LocalName)
					{
						case "Bottom":
							// Side widths may be empty. For example, an empty <Bottom/> stores
							// EmptyString, while "2pt" is validated against 0.25–20.
							borderWidth.Bottom = ReadDefaultWidth(reader.ReadString(), "Bottom", 0.25f, 20f);
							break;
						case "Top":
							borderWidth.Top = ReadDefaultWidth(reader.ReadString(), "Top", 0.25f, 20f);
							break;
						case "Right":
							borderWidth.Right = ReadDefaultWidth(reader.ReadString(), "Right", 0.25f, 20f);
							break;
						case "Left":
							borderWidth.Left = ReadDefaultWidth(reader.ReadString(), "Left", 0.25f, 20f);
							break;
						case "Default":
							borderWidth.Default = DeserializationValidator.ValidateLengthExpression(reader.ReadString(), "Default", 0.25f, 20f);
							break;
						default:
							reader.Skip();
							break;
					}
                }
				else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == element)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Validates only when the text parses to something other than an empty-string expression.
		/// Otherwise it returns ExpressionInfo.EmptyString directly, so an empty side width never
		/// triggers a range error.
		/// </summary>
		private static ExpressionInfo ReadDefaultWidth(string readString, string name, float min, float max)
		{
            return !ExpressionInfo.FromString(readString).IsEmptyString ?
				DeserializationValidator.ValidateLengthExpression(readString, name, min, max) :
				ExpressionInfo.EmptyString;
		}

        /// <summary>
        /// Fills the given BorderStyle in place. Every side and the default pass through
        /// ReadDefaultStyle, so short spellings are normalized the same way everywhere.
        /// </summary>
        private void ReadBorderStyle(RdlXmlReader reader, BorderStyle borderStyle)
        {
			var element = reader.LocalName;

			if (reader.IsEmptyElement)
				return;

			while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
					switch (reader.LocalName)
					{
						case "Bottom":
							borderStyle.Bottom = ReadDefaultStyle(reader);
							break;
						case "Top":
							borderStyle.Top = ReadDefaultStyle(reader);
							break;
						case "Right":
							borderStyle.Right = ReadDefaultStyle(reader);
							break;
						case "Left":
							borderStyle.Left = ReadDefaultStyle(reader);
							break;
						case "Default":
							borderStyle.Default = ReadDefaultStyle(reader);
							break;
						default:
							reader.Skip();
							break;
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == element)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Maps short line-style names to full ones, ignoring case. "dot" or "DOT" becomes
		/// "Dotted", and "Dash" becomes "Dashed". Any other text, such as "Solid" or an expression,
		/// is kept exactly as written.
		/// </summary>
		private ExpressionInfo ReadDefaultStyle(RdlXmlReader reader)
		{
			var temp = reader.ReadString();
			switch (temp.ToLowerInvariant())
			{
				case "dot":
					temp = "Dotted";
					break;
				case "dash":
					temp = "Dashed";
					break;
			}
			return ExpressionInfo.FromString(temp);
		}

		/// <summary>
		/// Fills the given BorderColor in place. Side colors are stored as written. Reading a
		/// Default child is the one place in this method that clears defaultMissing.
		/// </summary>
		private void ReadBorderColor(RdlXmlReader reader, BorderColor borderStyle)
        {
            var element = reader.LocalName;

            if (reader.IsEmptyElement)
                return;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.LocalName)
					{
						case "Bottom":
							borderStyle.Bottom = ExpressionInfo.FromString(reader.ReadString());
							break;
						case "Top":
							borderStyle.Top = ExpressionInfo.FromString(reader.ReadString());
							break;
						case "Right":
							borderStyle.Right = ExpressionInfo.FromString(reader.ReadString());
							break;
						case "Left":
							borderStyle.Left = ExpressionInfo.FromString(reader.ReadString());
							break;
						case "Default":
							borderStyle.Default = ExpressionInfo.FromString(reader.ReadString());
							// Reading a Default child marks the default border color as present,
							// even when its text is empty.
							defaultMissing = false;
							break;
						default:
							reader.Skip();
							break;
					}
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == element)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Fills the given BackgroundImage in place, recording each child's position so an invalid
        /// Source can be reported where it occurs.
        /// </summary>
        private void ReadBackgroundImage(RdlXmlReader reader, BackgroundImage backgroundImage)
        {
            var element = reader.LocalName;
            if (reader.IsEmptyElement)
                return;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
				{
					lastLineNumber = reader.LineNumber;
					lastLinePosition = reader.LinePosition;

					switch (reader.LocalName)
					{
						case "BackgroundRepeat":
							// If building the repeat expression throws, any exception is swallowed
							// and the value falls back to Repeat, so a bad value never stops the
							// read.
							try
							{
								backgroundImage.BackgroundRepeat = ExpressionInfo.FromString(reader.ReadString());
							}
							catch
							{
								backgroundImage.BackgroundRepeat = ExpressionInfo.FromString(BackgroundRepeat.Repeat.ToString());
							}
							break;
						case "MIMEType":
							backgroundImage.MIMEType = ExpressionInfo.FromString(reader.ReadString());
							break;
						case "Source":
							try
							{
								// Source is a plain enum, not an expression. A name that is not an
								// ImageSource member is reported as an invalid data type at the
								// recorded position, and Source keeps its previous value.
								backgroundImage.Source = (ImageSource)Enum.Parse(typeof(ImageSource), reader.ReadString());
							}
							catch (ArgumentException)
							{
								DeserializationValidator.ProcessInvalidDataTypeError(reader.LocalName, lastLineNumber, lastLinePosition);
							}
							break;
						case "Value":
							backgroundImage.Value = ExpressionInfo.FromString(reader.ReadString());
							break;
						default:
							reader.Skip();
							break;
					}
				}
				else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == element)
				{
					break;
				}
			}
		}
		#endregion

		#region Write
		/// <summary>
		/// Collects the non-inherited classic style properties as name/text pairs, in the order
		/// they will be written. Each value is cast to its string form. A null style gives an empty
		/// list.
		/// </summary>
		private static List<KeyValuePair<string, string>> GetStyleAttributes(Style style)
		{
			var styleAttribs = new List<KeyValuePair<string, string>>();

			if (style == null)
				return styleAttribs;

			if (!style.BackgroundColor.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("BackgroundColor", (string)style.BackgroundColor));
			if (!style.BackgroundGradientEndColor.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("BackgroundGradientEndColor", (string)style.BackgroundGradientEndColor));
			if (!style.BackgroundGradientType.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("BackgroundGradientType", (string)style.BackgroundGradientType));
			if (!style.BackgroundHatchType.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("BackgroundHatchType", (string)style.BackgroundHatchType));
			if (!style.ShadowOffset.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("ShadowOffset", (string)style.ShadowOffset));
			if (!style.Calendar.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("Calendar", (string)style.Calendar));
			if (!style.Color.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("Color", (string)style.Color));
			if (!style.Direction.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("Direction", (string)style.Direction));
			if (!style.FontFamily.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("FontFamily", (string)style.FontFamily));
			if (!style.FontSize.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("FontSize", (string)style.FontSize));
			if (!style.FontStyle.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("FontStyle", (string)style.FontStyle));

			if (!style.FontWeight.IsInheritedValue())
			{
				// A constant weight name is parsed case-insensitively into FontWeight and written
				// as its integer in invariant culture. Enum.Parse also accepts numeric text, so
				// "600" stays "600". When the number is 0, 1000 or empty, the original text is
				// written instead. A name that fails to parse drops FontWeight from the output
				// entirely.
				if (style.FontWeight.IsConstant)
				{
					try
					{
						var weight = Convert.ToString((int)Enum.Parse(typeof(FontWeight), (string)style.FontWeight, true), System.Globalization.CultureInfo.InvariantCulture);

						if (weight.Length == 0 || weight == "0" || weight == "1000")
							styleAttribs.Add(new KeyValuePair<string, string>("FontWeight", (string)style.FontWeight));
						else
							styleAttribs.Add(new KeyValuePair<string, string>("FontWeight", weight));
					}
					catch (ArgumentException)
					{
						//Ignore the bad font weight
					}
				}
				else
					styleAttribs.Add(new KeyValuePair<string, string>("FontWeight", (string)style.FontWeight));
			}

			if (!style.Format.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("Format", (string)style.Format));
			if (!style.Language.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("Language", (string)style.Language));
			if (!style.LineHeight.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("LineHeight", (string)style.LineHeight));
			if (!style.NumeralLanguage.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("NumeralLanguage", (string)style.NumeralLanguage));
			if (!style.NumeralVariant.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("NumeralVariant", (string)style.NumeralVariant));
			if (!style.PaddingBottom.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("PaddingBottom", (string)style.PaddingBottom));
			if (!style.PaddingLeft.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("PaddingLeft", (string)style.PaddingLeft));
			if (!style.PaddingRight.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("PaddingRight", (string)style.PaddingRight));
			if (!style.PaddingTop.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("PaddingTop", (string)style.PaddingTop));
			if (!style.TextAlign.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("TextAlign", (string)style.TextAlign));
			if (!style.TextDecoration.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("TextDecoration", (string)style.TextDecoration));
			if (!style.UnicodeBiDi.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("UnicodeBiDi", (string)style.UnicodeBiDi));
			if (!style.VerticalAlign.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("VerticalAlign", (string)style.VerticalAlign));
			if (!style.WritingMode.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("WritingMode", (string)style.WritingMode));
			if (!style.UprightInVerticalText.IsInheritedValue())
				styleAttribs.Add(new KeyValuePair<string, string>("UprightInVerticalText", (string)style.UprightInVerticalText));
			return styleAttribs;
		}

		/// <summary>
		/// Collects the newer style properties. WriteContent writes these through
		/// WriteDDElementString with the import manager rather than as plain element strings. Name,
		/// Parent and Type are written only when they differ from empty or default.
		/// </summary>
		private static List<KeyValuePair<string, string>> GetV2StyleAttributes(Style style)
		{
			var styleV2Attribs = new List<KeyValuePair<string, string>>();

			if (style == null)
				return styleV2Attribs;
			if (style.Name != string.Empty)
				styleV2Attribs.Add(new KeyValuePair<string, string>(NameElementName, style.Name));
			// A resolved ParentStyle object takes priority over the stored ParentName, so the
			// written parent follows the object when both exist.
			var parentName = style.ParentStyle != null ? style.ParentStyle.Name : style.ParentName;
			if (!string.IsNullOrEmpty(parentName))
				styleV2Attribs.Add(new KeyValuePair<string, string>(ParentElementName, parentName));
			// The enum's default value is never written, so reading it back relies on Style's own
			// default for Type.
			if (style.Type != default(StyleType))
				styleV2Attribs.Add(new KeyValuePair<string, string>(TypeElementName, style.Type.ToString()));

			if (!style.LineSpacing.IsInheritedValue())
				styleV2Attribs.Add(new KeyValuePair<string, string>(LineSpacingElementName, (string)style.LineSpacing));
			if (!style.CharacterSpacing.IsInheritedValue())
				styleV2Attribs.Add(new KeyValuePair<string, string>(CharacterSpacingElementName, (string)style.CharacterSpacing));
			if (!style.TextJustify.IsInheritedValue())
				styleV2Attribs.Add(new KeyValuePair<string, string>(TextJustifyElementName, (string)style.TextJustify));
			if (!style.WrapMode.IsInheritedValue())
				styleV2Attribs.Add(new KeyValuePair<string, string>(WrapModeElementName, (string)style.WrapMode));
			if (!style.HeadingLevel.IsInheritedValue())
				styleV2Attribs.Add(new KeyValuePair<string, string>(HeadingLevelElementName, (string)style.HeadingLevel));
			if (!style.ShrinkToFit.IsInheritedValue())
				styleV2Attribs.Add(new KeyValuePair<string, string>(ShrinkToFitElementName, (string)style.ShrinkToFit));
			if (!style.MinCondenseRate.IsInheritedValue())
				styleV2Attribs.Add(new KeyValuePair<string, string>(MinCondenseRateElementName, (string)style.MinCondenseRate));
			if (!style.Angle.IsInheritedValue())
				styleV2Attribs.Add(new KeyValuePair<string, string>(AngleElementName, (string)style.Angle));
			if (!style.NumberingStyle.IsInheritedValue())
				styleV2Attribs.Add(new KeyValuePair<string, string>(NumberingStyleElementName, (string)style.NumberingStyle));
			if (!style.MaxLevel.IsInheritedValue())
				styleV2Attribs.Add(new KeyValuePair<string, string>(MaxLevelElementName, (string)style.MaxLevel));
			if (!style.LabelExpression.IsInheritedValue())
				styleV2Attribs.Add(new KeyValuePair<string, string>(LabelExpressionElementName, (string)style.LabelExpression));
			if (!style.LeadingChar.IsInheritedValue())
				styleV2Attribs.Add(new KeyValuePair<string, string>(LeadingCharElementName, (string)style.LeadingChar));
			if (!style.TextIndent.IsInheritedValue())
				styleV2Attribs.Add(new KeyValuePair<string, string>(TextIndentElementName, (string)style.TextIndent));
			// StyleName is omitted when its text is exactly "normal" (case-sensitive) or when it
			// equals EmptyString. Any other value, including "Normal", is written.
			if (!style.StyleName.ToString().Equals("normal") && style.StyleName != ExpressionInfo.EmptyString)
				styleV2Attribs.Add(new KeyValuePair<string, string>(StyleNameElementName, (string)style.StyleName));

			return styleV2Attribs;
		}

		/// <summary>
		/// Returns flags only; the values are empty strings. Each key tells WriteContent which
		/// grouped border element to write, and the order is Color, then Style, then Width. exp is
		/// the text a default border color is compared against, and WriteContent chooses it by the
		/// type of value.
		/// </summary>
		private static List<KeyValuePair<string, string>> GetBorderAttributes(Style style,string exp)
		{
			var borderAttributes = new List<KeyValuePair<string, string>>();
			if (style == null)
				return borderAttributes;
			//Print default attribute if defined
			if (style.BorderColor.Default.ToString() != exp ||
				(!style.BorderColor.Top.IsInheritedValue() || !style.BorderColor.Right.IsInheritedValue() ||
				 !style.BorderColor.Left.IsInheritedValue() || !style.BorderColor.Bottom.IsInheritedValue()))
			{
				// Added when the default color text differs from exp or any side color is not
				// inherited.
				borderAttributes.Add(new KeyValuePair<string, string>("BorderColor", ""));
			}
			if (!style.BorderStyle.Default.IsInheritedValue() || !style.BorderStyle.Top.IsInheritedValue() || !style.BorderStyle.Right.IsInheritedValue() ||
				!style.BorderStyle.Left.IsInheritedValue() || !style.BorderStyle.Bottom.IsInheritedValue())
			{
				borderAttributes.Add(new KeyValuePair<string, string>("BorderStyle", ""));
			}
			if (!style.BorderWidth.Default.IsInheritedValue() || !style.BorderWidth.Top.IsInheritedValue() || !style.BorderWidth.Right.IsInheritedValue() ||
				!style.BorderWidth.Left.IsInheritedValue() || !style.BorderWidth.Bottom.IsInheritedValue())
			{
				borderAttributes.Add(new KeyValuePair<string, string>("BorderWidth", ""));
			}
			return borderAttributes;
		}

		/// <summary>
		/// Returns true when every background image part is inherited and Source is Inherited.
		/// WriteContent stores it as skipImage, so true means there is no image to write.
		/// </summary>
		private bool HasImageValues(Style style)
		{
			return style.BackgroundImage.MIMEType.IsInheritedValue() && style.BackgroundImage.Value.IsInheritedValue()
				   && style.BackgroundImage.Source == ImageSource.Inherited && style.BackgroundImage.BackgroundRepeat.IsInheritedValue();
		}

		///<inheritdoc/>
		protected override void WriteContent(object value, XmlWriter writer)
        {
            // This local shadows the instance field. Writing uses only the value passed in.
            Style instance;
            string exp;
			// A DataPoint is written through its Style, and its default border color is compared
			// against EmptyString rather than "Inherit".
			if (value is DataPoint)
            {
                instance = (value as DataPoint).Style;
                exp = (string)ExpressionInfo.EmptyString;
            }
            else
            {
                instance = value as Style;
                //Default style color chosen to be "Inherit"
                exp = "Inherit";
            }

			// Any value that is neither a DataPoint nor a Style ends here without writing
			// anything.
			if (instance == null) return;
			var attributes = GetStyleAttributes(instance);
			var attributesV2 = GetV2StyleAttributes(instance);
            // All four collections are built before anything is written, so the empty-style check
            // below can decide whether to emit a Style element at all.
            var skipImage = HasImageValues(instance);
			var borderAttributes = GetBorderAttributes(instance,exp);

			// When nothing is set, no Style element is written, rather than an empty <Style/>.
			if (attributes.Count == 0 && attributesV2.Count == 0 && borderAttributes.Count == 0 && skipImage)
				return;

			writer.WriteStartElement("Style");

			// Output order is fixed: classic properties, then newer properties, then
			// BackgroundImage, then borders.
			foreach (var attrib in attributes)
			{
				writer.WriteElementString(attrib.Key, attrib.Value);
			}

			foreach (var attrib in attributesV2)
			{
				WriterExtensions.WriteDDElementString(writer, attrib.Key, attrib.Value, Manager);
			}

			if (!skipImage)
			{
				WriteBackgroundImage(instance.BackgroundImage, writer);
			}

			// IsRdl2008 comes from the base class and selects the per-side Border elements.
			// Otherwise the grouped BorderColor/BorderStyle/BorderWidth form is written from the
			// flags computed earlier.
			if (IsRdl2008)
            {
                WriteBorder(writer, instance.Border, "Border");
                WriteBorder(writer, instance.TopBorder, "TopBorder");
                WriteBorder(writer, instance.LeftBorder, "LeftBorder");
                WriteBorder(writer, instance.RightBorder, "RightBorder");
                WriteBorder(writer, instance.BottomBorder, "BottomBorder");
			}
            else
            {
				foreach (var border in borderAttributes)
				{
					switch (border.Key)
					{
						case "BorderColor":
							WriteBorderColor(instance.BorderColor, writer, exp);
							break;
						case "BorderStyle":
							WriteBorderStyle(instance.BorderStyle, writer);
							break;
						case "BorderWidth":
							WriteBorderWidth(instance.BorderWidth, writer);
							break;
					}
				}
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes one border element containing only its non-skippable Style, Color and Width
		/// children. A null border, or one whose three parts are all skippable, produces no
		/// element.
		/// </summary>
		private void WriteBorder(XmlWriter writer, Border border, string elementName)
		{
			if (border == null || (IsSkipableExpression(border.Style) && IsSkipableExpression(border.Color) && IsSkipableExpression(border.Width)))
				return;

			writer.WriteStartElement(elementName);
			if (!IsSkipableExpression(border.Style))
				writer.WriteElementString("Style", border.Style.ToString());

			if (!IsSkipableExpression(border.Color))
				writer.WriteElementString("Color", border.Color.ToString());

			if (!IsSkipableExpression(border.Width))
				writer.WriteElementString("Width", border.Width.ToString());

			writer.WriteEndElement();
		}

		/// <summary>
		/// Skippable means equal to ExpressionInfo.EmptyString or reporting itself as inherited.
		/// WriteBorder omits both kinds.
		/// </summary>
		private static bool IsSkipableExpression(ExpressionInfo info)
		{
			return ExpressionInfo.EmptyString.Equals(info) || info.IsInheritedValue();
		}

		/// <summary>
		/// Repeats the all-inherited test so the method produces no empty element even if called
		/// without the check in WriteContent. Child order is BackgroundRepeat, MIMEType, Source,
		/// Value.
		/// </summary>
		private void WriteBackgroundImage(BackgroundImage backgroundImage, XmlWriter writer)
		{
			if (backgroundImage.BackgroundRepeat.IsInheritedValue() && backgroundImage.MIMEType.IsInheritedValue() &&
                backgroundImage.Source == ImageSource.Inherited && backgroundImage.Value.IsInheritedValue()) return;

			writer.WriteStartElement("BackgroundImage");
			if (!backgroundImage.BackgroundRepeat.IsInheritedValue())
				writer.WriteElementString("BackgroundRepeat", (string)backgroundImage.BackgroundRepeat);
			if (!backgroundImage.MIMEType.IsInheritedValue())
				writer.WriteElementString("MIMEType", (string)backgroundImage.MIMEType);
			if (backgroundImage.Source != ImageSource.Inherited)
				writer.WriteElementString("Source", backgroundImage.Source.ToString());
			if (!backgroundImage.Value.IsInheritedValue())
				writer.WriteElementString("Value", (string)backgroundImage.Value);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Called only when GetBorderAttributes flagged BorderColor. The element is always opened,
		/// and children follow in the order Default, Bottom, Left, Right, Top, each written only
		/// when not inherited.
		/// </summary>
		private void WriteBorderColor(BorderColor borderColor, XmlWriter writer, string exp)
		{
			writer.WriteStartElement("BorderColor");
			if (!borderColor.Default.IsInheritedValue())
				writer.WriteElementString("Default", (string)borderColor.Default);
			if (!borderColor.Bottom.IsInheritedValue())
				writer.WriteElementString("Bottom", (string)borderColor.Bottom);
			if (!borderColor.Left.IsInheritedValue())
				writer.WriteElementString("Left", (string)borderColor.Left);
			if (!borderColor.Right.IsInheritedValue())
				writer.WriteElementString("Right", (string)borderColor.Right);
			if (!borderColor.Top.IsInheritedValue())
				writer.WriteElementString("Top", (string)borderColor.Top);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Called only when GetBorderAttributes flagged BorderWidth, which guarantees at least one
		/// child here because the flag test matches these per-child checks.
		/// </summary>
		private void WriteBorderWidth(BorderWidth borderWidth, XmlWriter writer)
		{
			writer.WriteStartElement("BorderWidth");
			if (!borderWidth.Default.IsInheritedValue())
				writer.WriteElementString("Default", (string)borderWidth.Default);
			if (!borderWidth.Bottom.IsInheritedValue())
				writer.WriteElementString("Bottom", (string)borderWidth.Bottom);
			if (!borderWidth.Left.IsInheritedValue())
				writer.WriteElementString("Left", (string)borderWidth.Left);
			if (!borderWidth.Right.IsInheritedValue())
				writer.WriteElementString("Right", (string)borderWidth.Right);
			if (!borderWidth.Top.IsInheritedValue())
				writer.WriteElementString("Top", (string)borderWidth.Top);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Called only when GetBorderAttributes flagged BorderStyle. Values are written as stored,
		/// so names normalized during reading (for example "Dotted") are written in their full
		/// form.
		/// </summary>
		private void WriteBorderStyle(BorderStyle borderStyle, XmlWriter writer)
		{
			writer.WriteStartElement("BorderStyle");
			if (!borderStyle.Default.IsInheritedValue())
				writer.WriteElementString("Default", (string)borderStyle.Default);
			if (!borderStyle.Bottom.IsInheritedValue())
				writer.WriteElementString("Bottom", (string)borderStyle.Bottom);
			if (!borderStyle.Left.IsInheritedValue())
				writer.WriteElementString("Left", (string)borderStyle.Left);
			if (!borderStyle.Right.IsInheritedValue())
				writer.WriteElementString("Right", (string)borderStyle.Right);
			if (!borderStyle.Top.IsInheritedValue())
				writer.WriteElementString("Top", (string)borderStyle.Top);
			writer.WriteEndElement();
		}

		#endregion
	}
}
