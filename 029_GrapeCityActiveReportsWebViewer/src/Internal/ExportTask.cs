/*
 * Exports a rendered document once the task that produces it has finished. RunAfter chains a
 * continuation that runs only when the document task ran to completion. The continuation hands the
 * document to the rendering service, which writes the export into the stream buffer entry named by
 * the export id.
 */
using System;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;
using GrapeCity.ActiveReports.Web.Viewer.Services;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal class ExportTask : RenderTask
	{
		private readonly IRenderingService renderingService;
		private readonly Id<RenderTask> exportId;

		public ExportTask(Id<DocumentTask> documentId, IStreamBuffer streamBuffer, ExportSettings exportSettings, IRenderingService renderingService, Id<RenderTask> exportId) : base(documentId, streamBuffer, exportSettings, false)
		{
			this.renderingService = renderingService;
			this.exportId = exportId;
		}
		public override Exception RunAfter(Task<object> documentTask)
		{
			Task = documentTask.ContinueWith(t =>
					renderingService.Export(documentTask.Result, StreamBuffer.OpenWrite(exportId.ToString()), ExportSettings, CancellationToken.Token),
				CancellationToken.Token,
				TaskContinuationOptions.OnlyOnRanToCompletion,
				TaskScheduler.Current);

			// A faulted or cancelled document task leaves the continuation cancelled instead of
			// running it.
			return null;
		}
	}
}
