/*
 * Declares delegate types for toolbox item transaction close and drop events.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal delegate void ToolboxItemEventHandler(object sender, TransactionCloseEventArgs e);

  internal delegate void ToolboxItemDropHandler(object sender, TransactionDescriptionArgs e);
}
