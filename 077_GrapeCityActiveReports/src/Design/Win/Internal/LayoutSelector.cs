/*
 * Builds a single-row panel with a caption and two radio buttons that choose between rows and
 * columns layout for a shared RowsLayoutModel. CreateComponent must create the radio buttons
 * before placing them in the panel, and only then binds to the model. Binding first checks the
 * button that matches IsRowsLayout and then two-way binds the rows button. A change from the rows
 * button sets IsRowsLayout and then updates the model's group properties.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class LayoutSelector : ITableLayoutFactory
  {
    private RowsLayoutModel _layoutModel;
    private RadioButton _rowsRadioButton;
    private RadioButton _columnsRadioButton;

    public LayoutSelector(RowsLayoutModel viewModel)
    {
      this._layoutModel = viewModel;
    }

    private TableLayoutPanel CreateControlsLayout()
    {
      Label label = ControlFactory.Label(DataBindingWizardResources.LayoutCaption);
      // Top, bottom and left spacing are zeroed and the right spacing is kept, so the caption
      // lines up vertically with the radio buttons beside it.
      label.Padding = new Padding(0, 0, label.Padding.Right, 0);
      label.Margin = new Padding(0, 0, label.Margin.Right, 0);

      TableLayoutPanel panel = ControlFactory.TableLayoutEditors(
          new ColumnStyle[]
          {
          ControlFactory.ColumnAuto(),
          ControlFactory.ColumnAuto(),
          ControlFactory.ColumnAuto()
          },
          new Control[][]
          {
            new Control[]
            {
              label,
              this._rowsRadioButton,
              this._columnsRadioButton
            }
          });

      // The panel has just one row, so its row styles are replaced by a single auto-sized row.
      panel.RowStyles.Clear();
      panel.RowStyles.Add(ControlFactory.RowAuto());
      panel.Dock = DockStyle.Fill;
      return panel;
    }

    private TableLayoutPanel CreateLayout()
    {
      this._rowsRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.LayoutRowsCaption);
      this._rowsRadioButton.Margin = new Padding(2, 0, 2, 0);
      this._columnsRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.LayoutColumnCaption);
      this._columnsRadioButton.Margin = new Padding(2, 0, 2, 0);

      return this.CreateControlsLayout();
    }

    public TableLayoutPanel CreateComponent()
    {
      TableLayoutPanel selectedComponent = this.CreateLayout();
      selectedComponent.Name = "DefaultFocus";
      this.BindToModel();
      return selectedComponent;
    }

    private void InitializeLayoutRadioButtons()
    {
      // Exactly one button is checked at start, so the panel opens showing the model's current
      // layout.
      if (this._layoutModel.IsRowsLayout)
      {
        this._rowsRadioButton.Checked = true;
      }
      else
      {
        this._columnsRadioButton.Checked = true;
      }
    }

    private void BindToModel()
    {
      this.InitializeLayoutRadioButtons();
      // Only the rows button is bound; the columns button takes part only through the rows
      // button's checked state.
      this._layoutModel.TwoWayBind<RadioButton, RowsLayoutModel, bool>(
          this._rowsRadioButton,
          m => m.IsRowsLayout,
          (a, b) =>
          {
            a.IsRowsLayout = b;
            // Called after IsRowsLayout is set, so the group update sees the new layout value.
            a.UpdateGroupProperties(b);
          },
          new RadioButtonAdapter(this._rowsRadioButton));
    }
  }
}
