using System;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Core.Document
{
  /// <summary>
  /// Represents the method that will handle the <see cref="Cancellable.Completed"/> event and status of the document.
  /// </summary>
  /// <param name="sender">
  /// The source of the event, typically the <see cref="Cancellable{TResult}"/> object.
  /// </param>
  /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
  public delegate void LoadCompletedEventHandler(object sender, EventArgs e);
}
