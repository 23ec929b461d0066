/*
 * Holds a settable document and a wait-message flag, and handles errors through IErrorHandler.
 */
using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Model
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IDocumentConsumer : IErrorHandler
	{
		DocumentModel Document { get; set; }
		bool ShowWaitMessage { get; set; }
	}
}
