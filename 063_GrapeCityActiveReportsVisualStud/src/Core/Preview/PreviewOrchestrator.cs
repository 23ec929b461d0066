/*
 * Produces report preview data for the active document. It saves and builds the project, locates a
 * preview generator executable under the extension directory, runs it against the built assembly
 * and report class, and wraps the returned stream and printer settings. A build failure, a missing
 * output assembly, a rendering failure or an empty result each surface as a
 * PreviewServiceException.
 */
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.Design.ArDesigner;
using Microsoft.Extensions.Logging;
using System.IO;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Preview
{
    public sealed class PreviewOrchestrator
    {
        private readonly IBuildService _build;
        private readonly ILogger<PreviewOrchestrator> _logger;

        public PreviewOrchestrator(
            IBuildService build,
            ILogger<PreviewOrchestrator> logger)
        {
            _build = build;
            _logger = logger;
        }

        public PreviewResult GetPreview(IActiveDocumentContext context, string extensionDirectory)
        {
            // Saving comes before building so the build works on the saved files.
            _build.SaveAll();

            if (!_build.BuildActiveProject())
                throw PreviewServiceException.ReportCompilationFailed();

            var generatorPath = ResolveGeneratorPath(extensionDirectory, context.IsNetCoreTarget);

            // A missing generator is only logged; the method still goes on to the output-assembly
            // check and the generator run.
            if (!File.Exists(generatorPath))
            {
                _logger.LogError(
                    "Preview generator executable not found at: {Path}",
                    generatorPath);
            }

            if (!File.Exists(context.OutputAssemblyPath))
                throw PreviewServiceException.ReportCompilationFailed();

            var result = PreviewProject.RunAndGetRdf(
                generatorPath,
                context.OutputAssemblyPath,
                context.FullClassName);

            // Any result type other than RenderingFailed or NoResult is treated as success.
            switch (result.Type)
            {
                case PreviewProject.ResultType.RenderingFailed:
                    throw PreviewServiceException.RenderingFailed(
                        result.ErrorMessage,
                        context.IsNetCoreTarget);

                case PreviewProject.ResultType.NoResult:
                    throw PreviewServiceException.NoRdfDataGenerated();

                default:
                    var preview = new PreviewResult(
                        result.Stream,
                        result.PrinterSettings);

                    return preview;
            }
        }

        private static string ResolveGeneratorPath(
            string extensionDirectory,
            bool isNetCore)
        {
            // For a .NET Core target this yields
            // extensionDirectory/PreviewGenerators/PreviewGeneratorCore/PreviewGeneratorCore.exe;
            // otherwise both names lack the Core suffix.
            var suffix = isNetCore ? "Core" : string.Empty;

            return Path.Combine(
                extensionDirectory,
                "PreviewGenerators",
                "PreviewGenerator" + suffix,
                "PreviewGenerator" + suffix + ".exe");
        }
    }
}
