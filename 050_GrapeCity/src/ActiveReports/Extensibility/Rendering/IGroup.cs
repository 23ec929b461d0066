/*
 * Group data for rendering and a document map item: name, data collection and element names, data
 * element output, page break location, end section, hidden flag, label value and custom
 * properties.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	public interface IGroup : IDocumentMapItem
	{
		string Name { get; }

		string DataCollectionName { get; }

		string DataElementName { get; }

		DataElementOutput DataElementOutput { get; }

		PageBreakLocation PageBreak { get; }

		EndSection EndSection { get; }

		bool Hidden { get; }

		object LabelValue { get; }

		string Custom { get; }

		CustomPropertyCollection CustomProperties { get; }
	}
}
