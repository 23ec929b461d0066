/*
 * Builds a four-row editor for one TablixValueGroup: field, aggregate, format and display-as, each
 * a label beside a combo box. When a model is set, each combo box is refilled from a name list,
 * its first entry is preselected, and then it is bound two ways to a model property. Choosing a
 * field writes that name to both GroupName and SourceFieldName and then rebuilds the aggregate
 * list from the model. A null model only clears the four selections and leaves the items in place.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class AggregateFieldEditor : ViewBase<TablixValueGroup>
  {
    private ComboBox _fieldComboBox;
    private ComboBox _aggregateComboBox;
    private ComboBox _formatComboBox;
    private ComboBox _displayComboBox;

    public AggregateFieldEditor(ControlFactory provider)
      : base(provider)
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.Margin = Padding.Empty;
      this.Padding = Padding.Empty;
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.DoubleBuffered = true;
      var layout = CreateLayout();
      Controls.Add(layout);
      this.ResumeLayout(true);
    }

    /// <summary>
    /// Creates the combo boxes before the layout uses them. Tab indexes 1 to 4 follow row order, so
    /// Tab moves down the rows. The fields stay null until this runs, which is why
    /// UpdatedAggregates checks for null.
    /// </summary>
    private TableLayoutPanel CreateLayout()
    {
      _fieldComboBox = ControlFactory.ComboBox(false, false);
      _fieldComboBox.Name = "DefaultFocus";
      _fieldComboBox.TabIndex = 1;
      _aggregateComboBox = ControlFactory.ComboBox(false, false);
      _aggregateComboBox.TabIndex = 2;
      _formatComboBox = ControlFactory.ComboBox(false, false);
      _formatComboBox.TabIndex = 3;
      _displayComboBox = ControlFactory.ComboBox(false, false);
      _displayComboBox.TabIndex = 4;

      // Labels take an auto-sized column and editors take all of the remaining width. Each inner
      // array becomes one row.
      var fieldPanel = ControlFactory.TableLayoutEditors(
        new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100) },
        new[]
        {
          new Control[] { ControlFactory.Label(DataBindingWizardResources.TablixValuesField), _fieldComboBox },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.TablixValuesAggregate), _aggregateComboBox },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.TablixValuesFormat), _formatComboBox },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.TablixValuesDisplayAs), _displayComboBox },
        }
      );

      fieldPanel.Dock = DockStyle.Fill;

      return fieldPanel;
    }

    /// <summary>
    /// Rebuilds the aggregate list from viewModel.AggregateNames and selects the position of the
    /// model's current AggregateType, found with CollectionHelper.IndexOf. The selection therefore
    /// follows the model's value rather than defaulting to the first item.
    /// </summary>
    private void UpdatedAggregates(TablixValueGroup viewModel)
    {
      if (_aggregateComboBox == null)
      {
        return;
      }

      _aggregateComboBox.Items.Clear();
      _aggregateComboBox.Items.AddRange(viewModel.AggregateNames);

      _aggregateComboBox.SelectedIndex = CollectionHelper.IndexOf(viewModel.AggregateNames, viewModel.AggregateType);
    }

    protected override void OnSetViewModel(TablixValueGroup model)
    {
      if (model == null)
      {
        // No bindings are added in this branch.
        _aggregateComboBox.SelectedItem = null;
        _formatComboBox.SelectedItem = null;
        _displayComboBox.SelectedItem = null;
        _fieldComboBox.SelectedItem = null;
        return;
      }

      _fieldComboBox.Items.Clear();
      _fieldComboBox.Items.AddRange(ViewModel.SelectedFields.Select(e => e.Name).ToArray());

      if (_fieldComboBox.Items.Count > 0)
      {
        _fieldComboBox.SelectedIndex = 0;
      }

      _formatComboBox.Items.Clear();
      _formatComboBox.Items.AddRange(model.FormatNames);

      if (_formatComboBox.Items.Count > 0)
      {
        _formatComboBox.SelectedIndex = 0;
      }

      // UpdatedAggregates selects the model's own aggregate, but the check below then sets index 0
      // when the list has items. The first aggregate is therefore shown when the bindings are
      // created.
      UpdatedAggregates(model);
      if (_aggregateComboBox.Items.Count > 0)
      {
        _aggregateComboBox.SelectedIndex = 0;
      }

      _displayComboBox.Items.Clear();
      _displayComboBox.Items.AddRange(model.DisplayTypeNames);

      if (_displayComboBox.Items.Count > 0)
      {
        _displayComboBox.SelectedIndex = 0;
      }

      AddBindings(
        model.TwoWayBind(_fieldComboBox, m => m.GroupName, (f, b) =>
        {
          f.GroupName = b;
          f.SourceFieldName = b;
          // Runs after the field changes, so the aggregate choices are rebuilt for the new field
          // and reselected from the model's AggregateType.
          UpdatedAggregates(f);
        }, new ComboBoxTextAdapter(_fieldComboBox)),

        model.TwoWayBind(_formatComboBox, m => m.FormatType, (i, b) => i.FormatType = b, new ComboBoxValueAdapter<string>(_formatComboBox)),
        model.TwoWayBind(_aggregateComboBox, m => m.AggregateType, (j, b) => j.AggregateType = b, new ComboBoxValueAdapter<string>(_aggregateComboBox)),
        model.TwoWayBind(_displayComboBox, m => m.DisplayType, (k, b) => k.DisplayType = b, new ComboBoxValueAdapter<string>(_displayComboBox))
      );
    }
  }
}
