/*
 * Turns the part of a formatted-text layout that falls inside one layout area into an HTML string,
 * building it as an XmlDocument with Word-style mso- CSS and VML for positioned blocks.
 * GenerateHtml starts at the report's containing block. WriteBox maps each layout box type to a
 * node, and WriteChildren walks a box's children and picks the ones that fall in the area. The
 * shared FormattedContentRange holds the current box status. WriteChildren swaps that status to a
 * child's entry before recursing and restores it afterwards, so WriteBox always reads the status
 * that belongs to the box it is given. Lengths are in twips and are divided by 1440 to get inches.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.Rendering.Bidi;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.FormattedText.Layout.Utils
{
    using BorderStyle = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.BorderStyle;
    public static class WHtmlChunkWriter
    {
		private const string VmlNamespace = "urn:schemas-microsoft-com:vml";

		public static string GenerateHtml(GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea ftLayoutArea)
		{
			// When the content range is not a FormattedContentRange, nothing is written and only
			// the bare html root is returned.
			var item = ftLayoutArea.ContentRange as FormattedContentRange;

			var report = item?.Owner as FormattedTextReportItem;
			var document = new XmlDocument();
			document.LoadXml("<html></html>");
			if (item != null)
			{
				WriteBox(report.ContainingBlock, document, document.DocumentElement, item, ftLayoutArea);
			}
			return document.OuterXml;
		}

		/// <summary>
		/// GetWHTMLStyle renames the margin properties in this list to mso- forms. A property
		/// counts as listed when its name is a substring of this text, not only when it matches an
		/// entry exactly.
		/// </summary>
		static string attributesToExclude = "margin-left;margin-right;margin-top;margin-bottom";

		/// <summary>
		/// Returns null only when the box has no computed style. A missing or empty property
		/// becomes "0" rather than being left out.
		/// </summary>
		static XmlAttribute GetStyle(XmlDocument document, string name, LayoutBox2 box)
		{
			XmlAttribute attrib = null;
			if (box.ComputedStyle() != null)
			{
				string value = box.ComputedStyle().GetPropertyValue(name);

				attrib = document.CreateAttribute(name);
				attrib.Value = string.IsNullOrEmpty(value) ? "0" : value;
			}
			return attrib;
		}

		/// <summary>
		/// Alpha is dropped and each channel becomes two lowercase hex digits, so R=255, G=0, B=128
		/// gives "#ff0080".
		/// </summary>
		static string GetCssColor(Color clr)
		{
			return string.Format(CultureInfo.InvariantCulture, "#{0}{1}{2}", clr.R.ToString("x2"), clr.G.ToString("x2"), clr.B.ToString("x2"));
		}

		/// <summary>
		/// Builds one mso border value as "color style width", using the enum name of the style and
		/// the width converted from twips. For example, 20 twips gives about 0.0139in. Casting
		/// BoxSide to int indexes the per-side arrays.
		/// </summary>
		static string GetBorderInfo(BoxStyle border, BoxSide side)
		{
			Color color = border.borderColors[(int)side];
			BorderStyle style = border.borderStyles[(int)side];
			float width = border.borderWidths[(int)side] / 1440f;

			return String.Format(CultureInfo.InvariantCulture, "{0} {1} {2}in", GetCssColor(color), style.ToString(), width);
		}

		/// <summary>
		/// Padding is written in CSS top, right, bottom, left order, and each side gets its own
		/// mso-border-*-alt value from GetBorderInfo.
		/// </summary>
		static string GetTableCellStyle(TableCell2 box)
		{
			float off_t = ((HtmlBox)box).Spacing.paddings[(int)BoxSide.Top] / 1440f;//offsetTop
			float off_r = ((HtmlBox)box).Spacing.paddings[(int)BoxSide.Right] / 1440f;//offsetRight
			float off_b = ((HtmlBox)box).Spacing.paddings[(int)BoxSide.Bottom] / 1440f;//offsetBottom
			float off_l = ((HtmlBox)box).Spacing.paddings[(int)BoxSide.Left] / 1440f;//offsetLeft

			// The cell width includes both side borders, so a 2880-twip box with 20-twip borders
			// gives 2 + 2 × 0.0139 ≈ 2.028in.
			float width = box.Size.Width / 1440f + ((HtmlBox)box).Spacing.borderWidths[(int)BoxSide.Left] / 1440f + ((HtmlBox)box).Spacing.borderWidths[(int)BoxSide.Right] / 1440f;

			return String.Format(CultureInfo.InvariantCulture,
				"padding:{0}in {1}in {2}in {3}in;"+
				"width:{4}in;"+
				"mso-border-left-alt:{5};"+
				"mso-border-top-alt:{6};"+
				"mso-border-right-alt:{7};"+
				"mso-border-bottom-alt:{8};",
				off_t, off_r, off_b, off_l, width,
				GetBorderInfo(((HtmlBox)box).Spacing, BoxSide.Left),
				GetBorderInfo(((HtmlBox)box).Spacing, BoxSide.Top),
				GetBorderInfo(((HtmlBox)box).Spacing, BoxSide.Right),
				GetBorderInfo(((HtmlBox)box).Spacing, BoxSide.Bottom));
		}

        /// <summary>
        /// Writes nothing for a null box, or for a box whose status in the current range is
        /// Complete or None. The type checks run in order and the first match wins, so a derived
        /// type must be tested before its base. An empty LocalName falls back to a default tag for
        /// each type. Box types not matched here are dropped together with their children.
        /// </summary>
        static void WriteBox(LayoutBox2 box, XmlDocument document, XmlElement containingElement, FormattedContentRange range, ILayoutArea ftLayoutArea)
        {
			if (range.CurrentBoxStatus.Status == BoxLayoutStatus.Complete || range.CurrentBoxStatus.Status == BoxLayoutStatus.None)
				return;

			if (box == null)
				return;

            XmlNode currentNode;

            string boxName = box.LocalName;

            if (box is TableBox)
            {
                currentNode = document.CreateElement(string.IsNullOrEmpty(boxName) ? "table" : boxName);

                XmlAttribute attrib = GetStyle(document, "cellspacing", box);
                if (attrib != null)
                    currentNode.Attributes.Append(attrib);

                XmlAttribute attrib1 = GetStyle(document, "cellpadding", box);
                if (attrib1 != null)
                    currentNode.Attributes.Append(attrib1);

                // The table width is the box's layout width in inches, and the same text is
                // repeated inside the style attribute.
                XmlAttribute attrib2 = document.CreateAttribute("width");
                attrib2.Value = string.Format(CultureInfo.InvariantCulture, "{0}in", box.Size.Width / 1440f);
                currentNode.Attributes.Append(attrib2);

				string styleValue = box.ComputedStyle() != null ? box.ComputedStyle().CssText : string.Empty;
				XmlAttribute attrib3 = document.CreateAttribute("style");
				// attrib and attrib1 are null for a table without a computed style, so "0" is
				// written in that case, as GetStyle does for a missing property.
				attrib3.Value = string.Format(CultureInfo.InvariantCulture,
					"{0};" +
					"mso-cellspacing:{1}in;" +
					"mso-cellpadding:{2}in;" +
					"width:{3};" +
					"mso-padding-alt:0in 0in 0in 0in;",
					styleValue, attrib?.Value ?? "0", attrib1?.Value ?? "0", attrib2.Value);
				currentNode.Attributes.Append(attrib3);

                WriteChildren((TableBox)box, document, currentNode, range, ftLayoutArea);
            }
            else if (box is BlockBox)
            {
                currentNode = document.CreateElement(string.IsNullOrEmpty(boxName) ? "tbody" : boxName);
                WriteChildren((BlockBox)box, document, currentNode, range, ftLayoutArea);
            }
            else if (box is InlineBlockLayout)
            {
                currentNode = document.CreateElement(string.IsNullOrEmpty(boxName) ? "caption" : boxName);
                WriteChildren((InlineBlockLayout)box, document, currentNode, range, ftLayoutArea);
            }
			else if (box is TableCell2)
			{
				currentNode = document.CreateElement(string.IsNullOrEmpty(boxName) ? "td" : boxName);
				// rowspan and colspan are written only when above 1, since 1 is the HTML default.
				if (((TableCell2)box).RowSpan > 1)
				{
					XmlAttribute attrib = document.CreateAttribute("rowspan");
					attrib.Value = ((TableCell2)box).RowSpan.ToString();
					currentNode.Attributes.Append(attrib);
				}

				if (((TableCell2)box).ColumnSpan > 1)
				{
					XmlAttribute attrib = document.CreateAttribute("colspan");
					attrib.Value = ((TableCell2)box).ColumnSpan.ToString();
					currentNode.Attributes.Append(attrib);
				}

				XmlAttribute attrib3 = document.CreateAttribute("style");
				attrib3.Value = GetTableCellStyle((TableCell2)box);
				currentNode.Attributes.Append(attrib3);

				WriteChildren((TableCell2)box, document, currentNode, range, ftLayoutArea);
			}
			else if (box is BlockContainerBox)
			{
				currentNode = document.CreateElement(string.IsNullOrEmpty(boxName) ? "tr" : boxName);
				WriteChildren((BlockContainerBox)box, document, currentNode, range, ftLayoutArea);
			}
			else if (box is LinkBox)
			{
				if (string.IsNullOrEmpty(boxName))
				{
					currentNode = document.CreateElement("a");
				}
				else
				{
					currentNode = document.CreateElement(boxName);
				}
				if (!string.IsNullOrEmpty(((LinkBox)box).Href))
				{
					XmlAttribute attrib1 = document.CreateAttribute("href");
					attrib1.Value = ((LinkBox)box).Href;
					currentNode.Attributes.Append(attrib1);
				}
				WriteChildren((LinkBox)box, document, currentNode, range, ftLayoutArea);
			}
			else if (box is ImageBox)
			{
				if (string.IsNullOrEmpty(boxName))
				{
					currentNode = document.CreateElement("img");
				}
				else
				{
					currentNode = document.CreateElement(boxName);
				}

				// The image source is taken from BoxName, and images get no child nodes.
				if (!string.IsNullOrEmpty(((ImageBox)box).BoxName))
				{
					XmlAttribute attrib = document.CreateAttribute("src");
					attrib.Value = ((ImageBox)box).BoxName;
					currentNode.Attributes.Append(attrib);
				}
			}
			else if (box is ListItemBox)
			{
				if (string.IsNullOrEmpty(boxName))
				{
					currentNode = document.CreateElement("li");
				}
				else
				{
					currentNode = document.CreateElement(boxName);
				}

				WriteChildren((ListItemBox)box, document, currentNode, range, ftLayoutArea);
			}
			else if (box is BreakBox)
			{
				if (string.IsNullOrEmpty(boxName))
				{
					currentNode = document.CreateElement("br");
				}
				else
				{
					currentNode = document.CreateElement(boxName);
				}
			}
			else if (box is InlineText)
			{
				currentNode = document.CreateElement("span");
				string text = (box as InlineText).Text;

				// An invisible text box is also what Rtl treats as a right-to-left marker, and its
				// text passes through Helper.MirrorUnicodeString before it is written.
				if (!box.IsVisible)
				{
					text = Helper.MirrorUnicodeString(text);
				}

				XmlText txtNode = document.CreateTextNode(text);

				WriteTextBoxFontInfo(box, (XmlElement)currentNode);

				currentNode.AppendChild(txtNode);
			}
			else if (box is EntityReferenceBox)
			{
				currentNode = document.CreateEntityReference(((EntityReferenceBox)box).EntityName);
			}
			else if (box is HtmlBox)
			{
				// Text content becomes a bare text node with no element around it.
				if (box.Content is TextContentRange)
				{
					currentNode = document.CreateTextNode(((TextContentRange)box.Content).Text);
				}
                else if (String.Compare("body", boxName, true, CultureInfo.InvariantCulture) == 0)
				{
					// A body box becomes an absolutely placed VML rectangle with no fill or
					// stroke, anchored to the page margin.
					currentNode = document.CreateElement("v", "rect", VmlNamespace);

					// The position is the area offset plus the box location, less the page body's
					// origin in inches; top is measured from the header when the page has one. For
					// example, area Left 1440 and box X 720 give 1.5in, and if the body's left
					// edge converts to 1in the margin-left is 0.5in.
					float left = (ftLayoutArea.Left + box.Location.X) / 1440.0f - Length.FromTwips(ftLayoutArea.Page.BodyArea.Left, Length.Unit.Inches).ToInches();
					float top = (ftLayoutArea.Top + box.Location.Y) / 1440.0f - Length.FromTwips(ftLayoutArea.Page.Header?.Top ?? ftLayoutArea.Page.BodyArea.Top, Length.Unit.Inches).ToInches();
					float width = box.Size.Width / 1440.0f;
					float height = box.Size.Height / 1440.0f;
					// A fresh Guid links the rectangle's id to the shape attribute of the inner
					// div, and the box's children go into that div.
					Guid id = Guid.NewGuid();
					string styleValue = string.Format(CultureInfo.InvariantCulture,
					"position:absolute;mso-element-anchor-horizontal:margin;mso-element-anchor-vertical:margin;margin-left:{0}in;margin-top:{1}in;width:{2}in;height:{3}in", left, top, width, height);

					((XmlElement)currentNode).SetAttribute("style", styleValue);
					((XmlElement)currentNode).SetAttribute("filled", "f");
					((XmlElement)currentNode).SetAttribute("stroked", "f");
					((XmlElement)currentNode).SetAttribute("id", id.ToString());
					XmlElement div = document.CreateElement("div");
					div.SetAttribute("shape", id.ToString());
					div.SetAttribute("class", "shape");

					currentNode.AppendChild(div);
					WriteChildren((HtmlBox)box, document, div, range, ftLayoutArea);
				}
				else if (string.IsNullOrEmpty(boxName))
				{
					// An unnamed box with children adds no element of its own. Its children go
					// straight into the containing element, and currentNode stays null so nothing
					// more is appended. Without children it becomes an empty paragraph.
					if (box.HasChildren)
					{
						currentNode = null;
						WriteChildren((HtmlBox)box, document, containingElement, range, ftLayoutArea);
					}
					else
					{
						currentNode = document.CreateElement("p");
					}
				}
				else
				{
					// h1 boxes are flattened: their children go into the container, and the early
					// return also skips the trailing line break.
					if (string.Compare(boxName, "h1", true, CultureInfo.InvariantCulture) == 0)
					{
						WriteChildren((HtmlBox)box, document, containingElement, range, ftLayoutArea);
						return;
					}
					else
					{
						currentNode = document.CreateElement(boxName);

						// Other named boxes keep their computed CSS, with the margin entries
						// renamed by GetWHTMLStyle.
						string styleValue = GetWHTMLStyle(box);
						if (!string.IsNullOrEmpty(styleValue))
						{
							((XmlElement)currentNode).SetAttribute("style", styleValue);
						}
					}
					WriteChildren((HtmlBox)box, document, currentNode, range, ftLayoutArea);
				}
			}
			else
			{
				return;
			}      
            // A StyledElement node also gets its own declared style written.
            if (currentNode is StyledElement)
            {
                WriteStyleInfo((StyledElement)currentNode);
            }
            if (currentNode != null)
            {
                currentNode = containingElement.AppendChild(currentNode);
				// Each appended node is followed by a CRLF whitespace node, except inside pre,
				// where the whitespace would show as text.
				if (containingElement.Name != "pre")
				{
					containingElement.AppendChild(document.CreateSignificantWhitespace("\r\n"));
				}
            }
        }

        /// <summary>
        /// Walks two indexes at once. j goes over every sorted child, while i moves only over
        /// children that have sorted children of their own, pairing them in order with entries of
        /// the current status's Children. Such a child is written with range.CurrentBoxStatus set
        /// to its entry and reset afterwards, so its own WriteBox and WriteChildren calls see that
        /// entry. Once the status entries run out, the remaining nested children fall through to
        /// the index check instead.
        /// </summary>
        static void WriteChildren(IPageBreakRules box, XmlDocument document, XmlNode containingElement, FormattedContentRange range, ILayoutArea ftLayoutArea)
        {
			LayoutBox currentBoxStatus = range.CurrentBoxStatus;

			int i = 0, j = 0;
			while (j < box.SortedChildren.Count)
			{
				IPageBreakRules line;
				if ((line = box.SortedChildren[j] as IPageBreakRules) != null && line.SortedChildren.Count > 0 && currentBoxStatus.HasChildren && currentBoxStatus.Children.Count > i)
				{
					range.CurrentBoxStatus = currentBoxStatus.Children[(i)];
					WriteBox(box.SortedChildren[j], document, (XmlElement)containingElement, range, ftLayoutArea);
					i++;
					range.CurrentBoxStatus = currentBoxStatus;
				}
				else
				{
					var child = box.SortedChildren[j];
					// Other children are written only from StartIndex through EndIndex, or from
					// StartIndex to the end when the status is All. With StartIndex 2 and EndIndex
					// 4, children 2, 3 and 4 are kept. Only LineBox children produce output, with
					// one WriteBox call for each inline box.
					if (j >= currentBoxStatus.StartIndex)
					{
						if (j <= currentBoxStatus.EndIndex || currentBoxStatus.Status == BoxLayoutStatus.All)
						{
							if (child is LineBox layoutBox)
							{
								var childBoxes = layoutBox.Boxes.Cast<LayoutBox2>();

								// In a right-to-left line, the boxes are written by descending X,
								// so the rightmost box comes first.
								if (Rtl(layoutBox))
								{
									childBoxes = childBoxes.OrderByDescending(x => x.Location.X);
								}

								foreach (var innerBox in childBoxes)
								{
									WriteBox(innerBox, document, (XmlElement)containingElement, range, ftLayoutArea);
								}
							}
						}
					}
				}
				j++;
			}
        }

        /// <summary>
        /// A line counts as right-to-left when any of its boxes is not visible; the same flag makes
        /// WriteBox mirror that box's text.
        /// </summary>
        static bool Rtl(LineBox box)
        {
            return box.Boxes.Cast<LayoutBox2>().Any(boxItem => !boxItem.IsVisible);
        }

        static void WriteStyleInfo(StyledElement box)
        {
            ICssStyleDeclaration s = box.Style;
            if (s != null)
            {
                string cssText = s.CssText;
                if (!string.IsNullOrEmpty(cssText))
                {
                    box.SetAttribute("style", cssText);
                }
            }
        }

		/// <summary>
		/// Splits the computed CSS on ';' and rebuilds it, prefixing margin entries with "mso-".
		/// For example, "margin-left:1in;color:red" becomes "mso-margin-left:1in;color:red;".
		/// Returns an empty string when there is no computed style.
		/// </summary>
		static string GetWHTMLStyle(LayoutBox2 box)
		{
			string styleValues = string.Empty;

			ICssStyleDeclaration s = box.ComputedStyle();

			if (s != null)
			{
				string cssText = s.CssText;
				if (!string.IsNullOrEmpty(cssText))
				{
					foreach (var style in cssText.Split(';'))
					{
						if (attributesToExclude.IndexOf(style.Split(':')[0]) < 0)
						{
							styleValues += style + ";";
						}
						else
						{
							styleValues += "mso-" + style + ";";
						}
					}
				}
			}
			return styleValues;
		}

		/// <summary>
		/// These properties are copied onto text spans in this order; empty ones are skipped, and
		/// no style attribute is set when all of them are empty.
		/// </summary>
		static string FontProperties = "color,font-style,text-decoration,font-weight,font-family,font-size,vertical-align,white-space";

		static void WriteTextBoxFontInfo(LayoutBox2 box, XmlElement text)
		{
			ICssStyleDeclaration s = box.ComputedStyle();
			if (s != null)
			{
				string tempText = string.Empty;
				string[] fontProperties = FontProperties.Split(',');

				foreach (string fontProperty in fontProperties)
				{
					string propValue = s.GetPropertyValue(fontProperty);
					if (!string.IsNullOrEmpty(propValue))
					{
						tempText = tempText + String.Format("{0}:{1};", fontProperty, propValue);
					}
				}

				if (!string.IsNullOrEmpty(tempText))
				{
					text.SetAttribute("style", tempText);
				}
			}
		}
    }    
}
