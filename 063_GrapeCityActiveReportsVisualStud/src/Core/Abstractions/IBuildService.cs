/*
 * Saves everything and builds the active project, returning success as a bool.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions
{
    public interface IBuildService
    {
        void SaveAll();
        bool BuildActiveProject();
    }
}
