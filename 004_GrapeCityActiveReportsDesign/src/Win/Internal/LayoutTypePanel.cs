/*
 * Builds a row with a caption and two radio buttons that choose between a rows and a columns
 * layout for table groupings, and ties it to a TableGroupingsViewModel. CreateComponent is the
 * entry point: it makes the buttons, lays them out, names the panel "DefaultFocus", then checks
 * and binds the buttons. Only the rows button is bound. Both buttons sit in one container, so
 * checking columns unchecks rows, and the rows button's binding carries either choice to the
 * model.
 */
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using LayoutEditorBase = GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common.IGeneralComponent;
    using RowGroupingsViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TableGroupingsViewModel;
    internal class LayoutTypePanel : LayoutEditorBase
    {
        private RowGroupingsViewModel _groupingsViewModel;
        private RadioButton _rowsRadioButton;
        private RadioButton _columnsRadioButton;
        public LayoutTypePanel(RowGroupingsViewModel groupingsViewModel)
        {
            _groupingsViewModel = groupingsViewModel;
        }
        private TableLayoutPanel CreateControlsLayout()
        {
            var txt = DesignControlFactory.Label(DataBindingWizard.DataBindingWizardResources.LayoutCaption);
            // Top and bottom padding and margin are set to zero, while the right-hand values are
            // kept as they were.
            txt.Padding = new Padding(0, 0, txt.Padding.Right, 0);
            txt.Margin = new Padding(0, 0, txt.Margin.Right, 0);


            var layout = DesignControlFactory.TableLayoutEditors(
                new[] { DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnAuto()},
                new[] {
                    new Control[] {
                        txt,
                        _rowsRadioButton,
                        _columnsRadioButton
                    }
                });

            // The table's row styles are replaced by a single auto-sized row, so the panel is only
            // as tall as its controls.
            layout.RowStyles.Clear();
            layout.RowStyles.Add(DesignControlFactory.RowAuto());
            layout.Dock = DockStyle.Fill;

            return layout;
        }
        private TableLayoutPanel CreateLayout()
        {
            _rowsRadioButton = DesignControlFactory.RadioButton(DataBindingWizard.DataBindingWizardResources.LayoutRowsCaption);
            _rowsRadioButton.Margin = new Padding(2, 0, 2, 0);
            _columnsRadioButton = DesignControlFactory.RadioButton(DataBindingWizard.DataBindingWizardResources.LayoutColumnCaption);
            _columnsRadioButton.Margin = new Padding(2, 0, 2, 0);
            // The buttons must exist before CreateControlsLayout runs, because it places them into
            // the table cells.
            return CreateControlsLayout();
        }

        public TableLayoutPanel CreateComponent()
        {
            var layout = CreateLayout();
            layout.Name = "DefaultFocus";
            BindToModel();
            return layout;
        }

        void InitializeLayoutRadioButtons()
        {
            if (_groupingsViewModel.IsRowsLayout)
                _rowsRadioButton.Checked = true;
            else
                _columnsRadioButton.Checked = true;
        }

        private void BindToModel()
        {
            // The buttons are checked from the model before binding, so the starting state matches
            // IsRowsLayout and exactly one button is checked.
            InitializeLayoutRadioButtons();
            _groupingsViewModel.TwoWayBind(_rowsRadioButton, m => m.IsRowsLayout, (m, rb) =>
            {
                // Setting the flag is followed by UpdateGroupProperties with the same value, so
                // the groups' settings change along with the layout.
                m.IsRowsLayout = rb;
                m.UpdateGroupProperties(rb);
            }, new RadioButtonAdapter(_rowsRadioButton));
        }
    }
}
