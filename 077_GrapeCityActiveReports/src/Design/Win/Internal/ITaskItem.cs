/*
 * Describes one task list entry: its text, category, subcategory index, document, checked and
 * read-only state, plus deletion and navigation callbacks.
 */
#nullable disable
using GrapeCity.ActiveReports.Design.DdrDesigner.TaskList;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface ITaskItem
  {
    bool CanDelete { get; set; }

    TaskCategory Category { get; set; }

    string Document { get; set; }

    bool IsChecked { get; set; }

    string Text { get; set; }

    bool IsReadOnly { get; set; }

    int SubCategoryIndex { get; set; }

    void OnDelete();

    void NavigateTo();
  }
}
