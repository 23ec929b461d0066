/*
 * Declares contracts shared across the integration. They are a source of DTE project items, a
 * check whether a report document already has an open window, and the designer category constant.
 * A text provider exposes document data, text get and set, content type, an async wait and change
 * notification, with optional file name, save and dirty-marking interfaces.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EnvDTE;

namespace GrapeCity.ActiveReports.VisualStudio
{
    public interface IProjectItemsProvider
    {
        IEnumerable<ProjectItem> GetProjectItems();
    }
}

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration
{
    internal interface IReportWindowStateService
    {
        bool IsAlreadyOpen(string pszMkDocument);
    }

    internal static class Constants
    {
        public const string CodeBasedDesignerCategory = "ArSectionReport";
    }
    
    public interface ITextProvider : IDisposable
    {
	    event Action OnTextChanged;

	    IntPtr GetDocData();

	    void SetText(string content);

	    string GetText();
        string ContentType { get; }
        Task<bool> WaitDataAsync(IServiceProvider host);
    }

    public interface ITextProviderWithFileName
    {
        string FileName { get; }
    }

    public interface IFileTextProvider
    {
	    void Save();
    }

    public interface ITextProviderWithDirty
    {
        void SetDirty();
    }
}
