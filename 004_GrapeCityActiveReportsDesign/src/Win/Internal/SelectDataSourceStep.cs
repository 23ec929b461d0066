/*
 * Builds the data source selection step as a header above a panel of group boxes, one group for
 * each type in the view model's AvailableDataSourceTypes. Each group lays out that type's buttons
 * as DataSourceItemControl tiles in a four-column grid. The first tile in each group is named
 * DefaultFocus, and tab order runs group by group and then tile by tile.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using static GrapeCity.ActiveReports.Design.Win.Internal.ControlFactory;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal partial class DataSourceSelectorView : BindingPanel
  {
    public DataSourceSelectorView(DataSourceSelectorViewModel viewModel, ControlFactory ui)
      : base(ui)
    {
      _viewModel = viewModel;

      InitializeComponent();
    }

    private void InitializeComponent()
    {
      SuspendLayout();

      Padding = Padding.Empty;
      Margin = new Padding(0, 3, 0, 3);

      AutoScaleMode = AutoScaleMode.Dpi;
      AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

      var header = Header(DataBindingWizardResources.SelectDataSourceTitle);

      var selector = new DataSourceTypePanel(_viewModel, Ui);
      (selector as Control).Dock = DockStyle.Fill;
      (selector as Control).Margin = new Padding(0, 3, 0, 3);

      var vstack = VStack(new[] { header, (selector as Control)! });
      Controls.Add(vstack);

      ResumeLayout(true);
    }
  }

  internal partial class DataSourceTypePanel : Panel
  {
    internal DataSourceTypePanel(DataSourceSelectorViewModel viewModel, ControlFactory ui)
    {
      _viewModel = viewModel;
      _ui = ui;

      InitializeComponent();
    }

    private void InitializeComponent()
    {
      SuspendLayout();

      var controls = new List<GroupBox>();

      int tabIndex = 0;
      foreach (DataSourceType dataSourceType in _viewModel.AvailableDataSourceTypes)
      {
        var panel = CreatePanelWithButtons(dataSourceType);
        controls.Add(panel);
        panel.Padding = new Padding(3);
        panel.Margin = new Padding(0, 0, 0, 15);
        panel.Dock = DockStyle.Top;
        panel.TabIndex = tabIndex++;
      }

      var vStackControls = controls.ToArray();
      var tablePanel = VStack(vStackControls);
      Controls.Add(tablePanel);

      BackColor = _ui.Colors.Window;
      VerticalScroll.Enabled = false;
      VerticalScroll.Visible = false;

      ResumeLayout(true);
    }

    private GroupBox CreatePanelWithButtons(DataSourceType type)
    {
      var buttons = _viewModel.ButtonsVM.Where(b => b.DataSourceType == type).ToArray();
      var panelSize = new System.Drawing.Size(145, 44);

      var table = new TableLayoutPanel
      {
        AutoSize = true,
        Dock = DockStyle.Top,
        Margin = Padding.Empty,
        Padding = Padding.Empty,
        ColumnCount = 4,
        RowCount = (int)System.Math.Ceiling(buttons.Length / 4f)
      };

      // Tab indexes restart at 0 in each group, so they only order the tiles within that group.
      int nextControlTabIndex = 0;
      int rowIndex = 0;
      int columnIndex = 0;
      foreach (var buttonsVM in buttons)
      {
        var selector = new DataSourceItemControl(buttonsVM, _ui)
        {
          Size = panelSize,
          MinimumSize = panelSize,
          Margin = new Padding(3),
          Padding = new Padding(10, 3, 0, 3)
        };

        Control control = selector;
        control.TabStop = true;
        control.TabIndex = nextControlTabIndex++;
        table.Controls.Add(control, columnIndex++, rowIndex);
        // After the fourth column the position wraps to column 0 of the next row.
        if (columnIndex >= 4)
        {
          columnIndex = 0;
          rowIndex++;
        }
      }

      var firstControl = table.Controls.Cast<Control>().FirstOrDefault();
      if (firstControl != null)
      {
        firstControl.Name = "DefaultFocus";
      }

      var panel = Group(
        caption: GetCaption(type),
        setter: o => o.AccessibleName = "DataSourceSelectorPanel" + type.ToString()
      );

      panel.Controls.Add(table);
      return panel;
    }

    /// <summary>
    /// Types not listed here get an empty group caption.
    /// </summary>
    private string GetCaption(DataSourceType type) => type switch
    {
      DataSourceType.DataBase => DataBindingWizardResources.DataSourceTypeDataBase,
      DataSourceType.File => DataBindingWizardResources.DataSourceTypeFile,
      DataSourceType.WebApi => DataBindingWizardResources.DataSourceTypeWebApi,
      DataSourceType.Program => DataBindingWizardResources.DataSourceTypeProgrammatic,
      DataSourceType.Custom => DataBindingWizardResources.DataSourceTypeCustom,
      _ => string.Empty,
    };
  }
}
