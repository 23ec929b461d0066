using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Xml;

namespace GrapeCity.ActiveReports.SectionReportModel
{
  /// <summary>
  /// SubReport control
  /// </summary>
  /// <remarks>
  /// Use this control to insert a subreport into the report.
  /// </remarks>
  [DefaultProperty("ReportName")]
  [ToolboxBitmap(typeof(Resources), "Resources.SubReport.bmp")]
  [ToolboxItem(false)]
  [GrapeCity.ActiveReports.Controls.Design.DefaultSize(3f, 1f)]
  [LocalizedDescription("Desc_SubReport")]
  [LocalizedDisplayName("SubReportDisplayName")]
  public sealed class SubReport : ARControl, IRenderableItem
  {
    #region Members

    private RectangleF _cachedBounds;
    private bool _canGrow = true;
    private bool _canShrink = true;

    private bool _closeBorder;
    private object _delayedBindingObject;
    private bool _disposed;
    private SectionReport _report;
    private string _reportName;
    #endregion

    #region Constructors
    /// <summary>
    /// Default constructor
    /// </summary>
    public SubReport()
    {
      // The default size is 3 by 1, matching the DefaultSize attribute on the class.
      m_size = SizeF.Empty;
      m_size.Width = 3f;
      m_size.Height = 1f;
    }
    #endregion

    /// <summary>
    /// Determines when the height of the subreport may be increased to print all of its data (true by default)
    /// </summary>
    [DefaultValue(true)]
    [LocalizedDescription("Desc_SubReport_CanGrow")]
    [Category("Behavior")]
    public bool CanGrow
    {
      get { return _canGrow; }
      set
      {
        _canGrow = value;
      }
    }

    /// <summary>
    /// Determines when the height of the subreport may be decreased if its data does not fill the entire height (true by default)
    /// </summary>
    [DefaultValue(true)]
    [LocalizedDescription("Desc_SubReport_CanShrink")]
    [Category("Behavior")]
    public bool CanShrink
    {
      get { return _canShrink; }
      set
      {
        _canShrink = value;
      }
    }

    /// <summary>
    /// Gets or sets the name of the report to be used as subreport.
    /// </summary>
    [DefaultValue(null)]
    [LocalizedDescription("Desc_SubReport_ReportName")]
    [Category("Data")]
    [Localizable(true)]
    [Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.SectionSubreportReportNameTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
    public string ReportName
    {
      get { return _reportName; }
      set
      {
        _reportName = value;
      }
    }

    /// <summary>
    /// Gets or sets the subreport. 
    /// </summary>
    [Browsable(false)]
    [LocalizedDescription("Desc_SubReport_Report")]
    [Category("Data")]
    public SectionReport Report
    {
      get { return _report; }
      set
      {
        // Setting Report is what consumes any pending binding. If DelayedBindingObject was
        // assigned while no report was present, the XML node list is applied here to the new
        // report.
        _report = value;
        if (_delayedBindingObject != null)
        {
          if (_report != null)
          {
            var business = _delayedBindingObject as XmlNodeList;
            if (business != null)
            {
              // An existing DataSource is kept and cast to XMLDataSource. Only a null DataSource
              // gets a new XMLDataSource created for it.
              if ((_report.DataSource == null))
              {
                _report.DataSource = new XMLDataSource();
              }
              ((XMLDataSource)_report.DataSource).NodeList = business;
            }
            // The pending object is cleared once a non-null report is assigned, even when it was
            // not an XmlNodeList. An object of any other type is dropped and never applied.
            _delayedBindingObject = null;
          }
        }
      }
    }

    /// <summary>
    /// True if the parent report wraps the subreport into left and right report border if they exist.
    /// </summary>
    /// <remarks>
    /// This property is ignored if the subreport has its own report borders. 
    /// </remarks>
    [Browsable(false)]
    public bool CloseBorder
    {
      get { return _closeBorder; }
      set { _closeBorder = value; }
    }

    /// <summary>
    /// Gets or sets DataField
    /// </summary>
    public override string DataField
    {
      get { return base.DataField; }
      set { base.DataField = value; }
    }

    /// <summary>
    /// This holds data to bind before the inner report exists. It stays pending while Report is
    /// null and is consumed by the next non-null Report assignment.
    /// </summary>
    internal object DelayedBindingObject
    {
      get { return _delayedBindingObject; }
      set { _delayedBindingObject = value; }
    }

    #region Overrides

    /// <summary>
    /// Report control type
    /// </summary>
    protected override ControlType ControlType => ControlType.SubReport;

    protected override void Dispose(bool disposing)
    {
      // The _disposed flag makes repeated Dispose calls do nothing after the first.
      if (!_disposed)
      {
        // The inner report is owned by this control and is disposed with it. Setting _report to
        // null afterwards keeps a disposed report from being reached through Report.
        if (disposing && _report != null)
        {
          ((IDisposable)_report).Dispose();
          _report = null;
        }
        base.Dispose(disposing);
        _disposed = true;
      }
    }

    /// <summary>
    /// Serializes the specific properties of this <see cref="SubReport"/> object into an 
    /// XmlNode. 
    /// </summary>
    /// <param name="controlNode">The node to serialize this object into.</param>
    /// <returns>True if successful. False otherwise.</returns>
    protected override bool WriteXml(XmlElement controlNode)
    {
      // The type attribute is written before the base properties are serialized, so it is present
      // on the node even if base.WriteXml fails.
      ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.Subreport");


      if (!base.WriteXml(controlNode))
      {
        return false;
      }

      // Only non-default values are written. A missing CanGrow, CanShrink or ReportName attribute
      // therefore means true, true and null respectively.
      if (!_canGrow)
      {
        ReportUtilities.WriteBoolAttr(controlNode, "CanGrow", false);
      }
      if (!_canShrink)
      {
        ReportUtilities.WriteBoolAttr(controlNode, "CanShrink", false);
      }
      if (_reportName != null)
      {
        ReportUtilities.WriteStringAttr(controlNode, "ReportName", _reportName);
      }

      return true;
    }

    /// <summary>
    /// Deserializes the specific properties of this <see cref="SubReport"/> object,
    /// represented as an XmlNode.
    /// </summary>
    /// <param name="controlNode">The XmlNode to deserialize this object from.</param>
    /// <returns>True if successful. False otherwise.</returns>
    protected override bool ReadXml(XmlNode controlNode)
    {
      if (!base.ReadXml(controlNode))
      {
        // The change notification is raised on the failure path as well, because the base read may
        // already have altered some properties.
        RaiseOnComponentChanged();
        return false;
      }

      // Each field is reset to its default before reading, so an attribute missing from the node
      // gives the default value rather than the value from an earlier load. This matches WriteXml,
      // which omits defaults.
      _canGrow = true;
      PropertyNames2.ReadBool(controlNode, "CanGrow", ref _canGrow);
      _canShrink = true;
      PropertyNames2.ReadBool(controlNode, "CanShrink", ref _canShrink);
      _reportName = null;
      PropertyNames2.ReadString(controlNode, "ReportName", ref _reportName);
      RaiseOnComponentChanged();
      return true;
    }
    #endregion

    /// <summary>
    /// This stores the current bounds so GetOrigHeight can return the height as it was at the time
    /// of caching, even if the control's size changes later.
    /// </summary>
    internal void CacheBounds()
    {
      _cachedBounds = GetBounds();
    }

    /// <summary>
    /// This returns 0 until CacheBounds has been called.
    /// </summary>
    internal float GetOrigHeight()
    {
      return _cachedBounds.Height;
    }
  }
}
