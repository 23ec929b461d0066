/*
 * Exports a banded list to XML, and can predict beforehand whether the list will produce anything.
 * GetRenderResultHint walks the header, footer, detail bands and nested groups, and asks the
 * context for the hint of each report item inside them. Render writes those parts in the order
 * header, details, groups, footer, each band as its own element. Groups go inside a collection
 * element, and each group recursively writes its own header, details, subgroups and footer. Result
 * flags are OR-combined upward, and the cancellation token is checked in every loop.
 */
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal sealed class BandedListRenderer : ReportItemRendererBase
	{
		public static readonly BandedListRenderer Instance = new BandedListRenderer();

		private const string HeaderSuffix = "_Header";

		private const string FooterSuffix = "_Footer";

		private const string DetailsElementName = "Detail";

		/// <summary>
		/// Returns NoContent when output is suppressed, when the item is not a banded list, or when
		/// all four parts are empty; otherwise it returns XmlElement. Example: empty header and
		/// footer, no groups, and one detail band holding an item with a nonzero hint give
		/// detailsEmpty false, so the result is XmlElement.
		/// </summary>
		public override DataElementOutputResults GetRenderResultHint(XmlExportContext context, IReportItem reportItem)
		{
			if (reportItem.DataElementOutput == DataElementOutput.NoOutput)
			{
				return DataElementOutputResults.NoContent;
			}
			IBandedList bandedList = reportItem as IBandedList;
			if (bandedList == null)
			{
				return DataElementOutputResults.NoContent;
			}
			bool headerEmpty = IsContainerEmpty(context, bandedList.Header);
			bool footerEmpty = IsContainerEmpty(context, bandedList.Footer);
			bool detailsEmpty = AreBandsEmpty(context, bandedList.Details);
			bool groupsEmpty = AreGroupsEmpty(context, bandedList.Groups);
			if (headerEmpty && footerEmpty && detailsEmpty && groupsEmpty)
			{
				return DataElementOutputResults.NoContent;
			}
			return DataElementOutputResults.XmlElement;
		}

		/// <summary>
		/// A null or empty collection counts as empty. Only the first group's DataElementOutput is
		/// checked, and NoOutput there makes the whole collection empty. Subgroups are checked
		/// through recursion.
		/// </summary>
		private static bool AreGroupsEmpty(XmlExportContext context, IItemCollection<IBandedListGroup> groups)
		{
			if (groups == null || groups.Count == 0)
			{
				return true;
			}
			if (groups[0].DataElementOutput == DataElementOutput.NoOutput)
			{
				return true;
			}
			foreach (IBandedListGroup item in groups)
			{
				context.Cancel.ThrowIfCancellationRequested();
				// A group counts as empty only when its header, its footer, its details and its
				// subgroups are all empty; otherwise the loop stops at once with false.
				if (IsContainerEmpty(context, item.GroupHeader) && IsContainerEmpty(context, item.GroupFooter))
				{
					if (!AreBandsEmpty(context, item.Details))
					{
						return false;
					}
					if (AreGroupsEmpty(context, item.SubGroups))
					{
						continue;
					}
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// A null collection counts as empty, and so does an empty one, because the loop never
		/// runs.
		/// </summary>
		private static bool AreBandsEmpty(XmlExportContext context, IItemCollection<IBand> bands)
		{
			if (bands == null)
			{
				return true;
			}
			foreach (IBand item in bands)
			{
				context.Cancel.ThrowIfCancellationRequested();
				if (!IsContainerEmpty(context, item))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Emptiness is decided by asking the context for each child's hint, so it depends on the
		/// child renderers. Any hint other than the zero value marks the container as non-empty.
		/// </summary>
		private static bool IsContainerEmpty(XmlExportContext context, IReportItemContainer container)
		{
			if (container == null)
			{
				return true;
			}
			if (container.ReportItems == null)
			{
				return true;
			}
			foreach (IReportItem reportItem in container.ReportItems)
			{
				context.Cancel.ThrowIfCancellationRequested();
				if (context.GetRenderResultHint(reportItem) != 0)
				{
					return false;
				}
			}
			return true;
		}

		public override DataElementOutputResults Render(XmlExportContext context, IReportItem reportItem)
		{
			if (reportItem.DataElementOutput == DataElementOutput.NoOutput)
			{
				return DataElementOutputResults.NoContent;
			}
			IBandedList bandedList = reportItem as IBandedList;
			if (bandedList == null)
			{
				return DataElementOutputResults.NoContent;
			}
			DataElementOutputResults dataElementOutputResults = DataElementOutputResults.NoContent;
			// The wrapper element is written when the item itself asks for Output or the context's
			// RenderType is Output. Otherwise the band elements go straight into whatever element
			// is already open.
			bool writeElement = reportItem.DataElementOutput == DataElementOutput.Output || context.RenderType == DataElementOutput.Output;
			if (writeElement)
			{
				context.Writer.WriteStartElement(reportItem.DataElementName);
				dataElementOutputResults |= DataElementOutputResults.XmlElement;
			}
			// This call order fixes the element order in the output. Example: a list named
			// "Orders" yields "Orders_Header", then the Detail elements, then the groups, then
			// "Orders_Footer".
			dataElementOutputResults |= Write(context, bandedList.Header, reportItem.DataElementName + "_Header");
			dataElementOutputResults |= WriteDetails(context, bandedList.Details);
			dataElementOutputResults |= WriteGroups(context, bandedList.Groups);
			dataElementOutputResults |= Write(context, bandedList.Footer, reportItem.DataElementName + "_Footer");
			if (writeElement)
			{
				context.Writer.WriteEndElement();
			}
			return dataElementOutputResults;
		}

		private static DataElementOutputResults WriteGroups(XmlExportContext context, IItemCollection<IBandedListGroup> groups)
		{
			if (groups == null || groups.Count == 0)
			{
				return DataElementOutputResults.NoContent;
			}
			// This check keeps an empty collection element from being written when every group
			// would render nothing.
			if (AreGroupsEmpty(context, groups))
			{
				return DataElementOutputResults.NoContent;
			}
			DataElementOutputResults dataElementOutputResults = DataElementOutputResults.NoContent;
			// The collection element takes its name from the first group only.
			IBandedListGroup bandedListGroup = groups[0];
			context.Writer.WriteStartElement(bandedListGroup.DataCollectionName);
			foreach (IBandedListGroup item in groups)
			{
				context.Cancel.ThrowIfCancellationRequested();
				dataElementOutputResults |= WriteGroup(context, item, dataElementOutputResults);
			}
			context.Writer.WriteEndElement();
			// The flags gathered from the groups are passed on to the caller.
			return dataElementOutputResults;
		}

		/// <summary>
		/// A group with NoOutput writes nothing and adds NoContent. Otherwise its element holds its
		/// header, details, subgroups and footer, and WriteGroups recurses for each deeper level.
		/// </summary>
		private static DataElementOutputResults WriteGroup(XmlExportContext context, IBandedListGroup group, DataElementOutputResults dataElementOutputResults)
		{
			if (group.DataElementOutput == DataElementOutput.NoOutput)
			{
				return DataElementOutputResults.NoContent;
			}
			context.Writer.WriteStartElement(group.DataElementName);
			dataElementOutputResults |= Write(context, group.GroupHeader, group.DataElementName + "_Header");
			dataElementOutputResults |= WriteDetails(context, group.Details);
			dataElementOutputResults |= WriteGroups(context, group.SubGroups);
			dataElementOutputResults |= Write(context, group.GroupFooter, group.DataElementName + "_Footer");
			context.Writer.WriteEndElement();
			return dataElementOutputResults;
		}

		/// <summary>
		/// Each band becomes a "Detail" element, so several bands give sibling Detail elements.
		/// </summary>
		private static DataElementOutputResults WriteDetails(XmlExportContext context, IItemCollection<IBand> bands)
		{
			if (bands == null || bands.Count == 0)
			{
				return DataElementOutputResults.NoContent;
			}
			DataElementOutputResults dataElementOutputResults = DataElementOutputResults.NoContent;
			foreach (IBand item in bands)
			{
				context.Cancel.ThrowIfCancellationRequested();
				dataElementOutputResults |= Write(context, item, "Detail");
			}
			return dataElementOutputResults;
		}

		/// <summary>
		/// A null container or null item list writes nothing. Otherwise the named element is
		/// written even if its children render nothing, and the result is whatever RenderChildren
		/// reports.
		/// </summary>
		private static DataElementOutputResults Write(XmlExportContext context, IReportItemContainer container, string name)
		{
			if (container == null)
			{
				return DataElementOutputResults.NoContent;
			}
			if (container.ReportItems == null)
			{
				return DataElementOutputResults.NoContent;
			}
			context.Writer.WriteStartElement(name);
			DataElementOutputResults result = context.RenderChildren(container.ReportItems, true, true);
			context.Writer.WriteEndElement();
			return result;
		}
	}
}
