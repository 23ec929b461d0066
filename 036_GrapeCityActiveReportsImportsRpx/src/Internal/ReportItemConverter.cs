/*
 * Turns section-report controls into page-report items. ConvertControls walks a sequence of
 * controls and passes each one to ExportAsReportItem. That method picks a type-specific exporter
 * by pattern matching, then runs one shared styling pass and a layout fix for page breaks. Each
 * exporter builds a new report item and copies colors, fonts, alignment and padding through
 * StyleExpressionHelper. Settings that differ from their defaults are stored either as style
 * expressions or as named custom properties. Pictures add entries to the report's embedded image
 * collection, which all calls share, and rich text passes that collection into RTF conversion; the
 * image helpers at the end turn image bytes into a MIME type and a stream for it.
 */
using GrapeCity.ActiveReports.Imports.Rpx.Internal;
using spm = GrapeCity.ActiveReports.PageReportModel;
using rdl = GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Document.Section;
using StringAlignment = GrapeCity.ActiveReports.SectionReportModel.StringAlignment;


namespace GrapeCity.ActiveReports.Imports.Rpx.Internal
{
    /// <summary>
    /// Static extension helpers. Only ConvertControls and the image helpers (MIME type, stream and
    /// LoadImage) are internal; every exporter is private and is reached only through
    /// ExportAsReportItem.
    /// </summary>
    internal static class ReportItemConverter
    {
        /// <summary>
        /// Returns a map from each source control to its converted item. A control whose exporter
        /// yields null is left out, so the map can have fewer entries than the input: charts,
        /// cross-section shapes when conversion is not allowed, and page breaks outside ddcolors
        /// mode. An empty sequence gives an empty dictionary. Dictionary.Add throws
        /// ArgumentException when a control compares equal to one already added.
        /// </summary>
        internal static Dictionary<ARControl, spm.ReportItem> ConvertControls(IEnumerable<ARControl> controls, PageReport page, spm.Length pageWidth, bool ddcolors, bool allowControlConversion)
        {
            var reportItems = new Dictionary<ARControl, spm.ReportItem>();
            foreach (var control in controls)
            {
                // The per-control flags are passed through unchanged. page supplies both the
                // data-source test and the embedded image collection.
                var reportItem = control.ExportAsReportItem(page, pageWidth, ddcolors, allowControlConversion);
                if (reportItem != null)
                {
                    reportItems.Add(control, reportItem);
                }
            }
            return reportItems;
        }
        /// <summary>
        /// Dispatches on the runtime type of the control, and the first matching case wins. The
        /// default case catches every type not listed; it logs a warning and still returns an empty
        /// container. A non-null result then goes through the common styling pass below, so its
        /// type-specific settings and the shared ones are applied in that order.
        /// </summary>
        private static spm.ReportItem ExportAsReportItem(this ARControl control, PageReport page, spm.Length pageWidth, bool ddcolors, bool allowControlConversion)
        {
            spm.ReportItem rpx = null;
            // XML mode is decided from the first data source only. It is true when the report has
            // at least one data source and that source's provider name equals XML, ignoring case.
            // The Count check short-circuits, so a report with no data sources never indexes the
            // empty collection. The flag reaches every exporter that builds data-field
            // expressions.
            var isExportXml = page.Report.DataSources.Count > 0 && page.Report.DataSources[0].ConnectionProperties.DataProvider.Equals("XML", StringComparison.InvariantCultureIgnoreCase);
            switch (control)
            {
                case TextBox ctrl:
                    rpx = ctrl.ExportTextBox(ddcolors, isExportXml);
                    break;
                case Label ctrl:
                    rpx = ctrl.ExportLabel(isExportXml);
                    break;
                case CheckBox ctrl:
                    rpx = ctrl.ExportCheckBox();
                    break;
                case Shape ctrl:
                    rpx = ctrl.ExportShape();
                    break;
                case Line ctrl:
                    rpx = ctrl.ExportLine();
                    break;
                case Barcode ctrl:
                    rpx = ctrl.ExportBarcode(isExportXml);
                    break;
                case CrossSectionLine ctrl:
                    // Cross-section lines and boxes are converted only when the caller allows
                    // control conversion. Otherwise a warning is traced and rpx stays null, so the
                    // control is missing from the result map.
                    if (allowControlConversion)
                        rpx = ctrl.ExportCrossSectionLine();
                    else
                        Warn(ctrl.Name);
                    break;
                case CrossSectionBox ctrl:
                    if (allowControlConversion)
                        rpx = ctrl.ExportCrossSectionBox();
                    else
                        Warn(ctrl.Name);
                    break;
                case PageBreak ctrl:
                    // A page break survives only in ddcolors mode, where it becomes a container
                    // that breaks after itself. In the other mode rpx is null, so the null test on
                    // the next line warns and the break is dropped.
                    rpx = ddcolors ? ctrl.ExportPageBreak() : null;
                    if (rpx == null)
                        Warn(ctrl.Name);
                    break;
                // Charts are never converted here. The warning is traced and rpx stays null.
                case ChartControl ctrl:
                    Warn(ctrl.Name);
                    break;
                case SubReport ctrl:
                    rpx = ctrl.ExportSubReport();
                    break;
                case Picture ctrl:
                    // Pictures and rich text get the report's shared embedded-image collection, so
                    // image data is stored at report level rather than on the item.
                    rpx = ctrl.ExportPicture(page.Report.EmbeddedImages, isExportXml);
                    break;
                case RichTextBox ctrl:
                    rpx = ctrl.ExportRichTextBox(page.Report.EmbeddedImages);
                    break;
                case ReportInfo ctrl:
                    rpx = ctrl.ExportReportInfo(ddcolors);
                    break;
                case InputField ctrl:
                    rpx = ctrl.ExportInputField(isExportXml);
                    break;
                default:
                    // Any type not listed above is warned about but still becomes an empty
                    // container. The chart case, in contrast, yields nothing.
                    Warn(control.Name);
                    rpx = control.ExportContainer();
                    break;
            }
            if (rpx != null)
            {
                // The common pass runs only for converted items and receives the page width and
                // ddcolors along with the source control.
                StyleExpressionHelper.ApplyControlToReportItem(control, rpx, pageWidth, ddcolors);
                if (control is PageBreak)
                {
                    // The chained assignment sets Height to zero and then Left to zero. Because it
                    // runs after the common pass, these values and the full page width replace
                    // whatever geometry that pass copied from the page-break control.
                    rpx.Left = rpx.Height = spm.Length.Zero;
                    rpx.Width = pageWidth;
                }
            }
            return rpx;
        }

