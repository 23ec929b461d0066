/*
 * Builds the first wizard step, where the user picks a data source. It makes one captioned group
 * box for each type in the view model's AvailableDataSourceTypes, and the boxes are stacked top to
 * bottom. Each box holds that type's buttons from ButtonsVM, laid out in a grid that wraps after
 * RowCapacity columns. Tab order follows type order across the boxes and button order inside each
 * box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal class DataSourceSelector : Panel
    {
        /// <summary>
        /// Used as the grid's column count, so buttons fill a row left to right and wrap after
        /// four.
        /// </summary>
        private const int RowCapacity = 4;
        private readonly SelectDataSourceViewModel _viewModel;
        private readonly DataWizardUiFactory _ui;

        internal DataSourceSelector(SelectDataSourceViewModel viewModel, DataWizardUiFactory ui)
        {
            this._viewModel = viewModel;
            this._ui = ui;
            // Runs after both fields are assigned, because building the controls reads the view
            // model and the UI factory.
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            List<GroupBox> groupBoxes = new List<GroupBox>();
            int tabIndex = 0;

            foreach (DataSourceType type in _viewModel.AvailableDataSourceTypes)
            {
                GroupBox groupBox = CreatePanelWithButtons(type);
                groupBoxes.Add(groupBox);
                groupBox.Padding = new Padding(3);
                groupBox.Margin = new Padding(0, 0, 0, 15);
                groupBox.Dock = DockStyle.Top;
                groupBox.TabIndex = tabIndex++;
            }

            Control[] controls = groupBoxes.ToArray();
            var table = DataWizardUiFactory.VStack(controls);

            this.Controls.Add(table);

            this.BackColor = _ui.Colors.Window;
            this.VerticalScroll.Enabled = false;
            this.VerticalScroll.Visible = false;

            this.ResumeLayout(true);
        }

        private GroupBox CreatePanelWithButtons(DataSourceType type)
        {
            // Keeps ButtonsVM order, which sets both the grid position and the tab order of each
            // button.
            var buttons = _viewModel.ButtonsVM.Where(x => x.DataSourceType == type).ToArray();
            var buttonSize = new Size(145, 44);
            
            // RowCount rounds up so a partial last row still gets a row; for example, 5 buttons
            // give ceil(5/4.0) = 2 rows.
            var table = new TableLayoutPanel()
            {
                AutoSize = true,
                Dock = DockStyle.Top,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                ColumnCount = RowCapacity,
                RowCount = (int)Math.Ceiling(buttons.Length / (float)RowCapacity),
            };

            int tabIndex = 0;
            int rowIndex = 0;
            int colIndex = 0;
            foreach (var btn in buttons)
            {
                var button = new DataSourceButton(btn, _ui)
                {
                    Size = buttonSize,
                    MinimumSize = buttonSize,
                    Margin = new Padding(3),
                    Padding = new Padding(10, 3, 0, 3),
                };

                button.TabStop = true;
                button.TabIndex = tabIndex;
                tabIndex++;

                // The column advances after each add and wraps at RowCapacity: the fourth button
                // goes to column 3 of row 0, and the fifth goes to column 0 of row 1.
                table.Controls.Add(button, colIndex++, rowIndex);
                if (colIndex >= RowCapacity)
                {
                    colIndex = 0;
                    rowIndex++;
                }
            }

            var firstChild = table.Controls.Cast<Control>().First();
            if (firstChild != null)
            {
                // Gives the first button in each group the name "DefaultFocus".
                firstChild.Name = "DefaultFocus";
            }
            
            GroupBox group = DataWizardUiFactory.Group(GetCaption(type),
                x => { x.AccessibleName = "DataSourceSelectorPanel" + type.ToString(); });
            
            group.Controls.Add(table);
            return group;
        }

        /// <summary>
        /// A type not listed here gets an empty caption.
        /// </summary>
        private string GetCaption(DataSourceType type)
        {
            return type switch
            {
                DataSourceType.DataBase => DataBindingWizardResources.DataSourceTypeDataBase,
                DataSourceType.File => DataBindingWizardResources.DataSourceTypeFile,
                DataSourceType.WebAPI => DataBindingWizardResources.DataSourceTypeWebApi,
                DataSourceType.Programmatic => DataBindingWizardResources.DataSourceTypeProgrammatic,
                DataSourceType.Custom => DataBindingWizardResources.DataSourceTypeCustom,
                _ => string.Empty,
            };
        }
    }
}
