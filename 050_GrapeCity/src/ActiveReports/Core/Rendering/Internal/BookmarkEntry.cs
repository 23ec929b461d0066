using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// A metadata entry for one bookmark; ID, Name and Contents all hold the bookmark text.
	/// </summary>
	internal sealed class BookmarkEntry : IMetadataDictionaryEntry
	{
		public BookmarkEntry(ILayoutArea area, string id, string bookmark)
		{
			this.LayoutArea = area;
			this.ID = id;
			this.Contents = bookmark;
		}

		#region Implementation of IMetadataEntry

		/// <summary>
		/// Gets the <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem"/> instance that corresponds to the metadata found in this entry.
		/// </summary>
		public IReportItem ReportItem
		{
			// Throws when the entry was created without a layout area.
			get { return this.LayoutArea.ReportItem; }
		}

		/// <summary>
		/// Gets the layout area that this metadata item is associated with.
		/// </summary>
		public ILayoutArea LayoutArea { get; set; }

		/// <summary>
		/// Gets the metadata contents. Note that the metadata can take a number of forms (it is either a name/value pair, or another metadata dictionary or list)
		/// </summary>
		public object Contents { get; private set; }

		/// <summary>
		/// Gets the <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.Components.MetadataType"/> for this node. You can use this value to determine if this is a 3rd-party extended metadata node.
		/// </summary>
		public MetadataType ContentType
		{
			// Bookmark entries always report MetaText, whatever their contents.
			get { return MetadataType.MetaText; }
		}

		#endregion

		#region Implementation of IMetadataDictionaryEntry

		/// <summary>
		/// Gets the identifier for this node, or <see langword="null"/> if this item has no specified identifier. Note that this might be used to display the name of run-time generic metadata items—e.g., datapoints in a chart.
		/// </summary>
		public string ID { get; private set; }

		/// <summary>
		/// Returns the ID (or <see langword="null "/> if there is no ID).
		/// </summary>
		public string Name
		{
			get
			{
				// Name is an alias for ID, so bookmark lookups by name match the registered ID.
				return this.ID;
			}
		}

		#endregion Implementation of IMetadataDictionaryEntry
	}
}
