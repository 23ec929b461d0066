using System.Linq;
using GrapeCity.ActiveReports.Export.Text.Page;
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	/// <summary>
	/// Writes an item as XML from the data tree DataMemberBuilder gives the other data exports: an object or a
	/// collection is an element (an unnamed object writes its members into its parent), a field an attribute.
	/// The base of the renderers of tablixes, lists, maps, custom items and fixed pages.
	/// </summary>
	internal abstract class DataMemberXmlRenderer : ReportItemRendererBase
	{
		public override DataElementOutputResults Render(XmlExportContext context, IReportItem reportItem)
		{
			var result = DataElementOutputResults.NoContent;
			foreach (var member in DataMemberBuilder.GetReportItemData(reportItem))
				result |= Write(context, member);
			return result;
		}

		private static DataElementOutputResults Write(XmlExportContext context, DataMember member)
		{
			context.Cancel.ThrowIfCancellationRequested();
			if (member.Type == DataType.Field)
			{
				if (member.Value == null)
					return DataElementOutputResults.NoContent;
				context.Writer.WriteAttributeString(XmlNameEncoder.XmlEncode(member.Name), context.ToXmlString(member.Value));
				return DataElementOutputResults.XmlAttribute;
			}
			var named = !string.IsNullOrEmpty(member.Name);
			if (named)
				context.Writer.WriteStartElement(XmlNameEncoder.XmlEncode(member.Name));
			// Attributes go before the child elements.
			var children = member.Children.ToList();
			foreach (var child in children.Where(c => c.Type == DataType.Field))
				Write(context, child);
			foreach (var child in children.Where(c => c.Type != DataType.Field))
				Write(context, child);
			if (named)
				context.Writer.WriteEndElement();
			return DataElementOutputResults.XmlElement;
		}
	}
}
