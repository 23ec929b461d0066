namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions
{
    /// <summary>
    /// Provides whole information about current report file, its code file and a project.
    /// </summary>
    public interface IActiveDocumentContext
    {
        string FilePath { get; }
        string FullClassName { get; }
        /// <summary>
        /// Path of the built assembly, which the designer needs in order to load the report class.
        /// </summary>
        string OutputAssemblyPath { get; }
        bool IsNetCoreTarget { get; }
    }
}
