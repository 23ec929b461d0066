/*
 * Answers questions about the active report document through the EnvDTE project item: its file
 * path, whether its project targets .NET Core, the full path of the built assembly, and the name
 * of the class it declares. Every property must be read on the UI thread.
 */
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using Microsoft.VisualStudio.Shell;
using System.IO;

using ProjectHelper_ = GrapeCity.ActiveReports.VisualStudio.ProjectHelper;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration
{
  /// <summary>
  /// Provides VS-specific designer file information using EnvDTE API.
  /// </summary>
  internal sealed class DteActiveDocumentContext : IActiveDocumentContext
  {
    // Contains active document
    private readonly ProjectItem _projectItem;

    public DteActiveDocumentContext(ProjectItem projectItem)
    {
      _projectItem = projectItem;
    }

    public string FilePath
    {
      get
      {
        ThreadHelper.ThrowIfNotOnUIThread(nameof(FilePath));
        return _projectItem.FileNames[0];
      }
    }

    public bool IsNetCoreTarget
    {
      get
      {
        ThreadHelper.ThrowIfNotOnUIThread(nameof(IsNetCoreTarget));
        return ProjectHelper_.IsNetcoreApp(_projectItem.ContainingProject);
      }
    }

    public string OutputAssemblyPath
    {
      get
      {
        ThreadHelper.ThrowIfNotOnUIThread(nameof(OutputAssemblyPath));

        var project = _projectItem.ContainingProject;
        // The null-forgiving operator hides a missing OutputPath or configuration. In that case
        // Path.Combine receives null.
        var outputPath = project?.ConfigurationManager?.ActiveConfiguration?.Properties?.Item("OutputPath")?.Value?.ToString()!;
        var projectFullPath = project!.FullName;

        // assuming that project full path is absolute
        var projectDirectory = Path.GetDirectoryName(projectFullPath);
        // For example, a project directory "proj" with OutputPath "bin\Debug\" resolves to the
        // absolute "proj\bin\Debug\". GetFullPath also collapses ".." segments.
        var fullOutputPath = Path.GetFullPath(Path.Combine(projectDirectory, outputPath));

        // OutputPath doesn't include fullOutputFileName, which contains actual output file name including extension
        var fullOutputFileName = project.Properties.Item("OutputFileName")?.Value?.ToString()!;
        // With OutputFileName "App.dll", the result is that folder joined with "App.dll".
        return Path.Combine(fullOutputPath, fullOutputFileName);
      }
    }

    public string? FullClassName
    {
      get
      {
        ThreadHelper.ThrowIfNotOnUIThread(nameof(FullClassName));

        var fileCodeModel = _projectItem.FileCodeModel;

        if (fileCodeModel == null)
        {
          return null;
        }

        // The first class found wins. Inside a namespace, the result joins the namespace's full
        // name and the class name. A top-level class uses its own FullName. The result is null
        // when there is no code model or no class.
        foreach (CodeElement element in fileCodeModel.CodeElements)
        {
          if (element is CodeNamespace namespaceElement)
          {
            foreach (CodeElement nmsMember in namespaceElement.Members)
            {
              if (nmsMember is CodeClass classElement)
              {
                return $"{namespaceElement.FullName}.{classElement.Name}";
              }
            }
          }
          else if (element is CodeClass classElement)
          {
            return classElement.FullName;
          }
        }

        return null;
      }
    }
  }
}
