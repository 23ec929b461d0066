/*
 * Builds a Windows Forms panel that edits one table column's options (header text, alignment,
 * format, sorting and which summaries to include) and keeps its controls in two-way sync with a
 * TableColumnOptions view model. The constructor creates and lays out every control once. The
 * OnSetViewModel override then handles each model it receives: it refills the combo boxes from
 * that model's lists, registers the bindings, and enables only the summary check boxes that suit
 * the field's type. A null model clears the three combo selections and leaves the other controls
 * as they were.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
#pragma warning disable 1591

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class SummaryOptionsControl : ViewModelHostBase<TableColumnOptions>
    {
        public SummaryOptionsControl(ControlFactory context) 
            : base(context)
        {
            // Runs in the constructor so that every control field exists before OnSetViewModel or
            // BindToModel touches it.
            this.InitializeComponent();
        }

        /// <summary>
        /// Layout is suspended while the panel is built and resumed with a forced layout pass, so
        /// sizing happens once. Scaling is DPI-based against a 96 DPI design baseline.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Margin = Padding.Empty;
            this.Padding = Padding.Empty;
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new SizeF(96, 96);
            this.DoubleBuffered = true;
            var panel = this.CreateLayout();
            this.Controls.Add(panel);
            this.ResumeLayout(true);
        }

        private TableLayoutPanel CreateLayout()
        {
            // Tab indexes 1 to 9 run down the editor rows, then through the summary check boxes in
            // the order sum, count, min, average, max.
            _headerTextTextbox = ControlFactory.TextBox(false);
            _headerTextTextbox.Name = "DefaultFocus";
            _headerTextTextbox.TabIndex = 1;
            _alignmentComboBox = ControlFactory.ComboBox(false, false);
            _alignmentComboBox.TabIndex = 2;
            _formatComboBox = ControlFactory.ComboBox(false, false);
            _formatComboBox.TabIndex = 3;
            _sortingComboBox = ControlFactory.ComboBox(false, false);
            // Items come from the model's SortingValues and are displayed through their Name
            // property.
            _sortingComboBox.DisplayMember = "Name";
            _sortingComboBox.TabIndex = 4;

            var summariesPanel = this.CreateSummariesPanel();

            // Two columns: an auto-sized label column and an editor column that takes the
            // remaining width. Each inner array is one label/editor row.
            var panel = ControlFactory.TableLayoutEditors(
                new []
                {
                    ControlFactory.ColumnAuto(),
                    ControlFactory.ColumnPercent(100),
                },
                new []
                {
                    new Control[]
                    {
                        ControlFactory.Label(DataBindingWizardResources.TableColumnsHeaderTextLabel),
                        _headerTextTextbox
                    },
                    new Control[]
                    {
                        ControlFactory.Label(DataBindingWizardResources.TableColumnsAlignmentLabel),
                        _alignmentComboBox
                    },
                    new Control[]
                    {
                        ControlFactory.Label(DataBindingWizardResources.TableColumnsFormatLabel),
                        _formatComboBox
                    },
                    new Control[]
                    {
                        ControlFactory.Label(DataBindingWizardResources.SortingLabel),
                        _sortingComboBox
                    },
                    new Control[]
                    {
                        ControlFactory.Label(DataBindingWizardResources.TableColumnsSummariesLabel),
                        summariesPanel
                    }
                });
            panel.Dock = DockStyle.Fill;
            return panel;
        }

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

            // The summaries grid uses two column styles at 30 and 70 percent. In each tuple the
            // first index is only 0 or 1, matching those two columns, and the second runs from 0
            // to 2.
            return ControlFactory.DefaultTableLayout(
                2, 
                () => ControlFactory.DefaultRowStyle,
                styles =>
                {
                    styles.Add(ControlFactory.ColumnPercent(30));
                    styles.Add(ControlFactory.ColumnPercent(70));
                },
                new (Control, int, int)[]
                {
                    (_sumCheckBox, 0, 0),
                    (_countCheckBox, 0, 1),
                    (_minCheckBox, 0, 2),
                    (_averageCheckBox, 1, 0),
                    (_maxCheckBox, 1, 1),
                });
        }

        /// <summary>
        /// BindToModel must run first because it stores _viewModel, which UpdateSummaries reads.
        /// The null guard stops UpdateSummaries from dereferencing a missing model.
        /// </summary>
        protected override void OnSetViewModel(TableColumnOptions viewModel)
        {
            this.BindToModel(viewModel);
            if (viewModel != null) this.UpdateSummaries();
        }

        /// <summary>
        /// Min and max need a numeric or date field, sum and average need a numeric one, and count
        /// is always allowed. For a date field, min, max and count are enabled while sum and
        /// average are not. For a field that is neither numeric nor date, only count is enabled.
        /// </summary>
        private void UpdateSummaries()
        {
            _maxCheckBox.Enabled = _viewModel.IsNumericFieldType || _viewModel.IsDateFieldType;
            _sumCheckBox.Enabled = _viewModel.IsNumericFieldType;
            _minCheckBox.Enabled = _viewModel.IsNumericFieldType || _viewModel.IsDateFieldType;
            _averageCheckBox.Enabled = _viewModel.IsNumericFieldType;
            _countCheckBox.Enabled = true;
        }

        private void BindToModel(TableColumnOptions viewModel)
        {
            _viewModel = viewModel;
            if (viewModel != null)
            {
                // Clearing first keeps a later model from appending to the previous model's items.
                _sortingComboBox.Items.Clear();
                _sortingComboBox.Items.AddRange(viewModel.SortingValues.Cast<object>().ToArray());
                // Preselects the first entry so the box shows a value. The count check is needed
                // because setting SelectedIndex to 0 on an empty ComboBox throws
                // ArgumentOutOfRangeException.
                if (_sortingComboBox.Items.Count>0) _sortingComboBox.SelectedIndex = 0;
                _formatComboBox.Items.Clear();
                _formatComboBox.Items.AddRange(viewModel.FormatNames);
                if (_formatComboBox.Items.Count>0) _formatComboBox.SelectedIndex = 0;
                _alignmentComboBox.Items.Clear();
                _alignmentComboBox.Items.AddRange(viewModel.AlignmentNames);
                if (_alignmentComboBox.Items.Count>0) _alignmentComboBox.SelectedIndex = 0;
                // Bindings are created only after the item lists are filled. Each one pairs a
                // getter and setter for one model property with an adapter for its control, and
                // the IDisposable handles it returns are passed to AddBindings.
                AddBindings(new IDisposable[]
                {
                    viewModel.TwoWayBind(_sortingComboBox, m => m.SortingValue, (m, b) => m.SortingValue = b, new ComboBoxValueAdapter<SortingOption>(_sortingComboBox)),
                    viewModel.TwoWayBind(_formatComboBox, m => m.FormatType, (m, b) => m.FormatType = b, new ComboBoxValueAdapter<string>(_formatComboBox)),
                    viewModel.TwoWayBind(_alignmentComboBox, m => m.AlignmentType, (m, b) => m.AlignmentType = b, new ComboBoxValueAdapter<string>(_alignmentComboBox)),
                    viewModel.TwoWayBind(_headerTextTextbox, m => m.HeaderText, (m, b) => m.HeaderText = b, new TextBoxAdapter(_headerTextTextbox)),
                    viewModel.TwoWayBind(_sumCheckBox, m => m.IncludeSum, (m, b) => m.IncludeSum = b, new CheckBoxAdapter(_sumCheckBox)),
                    viewModel.TwoWayBind(_countCheckBox, m => m.IncludeCount, (m, b) => m.IncludeCount = b, new CheckBoxAdapter(_countCheckBox)),
                    viewModel.TwoWayBind(_minCheckBox, m => m.IncludeMin, (m, b) => m.IncludeMin = b, new CheckBoxAdapter(_minCheckBox)),
                    viewModel.TwoWayBind(_averageCheckBox, m => m.IncludeAverage, (m, b) => m.IncludeAverage = b, new CheckBoxAdapter(_averageCheckBox)),
                    viewModel.TwoWayBind(_maxCheckBox, m => m.IncludeMax, (m, b) => m.IncludeMax = b, new CheckBoxAdapter(_maxCheckBox))
                });
            }
            else
            {
                // With no model, only the combo selections are cleared. Their item lists, the
                // header text and the check boxes keep their last values.
                _sortingComboBox.SelectedItem = null;
                _formatComboBox.SelectedItem = null;
                _alignmentComboBox.SelectedItem = null;
            }
        }
    }
    #pragma warning restore 1591
}
