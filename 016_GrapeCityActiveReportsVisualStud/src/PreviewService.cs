/*
 * Produces a report preview for whatever document is currently active in Visual Studio. The
 * constructor builds one PreviewOrchestrator over a DTE-based build service and a logger that
 * discards output. Each GetPreview call wraps the active project item and passes it, together with
 * an output folder, to that orchestrator.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration;
using GrapeCity.ActiveReports.VisualStudio.Core.Preview;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.VisualStudio.OLE.Interop;

namespace GrapeCity.ActiveReports.VisualStudio
{
	internal sealed class PreviewService : IPreviewService
	{
		private readonly EnvDTE._DTE _dte;

		private readonly PreviewOrchestrator _orchestrator;

		public PreviewService(EnvDTE._DTE dte, IOleCommandTarget cmdTarget)
		{
			_dte = dte;
			DteBuildService buildService = new DteBuildService(dte, cmdTarget);
			_orchestrator = new PreviewOrchestrator(buildService, NullLogger<PreviewOrchestrator>.Instance);
		}

		public PreviewResult GetPreview(PreviewContext context)
		{
			// A null at any link, whether DTE, ActiveDocument or ProjectItem, ends in
			// InvalidOperationException.
			EnvDTE.ProjectItem projectItem = ((EnvDTE.DTE)_dte)?.ActiveDocument?.ProjectItem;
			if (projectItem == null)
			{
				throw new InvalidOperationException("No active document.");
			}
			DteActiveDocumentContext activeDocument = new DteActiveDocumentContext(projectItem);
			// The output folder is the directory holding the loaded SectionReport assembly.
			string outputDirectory = Path.GetDirectoryName(typeof(SectionReport).Assembly.Location);
			return _orchestrator.GetPreview(activeDocument, outputDirectory);
		}
	}
}
