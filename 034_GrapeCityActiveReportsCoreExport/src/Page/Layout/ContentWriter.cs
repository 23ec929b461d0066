/*
 * Builds the Word style definitions for a page report export. Write adds a new styles part and
 * appends a default style built from the report's default style. It then adds one paragraph style
 * for each stylesheet style whose name appears in a StyleName element of the report's serialized
 * RDL. CreateStyle turns constant style expressions into run and paragraph properties, with
 * CreateBorder resolving each border side against the overall border. If the rendered sections
 * hold a table-of-contents item, the first one also gets "toc N" styles, appended to the styles
 * part Write created, so that part must exist before CreateTocStyles runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using Style = DocumentFormat.OpenXml.Wordprocessing.Style;
using ReportStyle = GrapeCity.ActiveReports.PageReportModel.Style;
using Border = GrapeCity.ActiveReports.PageReportModel.Border;
using Color = DocumentFormat.OpenXml.Wordprocessing.Color;
using FontSize = DocumentFormat.OpenXml.Wordprocessing.FontSize;
using FontStyle = GrapeCity.ActiveReports.Drawing.FontStyle;
using TextDecoration = GrapeCity.ActiveReports.Drawing.FontDecoration;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using Border = GrapeCity.ActiveReports.PageReportModel.Border;
	static class ContentWriter
	{
		/// <summary>
		/// Expression text that marks a value as inherited; any border part or numbering style
		/// equal to it is left out of the Word style.
		/// </summary>
		const string InheritedValue = "Inherit";
		/// <summary>
		/// Name and id given to the style made from an unnamed report style; named styles with no
		/// parent are based on it.
		/// </summary>
		internal const string DefaultStyleName = "DefaultHiddenStyleName";

		public static void Write(WordprocessingDocument wordDocument, IReport report, Report reportDefinition, IFontNameResolver fontNameResolver, IFontTracker fontsTracker)
		{
			// A freshly added part has no root, so the Styles element is created before any style
			// is appended.
			var styleDefinitionsPart = wordDocument.MainDocumentPart.AddNewPart<StyleDefinitionsPart>("rIdStyles");
			if (styleDefinitionsPart.Styles == null)
			{
				styleDefinitionsPart.Styles = new Styles();
			}

			// The default style goes in first, because named styles without a parent point their
			// BasedOn at DefaultStyleName, which only this style defines.
			var defaultStyle = CreateStyle(ReportStyle.DefaultStyle, fontNameResolver, fontsTracker);
			styleDefinitionsPart.Styles.AppendChild(defaultStyle);

			GetUsedStyles(report, reportDefinition).ForEach(s =>
			{
				var style = CreateStyle(s, fontNameResolver, fontsTracker);
				styleDefinitionsPart.Styles.AppendChild(style);
			});

			// Only bodies of visible sections are scanned, so a TOC in a hidden section produces
			// no TOC styles.
			var rendered = ((ReportBase)report).VisibleReportSections.SelectMany(s => s.Body.AllReportItems());

			// Only the first TOC list is used, since the "toc 1" to "toc 8" names are shared by
			// the whole document.
			var firstOrDefault = rendered.OfType<ITocList>().FirstOrDefault();
			if (firstOrDefault != null)
			{
				CreateTocStyles(firstOrDefault, wordDocument, fontNameResolver);
			}
		}

		/// <summary>
		/// Finds the styles the report uses by writing the definition out as RDL and reading back
		/// every StyleName element, matched by local name in any namespace. It then keeps the
		/// stylesheet entries with those names. Without a stylesheet service the result is empty
		/// and only the default style is written. Because the stylesheet is filtered, a name used
		/// many times still yields one style.
		/// </summary>
		private static IEnumerable<ReportStyle> GetUsedStyles(this IReport i, Report report)
		{
			ResourceLocator service = i.GetService(typeof(ResourceLocator)) as ResourceLocator;
			// Falls back to a DefaultResourceLocator when the report offers none.
			var rdlString = report.ToRdlString(service ?? new DefaultResourceLocator());
			var xmlDocument = new XmlDocument();
			// DTDs are refused and no resolver is set, so loading the RDL never fetches anything
			// external.
			var xmlReaderSettings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null
			};
			xmlDocument.Load(XmlReader.Create(new System.IO.StringReader(rdlString), xmlReaderSettings));
			var selectNodes = xmlDocument.SelectNodes("//*[local-name()='StyleName']/text()");
			var usedStyles = selectNodes.Cast<XmlNode>().Select(n => n.Value);
			var styleService = i.GetService(typeof(IStyleSheetService)) as IStyleSheetService;
			if (styleService == null)
			{
				return Enumerable.Empty<ReportStyle>();
			}

			var used = styleService.StyleSheet.Where(s => usedStyles.Contains(s.Name)).ToList();
			return used;
		}

		internal static Style CreateStyle(ReportStyle reportStyle, IFontNameResolver fontNameResolver = null, IFontTracker fontTracker = null)
		{
			string name = reportStyle.Name;
			// A null or empty name marks the default style, which is written as non-primary under
			// DefaultStyleName.
			bool isDefault = string.IsNullOrEmpty(name);
			Style style = new Style
			{
				PrimaryStyle = new PrimaryStyle
				{
					Val = isDefault ? OnOffOnlyValues.Off : OnOffOnlyValues.On
				},
				Type = StyleValues.Paragraph
			};
			int headingLevel;
			// A heading level that does not parse as an integer, or is zero or less, means the
			// style is not a heading.
			bool isHeading = int.TryParse(reportStyle.HeadingLevel.ToString(), out headingLevel) && headingLevel > 0;
			style.StyleName = new StyleName
			{
				Val = (isDefault ? DefaultStyleName : reportStyle.Name)
			};
			// The id is taken before a heading gets its Word name. For example, a style "Title"
			// with level 2 keeps id "Title" but is named "heading 2", so references by the report
			// name still resolve.
			style.StyleId = style.StyleName.Val.Value;
			if (isHeading)
			{
				style.StyleName.Val = "heading " + headingLevel;
			}
			style.StyleRunProperties = new StyleRunProperties();
			style.StyleParagraphProperties = new StyleParagraphProperties();
			if (reportStyle.ParentStyle != null)
			{
				style.BasedOn = new BasedOn
				{
					Val = reportStyle.ParentStyle.Name
				};
			}
			else if (!string.IsNullOrEmpty(reportStyle.Name))
			{
				style.BasedOn = new BasedOn
				{
					Val = DefaultStyleName
				};
			}
			// Report heading levels start at 1 and Word outline levels at 0, so level 1 becomes
			// outline level 0. A constant that is not an integer makes int.Parse throw.
			if (reportStyle.HeadingLevel.ToString() != "0")
			{
				ApplyConstant(reportStyle.HeadingLevel, delegate(string h)
				{
					style.StyleParagraphProperties.OutlineLevel = new OutlineLevel
					{
						Val = new Int32Value(int.Parse(h) - 1)
					};
				});
			}
			ApplyConstant(reportStyle.FontFamily, delegate(string f)
			{
				style.StyleRunProperties.RunFonts = RunFontsFactory.gn(f, FontTypeHintValues.Default, fontNameResolver);
			});
			ApplyConstant(reportStyle.FontSize, delegate(string s)
			{
				// Word font sizes count half-points, and the cast truncates. For example, 10pt
				// gives 20, 10.5pt gives 21 and 10.3pt gives 20.6, stored as 20.
				float points = new Length(s).ToPoints();
				int num = (int)(points * 2f);
				style.StyleRunProperties.FontSize = new FontSize
				{
					Val = num.ToString(CultureInfo.InvariantCulture)
				};
			});
			ApplyConstant(reportStyle.Color, delegate(string c)
			{
				style.StyleRunProperties.Color = new Color
				{
					Val = ColorFormatter.HexColor(c)
				};
			});
			// The size of 10 is arbitrary here. The FontInfo only decodes weight, style and
			// decoration, and is reported to the tracker when one is given.
			var fontStyle = new FontInfo((string)reportStyle.FontFamily, 10f, (string)reportStyle.FontStyle, (string)reportStyle.FontWeight, (string)reportStyle.TextDecoration);
			fontTracker?.TrackFont(fontStyle);
			// Weights of 600 and above, from semibold up, map to bold.
			if ((int)fontStyle.Weight >= 600)
			{
				style.StyleRunProperties.Bold = new Bold();
			}
			if (fontStyle.Style == FontStyle.Italic)
			{
				style.StyleRunProperties.Italic = new Italic();
			}
			if ((fontStyle.Decoration & TextDecoration.Underline) != TextDecoration.None)
			{
				style.StyleRunProperties.Underline = new Underline
				{
					Val = UnderlineValues.Single
				};
			}
			// Overline is written as a double underline. Because it is assigned after the single
			// underline, it wins when both decorations are set.
			if ((fontStyle.Decoration & TextDecoration.Overline) != TextDecoration.None)
			{
				style.StyleRunProperties.Underline = new Underline
				{
					Val = UnderlineValues.Double
				};
			}
			if ((fontStyle.Decoration & TextDecoration.Linethrough) != TextDecoration.None)
			{
				style.StyleRunProperties.Strike = new Strike();
			}
			ApplyConstant(reportStyle.CharacterSpacing, delegate(string s)
			{
				Length d = new Length(s);
				style.StyleRunProperties.Spacing = new Spacing
				{
					Val = int.Parse(d.ToDocxTwips())
				};
			});
			ApplyConstant(reportStyle.TextAlign, delegate(string j)
			{
				style.StyleParagraphProperties.Justification = new Justification
				{
					Val = j.GetJustification()
				};
			});
			// The exact rule fixes each line at the given height instead of treating it as a
			// minimum.
			ApplyConstant(reportStyle.LineSpacing, delegate(string p)
			{
				style.StyleParagraphProperties.SpacingBetweenLines = new SpacingBetweenLines
				{
					LineRule = LineSpacingRuleValues.Exact,
					Line = new Length(p).ToDocxTwips()
				};
			});
			// Each side falls back to the overall border. Sides that come back null because they
			// are inherited are dropped by the Where filter below.
			OpenXmlElement[] source = new OpenXmlElement[]
			{
				CreateBorder<TopBorder>(reportStyle.TopBorder, reportStyle.Border),
				CreateBorder<LeftBorder>(reportStyle.LeftBorder, reportStyle.Border),
				CreateBorder<BottomBorder>(reportStyle.BottomBorder, reportStyle.Border),
				CreateBorder<RightBorder>(reportStyle.RightBorder, reportStyle.Border)
			};
			style.StyleParagraphProperties.ParagraphBorders = new ParagraphBorders(source.Where((e) => e != null));
			ApplyConstant(reportStyle.BackgroundColor, delegate(string c)
			{
				if (!string.IsNullOrEmpty(c))
				{
					style.StyleParagraphProperties.Shading = new Shading
					{
						Val = ShadingPatternValues.Clear,
						Fill = c.HexColor()
					};
				}
			});
			// d and reportStyle.TextIndent.ToString() are the same text here, since ApplyConstant
			// passes the expression's string.
			ApplyConstant(reportStyle.TextIndent, delegate(string d)
			{
				style.StyleParagraphProperties.Indentation = new Indentation
				{
					Left = new Length(reportStyle.TextIndent.ToString()).ToDocxTwips()
				};
			});
			// Every numbering style other than inherited or None points at numbering instance 1,
			// whichever numbering style was chosen.
			if (reportStyle.NumberingStyle.ToString() != InheritedValue && reportStyle.NumberingStyle.ToString() != NumberingStyle.None.ToString())
			{
				style.StyleParagraphProperties.NumberingProperties = new NumberingProperties
				{
					NumberingId = new NumberingId
					{
						Val = 1
					}
				};
			}
			return style;
		}

		/// <summary>
		/// Expression text is stripped of quotes, since constant strings keep them. A side whose
		/// style is empty or "None" takes the overall style, so a side cannot switch off a border
		/// set on the overall border. An empty color or width also takes the overall value. If any
		/// resolved part is the inherited marker, null is returned and the side is omitted. Width
		/// is given in eighths of a point, so 1pt becomes 8.
		/// </summary>
		private static T CreateBorder<T>(Border border, Border defaultBorder) where T : BorderType, new()
		{
			string style = border.Style.Expression.Trim(new char[]
			{
				'"'
			});
			string color = border.Color.Expression.Trim(new char[]
			{
				'"'
			});
			string width = border.Width.Expression.Trim(new char[]
			{
				'"'
			});
			string defaultStyle = defaultBorder.Style.Expression.Trim(new char[]
			{
				'"'
			});
			string defaultColor = defaultBorder.Color.Expression.Trim(new char[]
			{
				'"'
			});
			string defaultWidth = defaultBorder.Width.Expression.Trim(new char[]
			{
				'"'
			});
			string value = string.IsNullOrEmpty(style) || style == "None" ? defaultStyle : style;
			string value2 = string.IsNullOrEmpty(color) ? defaultColor : color;
			string value3 = string.IsNullOrEmpty(width) ? defaultWidth : width;
			bool isInherited = value3 == InheritedValue || value2 == InheritedValue || value == InheritedValue;
			if (isInherited)
			{
				return default(T);
			}
			BorderValues values = ColorFormatter.BorderStyleToBorderValues(value);
			string value4 = ColorFormatter.HexColor(value2);
			uint value5 = LengthConverter.ToEighthsOfPoint(new Length(value3));
			T result = Activator.CreateInstance<T>();
			result.Val = values;
			result.Color = value4;
			result.Size = value5;
			return result;
		}

		/// <summary>
		/// Only constant, non-empty and non-inherited expressions are applied; field-based
		/// expressions have no value until render time, so they leave the property unset.
		/// </summary>
		private static void ApplyConstant(ExpressionInfo expression, Action<string> apply)
		{
			if (expression.IsConstant && !expression.IsEmptyString && !expression.IsInheritedValue())
			{
				apply.Invoke(expression.ToString());
			}
		}

		/// <summary>
		/// Levels are numbered from 1 in list order, and toc styles up to 8 that the list does not
		/// cover reuse the last level. For example, three levels give toc 1 to 3 from the list and
		/// toc 4 to 8 from the third level. Lists with eight or more levels skip the fill loop.
		/// With no levels, Levels.Last() throws InvalidOperationException.
		/// </summary>
		public static void CreateTocStyles(ITocList tocList, WordprocessingDocument wordDocument, IFontNameResolver fontNameResolver)
		{
			int levelIndex = 0;
			tocList.Levels.ToList<ITocLevel>().ForEach(delegate(ITocLevel level)
			{
				Style levelStyle = CreateTocStyle(level, ++levelIndex, tocList.Width, fontNameResolver);
				wordDocument.MainDocumentPart.StyleDefinitionsPart.Styles.AppendChild(levelStyle);
			});
			var tocLevel = tocList.Levels.Last();
			for (var i = levelIndex + 1; i < 9; i++)
			{
				var s = CreateTocStyle(tocLevel, i, tocList.Width, fontNameResolver);

				wordDocument.MainDocumentPart.StyleDefinitionsPart.Styles.AppendChild(s);
			}
		}

		/// <summary>
		/// Builds the Word "toc N" style with id "TOCN", based on Normal, semi-hidden until used,
		/// with no space after each paragraph. The tab stop is derived from the level style and the
		/// list width.
		/// </summary>
		internal static Style CreateTocStyle(ITocLevel level, int levelNumber, Length width, IFontNameResolver fontNameResolver)
		{
			// Here the single underline is tested first, so it wins over overline when both are
			// set.
			var fontStyle = new FontInfo(level.Style.FontFamily, 10f, level.Style.FontStyle,
				level.Style.FontWeight, level.Style.TextDecoration);
			Style style = new Style(new OpenXmlElement[]
			{
				new StyleName
				{
					Val = "toc " + levelNumber.ToString()
				},
				new BasedOn
				{
					Val = "Normal"
				},
				new NextParagraphStyle
				{
					Val = "Normal"
				},
				new SemiHidden(),
				new UnhideWhenUsed()
			})
			{
				Type = StyleValues.Paragraph,
				StyleId = "TOC" + levelNumber.ToString(),
				StyleParagraphProperties = new StyleParagraphProperties
				{
					Justification = new Justification
					{
						Val = ColorFormatter.GetJustification(level.Style.TextJustify)
					},
					SpacingBetweenLines = new SpacingBetweenLines
					{
						After = "0"
					},
					Shading = new Shading
					{
						Val = ShadingPatternValues.Clear,
						Fill = level.Style.BackgroundColor.HexColor()
					},
					Indentation = new Indentation
					{
						Left = level.Style.PaddingLeft.ToDocxTwips()
					},
					Tabs = new Tabs(ColorFormatter.GetTabStop(level.Style, width))
				},
				StyleRunProperties = new StyleRunProperties
				{
					RunFonts = RunFontsFactory.gn(level.Style.FontFamily, FontTypeHintValues.Default, fontNameResolver),
					FontSize = new FontSize
					{
						Val = FontSizeConverter.GetOoxmlFontSize(level.Style)
					},
					Color = new Color
					{
						Val = level.Style.Color.HexColor()
					},
					Bold = ((int)fontStyle.Weight >= 600) ? new Bold() : null,
					Italic = (fontStyle.Style == FontStyle.Italic) ? new Italic() : null,
					Underline = ((fontStyle.Decoration & TextDecoration.Underline) != TextDecoration.None) ? new Underline
					{
						Val = UnderlineValues.Single
					} : (((fontStyle.Decoration & TextDecoration.Overline) != TextDecoration.None) ? new Underline
					{
						Val = UnderlineValues.Double
					} : null),
					Strike = ((fontStyle.Decoration & TextDecoration.Linethrough) != TextDecoration.None) ? new Strike() : null
				}
			};
			return style;
		}

	}
}
