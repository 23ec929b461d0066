using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	/// <summary>
	/// Writes a table as XML: the table element holds its header and footer rows' items, then the groups' collection
	/// (a group element per instance, nested the same way) or the details' collection with one element per detail, the
	/// rows' items in each (the layout DataMemberBuilder gives the other data exports).
	/// </summary>
	internal sealed class TableXmlRenderer : ReportItemRendererBase
	{
		public static readonly TableXmlRenderer Instance = new TableXmlRenderer();

		public override DataElementOutputResults Render(XmlExportContext context, IReportItem reportItem)
		{
			var table = (ITable)reportItem;
			if (table.DataElementOutput == DataElementOutput.NoOutput)
				return DataElementOutputResults.NoContent;
			context.Writer.WriteStartElement(table.DataElementName);
			RenderRows(context, table.Header);
			RenderRows(context, table.Footer);
			if (table.TableGroups != null && table.TableGroups.Any())
				RenderGroups(context, table.TableGroups);
			else
				RenderDetails(context, table.Details, table.DetailDataCollectionName, table.DetailDataElementName, table.DetailDataElementOutput);
			context.Writer.WriteEndElement();
			return DataElementOutputResults.XmlElement;
		}

		private static void RenderGroups(XmlExportContext context, IItemCollection<ITableGroup> groups)
		{
			context.Writer.WriteStartElement(groups.First().DataCollectionName);
			foreach (var group in groups)
			{
				context.Cancel.ThrowIfCancellationRequested();
				context.Writer.WriteStartElement(group.DataElementName);
				RenderRows(context, group.Header);
				RenderRows(context, group.Footer);
				if (group.SubGroups != null && group.SubGroups.Any())
					RenderGroups(context, group.SubGroups);
				else
					RenderDetails(context, group.Details, group.DetailDataCollectionName, group.DetailDataElementName, group.DetailDataElementOutput);
				context.Writer.WriteEndElement();
			}
			context.Writer.WriteEndElement();
		}

		private static void RenderDetails(XmlExportContext context, IItemCollection<ITableDetail> details, string collectionName, string elementName, DataElementOutput output)
		{
			if (details == null || output == DataElementOutput.NoOutput)
				return;
			context.Writer.WriteStartElement(collectionName);
			foreach (var detail in details)
			{
				context.Cancel.ThrowIfCancellationRequested();
				context.Writer.WriteStartElement(elementName);
				RenderRows(context, detail.Rows);
				context.Writer.WriteEndElement();
			}
			context.Writer.WriteEndElement();
		}

		private static void RenderRows(XmlExportContext context, IEnumerable<ITableRow> rows)
		{
			if (rows == null)
				return;
			context.RenderChildren(rows.SelectMany(row => row.Cells).SelectMany(cell => ((IReportItemContainer)cell).ReportItems).ToList(), true, true);
		}
	}
}
