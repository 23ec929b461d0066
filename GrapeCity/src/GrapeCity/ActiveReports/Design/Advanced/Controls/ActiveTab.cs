/*
 * Names which of two tabs is active; None means no active tab.
 */
namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
  enum ActiveTab
  {
    None,
    PropertyGrid,
    LibraryEditor
  }
}
