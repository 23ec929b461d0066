/*
 * Builds the wizard page for choosing a data source: a header above a list that groups
 * DataSourceItem tiles by data source type. DataSourceTypeList walks AvailableDataSourceTypes in
 * order. For each type it filters ButtonsVM to the buttons of that type and lays them out four per
 * row in a captioned group box. Tab indices restart at zero inside each group, and the first tile
 * of each group is named "DefaultFocus".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DataSourceSelectionPage : BindableControl
    {
        public DataSourceSelectionPage(DataSourceSelectionModel2 model, DesignControlFactory ui) : base(ui)
        {
            _viewModel = model;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Padding = Padding.Empty;
            Margin = new Padding(0, 3, 0, 3);

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            Label heading = DesignControlFactory.Header(DataBindingWizardResources.SelectDataSourceTitle);

            DataSourceTypeList control = new DataSourceTypeList(_viewModel, Ui)
            {
                Dock = DockStyle.Fill,
                Margin = new Padding(0, 3, 0, 3)
            };

            var panel = DesignControlFactory.VStack(heading, control);

            Controls.Add(panel);
            ResumeLayout(performLayout: true);
        }

        /// <summary>
        /// Assigned in the constructor before InitializeComponent, which passes it on to the type
        /// list.
        /// </summary>
        private DataSourceSelectionModel2 _viewModel;
    }

    internal class DataSourceTypeList : System.Windows.Forms.Panel
    {
        /// <summary>
        /// Despite its name, this is the number of columns, that is, the number of tiles per row.
        /// </summary>
        private const int RowCapacity = 4;
        private readonly DataSourceSelectionModel2 _viewModel;
        private readonly DesignControlFactory _ui;

        internal DataSourceTypeList(DataSourceSelectionModel2 viewModel, DesignControlFactory ui)
        {
            _viewModel = viewModel;
            _ui = ui;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            var groupBoxes = new List<GroupBox>();
            int tabIndex = 0;

            foreach (var type in _viewModel.AvailableDataSourceTypes)
            {
                var groupBox = CreatePanelWithButtons(type);
                groupBoxes.Add(groupBox);

                groupBox.Padding = new Padding(3);
                groupBox.Margin = new Padding(0, 0, 0, 15);
                groupBox.Dock = DockStyle.Top;
                groupBox.TabIndex = tabIndex++;
            }

            var panel = DesignControlFactory.VStack(groupBoxes.ToArray());

            Controls.Add(panel);
            BackColor = _ui.Colors.Window;
            VerticalScroll.Enabled = false;
            VerticalScroll.Visible = false;

            ResumeLayout(performLayout: true);
        }

        private GroupBox CreatePanelWithButtons(Configuration.DataSourceType type)
        {
            // Only buttons whose type appears in AvailableDataSourceTypes get a tile, each inside
            // the group for its type.
            var sources = _viewModel.ButtonsVM.Where(x => x.DataSourceType == type).ToArray();

            var sizeValue = new System.Drawing.Size(145, 44);

            var root = new TableLayoutPanel()
            {
                AutoSize = true,
                Dock = DockStyle.Top,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                ColumnCount = RowCapacity,
                RowCount = (int)Math.Ceiling(sources.Length / (float)RowCapacity)
            };

            int tabIndex = 0;
            int col = 0;
            int row = 0;
            foreach (var source in sources)
            {
                var control = new DataSourceItem(source, _ui) { Size = sizeValue, MinimumSize = sizeValue, Margin = new Padding(3), Padding = new Padding(10, 3, 0, 3) };
                control.TabStop = true;
                control.TabIndex = tabIndex;

                tabIndex++;
                // The column is post-incremented and wraps after four tiles. The 5th tile lands at
                // column 0, row 1, and the 6th at column 1, row 1.
                root.Controls.Add(control, col++, row);
                if (col >= RowCapacity)
                {
                    col = 0;
                    row++;
                }
            }

            // First() needs at least one tile for the type; with none it throws
            // InvalidOperationException.
            var first = root.Controls.Cast<Control>().First();
            if (first != null)
            {
                first.Name = "DefaultFocus";
            }

            // The group's accessible name is the prefix plus the enum value's name, e.g.
            // DataSourceSelectorPanelFile.
            var panel = DesignControlFactory.Group(GetCaption(type), x =>
            {
                x.AccessibleName = "DataSourceSelectorPanel" + type.ToString();
            });
            panel.Controls.Add(root);
            return panel;
        }

        private string GetCaption(Configuration.DataSourceType type)
        {
            string caption;

            // Maps the five known types to localized captions. Any other value gives an empty
            // caption.
            switch (type)
            {
                case Configuration.DataSourceType.DataBase:
                    caption = DataBindingWizardResources.DataSourceTypeDataBase;
                    break;
                case Configuration.DataSourceType.File:
                    caption = DataBindingWizardResources.DataSourceTypeFile;
                    break;
                case Configuration.DataSourceType.WebAPI:
                    caption = DataBindingWizardResources.DataSourceTypeWebApi;
                    break;
                case Configuration.DataSourceType.Programmatic:
                    caption = DataBindingWizardResources.DataSourceTypeProgrammatic;
                    break;
                case Configuration.DataSourceType.Custom:
                    caption = DataBindingWizardResources.DataSourceTypeCustom;
                    break;
                default:
                    caption = string.Empty;
                    break;
            }

            return caption;
        }
    }
}
