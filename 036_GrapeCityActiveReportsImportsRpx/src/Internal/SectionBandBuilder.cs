/*
 * Maps each section of a section report onto a band of a banded list and returns the
 * section-to-band map. BuildMatches walks the sections in order, sharing one BuildContext. Report,
 * page and group headers each open a nested grouping level by incrementing NextGroupId, and
 * footers close one by decrementing it, so headers must precede their footers. Report and page
 * headers and footers become the list's own header and footer when allowed; otherwise they are
 * emulated as groups keyed on the page number. For page reports, band heights are trimmed so the
 * list stays within a maximum height, and CopyBandItems then moves band items into the nested
 * groupings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using PageHeader = GrapeCity.ActiveReports.SectionReportModel.PageHeader;
using PageFooter = GrapeCity.ActiveReports.SectionReportModel.PageFooter;

namespace GrapeCity.ActiveReports.Imports.Rpx.Internal
{
    internal static class SectionBandBuilder
    {
        /// <summary>
        /// Returns the section-to-band map filled as each section is converted. The banded list's
        /// groups, height and data groupings are modified in place.
        /// </summary>
        internal static Dictionary<Section, Band> BuildMatches(BandedListDefinition bandedList, SectionCollection sections, Length maximumDetailsSectionHeight, ReportType reportType, bool translateGroupHeaders)
        {
            ReportHeader reportHeader = sections.Cast<Section>().FirstOrDefault(k => k.Type == SectionType.ReportHeader) as ReportHeader;
            PageHeader contentFormatSection = sections.Cast<Section>().FirstOrDefault(k => k.Type == SectionType.PageHeader) as PageHeader;
            // The flag starts true only when exactly one of a report header or a page header
            // exists. It then becomes BuildContext.AllowsBandedListHeaderFooter.
            var hasDataSource = (reportHeader == null && contentFormatSection != null) || (reportHeader != null && contentFormatSection == null);
            foreach (Section bandedListMember in sections)
            {
                if (!hasDataSource)
                {
                    break;
                }

                if (bandedListMember.Type == SectionType.ReportHeader || bandedListMember.Type == SectionType.ReportFooter || bandedListMember.Type == SectionType.PageHeader || bandedListMember.Type == SectionType.PageFooter)
                {
                    // Any report or page header or footer holding a chart, rich text or a bound
                    // field clears the flag. The break above stops the loop at the first false, so
                    // a later section cannot set it back to true.
                    hasDataSource = !bandedListMember.Controls.Cast<ARControl>().Any(k => k is ChartControl || k is RichTextBox || !string.IsNullOrEmpty(k.DataField));
                }
            }

            var args = new BuildContext(0, bandedList, reportHeader, contentFormatSection != null, hasDataSource, reportType, maximumDetailsSectionHeight);

            foreach (Section section in sections)
            {
                // Once a page report's list reaches the maximum height, every later section is
                // skipped with a warning and gets no entry in the returned map.
                if (reportType == ReportType.Page && args.BandedList.Height >= maximumDetailsSectionHeight)
                {
                    Trace.TraceWarning(Strings.SectionHasNotBeenConverted, section.Name);
                    continue;
                }

                switch (section.Type)
                {
                case SectionType.ReportHeader:
                    ConvertReportHeader(section as ReportHeader, args);
                    break;
                case SectionType.Detail:
                    ConvertDetail(section as Detail, args);
                    break;
                case SectionType.GroupFooter:
                    ConvertGroupFooter(section as GroupFooter, args);
                    break;
                case SectionType.GroupHeader:
                    ConvertGroupHeader(section as GroupHeader, args, translateGroupHeaders);
                    break;
                case SectionType.PageFooter:
                    ConvertPageFooter(section as PageFooter, args);
                    break;
                case SectionType.PageHeader:
                    ConvertPageHeader(section as PageHeader, args);
                    break;
                case SectionType.ReportFooter:
                    ConvertReportFooter(section as ReportFooter, args);
                    break;
                default:
                    Trace.TraceWarning(Strings.SectionTypeNotSupported, section.Type);
                    break;
                }

                // The running list height adds the section's raw height, not the trimmed band
                // height. For page reports it is capped at the maximum, which triggers the skip
                // above for the following sections.
                Length newHeight = args.BandedList.Height + StyleExpressionHelper.ToLength(section.Height);

                if (reportType == ReportType.Page && newHeight > maximumDetailsSectionHeight)
                {
                    args.BandedList.Height = maximumDetailsSectionHeight;
                }
                else
                {
                    args.BandedList.Height = newHeight;
                }
            }

            // A nonzero NextGroupId means some header opened a level that no footer closed. The
            // check is skipped when a page report filled up, because the closing footers may have
            // been dropped.
            if (reportType != ReportType.Page || args.BandedList.Height < maximumDetailsSectionHeight)
            {
                if (args.NextGroupId != 0)
                {
                    Trace.TraceError(Strings.GroupMismatch);
                }
            }

            return args.Matches;
        }

		private static void ConvertReportHeader(ReportHeader reportHeader, BuildContext args)
		{
			var bandedListHeader = ConvertBaseReportItemCollection(reportHeader, args);
			SetPageBreaks(bandedListHeader, reportHeader.NewPage);
			bandedListHeader.RepeatOnNewPage = false;

			if (args.AllowsBandedListHeaderFooter)
			{
				args.BandedList.Header = bandedListHeader;

				return;
			}

			var newGroup = new GroupDefinition();
			newGroup.Name = bandedListHeader.Name;
			newGroup.Header = bandedListHeader;
			// The header group is keyed on =Globals.PageNumber and nested at the current depth
			// before the depth is incremented.
			AddGrouping(args.NextGroupId, ExpressionInfo.FromString("=Globals.PageNumber"), newGroup.Name, args);
			args.BandedList.Groups.Add(newGroup);
			args.NextGroupId++;
		}

		private static void ConvertPageHeader(PageHeader pageHeader, BuildContext args)
		{
			var bandedListHeader = ConvertBaseReportItemCollection(pageHeader, args);

			bandedListHeader.PageBreakAtStart = false;
			bandedListHeader.PageBreakAtEnd = false;
			bandedListHeader.RepeatOnNewPage = true;
			bandedListHeader.CanGrow = false;

			// A page header becomes a page-number group when list headers are not allowed or a
			// report header exists. With a report header it also pushes a hidden, zero-height
			// group named after that header with "_2", which opens two levels that
			// ConvertPageFooter closes with two decrements.
			if (!args.AllowsBandedListHeaderFooter || args.HasReportHeader)
			{
				var newGroup = new GroupDefinition();
				newGroup.Name = pageHeader.Name;
				newGroup.Header = bandedListHeader;
				AddGrouping(args.NextGroupId, ExpressionInfo.FromString("=Globals.PageNumber"), newGroup.Name, args);
				args.BandedList.Groups.Add(newGroup);
				args.NextGroupId++;

				if (args.HasReportHeader)
				{
					bandedListHeader = new Band();
					bandedListHeader.Name = args.ReportHeader.Name + "_2";
					bandedListHeader.Height = StyleExpressionHelper.ToLength(0f);
					bandedListHeader.Visibility.Hidden = ExpressionInfo.FromString(true.ToString());
					newGroup = new GroupDefinition();
					newGroup.Name = bandedListHeader.Name;
					newGroup.Header = bandedListHeader;
					AddGrouping(args.NextGroupId, ExpressionInfo.FromString("=Globals.PageNumber"), newGroup.Name, args);
					args.BandedList.Groups.Add(newGroup);
					args.NextGroupId++;
				}
			}
			else
			{
				args.BandedList.Header = bandedListHeader;
			}
		}

		private static void ConvertGroupHeader(GroupHeader groupHeader, BuildContext args, bool translateGroupHeaders = false)
		{
			var newGroupHeader = ConvertBaseReportItemCollection(groupHeader, args);
			SetPageBreaks(newGroupHeader, groupHeader.NewPage);
			newGroupHeader.KeepTogether = groupHeader.KeepTogether;

			// RepeatStyle values All, OnPage and OnPageIncludeNoDetail repeat the header on each
			// page; any other value leaves the band's setting unchanged.
			if (groupHeader.RepeatStyle == RepeatStyle.All || groupHeader.RepeatStyle == RepeatStyle.OnPage || groupHeader.RepeatStyle == RepeatStyle.OnPageIncludeNoDetail)
			{
				newGroupHeader.RepeatOnNewPage = true;
			}

			var newGroup = new GroupDefinition();
			newGroup.Name = groupHeader.Name;
			if(groupHeader.GroupKeepTogether == GroupKeepTogether.FirstDetail || groupHeader.GroupKeepTogether == GroupKeepTogether.All)
			{
                newGroup.KeepTogether = true;

			}
			newGroup.Header = newGroupHeader;

			ExpressionInfo expression;
			if (groupHeader.DataField == null)
			{
				// A group header without a data field is keyed on the constant "=1".
				expression = ExpressionInfo.FromString("=1"); // default a simple expression
			}
			else
			{
					expression = StyleExpressionHelper.ToDataExpression(groupHeader.DataField, newGroup.Name, translateGroupHeaders);
			}

			AddGrouping(args.NextGroupId, expression, newGroup.Name, args);
			args.BandedList.Groups.Add(newGroup);
			args.NextGroupId++;
		}

		/// <summary>
		/// The detail grouping is added at the current depth with no expression or name, and the
		/// depth is not incremented. It therefore sits one level below the innermost open group.
		/// </summary>
		private static void ConvertDetail(Detail detail, BuildContext args)
		{
			var newDetail = ConvertBaseReportItemCollection(detail, args);
			SetPageBreaks(newDetail, detail.NewPage);
			newDetail.KeepTogether = detail.KeepTogether;
			args.BandedList.Details = newDetail;

			AddGrouping(args.NextGroupId, null, null, args);
		}

		private static void ConvertGroupFooter(GroupFooter groupFooter, BuildContext args)
		{
			var newGroupFooter = ConvertBaseReportItemCollection(groupFooter, args);
			SetPageBreaks(newGroupFooter, groupFooter.NewPage);
			newGroupFooter.KeepTogether = groupFooter.KeepTogether; 
            newGroupFooter.PrintAtBottom = groupFooter.PrintAtBottom;

            // A group footer closes the most recently opened level and attaches to that level's
            // group.
            args.NextGroupId--;
			if (args.NextGroupId < 0)
			{
				Trace.TraceError(Strings.GroupMismatch);
			}
			args.BandedList.Groups[args.NextGroupId].Footer = newGroupFooter;
		}

		private static void ConvertPageFooter(PageFooter pageFooter, BuildContext args)
		{
			var newPageFooter = ConvertBaseReportItemCollection(pageFooter, args);
			newPageFooter.PrintAtBottom = true;
			newPageFooter.RepeatOnNewPage = true;
			newPageFooter.CanGrow = false;

			// The footer closes one level, or two when a report header exists, matching the two
			// groups ConvertPageHeader pushed. It lands on the page header's group.
			if (!args.AllowsBandedListHeaderFooter || args.HasReportHeader)
			{
				args.NextGroupId--;
				if (args.HasReportHeader)
				{
					args.NextGroupId--;
				}

				args.BandedList.Groups[args.NextGroupId].Footer = newPageFooter;
			}
			else
			{
				args.BandedList.Footer = newPageFooter;
			}
			if (args.NextGroupId < 0)
			{
				Trace.TraceError(Strings.GroupMismatch);
			}
		}

		private static void ConvertReportFooter(ReportFooter reportFooter, BuildContext args)
		{
			var bandedListFooter = ConvertBaseReportItemCollection(reportFooter, args);
			SetPageBreaks(bandedListFooter, reportFooter.NewPage);
			bandedListFooter.KeepTogether = reportFooter.KeepTogether;
			bandedListFooter.PrintAtBottom = reportFooter.PrintAtBottom;

			if (args.AllowsBandedListHeaderFooter)
			{
				args.BandedList.Footer = bandedListFooter;

				return;
			}

			// Trace, when list headers are not allowed and both report and page headers exist: the
			// report header is group 0, the page header group 1 and the hidden "_2" group 2,
			// leaving NextGroupId at 3. The page footer drops it to 1, and this decrement drops it
			// to 0. The report footer then goes to group 2 (NextGroupId + 2), and group 0 gets the
			// hidden zero-height FooterSequenceFix band.
			args.NextGroupId--;

			if (args.NextGroupId < 0)
			{
				Trace.TraceError(Strings.GroupMismatch);
			}

			if (args.HasPageHeader)
			{
				args.BandedList.Groups[args.NextGroupId + 2].Footer = bandedListFooter;
				var seqFix = new Band();
				seqFix.Name = "FooterSequenceFix";
				seqFix.Height = StyleExpressionHelper.ToLength(0f);
				seqFix.Visibility.Hidden = ExpressionInfo.FromString(true.ToString());
				args.BandedList.Groups[args.NextGroupId].Footer = seqFix;
				return;
			}

			args.BandedList.Groups[args.NextGroupId].Footer = bandedListFooter;
		}

		/// <summary>
		/// Creates the band for a section, with a negative section height clamped. It records the
		/// band in Matches, whose Dictionary.Add throws if the same section arrives twice.
		/// </summary>
		private static Band ConvertBaseReportItemCollection(Section section, BuildContext args)
		{
			var newBaseReportItemCollection = new Band();
			newBaseReportItemCollection.Name = section.Name;
			if(args.ReportType == ReportType.Rdl)
			{
				newBaseReportItemCollection.Height = StyleExpressionHelper.ToLength(StyleExpressionHelper.ClampNonNegative(section.Height, "Height", section.Name));
			}
			else
			{
				Length secionLenHeight = StyleExpressionHelper.ToLength(StyleExpressionHelper.ClampNonNegative(section.Height, "Height", section.Name));
				Length totalHeight = args.CurrentHeight + secionLenHeight;

				// Page reports trim the band to the room left under MaxHeight. For example, with 9
				// inches already used, a 2-inch section and a 10-inch maximum, 2 - (11 - 10) gives
				// a 1-inch band.
				if (args.CurrentHeight + secionLenHeight > args.MaxHeight)
				{
					// the section would pass the limit, shrink it to the remaining height
					newBaseReportItemCollection.Height = secionLenHeight - (totalHeight - args.MaxHeight);
				}
				else
				{
					// there is still room to fit the section
					newBaseReportItemCollection.Height = secionLenHeight;
				}
			}

			// Whichever height was chosen is rounded upward to hundredths of an inch.
			newBaseReportItemCollection.Height = PageSizeExtensions.RoundLength(newBaseReportItemCollection.Height.ToInches());


			newBaseReportItemCollection.CanGrow = section.CanGrow;
			newBaseReportItemCollection.CanShrink = section.CanShrink;
			// Hidden is stored as the text of the negated bool, "True" or "False".
			newBaseReportItemCollection.Visibility.Hidden = ExpressionInfo.FromString((!section.Visible).ToString());

			args.Matches.Add(section, newBaseReportItemCollection);

			return newBaseReportItemCollection;
		}

		private static void SetPageBreaks(Band band, NewPage newPage)
		{
			// Only turns break flags on. Values other than Before, After and BeforeAfter leave the
			// band's existing flags untouched.
			switch (newPage)
			{
			case NewPage.Before:
				band.PageBreakAtStart = true;
				break;
			case NewPage.After:
				band.PageBreakAtEnd = true;
				break;
			case NewPage.BeforeAfter:
				band.PageBreakAtStart = true;
				band.PageBreakAtEnd = true;
				break;
			}
		}

		/// <summary>
		/// Depth 0 adds a top-level row grouping. Any deeper id nests inside the grouping at depth
		/// id - 1, so the groupings form a single chain with one level per open group.
		/// </summary>
		private static void AddGrouping(int nextGroupId, ExpressionInfo expression, string groupName, BuildContext args)
		{
			var grouping = new DataGrouping();
			if (expression != null)
			{
				grouping.Grouping.GroupExpressions.Add(expression);
			}

			if (groupName != null)
			{
				grouping.Grouping.Name = groupName;
			}

			if (nextGroupId == 0)
			{
				args.BandedList.CustomData.DataRowGroupings.Add(grouping);
			}
			else
			{
				GetGrouping(nextGroupId - 1, args.BandedList).DataGroupings.Add(grouping);
			}
		}

		/// <summary>
		/// Walks depths 0 through Groups.Count. Each group's header and footer items both go into
		/// the grouping at that group's depth, and the detail items go into the grouping one level
		/// below the last group. The chain must already be that deep, or GetGrouping throws.
		/// </summary>
		internal static void CopyBandItems(BandedListDefinition iBandedList)
		{
			// add the items of every band to its grouping
			for (int x = 0; x <= iBandedList.Groups.Count; x++)
			{
				if (x == iBandedList.Groups.Count)
				{
					AddReportItems(iBandedList.Details, GetGrouping(x, iBandedList).ReportItems);
				}
				else
				{
					var grouping = GetGrouping(x, iBandedList);
					AddReportItems(iBandedList.Groups[x].Header, grouping.ReportItems);
					AddReportItems(iBandedList.Groups[x].Footer, grouping.ReportItems);
				}
			}
		}

		private static DataGrouping GetGrouping(int matchingGrouping, BandedListDefinition bandedList)
		{
			// Depths up to Groups.Count are valid, one past the last group being the detail level.
			// Beyond that an exception is thrown.
			if (matchingGrouping >= bandedList.Groups.Count + 1)
			{
				throw new Exception("Group does not exist");
			}

			var grouping = bandedList.CustomData.DataRowGroupings[0];
			// Descends by following the first child grouping at each level.
			for (int i = 0; i < matchingGrouping; i++)
			{
				grouping = grouping.DataGroupings[0];
			}

			return grouping;
		}

		private static void AddReportItems(Band section, ReportItemCollection nestedGroupingReportItems)
		{
			// Bands that were never assigned, such as a group with no footer, contribute nothing.
			if (section == null)
			{
				return;
			}

			foreach (ReportItem reportItem in section.ReportItems)
			{
				nestedGroupingReportItems.Add(reportItem);
			}
		}

		/// <summary>
		/// Shared state for one BuildMatches run. NextGroupId is the number of open grouping
		/// levels, and Matches collects every band created.
		/// </summary>
		private sealed class BuildContext
		{
            public readonly ReportType ReportType;
            public readonly Length MaxHeight;
			public int NextGroupId;
			public readonly BandedListDefinition BandedList;
			public readonly bool AllowsBandedListHeaderFooter;
			public readonly ReportHeader ReportHeader;
			public readonly bool HasPageHeader;
			public readonly bool HasReportHeader;
			public readonly Dictionary<Section, Band> Matches;

			public BuildContext(int nextGroupId, BandedListDefinition bandedList, ReportHeader reportHeader, bool hasPageHeader, bool allowsBandedListHeaderFooter, ReportType reportType, Length maxHeight)
			{
				NextGroupId = nextGroupId;
				BandedList = bandedList;
				AllowsBandedListHeaderFooter = allowsBandedListHeaderFooter;
				ReportHeader = reportHeader;
				HasPageHeader = hasPageHeader;
				HasReportHeader = reportHeader != null;
                this.ReportType = reportType;
				MaxHeight = maxHeight;
				Matches = new Dictionary<Section, Band>();
			}

          /// <summary>
          /// Recomputed on each access as the sum of all band heights created so far, or zero
          /// before the first band exists.
          /// </summary>
          public Length CurrentHeight
			{
				get
				{
					if (Matches.Count != 0)
					{
						return Matches.Select(k => k.Value.Height).Aggregate((k, p) => k + p);
					}

					return new Length("0");
				}
			}

		}
	}
}
