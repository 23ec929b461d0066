using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// A dictionary object containing information about a report's metadata .
	/// </summary>
	public interface IMetadataDictionary : IMetadataDictionaryEntry, IEnumerable<IMetadataDictionaryEntry>
	{
		/// <summary>
		/// Adds an entry to the dictionary
		/// </summary>
		/// <param name="entry">Entry to be added</param>
		void Add(IMetadataDictionaryEntry entry);

		/// <summary>
		/// Returns a dictionary entry with the specified id
		/// </summary>
		/// <param name="id">Id of the required entry</param>
		IMetadataDictionaryEntry this[string id] { get; }
	}

	/// <summary>
	/// A dictionary entry object containing information about a report's metadata
	/// </summary>
	public interface IMetadataDictionaryEntry : IMetadataEntry
	{
		/// <summary>
		/// Report Item containing this meatadata entry
		/// </summary>
		IReportItem ReportItem { get; }
		/// <summary>
		/// LayoutArea containing this meatadata entry
		/// </summary>
		GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea LayoutArea { get; set; }
		/// <summary>
		/// Contents of the entry.
		/// </summary>
		new object Contents { get; }
		/// <summary>
		/// Name of the entry.
		/// </summary>
		new string Name { get; }
		/// <summary>
		/// ID of the entry.
		/// </summary>
		new string ID { get; }
	}

	/// <summary>
	/// A dictionary entry type
	/// </summary>
	public enum MetadataType
	{
		/// <summary>
		/// Contains nothing
		/// </summary>
		None = 0,

		/// <summary>
		/// Contains text
		/// </summary>
		MetaText = 1,

		/// <summary>
		/// Contains binary data
		/// </summary>
		MetaBlob = 2
	}

	/// <summary>
	/// Common part of metadata dictionaty entries
	/// </summary>
	public interface IMetadataEntry
	{
		/// <summary>
		/// Name of the catalog entry, if applicable.
		/// </summary>
		string Name { get; }
		/// <summary>
		/// ID of the catalog entry, if applicable.
		/// </summary>
		string ID { get; }
		/// <summary>
		/// contents of the catalog entry.
		/// </summary>
		object Contents { get; }
		/// <summary>
		/// Type of the catalog entry.
		/// </summary>
		MetadataType ContentType { get; }
	}
}
