/*
 * Metadata entry that ties a bookmark to a layout area. Name returns ID, and ReportItem is read
 * through the current LayoutArea on every access.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Layout;
using System.Collections.Concurrent;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class BookmarkEntry : IMetadataDictionaryEntry
	{
		#region Construction
		public BookmarkEntry(ILayoutArea layoutArea, string id, string contents)
		{
			LayoutArea = layoutArea;
			ID = id;
			Contents = contents;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Follows LayoutArea on each call, so assigning a new area changes this result too.
		/// </summary>
		public IReportItem ReportItem { get => LayoutArea.ReportItem; }

		public ILayoutArea LayoutArea { get; set; }
		public object Contents { get; private set; }
		/// <summary>
		/// Always reports text content.
		/// </summary>
		public MetadataType ContentType { get => MetadataType.MetaText; }
		public string ID { get; private set; }
		public string Name { get => ID; }
		#endregion
	}
}
