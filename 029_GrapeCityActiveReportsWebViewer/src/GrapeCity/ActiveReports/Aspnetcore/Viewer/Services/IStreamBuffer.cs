using System.IO;

namespace GrapeCity.ActiveReports.Aspnetcore.Viewer.Services
{
	/// <summary>
	/// Provides a buffer to save resource in the isolated storage.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public interface IStreamBuffer
	{
		/// <summary>
		/// Opens a Read <see cref="T:System.IO.Stream"/> on the specified buffer.
		/// </summary>
		/// <param name="name">Resource name</param>
		/// <returns>A read-only Stream object on the specified buffer.</returns>
		Stream OpenRead(string name);


		/// <summary>
		/// Opens a Write <see cref="T:System.IO.Stream"/> on the specified buffer.
		/// </summary>
		/// <param name="name">Resource name</param>
		/// <returns>A writable Stream object on the specified buffer.</returns>
		Stream OpenWrite(string name);
	}
}