        private static void Warn(string name)
        {
            // Only traces a warning formatted with the control name. Nothing is thrown, so
            // conversion of the remaining controls continues.
            System.Diagnostics.Trace.TraceWarning(Strings.ControlTypeNotSupported, name);
        }

        /// <summary>
        /// Builds an InputField custom item. Colors are always written. Border style, color and
        /// width are written only when they differ from Solid, Black and 1. FieldName, ReadOnly and
        /// Required become custom properties only when set. The text and check-box subtypes add
        /// their own properties; any other InputField subtype gets only these common ones.
        /// </summary>
        private static spm.CustomReportItem ExportInputField(this InputField control, bool isExportXml)
        {
            spm.CustomReportItem rpx = new()
            {
                Type = "InputField"
            };

            rpx.Style.BackgroundColor = StyleExpressionHelper.ColorToExpression(control.BackColor);
            rpx.Style.Color = StyleExpressionHelper.ColorToExpression(control.ForeColor);

            if (control.BorderStyle != Document.Section.InputBorderStyle.Solid)
            {
                // The enum member's name is used as the border style expression text.
                rpx.Style.BorderStyle.Default = (ExpressionInfo)control.BorderStyle.ToString();
            }

            if (control.BorderColor != System.Drawing.Color.Black)
            {
                rpx.Style.BorderColor.Default = StyleExpressionHelper.ColorToExpression(control.BorderColor);
            }

            if (control.BorderWidth != 1f)
            {
                rpx.Style.BorderWidth.Default = StyleExpressionHelper.FontSizeExpression(control.BorderWidth);
            }

            if (!string.IsNullOrEmpty(control.FieldName))
            {
                // A non-empty field name is stored as a literal expression under FieldName.
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("FieldName", (ExpressionInfo)control.FieldName));
            }

