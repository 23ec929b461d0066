using System;
using System.ComponentModel;

#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.UI
{
  /// <summary>
  /// Carries the object whose designer-action UI state changed and the kind of change. Internal
  /// callers may also attach extra parameters.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DesignerActionUIStateChangeEventArgs : EventArgs
  {
    private readonly DesignerActionUIStateChangeType changeType;
    private readonly object relatedObject;

    public DesignerActionUIStateChangeEventArgs(
      object relatedObject,
      DesignerActionUIStateChangeType changeType)
    {
      this.changeType = changeType;
      this.relatedObject = relatedObject;
    }

    internal DesignerActionUIStateChangeEventArgs(
      object relatedObject,
      DesignerActionUIStateChangeType changeType,
      object[] parameters)
      : this(relatedObject, changeType)
    {
      this.Parameters = parameters;
    }

    /// <summary>
    /// Null unless set through the internal constructor or this setter.
    /// </summary>
    internal object[] Parameters { get; set; }

    public DesignerActionUIStateChangeType ChangeType => this.changeType;

    public object RelatedObject => this.relatedObject;
  }
}
