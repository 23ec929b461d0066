using System;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// The annotation layer of a page report's document model (written from its caller,
	/// ReportDocumentModel.AnnotationsDocument): Document is the layer the viewer's annotation views use, over the
	/// report's own pages.
	/// </summary>
	internal sealed class AnnotationsDocumentModel : IDisposable
	{
		public AnnotationsDocumentModel(BaseDocumentModelImpl report)
		{
			Document = new AnnotationsContainerDocument(report);
		}

		public DocumentModel Document { get; }

		public void Dispose()
		{
		}
	}
}
