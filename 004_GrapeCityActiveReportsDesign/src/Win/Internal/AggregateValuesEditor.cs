/*
 * A WinForms panel that edits a TablixValuesGroup through four combo boxes: field, aggregate,
 * format and display. The constructor builds the layout once. Each time a view model is set, the
 * lists are refilled from it, the first entry of each is selected, and two-way bindings are added.
 * Picking a field writes both the group and source field names, then rebuilds the aggregate list
 * from the model.
 */
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class AggregateValuesEditor : ViewModelHostBase<TablixValuesGroup>
    {
        ComboBox _fieldComboBox;
        ComboBox _aggregateComboBox;
        ComboBox _formatComboBox;
        ComboBox _displayComboBox;

        /// <summary>
        /// The layout is built here, so the combo boxes exist before any view model arrives.
        /// </summary>
        public AggregateValuesEditor(ControlFactory controlFactory) : base(controlFactory)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Margin = Padding.Empty;
            Padding = Padding.Empty;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);

            DoubleBuffered = true;
            var layout = CreateLayout();
          
            Controls.Add(layout);
            ResumeLayout(true);
        }
        private TableLayoutPanel CreateLayout()
        {
            // The tab indexes 1–4 follow the row order, so Tab moves top to bottom.
            _fieldComboBox = ControlFactory.ComboBox(false, false);
            _fieldComboBox.Name = "DefaultFocus";
            _fieldComboBox.TabIndex = 1;
            _aggregateComboBox = ControlFactory.ComboBox(false, false);
            _aggregateComboBox.TabIndex = 2;
            _formatComboBox = ControlFactory.ComboBox(false, false);
            _formatComboBox.TabIndex = 3;
            _displayComboBox = ControlFactory.ComboBox(false, false);
            _displayComboBox.TabIndex = 4;

            // There are two columns: labels size to their text and the combo boxes take the
            // remaining width. Each inner array is one row, a label followed by its editor.
            var layout = ControlFactory.TableLayoutEditors(
                new[] {ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100)},
                new[]
                {
                    new Control[] {ControlFactory.Label(DataBindingWizardResources.TablixValuesField), _fieldComboBox},
                    new Control[] {ControlFactory.Label(DataBindingWizardResources.TablixValuesAggregate), _aggregateComboBox },
                    new Control[] {ControlFactory.Label(DataBindingWizardResources.TablixValuesFormat), _formatComboBox},
                    new Control[] {ControlFactory.Label(DataBindingWizardResources.TablixValuesDisplayAs), _displayComboBox}
                });
            layout.Dock = DockStyle.Fill;
            return layout;
        }

        /// <summary>
        /// Replaces the aggregate choices with the model's AggregateNames and selects the model's
        /// AggregateType.
        /// </summary>
        private void UpdatedAggregates(TablixValuesGroup viewModel)
        {
            // This guard covers a call made before CreateLayout has created the combo box.
            if (_aggregateComboBox is null)
            {
                return;
            }

            _aggregateComboBox.Items.Clear();
            _aggregateComboBox.Items.AddRange(viewModel.AggregateNames);
            // If AggregateType is not in the list, IndexOf gives -1, which leaves no item
            // selected.
            _aggregateComboBox.SelectedIndex = viewModel.AggregateNames.IndexOf(viewModel.AggregateType);
        }

        protected override void OnSetViewModel(TablixValuesGroup arg)
        {
            if (arg is not null)
            {
                _fieldComboBox.Items.Clear();
                // The field names are read from the ViewModel property, not from arg.
                _fieldComboBox.Items.AddRange(ViewModel.SelectedFields.Select((ISchemaField f) => f.Name).ToArray());
                if (_fieldComboBox.Items.Count > 0)
                {
                    _fieldComboBox.SelectedIndex = 0;
                }
                _formatComboBox.Items.Clear();
                _formatComboBox.Items.AddRange(arg.FormatNames);
                if (_formatComboBox.Items.Count > 0)
                {
                    _formatComboBox.SelectedIndex = 0;
                }
                // UpdatedAggregates selects the model's AggregateType, but the next lines then
                // select index 0 whenever the list is not empty.
                UpdatedAggregates(arg);
                if (_aggregateComboBox.Items.Count > 0)
                {
                    _aggregateComboBox.SelectedIndex = 0;
                }

                _displayComboBox.Items.Clear();
                _displayComboBox.Items.AddRange(arg.DisplayTypeNames);
                if (_displayComboBox.Items.Count > 0)
                {
                    _displayComboBox.SelectedIndex = 0;
                }

                // The default selections above are made before these bindings are added.
                AddBindings(
                    arg.TwoWayBind(_fieldComboBox, m => m.GroupName, (s, b) =>
                    {
                        // A field choice sets GroupName and SourceFieldName to the same name. It
                        // then refreshes the aggregate choices for the updated model.
                        s.GroupName = b;
                        s.SourceFieldName = b;
                        UpdatedAggregates(s);
                    }, new ComboBoxTextAdapter(_fieldComboBox)),
                    arg.TwoWayBind(_formatComboBox, m => m.FormatType, (s, b) => s.FormatType = b, new ComboBoxValueAdapter<string>(_formatComboBox)),
                    arg.TwoWayBind(_aggregateComboBox, m => m.AggregateType, (s, b) => s.AggregateType = b, new ComboBoxValueAdapter<string>(_aggregateComboBox)),
                    arg.TwoWayBind(_displayComboBox, m => m.DisplayType, (s, b) => s.DisplayType = b, new ComboBoxValueAdapter<string>(_displayComboBox)));
            }
            else
            {
                // With no view model, only the selections are cleared. The list items stay and no
                // bindings are added.
                _aggregateComboBox.SelectedItem = null;
                _formatComboBox.SelectedItem = null;
                _displayComboBox.SelectedItem = null;
                _fieldComboBox.SelectedItem = null;
            }
        }
    }
}
