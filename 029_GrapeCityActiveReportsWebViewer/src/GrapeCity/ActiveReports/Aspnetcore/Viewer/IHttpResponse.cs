using System.IO;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Aspnetcore.Viewer
{
	/// <summary>
	/// Defines the interface that provides the response of the request.
	/// Comparable with Microsoft.AspNetCore.Http.HttpResponse.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public interface IHttpResponse
	{
		/// <summary>
		/// Gets or sets the HTTP response status code.
		/// </summary>
		/// <returns>
		/// The HTTP response status code.
		///</returns>
		int StatusCode { get; set; }

		/// <summary>
		/// Gets or sets the Content-Type header for the response.
		/// </summary>
		/// <returns>
		/// The Content-Type header for the response.
		///</returns>
		string ContentType { get; set; }


		/// <summary>
		/// Gets the response body <see cref="T:System.IO.Stream" />.
		/// </summary>
		/// <returns>
		/// The response body <see cref="T:System.IO.Stream" />.
		///</returns>
		Stream Body { get; }

		/// <summary>
		/// Writes the specified string to the <see cref="IHttpResponse"/>.
		/// </summary>
		/// <returns>The task object representing the asynchronous operation.</returns>
		Task WriteAsync(string serializeObject);
		
		/// <summary>
		/// Gets or sets the Content Headers.
		/// </summary>
		/// <returns>
		/// The Content Headers.
		///</returns>
		IHeaders Headers { get; }
	}
}
