/*
 * Converts a laid-out formatted-text area into an HTML string with Office-specific (mso- and VML)
 * styling, so that only the part of the content placed in that area is emitted. GenerateHtml
 * builds an XmlDocument rooted at an html element and starts WriteBox at the owning text item's
 * containing block. WriteBox picks an element for each box type and recurses through
 * WriteChildren, which walks a container's sorted children. Both share the range's
 * CurrentBoxStatus: WriteChildren swaps in a child's status before recursing and restores it
 * afterwards, and WriteBox stops early when that status is Complete or None.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Bidi;

namespace GrapeCity.ActiveReports.FormattedText.Layout.Utils
{
#pragma warning disable
    /// <summary>
    /// Utility class to generate HTML string from the FormattedText layout.
    /// </summary>
    public static class WHtmlChunkWriter
    {
        /// <summary>
        /// Namespace used when creating the v:rect element that holds content laid out in a body
        /// box.
        /// </summary>
        const string VmlNamespace = "urn:schemas-microsoft-com:vml";
        /// <summary>
        /// Property names whose declarations GetWHTMLStyle rewrites with an mso- prefix; the match
        /// is a substring search against this whole string.
        /// </summary>
        private static string attributesToExclude = "margin-left;margin-right;margin-top;margin-bottom";

        /// <summary>
        /// Generates the HTML markup for the content of the layout area.
        /// </summary>
        /// <param name="ftLayoutArea"></param>
        public static string GenerateHtml(ILayoutArea ftLayoutArea)
        {
            // When the area's range is not a FormattedContentRange, nothing is written and the
            // result is just the empty html root.
            var contentRange = ftLayoutArea.ContentRange as FormattedContentRange;

            var textBox = contentRange?.Owner as FormattedTextReportItem;
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("html"));
            if (contentRange is not null)
            {
                WriteBox(textBox.ContainingBlock, doc, doc.DocumentElement, contentRange, ftLayoutArea);
            }
            return doc.OuterXml;
        }

        /// <summary>
        /// Builds an attribute named after the CSS property, using its computed value or "0" when
        /// that value is null or empty. Returns null when the box has no computed style, so callers
        /// append it only if present.
        /// </summary>
        private static XmlAttribute GetStyle(XmlDocument doc, string styleItem, LayoutBox2 box)
        {
            XmlAttribute attr = null;
            if (box.ComputedStyle() != null)
            {
                string styleItemValue = box.ComputedStyle().GetPropertyValue(styleItem);
                attr = doc.CreateAttribute(styleItem);
                attr.Value = string.IsNullOrEmpty(styleItemValue) ? "0" : styleItemValue;
            }
            return attr;
        }

        /// <summary>
        /// Formats only the RGB channels as lowercase two-digit hex, so R=255, G=0, B=128 gives
        /// "#ff0080" and alpha is dropped.
        /// </summary>
        private static string GetCssColor(Color color)
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "#{0}{1}{2}", 
                color.R.ToString("x2"),
                color.G.ToString("x2"),
                color.B.ToString("x2"));
        }

        /// <summary>
        /// Produces "color style widthin" for one side, indexing the three border arrays by the
        /// BoxSide value and converting the width from twips to inches.
        /// </summary>
        private static string GetBorderInfo(BoxStyle info, BoxSide side)
        {
            var color = info.BorderColors[(int)side];
            var style = info.BorderStyles[(int)side];
            var width = info.BorderWidths[(int)side] / Constants.TwipsPerInch;
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0} {1} {2}in",
                GetCssColor(color),
                style.ToString(),
                width);
        }

        /// <summary>
        /// Padding indices follow CSS order: 0 top, 1 right, 2 bottom, 3 left, and the format
        /// string writes them back in that same order.
        /// </summary>
        private static string GetTableCellStyle(TableCell2 box)
        {
            var paddingTop = box.BandAndBackground.Paddings[0] / Constants.TwipsPerInch;
            var paddingBottom = box.BandAndBackground.Paddings[2] / Constants.TwipsPerInch;
            var paddingLeft = box.BandAndBackground.Paddings[3] / Constants.TwipsPerInch;
            var paddingRight = box.BandAndBackground.Paddings[1] / Constants.TwipsPerInch;
            // The cell width written to the style adds the left (index 3) and right (index 1)
            // border widths to the box width.
            var width = box.Size.Width / Constants.TwipsPerInch +
                box.BandAndBackground.BorderWidths[3] / Constants.TwipsPerInch +
                box.BandAndBackground.BorderWidths[1] / Constants.TwipsPerInch;
            return string.Format(
                CultureInfo.InvariantCulture,
                "padding:{0}in {1}in {2}in {3}in;" +
                "width:{4}in;" +
                "mso-border-left-alt:{5};" +
                "mso-border-top-alt:{6};" +
                "mso-border-right-alt:{7};" +
                "mso-border-bottom-alt:{8};",
                paddingTop, paddingRight, paddingBottom, paddingLeft,
                width,
                GetBorderInfo(box.BandAndBackground, BoxSide.Left),
                GetBorderInfo(box.BandAndBackground, BoxSide.Top),
                GetBorderInfo(box.BandAndBackground, BoxSide.Right),
                GetBorderInfo(box.BandAndBackground, BoxSide.Bottom));
        }

        /// <summary>
        /// Appends the element for one box, plus its descendants, to parentElement. The type checks
        /// run in order, so the first matching branch wins and the final BlockBox branch handles
        /// block boxes matched by nothing earlier; boxes matching no branch are dropped.
        /// </summary>
        private static void WriteBox(LayoutBox2 box, XmlDocument doc, XmlElement parentElement, 
            FormattedContentRange contentRange, ILayoutArea ftArea)
        {
            // Boxes that are already complete or have no status for this area are not part of it
            // and produce no output.
            if (contentRange.CurrentBoxStatus.Status is BoxLayoutStatus.Complete or BoxLayoutStatus.None)
                return;

            if (box is null)
                return;

            XmlNode boxElement;
            string tag = box.LocalName;

            // For each branch, a non-empty LocalName from the box overrides the default HTML tag.
            if (box is TableBox table) // Table
            {
                boxElement = doc.CreateElement(string.IsNullOrEmpty(tag) ? "table" : tag);

                XmlAttribute cellSpacingAttr = GetStyle(doc, "cellspacing", box);
                if (cellSpacingAttr != null)
                {
                    boxElement.Attributes.Append(cellSpacingAttr);
                }

                XmlAttribute cellPaddingAttr = GetStyle(doc, "cellpadding", box);
                if (cellPaddingAttr != null)
                {
                    boxElement.Attributes.Append(cellPaddingAttr);
                }

                XmlAttribute widthAttr = doc.CreateAttribute("width");
                widthAttr.Value = string.Format(CultureInfo.InvariantCulture, "{0}in", box.Size.Width / Constants.TwipsPerInch);
                boxElement.Attributes.Append(widthAttr);

                // The style repeats the spacing and padding values as mso- properties, falling
                // back to "0" when the box has no computed style, and reuses the width attribute's
                // value, which already carries its "in" unit.
                var cssText = box.ComputedStyle() != null ? box.ComputedStyle().CssText : string.Empty;
                XmlAttribute attr = doc.CreateAttribute("style");
                attr.Value = string.Format(CultureInfo.InvariantCulture,
                    "{0};mso-cellspacing:{1}in;mso-cellpadding:{2}in;width:{3};mso-padding-alt:0in 0in 0in 0in;",
                    cssText, cellSpacingAttr?.Value ?? "0",
                    cellPaddingAttr?.Value ?? "0", widthAttr.Value);
                boxElement.Attributes.Append(attr);

                WriteChildren((TableBox)box, doc, boxElement, contentRange, ftArea);
            }
            else if (box is FlowBox) // TableBody
            {
                boxElement = doc.CreateElement(string.IsNullOrEmpty(tag) ? "tbody" : tag);

                WriteChildren((FlowBox)box, doc, boxElement, contentRange, ftArea);
            }
            else if (box is InlineLayout) // TableCaption
            {
                boxElement = doc.CreateElement(string.IsNullOrEmpty(tag) ? "caption" : tag);

                WriteChildren((InlineLayout)box, doc, boxElement, contentRange, ftArea);
            }
            else if (box is TableCell2) // TableCell
            {
                boxElement = doc.CreateElement(string.IsNullOrEmpty(tag) ? "td" : tag);
                // rowspan and colspan are written only for spans above one, since one is the HTML
                // default.
                if (((TableCell2)box).RowSpan > 1)
                {
                    var attr = doc.CreateAttribute("rowspan");
                    attr.Value = ((TableCell2)box).RowSpan.ToString();
                    boxElement.Attributes.Append(attr);
                }
                if (((TableCell2)box).ColSpan > 1)
                {
                    var attr = doc.CreateAttribute("colspan");
                    attr.Value = ((TableCell2)box).ColSpan.ToString();
                    boxElement.Attributes.Append(attr);
                }
                var styleAttr = doc.CreateAttribute("style");
                styleAttr.Value = GetTableCellStyle((TableCell2)box);
                boxElement.Attributes.Append(styleAttr);

                WriteChildren((TableCell2)box, doc, boxElement, contentRange, ftArea);
            }
            else if (box is PageFlowBox) // TableRow
            {
                boxElement = doc.CreateElement(string.IsNullOrEmpty(tag) ? "tr" : tag);

                WriteChildren((PageFlowBox)box, doc, boxElement, contentRange, ftArea);
            }
            else if (box is LinkBox) // Link
            {
                boxElement = doc.CreateElement(string.IsNullOrEmpty(tag) ? "a" : tag);
                if (!string.IsNullOrEmpty(((LinkBox)box).Href))
                {
                    var attr = doc.CreateAttribute("href");
                    attr.Value = ((LinkBox)box).Href;
                    boxElement.Attributes.Append(attr);
                }

                WriteChildren((LinkBox)box, doc, boxElement, contentRange, ftArea);
            }
            else if (box is ImageBox) // Image
            {
                boxElement = doc.CreateElement(string.IsNullOrEmpty(tag) ? "img" : tag);
                if (!string.IsNullOrEmpty(((ImageBox)box).ImageUrl))
                {
                    var attr = doc.CreateAttribute("src");
                    attr.Value = ((ImageBox)box).ImageUrl;
                    boxElement.Attributes.Append(attr);
                }
            }
            else if (box is ListItemBox) // ListItem
            {
                boxElement = doc.CreateElement(string.IsNullOrEmpty(tag) ? "li" : tag);

                WriteChildren((ListItemBox)box, doc, boxElement, contentRange, ftArea);
            }
            else if (box is LineBreakBox) // LineBreak
            {
                boxElement = doc.CreateElement(string.IsNullOrEmpty(tag) ? "br" : tag);
            }
            else if (box is TextBox2) // TextBox
            {
                boxElement = doc.CreateElement("span");

                string text = (box as TextBox2).Text;
                // Text of a box that is not visible is passed through Helper.MirrorUnicodeString,
                // matching the right-to-left ordering that WriteChildren applies to lines
                // containing such boxes.
                if (!box.IsVisible)
                    text = Helper.MirrorUnicodeString(text);

                var boxText = doc.CreateTextNode(text);
                WriteTextBoxFontInfo(box, (XmlElement)boxElement);
                boxElement.AppendChild(boxText);
            }
            else if (box is EntityReferenceBox) // TextEntityReference
            {
                // Entity boxes become entity reference nodes named by EntityName rather than
                // literal text.
                boxElement = doc.CreateEntityReference(((EntityReferenceBox)box).EntityName);
            }
            else if (box is BlockBox) // Other BlockBox
            {
                // Block boxes holding TextContent are written as a bare text node with no wrapping
                // element.
                if (box.Content is TextContent)
                {
                    boxElement = doc.CreateTextNode(((TextContent)box.Content).Text);
                }
                else
                {
                    //The HTML is embedded in the body tag.
                    if (string.Compare("body", tag, true, CultureInfo.InvariantCulture) == 0)
                    {
                        //Creates a vml shape to contain the content.
                        boxElement = doc.CreateElement("v", "rect", VmlNamespace);

                        // Positions are made relative to the page: for example, if the area's left
                        // plus the box's X is 3 inches and the body area starts at 1 inch,
                        // margin-left is 2in. The top is measured from the header's top, or from
                        // the body's top when there is no header.
                        var left = ((ftArea.Left + box.Location.X) / Constants.TwipsPerInch) - Length.FromTwips(ftArea.Page.BodyArea.Left).ToInches();
                        var top = ((ftArea.Top + box.Location.Y) / Constants.TwipsPerInch) - Length.FromTwips(ftArea.Page.Header?.Top ?? ftArea.Page.BodyArea.Top).ToInches();
                        var width = box.Size.Width / Constants.TwipsPerInch;
                        var height = box.Size.Height / Constants.TwipsPerInch;

                        // The same new GUID is used as the rect's id and as the inner div's shape
                        // attribute, linking the two.
                        var guid = System.Guid.NewGuid();
                        var boxStyle = string.Format(
                            CultureInfo.InvariantCulture,
                            "position:absolute;mso-element-anchor-horizontal:margin;mso-element-anchor-vertical:margin;" +
                            "margin-left:{0}in;margin-top:{1}in;width:{2}in;height:{3}in",
                            left, top, width, height);

                        ((XmlElement)boxElement).SetAttribute("style", boxStyle);
                        ((XmlElement)boxElement).SetAttribute("filled", "f");
                        ((XmlElement)boxElement).SetAttribute("stroked", "f");
                        ((XmlElement)boxElement).SetAttribute("id", guid.ToString());

                        var vmlDivElement = doc.CreateElement("div");
                        vmlDivElement.SetAttribute("shape", guid.ToString());
                        vmlDivElement.SetAttribute("class", "shape");
                        boxElement.AppendChild(vmlDivElement);

                        WriteChildren((BlockBox)box, doc, vmlDivElement, contentRange, ftArea);
                    }
                    else if (string.IsNullOrEmpty(tag))
                    {
                        // An untagged block that has children adds no element of its own; its
                        // children go straight into the parent, and boxElement is left null so
                        // nothing extra is appended below.
                        if (box.HasChildren)
                        {
                            boxElement = null;
                            WriteChildren((BlockBox)box, doc, parentElement, contentRange, ftArea);
                        }
                        else
                            boxElement = doc.CreateElement("p");
                    }
                    else
                    {
                        // An h1 block is flattened: its children are written into the parent and
                        // the method returns, skipping the trailing whitespace step.
                        if (string.Compare(tag, "h1", true, CultureInfo.InvariantCulture) == 0)
                        {
                            WriteChildren((BlockBox)box, doc, parentElement, contentRange, ftArea);
                            return;
                        }

                        boxElement = doc.CreateElement(tag);
                        string blockBoxStyle = GetWHTMLStyle(box);

                        if (!string.IsNullOrEmpty(blockBoxStyle))
                            ((XmlElement)boxElement).SetAttribute("style", blockBoxStyle);

                        WriteChildren((BlockBox)box, doc, boxElement, contentRange, ftArea);
                    }
                }
            }
            else
                return;

            // For ElementNode instances, the node's own Style text, when non-empty, is written as
            // the style attribute and replaces any style set above.
            if (boxElement is ElementNode)
                WriteStyleInfo((ElementNode)boxElement);

            if (boxElement != null)
            {
                parentElement.AppendChild(boxElement);

                // A CRLF whitespace node follows each appended element except inside a pre
                // element, where it would become visible text.
                if(parentElement.Name != "pre")
                    parentElement.AppendChild(doc.CreateSignificantWhitespace(("\r\n")));
            }
        }

        /// <summary>
        /// Writes a container's children that belong to the current area, using the range's
        /// CurrentBoxStatus to tell which ones those are.
        /// </summary>
        private static void WriteChildren(IPageBreakSettings container, XmlDocument doc, XmlNode collectionElement,
            FormattedContentRange contentRange, ILayoutArea ftArea)
        {
            // The status is captured once because the loop replaces CurrentBoxStatus for each
            // nested child and must restore it afterwards.
            var savedStatus = contentRange.CurrentBoxStatus;
            int statusIndex = 0;

            for (int i = 0; i < container.SortedChildren.Count; i++)
            {
                IPageBreakSettings cb;
                // If a block / line box is split vertically, continue with the 
                // corresponding child of this block / line box.
                if ((cb = container.SortedChildren[i] as IPageBreakSettings)
                     is not null
                    && cb.SortedChildren.Count > 0 && savedStatus.HasChildren && savedStatus.Children.Count > statusIndex)
                {
                    // Nested children with their own children are paired in order with the saved
                    // status's child entries: the first such child takes Children[0], the next
                    // Children[1], and so on, until the entries run out.
                    contentRange.CurrentBoxStatus = savedStatus.Children[statusIndex];
                    WriteBox(container.SortedChildren[i], doc, (XmlElement)collectionElement, contentRange, ftArea);
                    statusIndex++;
                    contentRange.CurrentBoxStatus = savedStatus;
                }
                else
                {
                    // If the box on this position was already layed out in a previous layout area, go to the next item.
                    int accessCount = i;
                    LayoutBox2 box = container.SortedChildren[accessCount];
                    // Remaining children are filtered by index: those before StartIndex were
                    // placed in an earlier area, and those after EndIndex are skipped unless the
                    // status is All.
                    if (accessCount < savedStatus.StartIndex)
                        continue;
                    // if the box on this position will get layed out on the next layout area, skip it.
                    if (accessCount > savedStatus.EndIndex
                        && savedStatus.Status is not BoxLayoutStatus.All)
                        continue;
                    // In this branch only LineBox children produce output, each inline box in a
                    // line being written directly into the current element.
                    if(box is LineBox lb)
                    {
                        var childrenBoxes = lb.Boxes.Cast<LayoutBox2>();
                        // For a right-to-left line the boxes are emitted by descending X position,
                        // so the rightmost box comes first.
                        if (Rtl(lb))
                            childrenBoxes = childrenBoxes.OrderByDescending(x => x.Location.X);
                        foreach (var bx in childrenBoxes)
                        {
                            WriteBox(bx, doc, (XmlElement)collectionElement, contentRange, ftArea);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A line counts as right-to-left when any of its boxes reports IsVisible as false.
        /// </summary>
        private static bool Rtl(LineBox lb)
        {
            return lb.Boxes.Cast<LayoutBox2>().Any(x => !x.IsVisible);
        }

        private static void WriteStyleInfo(ElementNode boxElement)
        {
            ICssStyleDeclaration style = boxElement.Style;
            if (style is null)
                return;
            var cssText = style.CssText;
            if (!string.IsNullOrEmpty(cssText))
            {
                boxElement.SetAttribute("style", cssText);
            }

        }

        /// <summary>
        /// Rewrites the computed CSS so that margin declarations carry an mso- prefix. For example,
        /// "margin-left:2em;color:red" becomes "mso-margin-left:2em;color:red;".
        /// </summary>
        private static string GetWHTMLStyle(LayoutBox2 box)
        {
            string style = string.Empty;
            ICssStyleDeclaration computedStyle = box.ComputedStyle();
            if (computedStyle is not null)
            {
                string cssText = computedStyle.CssText;

                if (!string.IsNullOrEmpty(cssText))
                {
                    // Each declaration is classified by the text before its first colon, which is
                    // looked up in attributesToExclude.
                    var cssTextTokens = cssText.Split(';');
                    foreach (var item in cssTextTokens)
                    {
                        //For certain cases Office applications doesn't parse the margin attribute as expected and switches the decimal type value
                        //For eg: margin-left: 2..08em, the attribute above may cause problems with Office applications, the hack is to set with mso- extension
                        if (attributesToExclude.IndexOf(item.Split(':')[0]) < 0)
                            style += (item + ";"); //Expecting proper styling result if the property has valid attribute name for eg: header { padding: 2px; }
                        else
                            style += ("mso-" + item + ";");
                    }
                }
            }
            return style;
        }

        /// <summary>
        /// Copies only the font-related properties listed in FontProperties onto the span's style
        /// attribute; properties with an empty value are left out, and no attribute is set if all
        /// of them are empty.
        /// </summary>
        private static void WriteTextBoxFontInfo(LayoutBox2 box, XmlElement boxElement)
        {
            //Compute style
            ICssStyleDeclaration computedStyle = box.ComputedStyle();
            if (computedStyle is not null)
            {
                string formattedTextStyle = string.Empty;

                // Properties are emitted in list order, so a box with only color and font-size set
                // yields "color:...;font-size:...;".
                foreach (string cssTextToken in FontProperties.Split(','))
                {
                    string cssTextTokenValue = computedStyle.GetPropertyValue(cssTextToken);
                    if (!string.IsNullOrEmpty(cssTextTokenValue))
                    {
                        formattedTextStyle += string.Format("{0}:{1};", cssTextToken, cssTextTokenValue);
                    }
                }

                if (!string.IsNullOrEmpty(formattedTextStyle))
                {
                    boxElement.SetAttribute("style", formattedTextStyle);
                }
            }
        }

        /// <summary>
        /// Comma-separated property names read by WriteTextBoxFontInfo; the list contains no
        /// spaces, so splitting on commas alone gives clean names.
        /// </summary>
        static string FontProperties = "color,"
                                        + "font-style,"
                                        + "text-decoration,"
                                        + "font-weight,"
                                        + "font-family,"
                                        + "font-size,"
                                        + "vertical-align,"
                                        + "white-space";

    }
}
