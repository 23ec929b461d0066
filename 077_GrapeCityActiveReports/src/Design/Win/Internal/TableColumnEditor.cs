/*
 * Edits one grouping column: header text, alignment, format, sorting, and five summary check boxes
 * (sum, count, min, average, max). Setting a model refills the three combo boxes, preselects each
 * first item, binds every control two ways, and then enables the summaries by field type. Count is
 * always enabled, sum and average only for numeric fields, and min and max for numeric or date
 * fields. The model is kept in _viewModel so that UpdateSummaries can read its type flags
 * afterwards. With a null model the combo selections are cleared, no bindings are added and the
 * check boxes keep their current Enabled state.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class TableColumnEditor : ViewBase<GroupingColumnViewModel>
  {
    private TextBox _headerTextTextbox;
    private ComboBox _alignmentComboBox;
    private ComboBox _formatComboBox;
    private ComboBox _sortingComboBox;
    private CheckBox _sumCheckBox;
    private CheckBox _countCheckBox;
    private CheckBox _minCheckBox;
    private CheckBox _averageCheckBox;
    private CheckBox _maxCheckBox;
    /// <summary>
    /// Holds the last model passed to BindToModel, or null. UpdateSummaries reads it.
    /// </summary>
    private GroupingColumnViewModel _viewModel;

    public TableColumnEditor(ControlFactory provider)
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
    /// Tab indexes 1 to 4 run down the editors, and 5 to 9 continue into the summaries panel.
    /// </summary>
    private TableLayoutPanel CreateLayout()
    {
      _headerTextTextbox = ControlFactory.TextBox(false);
      _headerTextTextbox.Name = "DefaultFocus";
      _headerTextTextbox.TabIndex = 1;
      _alignmentComboBox = ControlFactory.ComboBox(false, false);
      _alignmentComboBox.TabIndex = 2;
      _formatComboBox = ControlFactory.ComboBox(false, false);
      _formatComboBox.TabIndex = 3;
      _sortingComboBox = ControlFactory.ComboBox(false, false);
      // Sorting items are objects shown by their Name member, while format and alignment receive
      // plain name lists.
      _sortingComboBox.DisplayMember = "Name";
      _sortingComboBox.TabIndex = 4;

      var summariesPanel = CreateSummariesPanel();

      var layout = ControlFactory.TableLayoutEditors(
        new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100) },
        new[]
        {
          new Control[] { ControlFactory.Label(DataBindingWizardResources.TableColumnsHeaderTextLabel), _headerTextTextbox },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.TableColumnsAlignmentLabel), _alignmentComboBox },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.TableColumnsFormatLabel), _formatComboBox },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.SortingLabel), _sortingComboBox },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.TableColumnsSummariesLabel), summariesPanel }
        }
      );

      layout.Dock = DockStyle.Fill;

      return layout;
    }

    /// <summary>
    /// Builds a two-column grid at 30 and 70 percent. The second coordinate reaches 2 with only two
    /// column styles, so each tuple reads (control, column, row). Sum, count and min stack in the
    /// first column and average and max in the second, matching the tab order 5 to 9.
    /// </summary>
    private TableLayoutPanel CreateSummariesPanel()
    {
      _sumCheckBox = ControlFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsSumCheckbox, DockStyle.Fill);
      _sumCheckBox.TabIndex = 5;
      _countCheckBox = ControlFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsCountCheckbox, DockStyle.Fill);
      _countCheckBox.TabIndex = 6;
      _minCheckBox = ControlFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsMinCheckbox, DockStyle.Top);
      _minCheckBox.TabIndex = 7;

      _averageCheckBox = ControlFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsAverageCheckbox, DockStyle.Fill);
      _averageCheckBox.TabIndex = 8;
      _maxCheckBox = ControlFactory.DefaultCheckBox(DataBindingWizardResources.TableColumnsMaxCheckbox, DockStyle.Top);
      _maxCheckBox.TabIndex = 9;

      return ControlFactory.DefaultTableLayout(2, () => ControlFactory.DefaultRowStyle,
        a =>
        {
          a.Add(ControlFactory.ColumnPercent(30));
          a.Add(ControlFactory.ColumnPercent(70));
        },
        (_sumCheckBox, 0, 0),
        (_countCheckBox, 0, 1),
        (_minCheckBox, 0, 2),
        (_averageCheckBox, 1, 0),
        (_maxCheckBox, 1, 1)
        );
    }

    /// <summary>
    /// Binding must run first because it stores the model that UpdateSummaries checks.
    /// </summary>
    protected override void OnSetViewModel(GroupingColumnViewModel model)
    {
      BindToModel(model);
      UpdateSummaries();
    }

    /// <summary>
    /// Changes only Enabled. Checked is left as it is, so a disabled box can still show a tick.
    /// </summary>
    private void UpdateSummaries()
    {
      if (_viewModel == null)
      {
        return;
      }

      // For example, a date field enables min, max and count but leaves sum and average disabled.
      // A field that is neither numeric nor date enables only count.
      _maxCheckBox.Enabled = _viewModel.IsNumericFieldType || _viewModel.IsDateFieldType;
      _sumCheckBox.Enabled = _viewModel.IsNumericFieldType;
      _minCheckBox.Enabled = _viewModel.IsNumericFieldType || _viewModel.IsDateFieldType;
      _averageCheckBox.Enabled = _viewModel.IsNumericFieldType;
      _countCheckBox.Enabled = true;
    }

    private void BindToModel(GroupingColumnViewModel model)
    {
      _viewModel = model;
      // Returns before the lists are refilled or bindings are added. The header text and check
      // boxes keep whatever they showed.
      if (model == null)
      {
        _sortingComboBox.SelectedItem = null;
        _formatComboBox.SelectedItem = null;
        _alignmentComboBox.SelectedItem = null;
        return;
      }

      // Each list is cleared before it is refilled so that items from an earlier model do not pile
      // up. The first item is then preselected when one exists.
      _sortingComboBox.Items.Clear();
      _sortingComboBox.Items.AddRange(model.SortingValues.Cast<object>().ToArray());

      if (_sortingComboBox.Items.Count > 0)
      {
        _sortingComboBox.SelectedIndex = 0;
      }

      _formatComboBox.Items.Clear();
      _formatComboBox.Items.AddRange(model.FormatNames);
      if (_formatComboBox.Items.Count > 0)
      {
        _formatComboBox.SelectedIndex = 0;
      }

      _alignmentComboBox.Items.Clear();
      _alignmentComboBox.Items.AddRange(model.AlignmentNames);

      if (_alignmentComboBox.Items.Count > 0)
      {
        _alignmentComboBox.SelectedIndex = 0;
      }

      // Each control is bound through an adapter for its control type: value adapters for the
      // combo boxes, a text adapter for the header, and check-box adapters for the five summary
      // flags.
      AddBindings(
        model.TwoWayBind(_sortingComboBox, m => m.SortingValue, (f, b) => f.SortingValue = b, new ComboBoxValueAdapter<SortingOption>(_sortingComboBox)),
        model.TwoWayBind(_formatComboBox, m => m.FormatType, (g, b) => g.FormatType = b, new ComboBoxValueAdapter<string>(_formatComboBox)),
        model.TwoWayBind(_alignmentComboBox, m => m.AlignmentType, (h, b) => h.AlignmentType = b, new ComboBoxValueAdapter<string>(_alignmentComboBox)),
        model.TwoWayBind(_headerTextTextbox, m => m.HeaderText, (i,b)=> i.HeaderText = b, new TextBoxAdapter(_headerTextTextbox)),
        model.TwoWayBind(_sumCheckBox, m => m.IncludeSum, (j,b)=>j.IncludeSum = b, new CheckBoxAdapter(_sumCheckBox)),
        model.TwoWayBind(_countCheckBox, m => m.IncludeCount, (k,b)=>k.IncludeCount = b, new CheckBoxAdapter(_countCheckBox)),
        model.TwoWayBind(_minCheckBox, m => m.IncludeMin, (l,b)=>l.IncludeMin = b, new CheckBoxAdapter(_minCheckBox)),
        model.TwoWayBind(_averageCheckBox, m => m.IncludeAverage, (n,b)=>n.IncludeAverage = b, new CheckBoxAdapter(_averageCheckBox)),
        model.TwoWayBind(_maxCheckBox, m => m.IncludeMax, (o,b)=>o.IncludeMax = b, new CheckBoxAdapter(_maxCheckBox))
      );
    }
  }
}
