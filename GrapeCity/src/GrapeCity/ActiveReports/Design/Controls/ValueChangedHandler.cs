using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
  /// <summary>
  /// The handler to call when the value of the control has changed.
  /// </summary>
  /// <param name="sender">The source of the event.</param>
  /// <param name="value">The new value of the control.</param>
  internal delegate void ValueChangedHandler(object sender, float value);
}
