using GrapeCity.ActiveReports.Extensibility;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.TaskList
{
    /// <summary>
    /// Internal task item interface, used to show tasks in task list.
    /// </summary>
    internal interface ITaskItem
    {
        /// <summary>
        /// Tells whether OnDelete can be called for this item.
        /// </summary>
        bool CanDelete { get; set; }
        TaskCategory Category { get; set; }
        string Document { get; set; }
        bool IsChecked { get; set; }
        string Text { get; set; }

        bool IsReadOnly { get; set; }

        /// <summary>
        /// An index into the provider's SubcategoryList.
        /// </summary>
        int SubCategoryIndex { get; set; }

        void OnDelete();
        /// <summary>
        /// Moves the designer to the source of the task.
        /// </summary>
        void NavigateTo();
    }
}
