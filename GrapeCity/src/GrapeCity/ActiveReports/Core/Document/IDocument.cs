using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Core.Document
{
	/// <summary>
	/// Interface for a document object that contains pages.
	/// </summary>
	/// <typeparam name="T">Pages type.</typeparam>
	public interface IDocument<out T> : IDisposable where T : Page, new()
	{
		/// <summary>
		/// Gets or sets the name of the document.
		/// </summary>
		/// <value>The name of the document.</value>
		string Name { get; set; }
		/// <summary>
		/// Gets or sets printer settings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods", MessageId = "GrapeCity.ActiveReports.Core.Document.IDocument`1.PrinterSettings", Justification = "Written to the serialized file")]
		[Browsable(false)]
		[DataMember]
		byte[] PrinterSettings { get; set; }
		/// <summary>
		/// Gets the user preferences settings for the document.
		/// </summary>
		/// <value>The user preferences.</value>
		[XmlIgnore]
		UserPreferences UserPreferences { get; }
		/// <summary>
		/// Occurs when document state is changed.
		/// </summary>
		event StateChangedHandler StateChanged;
		/// <summary>
		/// Gets or sets CacheToDisk location.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		string CacheToDiskLocation { get; set; }
		/// <summary>
		/// Determines if cache to disk is enabled.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		bool CacheToDiskEnabled { get; }
		/// <summary>
		/// Gets or sets the password of a document.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		string Password { get; set; }
		/// <summary>
		/// Determines whether document is ready to be saved.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		bool InProgress { get; set; }
		/// <summary>
		/// Gets the collection of document pages.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		IPagesCollection<T> Pages { get; } 
		/// <summary>
		/// Saves the document as RDF stream.
		/// </summary>
		/// <param name="stream">An output stream.</param>
		/// <param name="fmt">The output format.</param>
		void Save(Stream stream, RdfFormat fmt);
		/// <summary>
		/// Saves the document as of stream.
		/// </summary>
		/// <param name="stream">The output stream.</param>
		/// <param name="fmt">The output format.</param>
		/// <param name="options">The save options.</param>
		void Save(Stream stream, RdfFormat fmt, SaveOptions options);
		/// <summary>
		/// Creates a page.
		/// </summary>
		/// <returns>A page of <c>T</c> type.</returns>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		T CreatePage();
		/// <summary>
		/// Gets document version.
		/// </summary>
		/// <value>The document version.</value>
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Prototype behavior")]
		short DocumentVersion { get; }
	}
}
