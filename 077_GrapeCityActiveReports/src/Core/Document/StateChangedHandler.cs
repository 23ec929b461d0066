using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Core.Document
{
  /// <summary>
  /// Represenets a method for a state of the ARDM document changed event for event handling.
  /// </summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="e">A <see cref="StateChangedArgs"/> that contains the event data.</param>
  public delegate void StateChangedHandler(object sender, StateChangedArgs e);
}
