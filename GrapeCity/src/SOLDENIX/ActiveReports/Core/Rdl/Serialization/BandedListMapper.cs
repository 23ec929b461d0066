/*
 * Converts a banded list between its design object and a report-model CustomReportItem whose
 * InnerXml holds a BandedListConfig tree. ParseBandedList parses that XML for list, band and group
 * settings, and uses a ReportContext2 built from the item's nested data groupings to turn stored
 * names back into report items, groupings and sortings. BuildCustomReportItem goes the other way:
 * it chains the groups into nested DataGrouping entries with the detail level innermost, puts the
 * band items on those groupings or on the item itself, and writes only their names into the
 * generated XML. On write, settings equal to their default are left out; on read, a missing
 * element falls back to that same default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Json.Design;
using GrapeCity.ActiveReports.Rdl.Json.Mapper;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using Action = GrapeCity.ActiveReports.Rdl.Json.Design.Action;
using Filter = GrapeCity.ActiveReports.Rdl.Json.Design.Filter;
using Parameter = GrapeCity.ActiveReports.Rdl.Json.Design.Parameter;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;
using BandedList = GrapeCity.ActiveReports.Rdl.Json.Design.BandedList;
using BandedListGroup = GrapeCity.ActiveReports.Rdl.Json.Design.BandedListGroup;
using Drillthrough = GrapeCity.ActiveReports.Rdl.Json.Design.Drillthrough;
using Visibility = GrapeCity.ActiveReports.PageReportModel.Visibility;
using ChartDefaults = GrapeCity.ActiveReports.Core.Rdl.Serializers.ReportDefaults2;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	internal static class BandedListMapper
	{
		/// <summary>
		/// Converts a &lt;CustomReportItem&gt; in the Page Report document into a <see cref="BandedList"/> instance in the PageReport definition.
		/// </summary>
		/// <param name="bandedList">The source &lt;CustomReportItem&gt; in the ActiveReports XML file (in RDLX format).</param>
		/// <returns>A new instance of a <see cref="BandedList"/> that represents the data of the original &lt;CustomReportItem&gt;.</returns>
		internal static BandedList ParseBandedList(CustomReportItem bandedList)
		{
			if (bandedList == null)
			{
				throw new ArgumentNullException(nameof(bandedList));
			}
			// The context is built before any band is read because band item references hold only
			// names, and ReadBandedListBand resolves them through this lookup.
			var ctx = new ReportContext2(bandedList);
			// InnerXml may be the BandedListConfig element itself or may hold it as a direct
			// child. FindElement matches on local name only, so the namespace written by
			// CreateInnerXml does not matter here.
			var config = XElement.Parse(bandedList.InnerXml);
			var bandedListConfig = config.Name.LocalName == "BandedListConfig" ? config : config.FindElement("BandedListConfig");
			bool GetBool(string name, bool defaultValue) => ReadBool(bandedListConfig, name, defaultValue);
			// The two legacy flags PageBreakAtStart and PageBreakAtEnd are merged into the single
			// PageBreak value. NewPage falls back to Next when the element is absent or empty,
			// which matches the writer that omits Next.
			var bl = new BandedList
			{
				PageBreak = ReportModelConverter.ConvertPageBreak(GetBool("PageBreakAtStart", ChartDefaults.PageBreakAtStart), GetBool("PageBreakAtEnd", ChartDefaults.PageBreakAtEnd)),
				NewPage = GetValue(bandedListConfig, "NewPage", StartNewPage.Next),
				NewSection = GetBool("NewSection", false),
				PreventOrphanedHeader = GetBool("PreventOrphanedHeader", ChartDefaults.BandedListPreventOrphanedHeader),
				PreventOrphanedFooter = GetBool("PreventOrphanedFooter", ChartDefaults.BandedListPreventOrphanedFooter),
				Filters = ReportModelConverter.ConvertFilters(bandedList.CustomData.Filters),
				DataSetName = bandedList.CustomData.DataSetName,
				DataElementName = bandedList.DataElementName,
				FixedWidth = ReadLength(bandedListConfig, "FixedWidth"),
				FixedHeight = ReadLength(bandedListConfig, "FixedHeight"),
				OverflowName = GetValue(bandedListConfig, "OverflowName", string.Empty)
			};
			// A band whose element is missing stays null. The writer drops null bands in the same
			// way, so absence round-trips.
			bl.Header = bandedListConfig.FindElement("HeaderBand")?.ReadHeaderBand(ctx);
			bl.Footer = bandedListConfig.FindElement("FooterBand")?.ReadFooterBand(ctx);
			bl.Details = bandedListConfig.FindElement("Details")?.ReadDetailsBand(ctx);
			// KeepTogether is assigned after the shared report item conversion, so the value from
			// the config XML is the one that remains.
			ReportModelConverter.ConvertReportItem(bl, bandedList);
			bl.KeepTogether = GetBool("KeepTogether", false);
			bl.DataSetParameters.AddRange(bandedList.CustomData.DataSetParameters);
			// The null-conditional covers the whole chain. When the custom property is absent the
			// result is null, and the ToBoolean default applies only when the property exists.
			bl.ConsumeWhiteSpace = bandedList.CustomProperties["ConsumeWhiteSpace"]
				?.Value
				.ToBoolean(ChartDefaults.ConsumeWhiteSpace);
			// Each direct child of Groups becomes one group, in document order, and that order
			// sets the nesting from outer to inner. ToEnumerable turns a missing Groups element
			// into an empty array rather than null.
			bl.Groups = bandedListConfig.FindElement("Groups")
				.ToEnumerable()
				.SelectMany(e => e.Elements(), (element, xGroup) => ctx.ReadGroup(xGroup))
				.ToArray();
			return bl;
		}

		/// <summary>
		/// The element text, or null when the element is absent, goes through Length's explicit
		/// conversion from string.
		/// </summary>
		private static Length ReadLength(XElement config, string name)
		{
			return (Length)config.FindElement(name)?.Value;
		}

		/// <summary>
		/// A missing element or text that bool.TryParse rejects gives the default. TryParse ignores
		/// case, so both "true" written by XElement and "True" read back.
		/// </summary>
		private static bool ReadBool(this XElement config, string name, bool defaultValue)
		{
			var e = config.FindElement(name);
			if (e == null)
				return defaultValue;
			return bool.TryParse(e.Value, out var v) ? v : defaultValue;
		}

		/// <summary>
		/// A PageBreak element wins whenever it is present, even without a BreakLocation child,
		/// which then gives None. Only when it is absent are the older
		/// PageBreakAtStart/PageBreakAtEnd flags read.
		/// </summary>
		private static BreakLocation? ReadPageBreak(this XElement config)
		{
			var pb = config.FindElement("PageBreak");
			if (pb != null)
			{
				return GetValue(pb, "BreakLocation", BreakLocation.None);
			}

			//For compatibility.
			return ReportModelConverter.ConvertPageBreak(config.ReadBool("PageBreakAtStart", ChartDefaults.PageBreakAtStart),
				config.ReadBool("PageBreakAtEnd", ChartDefaults.PageBreakAtEnd));
		}

		/// <summary>
		/// Reads the settings shared by header, footer and details bands. Every missing element
		/// falls back to the default that the writer omits.
		/// </summary>
		private static void ReadBandedListBand(this BandedListBand band, ReportContext2 ctx, XElement config)
		{
			band.CanGrow = config.ReadBool("CanGrow", ChartDefaults.BandCanGrow);
			band.CanShrink = config.ReadBool("CanShrink", ChartDefaults.BandCanShrink);
			band.PageBreak = config.ReadPageBreak();
			// NewPage is read only from inside PageBreak, because CreateXmlForPageBreak writes it
			// only there. Without a PageBreak element the value is default(StartNewPage), not
			// Next.
			band.NewPage = config.FindElement("PageBreak")?.GetValue("NewPage", StartNewPage.Next) ?? default(StartNewPage);
			band.KeepTogether = config.ReadBool("KeepTogether", ChartDefaults.BandKeepTogether);
			band.Height = GetValue(config, "Height", Length.Zero);
			// A missing Visibility or Action gives a fresh empty object, not null, so later code
			// can read its members directly.
			band.Visibility = config.FindElement("Visibility")?.ReadVisibility() ?? new Visibility();
			band.Action = config.FindElement("Action")?.ReadAction() ?? new Action();
			// ReportItems holds only reference elements with a Name attribute. Each name is looked
			// up in the context, and a name with no matching item is dropped without error.
			band.ReportItems = config.FindElement("ReportItems")
				.ToEnumerable()
				.SelectMany(e => e.Elements(), (element, xItem) => new {element, reference = xItem})
				.Select(args => new {reference = args.reference, item = ctx.FindItem(args.reference.GetAttributeValue("Name"))})
				.Where(arg => arg.item != null)
				.Select(arg => arg.item)
				.ToArray();
		}

		private static BandedListHeader ReadHeaderBand(this XElement config, ReportContext2 ctx)
		{
			// RepeatOnNewPage defaults to false, matching CreateXmlForHeader, which writes it only
			// when true.
			var header = new BandedListHeader {RepeatOnNewPage = config.ReadBool("RepeatOnNewPage", false)};
			header.ReadBandedListBand(ctx, config);
			return header;
		}

		private static BandedListDetails ReadDetailsBand(this XElement config, ReportContext2 ctx)
		{
			var details = new BandedListDetails();
			details.ReadBandedListBand(ctx, config);
			return details;
		}

		private static BandedListFooter ReadFooterBand(this XElement config, ReportContext2 ctx)
		{
			// PrintAtBottom uses the shared default, and CreateXmlForFooter omits it on write when
			// it equals that same default.
			var footer = new BandedListFooter {RepeatOnNewPage = config.ReadBool("RepeatOnNewPage", false), PrintAtBottom = config.ReadBool("PrintAtBottom", ChartDefaults.PrintAtBottom)};
			footer.ReadBandedListBand(ctx, config);
			return footer;
		}

		/// <summary>
		/// The group element's Name attribute is the key into the context for both the grouping and
		/// its sorting. A missing attribute becomes an empty-string key.
		/// </summary>
		private static BandedListGroup ReadGroup(this ReportContext2 ctx, XElement config)
		{
			bool GetBool(string name, bool defaultValue) => config.ReadBool(name, defaultValue);
			var groupName = config.GetAttributeValue("Name");

			var grouping = ctx.FindGrouping(groupName);
			var sortings = ctx.FindSortBy(groupName);
			var g = new BandedListGroup();

			g.Header = config.FindElement("HeaderBand")?.ReadHeaderBand(ctx);
			g.Footer = config.FindElement("FooterBand")?.ReadFooterBand(ctx);

			g.Group = ReportModelConverter.ConvertGrouping(grouping);
			g.KeepTogether = GetBool("KeepTogether", false);
			g.PreventOrphanedHeader = GetBool("PreventOrphanedHeader", ChartDefaults.BandedListPreventOrphanedHeader);
			g.PreventOrphanedFooter = GetBool("PreventOrphanedFooter", ChartDefaults.BandedListPreventOrphanedFooter);
			// A group without stored sorting gets an empty collection, so ConvertSorting never
			// receives null.
			g.SortExpressions = ReportModelConverter.ConvertSorting(sortings ?? new SortByCollection());
			g.Visibility = config.FindElement("Visibility")?.ReadVisibility() ?? new Visibility();
			// NewSection is applied after ConvertGrouping and overrides it. On write,
			// AddGroupingTo forces the stored grouping's NewSection to false, and the real value
			// travels in the group's XML instead.
			g.Group.NewSection = GetBool("NewSection", false);
			return g;
		}

		/// <summary>
		/// Converts the <see cref="BandedList"/> instance in the PageReport definition into a &lt;CustomReportItem&gt; in the Page Report document.
		/// </summary>
		/// <param name="bandedList">The source <see cref="BandedList"/> instance in the PageReport definition.</param>
		/// <returns>A new &lt;CustomReportItem&gt; that represents the data of the original <see cref="BandedList"/> instance.</returns>
		internal static CustomReportItem BuildCustomReportItem(BandedList bandedList)
		{
			if (bandedList == null)
			{
				throw new ArgumentNullException("bandedList");
			}
			var customReportItem = new CustomReportItem
			{
				Type = "BandedList",
				CustomData = bandedList.CreateCustomData(),
				InnerXml = bandedList.CreateInnerXml()
			};
			customReportItem.AddItemsFrom(bandedList.Header);
			customReportItem.AddItemsFrom(bandedList.Footer);
			ReportModelConverter.ConvertReportItem(customReportItem, bandedList);
			customReportItem.CustomProperties.AddRange(CreateProperties(bandedList));
			return customReportItem;
		}

		/// <summary>
		/// ConsumeWhiteSpace is recorded as a custom property only when it differs from the shared
		/// default.
		/// </summary>
		private static CustomPropertyDefinitionCollection CreateProperties(this BandedList bandedList)
		{
			var collection = new CustomPropertyDefinitionCollection();
			if (bandedList.ConsumeWhiteSpace != ChartDefaults.ConsumeWhiteSpace)
			{
				collection
					.AddIfNotNullOrEmpty(nameof(BandedList.ConsumeWhiteSpace), bandedList.ConsumeWhiteSpace.ToString());
			}
			return collection;
		}

		/// <summary>
		/// Chains groups by nesting. Each group is added to the current collection, and its child
		/// collection becomes the target for the next group. For Groups [A, B], DataRowGroupings
		/// holds A, A holds B, and B holds the detail grouping that carries the Details items.
		/// </summary>
		private static CustomData CreateCustomData(this BandedList source)
		{
			var customData = new CustomData()
			{
				DataSetName = source.DataSetName
			};
			customData.DataSetParameters.AddRange(source.DataSetParameters);
			customData.Filters.AddRange(ReportModelConverter.ConvertFilters(source.Filters ?? new Filter[] { }));
			var groupings = customData.DataRowGroupings;
			foreach (var group in source.Groups ?? new BandedListGroup[] { })
			{
				groupings = group.AddGroupingTo(groupings);
			}
			// The detail level is a DataGrouping with no grouping set. It is always added, even
			// when Details is null, so the chain always ends in one detail entry.
			var detail = new DataGrouping();
			detail.AddDataGroupingsFrom(source.Details);
			groupings.Add(detail);
			return customData;
		}

		/// <summary>
		/// Adds one grouping for the group to the collection and returns that grouping's child
		/// collection, which the caller uses as the parent for the next group. Header and footer
		/// items are both stored on this grouping's ReportItems.
		/// </summary>
		private static DataGroupingCollection AddGroupingTo(this BandedListGroup source, DataGroupingCollection collection)
		{
			var group = source.Group;
			var grouping = new DataGrouping { Grouping = ReportModelConverter.ConvertGrouping(group) };
			grouping.Grouping.NewSection = false; //We dont want it switched on by default.
			grouping.Sorting.AddRange(ReportModelConverter.ConvertSorting(source.SortExpressions));
			grouping.AddDataGroupingsFrom(source.Header);
			grouping.AddDataGroupingsFrom(source.Footer);
			collection.Add(grouping);
			return grouping.DataGroupings;
		}

		/// <summary>
		/// A null band or a null item array adds nothing.
		/// </summary>
		private static void AddDataGroupingsFrom(this DataGrouping source, BandedListBand band)
		{
			if (band != null)
			{
				source.ReportItems.AddRange(band.ReportItems ?? new ReportItem[] { });
			}
		}

		private static void AddItemsFrom(this CustomReportItem source, BandedListBand band)
		{
			if (band != null)
			{
				source.ReportItems.AddRange(band.ReportItems ?? new ReportItem[] { });
			}
		}

		/// <summary>
		/// The nullable PageBreak falls back to its default value and is split back into the
		/// AtStart/AtEnd flags that ParseBandedList reads. Child order is settings, header, footer,
		/// groups, then details. XContainer.Add ignores null, so absent bands leave no element.
		/// </summary>
		private static string CreateInnerXml(this BandedList bl)
		{
			var cb = ReportModelConverter.ConvertPageBreak(bl.PageBreak.GetValueOrDefault());
			var config = new XElement(BandedListConfigNS + "BandedListConfig");
			config.SetElement("PageBreakAtStart", cb.AtStart, ChartDefaults.PageBreakAtStart);
			config.SetElement("PageBreakAtEnd", cb.AtEnd, ChartDefaults.PageBreakAtEnd);
			config.SetElement(bl.NewPage);
			config.SetElement("KeepTogether", bl.KeepTogether, false);
			config.SetElement("PreventOrphanedHeader", bl.PreventOrphanedHeader, ChartDefaults.BandedListPreventOrphanedHeader);
			config.SetElement("PreventOrphanedFooter", bl.PreventOrphanedFooter, ChartDefaults.BandedListPreventOrphanedFooter);
			config.SetElement("NewSection", bl.NewSection, false);
			config.SetElement("FixedWidth", bl.FixedWidth);
			config.SetElement("FixedHeight", bl.FixedHeight);
			config.SetElement("OverflowName", bl.OverflowName);
			config.Add(bl.Header.CreateXmlForHeader());
			config.Add(bl.Footer.CreateXmlForFooter());
			config.CreateXmlForGroupsNode(bl.Groups);
			config.Add(bl.Details.CreateXmlForDetails());

			return config.ToString();
		}

		/// <summary>
		/// Writes the band settings in the same element names that ReadBandedListBand reads,
		/// omitting zero Height and values equal to the defaults.
		/// </summary>
		private static void AddXmlForBandedListBand(this XElement config, BandedListBand band)
		{
			config.SetElement("Height", band.Height);
			config.Add(band.ReportItems.CreateXmlForItems());
			config.SetElement("CanGrow", band.CanGrow, ChartDefaults.BandCanGrow);
			config.SetElement("CanShrink", band.CanShrink, ChartDefaults.BandCanShrink);
			config.SetElement("KeepTogether", band.KeepTogether, ChartDefaults.BandKeepTogether);
			// The band's NewPage is written only inside a PageBreak element, so it survives only
			// when a break location is set.
			config.Add(band.PageBreak.CreateXmlForPageBreak(band.NewPage));
			config.SetElement(band.Visibility);
			config.SetElement(band.Action);
			// The Style element comes from a newly constructed Style, not from anything on the
			// band.
			config.Add(new Style().CreateXmlForStyle());
		}

		/// <summary>
		/// Next counts as the default and is omitted. Both ParseBandedList and
		/// CreateXmlForPageBreak readers fall back to Next when NewPage is absent.
		/// </summary>
		private static void SetElement(this XElement config, StartNewPage? newPage)
		{
			if (newPage.HasValue && newPage != StartNewPage.Next)
			{
				config.SetElement("NewPage", newPage.ToString());
			}
		}

		/// <summary>
		/// Returns null for a missing or None break location, so no PageBreak element is written in
		/// those cases.
		/// </summary>
		private static XElement CreateXmlForPageBreak(this BreakLocation? pageBreak, StartNewPage? newPage)
		{
			if (!pageBreak.HasValue || pageBreak == BreakLocation.None)
			{
				return null;
			}
			var pb = new XElement(BandedListConfigNS + "PageBreak");
			pb.SetElement("BreakLocation", pageBreak.ToString());
			pb.SetElement(newPage);
			return pb;
		}

		/// <summary>
		/// Only item names are stored here. The items themselves are kept on the DataGroupings or
		/// on the CustomReportItem and are matched back by name when read.
		/// </summary>
		private static XElement CreateXmlForItems(this ReportItem[] items)
		{
			if (items == null || items.Length == 0)
			{
				return null;
			}
			var references = new XElement(BandedListConfigNS + "ReportItems");
			references.Add(items.Select(p =>
				new XElement(BandedListConfigNS + "ReportItemReference",
					new XAttribute("Name", p.Name))));
			return references;
		}

		private static XElement CreateXmlForHeader(this BandedListHeader header)
		{
			if (header == null)
			{
				return null;
			}
			var config = new XElement(BandedListConfigNS + "HeaderBand", "");
			config.AddXmlForBandedListBand(header);
			config.SetElement("RepeatOnNewPage", header.RepeatOnNewPage, false);
			return config;
		}

		private static XElement CreateXmlForDetails(this BandedListDetails config)
		{
			if (config == null)
			{
				return null;
			}
			var node = new XElement(BandedListConfigNS + "Details");
			node.AddXmlForBandedListBand(config);
			return node;
		}

		private static XElement CreateXmlForFooter(this BandedListFooter footer)
		{
			if (footer == null)
			{
				return null;
			}
			var config = new XElement(BandedListConfigNS + "FooterBand");
			config.AddXmlForBandedListBand(footer);
			config.SetElement("RepeatOnNewPage", footer.RepeatOnNewPage, false);
			config.SetElement("PrintAtBottom", footer.PrintAtBottom, ChartDefaults.PrintAtBottom);
			return config;
		}

		/// <summary>
		/// A null array writes no Groups element, while an empty array writes an empty one. Either
		/// reads back as an empty array.
		/// </summary>
		private static void CreateXmlForGroupsNode(this XElement config, BandedListGroup[] groups)
		{
			if (groups == null)
			{
				return;
			}
			var node = new XElement(BandedListConfigNS + "Groups", groups.Select(g => g.CreateXmlForGroup()));
			config.Add(node);
		}

		/// <summary>
		/// The Name attribute is the key that ReadGroup later uses to find the grouping and sorting
		/// in the data groupings.
		/// </summary>
		private static XElement CreateXmlForGroup(this BandedListGroup source)
		{
			var g = new XElement(BandedListConfigNS + "Group", new XAttribute("Name", source.Group.Name));
			g.Add(source.Group.PageBreak.CreateXmlForPageBreak(source.Group.NewPage));
			g.SetElement("KeepTogether", source.KeepTogether, false);
			g.SetElement("PreventOrphanedHeader", source.PreventOrphanedHeader, ChartDefaults.BandedListPreventOrphanedHeader);
			g.SetElement("PreventOrphanedFooter", source.PreventOrphanedFooter, ChartDefaults.BandedListPreventOrphanedFooter);
			g.SetElement("NewSection", source.Group.NewSection, false);
			g.Add(source.Header.CreateXmlForHeader());
			g.Add(source.Footer.CreateXmlForFooter());
			g.SetElement(source.Visibility);
			return g;
		}

		/// <summary>
		/// Only BackgroundColor is read; an absent element gives an empty string.
		/// </summary>
		private static Style ReadStyle(this XElement config)
		{
			return new Style
			{
				BackgroundColor = GetValue(config, "BackgroundColor", string.Empty)
			};
		}

		private static XElement CreateXmlForStyle(this Style source)
		{
			return new XElement(BandedListConfigNS + "Style",
				new XElement(BandedListConfigNS + "BackgroundColor", source.BackgroundColor));
		}

		/// <summary>
		/// Defaults are a Hidden expression of "false" and an empty ToggleItem, the same values
		/// CreateXmlForVisibility leaves out.
		/// </summary>
		private static Visibility ReadVisibility(this XElement config)
		{
			return new Visibility
			{
				Hidden = GetValue(config, "Hidden", ExpressionInfo.Parse("false")),
				ToggleItem = GetValue(config, "ToggleItem", string.Empty)
			};
		}

		/// <summary>
		/// Each child is written only when it differs from its read default, and the whole
		/// Visibility element is left out when both match.
		/// </summary>
		private static XElement CreateXmlForVisibility(this Visibility source)
		{
			var hiddenElem = source.Hidden == ExpressionInfo.Parse("false")
								 ? null
								 : new XElement(BandedListConfigNS + "Hidden", source.Hidden);
			var toggleItemElem = source.ToggleItem == string.Empty
									 ? null
									 : new XElement(BandedListConfigNS + "ToggleItem", source.ToggleItem);
			if (hiddenElem == null && toggleItemElem == null)
			{
				return null;
			}
			var v = new XElement(BandedListConfigNS + "Visibility");
			if (hiddenElem != null)
			{
				v.Add(hiddenElem);
			}
			if (toggleItemElem != null)
			{
				v.Add(toggleItemElem);
			}
			return v;
		}

		/// <summary>
		/// Missing string parts become empty strings, and missing sub-actions stay null.
		/// </summary>
		private static Action ReadAction(this XElement config)
		{
			return new Action {
				BookmarkLink = GetValue(config, "BookmarkLink", string.Empty),
				Drillthrough = config.FindElement("Drillthrough")?.ReadDrillThroughAction(),
				Slice = config.FindElement("Slice")?.ReadSliceAction(),
				Hyperlink = GetValue(config, "Hyperlink", string.Empty),
				ApplyParameters = config.FindElement("ApplyParameters")?.ReadApplyParametersAction()
			};
		}

		/// <summary>
		/// Reads ApplyParameters/Parameters, the nesting AddApplyParameters writes. Entries without
		/// a Name attribute are skipped.
		/// </summary>
		private static ApplyParameters ReadApplyParametersAction(this XElement action)
		{
			var xApplyParameters = action.FindElement("Parameters");
			if (xApplyParameters == null) {
				return null;
			}
			var applyParameters = xApplyParameters.Elements().Select(t => t.ReadApplyParameter()).Where(p => p != null).ToArray();
			return new ApplyParameters { Parameters = applyParameters };
		}

		/// <summary>
		/// A missing Value becomes ExpressionInfo.EmptyString. Type is parsed ignoring case, and a
		/// missing or unknown type gives the enum's default, which is also the value the writer
		/// omits.
		/// </summary>
		private static ApplyParameter ReadApplyParameter(this XElement config)
		{
			var name = config.Attribute("Name")?.Value;
			if (name == null) {
				return null;
			}
			var value = config.FindElement("Value")?.Value;
			var type = config.FindElement("Type")?.Value;
			return new ApplyParameter {
				Name = name,
				Value = value == null ? ExpressionInfo.EmptyString : ExpressionInfo.FromString(value),
				Type = Enum.TryParse<ApplyParameterType>(type, true, out var parsedType) ? parsedType : default(ApplyParameterType)
			};
		}

		/// <summary>
		/// Reads Slice/Slicers, matching AddSlice. Slicers without a Name attribute are skipped.
		/// </summary>
		private static Slice ReadSliceAction(this XElement action)
		{
			var xSlice = action.FindElement("Slicers");
			if (xSlice == null) {
				return null;
			}
			var slice = xSlice.Elements().Select(t => t.ReadSlicer()).Where(p => p != null);
			return new Slice { Slicers = slice.ToArray() };
		}

		/// <summary>
		/// Uses the same defaults as ReadApplyParameter: an EmptyString value and the enum default
		/// when Type is missing or unrecognised.
		/// </summary>
		private static Slicer ReadSlicer(this XElement config)
		{
			var name = config.Attribute("Name")?.Value;
			if (name == null) {
				return null;
			}
			var value = config.FindElement("Value")?.Value;
			var type = config.FindElement("Type")?.Value;
			return new Slicer {
				Name = name,
				Value = value == null ? ExpressionInfo.EmptyString : ExpressionInfo.FromString(value),
				Type = Enum.TryParse<SliceType>(type, true, out var parsedType) ? parsedType : default(SliceType)
			};
		}

		/// <summary>
		/// When the checked parts are all empty, no Action element is produced. Otherwise each
		/// sub-part is written by its own helper, which again skips it when empty.
		/// </summary>
		private static XElement CreateXmlForAction(this Action action)
		{
			if ((action?.BookmarkLink?.IsEmptyString ?? true) &&
				(action?.Drillthrough?.ReportName?.IsEmptyString ?? true) &&
				(action?.Hyperlink?.IsEmptyString ?? true) &&
				(action?.Slice?.Slicers?.Length ?? 0) == 0 &&
				action?.ApplyParameters?.Parameters?.Length == 0) return null;
			XElement xAction = new XElement(BandedListConfigNS + "Action");
			xAction.SetElement("BookmarkLink", action.BookmarkLink);
			xAction.AddDrillthrough(action.Drillthrough);
			xAction.SetElement("Hyperlink", action.Hyperlink);
			xAction.AddSlice(action.Slice);
			xAction.AddApplyParameters(action.ApplyParameters);
			return xAction;
		}

		/// <summary>
		/// Writes ApplyParameters wrapping Parameters wrapping one Parameter element per entry.
		/// Nothing is written when the list is null or empty.
		/// </summary>
		private static void AddApplyParameters(this XElement xAction, ApplyParameters applyParameters)
		{
			if (applyParameters == null || applyParameters.Parameters.Length == 0) {
				return;
			}
			var xApplyParameters = new XElement(BandedListConfigNS + "ApplyParameters");
			XElement xParameters = new XElement(BandedListConfigNS + "Parameters");
			xApplyParameters.Add(xParameters);
			foreach (var parm in applyParameters.Parameters) {
				xParameters.Add(CreateXmlForApplyParameter(parm));
			}
			xAction.Add(xApplyParameters);
		}

		/// <summary>
		/// Value and Type are written only when they differ from what ReadApplyParameter assumes
		/// when they are missing.
		/// </summary>
		private static XElement CreateXmlForApplyParameter(ApplyParameter applyParameter) {
			XElement xApplyParameter = new XElement(BandedListConfigNS + "Parameter");
			xApplyParameter.SetAttributeValue("Name", applyParameter.Name);
			if (applyParameter.Value != ExpressionInfo.EmptyString) {
				xApplyParameter.SetElementValue(BandedListConfigNS + "Value", applyParameter.Value);
			}
			if (applyParameter.Type != default(ApplyParameterType)) {
				xApplyParameter.SetElementValue(BandedListConfigNS + "Type", applyParameter.Type.ToString());
			}
			return xApplyParameter;
		}

		/// <summary>
		/// Writes the Slice/Slicers nesting, or nothing when there are no slicers.
		/// </summary>
		private static void AddSlice(this XElement xAction, Slice slice) {
			if (slice == null || slice.Slicers.Length == 0) {
				return;
			}
			XElement xSlice = new XElement(BandedListConfigNS + "Slice");
			XElement xSlicers = new XElement(BandedListConfigNS + "Slicers");
			xSlice.Add(xSlicers);
			foreach (var slicer in slice.Slicers) {
				xSlicers.Add(CreateXmlForSlicer(slicer));
			}
			xAction.Add(xSlice);
		}

		private static XElement CreateXmlForSlicer(Slicer slicer) {
			XElement xSlicer = new XElement(BandedListConfigNS + "Slicer");
			xSlicer.SetAttributeValue("Name", slicer.Name);
			if (slicer.Value != ExpressionInfo.EmptyString) {
				xSlicer.SetElementValue(BandedListConfigNS + "Value", slicer.Value);
			}
			if (slicer.Type != default(SliceType)) {
				xSlicer.SetElementValue(BandedListConfigNS + "Type", slicer.Type.ToString());
			}
			return xSlicer;
		}

		/// <summary>
		/// Each child of Parameters becomes one Parameter. A missing Parameters element gives an
		/// empty array.
		/// </summary>
		private static Drillthrough ReadDrillThroughAction(this XElement action)
		{
			return new Drillthrough
            {
                Parameters = action.FindElement("Parameters")
                        .ToEnumerable()
                        .SelectMany(e => e.Elements(), (x, xp) => xp.ReadParameter())
                        .ToArray(),
                ReportName = GetValue(action, "ReportName", string.Empty)
			};
		}

		/// <summary>
		/// A drillthrough without a report name is not written, and that also drops its parameters.
		/// </summary>
		private static void AddDrillthrough(this XElement xAction, Drillthrough drillthrough)
		{
			if (drillthrough?.ReportName?.IsEmptyString ?? true) {
				return;
			}
			var xDrillthrough = new XElement(BandedListConfigNS + "Drillthrough");
			xDrillthrough.AddParameters(drillthrough.Parameters);
			xDrillthrough.SetElement("ReportName", drillthrough.ReportName);
			xAction.Add(xDrillthrough);
		}

		private static Parameter ReadParameter(this XElement config)
		{
			return new Parameter
            {
                ParameterName = config.GetAttributeValue("Name"),
                Omit = GetValue(config, "Omit", ExpressionInfo.Parse("false")),
                Value = GetValue(config, "Value", string.Empty)
			};
		}

		/// <summary>
		/// Only the first parameter's name is checked; when it is empty, the whole list is skipped.
		/// Parameters for which CreateXmlForParameter returns null are dropped because Add ignores
		/// null.
		/// </summary>
		private static void AddParameters(this XElement config, Parameter[] parameters)
		{
			if (parameters == null || parameters.Length == 0)
			{
				return;
			}
			if (string.IsNullOrEmpty(parameters[0].ParameterName))
			{
				return;
			}
			var node = new XElement(BandedListConfigNS + "Parameters", parameters.Select(p => p.CreateXmlForParameter()));
			config.Add(node);
		}

		private static XElement CreateXmlForParameter(this Parameter source)
		{
			// Omit is left out when it is null, blank, or the "false" expression that
			// ReadParameter uses as its default.
			var omitElem = source.Omit == null || source.Omit.Expression.Length == 0 || source.Omit == ExpressionInfo.Parse("false")
							   ? null
							   : new XElement(BandedListConfigNS + "Omit", source.Omit);
			var valueElem = source.Value == (ExpressionInfo)string.Empty
								? null
								: new XElement(BandedListConfigNS + "Value", source.Value);
			if (omitElem == null && valueElem == null)
			{
				return null;
			}
			var p = new XElement(BandedListConfigNS + "Parameter", new XAttribute("Name", source.ParameterName));
			if (omitElem != null)
			{
				p.Add(omitElem);
			}
			if (valueElem != null)
			{
				p.Add(valueElem);
			}
			return p;
		}

		/// <summary>
		/// Turns a possibly null node into a sequence of zero or one item, so LINQ chains handle a
		/// missing element without null checks.
		/// </summary>
		private static IEnumerable<T> ToEnumerable<T>(this T element) where T: class
		{
			if (element != null)
			{
				yield return element;
			}
		}

		/// <summary>
		/// Matches by local name and returns an empty string when the attribute is absent, so
		/// lookups with this key never receive null.
		/// </summary>
		private static string GetAttributeValue(this XElement source, string attrName)
		{
			var attribute = source.Attributes().FirstOrDefault(a => a.Name.LocalName == attrName);
			return attribute?.Value ?? string.Empty;
		}

		/// <summary>
		/// Searches direct children only, ignoring namespaces, and returns the first match or null.
		/// </summary>
		private static XElement FindElement(this XElement config, string name)
		{
			return config.Elements().FirstOrDefault(e => e.Name.LocalName == name);
		}

		/// <summary>
		/// Returns the default when the element is missing or its text is empty. Otherwise Parse
		/// converts the text: for example, GetValue(config, "Height", Length.Zero) with text "1in"
		/// gives (Length)"1in".
		/// </summary>
		private static T0 GetValue<T0>(this XElement config, string name, T0 defaultValue)
		{
			var e = config.FindElement(name);
			if (e != null)
			{
				return Parse(e.Value, defaultValue);
			}
			return defaultValue;
		}

		/// <summary>
		/// Enums go through Enum.Parse, which is case-sensitive and throws on unknown names. Length
		/// and ExpressionInfo use their explicit string conversions, and every other type goes
		/// through Convert.ChangeType.
		/// </summary>
		private static T0 Parse<T0>(string value, T0 defaultValue)
		{
			if (string.IsNullOrEmpty(value))
			{
				return defaultValue;
			}
			var ot = typeof(T0);
			if (ot.IsEnum)
			{
				return (T0) Enum.Parse(ot, value);
			}
			if (ot == typeof(Length))
			{
				return (T0) (object) (Length) value;
			}
			if (ot == typeof(ExpressionInfo))
			{
				return (T0) (object) (ExpressionInfo) value;
			}
			return (T0) Convert.ChangeType(value, typeof(T0));
		}

		/// <summary>
		/// Null or default values are skipped. For example, KeepTogether true with default false
		/// writes an element with text "true", which ReadBool accepts.
		/// </summary>
		private static void SetElement(this XElement config, string name, bool? value, bool defValue)
		{
			if (!value.HasValue || value == defValue)
			{
				return;
			}
			var e = new XElement(BandedListConfigNS + name, value);
			config.Add(e);
		}

		/// <summary>
		/// Lengths that are not IsValid, or that equal zero, are skipped, matching the Length.Zero
		/// default on read.
		/// </summary>
		private static void SetElement(this XElement config, string name, Length value)
		{
			if (!value.IsValid || value.Equals(Length.Zero))
			{
				return;
			}
			var e = new XElement(BandedListConfigNS + name, value.ToString());
			config.Add(e);
		}

		/// <summary>
		/// Delegates to CreateXmlForVisibility and adds nothing when that returns null.
		/// </summary>
		private static void SetElement(this XElement config, Visibility source)
		{
			if (source == null)
			{
				return;
			}
			var visibility = source.CreateXmlForVisibility();
			if (visibility == null)
			{
				return;
			}
			config.Add(visibility);
		}

		/// <summary>
		/// Delegates to CreateXmlForAction and adds nothing when that returns null.
		/// </summary>
		private static void SetElement(this XElement config, Action source)
		{
			if (source == null)
			{
				return;
			}
			var act = source.CreateXmlForAction();
			if (act == null)
			{
				return;
			}
			config.Add(act);
		}

		/// <summary>
		/// Null or empty strings are skipped, matching the string.Empty defaults used on read.
		/// </summary>
		private static void SetElement(this XElement config, string name, string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return;
			}
			var e = new XElement(BandedListConfigNS + name, value);
			config.Add(e);
		}

		/// <summary>
		/// Null expressions or expressions that are empty strings are skipped. Otherwise the
		/// expression's string form becomes the element text.
		/// </summary>
		private static void SetElement(this XElement config, string name, ExpressionInfo value)
		{
			if (value == null || value.IsEmptyString)
			{
				return;
			}
			var e = new XElement(BandedListConfigNS + name, value.ToString());
			config.Add(e);
		}

		/// <summary>
		/// Every element the writer creates uses this namespace, while the readers match local
		/// names only and so accept elements in any namespace.
		/// </summary>
		private static readonly XNamespace BandedListConfigNS = "http://schemas.reporting.example/reporting/2005/02/reportdefinition";

		/// <summary>
		/// Defines the necessary context for converting the &lt;CustomReportItem&gt; to a <see cref="BandedList"/> instance.
		/// Items and groupings are searched by name to improve performance.
		/// </summary>
		private class ReportContext2
		{
			private readonly CustomReportItem _source;

			/// <summary>
			/// Maps item name to item. Items from all data groupings come first, then any top-level
			/// item whose name is not already present.
			/// </summary>
			private readonly IDictionary<string, ReportItem> _reportItems;

			/// <summary>
			/// Maps grouping name to grouping, taken from each flattened data grouping.
			/// </summary>
			private readonly IDictionary<string, Grouping> _groupings;

			/// <summary>
			/// Maps grouping name to that data grouping's sorting collection, with the same keys as
			/// _groupings.
			/// </summary>
			private readonly IDictionary<string, SortByCollection> _sortings;

			/// <summary>
			/// Initializes a new instance of the ReportContext2.
			/// </summary>
			public ReportContext2(CustomReportItem source)
			{
				_source = source;
				// Flatten is given each grouping's child DataGroupings, so lookups cover the
				// nested levels built by CreateCustomData and not only the top one.
				var dataGroupings = source.CustomData.DataRowGroupings.Flatten(dg => dg.DataGroupings);
				// ToDictionary throws ArgumentException on a duplicate key, so item names must be
				// unique across all groupings.
				var reportItems = dataGroupings
					.SelectMany(dg => dg.ReportItems, (grouping, item) => item)
					.ToDictionary(a => a.Name, b => b);
				// The filter keeps a top-level item from clashing with a grouping item of the same
				// name. The list header and footer items are the ones found only at the top level.
				_reportItems = reportItems.Values
					.Concat(source.ReportItems.Where(item => !reportItems.ContainsKey(item.Name)))
					.ToDictionary(set => set.Name, set => set);
				// Duplicate grouping names also throw here, so each group name must be unique.
				_groupings = dataGroupings.ToDictionary(dg => dg.Grouping.Name, dg => dg.Grouping);
				_sortings = dataGroupings.ToDictionary(dg => dg.Grouping.Name, dg => dg.Sorting);
			}

			/// <summary>
			/// Returns null for an unknown name, which ReadBandedListBand treats as an item to
			/// drop.
			/// </summary>
			public ReportItem FindItem(string name)
			{
				return _reportItems.TryGetValue(name, out var value)
					? value
					: null;
			}

			/// <summary>
			/// Returns null when no data grouping carries this group name.
			/// </summary>
			public Grouping FindGrouping(string groupName)
			{
				return _groupings.TryGetValue(groupName, out var value)
					? value
					: null;
			}

			/// <summary>
			/// Returns null for an unknown group, and ReadGroup then substitutes an empty
			/// SortByCollection.
			/// </summary>
			public SortByCollection FindSortBy(string groupName)
			{
				return _sortings.TryGetValue(groupName, out var value)
					? value
					: null;
			}
		}
	}
}
