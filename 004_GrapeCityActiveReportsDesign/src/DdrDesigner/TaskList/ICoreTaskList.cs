/*
 * Keeps task providers. RegisterTaskProvider returns an int id, and that id is what
 * UnregisterTaskProvider and RefreshTasks take.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.TaskList
{
    internal interface ICoreTaskList
    {
        /// <summary>
        /// Changes silent output mode.
        /// </summary>
        bool IsSilentOutputMode { get; set; }
        /// <summary>
        /// The returned id is the only handle for later refresh and unregister calls.
        /// </summary>
        int RegisterTaskProvider(ITaskProvider provider);
        void UnregisterTaskProvider(int providerId);
        void RefreshTasks(int providerId);
    }
}