            if (control.ReadOnly)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("Readonly", (ExpressionInfo)control.ReadOnly.ToString()));
            }

            if (control.Required)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("Required", (ExpressionInfo)control.Required.ToString()));
            }

            // Computed once, before the subtype branches, because both branches use it. Its
            // IsEmptyString flag tells those branches whether the control has a binding.
            var dataField = StyleExpressionHelper.ToDataExpression(control.DataField, control.Name, isExportXml);

            if (control is InputFieldText textInput)
            {
                StyleExpressionHelper.ApplyFontToStyle(textInput.Font, rpx.Style, textInput.Name);
                // Alignment is written as its enum member name.
                rpx.Style.TextAlign = ExpressionInfo.FromString(textInput.Alignment.ToString());
                string format = StyleExpressionHelper.ToFormatString(textInput.OutputFormat);
                if (!string.IsNullOrEmpty(format))
                {
                    rpx.Style.Format = ExpressionInfo.FromString(format);
                }
                // When there is no binding, the literal Text becomes the value, so an unbound text
                // input keeps its typed content.
                if (dataField.IsEmptyString)
                {
                    dataField = ExpressionInfo.FromString(textInput.Text);
                }
                // Value is always added for text inputs: either the data expression or the literal
                // text from the step above.
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("Value", dataField));
                if (textInput.MultiLine)
                {
                    rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("Multiline", (ExpressionInfo)textInput.MultiLine.ToString()));
                }
                // A MaxLength of zero or less writes nothing, leaving the length unlimited by this
                // item.
                if (textInput.MaxLength > 0)
                {
                    rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("MaxLength", (ExpressionInfo)textInput.MaxLength.ToString()));
                }
                if (textInput.Password)
                {
                    rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("Password", (ExpressionInfo)textInput.Password.ToString()));
                }
                if (textInput.Required)
                {
                    rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("SpellCheck", (ExpressionInfo)textInput.Required.ToString()));
                }
            }
            else if (control is InputFieldCheckBox checkInput)
            {
                // Marks the item as a check-box input. A text input has no InputType property
                // added here.
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("InputType", (ExpressionInfo)"CheckBox"));
                if (checkInput.CheckStyle != Document.Section.InputCheckStyle.Check)
                {
                    rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("CheckStyle", (ExpressionInfo)checkInput.CheckStyle.ToString()));
                }
                // When the input is unbound and checked, the literal True is written. Every other
                // case writes the data expression, including unbound and unchecked, where that
                // expression is the empty string.
                if (dataField.IsEmptyString && checkInput.Checked)
                {
                    rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("Checked", (ExpressionInfo)checkInput.Checked.ToString()));
                }
                else
                {
                    rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("Checked", dataField));
                }
                // The check mark's size is carried in the style's font size through the same
                // helper used for point-like lengths.
                rpx.Style.FontSize = StyleExpressionHelper.FontSizeExpression(checkInput.CheckSize);
            }
            return rpx;
        }

        /// <summary>
        /// Builds the value in layers. First the data-field expression is created, then the
        /// running-summary helper wraps it using the summary settings. The literal Text replaces it
        /// only when DataField is empty and the expression is still the empty string literal. Many
        /// style settings follow and are written only when they differ from their defaults:
        /// Gregorian calendar, top alignment, condense rate 100 and word wrap.
        /// </summary>
        private static spm.TextBox ExportTextBox(this TextBox textbox, bool ddcolors, bool isExportXml)
        {
            spm.TextBox rpx = new();
            rpx.Value = StyleExpressionHelper.ToDataExpression(textbox.DataField, textbox.Name, isExportXml);

            // The summary helper receives the current value and returns the value that the next
            // check examines.
            rpx.Value = StyleExpressionHelper.RunningSummaryExpression(
                rpx.Value,
                textbox.SummaryFunc,
                textbox.SummaryGroup,
                textbox.SummaryRunning,
                textbox.SummaryType,
                textbox.Name
                );

            // Example: with DataField empty and an expression left as the two-quote literal, Text
            // such as Total becomes the value. If the summary step produced any other expression,
            // Text is not used.
            if (string.IsNullOrEmpty(textbox.DataField) && rpx.Value.Expression == "\"\"")
            {
                rpx.Value = ExpressionInfo.FromString(textbox.Text);
            }
            rpx.Style.Color = StyleExpressionHelper.ColorToExpression(textbox.ForeColor);
            rpx.Style.BackgroundColor = StyleExpressionHelper.ColorToExpression(textbox.BackColor);
            StyleExpressionHelper.ApplyFontToStyle(textbox.Font, rpx.Style,
                textbox.Name);

            // CanGrow and CanShrink are copied only in ddcolors mode; otherwise the new item keeps
            // its own defaults.
            if (ddcolors)
            {
                rpx.CanGrow = textbox.CanGrow;
                rpx.CanShrink = textbox.CanShrink;
            }

            rpx.Style.TextJustify = StyleExpressionHelper.TextJustifyExpression(textbox.TextJustify);

            rpx.Style.TextAlign = StyleExpressionHelper.FromTextAlignment(textbox.Alignment);

            rpx.Style.Direction = StyleExpressionHelper.FromRightToLeft(textbox.RightToLeft);

            if (textbox.VerticalText)
            {
                // tb-rl is the vertical writing mode: top to bottom, with lines running right to
                // left.
                rpx.Style.WritingMode = (ExpressionInfo)"tb-rl";
            }

            // Zero or negative spacing is skipped, which leaves the style default in place. The
            // same rule applies to character spacing below.
            if (textbox.LineSpacing > 0f)
            {
                rpx.Style.LineSpacing = StyleExpressionHelper.FontSizeExpression(textbox.LineSpacing);
            }

            if (textbox.CharacterSpacing > 0f)
            {
                rpx.Style.CharacterSpacing = StyleExpressionHelper.FontSizeExpression(textbox.CharacterSpacing);
            }

            // Only padding sides greater than zero are copied.
            textbox.Padding.ToRpx(rpx.Style);

            // An empty format string from the helper leaves Format unset.
            var format = StyleExpressionHelper.ToFormatString(textbox.OutputFormat);
            if (!string.IsNullOrEmpty(format))
            {
                rpx.Style.Format = ExpressionInfo.FromString(format);
            }
            // Gregorian and empty calendars are skipped; any other name is written as a literal.
            if (!string.IsNullOrEmpty(textbox.Calendar) && textbox.Calendar != "Gregorian")
            {
                rpx.Style.Calendar = ExpressionInfo.FromString(textbox.Calendar);
            }
            if (textbox.VerticalAlignment !=
                Document.Section.VerticalTextAlignment.Top)
            {
                rpx.Style.VerticalAlign = StyleExpressionHelper.FromVerticalTextAlignment(textbox.VerticalAlignment);
            }

            // 100 is treated as the default condense rate, so only other values are written.
            if (textbox.MinCondenseRate != 100)
            {
                rpx.Style.MinCondenseRate = StyleExpressionHelper.FromInt(textbox.MinCondenseRate);
            }

            if (textbox.WrapMode != Document.Section.WrapMode.WordWrap)
            {
                rpx.Style.WrapMode = StyleExpressionHelper.FromWrapMode(textbox.WrapMode);
            }

            // This check runs after the wrap-mode copy, so a single-line text box always ends with
            // NoWrap, whatever its WrapMode was.
            if (!textbox.MultiLine)
            {
                rpx.Style.WrapMode = StyleExpressionHelper.FromWrapMode(Document.Section.WrapMode.NoWrap);
            }

            if (textbox.ShrinkToFit)
            {
                // Written as the bool's string form, which is always True here.
                rpx.Style.ShrinkToFit = ExpressionInfo.FromString(textbox.ShrinkToFit.ToString());
            }

            return rpx;
        }

        /// <summary>
        /// Copies each padding side that is greater than zero into the matching style property
        /// through FontSizeExpression. Sides of zero or less are left unset. The text box, label
        /// and check box exporters all use it.
        /// </summary>
        private static void ToRpx(this PaddingEx padding, spm.Style rpx)
        {
            if (padding.Top > 0)
            {
                rpx.PaddingTop = StyleExpressionHelper.FontSizeExpression(padding.Top);
            }
            if (padding.Left > 0)
            {
                rpx.PaddingLeft = StyleExpressionHelper.FontSizeExpression(padding.Left);
            }
            if (padding.Right > 0)
            {
                rpx.PaddingRight = StyleExpressionHelper.FontSizeExpression(padding.Right);
            }
            if (padding.Bottom > 0)
            {
                rpx.PaddingBottom = StyleExpressionHelper.FontSizeExpression(padding.Bottom);
            }
        }

        /// <summary>
        /// Produces a FormattedText custom item. Its Html property comes from the control's Html
        /// when that has non-whitespace content; otherwise it comes from the RTF converted to HTML
        /// and wrapped with a doctype. Any exception inside the try is caught and traced with the
        /// control name and its RTF. The item is still returned, holding the background color and
        /// whatever properties were added before the failure.
        /// </summary>
        private static spm.CustomReportItem ExportRichTextBox(this RichTextBox control, spm.EmbeddedImageCollection embeddedImages)
        {
            spm.CustomReportItem rpx = new()
            {
                Type = "FormattedText"
            };

            rpx.Style.BackgroundColor = StyleExpressionHelper.ColorToExpression(control.BackColor);
            try
            {
                if (!string.IsNullOrWhiteSpace(control.Html))
                {
                    rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("Html", ExpressionInfo.FromString(control.Html)));
                }
                else
                {
                    // The embedded image collection is passed into the RTF conversion along with
                    // the control name.
                    string html = StyleExpressionHelper.WrapHtmlDocType(StyleExpressionHelper.ConvertRtfToHtml(control.RTF, control.Name, embeddedImages));
                    rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("Html", ExpressionInfo.FromString(html)));
                }
                // The field-replacement flag is formatted with invariant culture.
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition(
                    "EncodeMailMergeFields",
                    (ExpressionInfo)control.AutoReplaceFields.ToString(CultureInfo.InvariantCulture)));

                if (!string.IsNullOrEmpty(control.DataField))
                {
                    // Each field named in DataField that is not a parameter reference becomes a
                    // custom property with that field's name and an empty-string value.
                    foreach (string f in StyleExpressionHelper.ExtractFieldReferences(control.DataField))
                    {
                        if (!StyleExpressionHelper.IsParameterReference(f))
                        {
                            rpx.CustomProperties.Add(new spm.CustomPropertyDefinition(f, ExpressionInfo.FromString(String.Empty)));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Errors are only traced, never rethrown, so one bad RTF control does not stop the
                // rest of the conversion.
                System.Diagnostics.Trace.TraceError(Strings.InvalidRtfData, control.Name, control.RTF);
            }
            return rpx;
        }

        /// <summary>
        /// Maps a label to a plain text box. Unlike ExportTextBox, it uses the literal Text
        /// whenever DataField is empty and has no summary step or CanGrow copy. It also adds
        /// rotation through Angle. The dd2004 flag is only forwarded to ToDataExpression; the
        /// dispatcher passes its XML-provider flag here.
        /// </summary>
        private static spm.TextBox ExportLabel(this Label ctrl, bool dd2004 = false)
        {

            spm.TextBox rpx = new();

            // An empty DataField means the label shows its literal text.
            if (string.IsNullOrEmpty(ctrl.DataField))
            {
                rpx.Value = ExpressionInfo.FromString(ctrl.Text);
            }
            else
            {
                rpx.Value = StyleExpressionHelper.ToDataExpression(ctrl.DataField, ctrl.Name, dd2004);
            }
            rpx.Style.BackgroundColor = StyleExpressionHelper.ColorToExpression(ctrl.BackColor);
            StyleExpressionHelper.ApplyFontToStyle(ctrl.Font, rpx.Style, ctrl.Name);
            rpx.Style.Color = StyleExpressionHelper.ColorToExpression(ctrl.ForeColor);
            rpx.Style.TextAlign = StyleExpressionHelper.FromTextAlignment(ctrl.Alignment);
            rpx.Style.TextJustify = StyleExpressionHelper.TextJustifyExpression(ctrl.TextJustify);
            rpx.Style.Direction = StyleExpressionHelper.FromRightToLeft(ctrl.RightToLeft);
            // Only sides greater than zero are copied.
            ctrl.Padding.ToRpx(rpx.Style);
            if (ctrl.VerticalText)
            {
                rpx.Style.WritingMode = (ExpressionInfo)"tb-rl";
            }
            if (ctrl.LineSpacing > 0f)
            {
                rpx.Style.LineSpacing = StyleExpressionHelper.FontSizeExpression(ctrl.LineSpacing);
            }

            if (ctrl.CharacterSpacing > 0f)
            {
                rpx.Style.CharacterSpacing = StyleExpressionHelper.FontSizeExpression(ctrl.CharacterSpacing);
            }

            if (ctrl.VerticalAlignment !=
                Document.Section.VerticalTextAlignment.Top)
            {
                rpx.Style.VerticalAlign = StyleExpressionHelper.FromVerticalTextAlignment(ctrl.VerticalAlignment);
            }
            if (ctrl.WrapMode != Document.Section.WrapMode.WordWrap)
            {
                rpx.Style.WrapMode = StyleExpressionHelper.FromWrapMode(ctrl.WrapMode);
            }
            if (ctrl.MinCondenseRate != 100)
            {
                rpx.Style.MinCondenseRate = StyleExpressionHelper.FromInt(ctrl.MinCondenseRate);
            }
            // As in ExportTextBox, this runs after the wrap-mode copy, so a single-line label
            // always ends with NoWrap.
            if (!ctrl.MultiLine)
            {
                rpx.Style.WrapMode = StyleExpressionHelper.FromWrapMode(Document.Section.WrapMode.NoWrap);
            }
            if (ctrl.Angle != 0)
            {
                // The stored Angle is divided by ten before it is written; for example, 900
                // becomes 90. An angle of zero writes nothing.
                rpx.Style.Angle = ExpressionInfo.FromString((ctrl.Angle / 10).ToString());
            }
            if (ctrl.ShrinkToFit)
            {
                rpx.Style.ShrinkToFit = ExpressionInfo.FromString(ctrl.ShrinkToFit.ToString());
            }
            return rpx;
        }

        /// <summary>
        /// Check boxes carry literal text and a literal True or False checked state; no data
        /// binding is read here.
        /// </summary>
        private static spm.CheckBox ExportCheckBox(this CheckBox ctrl)
        {
            spm.CheckBox rpx = new();
            //Value
            rpx.Text = ExpressionInfo.FromString(ctrl.Text);
            rpx.Checked = ExpressionInfo.FromString(ctrl.Checked.ToString());
            // The alignment is mapped by member name with Enum.Parse, which throws
            // ArgumentException if the target enum has no member with the same name.
            rpx.CheckAlignment = (spm.CheckAlignment)Enum.Parse(typeof(spm.CheckAlignment), ctrl.CheckAlignment.ToString());
            ctrl.Padding.ToRpx(rpx.Style);
            rpx.Style.BackgroundColor = StyleExpressionHelper.ColorToExpression(ctrl.BackColor);
            StyleExpressionHelper.ApplyFontToStyle(ctrl.Font, rpx.Style, ctrl.Name);
            rpx.Style.Color = StyleExpressionHelper.ColorToExpression(ctrl.ForeColor);
            if (ctrl.WrapMode != Document.Section.WrapMode.WordWrap)
            {
                rpx.Style.WrapMode = StyleExpressionHelper.FromWrapMode(ctrl.WrapMode);
            }

            return rpx;
        }

        private static spm.Shape ExportShape(this Shape ctrl)
        {
            spm.Shape rpx = new();
            rpx.Style.BackgroundColor = StyleExpressionHelper.ColorToExpression(ctrl.BackColor);
            // Line color, style and weight go through the shared line-style helper, which also
            // gets the control name.
            StyleExpressionHelper.ApplyLineStyle(rpx.Style, ctrl.LineColor, ctrl.LineStyle, ctrl.LineWeight, ctrl.Name);
            // Shape type is converted by the helper; the control name is passed along with the
            // style.
            rpx.ShapeStyle = StyleExpressionHelper.ShapeTypeExpression(ctrl.Style, ctrl.Name);
            if (ctrl.Style == ShapeType.RoundRect)
            {
                // RoundingRadius is set only for rounded rectangles. The helper receives the
                // smaller of width and height; for example, a shape 2 wide and 1 high passes 1.
                rpx.RoundingRadius = StyleExpressionHelper.ConvertCornersRadius(ctrl.RoundingRadius, Math.Min(ctrl.Width, ctrl.Height));
            }
            return rpx;
        }

        private static spm.Line ExportLine(this Line ctrl)
        {
            spm.Line rpx = new();
            // A line carries only stroke settings here; its position and size come from the common
            // pass.
            StyleExpressionHelper.ApplyLineStyle(rpx.Style, ctrl.LineColor, ctrl.LineStyle, ctrl.LineWeight, ctrl.Name);
            return rpx;
        }

        private static spm.ReportItem ExportCrossSectionLine(this CrossSectionLine ctrl)
        {
            // Becomes an ordinary Line with the same stroke handling as ExportLine.
            var rpx = new spm.Line();
            StyleExpressionHelper.ApplyLineStyle(rpx.Style, ctrl.LineColor, ctrl.LineStyle, ctrl.LineWeight, ctrl.Name);
            return rpx;
        }

        private static spm.ReportItem ExportCrossSectionBox(this CrossSectionBox ctrl)
        {
            var rpx = new spm.Container();
            StyleExpressionHelper.ApplyLineStyle(rpx.Style, ctrl.LineColor, ctrl.LineStyle, ctrl.LineWeight, ctrl.Name);
            // The radius is scaled against Width alone, unlike ExportShape, which uses the smaller
            // side.
            rpx.RoundingRadius = StyleExpressionHelper.ConvertCornersRadius(ctrl.Radius, ctrl.Width);
            return rpx;
        }

        /// <summary>
        /// Empty container returned for control types the dispatcher does not recognize.
        /// </summary>
        private static spm.Container ExportContainer(this ARControl ctrl)
        {
            return new();
        }

        internal static string GetImageMimeType(this Document.Drawing.Image img)
        {
            // Format is identified by comparing the RawFormat GUID with the known ImageFormat
            // GUIDs. EMF and WMF both report image/emf, and anything that is not EMF, WMF, JPEG or
            // SVG reports image/png.
            if (ImageFormat.Emf.Guid.Equals(img.RawFormat.Guid) || ImageFormat.Wmf.Guid.Equals(img.RawFormat.Guid))
            {
                return "image/emf";
            }
            else if (ImageFormat.Jpeg.Guid.Equals(img.RawFormat.Guid))
            {
                return "image/jpeg";
            }
            else if (Document.Drawing.Imaging.ImageFormat.Svg.Guid.Equals(img.RawFormat.Guid))
            {
                return "image/svg+xml";
            }
            else
            { //other formats are saved in png
                return "image/png";
            }
        }
        /// <summary>
        /// Same GUID comparison for chart images, but without the SVG case, so SVG falls into the
        /// PNG result.
        /// </summary>
        internal static string GetChartImageMimeType(this Chart.Drawing.Image img)
        {
            if (ImageFormat.Emf.Guid.Equals(img.RawFormat.Guid) || ImageFormat.Wmf.Guid.Equals(img.RawFormat.Guid))
            {
                return "image/emf";
            }
            else if (ImageFormat.Jpeg.Guid.Equals(img.RawFormat.Guid))
            {
                return "image/jpeg";
            }
            else
            {
                return "image/png";
            }
        }

        /// <summary>
        /// Returns a new MemoryStream. For EMF and WMF, the image is redrawn into a new EMF+ dual
        /// metafile that records into that stream. For every other format, the stored bytes are
        /// copied unchanged. ExportPicture reads the result with ToArray, which ignores the stream
        /// position, so the stream is not rewound here.
        /// </summary>
        internal static MemoryStream GetImageStream(this Document.Drawing.Image img)
        {
            var ms = new MemoryStream();
            if (ImageFormat.Emf.Guid.Equals(img.RawFormat.Guid) || ImageFormat.Wmf.Guid.Equals(img.RawFormat.Guid))
            {
                // Create 1x1 bmp to get a valid HDC of display
                using Bitmap bmp = new Bitmap(1, 1);
                using Graphics tmpGraphics = Graphics.FromImage(bmp);
                // GetHdc locks the Graphics object. The finally block releases the handle even
                // when recording throws, and it runs before tmpGraphics is disposed.
                IntPtr hdc = tmpGraphics.GetHdc();
                try
                {
                    // The frame size is pixels divided by dots per inch on each axis. For example,
                    // 300 by 150 pixels at 96 dpi gives 3.125 by 1.5625, read in the GdiCompatible
                    // frame unit.
                    using var toRender = new Metafile(ms,
                        hdc,
                        new RectangleF(PointF.Empty,
                            new SizeF(
                                img.Width / img.HorizontalResolution,
                                img.Height / img.VerticalResolution)),
                        MetafileFrameUnit.GdiCompatible,
                        EmfType.EmfPlusDual);
                    using Graphics renderer = Graphics.FromImage(toRender);
                    using Image source = Image.FromStream(new MemoryStream(img.Data));
                    // The using declarations dispose source, renderer and toRender in reverse
                    // order at the end of the try block. Disposing the metafile completes the
                    // recording into ms.
                    renderer.DrawImageUnscaled(source, Point.Empty);
                }
                finally
                {
                    tmpGraphics.ReleaseHdc();
                }
            }
            else if (ImageFormat.Jpeg.Guid.Equals(img.RawFormat.Guid))
            {
                // JPEG bytes are written unchanged.
                ms.Write(img.Data, 0, img.Data.Length);
            }
            else
            {
                // Other formats, such as PNG, also keep their stored bytes as they are.
                ms.Write(img.Data, 0, img.Data.Length);
            }
            return ms;
        }

        /// <summary>
        /// Chart variant. The metafile frame uses the raw Width and Height with no division by
        /// resolution, and the source is decoded through LoadImage. JPEG and all other formats are
        /// re-encoded with Save as JPEG or PNG instead of being copied, which matches
        /// GetChartImageMimeType.
        /// </summary>
        internal static MemoryStream GetChartImageStream(this Chart.Drawing.Image img)
        {
            var ms = new MemoryStream();
            if (ImageFormat.Emf.Guid.Equals(img.RawFormat.Guid) || ImageFormat.Wmf.Guid.Equals(img.RawFormat.Guid))
            {
                // Create 1x1 bmp to get a valid HDC of display
                using Bitmap bmp = new Bitmap(1, 1);
                using Graphics tmpGraphics = Graphics.FromImage(bmp);
                IntPtr hdc = tmpGraphics.GetHdc();
                try
                {
                    using var toRender = new Metafile(ms,
                        hdc,
                        new RectangleF(PointF.Empty,
                            new SizeF(img.Width, img.Height)),
                        MetafileFrameUnit.GdiCompatible,
                        EmfType.EmfPlusDual);
                    using Graphics renderer = Graphics.FromImage(toRender);
                    // LoadImage decodes the chart image's bytes into a GDI+ image before it is
                    // drawn into the metafile.
                    renderer.DrawImageUnscaled(img.Data.LoadImage(), Point.Empty);
                }
                finally
                {
                    tmpGraphics.ReleaseHdc();
                }
            }
            else if (ImageFormat.Jpeg.Guid.Equals(img.RawFormat.Guid))
            {
                // JPEG chart images are saved again as JPEG.
                img.Save(ms, Document.Drawing.Imaging.ImageFormat.Jpeg);
            }
            else
            { //other formats are saved in png
                img.Save(ms, Document.Drawing.Imaging.ImageFormat.Png);
            }
            return ms;
        }

        /// <summary>
        /// Wraps the bytes in a MemoryStream and decodes them with Image.FromStream. The stream is
        /// left open, because Image.FromStream needs it for as long as the returned image is used.
        /// </summary>
        internal static Image LoadImage(this byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            return Image.FromStream(ms);
        }

        /// <summary>
        /// convert Picture.Image object to Rpx.Image.
        /// </summary>
        private static spm.Image ExportPicture(this Picture control, spm.EmbeddedImageCollection embeddedImages, bool dd2004 = false)
        {
            // Has two paths. A bound picture becomes a database image with the MIME type fixed as
            // image/png. An unbound picture that has an Image is embedded at report level under a
            // name derived from the control name, and the item refers to it by that name. With
            // neither a DataField nor an Image, a warning is traced and the item is returned with
            // only style, label, sizing and alignment.
            spm.Image rpx = new()
            {
                Style = { BackgroundColor = StyleExpressionHelper.ColorToExpression(control.BackColor) },
                Label = ExpressionInfo.FromString(control.Title),
                Sizing = StyleExpressionHelper.ToImageSizing(control.SizeMode, control.Name)
            };

            // The border comes from the line settings; alignment is then applied to the item
            // itself, not only its style.
            StyleExpressionHelper.ApplyLineStyle(rpx.Style, control.LineColor, control.LineStyle, control.LineWeight, control.Name);
            StyleExpressionHelper.ApplyPictureAlignment(control.PictureAlignment, rpx, control.Name);

            if (!string.IsNullOrEmpty(control.DataField))
            {
                rpx.Value = StyleExpressionHelper.ToDataExpression(control.DataField, control.Name, dd2004);
                // A bound picture reads its data from the field at render time, so nothing is
                // added to the embedded collection.
                rpx.Source = spm.ImageSource.Database;
                rpx.MIMEType = (ExpressionInfo)"image/png";
            }
            else
            {
                var img = control.Image;

                if (img == null)
                {
                    System.Diagnostics.Trace.TraceWarning(Strings.ImageFileNotSetOrUnsupported, control.Name);
                    // Early return: the item keeps its style and sizing but has no Value or
                    // Source.
                    return rpx;
                }

                // The same identifier is used as the embedded image's name and as the item's
                // value, so the item and the collection entry refer to each other through it.
                var imageName = StyleExpressionHelper.ToSafeIdentifier(control.Name);

                var embed = new spm.EmbeddedImage()
                {
                    Name = (string)ExpressionInfo.FromString(imageName),
                    MIMEType = img.GetImageMimeType(),
                    ImageData = Convert.ToBase64String(img.GetImageStream().ToArray())
                };
                // Adds to the collection shared across the whole conversion; each unbound picture
                // with an image adds one entry.
                embeddedImages.Add(embed);

                //embedded img
                rpx.Value = ExpressionInfo.FromString(imageName);
                rpx.Source = spm.ImageSource.Embedded;
                // The item's MIME type is copied from the embedded entry, so both always agree.
                rpx.MIMEType = ExpressionInfo.FromString(embed.MIMEType);
            }
            return rpx;
        }

        private static spm.Subreport ExportSubReport(this SubReport control)
        {
            // Only ReportName is copied in this method.
            var subreport = new spm.Subreport
            {
                ReportName = control.ReportName
            };
            return subreport;
        }

        private static spm.Container ExportPageBreak(this PageBreak control)
        {
            // A container with a break after it. The dispatcher later sets its height to zero and
            // its width to the page width.
            return new() { PageBreakAtEnd = true };
        }

        /// <summary>
        /// The format string is turned into the value expression by the helper. The dd2004 flag,
        /// which the dispatcher sets from ddcolors, controls the CanGrow and CanShrink copy just as
        /// in ExportTextBox.
        /// </summary>
        private static spm.TextBox ExportReportInfo(this ReportInfo ctrl, bool dd2004 = false)
        {
            spm.TextBox rpx = new();
            rpx.Value = StyleExpressionHelper.FormatStringToExpression(ctrl.FormatString, ctrl.Name);
            rpx.Style.TextAlign = StyleExpressionHelper.FromTextAlignment(ctrl.Alignment);
            rpx.Style.BackgroundColor = StyleExpressionHelper.ColorToExpression(ctrl.BackColor);
            StyleExpressionHelper.ApplyFontToStyle(ctrl.Font, rpx.Style, ctrl.Name);
            rpx.Style.Color = StyleExpressionHelper.ColorToExpression(ctrl.ForeColor);
            rpx.Style.Direction = StyleExpressionHelper.FromRightToLeft(ctrl.RightToLeft);
            // Gregorian and empty calendars are skipped; any other name is written as a literal.
            if (!string.IsNullOrEmpty(ctrl.Calendar) && ctrl.Calendar != "Gregorian")
            {
                rpx.Style.Calendar = ExpressionInfo.FromString(ctrl.Calendar);
            }
            if (dd2004)
            {
                rpx.CanGrow = ctrl.CanGrow;
                rpx.CanShrink = ctrl.CanShrink;
            }
            if (ctrl.WrapMode != Document.Section.WrapMode.WordWrap)
            {
                rpx.Style.WrapMode = StyleExpressionHelper.FromWrapMode(ctrl.WrapMode);
            }
            // Runs after the wrap-mode copy, so a single-line report info item always ends with
            // NoWrap.
            if (!ctrl.MultiLine)
            {
                rpx.Style.WrapMode = StyleExpressionHelper.FromWrapMode(Document.Section.WrapMode.NoWrap);
            }
            if (ctrl.VerticalAlignment !=
                Document.Section.VerticalTextAlignment.Top)
            {
                rpx.Style.VerticalAlign = StyleExpressionHelper.FromVerticalTextAlignment(ctrl.VerticalAlignment);
            }
            return rpx;
        }

        /// <summary>
        /// Barcode settings become custom properties named with a dd: prefix and dotted option
        /// groups. Most are written only when they differ from a default that the code tests: -1
        /// for PDF417 rows, columns and error level, Model2 for QR, M for error levels, Mode4 for
        /// MaxiCode and 2 for RSS expanded stacked rows. CaptionGrouping, Symbology,
        /// ComputeChecksum, Value and the QR, MicroQR and DataMatrix code pages are always written.
        /// </summary>
        private static spm.CustomReportItem ExportBarcode(this Barcode ctrl, bool dd2004 = false)
        {
            spm.CustomReportItem rpx = new()
            {
                Type = "Barcode"
            };
            //report item
            rpx.Style.BackgroundColor = StyleExpressionHelper.ColorToExpression(ctrl.BackColor);
            // The text alignment goes into the style. The dd:Alignment property below is added as
            // well, but only for alignments other than Center.
            rpx.Style.TextAlign = ExpressionInfo.FromString(StyleExpressionHelper.StringAlignmentText(ctrl.Alignment, ctrl.Name));

            //custom properties
            rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:CaptionGrouping", ExpressionInfo.FromString(ctrl.CaptionGrouping.ToString())));

            StyleExpressionHelper.ApplyFontToStyle(ctrl.Font, rpx.Style, ctrl.Name);
            rpx.Style.Color = StyleExpressionHelper.ColorToExpression(ctrl.ForeColor);
            rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:Symbology", ExpressionInfo.FromString(ctrl.Style.ToString())));
            rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:ComputeChecksum", ExpressionInfo.FromString(ctrl.CheckSumEnabled.ToString())));

            if (ctrl.BarHeight != 0)
            {
                // Lengths are converted to centimeters, formatted with invariant culture so the
                // decimal separator is a period, and suffixed with cm; for example, a converted
                // value of 1.5 becomes 1.5cm. The quiet zones and supplement lengths below follow
                // the same pattern.
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:BarHeight", ExpressionInfo.FromString(StyleExpressionHelper.ToCentimeters(ctrl.BarHeight).ToString(CultureInfo.InvariantCulture) + "cm")));
            }

            if (ctrl.CaptionPosition != BarCodeCaptionPosition.None)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:CaptionLocation", ExpressionInfo.FromString(ctrl.CaptionPosition.ToString())));
            }

            if (ctrl.Alignment != StringAlignment.Center)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:Alignment", ExpressionInfo.FromString(ctrl.Alignment.ToString())));
            }
            if (ctrl.NarrowBarWidth != 0)
            {
                // The narrow bar width is converted to points instead and suffixed with pt.
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:NarrowBarWidth", ExpressionInfo.FromString(StyleExpressionHelper.ToPointsFromUnits(ctrl.NarrowBarWidth).ToString(CultureInfo.InvariantCulture) + "pt")));
            }
            if (ctrl.NWRatio != 0)
            {
                // The ratio is written without a unit, using invariant culture.
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:NWRatio", ExpressionInfo.FromString(ctrl.NWRatio.ToString(CultureInfo.InvariantCulture))));
            }
            if (ctrl.QuietZoneBottom != 0)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:QuietZone.Bottom", ExpressionInfo.FromString(StyleExpressionHelper.ToCentimeters(ctrl.QuietZoneBottom).ToString(CultureInfo.InvariantCulture) + "cm")));
            }
            if (ctrl.QuietZoneLeft != 0)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:QuietZone.Left", ExpressionInfo.FromString(StyleExpressionHelper.ToCentimeters(ctrl.QuietZoneLeft).ToString(CultureInfo.InvariantCulture) + "cm")));
            }
            if (ctrl.QuietZoneRight != 0)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:QuietZone.Right", ExpressionInfo.FromString(StyleExpressionHelper.ToCentimeters(ctrl.QuietZoneRight).ToString(CultureInfo.InvariantCulture) + "cm")));
            }
            if (ctrl.QuietZoneTop != 0)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:QuietZone.Top", ExpressionInfo.FromString(StyleExpressionHelper.ToCentimeters(ctrl.QuietZoneTop).ToString(CultureInfo.InvariantCulture) + "cm")));
            }
            if (ctrl.Rotation != Rotation.None)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:Rotation", ExpressionInfo.FromString(ctrl.Rotation.ToString())));
            }
            if (!string.IsNullOrEmpty(ctrl.SupplementText))
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:SupplementOptions.SupplementValue", ExpressionInfo.FromString(ctrl.SupplementText)));
            }
            if (!string.IsNullOrEmpty(ctrl.SupplementDataField))
            {
                // The supplement data field goes through ToDataExpression, is cast to string and
                // is wrapped again as an expression.
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:SupplementOptions.SupplementDataField", ExpressionInfo.FromString((string)StyleExpressionHelper.ToDataExpression(ctrl.SupplementDataField, ctrl.Name, dd2004))));
            }
            if (ctrl.SupplementBarHeight != 0)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:SupplementOptions.SupplementBarHeight", ExpressionInfo.FromString(StyleExpressionHelper.ToCentimeters(ctrl.SupplementBarHeight).ToString(CultureInfo.InvariantCulture) + "cm")));
            }
            // Above is the default for the supplement caption, while None is the default for the
            // main caption.
            if (ctrl.SupplementCaptionPosition != BarCodeCaptionPosition.Above)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:SupplementOptions.SupplementCaptionPosition", ExpressionInfo.FromString(ctrl.SupplementCaptionPosition.ToString())));
            }
            if (ctrl.SupplementSpacing != 0)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:SupplementOptions.SupplementSpacing", ExpressionInfo.FromString(StyleExpressionHelper.ToCentimeters(ctrl.SupplementSpacing).ToString(CultureInfo.InvariantCulture) + "cm")));
            }
            // Value is always added: the data expression when bound, otherwise the literal Text.
            rpx.CustomProperties.Add(!string.IsNullOrEmpty(ctrl.DataField)
                    ? new spm.CustomPropertyDefinition("dd:Value", StyleExpressionHelper.ToDataExpression(ctrl.DataField, ctrl.Name, dd2004))
                    : new spm.CustomPropertyDefinition("dd:Value", ExpressionInfo.FromString(ctrl.Text)));

            //PDF-417
            if (ctrl.PDF417.Column != -1)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:Pdf417Options.Columns", ExpressionInfo.FromString(ctrl.PDF417.Column.ToString())));
            }
            if (ctrl.PDF417.Row != -1)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:Pdf417Options.Rows", ExpressionInfo.FromString(ctrl.PDF417.Row.ToString())));
            }
            if (ctrl.PDF417.ErrorLevel != -1)
            {
                // The numeric level gets a Level prefix; for example, 3 becomes Level3.
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:Pdf417Options.ErrorCorrectionLevel", ExpressionInfo.FromString("Level" + ctrl.PDF417.ErrorLevel.ToString())));
            }
            if (ctrl.PDF417.Type != BarCodes.PDF417Type.Normal)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:Pdf417Options.Type", ExpressionInfo.FromString(ctrl.PDF417.Type.ToString())));
            }
            //MicroPDF417
            if (ctrl.MicroPDF417.CompactionMode != BarCodes.MicroPDF417SymbolCompactionMode.Auto)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:MicroPDF417Options.CompactionMode", ExpressionInfo.FromString(ctrl.MicroPDF417.CompactionMode.ToString())));
            }
            if (ctrl.MicroPDF417.Version != BarCodes.MicroPDF417SymbolVersion.ColumnPriorAuto)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:MicroPDF417Options.Version", ExpressionInfo.FromString(ctrl.MicroPDF417.Version.ToString())));
            }
            if (ctrl.MicroPDF417.SegmentIndex != 0)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:MicroPDF417Options.SegmentIndex", ExpressionInfo.FromString(ctrl.MicroPDF417.SegmentIndex.ToString())));
            }
            if (ctrl.MicroPDF417.SegmentCount != 0)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:MicroPDF417Options.SegmentCount", ExpressionInfo.FromString(ctrl.MicroPDF417.SegmentCount.ToString())));
            }
            if (ctrl.MicroPDF417.FileID != 0)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:MicroPDF417Options.FileID", ExpressionInfo.FromString(ctrl.MicroPDF417.FileID.ToString())));
            }
            //QR
            if (ctrl.QRCode.Model != BarCodes.QRCodeModel.Model2)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:QRCodeOptions.Model", ExpressionInfo.FromString(ctrl.QRCode.Model.ToString())));
            }
            if (ctrl.QRCode.Mask != BarCodes.QRCodeMask.Auto)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:QRCodeOptions.Mask", ExpressionInfo.FromString(ctrl.QRCode.Mask.ToString())));
            }
            if (ctrl.QRCode.Version != -1)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:QRCodeOptions.Version", ExpressionInfo.FromString(ctrl.QRCode.Version.ToString())));
            }
            if (ctrl.QRCode.Connection)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:QRCodeOptions.Connection", ExpressionInfo.FromString(ctrl.QRCode.Connection.ToString())));
            }
            if (ctrl.QRCode.ConnectionNumber != 0)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:QRCodeOptions.ConnectionNumber", ExpressionInfo.FromString(ctrl.QRCode.ConnectionNumber.ToString())));
            }
            if (ctrl.QRCode.ErrorLevel != BarCodes.QRCodeErrorLevel.M)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:QRCodeOptions.ErrorLevel", ExpressionInfo.FromString(ctrl.QRCode.ErrorLevel.ToString())));
            }
            // The QR code page is written even when it has its default value.
            rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:QRCodeOptions.Encoding", ExpressionInfo.FromString(ctrl.QRCode.EncodingCodePage.ToString())));
            //MicroQR
            if (ctrl.MicroQRCode.Mask != BarCodes.MicroQRCodeMask.Auto)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:MicroQRCodeOptions.Mask", ExpressionInfo.FromString(ctrl.MicroQRCode.Mask.ToString())));
            }
            if (ctrl.MicroQRCode.Version != BarCodes.MicroQRVersion.Auto)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:MicroQRCodeOptions.Version", ExpressionInfo.FromString(ctrl.MicroQRCode.Version.ToString())));
            }
            if (ctrl.MicroQRCode.ErrorLevel != BarCodes.MicroQRCodeErrorLevel.M)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:MicroQRCodeOptions.ErrorLevel", ExpressionInfo.FromString(ctrl.MicroQRCode.ErrorLevel.ToString())));
            }
            rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:MicroQRCodeOptions.Encoding", ExpressionInfo.FromString(ctrl.MicroQRCode.EncodingCodePage.ToString())));

            //DataMatrix
            if (ctrl.DataMatrix.StructureNumber != 0)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:DataMatrixOptions.StructureNumber", ExpressionInfo.FromString(ctrl.DataMatrix.StructureNumber.ToString())));
            }
            if (ctrl.DataMatrix.StructuredAppend)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:DataMatrixOptions.StructuredAppend", ExpressionInfo.FromString(ctrl.DataMatrix.StructuredAppend.ToString())));
            }
            if (ctrl.DataMatrix.FileIdentifier != 0)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:DataMatrixOptions.FileIdentifier", ExpressionInfo.FromString(ctrl.DataMatrix.FileIdentifier.ToString())));
            }
            if (ctrl.DataMatrix.Ecc000_140SymbolSize != BarCodes.DataMatrixEcc000_140SymbolSize.Auto)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:DataMatrixOptions.Ecc000_140SymbolSize", ExpressionInfo.FromString(ctrl.DataMatrix.Ecc000_140SymbolSize.ToString())));
            }
            if (ctrl.DataMatrix.Ecc200EncodingMode != BarCodes.DataMatrixEcc200EncodingMode.Auto)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:DataMatrixOptions.Ecc200EncodingMode", ExpressionInfo.FromString(ctrl.DataMatrix.Ecc200EncodingMode.ToString())));
            }
            if (ctrl.DataMatrix.Ecc200SymbolSize != BarCodes.DataMatrixEcc200SymbolSize.SquareAuto)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:DataMatrixOptions.Ecc200SymbolSize", ExpressionInfo.FromString(ctrl.DataMatrix.Ecc200SymbolSize.ToString())));
            }
            if (ctrl.DataMatrix.EccMode != BarCodes.DataMatrixEccMode.ECC200)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:DataMatrixOptions.EccMode", ExpressionInfo.FromString(ctrl.DataMatrix.EccMode.ToString())));
            }
            rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:DataMatrixOptions.Encoding", ExpressionInfo.FromString(ctrl.DataMatrix.EncodingCodePage.ToString())));

            //Code 128
            if (ctrl.Code128.Dpi != 0)
            {
                // The Code128 Dpi goes to the top-level dd:Resolution property, while ModuleSize
                // and BarAdjust go under Ean128Fnc1Options.
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:Resolution", ExpressionInfo.FromString(ctrl.Code128.Dpi.ToString())));
            }
            if (ctrl.Code128.ModuleSize != 0)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:Ean128Fnc1Options.ModuleSize", ExpressionInfo.FromString(ctrl.Code128.ModuleSize.ToString())));
            }
            if (ctrl.Code128.BarAdjust != 0)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:Ean128Fnc1Options.BarAdjust", ExpressionInfo.FromString(ctrl.Code128.BarAdjust.ToString())));
            }

            //Code 49
            if (ctrl.Code49.Grouping)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:Code49Options.Grouping", ExpressionInfo.FromString(ctrl.Code49.Grouping.ToString())));
            }
            if (ctrl.Code49.Group != 0)
            {
                // Group is written under the GroupNumber name.
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:Code49Options.GroupNumber", ExpressionInfo.FromString(ctrl.Code49.Group.ToString())));
            }

            //GS1 Composite
            if (ctrl.GS1Composite.Type != BarCodes.GS1CompositeType.None)
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:GS1CompositeOptions.Type", ExpressionInfo.FromString(ctrl.GS1Composite.Type.ToString())));
            }
            if (!string.IsNullOrEmpty(ctrl.GS1Composite.Value))
            {
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:GS1CompositeOptions.Value", ExpressionInfo.FromString(ctrl.GS1Composite.Value)));
            }

            //Maxicode
            if (ctrl.MaxiCode.Mode != BarCodes.MaxiCodeMode.Mode4)
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:MaxiCodeOptions.Mode", ExpressionInfo.FromString(ctrl.MaxiCode.Mode.ToString())));

            //RssExpandedStacked
            if (ctrl.RssExpandedStacked.RowCount != 2)
                rpx.CustomProperties.Add(new spm.CustomPropertyDefinition("dd:RssExpandedStacked.RowCount", ExpressionInfo.FromString(ctrl.RssExpandedStacked.RowCount.ToString())));

            // The finished item goes back to the dispatcher, which applies the common styling pass
            // to it.
            return rpx;
        }
    }
}
