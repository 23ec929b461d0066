/*
 * Converts Crystal Reports engine objects (fields, text, boxes, charts, pictures, cross-tabs,
 * lines and subreports) into page-report items. Each public Create method builds a new item and
 * first calls SetReportItemUniqueProperties to copy name, position, size and suppression. Most
 * then call SetRectangleUniqueProperties for background and borders, and finish with type-specific
 * data such as value, font, image bytes or tablix layout. The lookup methods map Crystal enums and
 * names to style strings, format codes and expression text, and report unsupported values through
 * LogWarning. ReportObjectInstanceName is shared state set during the geometry step, so each
 * warning names the object currently being converted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportAppServer.ReportDefModel;
using CrystalDecisions.Shared;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Image = GrapeCity.ActiveReports.PageReportModel.Image;

namespace GrapeCity.ActiveReports.Imports.Crystal.Internal
{
	using Border = CrystalDecisions.CrystalReports.Engine.Border;

	/// <summary>
	/// One instance serves a whole import: the logger and field map are fixed at construction,
	/// while ReportObjectInstanceName changes with every object converted.
	/// </summary>
	internal sealed class CrystalObjectConverter
	{
		/// <summary>
		/// Receives every warning produced here; LogWarning uses it without a null check.
		/// </summary>
		private readonly ImportLogger _messageLogger;
		/// <summary>
		/// Holds the name of the object last passed to SetReportItemUniqueProperties; warnings that
		/// include it are only accurate when that call runs before them.
		/// </summary>
		private string ReportObjectInstanceName;
	    /// <summary>
	    /// Thickness limits in points; CreateLine clamps every line width into this range.
	    /// </summary>
	    private const double MinLineThicknessInPageReport = 0.25;
        private const double MaxLineThicknessInPageReport = 20;
        private const string PointUnit = "pt";
        /// <summary>
        /// Passed unchanged to ReportHelpers.ConvertToExpression wherever a Crystal field is turned
        /// into an expression.
        /// </summary>
        private Dictionary<string, string> _fieldMap;

        public CrystalObjectConverter(ImportLogger messageLogger, Dictionary<string, string> fieldMap)
        {
            _messageLogger = messageLogger;
            _fieldMap = fieldMap;
        }

		#region Create ReportItem Objects

		public TextBox CreateTextbox(FieldObject fieldObject)
		{
			var tb = CreateNewTextbox(fieldObject);
		    // Any exception thrown inside this block is swallowed, so a textbox is still returned
		    // with its geometry and alignment but possibly no value, format, color or font.
		    try
            {
                switch (fieldObject.DataSource.Kind)
                {
                    case FieldKind.GroupNameField:
                        var gv = (GroupNameFieldDefinition) fieldObject.DataSource;
                        // A group name field shows the group's condition field, not the group
                        // definition itself.
                        tb.Value = ReportHelpers.ConvertToExpression(gv.Group.ConditionField,_fieldMap, _messageLogger);
                        tb.Style.Format = GetNumberFormat(fieldObject.DataSource.ValueType);
                        break;
                    case FieldKind.DatabaseField:
                        tb.Value = ReportHelpers.ConvertToExpression(fieldObject.DataSource,_fieldMap, _messageLogger);
                        tb.Style.Format = GetNumberFormat(fieldObject.DataSource.ValueType);
                        break;
                    case FieldKind.ParameterField:
                        // The parameter name is first passed through RemoveInvalidNameCharacters,
                        // then wrapped as "=Parameters!<name>.Value".
                        tb.Value = ExpressionInfo.FromString("=Parameters!" + ReportHelpers.RemoveInvalidNameCharacters(fieldObject.DataSource.Name) + ".Value");
                        tb.Style.Format = GetNumberFormat(fieldObject.DataSource.ValueType);
                        break;
                    case FieldKind.FormulaField:
                        var fd = (FormulaFieldDefinition) fieldObject.DataSource;
                        // The formula's Name is used directly as the expression text; no "="
                        // prefix is added here.
                        tb.Value = ExpressionInfo.FromString(fd.Name);
                        tb.Style.Format = GetNumberFormat(fieldObject.DataSource.ValueType);
                        break;
                    case FieldKind.SummaryField:
                        var enh = (SummaryFieldDefinition) fieldObject.DataSource;
                        // Summary values use the F8 format lookup, which also gives integer types
                        // the "N" format.
                        tb.Value = SummaryLookup(enh);
                        tb.Style.Format = GetNumberFormatF8(fieldObject.DataSource.ValueType);
                        break;
                    case FieldKind.RunningTotalField:
                        var cfd = (RunningTotalFieldDefinition) fieldObject.DataSource;
                        tb.Value = SummaryLookup(cfd);
                        // The format comes from the summarized field's value type, not from the
                        // running total's own type.
                        tb.Style.Format = GetNumberFormatF8(cfd.SummarizedField.ValueType);
                        break;
                    case FieldKind.SpecialVarField:
                        tb.Value = ConvertSpecialField(fieldObject.DataSource.FormulaName);
                        tb.Style.Format = GetNumberFormat(fieldObject.DataSource.ValueType);
                        break;
                    default:
                        // Unknown kinds are logged and fall back to the raw FormulaName as the
                        // value.
                        LogWarning(AssemblyResources.CrystalReportsImportResources.DataSourceKindNotSupported, fieldObject.DataSource.Kind.ToString(), ReportObjectInstanceName);
                        tb.Value = ExpressionInfo.FromString(fieldObject.DataSource.FormulaName);
                        tb.Style.Format = GetNumberFormat(fieldObject.DataSource.ValueType);
                        break;
                }
                // Color and font are applied only after a value was set; an exception in the
                // switch skips both.
                tb.Style.Color = GetHtmlColor(fieldObject.Color);
                SetFont(fieldObject.Font, tb.Style);
            }
		    catch
		    {
		    }
			return tb;
		}

		public TextBox CreateTextbox(TextObject textObject)
		{
			var tb = CreateNewTextbox(textObject);
			// Static text is copied as-is into the expression, with no "=" prefix.
			tb.Value = ExpressionInfo.FromString(textObject.Text);
			tb.Style.Color = GetHtmlColor(textObject.Color);
			SetFont(textObject.Font, tb.Style);
		    return tb;
		}

		public Container CreateRectangle(BoxObject boxObject)
		{
			// A Crystal box becomes a Container carrying only geometry, background and borders.
			var container = new Container();
			SetReportItemUniqueProperties(boxObject, container);
			SetRectangleUniqueProperties(boxObject.Border, container.Style);
			return container;
		}

	    public GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart CreateDvChart(ChartObject chartObject) 
	    {
	        // Only geometry, background and borders are carried over; no series or data bindings
	        // are created.
	        var chart = new GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart();
	        SetReportItemUniqueProperties(chartObject, chart);
	        SetRectangleUniqueProperties(chartObject.Border, chart.Style);
	        return chart;
	    }

	    public Image CreateImage(PictureObject pictureObject, PageReport targetReport, string crystalReportFileName, short index)
		{
			var image = new Image();
			SetReportItemUniqueProperties(pictureObject, image);
			SetRectangleUniqueProperties(pictureObject.Border, image.Style);

            // The picture bytes are looked up via the report-definition picture object, the source
            // file name and the caller's index; a null result leaves the image without any source.
            var imgBytes = PictureExtractor.GetPictureBytes(ReportHelpers.GetRasObject<ISCRPictureObject>(pictureObject), crystalReportFileName, index);
            if (imgBytes != null)
            {
                // The bytes are stored base64-encoded in the target report's embedded images under
                // the picture's name, and the image item refers to that entry by name.
                string imgValue = Convert.ToBase64String(imgBytes);
                var embeddedImage = new EmbeddedImage
                {
                    ImageData = imgValue,
                    Name = pictureObject.Name,
                    MIMEType = GrapeCity.ActiveReports.Rendering.Image.ImageHelper.GetMimeType(imgBytes)
                };
                targetReport.Report.EmbeddedImages.Add(embeddedImage);
                image.Source = ImageSource.Embedded;
                image.Value = embeddedImage.Name;
                image.MIMEType = embeddedImage.MIMEType;
            }
            return image;
		}

        public Tablix CreateTablix(CrossTabObject crossTabObject)
        {
            var tablix = new Tablix();
            SetReportItemUniqueProperties(crossTabObject, tablix);
            SetRectangleUniqueProperties(crossTabObject.Border, tablix.Style);

            // The tablix is a two-by-two grid (header plus body on each axis), so each column and
            // row takes half the size; a 2880-twip-wide tablix gives 1440-twip (1 inch) columns.
            var columnWidth = Length.FromTwips(tablix.Width.ToTwips() / 2f, Length.Unit.Inches);
            var rowHeight = Length.FromTwips(tablix.Height.ToTwips() / 2f, Length.Unit.Inches);
            // The lambda captures and increments this counter, so the four cells are named
            // TextBox1 to TextBox4 in creation order: corner, column header, row header, body.
            var textBoxIndex = 1;
            Func<CellContents> createCellContents = () => new CellContents
            {
                ColSpan = 1,
                RowSpan = 1,
                ReportItem = new TextBox { Name = "TextBox" + textBoxIndex++ }
            };

            var cornerRow = new TablixCornerRow();
            cornerRow.TablixCornerCell.Add(new TablixCornerCell { CellContents = createCellContents() });
            tablix.TablixCorner = new TablixCorner();
            tablix.TablixCorner.TablixCornerRows.Add(cornerRow);

            // A single column group with an empty group expression; its header is as tall as one
            // row.
            var columnMember = new TablixMember
            {
                Grouping = new Grouping { Name = tablix.Name + "_ColumnGroup1", GroupExpressions = { ExpressionInfo.EmptyString } },
                TablixHeader = new TablixHeader { Size = rowHeight, CellContents = createCellContents() }
            };
            tablix.TablixColumnHierarchy.TablixMembers.Add(columnMember);
            // A single row group with an empty group expression; its header is as wide as one
            // column.
            var rowMember = new TablixMember
            {
                Grouping = new Grouping { Name = tablix.Name + "_RowGroup1", GroupExpressions = { ExpressionInfo.EmptyString } },
                TablixHeader = new TablixHeader { Size = columnWidth, CellContents = createCellContents() }
            };
            tablix.TablixRowHierarchy.TablixMembers.Add(rowMember);

            // The body holds one column and one row, giving one data cell that matches the single
            // column and row members.
            tablix.TablixBody.TablixColumns.Add(new TablixColumn { Width = columnWidth });
            var row = new TablixRow { Height = rowHeight };
            row.TablixCells.Add(new TablixCell { CellContents = createCellContents() });
            tablix.TablixBody.TablixRows.Add(row);
            return tablix;
        }

        public Line CreateLine(LineObject lineObject)
        {
            var line = new Line();
            SetReportItemUniqueProperties(lineObject, line);

            line.Style.BorderStyle.Default = GetBorderStyle(lineObject.LineStyle);
            line.Style.Color = GetHtmlColor(lineObject.LineColor);

            // The limits are built from invariant-culture strings with a "pt" suffix, e.g.
            // "0.25pt" and "20pt", so a comma decimal separator cannot alter them.
            var minLineThicknessInPageReport = new Length(CrystalObjectConverter.MinLineThicknessInPageReport.ToString(CultureInfo.InvariantCulture) + PointUnit);
            var maxLineThicknessInPageReport = new Length(CrystalObjectConverter.MaxLineThicknessInPageReport.ToString(CultureInfo.InvariantCulture) + PointUnit);

            // Crystal thickness is in twips (20 per point), so 2 twips is 0.1pt and is raised to
            // 0.25pt, while 600 twips is 30pt and is lowered to 20pt.
            var lineThickness = Length.FromTwips(lineObject.LineThickness, Length.Unit.Points);
            if (lineThickness.CompareTo(minLineThicknessInPageReport) < 0)
            {
                lineThickness = minLineThicknessInPageReport;
            }
            else if (maxLineThicknessInPageReport.CompareTo(lineThickness) < 0)
            {
                lineThickness = maxLineThicknessInPageReport;
            } 
            // The clamped length is written as invariant-culture text into the default border
            // width.
            line.Style.BorderWidth.Default = ExpressionInfo.FromString(lineThickness.ToString(CultureInfo.InvariantCulture));

            return line;
        }

	    public Container CreateUnsupportedRectangle(ReportObject reportObject) 
	    {
	        // Objects with no direct counterpart keep their name, position, size and hidden state
	        // as an empty Container, without borders.
	        var container = new Container();
	        SetReportItemUniqueProperties(reportObject, container);
	        return container;
	    }

	    public ReportItem CreateSubreport(SubreportObject subreportObject, bool isFpl)
		{
            // On-demand subreports become link-styled textboxes whose drillthrough target is the
            // subreport name as given.
            if (subreportObject.EnableOnDemand)
            {
                var tb = CreateNewTextbox(subreportObject);
                tb.Style.Color = ExpressionInfo.FromString("Blue");
                tb.Style.FontFamily = ExpressionInfo.FromString("Times New Roman");
                tb.Style.FontSize = ExpressionInfo.FromString("12pt");
                tb.Style.TextDecoration = ExpressionInfo.FromString("Underline");
                var text = subreportObject.SubreportName;
                tb.Value = ExpressionInfo.FromString(text);
                tb.Action.Drillthrough.ReportName = text;
                return tb;
            }
            else if (isFpl)
            {
                // A non-on-demand subreport under isFpl yields null, so callers must handle a null
                // item.
                return null;
            }
			var subreport = new Subreport();
			SetReportItemUniqueProperties(subreportObject, subreport);
			SetRectangleUniqueProperties(subreportObject.Border, subreport.Style);
            // The report name is the subreport name without its extension plus ".rdlx", e.g.
            // "Orders.rpt" becomes "Orders.rdlx".
            subreport.ReportName = Path.GetFileNameWithoutExtension(subreportObject.SubreportName) + ".rdlx";

			return subreport;
		}

	    private TextBox CreateNewTextbox(ReportObject fieldObject)
	    {
	        var tb = new TextBox();
	        // Geometry runs first so that the alignment warning below names this object.
	        SetReportItemUniqueProperties(fieldObject, tb);
	        SetRectangleUniqueProperties(fieldObject.Border, tb.Style);
	        // CanGrow is only ever set to true here; when growth is off, the textbox default is
	        // left in place.
	        if (fieldObject.ObjectFormat.EnableCanGrow)
	        {
	            tb.CanGrow = true;
	        }
	        switch (fieldObject.ObjectFormat.HorizontalAlignment)
	        {
	            case Alignment.DefaultAlign:
	                tb.Style.TextAlign = ExpressionInfo.FromString("General");
	                break;
	            case Alignment.LeftAlign:
	                tb.Style.TextAlign = ExpressionInfo.FromString("Left");
	                break;
	            case Alignment.RightAlign:
	                tb.Style.TextAlign = ExpressionInfo.FromString("Right");
	                break;
	            case Alignment.HorizontalCenterAlign:
	                tb.Style.TextAlign = ExpressionInfo.FromString("Center");
	                break;
	            // Any other alignment is logged and TextAlign is left unset.
	            default:
	                LogWarning(AssemblyResources.CrystalReportsImportResources.AlignmentNotSupported, fieldObject.ObjectFormat.HorizontalAlignment.ToString(), ReportObjectInstanceName);
	                break;
	        }

	        return tb;
	    }

	    private void SetReportItemUniqueProperties(ReportObject from, ReportItem to)
		{
			// Every object name is recorded here so later warnings can cite it.
			to.Name = from.Name;
			ReportObjectInstanceName = from.Name;
			// Crystal positions and sizes are in twips and are stored as inch lengths, e.g. Left
			// 1440 becomes 1 inch.
			to.Top = Length.FromTwips(from.Top, Length.Unit.Inches);
			to.Height = Length.FromTwips(from.Height, Length.Unit.Inches);
			to.Left = Length.FromTwips(from.Left, Length.Unit.Inches);
			to.Width = Length.FromTwips(from.Width, Length.Unit.Inches);
			// Suppressed objects are kept but marked hidden rather than skipped.
			if (from.ObjectFormat.EnableSuppress)
			{
				to.Visibility.Hidden = ExpressionInfo.FromString("true");
			}
		}

		private void SetFont(Font from, Style to)
		{
			to.FontFamily = ExpressionInfo.FromString(from.FontFamily.Name);
			// The size uses the invariant culture, so 10.5 points becomes "10.5pt" whatever the
			// current culture.
			to.FontSize = ExpressionInfo.FromString(Convert.ToString(from.SizeInPoints, CultureInfo.InvariantCulture) + PointUnit);
			if (from.Italic)
			{
				to.FontStyle = ExpressionInfo.FromString("Italic");
			}
			if (from.Underline)
			{
				to.TextDecoration = ExpressionInfo.FromString("Underline");
			}
			// Strikeout overwrites any underline set just above, because only one decoration value
			// is stored.
			if (from.Strikeout)
			{
				to.TextDecoration = ExpressionInfo.FromString("LineThrough");
			}
            // With both flags set the stored value is already LineThrough; this block adds a
            // warning that the underline was dropped.
            if (from.Underline && from.Strikeout)
            {
                to.TextDecoration = ExpressionInfo.FromString("LineThrough");
                LogWarning(AssemblyResources.CrystalReportsImportResources.UnderlineAndStrikeout, ReportObjectInstanceName);
            }
			if (from.Bold)
			{
				to.FontWeight = ExpressionInfo.FromString("Bold");
			}
		}

		private void SetRectangleUniqueProperties(Border from, Style to)
		{
			// Background and border colors are always assigned; border styles are assigned per
			// side only when GetBorderStyle returns something other than the empty-string
			// expression.
			to.BackgroundColor = GetHtmlColor(from.BackgroundColor);
            to.BorderColor.Default = GetHtmlColor(from.BorderColor);

			// To, From, Getter Method
            UpdateBorderStyle(v => to.BorderStyle.Top = v, from.TopLineStyle, t => GetBorderStyle(t));
			UpdateBorderStyle(v => to.BorderStyle.Bottom = v, from.BottomLineStyle, t => GetBorderStyle(t));
			UpdateBorderStyle(v => to.BorderStyle.Left = v, from.LeftLineStyle, t => GetBorderStyle(t));
			UpdateBorderStyle(v => to.BorderStyle.Right = v, from.RightLineStyle, t => GetBorderStyle(t));
		}

		private void UpdateBorderStyle(Action<ExpressionInfo> to, LineStyle from, Func<LineStyle, ExpressionInfo> getter)
		{
			// The setter runs only when the result compares unequal to ExpressionInfo.EmptyString
			// under !=, so NoLine and BlankLine sides keep their existing style.
			var val = getter(from);
			if (val != ExpressionInfo.EmptyString)
			{
				to(val);
			}
		}

		#endregion
		
		#region Lookup methods

		private static ExpressionInfo GetHtmlColor(Color from)
		{
			// ColorTranslator.ToHtml yields a name for known colors or "#RRGGBB" otherwise, so
			// alpha is not carried over.
			return ExpressionInfo.FromString(ColorTranslator.ToHtml(from));
		}

		private ExpressionInfo GetBorderStyle(LineStyle fromBorderStyle)
		{
			string lineStyle;
			switch (fromBorderStyle)
			{
				case LineStyle.SingleLine:
					lineStyle = "Solid";
					break;
				case LineStyle.DoubleLine:
					lineStyle = "Double";
					break;
				case LineStyle.DashLine:
					lineStyle = "Dashed";
					break;
				case LineStyle.DotLine:
					lineStyle = "Dotted";
					break;
				case LineStyle.NoLine:
				case LineStyle.BlankLine:
					lineStyle = "";
					break;
				default:
                    // Unrecognized styles are logged and a null string is passed to FromString.
                    LogWarning(AssemblyResources.CrystalReportsImportResources.BorderStyleNotRecognized, ReportObjectInstanceName);
					lineStyle = null;
					break;
			}
			return ExpressionInfo.FromString(lineStyle);
		}

		/// <summary>
		/// Same as GetNumberFormat except that every signed and unsigned integer type also maps to
		/// "N"; unmatched types get an empty format.
		/// </summary>
		private static ExpressionInfo GetNumberFormatF8(FieldValueType valueType)
		{
			string format;
			switch (valueType)
			{
				case FieldValueType.CurrencyField:
					format = "C";
					break;
				case FieldValueType.DateField:
					format = "d";
					break;
				case FieldValueType.Int8sField:
				case FieldValueType.Int8uField:
				case FieldValueType.Int16sField:
				case FieldValueType.Int16uField:
				case FieldValueType.Int32sField:
				case FieldValueType.Int32uField:
				case FieldValueType.NumberField:
					format = "N";
					break;
				case FieldValueType.TimeField:
					format = "t";
					break;
				default:
					format = "";
					break;
			}
			return ExpressionInfo.FromString(format);
		}

        /// <summary>
        /// Only currency, date, number and time types get a format; integer types fall through to
        /// the empty format.
        /// </summary>
        private static ExpressionInfo GetNumberFormat(FieldValueType valueType)
        {
            string format;
            switch (valueType)
            {
                case FieldValueType.CurrencyField:
                    format = "C";
                    break;
                case FieldValueType.DateField:
                    format = "d";
                    break;
                case FieldValueType.NumberField:
                    format = "N";
                    break;
                case FieldValueType.TimeField:
                    format = "t";
                    break;
                default:
                    format = "";
                    break;
            }
            return ExpressionInfo.FromString(format);
        }

        /// <summary>
        /// Converts a Crystal Special Field to an Active Reports Field
        /// </summary>
        /// <param name="crystalExpression"></param>
        /// <returns></returns>
        public ExpressionInfo ConvertSpecialField(string crystalExpression)
        {
            string fpxExpression;
            // Known special field names map to page-report expressions; any other name is logged
            // and returned unchanged, without an "=" prefix.
            switch (crystalExpression)
            {
                case "PrintDate":
                    fpxExpression = "=Today()";
                    break;
                case "PrintTime":
                    fpxExpression = "=Now()";
                    break;
                case "FileName":
                    // Joins the report folder and report name with a backslash and appends
                    // ".rdlx".
                    fpxExpression = "=Globals!ReportFolder + \"\\\" + Globals!ReportName + \".rdlx\"";
                    break;
                case "PageNofM":
                    // Produces text such as "Page 3 of 10" from the current page number and total
                    // pages.
                    fpxExpression = "=\"Page \" & Globals.PageNumber & \" of \" & Globals.TotalPages";
                    break;
                case "PageNumber":
                    fpxExpression = "=" + "Globals.PageNumber";
                    break;
                case "RecordNumber":
                    fpxExpression = "=" + "RowNumber()";
                    break;
                case "ReportTitle":
                    fpxExpression = "=" + "Globals.ReportName";
                    // The report name is used in place of the title, and a warning records that
                    // the two may differ.
                    LogWarning(AssemblyResources.CrystalReportsImportResources.ReportNameDifference);
                    break;
                case "TotalPageCount":
                    fpxExpression = "=" + "Globals.TotalPages";
                    break;
                default:
                    fpxExpression = crystalExpression;
                    LogWarning(AssemblyResources.CrystalReportsImportResources.SpecialExpressionNotSupported, crystalExpression);
                    break;
            }

            return ExpressionInfo.FromString(fpxExpression);
        }

        /// <summary>
        /// When the Enhanced FieldObject is a SummaryField, 
        /// It can be converted to an Active Reports TextBox Value as an ExpressionInfo 
        /// </summary>
        /// <param name="fieldDataSource"></param>
        /// <returns></returns>
        public ExpressionInfo SummaryLookup(SummaryFieldDefinition fieldDataSource)
        {
            // Operations with no mapped function are logged and their enum name becomes the
            // literal value.
            string function = LookupSummaryFunction(fieldDataSource.Operation);
            if (function == null)
            {
                string result = fieldDataSource.Operation.ToString();
                LogWarning(AssemblyResources.CrystalReportsImportResources.SummaryOperationNotSupported, result);
                return ExpressionInfo.FromString(result);
            }
            // The summarized field is converted through the field map and its expression text is
            // wrapped in the function, so field text F with Average gives "=Avg(F)".
            string field = ReportHelpers.ConvertToExpression(fieldDataSource.SummarizedField, _fieldMap, _messageLogger).Expression.ToString(CultureInfo.InvariantCulture);
            string textBoxValue = "=" + function + "(" + field + ")";
            // A warning is logged even on success, carrying the generated expression text.
            LogWarning(AssemblyResources.CrystalReportsImportResources.RunningFieldWarning, textBoxValue);
            return ExpressionInfo.FromString(textBoxValue);
        }

        /// <summary>
        /// Returns null for any operation not listed, which SummaryLookup treats as unsupported.
        /// </summary>
        private static string LookupSummaryFunction(SummaryOperation fromOperation)
        {
            string toFunction;
            switch (fromOperation)
            {
                case SummaryOperation.Sum:
                    toFunction = "Sum";
                    break;
                case SummaryOperation.Average:
                    toFunction = "Avg";
                    break;
                case SummaryOperation.Maximum:
                    toFunction = "Max";
                    break;
                case SummaryOperation.Minimum:
                    toFunction = "Min";
                    break;
                case SummaryOperation.Count:
                    toFunction = "Count";
                    break;
                case SummaryOperation.SampleVariance:
                    toFunction = "Var";
                    break;
                case SummaryOperation.SampleStandardDeviation:
                    toFunction = "StDev";
                    break;
                case SummaryOperation.PopVariance:
                    toFunction = "VarP";
                    break;
                case SummaryOperation.PopStandardDeviation:
                    toFunction = "StDevP";
                    break;
                case SummaryOperation.DistinctCount:
                    toFunction = "CountDistinct";
                    break;
                default:
                    toFunction = null;
                    break;
            }
            return toFunction;
        }

        #endregion

        /// <summary>
        /// Fills the resource template with the arguments via string.Format and always logs it at
        /// Warning severity.
        /// </summary>
        private void LogWarning(string str, params object[] args)
        {
            _messageLogger.LogImportMessage(MessageSeverity.Warning, string.Format(str, args));
        }
    }
}
