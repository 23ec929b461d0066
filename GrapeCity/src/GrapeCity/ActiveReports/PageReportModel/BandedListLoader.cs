/*
 * Builds a BandedList model from a CustomReportItem whose InnerXml holds a banded-list
 * configuration. FromCustomReportItem copies the item's own report-item properties and reads
 * list-level flags from the config element. It then builds the header, footer, details and group
 * bands through the Make helpers. A single Context, built once per call, indexes the item's report
 * items by name, and every band resolves its ReportItems names against it. ValueOf and At return
 * null or a default when an element is missing, so optional XML elements need no checks of their
 * own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.PageReportModel
{
	public static class BandedListLoader
	{
		public static BandedList FromCustomReportItem(CustomReportItem item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));
			var ctx = new Context(item);
			var doc = XElement.Parse(item.InnerXml);
			// The parsed root may be the BandedListConfig element itself or may hold it as a
			// direct child; both forms are accepted.
			var config = doc.Name.LocalName == "BandedListConfig" ? doc : doc.At("BandedListConfig");
			var result = new BandedList
			{
				// ReportItem properties
				Name = item.Name,
				Style = item.Style,
				Action = item.Action,
				Left = item.Left,
				Top = item.Top,
				Width = item.Width,
				Height = item.Height,
				ZIndex = item.ZIndex,
				Visibility = item.Visibility,
				ToolTip = item.ToolTip,
				Label = item.Label,
				LinkToChild = item.LinkToChild,
				Custom = item.Custom,
				DataElementName = item.DataElementName,
				DataElementOutput = item.DataElementOutput,
				LayerName = item.LayerName,

				// Tablix properties
				KeepTogether = item.KeepTogether || config.ValueOf("KeepTogether", false),

				// New properties
				CustomData = item.CustomData,
				PageBreakAtStart = config.ValueOf("PageBreakAtStart", false),
				PageBreakAtEnd = config.ValueOf("PageBreakAtEnd", false),
				NewPage = config.ValueOf("NewPage", StartNewPage.Next),
				NewSection = config.ValueOf("NewSection", false),
				PreventOrphanedHeader = config.ValueOf("PreventOrphanedHeader", false),
				PreventOrphanedFooter = config.ValueOf("PreventOrphanedFooter", false),
				FixedWidth = config.ValueOf("FixedWidth", item.Width),
				FixedHeight = config.ValueOf("FixedHeight", item.Height),
				OverflowName = config.ValueOf("OverflowName", string.Empty),

				// Properties
				Header = config.At("HeaderBand")?.MakeBand(ctx),
				Footer = config.At("FooterBand")?.MakeBand(ctx),
				Details = config.At("Details")?.MakeBand(ctx),
			};
			// The header and footer bands get the fixed names "header" and "footer"; the Details
			// band is left unnamed.
			if (result.Header != null)
				result.Header.Name = "header";
			if (result.Footer != null)
				result.Footer.Name = "footer";
			result.CustomProperties.AddRange(item.CustomProperties);
			// When there is no Groups element, At returns null and AsEnumerable turns that into an
			// empty sequence, so no groups are added. Otherwise each child of Groups becomes one
			// group, whatever its element name, in document order.
			result.Groups.AddRange(from groups in config.At("Groups").AsEnumerable() from e in groups.Elements() select MakeGroup(ctx, e));
			return result;
		}

		#region Make: MakeBand, MakePageBreak, MakeGroup, MakeStyle, MakeVisibiliy, MakeAction, MakeApplyParametersAction, MakeSliceAction, MakeDrillthrough, MakeParameter

		/// <summary>
		/// Builds a band with the source item's width and the configured height, which defaults to
		/// zero. Missing Style, Visibility and Action elements become fresh default instances. The
		/// names under ReportItems are looked up in the shared Context, and names that are not
		/// found are dropped without error.
		/// </summary>
		private static Band MakeBand(this XElement config, Context ctx)
		{
			var result = new Band
			{
				// Band elements
				CanGrow = config.ValueOf("CanGrow", true),
				CanShrink = config.ValueOf("CanShrink", false),
				KeepTogether = config.ValueOf("KeepTogether", true),
				RepeatOnNewPage = config.ValueOf("RepeatOnNewPage", false),
				PrintAtBottom = config.ValueOf("PrintAtBottom", false),

				Width = ctx.Source.Width,
				Height = config.ValueOf("Height", Length.Zero),

				// Cascading
				Style = config.At("Style")?.MakeStyle() ?? new Style(),
				Visibility = config.At("Visibility")?.MakeVisibility() ?? new Visibility(),
				Action = config.At("Action")?.MakeAction() ?? new Action(),
			};

			// Manual transfer from lhs to rhs: { Lhs.PageBreak, Lhs.PageBreakAtStart, Lhs.PageBreakAtEnd }
			if (config.At("PageBreak") != null)
				result.PageBreak = config.At("PageBreak")?.MakePageBreak(ctx) ?? new PageBreak();
			// Page-break values are assigned only when their element exists, so a band without
			// them keeps the Band type's own defaults rather than false.
			if (config.At("PageBreakAtStart") != null)
				result.PageBreakAtStart = config.ValueOf("PageBreakAtStart", false);
			if (config.At("PageBreakAtEnd") != null)
				result.PageBreakAtEnd = config.ValueOf("PageBreakAtEnd", false);

			// Elements
			result.ReportItems.AddRange((from items in config.At("ReportItems").AsEnumerable() from element in items.Elements() select new { items, element })
				.Select(by => new { by, item = ctx.FindItem(by.element.Attr("Name")) })
				.Where(by => by.item != null)
				.Select(by => by.item));
			return result;
		}

		/// <summary>
		/// The defaults are no break location, a Disabled expression of false, and
		/// StartNewPage.Next.
		/// </summary>
		private static PageBreak MakePageBreak(this XElement config, Context ctx)
		{
			return new PageBreak
			{
				BreakLocation = config.ValueOf("BreakLocation", BreakLocation.None),
				Disabled = config.ValueOf("Disabled", ExpressionInfo.Parse("false")),
				NewPage = config.ValueOf("NewPage", StartNewPage.Next),
			};
		}

		/// <summary>
		/// Builds a group like a band, but without details or report items. The Name comes from the
		/// attribute and is an empty string when the attribute is absent. The page-break transfer
		/// and the header and footer naming mirror MakeBand and FromCustomReportItem.
		/// </summary>
		private static BandedListGroup MakeGroup(Context ctx, XElement config)
		{
			var result = new BandedListGroup
			{
				Name = config.Attr("Name"),
				KeepTogether = config.ValueOf("KeepTogether", false),
				NewSection = config.ValueOf("NewSection", false),
				PreventOrphanedHeader = config.ValueOf("PreventOrphanedHeader", false),
				PreventOrphanedFooter = config.ValueOf("PreventOrphanedFooter", false),
				Header = config.At("HeaderBand")?.MakeBand(ctx),
				Footer = config.At("FooterBand")?.MakeBand(ctx),
				Visibility = config.At("Visibility")?.MakeVisibility() ?? new Visibility(),
			};
			if (config.At("PageBreak") != null)
				result.PageBreak = config.At("PageBreak")?.MakePageBreak(ctx) ?? new PageBreak();
			if (config.At("PageBreakAtStart") != null)
				result.PageBreakAtStart = config.ValueOf("PageBreakAtStart", false);
			if (config.At("PageBreakAtEnd") != null)
				result.PageBreakAtEnd = config.ValueOf("PageBreakAtEnd", false);
			if (result.Header != null)
				result.Header.Name = "header";
			if (result.Footer != null)
				result.Footer.Name = "footer";
			return result;
		}

		/// <summary>
		/// Only BackgroundColor is read from the XML; every other style property keeps its default.
		/// </summary>
		private static Style MakeStyle(this XElement config)
		{
			return new Style { BackgroundColor = config.ValueOf("BackgroundColor", string.Empty) };
		}

		private static Visibility MakeVisibility(this XElement config)
		{
			return new Visibility
			{
				Hidden = config.ValueOf("Hidden", ExpressionInfo.Parse("false")),
				ToggleItem = config.ValueOf("ToggleItem", string.Empty),
			};
		}

		private static Action MakeAction(this XElement config)
		{
			var result = new Action { BookmarkLink = config.ValueOf("BookmarkLink", string.Empty) };
			// The drillthrough is filled in place into the Drillthrough object the new Action
			// already holds, not replaced.
			if (config.At("Drillthrough") is XElement d)
				d.MakeDrillthrough(result.Drillthrough);
			result.Hyperlink = config.ValueOf("Hyperlink", string.Empty);
			// Each of these stays null when its element is missing, or when it lacks its
			// Parameters or Slicers child.
			result.ApplyParameters = config.At("ApplyParameters")?.MakeApplyParametersAction();
			result.Slice = config.At("Slice")?.MakeSliceAction();
			return result;
		}

		private static ApplyParametersAction MakeApplyParametersAction(this XElement element)
		{
			var slicersElement = element.At("Parameters");
			if (slicersElement == null)
			{
				return null;
			}
			// Entries without a Name attribute are skipped. A missing Value becomes an
			// empty-string expression. Type is parsed ignoring case, and a missing or unknown Type
			// falls back to the enum's default value instead of throwing.
			var parameters = from slicer in slicersElement.Elements()
							 let name = slicer.Attribute("Name")?.Value
							 where name != null
							 let value = slicer.At("Value")?.Value
							 let type = slicer.At("Type")?.Value
							 select new ApplyParameter
							 {
								 Name = name,
								 Value = value == null ? ExpressionInfo.EmptyString : ExpressionInfo.FromString(value),
								 Type = Enum.TryParse<ApplyParameterType>(type, true, out var sliceType) ? sliceType : default(ApplyParameterType)
							 };
			var result = new ApplyParametersAction();
			result.Parameters.AddRange(parameters);
			return result;
		}

		private static SliceAction MakeSliceAction(this XElement element)
		{
			var slicersElement = element.At("Slicers");
			if (slicersElement == null)
			{
				return null;
			}
			// This uses the same rules as MakeApplyParametersAction: nameless slicers are skipped,
			// an absent Value becomes an empty expression, and a Type that does not parse falls
			// back to the enum's default value.
			var parameters = from slicer in slicersElement.Elements()
							 let name = slicer.Attribute("Name")?.Value
							 where name != null
							 let value = slicer.At("Value")?.Value
							 let type = slicer.At("Type")?.Value
							 select new Slicer
							 {
								 Name = name,
								 Value = value == null ? ExpressionInfo.EmptyString : ExpressionInfo.FromString(value),
								 Type = Enum.TryParse<SliceType>(type, true, out var sliceType) ? sliceType : default(SliceType)
							 };
			var result = new SliceAction();
			result.Slicers.AddRange(parameters);
			return result;
		}

		private static void MakeDrillthrough(this XElement config, Drillthrough drillthrough)
		{
			// Each child of Parameters becomes one Parameter appended to the existing collection;
			// with no Parameters element, nothing is added.
			foreach (var parameter in from parameter in config.At("Parameters").AsEnumerable() from p in parameter.Elements() select MakeParameter(p))
				drillthrough.Parameters.Add(parameter);
			drillthrough.ReportName = config.ValueOf("ReportName", string.Empty);
		}

		private static Parameter MakeParameter(this XElement config)
		{
			return new Parameter
			{
				Name = config.Attr("Name"),
				Omit = config.ValueOf("Omit", ExpressionInfo.Parse("false")),
				Value = config.ValueOf("Value", string.Empty),
			};
		}

		#endregion

		#region Helpers: IEnumerable, Attr, At, ValueOf, Coerce, Context

		/// <summary>
		/// Yields a sequence with one element for a non-null item and none for null, which lets
		/// optional elements sit in query comprehensions.
		/// </summary>
		private static IEnumerable<T> AsEnumerable<T>(this T item) where T : class
		{
			if (item != null)
				yield return item;
		}

		/// <summary>
		/// Matches on local name only, so namespaces are ignored; returns an empty string when the
		/// attribute is absent.
		/// </summary>
		private static string Attr(this XElement elem, string name) { return elem.Attributes().FirstOrDefault(t => t.Name.LocalName == name)?.Value ?? string.Empty; }

		/// <summary>
		/// Walks a '/'-separated path one child level per segment, taking the first child whose
		/// local name matches. For example, "Action/Drillthrough" descends two levels. It returns
		/// null as soon as any segment has no match.
		/// </summary>
		private static XElement At(this XElement root, string path)
		{
			var elem = root;
			foreach (var name in path.Split('/'))
			{
				if ((elem = elem.Elements().FirstOrDefault(e => e.Name.LocalName == name)) == null)
					return null;
			}
			return elem == root ? null : elem;
		}

		/// <summary>
		/// Falls back to defval both when the element is missing and when its text is empty. For
		/// example, ValueOf("CanGrow", true) gives false for &lt;CanGrow&gt;false&lt;/CanGrow&gt;
		/// and true for &lt;CanGrow/&gt;.
		/// </summary>
		private static T ValueOf<T>(this XElement root, string path, T defval)
		{
			return At(root, path) is XElement entry ? Coerce(entry.Value, defval) : defval;
		}

		/// <summary>
		/// Enums go through Enum.Parse, which is case-sensitive and throws on an unknown name.
		/// Length and ExpressionInfo use their explicit string conversions. Anything else goes
		/// through Convert.ChangeType, which throws when the text cannot be converted.
		/// </summary>
		private static T Coerce<T>(string s, T defval)
		{
			if (!string.IsNullOrEmpty(s))
			{
				var type = typeof(T);
				if (type.IsEnum)
					return (T)Enum.Parse(type, s);
				if (type == typeof(Length))
					return (T)(object)(Length)s;
				if (type == typeof(ExpressionInfo))
					return (T)(object)(ExpressionInfo)s;
				return (T)Convert.ChangeType(s, typeof(T));
			}
			return defval;
		}

		/// <summary>
		/// Holds the source item and a name index of every report item a band may reference. Items
		/// from the row and column groupings, flattened through nested groupings, are added first.
		/// Top-level items of the source are then added only when their name is not already
		/// present. A duplicate name inside the groupings makes ToDictionary throw.
		/// </summary>
		private class Context
		{
			public readonly CustomReportItem Source;
			public readonly IDictionary<string, ReportItem> ReportItems;

			public Context(CustomReportItem source)
			{
				Source = source;
				var items = source.CustomData.DataRowGroupings.Concat(source.CustomData.DataColumnGroupings).Flatten(g => g.DataGroupings).
					SelectMany(g => g.ReportItems).ToDictionary(t => t.Name, t => t);
				ReportItems = items.Values.Concat(source.ReportItems.Where(t => !items.ContainsKey(t.Name))).ToDictionary(t => t.Name, t => t);
			}

			/// <summary>
			/// Returns null for any name not in the index, including the empty string Attr yields
			/// for a missing Name; MakeBand filters these nulls out.
			/// </summary>
			public ReportItem FindItem(string name)
			{
				if (!ReportItems.TryGetValue(name, out var item))
					return null;
				return item;
			}
		}

		#endregion
	}
}
