using System;

namespace GrapeCity.ActiveReports.Aspnetcore.Viewer
{
	/// <summary>
	/// See the download view.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public interface IHeaders
	{
		/// <summary>
		/// Gets or sets an element of the dictionary.
		/// </summary>
		/// <param name="key">Key.</param>
		string this[string key] { get; set; }

		/// <summary>
		/// Adds an element with the specified key and value into the <see cref="IHeaders" />.
		/// </summary>
		/// <param name="contentDisposition">Content disposition.</param>
		/// <param name="strings">Disposition</param>
		/// <exception cref="T:System.ArgumentException">An element with the same key already exists in the <see cref="System.Collections.IDictionary" />.</exception>
		void Add(string contentDisposition, string[] strings);
	}
}
