/*
 * Converts report items, data regions, groupings, filters, actions and related settings between
 * the page report model and the designer model, with one overload for each direction. Going to the
 * designer model, values are mostly copied as they are; going back to the page report model, most
 * null designer values are replaced by an empty expression, an empty string, a DefaultValues entry
 * or a fixed constant. ConvertReportItem and ConvertDataRegion are the entry points, and they call
 * the smaller converters for styles, actions and filters. The static type tables translate
 * designer type keys such as textbox into model types and back. Report style identity is stored as
 * a ReportStyle XML fragment in the item's Custom XML on the model side, and as ReportStyleId and
 * ReportStyleName custom properties on the designer side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.Enterprise.Data.Expressions;

using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rdl.Json
{
	using Design = GrapeCity.ActiveReports.Rdl.Json.Design;

	/// <summary>
	/// Holds no per-call state; the static tables are only read, so each method can be called on
	/// its own.
	/// </summary>
	internal static class ReportModelConverter
	{
		/// <summary>
		/// Format pattern for one XML element, where {0} is the element name. The lazy group
		/// captures the text between the first opening and closing tag pair; for example, StyleId
		/// gives &lt;StyleId&gt;(.*?)&lt;/StyleId&gt;.
		/// </summary>
		private const string XmlElementPattern = @"<{0}>(.*?)</{0}>";
		/// <summary>
		/// Fragment appended to Custom XML, with {0} taking the style id and {1} the style name.
		/// GetXmlValue later reads both back by their inner element names.
		/// </summary>
		private const string ReportStyleXml = "<ReportStyle>\r\n" + "\t<StyleId>{0}</StyleId>\r\n" + "\t<StyleName>{1}</StyleName>\r\n" + "</ReportStyle>";
		/// <summary>
		/// Each designer custom property name is paired with the inner XML element that stores it:
		/// ReportStyleId with StyleId, and ReportStyleName with StyleName.
		/// </summary>
		private const string ReportStyleId = "ReportStyleId";
		private const string StyleId = "StyleId";
		private const string ReportStyleName = "ReportStyleName";
		private const string StyleName = "StyleName";

		private const string CustomPaletteInfoXml = "<CustomPaletteInfo>\r\n" + "\t<PaletteId>{0}</PaletteId>\r\n" + "\t<PaletteName>{1}</PaletteName>\r\n" + "</CustomPaletteInfo>";

		private const string CustomPaletteId = "CustomPaletteId";
		private const string PaletteId = "PaletteId";
		private const string CustomPaletteName = "CustomPaletteName";
		private const string PaletteName = "PaletteName";

		/// <summary>
		/// Custom property names left out of a Tablix's CustomProperties when converting from the
		/// designer model; other item kinds get the full remaining list.
		/// </summary>
		private static readonly HashSet<string> IgnoredCustomProperties = new(new[]
			{ReportStyleId, ReportStyleName, CustomPaletteId, CustomPaletteName});


		#region ReportItem

		/// <summary>
		/// Copies the common item properties to the designer item as they are. Only the style and
		/// the custom properties are reshaped; the custom properties are built by merging the style
		/// values parsed from Custom XML with the item's own custom properties.
		/// </summary>
		public static void ConvertReportItem(
			Design.ReportItem target, PageReportModel.ReportItem source)
		{
			target.Name = source.Name;
			target.ZIndex = source.ZIndex;
			// This call changes the model item's style object in place: a default border style of
			// None is cleared unless the item is a Line.
			target.Style = NormalizeStyle(source);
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

			// A null action stays null in this direction, while the reverse direction always
			// creates an Action.
			target.Action = ConvertAction(source.Action);

			target.CustomProperties = ConvertCustomPropertiesFromROMToDesigner(source.Custom, source);
		}

		/// <summary>
		/// Fills a model item from a designer item, replacing each null value with a model default;
		/// for example, a missing LayerName becomes default. Width and Height are copied without a
		/// fallback.
		/// </summary>
		public static void ConvertReportItem(
			PageReportModel.ReportItem target, Design.ReportItem source)
		{
			target.Name = source.Name;
			target.ZIndex = source.ZIndex ?? 0;
			target.Style = NormalizeStyle(source);
			target.Visibility = source.Visibility ?? new PageReportModel.Visibility();
			target.Label = source.Label ?? ExpressionInfo.EmptyString;
			target.Bookmark = source.Bookmark ?? ExpressionInfo.EmptyString;
			target.ToolTip = source.ToolTip ?? ExpressionInfo.EmptyString;
			target.LayerName = source.LayerName ?? "default";
			target.KeepTogether = source.KeepTogether ?? false;
			target.DataElementName = source.DataElementName ?? string.Empty;
			target.DataElementOutput = source.DataElementOutput ?? DefaultValues.DataElementOutput;

			target.Left = source.Left ?? PageReportModel.Length.Zero;
			target.Top = source.Top ?? PageReportModel.Length.Zero;
			target.Width = source.Width;
			target.Height = source.Height;

			target.Action = ConvertAction(source.Action);

			// This must run before the custom properties are copied below. When a ReportStyleId is
			// present, it writes the style into Custom XML and removes ReportStyleId and
			// ReportStyleName from source.CustomProperties, so they are not also added as plain
			// custom properties.
			target.Custom = ConvertCustomPropertiesFromDesignerToROM(target.Custom, source.CustomProperties, source);

			// the tablix report item has a unique custom properties assignment
			if (target is PageReportModel.Tablix tablix)
			{
				// For a Tablix, the names in IgnoredCustomProperties are also filtered out, so a
				// CustomPaletteId still in the designer list is not copied.
				tablix.CustomProperties.AddRange(
					source.CustomProperties?.Where(a => !IgnoredCustomProperties.Contains(a.Name)));
			}
			else
			{
				target.CustomProperties.AddRange(source.CustomProperties);
			}
		}

		/// <summary>
		/// A missing designer style becomes a new Style. For a Shape, a missing style or an Inherit
		/// default border style becomes None, which is the reverse of the None-to-null step in the
		/// other overload. When the designer item already has a style, that same object is changed
		/// and returned.
		/// </summary>
		private static PageReportModel.Style NormalizeStyle(Design.ReportItem target)
		{
			var targetingStyle = target.Style ?? new PageReportModel.Style();
			if (target is Design.Shape)
			{
				// The null check comes first so that BorderStyle is never read on a missing style;
				// in that case targetingStyle is the newly created Style.
				if (target.Style == null || string.Equals(target.Style.BorderStyle.Default.Expression, "Inherit"))
				{
					targetingStyle.BorderStyle.Default = ExpressionInfo.FromString("None");
				}
			}

			return targetingStyle;
		}

		/// <summary>
		/// Lines keep their style untouched. For every other item, a default border style of None
		/// is set to null on the model style itself, so the designer sees no default border style.
		/// </summary>
		private static PageReportModel.Style NormalizeStyle(PageReportModel.ReportItem sourceReportItem)
		{
			if (sourceReportItem is PageReportModel.Line)
			{
				return sourceReportItem.Style;
			}

			var style = sourceReportItem.Style;
			if (string.Equals(style.BorderStyle.Default.Expression, "None"))
			{
				style.BorderStyle.Default = null;
			}

			return style;
		}

		#endregion

		#region DataRegion

		/// <summary>
		/// The two model page break flags are merged into one BreakLocation value, and the filter
		/// lists are converted element by element.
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
			target.InteractiveFilters = ConvertInteractiveFilters(source.InteractiveFilters);
		}

		/// <summary>
		/// Adds to the model region's existing collections instead of replacing them, so it expects
		/// a fresh target. Each null designer value falls back to an empty value or a DefaultValues
		/// entry.
		/// </summary>
		public static void ConvertDataRegion(PageReportModel.DataRegion target, Design.DataRegion source)
		{
			target.DataSetName = source.DataSetName ?? string.Empty;
			target.DataSetParameters.AddRange(source.DataSetParameters ?? Enumerable.Empty<PageReportModel.Parameter>());
			// The designer's single BreakLocation is split back into the two flags; for example,
			// StartAndEnd sets both PageBreakAtStart and PageBreakAtEnd to true.
			var pageBreak = ConvertPageBreak(source.PageBreak ?? DefaultValues.PageBreak);
			target.PageBreakAtStart = pageBreak.AtStart;
			target.PageBreakAtEnd = pageBreak.AtEnd;
			target.NewPage = source.NewPage.GetValueOrDefault();
			target.NewSection = source.NewSection ?? false;

			target.Filters.AddRange(ConvertFilters(source.Filters ?? Enumerable.Empty<Design.Filter>().ToArray()));
			target.NoRows = source.NoRowsMessage ?? ExpressionInfo.EmptyString;
			target.PageName = source.PageName ?? ExpressionInfo.EmptyString;
			target.InteractiveFilters.AddRange(
				ConvertInteractiveFilters(source.InteractiveFilters ?? Enumerable.Empty<Design.InteractiveFilter>().ToArray()));
		}

		/// <summary>
		/// Builds one designer filter per model filter, with the discriminator Type set to filter.
		/// The values are copied into a new collection so the designer filter does not share the
		/// model's list.
		/// </summary>
		public static Design.Filter[] ConvertFilters(IList<PageReportModel.Filter> filters)
		{
			var target = new Design.Filter[filters.Count];
			for (var i = 0; i < target.Length; i++)
			{
				var source = filters[i];
				var filterValues = new PageReportModel.ExpressionInfoCollection();
				filterValues.AddRange(source.FilterValues);

				target[i] = new Design.Filter()
				{
					Type = "filter",
					FilterExpression = source.FilterExpression ?? ExpressionInfo.EmptyString,
					FilterValues = filterValues,
					Operator = source.Operator
				};
			}

			return target;
		} 

		/// <summary>
		/// Reverse of the overload above: a null operator takes DefaultValues.Operator, and null
		/// values give an empty value list.
		/// </summary>
		public static PageReportModel.Filter[] ConvertFilters(Design.Filter[] filters)
		{
			var target = new PageReportModel.Filter[filters.Length];
			for (var i = 0; i < target.Length; i++)
			{
				var source = filters[i];
				target[i] = new PageReportModel.Filter()
				{
					FilterExpression = source.FilterExpression ?? ExpressionInfo.EmptyString,
					Operator = source.Operator ?? DefaultValues.Operator
				};

				target[i].FilterValues.AddRange(source.FilterValues ?? new PageReportModel.ExpressionInfoCollection());
			}

			return target;
		}

		/// <summary>
		/// Copies the expression, display name and controls; a null expression or display name
		/// becomes empty.
		/// </summary>
		public static Design.InteractiveFilter[] ConvertInteractiveFilters(IList<PageReportModel.InteractiveFilter> filters)
		{
			var target = new Design.InteractiveFilter[filters.Count];
			for (var i = 0; i < target.Length; i++)
			{
				var source = filters[i];
				target[i] = new Design.InteractiveFilter()
				{
					Expression = source.Expression ?? ExpressionInfo.EmptyString,
					DisplayName = source.DisplayName ?? string.Empty,
					FilterControls = source.Controls
				};
			}

			return target;
		}

		/// <summary>
		/// Null or empty input gives an empty array, and a missing FilterControls value becomes the
		/// default of its type.
		/// </summary>
		public static PageReportModel.InteractiveFilter[] ConvertInteractiveFilters(Design.InteractiveFilter[] filters)
		{
			if (filters == null || filters.Length == 0)
			{
				return new PageReportModel.InteractiveFilter[0];
			}

			var target = new PageReportModel.InteractiveFilter[filters.Length];
			for (var i = 0; i < target.Length; i++)
			{
				var source = filters[i];
				target[i] = new PageReportModel.InteractiveFilter()
				{
					Expression = source.Expression ?? ExpressionInfo.EmptyString,
					DisplayName = source.DisplayName ?? string.Empty,
					Controls = source.FilterControls.GetValueOrDefault()
				};
			}

			return target;
		}

		/// <summary>
		/// Holds the two model page break flags produced from a designer BreakLocation.
		/// </summary>
		public struct PageBreakLocation
		{
			public bool AtStart { get; set; }
			public bool AtEnd { get; set; }
		}

		/// <summary>
		/// StartAndEnd, Start and End map to their flags; None and any other value give two false
		/// flags.
		/// </summary>
		public static PageBreakLocation ConvertPageBreak(PageReportModel.BreakLocation breakLocation)
		{
			var result = new PageBreakLocation();
			switch (breakLocation)
			{
				case PageReportModel.BreakLocation.StartAndEnd:
					result.AtStart = true;
					result.AtEnd = true;
					break;
				case PageReportModel.BreakLocation.Start:
					result.AtStart = true;
					result.AtEnd = false;
					break;
				case PageReportModel.BreakLocation.End:
					result.AtStart = false;
					result.AtEnd = true;
					break;
				default:
					result.AtStart = false;
					result.AtEnd = false;
					break;
			}

			return result;
		}

		/// <summary>
		/// Inverse of the overload above: true/false gives Start, false/true gives End, both true
		/// give StartAndEnd, and both false give None.
		/// </summary>
		public static PageReportModel.BreakLocation ConvertPageBreak(bool pageBreakAtStart, bool pageBreakAtEnd)
		{
			if (pageBreakAtStart & pageBreakAtEnd)
			{
				return PageReportModel.BreakLocation.StartAndEnd;
			}
			else if (pageBreakAtStart && !pageBreakAtEnd)
			{
				return PageReportModel.BreakLocation.Start;
			}
			else if (!pageBreakAtStart && pageBreakAtEnd)
			{
				return PageReportModel.BreakLocation.End;
			}

			return PageReportModel.BreakLocation.None;
		}

		/// <summary>
		/// A null collection gives an empty array; each SortBy becomes one designer sort
		/// expression, in the same order.
		/// </summary>
		public static Design.SortExpression[] ConvertSorting(PageReportModel.SortByCollection sorting)
		{
			return (sorting ?? Enumerable.Empty<PageReportModel.SortBy>()).Select(a => new Design.SortExpression()
			{
				Direction = a.Direction,
				Value = a.SortExpression
			}).ToArray();
		}

		/// <summary>
		/// Missing directions take DefaultValues.SortByDirection and missing values get an empty
		/// expression. The result is materialized with ToArray.
		/// </summary>
		public static IEnumerable<PageReportModel.SortBy> ConvertSorting(IEnumerable<Design.SortExpression> sorting)
		{
			return (sorting ?? Enumerable.Empty<Design.SortExpression>())
				.Select(a => new PageReportModel.SortBy()
				{
					Direction = a.Direction.GetValueOrDefault(DefaultValues.SortByDirection),
					SortExpression = a.Value ?? ExpressionInfo.EmptyString
				}).ToArray();
		}

		/// <summary>
		/// Returns null for a null grouping. The model's PageBreak object is flattened into
		/// PageBreak, NewPage and PageBreakDisabled, with defaults when it is null; NewPage then
		/// becomes Next. An empty Enabled expression is shown as True.
		/// </summary>
		public static Design.Group ConvertGrouping(PageReportModel.Grouping grouping)
		{
			if (grouping == null)
			{
				return null;
			}

			return new Design.Group()
			{
				Name = grouping.Name,
				DocumentMapLabel = grouping.Label,
				GroupExpressions = grouping.GroupExpressions?.ToArray() ?? Enumerable.Empty<ExpressionInfo>().ToArray(),
				Filters = ConvertFilters(grouping.Filters),
				PageBreak =
					grouping.PageBreak?.BreakLocation ?? DefaultValues.PageBreak,
				NewPage = grouping.PageBreak?.NewPage ?? PageReportModel.StartNewPage.Next,
				PageBreakDisabled = grouping.PageBreak?.Disabled ?? DefaultValues.PageBreakDisabled,
				DataElementName = grouping.DataElementName,
				DataCollectionName = grouping.DataCollectionName,
				DataElementOutput = grouping.DataElementOutput,
				ParentGroup = grouping.Parent,
				PrintFooterAtBottom = grouping.PrintFooterAtBottom,
				NewSection = grouping.NewSection,
				Enabled = (grouping.Enabled.IsNullOrEmpty()) ? (ExpressionInfo)"True" : grouping.Enabled
			};
		}

		/// <summary>
		/// Reverse of the overload above: an Enabled of True is stored as an empty expression, so
		/// True and empty convert into each other. The three page break values are gathered into a
		/// new PageBreak object.
		/// </summary>
		public static PageReportModel.Grouping ConvertGrouping(Design.Group grouping)
		{
			if (grouping == null)
			{
				return null;
			}

			var target = new PageReportModel.Grouping
			{
				Name = grouping.Name,
				Label = grouping.DocumentMapLabel ?? ExpressionInfo.EmptyString,
				DataElementName = grouping.DataElementName ?? string.Empty,
				DataCollectionName = grouping.DataCollectionName ?? string.Empty,
				DataElementOutput = grouping.DataElementOutput ?? DefaultValues.GroupingDataElementOutput,
				Parent = grouping.ParentGroup ?? ExpressionInfo.EmptyString,
				PageBreak = new PageReportModel.PageBreak()
				{
					BreakLocation = grouping.PageBreak ?? DefaultValues.PageBreak,
					NewPage = grouping.NewPage.GetValueOrDefault(),
					Disabled = grouping.PageBreakDisabled ?? DefaultValues.PageBreakDisabled
				},
				PrintFooterAtBottom = grouping.PrintFooterAtBottom.GetValueOrDefault(),
				NewSection = grouping.NewSection.GetValueOrDefault(),
				Enabled = grouping.Enabled == (ExpressionInfo)"True" ? (ExpressionInfo)"" : grouping.Enabled,
			};

			// Collections are filled after construction with AddRange; a null input list adds
			// nothing.
			target.GroupExpressions.AddRange(grouping.GroupExpressions ?? Enumerable.Empty<ExpressionInfo>());
			target.Filters.AddRange(ConvertFilters(grouping.Filters ?? Array.Empty<Design.Filter>()));

			return target;
		}
		#endregion

		#region Report

		/// <summary>
		/// Null gives an empty array, and each parameter gets the discriminator Type parameter.
		/// </summary>
		public static Design.Parameter[] ConvertParameter(IEnumerable<PageReportModel.Parameter> parameters)
		{
			if (parameters == null)
			{
				return new Design.Parameter[0];
			}

			return parameters.Select(parameter => new Design.Parameter()
			{
				ParameterName = parameter.Name,
				Value = parameter.Value,
				Omit = parameter.Omit,
				Type = "parameter"
			}).ToArray();
		}

		/// <summary>
		/// Null stays null. The result is a lazy Select, so each enumeration creates new Parameter
		/// objects.
		/// </summary>
		public static IEnumerable<PageReportModel.Parameter> ConvertParameter(Design.Parameter[] parameters)
		{
			if (parameters == null)
			{
				return null;
			}

			return parameters.Select(parameter => new PageReportModel.Parameter()
			{
				Name = parameter.ParameterName,
				Value = parameter.Value ?? ExpressionInfo.EmptyString,
				Omit = parameter.Omit ?? DefaultValues.Omit
			});
		}

		/// <summary>
		/// A drillthrough without a report name is treated as absent and returns null, so the
		/// designer sees no drillthrough at all.
		/// </summary>
		public static Design.Drillthrough ConvertDrillthrough(PageReportModel.Drillthrough drillthrough)
		{
			if (drillthrough == null)
			{
				return null;
			}

			if (drillthrough.ReportName.IsNullOrEmpty())
			{
				return null;
			}

			return new Design.Drillthrough()
			{
				ReportName = drillthrough.ReportName,
				Parameters = ConvertParameter(drillthrough.Parameters)
			};
		}

		/// <summary>
		/// Never returns null: a missing designer drillthrough gives an empty model Drillthrough.
		/// ConvertAction relies on this when it reads ReportName and Parameters from the result.
		/// </summary>
		public static PageReportModel.Drillthrough ConvertDrillthrough(Design.Drillthrough drillthrough)
		{
			if (drillthrough == null)
			{
				return new PageReportModel.Drillthrough();
			}

			var result = new PageReportModel.Drillthrough()
			{
				ReportName = drillthrough.ReportName ?? ExpressionInfo.EmptyString
			};
			result.Parameters.AddRange(ConvertParameter(drillthrough.Parameters));
			return result;
		}

		/// <summary>
		/// Returns a designer slice only when there is at least one slicer; a null slice or an
		/// empty slicer list gives null.
		/// </summary>
		public static Design.Slice ConvertSlice(PageReportModel.SliceAction slice)
		{
			if (slice != null)
			{
				if (slice.Slicers.Count != 0)
				{
					return new Design.Slice() { Slicers = slice.Slicers.ToArray() };
				}
			}

			return null;
		}

		/// <summary>
		/// A null slice or one with no slicers gives null, as in the overload above.
		/// </summary>
		public static PageReportModel.SliceAction ConvertSlice(Design.Slice slice)
		{
			if (slice == null || slice.Slicers.Length == 0)
			{
				return null;
			}

			PageReportModel.SliceAction result = new PageReportModel.SliceAction();
			result.Slicers.AddRange(slice.Slicers);
			return result;
		}

		/// <summary>
		/// The action is treated as absent when there are no parameters and the target bookmark is
		/// null or empty; IsEmptyString != false is true in both of those cases. A bookmark alone
		/// is enough to keep the action.
		/// </summary>
		public static Design.ApplyParameters ConvertApplyParameters(PageReportModel.ApplyParametersAction applyParameters)
		{
			if (applyParameters == null || (applyParameters.Parameters.Count == 0 && applyParameters.TargetBookmark?.IsEmptyString != false))
			{
				return null;
			}

			return new Design.ApplyParameters()
			{
				Parameters = applyParameters.Parameters.ToArray(),
				TargetBookmark = applyParameters.TargetBookmark
			};
		}

		public static PageReportModel.ApplyParametersAction ConvertApplyParameters(Design.ApplyParameters applyParameters)
		{
			// The first test is true when the action or its Parameters is null, or the array is
			// empty. With a null action both tests are true, so the method returns before
			// applyParameters is dereferenced below. For example, no parameters and bookmark Bm1
			// continue and build an action holding only the bookmark.
			if (!(applyParameters?.Parameters?.Length > 0) && applyParameters?.TargetBookmark?.IsEmptyString != false)
			{
				return null;
			}

			PageReportModel.ApplyParametersAction result = new PageReportModel.ApplyParametersAction();
			if (applyParameters.Parameters != null)
			{
				result.Parameters.AddRange(applyParameters.Parameters);
			}
			result.TargetBookmark = applyParameters.TargetBookmark;

			return result;
		}

		/// <summary>
		/// Null gives null. Each sub-action is converted by its own overload, which may return null
		/// when that sub-action is empty.
		/// </summary>
		public static Design.Action ConvertAction(PageReportModel.Action action)
		{
			if (action == null)
			{
				return null;
			}

			return new Design.Action()
			{
				BookmarkLink = action.BookmarkLink,
				Hyperlink = action.Hyperlink,
				Drillthrough = ConvertDrillthrough(action.Drillthrough),
				Slice = ConvertSlice(action.Slice),
				ApplyParameters = ConvertApplyParameters(action.ApplyParameters)
			};
		}

		/// <summary>
		/// Always returns an Action, and an empty one for null input. The drillthrough is copied
		/// into result.Drillthrough in place rather than assigned.
		/// </summary>
		public static PageReportModel.Action ConvertAction(Design.Action action)
		{
			if (action == null)
			{
				return new PageReportModel.Action();
			}

			PageReportModel.Action result = new PageReportModel.Action();
			result.BookmarkLink = action.BookmarkLink ?? ExpressionInfo.EmptyString;
			result.Hyperlink = action.Hyperlink ?? ExpressionInfo.EmptyString;

			var drillthrough = ConvertDrillthrough(action.Drillthrough);
			result.Drillthrough.ReportName = drillthrough.ReportName;
			result.Drillthrough.Parameters.AddRange(drillthrough.Parameters);

			result.Slice = ConvertSlice(action.Slice);

			result.ApplyParameters = ConvertApplyParameters(action.ApplyParameters);

			return result;
		}

		#endregion

		#region Style

		/// <summary>
		/// Changes and returns the same style object. A Transparent border style is replaced by
		/// None, keeping the same width and color. The font size, line height, line spacing, four
		/// paddings and five border widths are each passed through
		/// LengthNormalizer.NormalizeLengthExpression.
		/// </summary>
		public static PageReportModel.Style NormalizeStyle(PageReportModel.Style style)
		{
			if (style == null)
			{
				return null;
			}

			if (style.Border.Style.ToString() == "Transparent")
			{
				style.Border = new PageReportModel.Border("None", style.Border.Width, style.Border.Color);
			}

			style.FontSize = LengthNormalizer.NormalizeLengthExpression(style.FontSize);
			style.LineHeight = LengthNormalizer.NormalizeLengthExpression(style.LineHeight);
			style.LineSpacing = LengthNormalizer.NormalizeLengthExpression(style.LineSpacing);
			style.PaddingLeft = LengthNormalizer.NormalizeLengthExpression(style.PaddingLeft);
			style.PaddingTop = LengthNormalizer.NormalizeLengthExpression(style.PaddingTop);
			style.PaddingRight = LengthNormalizer.NormalizeLengthExpression(style.PaddingRight);
			style.PaddingBottom = LengthNormalizer.NormalizeLengthExpression(style.PaddingBottom);

			style.BorderWidth.Default = LengthNormalizer.NormalizeLengthExpression(style.BorderWidth.Default);
			style.BorderWidth.Left = LengthNormalizer.NormalizeLengthExpression(style.BorderWidth.Left);
			style.BorderWidth.Top = LengthNormalizer.NormalizeLengthExpression(style.BorderWidth.Top);
			style.BorderWidth.Right = LengthNormalizer.NormalizeLengthExpression(style.BorderWidth.Right);
			style.BorderWidth.Bottom = LengthNormalizer.NormalizeLengthExpression(style.BorderWidth.Bottom);

			return style;
		}

		/// <summary>
		/// Passes the default radius and the four corner radii through LengthNormalizer in place;
		/// null stays null.
		/// </summary>
		public static PageReportModel.RoundingRadius NormalizeRoundingRadius(PageReportModel.RoundingRadius rr)
		{
			if (rr == null)
			{
				return null;
			}

			rr.Default = LengthNormalizer.NormalizeLengthExpression(rr.Default);
			rr.TopLeft = LengthNormalizer.NormalizeLengthExpression(rr.TopLeft);
			rr.TopRight = LengthNormalizer.NormalizeLengthExpression(rr.TopRight);
			rr.BottomRight = LengthNormalizer.NormalizeLengthExpression(rr.BottomRight);
			rr.BottomLeft = LengthNormalizer.NormalizeLengthExpression(rr.BottomLeft);

			return rr;
		}
		#endregion

		#region Page

		/// <summary>
		/// Compares the expression text with the enum member names, so only the exact text Portrait
		/// or Landscape is recognised. Any other text, such as an expression, falls back to
		/// Portrait.
		/// </summary>
		public static PageReportModel.PaperOrientation ConvertOrientation(ExpressionInfo pageOrientation)
		{
			if (pageOrientation.Expression == PageReportModel.PaperOrientation.Portrait.ToString())
			{
				return PageReportModel.PaperOrientation.Portrait;
			}

			if (pageOrientation.Expression == PageReportModel.PaperOrientation.Landscape.ToString())
			{
				return PageReportModel.PaperOrientation.Landscape;
			}

			return PageReportModel.PaperOrientation.Portrait;
		}

		/// <summary>
		/// A null orientation yields the name of the enum's default value.
		/// </summary>
		public static ExpressionInfo ConvertOrientation(PageReportModel.PaperOrientation? pageOrientation)
		{
			return ExpressionInfo.FromString(pageOrientation.GetValueOrDefault().ToString());
		}

		#endregion

		#region Reportitems mapping & writing for the report designer as json

		/// <summary>
		/// Maps designer type keys to model item types. Several keys share CustomReportItem, so a
		/// reverse lookup by system type alone cannot tell them apart; GetDesignerType resolves
		/// those through CriDesignerTypeToRomTypeDictionary instead.
		/// </summary>
		private static Dictionary<string, Type> DesignerTypeToRomSystemTypeDictionary = new Dictionary<string, Type>
		{
			{"bandedlist", typeof(PageReportModel.CustomReportItem)},
			{"barcode", typeof(PageReportModel.CustomReportItem)},
			{"bullet", typeof(PageReportModel.CustomReportItem)},
			{"calendar", typeof(PageReportModel.CustomReportItem)},
			{"chart_classic", typeof(PageReportModel.Chart)},
			{"checkbox", typeof(PageReportModel.CheckBox)},
			{"rectangle", typeof(PageReportModel.Container)},
			{"formattedtext", typeof(PageReportModel.CustomReportItem)},
			{"image", typeof(PageReportModel.Image)},
			{"inputfield", typeof(PageReportModel.CustomReportItem)},
			{"line", typeof(PageReportModel.Line)},
			{"list", typeof(PageReportModel.List)},
			{"map", typeof(PageReportModel.Map)},
			{"matrix", typeof(PageReportModel.Matrix)},
			{"overflowplaceholder", typeof(PageReportModel.OverflowPlaceHolder)},
			{"shape", typeof(PageReportModel.Shape)},
			{"sparkline", typeof(PageReportModel.CustomReportItem)},
			{"subreport", typeof(PageReportModel.Subreport)},
			{"table", typeof(PageReportModel.Table)},
			{"tableofcontents", typeof(PageReportModel.TableOfContents)},
			{"tablix", typeof(PageReportModel.Tablix)},
			{"textbox", typeof(PageReportModel.TextBox)},
			{"partitem", typeof(PageReportModel.PartItem)},
			{"contentplaceholder", typeof(PageReportModel.CustomReportItem)}
		};

		/// <summary>
		/// For each designer key that maps to CustomReportItem, gives the Type string stored on
		/// that custom report item.
		/// </summary>
		private static Dictionary<string, string> CriDesignerTypeToRomTypeDictionary = new Dictionary<string, string>()
		{
			{"bandedlist" , "BandedList"},
			{"barcode" , "Barcode" },
			{"bullet" , "Bullet"},
			{"calendar", "Calendar" },
			{ "formattedtext" , "FormattedText"},
			{"inputfield" , "InputField"},
			{"sparkline" , "Sparkline"},
			{ "contentplaceholder", "ContentPlaceHolder"}
		};

		/// <summary>
		/// Custom report items are resolved by their Type string first, because the system-type
		/// lookup could return the same CustomReportItem key for all of them. Other items need an
		/// exact match of their runtime type, and an unlisted type throws.
		/// </summary>
		public static string GetDesignerType(PageReportModel.ReportItem reportItem)
		{
			if (reportItem == null)
			{
				throw new ArgumentNullException(nameof(reportItem));
			}

			if (reportItem is PageReportModel.CustomReportItem customReportItem)
			{
				var criType = customReportItem.Type;
				if (CriDesignerTypeToRomTypeDictionary.ContainsValue(criType))
				{
					// Reverse lookup by value scans the entries; for example, a custom item with
					// Type Barcode gives barcode.
					return CriDesignerTypeToRomTypeDictionary.First(a => a.Value == criType).Key;
				}

				throw new Exception($"There exists no CustomReportItem of Type '{criType}'.");
			}

			var type = reportItem.GetType();
			if (DesignerTypeToRomSystemTypeDictionary.ContainsValue(type))
			{
				return DesignerTypeToRomSystemTypeDictionary.First(a => a.Value == type).Key;
			}

			throw new Exception($"There exists no ReportItem of Type '{type.FullName}'.");
		}

		/// <summary>
		/// Example: sparkline gives Sparkline. Keys are matched case-sensitively, so passing
		/// Sparkline as the key throws.
		/// </summary>
		public static string GetCustomReportItemRomType(string designerType)
		{
			if (string.IsNullOrEmpty(designerType))
			{
				throw new ArgumentException("Designer type cannot be null or empty", nameof(designerType));
			}

			if (CriDesignerTypeToRomTypeDictionary.ContainsKey(designerType))
			{
				return CriDesignerTypeToRomTypeDictionary[designerType];
			}

			throw new Exception($"There exists no ROM type corresponding to '{designerType}' Designer type.");
		}

		/// <summary>
		/// Returns CustomReportItem for all eight custom keys, so the item's Type string has to
		/// come from GetCustomReportItemRomType.
		/// </summary>
		public static Type GetRomSystemType(string designerType)
		{
			if (string.IsNullOrEmpty(designerType))
			{
				throw new ArgumentException("Designer type cannot be null or empty", nameof(designerType));
			}

			if (DesignerTypeToRomSystemTypeDictionary.ContainsKey(designerType))
			{
				return DesignerTypeToRomSystemTypeDictionary[designerType];
			}

			throw new Exception($"There exists no ROM type corresponding to '{designerType}' Designer type.");
		}

		/// <summary>
		/// Style values parsed from Custom XML come first in the designer list, followed by the
		/// item's own custom properties.
		/// </summary>
		private static PageReportModel.CustomPropertyDefinitionCollection ConvertCustomPropertiesFromROMToDesigner(
			PageReportModel.Custom custom, PageReportModel.ReportItem reportItem)
		{
			var customPropertyDefinitionCollection = ExtractCustomPropertiesFromCustom(custom);
			customPropertyDefinitionCollection.AddRange(reportItem.CustomProperties);
			return customPropertyDefinitionCollection;
		}

		/// <summary>
		/// Leaves Custom unchanged when the designer list is null or empty.
		/// </summary>
		private static PageReportModel.Custom ConvertCustomPropertiesFromDesignerToROM(PageReportModel.Custom custom, PageReportModel.CustomPropertyDefinitionCollection customProperties, Design.ReportItem source)
		{
			if (customProperties != null && customProperties.Count > 0)
			{
				return ApplyCustomPropertiesCollectionToCustom(custom, customProperties);
			}

			return custom;
		}

		/// <summary>
		/// Extracts the custom properties from <see cref="PageReportModel.Custom"/> and returns them in <see cref="PageReportModel.CustomPropertyDefinitionCollection"/>.
		/// </summary>
		/// <param name="custom"></param>
		/// <returns></returns>
		private static PageReportModel.CustomPropertyDefinitionCollection ExtractCustomPropertiesFromCustom(
			PageReportModel.Custom custom)
		{
			// Null or empty XML gives an empty collection. Otherwise only StyleId and StyleName
			// are read, and each becomes a property only when it is not empty.
			if (custom == null || string.IsNullOrEmpty(custom.InnerXML))
			{
				return new PageReportModel.CustomPropertyDefinitionCollection();
			}

			var result = new PageReportModel.CustomPropertyDefinitionCollection();

			// Extract Report Item Style ID
			var reportStyleId = GetXmlValue(custom.InnerXML, StyleId);
			if (!string.IsNullOrEmpty(reportStyleId))
			{
				result.Add(new PageReportModel.CustomPropertyDefinition(ReportStyleId, reportStyleId));
			}

			// Extract Report Item Style Name
			var reportStyleName = GetXmlValue(custom.InnerXML, StyleName);
			if (!string.IsNullOrEmpty(reportStyleName))
			{
				result.Add(new PageReportModel.CustomPropertyDefinition(ReportStyleName, reportStyleName));
			}

			return result;
		}

		/// <summary>
		/// Applies the provided <see cref="PageReportModel.CustomPropertyDefinitionCollection"/> to <see cref="PageReportModel.Custom"/> and returns it.
		/// Takes into account only the custom properties we are supporting directly, others are ignored.
		/// </summary>
		/// <param name="custom"></param>
		/// <param name="customProperties"></param>
		/// <returns></returns>
		private static PageReportModel.Custom ApplyCustomPropertiesCollectionToCustom(
			PageReportModel.Custom custom, PageReportModel.CustomPropertyDefinitionCollection customProperties)
		{
			// Nothing is written without a style id, and a missing style name is written as an
			// empty element. For example, id s1 with no name appends a ReportStyle fragment with
			// StyleId s1 and an empty StyleName.
			var reportStyleId = customProperties[ReportStyleId];
			if (reportStyleId == null)
			{
				return custom;
			}

			var reportStyleName = customProperties[ReportStyleName];

			var reportStyleXml = string.Format(ReportStyleXml, reportStyleId.Value ?? string.Empty, reportStyleName?.Value ?? string.Empty);

			var updatedCustom = AppendInnerXml(custom, reportStyleXml);

			// Once they are applied we need to remove them from the custom properties collection
			// that will be used to set custom properties for the report item
			customProperties.Remove(reportStyleId);
			customProperties.Remove(reportStyleName);

			return updatedCustom;
		}

		/// <summary>
		/// Returns a new Custom rather than changing the one passed in. An empty existing InnerXML
		/// is replaced by the fragment; otherwise the fragment is joined after it on a new line.
		/// </summary>
		private static PageReportModel.Custom AppendInnerXml(
			PageReportModel.Custom custom, string innerXml)
		{
			var newCustom = new PageReportModel.Custom();
			newCustom.InnerXML = custom.InnerXML == string.Empty ? innerXml : string.Join(Environment.NewLine, custom.InnerXML, innerXml);
			return newCustom;
		}

		/// <summary>
		/// Returns the text of the first matching element, or an empty string when there is none;
		/// for example, &lt;StyleName&gt;Blue&lt;/StyleName&gt; gives Blue. Because . does not
		/// match a newline without RegexOptions.Singleline, a value spread over several lines is
		/// not found.
		/// </summary>
		private static string GetXmlValue(string xml, string xmlElement)
		{
			var m = Regex.Match(xml, string.Format(XmlElementPattern, xmlElement));
			if (!m.Success || m.Groups.Count <= 1)
			{
				return string.Empty;
			}

			return m.Groups[1].Value; // Value between the xml element tags is the second group in the regex.
		}

		#endregion
	}
}
