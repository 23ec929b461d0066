/*
 * Describes one task list entry with settable category, document, text, checked, read-only and
 * can-delete values, plus actions that delete the entry or navigate to it.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.TaskList;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface ITaskItem
    {
        bool CanDelete {get; set;}
        TaskCategory Category {get; set;}
        string Document {get; set;}
        bool IsChecked {get; set;}
        string Text {get; set;}
        bool IsReadOnly { get; set; }
        int SubCategoryIndex { get; set; }

        void OnDelete();
        void NavigateTo();
    }
}
