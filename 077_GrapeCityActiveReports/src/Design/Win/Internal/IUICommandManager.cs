/*
 * Declares delegates for context-menu changes, command status queries and command state creation.
 */
#nullable disable
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal delegate void ContextMenuEventHandler(object sender, DesignerActionListsChangedEventArgs e);

  /// <summary>
  /// The query returns a CommandStatus and passes any extra results back through its out
  /// collection.
  /// </summary>
  internal delegate CommandStatus CommandStatusQuery(ICollection inData, out ICollection outData);

  internal delegate CommandState CommandStateFactory(int bitmapId);
}
