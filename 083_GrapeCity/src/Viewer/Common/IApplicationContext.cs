/*
 * Supplies what a viewer shares: report creation by document format, renderer creation for a
 * document with an optional device kind, a service container, and a SynchronizationContext.
 */
using System.ComponentModel;
using System.Threading;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IApplicationContext
	{
		ReportModelBase CreateReport(DocumentFormat format);
		IDocumentRenderer CreateRenderer(DocumentModel document);
		IDocumentRenderer CreateRenderer(DocumentModel document, DeviceKind device);
		IServiceContainer ServiceContainer { get; }
		SynchronizationContext Context { get; }
	}
}
