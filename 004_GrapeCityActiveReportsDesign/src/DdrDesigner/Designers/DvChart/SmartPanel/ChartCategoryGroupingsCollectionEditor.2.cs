/*
 * Lists a plot's category groupings with one child smart panel, built by DvChartSmartPanelBuilder
 * from the parent page and chart designer, as the only item editor. The panel stays disabled until
 * a grouping is selected, and each selection change is pushed to the parent list page before the
 * base editor updates. Validation and the user context both go through the child panel's wizard
 * group.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Connections;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Delegates;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Expression;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.UserInterface;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal partial class ChartCategoryGroupingsCollectionEditor : SortableCollectionEditor<CategoryGrouping, CategoryGroupingDesigner>
  {
    public ChartCategoryGroupingsCollectionEditor( IServiceProvider provider, DesignCollection<CategoryGrouping, CategoryGroupingDesigner> itemDesignerCollection, ChartCategoryGroupingListPage parentPage, DvChartDesigner chartDesigner )
      : base( provider, itemDesignerCollection )
    {
      this._parentPage = parentPage;
      this._chartDesigner = chartDesigner;
    }

    /// <summary>
    /// Returns a single editor; it starts disabled at a fixed height of 650 and is enabled by
    /// OnUpdateItemEditors once an item is selected.
    /// </summary>
    protected override IEnumerable<Control> CreateItemEditors()
    {
      this._childPanel = new SmartPanelControl( this.ServiceProvider );
      this._childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildCategoryGroupingChildSmartPanel( this._parentPage, this._chartDesigner );
      this._childPanel.Style = SmartPanelStyle.DocumentView;
      this._childPanel.Height = 650;
      this._childPanel.Enabled = false;
      return new[] { this._childPanel };
    }

    /// <summary>
    /// item is null when nothing is selected, which disables the panel and still passes null on to
    /// the parent page.
    /// </summary>
    protected override void OnUpdateItemEditors( CategoryGroupingDesigner item )
    {
      this._childPanel.Enabled = item != null;
      this._parentPage.SetSelectedGrouping( item );
      base.OnUpdateItemEditors( item );
    }

    protected override void Dispose( bool disposing )
    {
      // Relies on CreateItemEditors having created _childPanel before disposal.
      this._childPanel.WizardGroup?.Dispose();
      base.Dispose( disposing );
    }

    /// <summary>
    /// Needs a wizard group with a current step, since each link of this chain is dereferenced.
    /// </summary>
    public Guid UserContext => this._childPanel.WizardGroup.CurrentStep.Page.UserContext;

    public void Validate( System.ComponentModel.CancelEventArgs e )
    {
      if ( this._childPanel.WizardGroup != null )
      {
        this._childPanel.Validate( e );
      }
    }
  }
}
