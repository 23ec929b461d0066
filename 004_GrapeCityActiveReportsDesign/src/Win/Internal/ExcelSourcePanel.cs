/*
 * Lays out an Excel data set editor. From top to bottom it shows a name row (only when
 * showNamePanel is true), sheet, table and named-range radio buttons, a values list, and four row
 * and column filter check boxes docked at the bottom. UpdateSource selects the list entry that
 * matches a description.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal partial class ExcelSourcePanel : ViewModelHostBase<ExcelDataSetItem>
{
    public ExcelSourcePanel(ControlFactory designer, bool showNamePanel = true)
        : base(designer)
    {
        _showNamePanel = showNamePanel;
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        SuspendLayout();
        Padding = Padding.Empty;
        Margin = Padding.Empty;
        TableLayoutPanel tableLayoutPanel = ControlFactory.TableLayoutEditors(new ColumnStyle[2]
        {
            ControlFactory.ColumnAuto(),
            ControlFactory.ColumnFill()
        }, new Control[1][]
        {
            new Control[2]
            {
                ControlFactory.Label(DataBindingWizardResources.DataSetNameHeader),
                _nameTextBox = ControlFactory.FocusedTextBox()
            }
        });
        TableLayoutPanel tableLayoutPanel2 = ControlFactory.TableLayoutEditors(new ColumnStyle[4]
        {
            ControlFactory.ColumnFill(),
            ControlFactory.ColumnFill(),
            ControlFactory.ColumnAuto(),
            ControlFactory.ColumnFill()
        }, new Control[1][]
        {
            new Control[3]
            {
                _sheetRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.ExcelSheetSourceType),
                _tableRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.ExcelTableSourceType),
                _namedRangeRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.ExcelNamedRangeSourceType)
            }
        });
        _valuesList = new ListBox
        {
            Dock = DockStyle.Fill,
            Margin = new Padding(0, 0, 1, 0)
        };
        TableLayoutPanel tableLayoutPanel3 = ControlFactory.TableLayoutEditors(new ColumnStyle[2]
        {
            ControlFactory.ColumnPercent(51),
            ControlFactory.ColumnPercent(49)
        }, new Control[2][]
        {
            new Control[2]
            {
                _firstRowIsHeaderCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelFirstRowIsHeader),
                _skipHiddenRowsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipHiddenRows)
            },
            new Control[2]
            {
                _skipEmptyRowsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipEmptyRows),
                _skipHiddenColumnsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipHiddenColumns)
            }
        });
        tableLayoutPanel3.Dock = DockStyle.Bottom;
        tableLayoutPanel3.Margin = new Padding(0, 0, 0, 56);
        TableLayoutPanel dockPanel = (_showNamePanel ? ControlFactory.VStack(tableLayoutPanel, ControlFactory.RowGap(), tableLayoutPanel2, ControlFactory.RowGap(), _valuesList, ControlFactory.RowGap(), tableLayoutPanel3) : ControlFactory.VStack(ControlFactory.RowGap(), tableLayoutPanel2, ControlFactory.RowGap(), _valuesList, ControlFactory.RowGap(), tableLayoutPanel3));
        Controls.Add(dockPanel);
        ResumeLayout(performLayout: true);
    }

    private void UpdateSource(ListBox list, string? description)
    {
        if (_internalUpdate)
        {
            return;
        }
        // Setting SelectedItem can fire selection handlers, and the flag makes any nested call
        // return at once; finally clears the flag even if an exception is thrown.
        _internalUpdate = true;
        try
        {
            foreach (object item in list.Items)
            {
                // The match ignores case and the first match wins; a null description, or no
                // match, leaves the selection as it was.
                if (item is string text && text.Equals(description, StringComparison.InvariantCultureIgnoreCase))
                {
                    list.SelectedItem = item;
                    break;
                }
            }
        }
        finally
        {
            _internalUpdate = false;
        }
    }
}
