/*
 * Builds a panel of data source choice tiles grouped by data source type. For each type in the
 * view model's available types it makes a captioned group box holding a four-column grid of tiles
 * whose button view models match that type, then stacks the groups vertically. Within each group
 * the first tile is named DefaultFocus. Vertical scrolling is disabled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.ReportsCore.Configuration;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class DataSourceTypePanel : Panel
  {
    /// <summary>
    /// Columns per grid row; tiles wrap to a new row after this many.
    /// </summary>
    const int RowCapacity = 4;

    readonly DataSourceSelectionViewModel _viewModel;
    readonly ControlFactory _ui;

    internal DataSourceTypePanel(DataSourceSelectionViewModel viewModel, ControlFactory ui)
    {
      _viewModel = viewModel;
      _ui = ui;
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      SuspendLayout();
      var rowViews = new List<GroupBox>();
      var tabIndex = 0;
      foreach (var dataSourceType in _viewModel.AvailableDataSourceTypes)
      {
        var panel = CreatePanelWithButtons(dataSourceType);
        rowViews.Add(panel);
        panel.Padding = new Padding(3);
        panel.Margin = new Padding(0, 0, 0, 15);
        panel.Dock = DockStyle.Top;
        panel.TabIndex = tabIndex++;
      }

      var layout = ControlFactory.VStack(rowViews.ToArray());
      Controls.Add(layout);
      BackColor = _ui.Colors.Window;
      VerticalScroll.Enabled = false;
      VerticalScroll.Visible = false;
      ResumeLayout(true);
    }

    GroupBox CreatePanelWithButtons(DataSourceType type)
    {
      var buttons = _viewModel
        .ButtonsVM
        .Where(buttonVM => buttonVM.DataSourceType == type)
        .ToArray();

      var minSize = new Size(145, 44);
      // Rows are the ceiling of tiles over four, so 6 tiles give 2 rows and 0 tiles give 0 rows.
      var subLayout = new TableLayoutPanel()
      {
        AutoSize = true,
        Dock = DockStyle.Top,
        Margin = Padding.Empty,
        Padding = Padding.Empty,
        ColumnCount = RowCapacity,
        RowCount = (int)Math.Ceiling((buttons.Length / (float)RowCapacity)),
      };
      var tabIndex = 0;
      var column = 0;
      var row = 0;
      foreach (var buttonVM in buttons)
      {
        var button = new DataSourceTile(buttonVM, _ui)
        {
          Size = minSize,
          MinimumSize = minSize,
          Margin = new Padding(3),
          Padding = new Padding(10, 3, 0, 3),
        };
        button.TabStop = true;
        // Tab order restarts at 0 in each group, separate from the group's own tab index.
        button.TabIndex = tabIndex;
        tabIndex++;
        subLayout.Controls.Add(button, column++, row);
        // Wrapping here places tile i at column i % 4, row i / 4; for example, tile 5 lands at
        // column 1, row 1.
        if (column >= RowCapacity)
        {
          column = 0;
          row++;
        }
      }

      // Default focus elements should have the name DefaultFocus
      var defaultFocused = subLayout.Controls.Cast<Control>().FirstOrDefault();
      // A type with no matching buttons leaves the grid empty, so no tile gets the name.
      if (defaultFocused != null)
      {
        defaultFocused.Name = "DefaultFocus";
      }

      var result = ControlFactory.Group(GetCaption(type), (control) =>
      {
        // The accessible name embeds the enum member's name, e.g. DataSourceSelectorPanelFile.
        control.AccessibleName = $"DataSourceSelectorPanel{type.ToString()}";
      });
      result.Controls.Add(subLayout);
      return result;
    }

    private string GetCaption(DataSourceType type)
    {
      // Types not listed get an empty caption.
      return type switch
      {
        DataSourceType.DataBase => DataBindingWizardResources.DataSourceTypeDataBase,
        DataSourceType.File     => DataBindingWizardResources.DataSourceTypeFile,
        DataSourceType.WebAPI   => DataBindingWizardResources.DataSourceTypeWebApi,
        DataSourceType.Custom   => DataBindingWizardResources.DataSourceTypeCustom,
        DataSourceType.Programmatic => DataBindingWizardResources.DataSourceTypeProgrammatic,
        _                       => string.Empty,
      };
    }
  }
}
