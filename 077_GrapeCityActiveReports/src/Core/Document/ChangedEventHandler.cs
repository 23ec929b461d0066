using System;

namespace GrapeCity.ActiveReports.Core.Document
{
  /// <summary>
  /// Represents the method that handles a change of items or properties.
  /// </summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
  public delegate void ChangedEventHandler(object sender, EventArgs e);
}
