/*
 * A factory creates a document renderer for a context and document, optionally targeting a device
 * kind. The renderer then turns a page index into a PageView.
 */
using System.ComponentModel;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IDocumentRendererFactory
	{
		IDocumentRenderer Create(IApplicationContext context, DocumentModel document);
		IDocumentRenderer Create(IApplicationContext context, DocumentModel document, DeviceKind device);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IDocumentRenderer
	{
		PageView RenderPage(int index);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IRasteredPageView
	{
		Point Resolution { get; }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IRasteredRenderer : IDocumentRenderer
	{
		/// <summary>
		/// Rastered renderers add an overload that takes a screen DPI factor, and their page views
		/// report a resolution as a Point.
		/// </summary>
		PageView RenderPage(int index, double screenDpiFactor);
	}
}
