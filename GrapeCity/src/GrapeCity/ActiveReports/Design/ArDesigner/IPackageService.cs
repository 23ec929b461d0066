using System.Collections.Generic;
using System.Configuration;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.ArDesigner
{
  /// <exclude/>
  [System.Runtime.InteropServices.ComImport]
  [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [System.Runtime.InteropServices.Guid("2BF36FB6-DF2F-402E-81F5-345DDC8AC88F")]
  public interface IPackageService : ICodeDomPackageService
  {
    /// <summary>
    /// Adds the host.
    /// </summary>
    /// <param name="host">The host.</param>
    void AddHost(IDesignerHost host);

    /// <summary>
    /// Removes the host.
    /// </summary>
    /// <param name="host">The host.</param>
    void RemoveHost(IDesignerHost host);

    /// <summary>
    /// Updates all command UI elements in the host.
    /// </summary>
    /// <param name="immediateUpdate">if set to <c>true</c> [immediate update].</param>
    void UpdateCommandUI(bool immediateUpdate);

    /// <summary>
    /// Gets the version.
    /// </summary>
    /// <value>The version.</value>
    string Version { get; }

    /// <summary>
    /// Outputs the window.
    /// </summary>
    /// <param name="errors">The errors.</param>
    void OutputWindow(ArrayList errors);

    /// <summary>
    /// Gets the theme manager.
    /// </summary>
    /// <value>The theme manager.</value>
    IThemeManager ThemeManager { get; }

    /// <summary>
    /// Allows designers to filter the root component when components are being copied or duplicated.
    /// </summary>
    /// <param name="allComponents">The components being copied or duplicated.</param>
    /// <param name="isFPL">True if this is a FixedPage subreport; false if this is a PageReport.</param>
    /// <returns>The set of components it is OK to select (top-level in child designer's component hierarchy).</returns>
    IComponent[] FilterSelectableComponents(IEnumerable<IComponent> allComponents, bool isFPL);

    void ReloadActiveDocument();
    List<DataBindingWizard.ViewModels.ReferenceInfo> FindReferencedAssemblies();
    IList<string> GetClasses(string assemblyPath);
    IList<string> GetClassProperties(string assemblyPath, string fullClassName);
    IList<ConnectionStringSettings> GetConnectionStringSettings();

    void RegisterDataProvider(object project, string name, string displayName, string type);
  }
}
