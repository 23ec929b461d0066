/*
 * Wraps an EnvDTE project behind the IProjectAdapter interface by passing name, path, kind,
 * language, web-application and namespace queries through to the DTE object or helper classes.
 * Most members first assert that they run on the UI thread, because DTE objects must be used
 * there. `CurrentProject` and `HasCodeModel` skip that check. Project items are wrapped one by one
 * as they are enumerated.
 */
using System;
using EnvDTE;
using System.Collections.Generic;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Converter.UpdateDependencies;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.Adapters;

internal class DteProjectAdapter : IProjectAdapter
{
    private readonly Project _project;

    public DteProjectAdapter(Project project)
    {
        _project = project;
    }

    public object CurrentProject => _project;
    public string Name { get { ThreadHelper.ThrowIfNotOnUIThread(); return _project.Name; } }
    public string FullName { get { ThreadHelper.ThrowIfNotOnUIThread(); return _project.FullName; } }
    public string FileName { get { ThreadHelper.ThrowIfNotOnUIThread(); return _project.FileName; } }
    public string Kind { get { ThreadHelper.ThrowIfNotOnUIThread(); return _project.Kind; } }

    public string GetLanguage()
    {
        ThreadHelper.ThrowIfNotOnUIThread();
        return ProjectHelper.GetProjectLanguage(_project);
    }

    public bool IsWebApplication
    {
        get
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            return WebProjectHelper.IsWebApplicationProject(_project);
        }
    }
    /// <summary>
    /// Unlike the neighbouring members, this has no UI-thread assertion, and it yields false when
    /// the wrapped project is null.
    /// </summary>
    public bool HasCodeModel => _project?.CodeModel != null;

    public string DefaultNamespace
    {
        get
        {
            try
            {
                // The thread assertion sits inside the try, so on a background thread the
                // exception is swallowed and "Default" is returned instead of throwing.
                ThreadHelper.ThrowIfNotOnUIThread();
                // A value that is missing, not a string, or empty falls through to "Default".
                if (_project?.Properties?.Item("DefaultNamespace")?.Value is string ns && !string.IsNullOrEmpty(ns))
                    return ns;
            }
            catch
            {
                // DTE property read failed — fall through to default namespace.
            }
            return "Default";
        }
    }

    /// <summary>
    /// Only top-level items are wrapped; nested items are not walked here.
    /// </summary>
    public IEnumerable<IProjectItemAdapter> GetItems()
    {
        // Because this is an iterator, the thread check and the null check run on the first
        // MoveNext and not when GetItems is called, so enumerate on the UI thread.
        ThreadHelper.ThrowIfNotOnUIThread();
        if (_project.ProjectItems == null) yield break;
        foreach (ProjectItem item in _project.ProjectItems)
        {
            yield return new DteProjectItemAdapter(item);
        }
    }
}
