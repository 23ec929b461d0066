/*
 * Edits one chart value item, which is made of a schema field, an aggregate and a caption. It
 * fills two combo boxes and a text box from the current view model and binds each control two-way
 * to it. Each time a view model is assigned, the controls are reloaded and rebound. Changing the
 * field refreshes the aggregate list and whether the caption can be edited. An invalid state turns
 * the caption red and gives it focus, and any caption edit clears that mark.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataRegion.Chart
{
  internal class ChartSimpleValueEditor : CollectionItemEditor<ChartSimpleValueViewModel>
  {
    /// <summary>
    /// Schema fields to choose from, captured once; they are copied into the field combo again
    /// every time a view model is bound.
    /// </summary>
    private readonly IEnumerable<ISchemaField> _fields;
    private ChartSimpleValueViewModel _viewModel;
    private ComboBox _aggregateSelector;
    private TextBox _captionSelector;
    private ComboBox _fieldSelector;

    public ChartSimpleValueEditor( IEnumerable<ISchemaField> fields, DataWizardUiFactory ui ) : base( ui )
    {
      _fields = fields;
      InitializeComponent();
    }

    /// <summary>
    /// The caption handlers are detached while binding so that text written into the box does not
    /// run OnCaptionChanged and reset IsValid to true. The finally block reattaches them even if
    /// binding throws.
    /// </summary>
    protected override void OnSetViewModel( ChartSimpleValueViewModel viewModel )
    {
      _captionSelector.Leave -= OnCaptionChanged;
      _captionSelector.TextChanged -= OnCaptionChanged;
      try
      {
        _viewModel = viewModel;
        BindToModel();
      }
      finally
      {
        _captionSelector.Leave += OnCaptionChanged;
        _captionSelector.TextChanged += OnCaptionChanged;
      }
    }

    private void InitializeComponent()
    {
      SuspendLayout();
      Margin = Padding.Empty;
      Padding = Padding.Empty;
      AutoScaleMode = AutoScaleMode.Dpi;
      AutoScaleDimensions = new System.Drawing.SizeF( 96F, 96F );

      var layout = DataWizardUiFactory.TableLayoutEditors( new[]
      {
        DataWizardUiFactory.ColumnAuto(), DataWizardUiFactory.ColumnPercent( 100 ),
      }, new[]
      {
        new Control[] { DataWizardUiFactory.Label( DataBindingWizardResources.ChartFieldCaption ), _fieldSelector = DataWizardUiFactory.ComboBox( false, false ) },
        new Control[] { DataWizardUiFactory.Label( DataBindingWizardResources.ChartAggregateCaption ), _aggregateSelector = DataWizardUiFactory.ComboBox( false, false ) },
        new Control[] { DataWizardUiFactory.Label( DataBindingWizardResources.ChartCaptionCaption ), _captionSelector = DataWizardUiFactory.TextBox( false ) },
        new Control[] { null, DataWizardUiFactory.RowGap() },
      } );
      Controls.Add( layout );
      ResumeLayout( true );
      _captionSelector.Leave += OnCaptionChanged;
      _captionSelector.TextChanged += OnCaptionChanged;
    }

    /// <summary>
    /// Only reached after BindToModel has returned early for a null view model, so _viewModel is
    /// not checked here.
    /// </summary>
    private void UpdateLayout()
    {
      if( _aggregateSelector != null )
      {
        _aggregateSelector.Enabled = _viewModel.AllowedAggregation;
      }
    }

    /// <summary>
    /// Clearing the items also drops the current selection, so callers that rebuild the list must
    /// reselect the aggregate afterwards.
    /// </summary>
    private void UpdateAggregations()
    {
      _aggregateSelector.Items.Clear();
      if( _viewModel != null )
      {
        _aggregateSelector.Items.AddRange( _viewModel.GetAggregations().Cast<object>().ToArray() );
      }
    }

    private void UpdateCaptionReadOnlyState() => _captionSelector.ReadOnly = _viewModel.IsReadOnlyCaption;

    private void BindToModel()
    {
      _captionSelector.BackColor = DataWizardUiFactory.ValidBackgroundColor;
      // With no view model the caption is blanked and the field list stays empty. The aggregate
      // list is then emptied too and no bindings are added.
      if( _viewModel == null )
      {
        _captionSelector.Text = null;
      }

      _fieldSelector.DisplayMember = nameof( ISchemaField.Name );
      _fieldSelector.Items.Clear();

      if( _viewModel != null )
        _fieldSelector.Items.AddRange( _fields.ToArray() );

      // The first field is preselected so the combo never shows a blank entry while fields exist.
      if( _fieldSelector.Items.Count > 0 )
      {
        _fieldSelector.SelectedIndex = 0;
      }
      UpdateAggregations();

      if( _viewModel == null )
      {
        return;
      }
      UpdateLayout();
      UpdateCaptionReadOnlyState();
      AddBindings(
        _viewModel.TwoWayBind(
          _fieldSelector,
          m => m.Field,
          ( t, f ) =>
          {
            // A new field can change which aggregations apply and whether the caption is
            // read-only. Because the aggregate list is rebuilt, the model's aggregate is selected
            // again.
            t.Field = f;
            UpdateAggregations();
            UpdateCaptionReadOnlyState();
            _aggregateSelector.SelectedItem = _viewModel.Aggregate;
          },
          new ComboBoxValueAdapter<ISchemaField>( _fieldSelector ) ),
        _viewModel.TwoWayBind(
          _aggregateSelector,
          m => m.Aggregate,
          ( t, v ) => t.Aggregate = v,
          new ComboBoxValueAdapter<AggregateType>( _aggregateSelector ) ),
        _viewModel.TwoWayBind(
          _captionSelector,
          m => m.Caption,
          ( t, text ) => t.Caption = text,
          new TextBoxAdapter( _captionSelector ) ),
        _viewModel.Listen
        (
          vm => vm.IsValid,
          vm => SetValidationError( vm.IsValid )
        )
      );

      // need to handle the valid state of new contants
      if( _viewModel != null )
        SetValidationError( _viewModel.IsValid );
    }

    /// <summary>
    /// Typing in the caption box or leaving it clears an invalid mark. Through the IsValid
    /// listener, that restores the valid background.
    /// </summary>
    private void OnCaptionChanged( object sender, System.EventArgs eventArgs )
    {
      if( _viewModel != null )
        _viewModel.IsValid = true;
    }

    /// <summary>
    /// When invalid, the caption is colored and takes focus so the user lands on the field to
    /// correct.
    /// </summary>
    private void SetValidationError( bool isValid )
    {
      if( isValid )
      {
        _captionSelector.BackColor = DataWizardUiFactory.ValidBackgroundColor;
      }
      else
      {
        _captionSelector.BackColor = DataWizardUiFactory.InvalidBackgroundColor;
        _captionSelector.Focus();
      }
    }
  }
}
