/*
 * Reads and writes the Style element of an RDL report definition, mapping each child element to a
 * property of a page report Style object. ReadCore walks the children with one reader and hands
 * border groups, single borders and the background image to helper readers. Each helper consumes
 * its own subtree up to the matching end tag, so ReadCore's loop resumes past that subtree. Most
 * values become ExpressionInfo objects, and length-like values are range-checked through
 * ValueValidator. WriteCore works the other way: three Collect methods build ordered name/value
 * lists of non-inherited properties, and the element is written only if a list is non-empty or the
 * background image is not fully inherited. Reading also updates per-instance state: the position
 * of the current element for error reports, and whether a BorderColor Default was seen.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using System.Xml;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	using Border = GrapeCity.ActiveReports.PageReportModel.Border;
	/// <summary>
	/// Serializer for the Style element and the Style type; it either fills a Style it was given or
	/// creates a new one on each read.
	/// </summary>
	internal sealed class StyleSerializer : ObjectSerializer
	{
		/// <summary>
		/// Element names shared by ReadCore's switch and CollectStyle2008Properties, so a property
		/// read under one of these names is written back under the same spelling.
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
		/// Without an instance, each ReadCore call creates and returns a fresh Style.
		/// </summary>
		public StyleSerializer(RdlSerializationContext manager) : base(manager) { }
		/// <summary>
		/// With an instance, ReadCore fills that object in place and returns it, so properties
		/// absent from the XML keep the values the object already had.
		/// </summary>
		public StyleSerializer(RdlSerializationContext manager, GrapeCity.ActiveReports.PageReportModel.Style instance)  
			: base(manager)
		{
			_t = instance;
		}

		/// <summary>
		/// Target supplied by the second constructor; null when the first constructor is used.
		/// </summary>
		private readonly GrapeCity.ActiveReports.PageReportModel.Style _t;
		/// <summary>
		/// Line and column of the child element being read, refreshed at each start tag so
		/// NumeralVariant and background Source errors can report where the bad value sits.
		/// </summary>
		private int _linenumber;
		private int _linepos;
		/// <summary>
		/// ReadCore's loop ends at the end tag with this local name.
		/// </summary>
		public override string ElementName => "Style";
		public override Type ObjectType => typeof(GrapeCity.ActiveReports.PageReportModel.Style);

		/// <summary>
		/// Reads children until the closing Style tag. Each known child is read as text with
		/// ReadString and converted, while an unknown child is passed over whole with Skip, so its
		/// contents never reach the switch.
		/// </summary>
		protected override object ReadCore(RdlXmlReader rdl)
		{
			var ret = _t ?? new GrapeCity.ActiveReports.PageReportModel.Style();
			// Reset on every read so DefaultBorderColorMissing describes only the element just
			// read; ReadStyleBorderColor clears it when it meets a Default child.
			this._isDefaultBorderColorMissing = true;

			// A self-closing <Style/> has no children and no end tag, so the loop must not start;
			// otherwise it would read on into the nodes that follow the element.
			if (rdl.IsEmptyElement)
				return ret;

			while (rdl.Read())
			{
				if (rdl.NodeType == XmlNodeType.Element)
				{
					// Taken before ReadString moves the reader, so the stored position is that of
					// the child's start tag.
					_linenumber = rdl.LineNumber;
					_linepos = rdl.LinePosition;

					switch (rdl.LocalName)
					{
						case NameElementName: ret.Name = rdl.ReadString(); break;
						case ParentElementName: ret.ParentName = rdl.ReadString(); break;
						// Enum.Parse here is case-sensitive and throws ArgumentException on a name
						// that is not a StyleType member.
						case TypeElementName: ret.Type = (StyleType)Enum.Parse(typeof(StyleType), rdl.ReadString()); break;
						// LineSpacing and CharacterSpacing use the report-wide length limits
						// converted to points, unlike the fixed numeric ranges used for FontSize,
						// padding and LineHeight below.
						case LineSpacingElementName: ret.LineSpacing = ValueValidator.ValidateLengthExpression(rdl.ReadString(), LineSpacingElementName, ReportValidator.lengthMin.ToPoints(), ReportValidator.lengthMax.ToPoints()); break;
						case CharacterSpacingElementName: ret.CharacterSpacing = ValueValidator.ValidateLengthExpression(rdl.ReadString(), CharacterSpacingElementName, ReportValidator.lengthMin.ToPoints(), ReportValidator.lengthMax.ToPoints()); break;
						case TextJustifyElementName: ret.TextJustify = ExpressionInfo.Parse(rdl.ReadString()); break;
						case WrapModeElementName: ret.WrapMode = ExpressionInfo.Parse(rdl.ReadString()); break;
						case StyleNameElementName: ret.StyleName = ExpressionInfo.Parse(rdl.ReadString()); break;
						case HeadingLevelElementName: ret.HeadingLevel = ExpressionInfo.Parse(rdl.ReadString()); break;
						case ShrinkToFitElementName: ret.ShrinkToFit = ExpressionInfo.Parse(rdl.ReadString()); break;
						// MinCondenseRate is parsed with an Integer result type; the other plain
						// expressions in this switch use the default overload.
						case MinCondenseRateElementName: ret.MinCondenseRate = ExpressionInfo.Parse(rdl.ReadString(), ExpressionResultType.Integer); break;
						case AngleElementName: ret.Angle = ExpressionInfo.Parse(rdl.ReadString()); break;
						case NumberingStyleElementName: ret.NumberingStyle = ExpressionInfo.Parse(rdl.ReadString()); break;
						case MaxLevelElementName: ret.MaxLevel = ExpressionInfo.Parse(rdl.ReadString()); break;
						case LabelExpressionElementName: ret.LabelExpression = ExpressionInfo.Parse(rdl.ReadString()); break;
						case LeadingCharElementName: ret.LeadingChar = ExpressionInfo.Parse(rdl.ReadString()); break;
						case TextIndentElementName: ret.TextIndent = ExpressionInfo.Parse(rdl.ReadString()); break;
						// The three border groups are filled into the objects the Style already
						// holds rather than replaced, so a side missing from the XML keeps its
						// prior value.
						case "BorderColor": ReadStyleBorderColor(rdl, ret.BorderColor); break;
						case "BorderStyle": ReadStyleBorderStyle(rdl, ret.BorderStyle); break;
						case "BorderWidth": ReadStyleBorderWidth(rdl, ret.BorderWidth); break;
						case "BackgroundColor": ret.BackgroundColor = ExpressionInfo.Parse(rdl.ReadString()); break;

						case "BackgroundGradientType": ret.BackgroundGradientType = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "BackgroundGradientEndColor": ret.BackgroundGradientEndColor = ExpressionInfo.Parse(rdl.ReadString()); break;
						// Like the border groups, the existing BackgroundImage object is filled in
						// place.
						case "BackgroundImage": ReadStyleBackgroundImage(rdl, ret.BackgroundImage); break;
						case "BackgroundHatchType": ret.BackgroundHatchType = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "FontStyle": ret.FontStyle = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "FontFamily": ret.FontFamily = ExpressionInfo.Parse(rdl.ReadString()); break;
						// FontSize must lie between 1 and 200 and LineHeight, further down,
						// between 1 and 1000.
						case "FontSize": ret.FontSize = ValueValidator.ValidateLengthExpression(rdl.ReadString(), "FontSize", 1f, 200f); break;
						case "FontWeight": ret.FontWeight = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "Format": ret.Format = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "ShadowOffset": ret.ShadowOffset = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "TextDecoration": ret.TextDecoration = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "TextAlign": ret.TextAlign = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "VerticalAlign": ret.VerticalAlign = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "Color": ret.Color = ExpressionInfo.Parse(rdl.ReadString()); break;
						// Padding allows 0 to 1000, so zero padding passes while a zero font size
						// or line height does not.
						case "PaddingLeft": ret.PaddingLeft = ValueValidator.ValidateLengthExpression(rdl.ReadString(), "PaddingLeft", 0f, 1000f); break;
						case "PaddingRight": ret.PaddingRight = ValueValidator.ValidateLengthExpression(rdl.ReadString(), "PaddingRight", 0f, 1000f); break;
						case "PaddingTop": ret.PaddingTop = ValueValidator.ValidateLengthExpression(rdl.ReadString(), "PaddingTop", 0f, 1000f); break;
						case "PaddingBottom": ret.PaddingBottom = ValueValidator.ValidateLengthExpression(rdl.ReadString(), "PaddingBottom", 0f, 1000f); break;
						case "LineHeight": ret.LineHeight = ValueValidator.ValidateLengthExpression(rdl.ReadString(), "LineHeight", 1f, 1000f); break;
						case "Direction": ret.Direction = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "WritingMode": ret.WritingMode = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "UprightInVerticalText": ret.UprightInVerticalText = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "Language": ret.Language = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "UnicodeBiDi": ret.UnicodeBiDi = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "Calendar": ret.Calendar = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "NumeralLanguage": ret.NumeralLanguage = ExpressionInfo.Parse(rdl.ReadString()); break;
						// Only a constant can be range-checked at load time: it is evaluated and
						// its text checked against 1 to 7, using the start-tag position for any
						// error. For example a constant 3 passes, while 9 is handed to
						// ValidateInteger outside its range; a non-constant expression is stored
						// with no check.
						case "NumeralVariant":
							var expressionInfo = ExpressionInfo.Parse(rdl.ReadString(), ExpressionResultType.Integer);
							if (expressionInfo.IsConstant)
							{
								ValueValidator.ValidateInteger(expressionInfo.EvalConst(false).ToString(), "NumeralVariant", 1, 7, _linenumber, _linepos);
							}

							ret.NumeralVariant = expressionInfo;
							break;
						// Each single-border element is read into a new Border object that
						// replaces whatever the Style held.
						case "Border": ret.Border = ReadBorder(rdl); break;
						case "TopBorder": ret.TopBorder = ReadBorder(rdl); break;
						case "LeftBorder": ret.LeftBorder = ReadBorder(rdl); break;
						case "RightBorder": ret.RightBorder = ReadBorder(rdl); break;
						case "BottomBorder": ret.BottomBorder = ReadBorder(rdl); break;							
						default: rdl.Skip(); break;
					}
				}
				else if (rdl.NodeType == XmlNodeType.EndElement && ElementName == rdl.LocalName)
				{
					// A nested end tag named Style, such as the one inside a Border, is never
					// current at this check, because ReadBorder reads up to its own end tag before
					// returning.
					break;
				}
			}

			return ret;
		}

		/// <summary>
		/// Reads one Border, TopBorder, LeftBorder, RightBorder or BottomBorder element into a new
		/// Border. The element's name is kept before reading so the loop stops at the matching end
		/// tag. Style, Color and Width are parsed as plain expressions with no range check, and an
		/// empty element yields a Border with nothing set.
		/// </summary>
		private Border ReadBorder(RdlXmlReader rdl)
		{
			var localName = rdl.LocalName;
			var ret = new Border();

			if (!rdl.IsEmptyElement)
			{
				while (rdl.Read())
				{
					if (rdl.NodeType == XmlNodeType.Element)
					{
						_linenumber = rdl.LineNumber;
						_linepos = rdl.LinePosition;

						switch (rdl.LocalName)
						{
							case "Style": ret.Style = ExpressionInfo.Parse(rdl.ReadString()); break;
							case "Color":
								ret.Color = ExpressionInfo.Parse(rdl.ReadString()); break;
							case "Width":
								ret.Width = ExpressionInfo.Parse(rdl.ReadString()); break;
							default: rdl.Skip(); break;
						}
					}
					else if (rdl.NodeType == XmlNodeType.EndElement && rdl.LocalName == localName)
					{
						break;
					}
				}
			}

			return ret;
		}
		
		/// <summary>
		/// Fills the sides of the given BorderWidth. Default is always checked against 0.25 to 20,
		/// while the four sides go through ParseToExpressionInfoIfNotEmpty, so an empty side is
		/// kept as an empty string instead of failing the range check.
		/// </summary>
		private void ReadStyleBorderWidth(RdlXmlReader rdl, BorderWidth borderWidth)
		{
			var localname = rdl.LocalName;
			// A self-closing <BorderWidth/> has no children or end tag, so reading stops here. The
			// same holds for the other ReadStyleBorder methods and the background image reader.
			if (rdl.IsEmptyElement)
				return;
			while (rdl.Read())
			{
				if (rdl.NodeType == XmlNodeType.Element)
				{
					switch (rdl.LocalName)
					{
						case "Bottom": borderWidth.Bottom = ParseToExpressionInfoIfNotEmpty(rdl.ReadString(), "Bottom", 0.25f, 20f); break;
						case "Top": borderWidth.Top = ParseToExpressionInfoIfNotEmpty(rdl.ReadString(), "Top", 0.25f, 20f); break;
						case "Right": borderWidth.Right = ParseToExpressionInfoIfNotEmpty(rdl.ReadString(), "Right", 0.25f, 20f); break;
						case "Left": borderWidth.Left = ParseToExpressionInfoIfNotEmpty(rdl.ReadString(), "Left", 0.25f, 20f); break;
						case "Default": borderWidth.Default = ValueValidator.ValidateLengthExpression(rdl.ReadString(), "Default", 0.25f, 20f); break;							
						default: rdl.Skip(); break;
					}
				}
				else if (rdl.NodeType == XmlNodeType.EndElement && rdl.LocalName == localname)
				{
					break;
				}
			}
		}
		/// <summary>
		/// FromString is used only to test for empty text. For example an empty value becomes
		/// EmptyString without validation, while a value such as 2pt is validated against the range
		/// passed in, here 0.25 to 20.
		/// </summary>
		private static ExpressionInfo ParseToExpressionInfoIfNotEmpty(string value, string propertyName, float propertyMin, float propertyMax)
		{
			if (ExpressionInfo.FromString(value).IsEmptyString == false)
				return ValueValidator.ValidateLengthExpression(value, propertyName, propertyMin, propertyMax);						
			else
				return ExpressionInfo.EmptyString;
		}

		/// <summary>
		/// Fills the sides of the given BorderStyle; every side, Default included, is read through
		/// ReadStyleBorderStyleElem.
		/// </summary>
		private void ReadStyleBorderStyle(RdlXmlReader rdl, BorderStyle borderStyle)
		{
			var localname = rdl.LocalName;
			if (rdl.IsEmptyElement)
				return;
			while (rdl.Read())
			{
				if (rdl.NodeType == XmlNodeType.Element)
				{
					switch (rdl.LocalName)
					{
						case "Bottom": borderStyle.Bottom = ReadStyleBorderStyleElem(rdl); break;
						case "Top": borderStyle.Top = ReadStyleBorderStyleElem(rdl); break;
						case "Right": borderStyle.Right = ReadStyleBorderStyleElem(rdl); break;
						case "Left": borderStyle.Left = ReadStyleBorderStyleElem(rdl); break;
						case "Default": borderStyle.Default = ReadStyleBorderStyleElem(rdl); break;							
						default: rdl.Skip(); break;
					}
				}
				else if (rdl.NodeType == XmlNodeType.EndElement && rdl.LocalName == localname)
				{
					break;
				}
			}
		}
		/// <summary>
		/// Maps the short names Dot and Dash to Dotted and Dashed before parsing, so either
		/// spelling in the input yields the same value. The match is exact and case-sensitive; any
		/// other text, an expression included, is parsed unchanged.
		/// </summary>
		private ExpressionInfo ReadStyleBorderStyleElem(RdlXmlReader rdl)
		{
			var value = rdl.ReadString();
			switch (value)
			{
				case "Dot":
					value = "Dotted";
					break;
				case "Dash":
					value = "Dashed";
					break;
			}
			return ExpressionInfo.Parse(value);
		}

		/// <summary>
		/// Fills the color sides of the given BorderColor. Only a Default child clears
		/// _isDefaultBorderColorMissing, so a BorderColor that sets only side colors still counts
		/// as missing a default.
		/// </summary>
		private void ReadStyleBorderColor(RdlXmlReader rdl, BorderColor borderColor)
		{
			var localname = rdl.LocalName;
			if (rdl.IsEmptyElement)
				return;
			while (rdl.Read())
			{
				if (rdl.NodeType == XmlNodeType.Element)
				{
					switch (rdl.LocalName)
					{
						case "Bottom": borderColor.Bottom = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "Top": borderColor.Top = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "Right": borderColor.Right = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "Left": borderColor.Left = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "Default":
							borderColor.Default = ExpressionInfo.Parse(rdl.ReadString());
							_isDefaultBorderColorMissing = false;
							break;							
						default: rdl.Skip(); break;
					}
				}
				else if (rdl.NodeType == XmlNodeType.EndElement && rdl.LocalName == localname)
				{
					break;
				}
			}
		}
		/// <summary>
		/// True until a BorderColor Default child is read, and set back to true at the start of
		/// every ReadCore call; callers read it through DefaultBorderColorMissing.
		/// </summary>
		private bool _isDefaultBorderColorMissing = true;
		public bool DefaultBorderColorMissing { get { return _isDefaultBorderColorMissing; } }

		/// <summary>
		/// Fills the given BackgroundImage, recording the start-tag position of each child for
		/// error reports.
		/// </summary>
		private void ReadStyleBackgroundImage(RdlXmlReader rdl, BackgroundImage backgroundImage)
		{
			var localname = rdl.LocalName;
			if (rdl.IsEmptyElement)
				return;
			while (rdl.Read())
			{
				if (rdl.NodeType == XmlNodeType.Element)
				{
					_linenumber = rdl.LineNumber;
					_linepos = rdl.LinePosition;
					switch (rdl.LocalName)
					{
						// Any exception while reading or parsing BackgroundRepeat is caught and
						// the value falls back to Repeat instead.
						case "BackgroundRepeat": try { backgroundImage.BackgroundRepeat = ExpressionInfo.Parse(rdl.ReadString()); } catch { backgroundImage.BackgroundRepeat = ExpressionInfo.Parse(BackgroundRepeat.Repeat.ToString()); } break;
						case "MIMEType": backgroundImage.MIMEType = ExpressionInfo.Parse(rdl.ReadString()); break;
						case "Source":
							// A Source name that is not an ImageSource member makes Enum.Parse
							// throw ArgumentException, which is reported through
							// ProcessInvalidDataTypeError with the recorded position; Source is
							// then left unassigned by this read.
							try { backgroundImage.Source = (ImageSource)Enum.Parse(typeof(ImageSource), rdl.ReadString()); }
							catch (ArgumentException) { ValueValidator.ProcessInvalidDataTypeError(rdl.LocalName, _linenumber, _linepos); }
							break;
						case "Value": backgroundImage.Value = ExpressionInfo.Parse(rdl.ReadString()); break;							
						default: rdl.Skip(); break;
					}
				}
				else if (rdl.NodeType == XmlNodeType.EndElement && rdl.LocalName == localname)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Lists the non-inherited basic properties as name/value pairs in a fixed order, which is
		/// the order WriteCore emits them in. Values rely on the conversion from ExpressionInfo to
		/// string, and a null style gives an empty list.
		/// </summary>
		private static List<KeyValuePair<string, string>> CollectStyleProperties(GrapeCity.ActiveReports.PageReportModel.Style t)
		{
			var res = new List<KeyValuePair<string, string>>();
			if (t == null) return res;

			// Collecting everything that should go before the border
			if (!t.BackgroundColor.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("BackgroundColor", t.BackgroundColor));
			if (!t.BackgroundGradientEndColor.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("BackgroundGradientEndColor", t.BackgroundGradientEndColor));
			if (!t.BackgroundGradientType.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("BackgroundGradientType", t.BackgroundGradientType));
			if (!t.BackgroundHatchType.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("BackgroundHatchType", t.BackgroundHatchType));
			if (!t.ShadowOffset.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("ShadowOffset", t.ShadowOffset));
			if (!t.Calendar.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("Calendar", t.Calendar));
			if (!t.Color.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("Color", t.Color));
			if (!t.Direction.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("Direction", t.Direction));
			if (!t.FontFamily.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("FontFamily", t.FontFamily));
			if (!t.FontSize.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("FontSize", t.FontSize));
			if (!t.FontStyle.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("FontStyle", t.FontStyle));
			if (!t.FontWeight.IsInheritedValue())
			{
				// A constant FontWeight is looked up in the FontWeight enum ignoring case and
				// written as its number in invariant culture; a numeric constant such as 700
				// parses to 700 and is written back as 700. When the number is 0 or 1000 the
				// original text is kept instead, and if parsing throws ArgumentException no
				// FontWeight entry is added at all.
				if (t.FontWeight.IsConstant)
				{
					try
					{
						var fw = Convert.ToString((int)Enum.Parse(typeof(FontWeight), t.FontWeight, true), System.Globalization.CultureInfo.InvariantCulture);
						if (fw.Length == 0 || fw == "0" || fw == "1000")
							res.Add(new KeyValuePair<string, string>("FontWeight", t.FontWeight));
						else
							res.Add(new KeyValuePair<string, string>("FontWeight", fw));
					}
					catch (ArgumentException)
					{
					}
				}
				else
				{
					// A non-constant FontWeight expression is written as it stands.
					res.Add(new KeyValuePair<string, string>("FontWeight", t.FontWeight));
				}
			}
			if (!t.Format.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("Format", t.Format));
			if (!t.Language.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("Language", t.Language));
			if (!t.LineHeight.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("LineHeight", t.LineHeight));
			if (!t.NumeralLanguage.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("NumeralLanguage", t.NumeralLanguage));
			if (!t.NumeralVariant.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("NumeralVariant", t.NumeralVariant));
			if (!t.PaddingBottom.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("PaddingBottom", t.PaddingBottom));
			if (!t.PaddingLeft.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("PaddingLeft", t.PaddingLeft));
			if (!t.PaddingRight.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("PaddingRight", t.PaddingRight));
			if (!t.PaddingTop.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("PaddingTop", t.PaddingTop));
			if (!t.TextAlign.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("TextAlign", t.TextAlign));
			if (!t.TextDecoration.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("TextDecoration", t.TextDecoration));
			if (!t.UnicodeBiDi.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("UnicodeBiDi", t.UnicodeBiDi));
			if (!t.VerticalAlign.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("VerticalAlign", t.VerticalAlign));
			if (!t.WritingMode.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("WritingMode", t.WritingMode));
			if (!t.UprightInVerticalText.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("UprightInVerticalText", t.UprightInVerticalText));
			return res;
		}

		/// <summary>
		/// Lists name, parent, type and the newer layout, list and table-of-contents properties;
		/// WriteCore writes them right after the basic list, through WriteDDElementString.
		/// </summary>
		private static List<KeyValuePair<string, string>> CollectStyle2008Properties(GrapeCity.ActiveReports.PageReportModel.Style t)
		{
			var res = new List<KeyValuePair<string, string>>();
			if (t == null) return res;


			// An empty name is left out of the output.
			if (t.Name != String.Empty)
				res.Add(new KeyValuePair<string, string>(NameElementName, t.Name));

			// A linked ParentStyle object takes precedence over the stored ParentName, so the
			// parent is written under the linked style's current name.
			var parentStr = t.ParentStyle != null ? t.ParentStyle.Name : t.ParentName;
			if (!string.IsNullOrEmpty(parentStr))
				res.Add(new KeyValuePair<string, string>(ParentElementName, parentStr));

			// A Type equal to the StyleType default value is not written.
			if (t.Type != default(StyleType))
				res.Add(new KeyValuePair<string, string>(TypeElementName, t.Type.ToString()));

			if (!t.LineSpacing.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>(LineSpacingElementName, t.LineSpacing));

			if (!t.CharacterSpacing.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>(CharacterSpacingElementName, t.CharacterSpacing));

			if (!t.TextJustify.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>(TextJustifyElementName, t.TextJustify));

			if (!t.WrapMode.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>(WrapModeElementName, t.WrapMode));

			if (!t.HeadingLevel.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>(HeadingLevelElementName, t.HeadingLevel));

			if (!t.ShrinkToFit.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>(ShrinkToFitElementName, t.ShrinkToFit));

			if (!t.MinCondenseRate.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>(MinCondenseRateElementName, t.MinCondenseRate));

			if (!t.Angle.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>(AngleElementName, t.Angle));

			//Bulleted List
			if (!t.NumberingStyle.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>(NumberingStyleElementName, t.NumberingStyle));

			if (!t.MaxLevel.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>(MaxLevelElementName, t.MaxLevel));

			if (!t.LabelExpression.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>(LabelExpressionElementName, t.LabelExpression));

			if (!t.LeadingChar.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>(LeadingCharElementName, t.LeadingChar));

			if (!t.TextIndent.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>(TextIndentElementName, t.TextIndent));

			//Table of Contents
			if (t.StyleName.ToString() != "normal" && t.StyleName != ExpressionInfo.EmptyString)
				res.Add(new KeyValuePair<string, string>(StyleNameElementName, t.StyleName));

			return res;
		}

		/// <summary>
		/// Decides which of BorderColor, BorderStyle and BorderWidth need a group element. Pair
		/// values are empty because WriteCore uses only the keys, in this order, to choose group
		/// writers. Style and width count when any of their five entries is not inherited. For
		/// color, Default is instead compared as text with def: for a plain Style def is Inherit,
		/// so a Default whose text is Inherit adds nothing, while for a data point def is the empty
		/// string, so any non-empty Default adds the group.
		/// </summary>
		private static List<KeyValuePair<string, string>> CollectStyle2008BorderProperties(GrapeCity.ActiveReports.PageReportModel.Style t, string def)
		{
			var res = new List<KeyValuePair<string, string>>();
			if (t == null) return res;

			// Collecting everything that should go after the background
			if (t.BorderColor.Default.ToString() != def || !t.BorderColor.Top.IsInheritedValue() || !t.BorderColor.Right.IsInheritedValue() || !t.BorderColor.Left.IsInheritedValue() || !t.BorderColor.Bottom.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("BorderColor", ""));
			if (!t.BorderStyle.Default.IsInheritedValue() || !t.BorderStyle.Top.IsInheritedValue() || !t.BorderStyle.Right.IsInheritedValue() || !t.BorderStyle.Left.IsInheritedValue() || !t.BorderStyle.Bottom.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("BorderStyle", ""));
			if (!t.BorderWidth.Default.IsInheritedValue() || !t.BorderWidth.Top.IsInheritedValue() || !t.BorderWidth.Right.IsInheritedValue() || !t.BorderWidth.Left.IsInheritedValue() || !t.BorderWidth.Bottom.IsInheritedValue())
				res.Add(new KeyValuePair<string, string>("BorderWidth", ""));
			return res;
		}

		/// <summary>
		/// True only when all four background image parts are inherited, in which case WriteCore
		/// leaves the BackgroundImage element out.
		/// </summary>
		private bool IsBackgroundInheritedOrNone(GrapeCity.ActiveReports.PageReportModel.Style t)
		{
			if (t.BackgroundImage.MIMEType.IsInheritedValue() && t.BackgroundImage.Value.IsInheritedValue() && t.BackgroundImage.Source == ImageSource.Inherited && t.BackgroundImage.BackgroundRepeat.IsInheritedValue())
				return true;
			return false;
		}

		/// <summary>
		/// Writes the style in this order: basic properties, 2008 properties, background image,
		/// then borders. Any object that is neither a DataPoint nor a Style, or a data point with a
		/// null style, writes nothing.
		/// </summary>
		protected override void WriteCore(object propertyValue, XmlWriter w)
		{
			GrapeCity.ActiveReports.PageReportModel.Style t;
			string def;

			// A DataPoint is written through its Style, and the branch also fixes def, the text
			// CollectStyle2008BorderProperties compares a BorderColor Default with.
			if (propertyValue is DataPoint)
			{
				t = (propertyValue as GrapeCity.ActiveReports.PageReportModel.DataPoint).Style;
				def = (string)ExpressionInfo.EmptyString;
			}
			else
			{
				t = propertyValue as GrapeCity.ActiveReports.PageReportModel.Style;
				def = "Inherit";
			}

			if (t == null) return;

			//Includes padding properties
			List<KeyValuePair<string, string>> pr = CollectStyleProperties(t);
			//Includes Name
			List<KeyValuePair<string, string>> pr2008 = CollectStyle2008Properties(t);
			bool bgInherited = IsBackgroundInheritedOrNone(t);
			//Includes BorderWidth, BorderStyle and BorderColor
			List<KeyValuePair<string, string>> borderCol2008 = CollectStyle2008BorderProperties(t, def);


			// if style element is empty - return
			if (pr.Count == 0 && pr2008.Count == 0 && borderCol2008.Count == 0 && bgInherited) return;

			// there are some elements to output
			w.WriteStartElement("Style");
			// Basic properties go through the plain XmlWriter call, while the 2008 list below goes
			// through WriteDDElementString with Manager2.
			foreach (KeyValuePair<string, string> p in pr)
				w.WriteElementString(p.Key, p.Value);

			foreach (KeyValuePair<string, string> p in pr2008)
				WriterExtensions.WriteDDElementString(w, p.Key, p.Value, Manager2);

			if (!bgInherited)
				WriteRdlDefinitionBackgroundImage(t.BackgroundImage, w);

			// Borders take one of two shapes: with IsRdl2008 the five single-border elements are
			// written, otherwise the grouped BorderColor, BorderStyle and BorderWidth elements
			// chosen by CollectStyle2008BorderProperties.
			if (IsRdl2008)
			{
				WriteRdlBorderDefinition(w, t.Border, "Border");
				WriteRdlBorderDefinition(w, t.TopBorder, "TopBorder");
				WriteRdlBorderDefinition(w, t.LeftBorder, "LeftBorder");
				WriteRdlBorderDefinition(w, t.RightBorder, "RightBorder");
				WriteRdlBorderDefinition(w, t.BottomBorder, "BottomBorder");
			}
			else
			{
				foreach (KeyValuePair<string, string> p in borderCol2008)
					switch (p.Key)
					{
						case "BorderColor": WriteRdlDefinitionBorderColor(t.BorderColor, w, def); break;
						case "BorderStyle": WriteRdlDefinitionBorderStyle(t.BorderStyle, w); break;
						case "BorderWidth": WriteRdlDefinitionBorderWidth(t.BorderWidth, w); break;
					}
			}
			w.WriteEndElement();
		}

		/// <summary>
		/// Writes one named border element holding only the parts that are neither inherited nor
		/// empty, and writes nothing when the border is null or all three parts are inherited or
		/// empty.
		/// </summary>
		private void WriteRdlBorderDefinition(XmlWriter w, Border v, string name)
		{
			if (v == null || (StyleSerializer.IsNoneOrEmpty(v.Style) && StyleSerializer.IsNoneOrEmpty(v.Color) && StyleSerializer.IsNoneOrEmpty(v.Width)))
				return;

			w.WriteStartElement(name);
			if (!StyleSerializer.IsNoneOrEmpty(v.Style))
				w.WriteElementString("Style", v.Style.ToString());
			if (!StyleSerializer.IsNoneOrEmpty(v.Color))
				w.WriteElementString("Color", v.Color.ToString());
			if (!StyleSerializer.IsNoneOrEmpty(v.Width))
				w.WriteElementString("Width", v.Width.ToString());
			w.WriteEndElement();
		}

		/// <summary>
		/// Treats both the empty-string expression and an inherited value as absent.
		/// </summary>
		private static bool IsNoneOrEmpty(ExpressionInfo exp)
		{
			return ExpressionInfo.EmptyString.Equals(exp) || exp.IsInheritedValue();
		}

		/// <summary>
		/// Applies the same all-inherited test as IsBackgroundInheritedOrNone, so a fully inherited
		/// image produces no element; otherwise only the non-inherited parts are written.
		/// </summary>
		private void WriteRdlDefinitionBackgroundImage(BackgroundImage image, XmlWriter w)
		{
			if (image.BackgroundRepeat.IsInheritedValue() && image.MIMEType.IsInheritedValue() && image.Source == ImageSource.Inherited && image.Value.IsInheritedValue())
				return;

			w.WriteStartElement("BackgroundImage");
			if (!image.BackgroundRepeat.IsInheritedValue())
				w.WriteElementString("BackgroundRepeat", image.BackgroundRepeat);
			if (!image.MIMEType.IsInheritedValue())
				w.WriteElementString("MIMEType", image.MIMEType);
			if (image.Source != ImageSource.Inherited)
				w.WriteElementString("Source", image.Source.ToString());
			if (!image.Value.IsInheritedValue())
				w.WriteElementString("Value", image.Value);
			w.WriteEndElement();
		}

		/// <summary>
		/// Always writes the BorderColor element, even if every side is inherited; WriteCore calls
		/// it only when the group was listed. Sides go out in the order Default, Bottom, Left,
		/// Right, Top.
		/// </summary>
		private void WriteRdlDefinitionBorderColor(BorderColor col, XmlWriter w, string inherit)
		{
			w.WriteStartElement("BorderColor");
			if (!col.Default.IsInheritedValue())
				w.WriteElementString("Default", col.Default);
			if (!col.Bottom.IsInheritedValue())
				w.WriteElementString("Bottom", col.Bottom);
			if (!col.Left.IsInheritedValue())
				w.WriteElementString("Left", col.Left);
			if (!col.Right.IsInheritedValue())
				w.WriteElementString("Right", col.Right);
			if (!col.Top.IsInheritedValue())
				w.WriteElementString("Top", col.Top);
			w.WriteEndElement();
		}

		/// <summary>
		/// Like the color writer, it always writes the BorderWidth element and then each
		/// non-inherited side, in the order Default, Bottom, Left, Right, Top.
		/// </summary>
		private void WriteRdlDefinitionBorderWidth(BorderWidth wid, XmlWriter w)
		{
			w.WriteStartElement("BorderWidth");
			if (!wid.Default.IsInheritedValue())
				w.WriteElementString("Default", wid.Default);
			if (!wid.Bottom.IsInheritedValue())
				w.WriteElementString("Bottom", wid.Bottom);
			if (!wid.Left.IsInheritedValue())
				w.WriteElementString("Left", wid.Left);
			if (!wid.Right.IsInheritedValue())
				w.WriteElementString("Right", wid.Right);
			if (!wid.Top.IsInheritedValue())
				w.WriteElementString("Top", wid.Top);
			w.WriteEndElement();
		}

		/// <summary>
		/// Always writes the BorderStyle element and then each non-inherited side in the same fixed
		/// order as the color and width writers.
		/// </summary>
		private void WriteRdlDefinitionBorderStyle(BorderStyle bs, XmlWriter w)
		{
			w.WriteStartElement("BorderStyle");
			if (!bs.Default.IsInheritedValue())
				w.WriteElementString("Default", bs.Default);
			if (!bs.Bottom.IsInheritedValue())
				w.WriteElementString("Bottom", bs.Bottom);
			if (!bs.Left.IsInheritedValue())
				w.WriteElementString("Left", bs.Left);
			if (!bs.Right.IsInheritedValue())
				w.WriteElementString("Right", bs.Right);
			if (!bs.Top.IsInheritedValue())
				w.WriteElementString("Top", bs.Top);
			w.WriteEndElement();
		}
	}
}
