using System;

namespace GrapeCity.ActiveReports.SectionReportModel
{
  /// <summary>
  /// Provides data for the ControlAdded and ControlRemoved events.
  /// </summary>
  /// <remarks>
  /// Report items in a section are discrete box-like shapes that are arranged in a Section <see cref="Section.Report" />. The class <see cref="ActiveReports.ARControl">ARControl</see> provides methods for defining and controlling all report items. 
  /// <para>You can use class to define new report item types to extend the library of controls for reporting.</para>
  /// </remarks>
  /// <example>
  /// This example shows the use of the ControlAdded event to keep a label with its textbox control.
  /// <code>
  /// #VB
  /// Public Sub detail_ControlAdded(ByVal sender As Object, ByVal e As ARControlEventArgs)
  /// If TypeOf e.Control Is TextBox Then
  ///    Dim lbl As Label = e.Control.Tag
  ///    Dim txt As TextBox = sender
  ///    lbl.Location = New PointF(txt.Location.X, txt.Location.Y - lbl.Size.Height)
  /// End If
  ///
  /// End Sub
  /// #C#
  /// public void detail_ControlAdded(object sender, ARControlEventArgs e)
  /// {
  ///    if(e.Control is TextBox)
  ///    {
  ///    Label lbl = (Label)e.Control.Tag;
  ///    TextBox txt = (TextBox)(sender);
  ///    lbl.Location = new PointF(txt.Location.X, txt.Location.Y - lbl.Size.Height);
  ///    }
  /// }
  /// </code>
  /// </example>
  public class ARControlEventArgs : EventArgs
  {
    private readonly ARControl _control;
    /// <summary>
    /// Stays 0 unless the internal constructor supplies an index, so 0 from the public constructor
    /// does not mean the first position.
    /// </summary>
    private readonly int _index;

    #region Constructors

    /// <summary>
    /// Provides a constructor for ARControlEventArgs.
    /// </summary>
    /// <remarks>This constructor can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine.
    /// </remarks>
    /// <param name="control">A report item.</param>
    public ARControlEventArgs(ARControl control)
    {
      // Index is left at 0 here.
      _control = control;
    }

    internal ARControlEventArgs(ARControl control, int index)
    {
      _control = control;
      // Only code in this assembly can supply an index.
      _index = index;
    }

    #endregion

    /// <summary>
    /// This property can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. 
    /// </summary>
    /// <value>An <see cref="ActiveReports.ARControl">ARControl</see> object.</value>
    /// <remarks>
    /// Report items in a section are discrete box-like shapes that are arranged in a Section <see cref="Section.Report" />. The class <see cref="ActiveReports.ARControl">ARControl</see> provides methods for defining and controlling all report items. 
    /// <para>You can use class to define new report item types to extend the library of controls for reporting.</para>
    /// </remarks>
    public ARControl Control
    {
      get
      {
        return _control;
      }
    }

    /// <summary>
    /// Gets the index of the control that is being manipulated
    /// </summary>
    public int Index
    {
      // Returns 0 for arguments built with the public constructor.
      get { return _index; }
    }
  }
}
