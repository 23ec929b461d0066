using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Properties;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using Action = System.Action;

namespace GrapeCity.ActiveReports.Design.ArDesigner
{
  /// <exclude/>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface ICodeDomPackageService
  {
    void AddReference(IDesignerHost host, Type type);
    bool IsWebProject(IDesignerHost host);
    void BuildProject();

    // Return the folder where the Web.Config is located
    string GetBinPath(IDesignerHost host);

    /// <summary>
    /// Executes action in the system aware DPI scope.
    /// This is required to load vs projects for extend data processing.
    /// E.g., the SolutionLoader.LoadSolution and DbProviderFactories.GetFactoryClasses
    /// sets the MCBP_ENABLE_PER_MONITOR_DPI state variable that leads WPF and WinForms renderers to wrong behaviors.
    /// </summary>
    /// <param name="action">Action to execute out of context isolated from DPI dependent states. </param>
    void RunInSystemAwareDpiScope(Action action);
  }
}
