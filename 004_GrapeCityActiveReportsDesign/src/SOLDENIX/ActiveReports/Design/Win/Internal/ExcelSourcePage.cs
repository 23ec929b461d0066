/*
 * Lays out the editor for an Excel data set step. It has an optional data set name row, radio
 * buttons for sheet, table or named range, a list of source values, and four row and column
 * options docked at the bottom. UpdateSource selects a matching list entry, and a flag stops it
 * from re-entering itself.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  using System;
  using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.DataBindingWizard;

    /// <exclude/>
    internal partial class ExcelSourcePage : ViewModelEditorBase<ExcelDataSetsStep>
    {
    #region Constructors (1)

        public ExcelSourcePage(BindingContext ui, bool showNamePanel = true) : base(ui)
        {
            _showNamePanel = showNamePanel;
            InitializeComponent();
        }

    #endregion Constructors

    #region Methods (2)

    #region Private Methods (2)

        private void InitializeComponent()
        {
            SuspendLayout();
            Padding = Padding.Empty;
            Margin = Padding.Empty;

            var panel1 = Ui.TableLayoutEditors(
                new[] { Ui.ColumnAuto(), Ui.ColumnFill() },
                new[]
                {
                    new Control[] { Ui.Label(DataBindingWizardResources.DataSetNameHeader), _nameTextBox = Ui.FocusedTextBox() }
                });

            var panel2 = Ui.TableLayoutEditors(
               new[] { Ui.ColumnFill(), Ui.ColumnFill(), Ui.ColumnAuto(), Ui.ColumnFill() },
               new[]
               {
                    new[] { _sheetRadioButton = Ui.RadioButton(DataBindingWizardResources.ExcelSheetSourceType), _tableRadioButton = Ui.RadioButton(DataBindingWizardResources.ExcelTableSourceType), _namedRangeRadioButton = Ui.RadioButton(DataBindingWizardResources.ExcelNamedRangeSourceType) }
               });

            _valuesList = new ListBox() { Dock = DockStyle.Fill, Margin = new Padding(0, 0, 1, 0) };
            TableLayoutPanel panel4 = Ui.TableLayoutEditors(
               new[] { Ui.ColumnPercent(51), Ui.ColumnPercent(49) },
               new[]
               {
                    new[] { _firstRowIsHeaderCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelFirstRowIsHeader), _skipHiddenRowsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipHiddenRows) },
                    new[] { _skipEmptyRowsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipEmptyRows), _skipHiddenColumnsCheckBox = Ui.CheckBox(DataBindingWizardResources.ExcelSkipHiddenColumns) }
               });
            panel4.Dock = DockStyle.Bottom;
            panel4.Margin = new Padding(0, 0, 0, 56);

            TableLayoutPanel wizardPanel;

            if (_showNamePanel)
            {
                wizardPanel = Ui.VStack(
                                panel1,
                                Ui.RowGap(),
                                panel2,
                                Ui.RowGap(),
                                _valuesList,
                                Ui.RowGap(),
                                panel4);
            }
            else
            {
                wizardPanel = Ui.VStack(
                                Ui.RowGap(),
                                panel2,
                                Ui.RowGap(),
                                _valuesList,
                                Ui.RowGap(),
                                panel4);
            }

            Controls.Add(wizardPanel);
            ResumeLayout(true);
        }

        /// <summary>
        /// Selects the first entry equal to item, ignoring case, and leaves the selection as it is
        /// when none matches. The finally block clears the flag on the early return too, and the
        /// flag blocks nested calls raised while the selection changes.
        /// </summary>
        private void UpdateSource(ListBox list, string item)
        {
            if (_internalUpdate)
                return;

            this._internalUpdate = true;
            try
            {
                foreach (object item2 in list.Items)
                {
                    string item3 = item2 as string;
                    if (null != item3 && item3.Equals(item, StringComparison.InvariantCultureIgnoreCase))
                    {
                        list.SelectedItem = item2;
                        return;
                    }
                }
            }
            finally
            {
                this._internalUpdate = false;
            }
        }

    #endregion Private Methods

    #endregion Methods
    }
}
