/*
 * Builds the data source picker: one captioned group per data source type the view model offers,
 * stacked vertically. Each group holds a four-column grid of tiles for the view model's buttons of
 * that type. Groups appear, and get tab order, in the order of AvailableDataSourceTypes, and tiles
 * fill their grid row by row.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.DataBindingWizard;
    using GrapeCity.ActiveReports.ReportsCore.Configuration;

    /// <exclude/>
    internal partial class DataSourceTypePanel : Panel
    {
    #region Constructors (1)

        internal DataSourceTypePanel(SelectDataSourceViewModel viewModel, BindingContext ui) : base()
        {
            this._viewModel = viewModel;
            _ui = ui;
            InitializeComponent();
        }

    #endregion Constructors

    #region Methods (3)

    #region Private Methods (3)

        /// <summary>
        /// Each group is docked to the top with a 15-pixel bottom margin and takes the next tab
        /// index, so tab order follows the available types.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            var groups = new List<GroupBox>();
            int tabIndex = 0;
            foreach (DataSourceType type in _viewModel.AvailableDataSourceTypes)
            {
                var panel = CreatePanelWithButtons(type);
                groups.Add(panel);
                panel.Padding = new Padding(3);
                panel.Margin = new Padding(0, 0, 0, 15);
                panel.Dock = DockStyle.Top;
                panel.TabIndex = tabIndex++;
            }

            var wizardPanel = _ui.VStack(groups.ToArray());
            Controls.Add(wizardPanel);
            BackColor = _ui.Colors.Window;
            VerticalScroll.Enabled = false;
            VerticalScroll.Visible = false;
            ResumeLayout(true);
        }

        private GroupBox CreatePanelWithButtons(DataSourceType type)
        {
            // Only the buttons whose DataSourceType matches this group go into its grid.
            var controlItemsFromType = _viewModel.ButtonsVM.Where(b => b.DataSourceType == type).ToArray();
            var controlItemSize = new Size(145, 44);
            var tablelayout = new TableLayoutPanel()
            {
                AutoSize = true,
                Dock = DockStyle.Top,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                ColumnCount = 4,
                RowCount = (int)Math.Ceiling(controlItemsFromType.Length / 4.0),
            };

            // Tab indexes restart at 0 in each grid, because each grid is its own tab container
            // inside its group.
            int tabIndex = 0;
            int x = 0;
            int y = 0;
            foreach (var itemVM in controlItemsFromType)
            {
                var button = new DataSourceTile(itemVM, _ui)
                {
                    Size = controlItemSize,
                    MinimumSize = controlItemSize,
                    Margin = new Padding(3),
                    Padding = new Padding(10, 3, 0, 3),
                    TabStop = true,
                    TabIndex = tabIndex++,
                };

                // x is the column and y the row; after the fourth tile x wraps to 0 and y moves
                // on, so the fifth tile lands at column 0, row 1.
                tablelayout.Controls.Add(button, x++, y);
                if (x >= 4)
                {
                    x = 0;
                    y++;
                }
            }

            var control = tablelayout.Controls.Cast<Control>().First();
            if (control != null)
                control.Name = "DefaultFocus";

            // The accessible name adds the type's name to a fixed prefix, so each group can be
            // told apart.
            var wizardPanel = _ui.Group(GetCaption(type), g => g.AccessibleName = "DataSourceSelectorPanel" + type.ToString());
            wizardPanel.Controls.Add(tablelayout);
            return wizardPanel;
        }

        /// <summary>
        /// Maps each known type to its resource caption; any other value gets an empty caption.
        /// </summary>
        private string GetCaption(DataSourceType type)
        {
            switch (type)
            {
                case DataSourceType.Database:
                    return DataBindingWizardResources.DataSourceTypeDataBase;
                case DataSourceType.File:
                    return DataBindingWizardResources.DataSourceTypeFile;
                case DataSourceType.WebApi:
                    return DataBindingWizardResources.DataSourceTypeWebApi;
                case DataSourceType.Programmatic:
                    return DataBindingWizardResources.DataSourceTypeProgrammatic;
                case DataSourceType.Custom:
                    return DataBindingWizardResources.DataSourceTypeCustom;
                default:
                    return string.Empty;
            }
        }

    #endregion Private Methods

    #endregion Methods
    }
}
