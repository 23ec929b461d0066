/*
 * Hands out a preset component provider only after Roslyn is ready. It first waits for Visual
 * Studio's "intellisense" operation stage and then requests compilations for the projects that
 * contain the report file, plus their direct project references. If no project contains the file,
 * every project is compiled. Cancellation is rethrown during the work, while other failures in
 * either step are swallowed so the provider is still returned.
 */
using GrapeCity.ActiveReports.RoslynSerializer.Common;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.LanguageServices;
using Microsoft.VisualStudio.OperationProgress;
using Microsoft.VisualStudio.Shell;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration
{
  internal sealed class VsComponentProviderFactory : IComponentProviderFactory
  {
    /// <summary>
    /// Returned unchanged. The factory only delays its delivery.
    /// </summary>
    private readonly IComponentProvider _provider;

    private readonly string _filePath;

    public VsComponentProviderFactory(IComponentProvider provider, string filePath)
    {
      _provider = provider;
      _filePath = filePath;
    }

    public async Task<IComponentProvider> GetProvider(CancellationToken cancellationToken)
    {
      await EnsureRoslynLoadedAsync(cancellationToken);

      // Cancellation after the wait returns the provider without warming up, instead of throwing.
      if (cancellationToken.IsCancellationRequested)
        return _provider;

      // Warm up: trigger compilation and symbol resolution for the project.
      // If possible, prefer the project for the requested file path to avoid compiling unrelated projects.
      await WarmUpCompilationAsync(_filePath, cancellationToken);

      return _provider;
    }

    private static async Task EnsureRoslynLoadedAsync(CancellationToken cancellationToken)
    {
      try
      {
        // A missing progress service skips the wait entirely.
        var progressService = await AsyncServiceProvider.GlobalProvider.GetServiceAsync(typeof(SVsOperationProgress)) as IVsOperationProgressStatusService;
        if (progressService == null)
          return;

        var intellisenseStage = progressService.GetStageStatus("intellisense");
        await intellisenseStage.WaitForCompletionAsync();
      }
      catch (OperationCanceledException)
      {
        // Cancellation propagates to the caller, while any other failure is ignored so the load
        // can continue.
        throw;
      }
      catch (Exception)
      {
      }
    }

    private static async Task WarmUpCompilationAsync(string filePath, CancellationToken cancellationToken)
    {
      try
      {
        var componentModel = await AsyncServiceProvider.GlobalProvider.GetServiceAsync(typeof(SComponentModel)) as IComponentModel;
        var workspace = componentModel?.GetService<VisualStudioWorkspace>();
        if (workspace == null)
          return;

        var solution = workspace.CurrentSolution;

        var targetPath = Path.GetFullPath(filePath);

        // Documents are matched by normalized full path, ignoring case. Documents with no path are
        // skipped.
        var projectsForFile = solution.Projects
          .Where(p => p.Documents.Any(d => !string.IsNullOrEmpty(d.FilePath) && string.Equals(Path.GetFullPath(d.FilePath!), targetPath, StringComparison.OrdinalIgnoreCase)))
          .ToList();

        // If no project contains the file, every project in the solution is compiled.
        var projectsToWarm = projectsForFile.Count > 0 ? projectsForFile : solution.Projects.ToList();

        foreach (var project in projectsToWarm)
        {
          cancellationToken.ThrowIfCancellationRequested();

          // The compilation result is unused. The call is made only to have Roslyn build the
          // project.
          var compilation = await project.GetCompilationAsync(cancellationToken);

          // If compilation is available, touching symbols would require an INamedTypeSymbol,
          // which we don't have for the concrete type. We can still warm compilation and
          // project references which triggers loading of referenced assemblies and symbols.
          foreach (var projRef in project.ProjectReferences)
          {
            cancellationToken.ThrowIfCancellationRequested();
            var referencedProject = solution.GetProject(projRef.ProjectId);
            if (referencedProject != null)
            {
              // Only direct references are compiled. A project referenced by several warmed
              // projects is requested once per referencing project.
              await referencedProject.GetCompilationAsync(cancellationToken);
            }
          }
        }
      }
      catch (OperationCanceledException)
      {
        throw;
      }
      catch (Exception)
      {
        // ignore errors while warming up compilation
      }
    }
  }
}
