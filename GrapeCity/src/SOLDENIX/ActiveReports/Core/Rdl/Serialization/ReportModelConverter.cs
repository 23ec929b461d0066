/*
 * Converts report items and their parts between the page-report object model and the designer JSON
 * model, with one overload for each direction of each concept. The model-to-designer direction
 * mostly copies values across as they are. The designer-to-model direction replaces each missing
 * designer value with a fixed default, such as an empty expression, a zero length or a value from
 * ChartDefaults. ConvertReportItem drives the common path: it copies the base properties, then
 * calls the style, action and custom-property converters, and these call the drillthrough,
 * parameter, slice and apply-parameters converters. Style and palette identifiers are stored as
 * XML snippets in Custom.InnerXML on the model side and as named custom properties on the designer
 * side.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json;
using GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using ReportItem = GrapeCity.ActiveReports.Rdl.Json.Design.ReportItem;
using Shape = GrapeCity.ActiveReports.PageReportModel.Shape;
using Table = GrapeCity.ActiveReports.PageReportModel.Table;
using TableOfContents = GrapeCity.ActiveReports.PageReportModel.TableOfContents;
using TextBox = GrapeCity.ActiveReports.PageReportModel.TextBox;
using CheckBox = GrapeCity.ActiveReports.PageReportModel.CheckBox;
using Image = GrapeCity.ActiveReports.PageReportModel.Image;
using Line = GrapeCity.ActiveReports.PageReportModel.Line;
using OverflowPlaceHolder = GrapeCity.ActiveReports.PageReportModel.OverflowPlaceHolder;
using Tablix = GrapeCity.ActiveReports.PageReportModel.Tablix;
using Visibility = GrapeCity.ActiveReports.PageReportModel.Visibility;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	using Design = GrapeCity.ActiveReports.Rdl.Json.Design;
	using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
	using Chart = GrapeCity.ActiveReports.PageReportModel.Chart;
	using Border = GrapeCity.ActiveReports.PageReportModel.Border;
	using BorderStyle = GrapeCity.ActiveReports.PageReportModel.BorderDrawingStyle;
	using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

	internal static class ReportModelConverter
	{
		/// <summary>
		/// Formatted with an element name; the lazy group captures the text of the first such
		/// element only. Without RegexOptions.Singleline the dot does not match a newline, so a
		/// value split across lines is not found.
		/// </summary>
		private const string XmlElementPattern = @"<{0}>(.*?)</{0}>";

		/// <summary>
		/// Filled by AddStyleCustomProperties with the id and then the name.
		/// ParseStyleCustomProperties reads the StyleId and StyleName elements back out of the same
		/// snippet.
		/// </summary>
		private const string ReportStyleXml = "<ReportStyle>\r\n\t<StyleId>{0}</StyleId>\r\n\t<StyleName>{1}</StyleName>\r\n</ReportStyle>";

		/// <summary>
		/// Designer-side custom property names; StyleId and StyleName below are the matching XML
		/// element names inside the Custom snippet.
		/// </summary>
		private const string ReportStyleId = "ReportStyleId";
		private const string StyleId = "StyleId";

		private const string ReportStyleName = "ReportStyleName";
		private const string StyleName = "StyleName";

		/// <summary>
		/// Palette counterpart of ReportStyleXml, used only for DV charts through
		/// AddPaletteCustomProperties and ParsePaletteCustomProperties.
		/// </summary>
		private const string CustomPaletteInfoXml = "<CustomPaletteInfo>\r\n\t<PaletteId>{0}</PaletteId>\r\n\t<PaletteName>{1}</PaletteName>\r\n</CustomPaletteInfo>";

		private const string CustomPaletteId = "CustomPaletteId";
		private const string CustomPaletteName = "CustomPaletteName";

		private const string PaletteId = "PaletteId";
		private const string PaletteName = "PaletteName";

		/// <summary>
		/// Maps designer type strings to model CLR types. Several keys share CustomReportItem, so a
		/// reverse lookup by CLR type alone cannot tell them apart; GetDesignerType resolves those
		/// through CriDesignerTypeToRomTypeDictionary instead. Keys are compared case-sensitively.
		/// </summary>
		private static Dictionary<string, Type> DesignerTypeToRomSystemTypeDictionary = new Dictionary<string, Type>
		{
			{"bandedlist", typeof(CustomReportItem)},
			{"barcode", typeof(CustomReportItem)},
			{"bullet", typeof(CustomReportItem)},
			{"calendar", typeof(CustomReportItem)},
			{"chart", typeof(Chart)},
			{"dvchart", typeof(GrapeCity.ActiveReports.PageReportModel.DV.Chart)},
			{"checkbox", typeof(CheckBox)},
			{"rectangle", typeof(Container)},
			{"formattedtext", typeof(CustomReportItem)},
			{"image", typeof(Image)},
			{"inputfield", typeof(CustomReportItem)},
			{"line", typeof(Line)},
			{"list", typeof(GrapeCity.ActiveReports.PageReportModel.List)},
			{"map", typeof(GrapeCity.ActiveReports.PageReportModel.Map)},
			{"matrix", typeof(Matrix)},
			{"overflowplaceholder", typeof(OverflowPlaceHolder)},
			{"shape", typeof(Shape)},
			{"sparkline", typeof(CustomReportItem)},
			{"subreport", typeof(Subreport)},
			{"table", typeof(Table)},
			{"tableofcontents", typeof(TableOfContents)},
			{"tablix", typeof(Tablix)},
			{"textbox", typeof(TextBox)},
			{"partitem", typeof(PartItem)},
			{"contentplaceholder", typeof(CustomReportItem)},
		};

		/// <summary>
		/// Maps designer type strings to the CustomReportItem.Type value. It is read in both
		/// directions: by key in GetCustomReportItemRomType and by value in GetDesignerType.
		/// </summary>
		private static Dictionary<string, string> CriDesignerTypeToRomTypeDictionary = new Dictionary<string, string>
		{
			{ "bandedlist", "BandedList" },
			{ "barcode", "Barcode" },
			{ "bullet", "Bullet" },
			{ "calendar", "Calendar" },
			{ "formattedtext", "FormattedText" },
			{ "inputfield", "InputField" },
			{ "sparkline", "Sparkline" },
			{ "contentplaceholder", "ContentPlaceHolder" }
		};

		/// <summary>
		/// Copies values as they are, nulls included, with no defaults. ConvertStyleFromReportItem
		/// may change the source shape's own Style object. The resulting custom properties combine
		/// the entries parsed from Custom XML with the item's own CustomProperties.
		/// </summary>
		public static void ConvertReportItem(ReportItem target, PageReportModel.ReportItem source)
		{
			target.Name = source.Name;
			target.ZIndex = source.ZIndex;
			target.Style = ConvertStyleFromReportItem(source);
			target.Visibility = source.Visibility;
			target.Label = source.Label;
			target.Bookmark = source.Bookmark;
			target.ToolTip = source.ToolTip;
			target.LayerName = source.LayerName;
			target.KeepTogether = source.KeepTogether;
			target.DataElementName = source.DataElementName;
			target.DataElementOutput = source.DataElementOutput;
			target.Left = source.Left;
			target.Top = source.Top;
			target.Width = source.Width;
			target.Height = source.Height;
			target.Action = ConvertAction(source.Action);
			target.CustomProperties = ConvertCustomPropertiesFromReportItem(source.Custom, source);
		}

		/// <summary>
		/// Each missing designer value gets a default, but Width and Height are copied without one.
		/// Custom must be built before CustomProperties is copied, because building it removes the
		/// consumed style or palette entries from source.CustomProperties.
		/// </summary>
		public static void ConvertReportItem(PageReportModel.ReportItem target, ReportItem source)
		{
			target.Name = source.Name;
			target.ZIndex = source.ZIndex ?? 0;
			target.Style = ConvertStyle(source);
			target.Visibility = source.Visibility ?? new Visibility();
			target.Label = source.Label ?? ExpressionInfo.EmptyString;
			target.Bookmark = source.Bookmark ?? ExpressionInfo.EmptyString;
			target.ToolTip = source.ToolTip ?? ExpressionInfo.EmptyString;
			target.LayerName = source.LayerName ?? "default";
			target.KeepTogether = source.KeepTogether ?? false;
			target.DataElementName = source.DataElementName ?? string.Empty;
			target.DataElementOutput = source.DataElementOutput ?? ChartDefaults.DataElementOutput;
			target.Left = source.Left ?? Length.Zero;
			target.Top = source.Top ?? Length.Zero;
			target.Width = source.Width;
			target.Height = source.Height;
			target.Action = ConvertAction(source.Action);
			// For a DV chart this moves CustomPaletteId/Name into Custom XML, and for other items
			// it moves ReportStyleId/Name. The consumed entries are removed from
			// source.CustomProperties, so the copy below does not duplicate them.
			target.Custom =
				ConvertCustomPropertiesToCustom(target.Custom, source.CustomProperties, source);

			// A Tablix also drops any of the four style or palette names that were not consumed.
			// Examples are a ReportStyleName with no ReportStyleId, or palette properties that
			// only the DV chart path consumes.
			var dataRegion = target as Tablix;
			if (dataRegion != null)
				dataRegion.CustomProperties.AddRange(
					source.CustomProperties?.Where(cpd => !IgnoredCustomProperties.Contains(cpd.Name)));
			else
				target.CustomProperties.AddRange(source.CustomProperties);
		}

		/// <summary>
		/// Reuses the designer Style instance when there is one, so the change below also changes
		/// the source. A designer shape with no style or with an "Inherit" border style gets
		/// "None"; for example, a Shape whose Style is null comes back as a new Style with
		/// BorderStyle.Default "None".
		/// </summary>
		private static Style ConvertStyle(ReportItem reportItem)
		{
			var style = reportItem.Style ?? new Style();
			if (reportItem is Design.Shape && (reportItem.Style == null
											   || string.Equals(reportItem.Style.BorderStyle.Default.Expression, "Inherit")))
			{
				style.BorderStyle.Default = ExpressionInfo.FromString("None");
			}
			return style;
		}
		/// <summary>
		/// Inverse of ConvertStyle: when a model shape's default border style is "None", it is
		/// cleared on the source Style itself, and ConvertStyle turns it back into "None" on the
		/// way in. Items that are not shapes return their Style reference unchanged.
		/// </summary>
		private static Style ConvertStyleFromReportItem(PageReportModel.ReportItem reportItem)
		{
			if (!(reportItem is Shape))
				return reportItem.Style;
			var source = reportItem.Style;
			if (string.Equals(source.BorderStyle.Default.Expression, "None"))
				source.BorderStyle.Default = null;
			return source;
		}

		/// <summary>
		/// The two page-break flags are folded into one BreakLocation, and Filters and
		/// DataSetParameters pass through their converters or by reference.
		/// </summary>
		public static void ConvertDataRegion(Design.DataRegion target, PageReportModel.DataRegion source)
		{
			target.DataSetName = source.DataSetName;
			target.DataSetParameters = source.DataSetParameters;
			target.PageBreak = ConvertPageBreak(source.PageBreakAtStart, source.PageBreakAtEnd);
			target.NewPage = source.NewPage;
			target.NewSection = source.NewSection;
			target.Filters = ConvertFilters(source.Filters);
			target.NoRowsMessage = source.NoRows;
			target.PageName = source.PageName;
		}

		/// <summary>
		/// DataSetParameters and Filters are appended to the target's existing collections rather
		/// than replaced. A missing PageBreak takes the ChartDefaults value before it is split into
		/// the two flags.
		/// </summary>
		public static void ConvertDataRegion(PageReportModel.DataRegion target, Design.DataRegion source)
		{
			target.DataSetName = source.DataSetName ?? string.Empty;
			target.DataSetParameters.AddRange(source.DataSetParameters ?? Enumerable.Empty<PageReportModel.Parameter>());
			var pageBreak = ConvertPageBreak(source.PageBreak ?? ChartDefaults.PageBreak);
			target.PageBreakAtStart = pageBreak.AtStart;
			target.PageBreakAtEnd = pageBreak.AtEnd;
			// A missing NewPage falls back to the enum's zero value.
			target.NewPage = source.NewPage.GetValueOrDefault();
			target.NewSection = source.NewSection ?? false;
			target.Filters.AddRange(ConvertFilters(source.Filters ?? new Design.Filter[0]));
			target.NoRows = source.NoRowsMessage ?? ExpressionInfo.EmptyString;
			target.PageName = source.PageName ?? ExpressionInfo.EmptyString;
		}

		/// <summary>
		/// filters must not be null because its Count is read first. Each entry is tagged with Type
		/// "filter", and FilterValues is shared by reference instead of being copied.
		/// </summary>
		public static Design.Filter[] ConvertFilters(IList<PageReportModel.Filter> filters)
		{
			var result = new Design.Filter[filters.Count];
			for (var i = 0; i < result.Length; i++)
			{
				var filter = filters[i];
				result[i] = new Design.Filter
				{
					Type = "filter",
					FilterExpression = filter.FilterExpression ?? ExpressionInfo.EmptyString,
					FilterValues = filter.FilterValues,
					Operator = filter.Operator
				};
			}

			return result;
		}

		/// <summary>
		/// filters must not be null; the callers here pass an empty array when the designer value
		/// is missing.
		/// </summary>
		public static PageReportModel.Filter[] ConvertFilters(Design.Filter[] filters)
		{
			var result = new PageReportModel.Filter[filters.Length];
			for (var i = 0; i < result.Length; i++)
			{
				var filter = filters[i];
				result[i] = new PageReportModel.Filter { FilterExpression = filter.FilterExpression ?? ExpressionInfo.EmptyString, Operator = filter.Operator ?? ChartDefaults.Operator };
				result[i].FilterValues.AddRange(filter.FilterValues ?? new ExpressionInfoCollection());
			}

			return result;
		}

		/// <summary>
		/// Holds the two model page-break flags that ConvertPageBreak(BreakLocation) produces.
		/// </summary>
		public struct PageBreakLocation
		{
			public bool AtStart { get; set; }
			public bool AtEnd { get; set; }
		}

		/// <summary>
		/// Any value other than the three named ones, None included, clears both flags.
		/// </summary>
		public static PageBreakLocation ConvertPageBreak(BreakLocation breakLocation)
		{
			var pageBreakLocation = new PageBreakLocation();
			switch (breakLocation)
			{
				case BreakLocation.StartAndEnd:
					pageBreakLocation.AtStart = true;
					pageBreakLocation.AtEnd = true;
					break;
				case BreakLocation.Start:
					pageBreakLocation.AtStart = true;
					pageBreakLocation.AtEnd = false;
					break;
				case BreakLocation.End:
					pageBreakLocation.AtStart = false;
					pageBreakLocation.AtEnd = true;
					break;
				default:
					pageBreakLocation.AtStart = false;
					pageBreakLocation.AtEnd = false;
					break;
			}

			return pageBreakLocation;
		}

		/// <summary>
		/// Inverse of the overload above, so the two round-trip: for example, (true, false) gives
		/// Start, and Start gives AtStart true with AtEnd false.
		/// </summary>
		public static BreakLocation ConvertPageBreak(bool pageBreakAtStart, bool pageBreakAtEnd)
		{
			if (pageBreakAtStart && pageBreakAtEnd)
				return BreakLocation.StartAndEnd;
			else if (pageBreakAtStart && !pageBreakAtEnd)
				return BreakLocation.Start;
			else if (!pageBreakAtStart && pageBreakAtEnd)
				return BreakLocation.End;
			else
				return BreakLocation.None;
		}

		/// <summary>
		/// A null collection gives an empty array.
		/// </summary>
		public static SortExpression[] ConvertSorting(SortByCollection sorting)
		{
			return (sorting ?? Enumerable.Empty<SortBy>()).Select(sortBy =>
				new SortExpression { Direction = sortBy.Direction, Value = sortBy.SortExpression }).ToArray();
		}

		/// <summary>
		/// A missing direction takes the ChartDefaults value and a missing expression becomes
		/// empty. ToArray makes the result independent of later changes to the input.
		/// </summary>
		public static IEnumerable<SortBy> ConvertSorting(IEnumerable<SortExpression> sorting)
		{
			return (sorting ?? Enumerable.Empty<SortExpression>()).Select(sortExression =>
				new SortBy
				{
					Direction = sortExression.Direction ?? ChartDefaults.SortByDirection,
					SortExpression = sortExression.Value ?? ExpressionInfo.EmptyString
				}).ToArray();
		}

		/// <summary>
		/// grouping.Filters must not be null. When the model has no PageBreak object, the break
		/// location and the disabled flag take ChartDefaults values and NewPage becomes
		/// StartNewPage.Next.
		/// </summary>
		public static Design.Group ConvertGrouping(PageReportModel.Grouping grouping)
		{
			if (grouping == null)
				return null;

			var result = new Design.Group
			{
				Name = grouping.Name,
				DocumentMapLabel = grouping.Label,
				GroupExpressions = (grouping.GroupExpressions ?? Enumerable.Empty<ExpressionInfo>()).ToArray(),
				Filters = ConvertFilters(grouping.Filters),
				PageBreak = grouping.PageBreak?.BreakLocation ?? ChartDefaults.PageBreak,
				NewPage = grouping.PageBreak?.NewPage ?? StartNewPage.Next,
				PageBreakDisabled = grouping.PageBreak?.Disabled ?? ChartDefaults.PageBreakDisabled,
				DataElementName = grouping.DataElementName,
				DataCollectionName = grouping.DataCollectionName,
				DataElementOutput = grouping.DataElementOutput,
				ParentGroup = grouping.Parent,
				PrintFooterAtBottom = grouping.PrintFooterAtBottom,
				NewSection = grouping.NewSection
			};
			return result;
		}

		/// <summary>
		/// A PageBreak object is always created, even when the designer group has no page-break
		/// values. Expressions and filters are appended to the collections that the new Grouping
		/// holds.
		/// </summary>
		public static PageReportModel.Grouping ConvertGrouping(Design.Group grouping)
		{
			if (grouping == null)
				return null;

			var result = new PageReportModel.Grouping
			{
				Name = grouping.Name,
				Label = grouping.DocumentMapLabel ?? ExpressionInfo.EmptyString,
				DataElementName = grouping.DataElementName ?? string.Empty,
				DataCollectionName = grouping.DataCollectionName ?? string.Empty,
				DataElementOutput = grouping.DataElementOutput ?? ChartDefaults.GroupingDataElementOutput,
				Parent = grouping.ParentGroup ?? ExpressionInfo.EmptyString,
				PageBreak = new PageReportModel.PageBreak
				{
					BreakLocation = grouping.PageBreak ?? ChartDefaults.PageBreak,
					NewPage = grouping.NewPage.GetValueOrDefault(),
					Disabled = grouping.PageBreakDisabled ?? ChartDefaults.PageBreakDisabled
				},
				PrintFooterAtBottom = grouping.PrintFooterAtBottom ?? false,
				NewSection = grouping.NewSection ?? false
			};

			result.GroupExpressions.AddRange(grouping.GroupExpressions ?? Enumerable.Empty<ExpressionInfo>());
			result.Filters.AddRange(ConvertFilters(grouping.Filters ?? new Design.Filter[0]));
			return result;
		}

		/// <summary>
		/// A null input gives an empty array, and each entry is tagged with Type "parameter".
		/// </summary>
		public static Design.Parameter[] ConvertParameter(IEnumerable<PageReportModel.Parameter> parameters)
		{
			if (parameters == null)
				return new Design.Parameter[0];
			return parameters.Select(param => new Design.Parameter
			{
				ParameterName = param.Name,
				Value = param.Value,
				Omit = param.Omit,
				Type = "parameter"
			}).ToArray();
		}

		/// <summary>
		/// A null input gives null. The Select is lazy, so each enumeration of the result builds
		/// new Parameter objects.
		/// </summary>
		public static IEnumerable<PageReportModel.Parameter> ConvertParameter(Design.Parameter[] parameters)
		{
			if (parameters == null)
				return null;
			return parameters.Select(param => new PageReportModel.Parameter
			{
				Name = param.ParameterName,
				Value = param.Value ?? ExpressionInfo.EmptyString,
				Omit = param.Omit ?? ChartDefaults.Omit
			});
		}

		/// <summary>
		/// A drillthrough with no report name becomes null, and its parameters are dropped with it.
		/// </summary>
		public static Design.Drillthrough ConvertDrillthrough(PageReportModel.Drillthrough drillthrough)
		{
			if (drillthrough == null)
				return null;
			return drillthrough.ReportName.IsNullOrEmpty()
				? null
				: new Design.Drillthrough
				{
					ReportName = drillthrough.ReportName,
					Parameters = ConvertParameter(drillthrough.Parameters)
				};
		}

		/// <summary>
		/// A null input gives an empty Drillthrough, never null; ConvertAction relies on this when
		/// it reads ReportName and Parameters from the result.
		/// </summary>
		public static PageReportModel.Drillthrough ConvertDrillthrough(Design.Drillthrough drillthrough)
		{
			if (drillthrough == null)
				return new PageReportModel.Drillthrough();

			var result = new PageReportModel.Drillthrough
			{
				ReportName = drillthrough.ReportName ?? ExpressionInfo.EmptyString
			};
			result.Parameters.AddRange(ConvertParameter(drillthrough.Parameters));
			return result;
		}

		/// <summary>
		/// An empty slicer list is treated like a missing slice and gives null.
		/// </summary>
		public static Design.Slice ConvertSlice(SliceAction slice)
		{
			return (slice != null) && (slice.Slicers.Count != 0)
				? new Design.Slice
				{
					Slicers = slice.Slicers.ToArray()
				}
				: null;
		}

		/// <summary>
		/// When slice is not null, its Slicers array must not be null, because its Length is read.
		/// </summary>
		public static SliceAction ConvertSlice(Design.Slice slice)
		{
			if (slice == null || slice.Slicers.Length == 0)
				return null;

			var result = new SliceAction();
			result.Slicers.AddRange(slice.Slicers);
			return result;
		}

		/// <summary>
		/// As with slices, an empty parameter list gives null.
		/// </summary>
		public static Design.ApplyParameters ConvertApplyParameters(ApplyParametersAction applyParameters)
		{
			return (applyParameters != null) && (applyParameters.Parameters.Count != 0)
				? new Design.ApplyParameters
					{ Parameters = applyParameters.Parameters.ToArray() }
				: null;
		}

		public static ApplyParametersAction ConvertApplyParameters(Design.ApplyParameters applyParameters)
		{
			if (applyParameters == null || applyParameters.Parameters.Length == 0)
				return null;

			var result = new ApplyParametersAction();
			result.Parameters.AddRange(applyParameters.Parameters);
			return result;
		}

		public static Design.Action ConvertAction(PageReportModel.Action action)
		{
			if (action == null)
				return null;
			return new Design.Action
				{
					BookmarkLink = action.BookmarkLink,
					Hyperlink = action.Hyperlink,
					Drillthrough = ConvertDrillthrough(action.Drillthrough),
					Slice = ConvertSlice(action.Slice),
					ApplyParameters = ConvertApplyParameters(action.ApplyParameters)
				}
			;
		}

		/// <summary>
		/// A null input gives an empty Action, not null. The drillthrough is copied into the
		/// Drillthrough instance that the new Action already holds, instead of being assigned.
		/// </summary>
		public static PageReportModel.Action ConvertAction(Design.Action action)
		{
			if (action == null)
				return new PageReportModel.Action();
			var result = new PageReportModel.Action
			{
				BookmarkLink = action.BookmarkLink ?? ExpressionInfo.EmptyString,
				Hyperlink = action.Hyperlink ?? ExpressionInfo.EmptyString
			};
			var drillthrough = ConvertDrillthrough(action.Drillthrough);
			result.Drillthrough.ReportName = drillthrough.ReportName;
			result.Drillthrough.Parameters.AddRange(drillthrough.Parameters);
			result.Slice = ConvertSlice(action.Slice);
			result.ApplyParameters = ConvertApplyParameters(action.ApplyParameters);
			return result;
		}

		/// <summary>
		/// Changes the given Style and returns the same instance. The border style is compared by
		/// its string form, and a Transparent border becomes "None" with its width and color kept.
		/// </summary>
		public static Style NormalizeStyle(Style style)
		{
			if (style == null)
			{
				return null;
			}

			if (style.Border.Style.ToString() == nameof(BorderStyle.Transparent))
			{
				style.Border = new Border("None", style.Border.Width, style.Border.Color);
			}
			 
			// Each length-valued expression is replaced by the result of
			// LengthExpressionNormalizer, one property at a time.
			style.FontSize = LengthExpressionNormalizer.NormalizeLengthExpression(style.FontSize);
			style.LineHeight = LengthExpressionNormalizer.NormalizeLengthExpression(style.LineHeight);
			style.LineSpacing = LengthExpressionNormalizer.NormalizeLengthExpression(style.LineSpacing);
			style.PaddingLeft = LengthExpressionNormalizer.NormalizeLengthExpression(style.PaddingLeft);
			style.PaddingTop = LengthExpressionNormalizer.NormalizeLengthExpression(style.PaddingTop);
			style.PaddingRight = LengthExpressionNormalizer.NormalizeLengthExpression(style.PaddingRight);
			style.PaddingBottom = LengthExpressionNormalizer.NormalizeLengthExpression(style.PaddingBottom);
			style.BorderWidth.Default = LengthExpressionNormalizer.NormalizeLengthExpression(style.BorderWidth.Default);
			style.BorderWidth.Left = LengthExpressionNormalizer.NormalizeLengthExpression(style.BorderWidth.Left);
			style.BorderWidth.Top = LengthExpressionNormalizer.NormalizeLengthExpression(style.BorderWidth.Top);
			style.BorderWidth.Right = LengthExpressionNormalizer.NormalizeLengthExpression(style.BorderWidth.Right);
			style.BorderWidth.Bottom = LengthExpressionNormalizer.NormalizeLengthExpression(style.BorderWidth.Bottom);

			return style;
		}

		/// <summary>
		/// Changes and returns the same instance, normalizing the default and all four corner
		/// radii.
		/// </summary>
		public static RoundingRadius NormalizeRoundingRadius(RoundingRadius rr)
		{
			if (rr == null)
			{
				return null;
			}

			rr.Default = LengthExpressionNormalizer.NormalizeLengthExpression(rr.Default);
			rr.TopLeft = LengthExpressionNormalizer.NormalizeLengthExpression(rr.TopLeft);
			rr.TopRight = LengthExpressionNormalizer.NormalizeLengthExpression(rr.TopRight);
			rr.BottomRight = LengthExpressionNormalizer.NormalizeLengthExpression(rr.BottomRight);
			rr.BottomLeft = LengthExpressionNormalizer.NormalizeLengthExpression(rr.BottomLeft);

			return rr;
		}

		/// <summary>
		/// pageOrientation must not be null because its Expression is read. The comparison is exact
		/// and case-sensitive against the enum names.
		/// </summary>
		public static PaperOrientation ConvertOrientation(ExpressionInfo pageOrientation)
		{
			if (pageOrientation.Expression == PaperOrientation.Portrait.ToString())
				return PaperOrientation.Portrait;

			if (pageOrientation.Expression == PaperOrientation.Landscape.ToString())
				return PaperOrientation.Landscape;

			// Designer may return empty ExpressionInfo if page orietation was not set by user of designer.
			// In this case we should return Default PaperOrientation.Portrait as in Designer.
			return PaperOrientation.Portrait;
		}

		/// <summary>
		/// A null value becomes the name of the enum's zero member.
		/// </summary>
		public static ExpressionInfo ConvertOrientation(PaperOrientation? pageOrientation)
		{
			return ExpressionInfo.FromString(pageOrientation.GetValueOrDefault().ToString());
		}

		/// <summary>
		/// Custom report items are matched by their Type string; for example, Type "Barcode" gives
		/// "barcode". Other items are matched by their exact CLR type, so a subclass is not found.
		/// Either kind of item with no match throws.
		/// </summary>
		public static string GetDesignerType(PageReportModel.ReportItem reportItem)
		{
			if (reportItem == null)
				throw new ArgumentNullException("reportItem");

			if (reportItem is CustomReportItem)
			{
				var cri = reportItem as CustomReportItem;
				var criType = cri.Type;
				if (CriDesignerTypeToRomTypeDictionary.ContainsValue(criType))
					return CriDesignerTypeToRomTypeDictionary.First(_ => _.Value == criType).Key;
				throw new Exception(string.Format("There exists no CustomReportItem of Type '{0}'.", criType));
			}

			var type = reportItem.GetType();
			if (DesignerTypeToRomSystemTypeDictionary.ContainsValue(type))
				return DesignerTypeToRomSystemTypeDictionary.First(_ => _.Value == type).Key;

			throw new Exception(string.Format("There exists no ReportItem of Type '{0}'.", type.FullName));
		}

		/// <summary>
		/// Accepts only custom-item designer types; for example, "barcode" gives "Barcode".
		/// "textbox" throws, and so does "Barcode" because keys are case-sensitive.
		/// </summary>
		public static string GetCustomReportItemRomType(string designerType)
		{
			if (string.IsNullOrEmpty(designerType))
				throw new ArgumentException("Designer type cannot be null or empty", "designerType");

			if (CriDesignerTypeToRomTypeDictionary.ContainsKey(designerType))
				return CriDesignerTypeToRomTypeDictionary[designerType];

			throw new Exception(string.Format("There exists no ROM type corresponding to '{0}' Designer type.", designerType));
		}

		/// <summary>
		/// Accepts any key of DesignerTypeToRomSystemTypeDictionary; for example, "sparkline" gives
		/// typeof(CustomReportItem).
		/// </summary>
		public static Type GetRomSystemType(string designerType)
		{
			if (string.IsNullOrEmpty(designerType))
				throw new ArgumentException("Designer type cannot be null or empty", "designerType");
			if (DesignerTypeToRomSystemTypeDictionary.ContainsKey(designerType))
				return DesignerTypeToRomSystemTypeDictionary[designerType];
			throw new Exception(string.Format("There exists no ROM type corresponding to '{0}' Designer type.",
				designerType));
		}

		/// <summary>
		/// The four designer names carried in Custom XML, which ConvertReportItem keeps out of a
		/// Tablix's CustomProperties.
		/// </summary>
		private static readonly HashSet<string> IgnoredCustomProperties = new HashSet<string>()
		{
			ReportStyleId, ReportStyleName, CustomPaletteId, CustomPaletteName
		};

		/// <summary>
		/// Builds a new collection. A DV chart contributes palette entries and any other item
		/// contributes style entries, parsed from Custom XML, and the item's own custom properties
		/// are appended after them.
		/// </summary>
		private static CustomPropertyDefinitionCollection ConvertCustomPropertiesFromReportItem(Custom custom,
			PageReportModel.ReportItem reportItem)
		{
			var result = reportItem is PageReportModel.DV.Chart
				? ParsePaletteCustomProperties(custom)
				: ParseStyleCustomProperties(custom);
			result.AddRange(reportItem.CustomProperties);
			return result;
		}

		/// <summary>
		/// An empty or null property list leaves custom unchanged. Otherwise the matching entries
		/// are moved into the XML and removed from allCustomProperties.
		/// </summary>
		private static Custom ConvertCustomPropertiesToCustom(Custom custom,
			CustomPropertyDefinitionCollection allCustomProperties,
			Design.ReportItem reportItem)
		{
			if (allCustomProperties == null || allCustomProperties.Count == 0)
				return custom;
			return reportItem is Design.DVChart
				? AddPaletteCustomProperties(custom, allCustomProperties)
				: AddStyleCustomProperties(custom, allCustomProperties);
		}

		/// <summary>
		/// Returns an empty collection when there is no XML. Empty element values are skipped; for
		/// example, an InnerXML holding a ReportStyle snippet with StyleId "a1" and no StyleName
		/// gives only ReportStyleId = "a1".
		/// </summary>
		private static CustomPropertyDefinitionCollection ParseStyleCustomProperties(Custom custom)
		{
			if (custom == null || string.IsNullOrEmpty(custom.InnerXML))
				return new CustomPropertyDefinitionCollection();

			var result = new CustomPropertyDefinitionCollection();
			var styleId = ParseXmlValue(custom.InnerXML, StyleId);
			if (!string.IsNullOrEmpty(styleId))
				result.Add(new CustomPropertyDefinition(ReportStyleId, styleId));
			var styleName = ParseXmlValue(custom.InnerXML, StyleName);
			if (!string.IsNullOrEmpty(styleName))
				result.Add(new CustomPropertyDefinition(ReportStyleName, styleName));
			return result;
		}

		/// <summary>
		/// Does nothing unless ReportStyleId is present, in which case a missing name is written as
		/// an empty element. The consumed entries are removed from the caller's collection, so a
		/// ReportStyleName with no id stays there.
		/// </summary>
		private static Custom AddStyleCustomProperties(Custom custom,
			CustomPropertyDefinitionCollection allCustomProperties)
		{
			var reportStyleIdProperty = allCustomProperties[ReportStyleId];
			if (reportStyleIdProperty == null)
				return custom;
			var reportStyleNameProperty = allCustomProperties[ReportStyleName];
			var styleCustomProperty = string.Format(ReportStyleXml,
				reportStyleIdProperty.Value ?? string.Empty,
				reportStyleNameProperty?.Value ?? string.Empty);
			var result = AddCustomProperty(custom, styleCustomProperty);
			allCustomProperties.Remove(reportStyleIdProperty);
			if (reportStyleNameProperty != null)
				allCustomProperties.Remove(reportStyleNameProperty);
			return result;
		}

		/// <summary>
		/// Same as ParseStyleCustomProperties, but it reads PaletteId and PaletteName into the
		/// CustomPalette names.
		/// </summary>
		private static CustomPropertyDefinitionCollection ParsePaletteCustomProperties(Custom custom)
		{
			if (custom == null || string.IsNullOrEmpty(custom.InnerXML))
				return new CustomPropertyDefinitionCollection();

			var result = new CustomPropertyDefinitionCollection();
			var paletteId = ParseXmlValue(custom.InnerXML, PaletteId);
			if (!string.IsNullOrEmpty(paletteId))
				result.Add(new CustomPropertyDefinition(CustomPaletteId, paletteId));
			var paletteName = ParseXmlValue(custom.InnerXML, PaletteName);
			if (!string.IsNullOrEmpty(paletteName))
				result.Add(new CustomPropertyDefinition(CustomPaletteName, paletteName));
			return result;
		}

		/// <summary>
		/// Same as AddStyleCustomProperties, but keyed on CustomPaletteId, with CustomPaletteName
		/// optional.
		/// </summary>
		private static Custom AddPaletteCustomProperties(Custom custom,
			CustomPropertyDefinitionCollection allCustomProperties)
		{
			var paletteIdProperty = allCustomProperties[CustomPaletteId];
			if (paletteIdProperty == null)
				return custom;
			var paletteNameProperty = allCustomProperties[CustomPaletteName];
			var paletteCustomProperty = string.Format(CustomPaletteInfoXml,
				paletteIdProperty.Value ?? string.Empty,
				paletteNameProperty?.Value ?? string.Empty);
			var result = AddCustomProperty(custom, paletteCustomProperty);
			allCustomProperties.Remove(paletteIdProperty);
			if (paletteNameProperty != null)
				allCustomProperties.Remove(paletteNameProperty);
			return result;
		}

		/// <summary>
		/// Returns a new Custom and leaves the original unchanged. With existing XML "&lt;A/&gt;",
		/// the result is "&lt;A/&gt;", a newline, and then the new snippet; with no XML, it is the
		/// snippet alone.
		/// </summary>
		private static Custom AddCustomProperty(Custom custom, string property)
		{
			var result = new Custom
			{
				InnerXML = string.IsNullOrEmpty(custom?.InnerXML)
					? property
					: string.Join(Environment.NewLine, custom.InnerXML, property)
			};
			return result;
		}

		/// <summary>
		/// Returns the text of the first matching element, or an empty string when there is none.
		/// The element name is placed into the pattern as it is, which works for the constant names
		/// used here.
		/// </summary>
		private static string ParseXmlValue(string xml, string element)
		{
			var match = Regex.Match(xml, string.Format(XmlElementPattern, element));
			if (!match.Success || match.Groups.Count <= 1)
				return string.Empty;
			return match.Groups[1].Value;
		}
	}
}
