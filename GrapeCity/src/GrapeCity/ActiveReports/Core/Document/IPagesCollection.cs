using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Core.Document
{
	/// <summary>
	/// Interface that provides with ability to add, remove and access
	/// pages of the document.
	/// </summary>
	/// <typeparam name="T">Page type.</typeparam>
	public interface IPagesCollection<out T> : IList, IDisposable, ICloneable where T : Page, new()
	{
		/// <summary>
		/// Gets the fonts collection.
		/// </summary>
		FontsCollection Fonts { get; }

		/// <summary>
		/// Gets the reference to the owner document.
		/// </summary>
		IDocument<T> Document { get; }

		/// <summary>
		/// Fires when the item is fetched for reading.
		/// </summary>
		event EventHandler FetchItem;

		/// <summary>
		/// Gets the page in the collection by identifier.
		/// </summary>
		/// <param name="pageIdentifier">The page identifier.</param>
		/// <returns>The page associated with given identifier.</returns>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		T GetPageByIdentifier(Guid pageIdentifier);

		/// <summary>
		/// Retrieves the page identifier by its index.
		/// </summary>
		/// <param name="pageIndex">The page index.</param>
		/// <returns>Page identifier.</returns>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		Guid GetIdentifierByIndexInternal(int pageIndex);

		/// <summary>
		/// Fires when pages are added to/removed from the collection.
		/// </summary>
		event ChangedEventHandler Changed;
	}
}
