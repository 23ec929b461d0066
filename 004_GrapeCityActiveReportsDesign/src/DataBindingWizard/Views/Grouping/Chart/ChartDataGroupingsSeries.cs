/*
 * Builds the Series group box for chart grouping, with Group By and Sorting combo boxes and, when
 * the view model allows it, layout-type radio buttons. The controls are created first and then
 * bound two-way to the view model. The constructor keeps that order because BindToModel needs the
 * controls to exist. The layout radios are created and bound only when IsLayoutTypeAvailable is
 * true, and both places check the same flag.
 */
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Grouping;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Grouping.Chart
{
  internal class ChartDataGroupingsSeries : DataWizardPanel
  {
    /// <summary>
    /// Supplies the combo items at construction time and receives every binding update.
    /// </summary>
    private readonly ChartDataGroupingsSeriesViewModel _viewModel;
    private ComboBox _groupBy;
    private ComboBox _sorting;
    private TableLayoutPanel _layoutType;

    public ChartDataGroupingsSeries( ChartDataGroupingsSeriesViewModel viewModel, DataWizardUiFactory ui ) : base( ui )
    {
      _viewModel = viewModel;
      InitializeComponent();
      BindToModel();
    }

        /// <summary>
        /// Renames the Group By combo to "DefaultFocus", replacing the name it was given at
        /// construction.
        /// </summary>
        public void SetFocusName()
        {
            if (_groupBy != null)
            {
                _groupBy.Name = "DefaultFocus";
            }
        }

    /// <summary>
    ///Group Series
    /// </summary>
    private void InitializeComponent()
    {
      SuspendLayout();
      Dock = DockStyle.Top;
      AutoScaleMode = AutoScaleMode.Dpi;
      AutoScaleDimensions = new System.Drawing.SizeF( 96F, 96F );
      _groupBy = CreateComboBox( _viewModel.Fields.Cast<object>().ToArray() );
            _groupBy.Name = "Series_GroupBy_Name";
            _groupBy.AccessibleName = "Series_GroupBy";
      _sorting = CreateComboBox( _viewModel.SortingValues.Cast<object>().ToArray() );
            _sorting.AccessibleName = "Series_Sorting";

      var table = new TableLayoutPanel
      {
        RowCount = 3,
        ColumnCount = 3,
        AutoSize = true,
        Dock = DockStyle.Top,
        Margin = Padding.Empty,
        Padding = Padding.Empty,
      };
      table.RowStyles.Add( DataWizardUiFactory.RowAuto() );
      table.RowStyles.Add( DataWizardUiFactory.RowAuto() );
      table.RowStyles.Add( DataWizardUiFactory.RowAuto() );
      table.ColumnStyles.Add( DataWizardUiFactory.Column( 125 ) );
      table.ColumnStyles.Add( DataWizardUiFactory.ColumnAuto() );
      table.ColumnStyles.Add( DataWizardUiFactory.ColumnFill() );
      table.Controls.Add( CreateLabel( DataBindingWizardResources.GroupByCaption, ViewSettings.GroupRadioButtonMargin ), 0, 0 );
      table.Controls.Add( CreateLabel( DataBindingWizardResources.SortingCaption, ViewSettings.GroupRadioButtonMargin ), 0, 1 );

      table.Controls.Add( _groupBy, 1, 0 );
      table.Controls.Add( _sorting, 1, 1 );

      if( _viewModel.IsLayoutTypeAvailable )
      {
        AddGroupingType( table );
      }

      var frame = DataWizardUiFactory.Group( DataBindingWizardResources.SeriesTitle, table );
      frame.Font = DataWizardUiFactory.TextFont;
      frame.Dock = DockStyle.Top;
      frame.AutoSize = true;
      Controls.Add( frame );
      ResumeLayout();
    }

    /// <summary>
    /// Adds the Layout Type label and a nested panel of radio buttons in the third row of the
    /// grouping table. Cluster and Stack are always added, and Percentage Stack only when the view
    /// model allows it.
    /// </summary>
    private void AddGroupingType( TableLayoutPanel table )
    {
      table.Controls.Add( CreateLabel( DataBindingWizardResources.LayoutTypeCaption, new Padding( 1 ) ), 0, 2 );
      // The radios are held in their own panel because the layout-type binding adapter works on
      // this container.
      _layoutType = new TableLayoutPanel
      {
        RowCount = 2,
        ColumnCount = 1,
        AutoSize = true,
        Dock = DockStyle.Top,
        Margin = Padding.Empty,
        Padding = new Padding( 0, 0, 0, 4 ) // else the bottom radio looks trimmed...
      };
      _layoutType.RowStyles.Add( DataWizardUiFactory.RowAuto() );
      _layoutType.RowStyles.Add( DataWizardUiFactory.RowAuto() );
      _layoutType.ColumnStyles.Add( DataWizardUiFactory.ColumnFill() );

      var radio = CreateRadioButton( DataBindingWizardResources.LayoutTypeCluster, ViewSettings.GroupRadioButtonMargin );
      _layoutType.Controls.Add( radio, 0, 0 );

      radio = CreateRadioButton( DataBindingWizardResources.LayoutTypeStack, ViewSettings.GroupRadioButtonMargin );
      _layoutType.Controls.Add( radio, 0, 1 );

      // The third radio goes in the row after Stack, so the panel grows past its initial two rows.
      if( _viewModel.IsPercentageStackLayoutAvailable )
      {
        radio = CreateRadioButton( DataBindingWizardResources.LayoutTypePercentageStack, ViewSettings.GroupRadioButtonMargin );
        _layoutType.Controls.Add( radio, 0, 2 );
      }

      table.Controls.Add( _layoutType, 1, 2 );
    }

    /// <summary>
    /// Labels are docked to the top and padded so their text lines up with the combo boxes and
    /// radios next to them.
    /// </summary>
    private Label CreateLabel( string title, Padding padding ) => DataWizardUiFactory.Label( title, l =>
    {
      l.Padding = padding;
      l.Dock = DockStyle.Top;
    } );

    private RadioButton CreateRadioButton( string title, Padding padding ) => DataWizardUiFactory.RadioButton( title, rb =>
    {
      rb.Margin = Padding.Empty;
      rb.Padding = padding;
      rb.Dock = DockStyle.Top;
    } );

    /// <summary>
    /// Every grouping combo shows the Name property of its items, is 360 pixels wide and is filled
    /// once here with a fixed list.
    /// </summary>
    private ComboBox CreateComboBox( object[] items )
    {
      var result = DataWizardUiFactory.ComboBox( false, false );
      result.DisplayMember = "Name";
      result.Width = 360;
      result.Margin = ViewSettings.GroupComboBoxMargin;
      result.Dock = DockStyle.Top;
      result.Items.AddRange( items );
      return result;
    }

        private void BindToModel()
        {
            // Existing bindings are cleared first, so calling this again does not stack duplicate
            // bindings on the same controls.
            ClearBindings();
            AddBindings(
                _groupBy.TwoWayBind(
                    _viewModel,
                    m => m.GroupBy,
                    ( vm, value ) => vm.GroupBy = value,
                    new ComboBoxValueAdapter<DdrDesigner.Services.Infrastructure.ReportData.ISchemaField>( _groupBy ) ),
                _sorting.TwoWayBind(
                    _viewModel,
                    m => m.SortingValue,
                    ( vm, value ) => vm.SortingValue = value,
                    new ComboBoxValueAdapter<SortingItem>( _sorting ) )
            );
            // _layoutType exists only when AddGroupingType ran under the same condition, so
            // without this check the binding would use a null panel.
            if( _viewModel.IsLayoutTypeAvailable )
            {
                AddBindings(
                    _layoutType.TwoWayBind(
                        _viewModel,
                        m => m.LayoutType,
                        ( vm, value ) => vm.LayoutType = value,
                        new RadioButtonsContainerAdapter<LayoutType>( _layoutType ) )
                );
            }
        }
    }
}
