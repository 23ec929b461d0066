/*
 * Hosts a nested smart panel, filled with the axis label child pages from
 * DvChartSmartPanelBuilder, below a heading label. The constructor builds the controls and then,
 * if an axis is selected, subscribes to its TypeChanged event. Each type change discards both
 * controls and builds them again, so the child pages match the new axis type. This page keeps no
 * reference to the axis. Dispose reads the designer's selection at the time of disposal to find
 * the axis it unsubscribes from.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  #region Namespace Directives
  using System;
  using System.Windows.Forms;

  using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers;
  using GrapeCity.ActiveReports.Design.Resources;
  using GrapeCity.ActiveReports.Design.Controls;
  using GrapeCity.ActiveReports.PageReportModel;
  using GrapeCity.ActiveReports.Design.Win.Internal;
  #endregion Namespace Directives

  /// <summary>
  /// Defines the axis labels page control.
  /// </summary>
  internal class ChartAxisLabelsPage : ChartPageBase
  {
    #region Data Members
    SmartPanelControl _childPanel;
    private ChildPanelHeadingLabel _headingLabel;
    #endregion

    #region Constructors [Public]
    /// <summary>
    /// Unlike the sibling pages, InitializeComponent here does not use the axis, so the
    /// subscription is skipped when the selection is not an axis.
    /// </summary>
    public ChartAxisLabelsPage(DvChartDesigner designer) : base(designer, false, "AxisLabels_Panel")
    {
      InitializeComponent();

      var axis = this.ChartDesigner.SelectedItem as AxisDesigner;
      if (axis != null)
      {
        axis.TypeChanged += Axis_TypeChanged;
      }
    }
    #endregion Constructors [Public]

    #region Public, Internal, and Protected Methods
    /// <summary>
    /// In WinForms, docking runs in reverse collection order. The heading at index 1 takes the top
    /// strip first, and the Fill panel at index 0 then takes the space that remains.
    /// </summary>
    void InitializeComponent()
    {
      _childPanel = new SmartPanelControl(ServiceProvider);
      _childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildAxisLabelsChildSmartPanel(ChartDesigner);
      _childPanel.Style = SmartPanelStyle.DocumentView;
      _childPanel.Dock = DockStyle.Fill;

      _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
      _headingLabel.Text = DvChartSmartPanel.LabelsPageHeading;
      _headingLabel.Dock = DockStyle.Top;

      using (new SuspendLayoutTransaction(this))
      {
        this.Controls.Clear();
        this.Controls.AddRange(
          new Control[] {
            _childPanel,
            _headingLabel
          });
      }
    }

    void Axis_TypeChanged(object sender, EventArgs e)
    {
      // re-build UI to reflect new axis type
      this.InitializeComponent();
    }

    /// <summary>
    /// Unsubscribes from the axis selected now, not necessarily the one the constructor subscribed
    /// to.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // clean up axis type event handler
      var axis = this.ChartDesigner.SelectedItem as AxisDesigner;
      if (axis != null)
      {
        axis.TypeChanged -= Axis_TypeChanged;
      }

      base.Dispose(disposing);
    }
    #endregion

    #region Properties
    public override Guid UserContext
    {
      get { return SmartPanelContexts.DvChartAxisLabelsContext; }
    }
    #endregion
  } // end of class ChartAxisLabelsPage.
}
