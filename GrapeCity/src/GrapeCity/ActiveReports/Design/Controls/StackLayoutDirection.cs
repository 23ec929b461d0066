using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
  /// <summary>
  /// Specifies the orientation of controls within the <see cref="StackLayout"/>.
  /// </summary>
  internal enum StackLayoutDirection
  {
    /// <summary>
    /// Controls appear one on top each other in first-in-first-out order.
    /// </summary>
    Vertical,
  }
}
