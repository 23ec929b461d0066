/*
 * Hosts a collection editor for the category groupings of the chart's selected plot, filling the
 * page. The editor reports each selection change through SetSelectedGrouping, which hands it to
 * the base OnSelectedGroupingChanged; the sorting and filter members then cast SelectedGrouping
 * and work on it. Validation and the user context are passed on to the editor.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Delegates;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Expression;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal partial class ChartCategoryGroupingListPage : ChartGroupingPageBase
  {
    public ChartCategoryGroupingListPage( DvChartDesigner designer ) : base( designer, "CategoryGroups_Panel" )
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Read on each access, so it follows the plot selected at that moment; the editor gets the
    /// collection once, at construction.
    /// </summary>
    public CategoryGroupingDesignersCollection CategoryGroupings { get => this.ChartDesigner.SelectedPlot.CategoryGroupings; }

    private void InitializeComponent()
    {
      this._editor = new ChartCategoryGroupingsCollectionEditor( this.ServiceProvider, this.CategoryGroupings, this, this.ChartDesigner );
      this._editor.Dock = DockStyle.Fill;
      this._editor.Initialize();

      using ( new SuspendLayoutTransaction( this ) )
      {
        this.Controls.Clear();
        this.Controls.Add( this._editor );
      }
    }

    protected override void Dispose( bool disposing )
    {
      this._editor?.Dispose();
      base.Dispose( disposing );
    }

    public override bool IsUniqueName( string name )
    {
      // Counts groupings with this name and fails at the second match, so a name held by exactly
      // one grouping is still unique: names A, B, A checked for A give false, names A, B give
      // true.
      int count = 0;
      foreach ( CategoryGroupingDesigner item in this.CategoryGroupings )
      {
        if ( item.Grouping.Name == name ) { ++count; }
        if ( count > 1 ) { return false; }
      }
      return true;
    }

    public override void ValidatePage( System.ComponentModel.CancelEventArgs e )
    {
      this._editor.Validate( e );
    }

    /// <summary>
    /// These members need SelectedGrouping to be a CategoryGroupingDesigner, or the cast throws;
    /// sorting is stored as a new SortingCollection built from the given list.
    /// </summary>
    public override void SetSorting( SortByCollection sorting ) => ( (CategoryGroupingDesigner)this.SelectedGrouping ).Sorting = new SortingCollection( sorting );

    protected override GroupDesigner GetGroupDesigner() => ( (CategoryGroupingDesigner)this.SelectedGrouping ).Grouping;

    public override void SetFilters( System.Collections.Generic.IList<Filter> filters ) => ( (CategoryGroupingDesigner)this.SelectedGrouping ).Grouping.Filters = new Tablix.FilterCollection( filters );

    public override SortByCollection GetSortByCollection() => ( (CategoryGroupingDesigner)this.SelectedGrouping ).Component.Sorting;

    public void SetSelectedGrouping( CategoryGroupingDesigner designer )
    {
      this.OnSelectedGroupingChanged( designer );
    }

    public override Guid UserContext => this._editor.UserContext;
  }
}
