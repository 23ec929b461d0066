/*
 * Supplies the smart-panel actions and command handlers for the sparkline designer. Commands are
 * bound through UICommand attributes, each naming a handler and, where one is given, a status
 * method that decides how the command appears. GetSortedActionItems merges the designer's general
 * actions with the items InferCommandItems adds. Delete acts on whichever chart part SparklineUI
 * has selected. Edit Group and Filters steer CreateWizard through SmartPanelTarget, and the type
 * commands rewrite the sparkline's Type property.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System.Collections;

namespace GrapeCity.ActiveReports.Dashboard.Design
{
    partial class SparklineChartDesigner
    {
        private sealed partial class SparklineChartActionList : DesignerActionList
        {
            /// <summary>
            /// Keeps the designer so the handlers can reach its private helpers and its
            /// SparklineUI.
            /// </summary>
            public SparklineChartActionList(SparklineChartDesigner designer)
                : base(designer.Component)
            {
                _designer = designer;
            }

            /// <summary>
            /// Starts from the designer's general action list and then lets InferCommandItems add
            /// to the same collection, so the general items come first.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var items = new DesignerActionItemCollection();
                foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
                {
                    items.Add(item);
                }
                InferCommandItems(this, items);
                return items;
            }

            /// <summary>
            /// Cut and paste return NoError and no data, without changing the chart.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateFormattingCommandStatus")]
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdateFormattingCommandStatus")]
            private CommandStatus OnCutOrPaste(ICollection args, out ICollection data)
            {
                data = null;
                return CommandStatus.NoError;
            }

            /// <summary>
            /// When the data adorner is hidden, the command is reported as unsupported and nothing
            /// is touched. Otherwise, a selected series value is cleared by assigning null, which
            /// the SeriesValue setter turns into removing its custom property. A selected grouping
            /// label is removed at its index. When the selection is the whole component rather than
            /// a chart part, nothing is deleted but NoError is still returned.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateFormattingCommandStatus")]
            private CommandStatus OnDelete(ICollection args, out ICollection data)
            {
                data = null;
                if (!_designer._chartUI.AreAdornersVisible)
                {
                    return CommandStatus.UnsupportedCommand;
                }
                var selection = _designer._chartUI.SelectedItem as SparklineUI.SelectedObject;
                if (selection != null)
                {
                    if (selection.SelectedType == SparklineUI.SelectedObjectType.SeriesValue)
                    {
                        _designer.SeriesValue = null;
                    }
                    else
                    {
                        _designer.RemoveGroupingExpressionAt(selection.SelectedIndex);
                    }
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// The first two flags are true only when the data adorner is visible and a chart part
            /// (the series value or a grouping label) is selected. The third flag is always false.
            /// </summary>
            CommandState UpdateFormattingCommandStatus(int commandId)
            {
                bool enabled = _designer._chartUI.SelectedItem is SparklineUI.SelectedObject;
                bool hidden = _designer._chartUI.AreAdornersVisible && enabled;
                bool supported = _designer._chartUI.AreAdornersVisible && enabled;
                return new CommandState(hidden, supported, false);
            }

            /// <summary>
            /// Sets SmartPanelTarget to EditGroup so CreateWizard opens the group edit page, then
            /// shows the designer action UI. The finally block puts the target back to HomePage
            /// even if ShowUI throws. When the service cannot be found, nothing is shown, but
            /// NoError is still returned.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 356, null, "Edit Group...", true, false, "")]
            private CommandStatus OnEditRange(ICollection args, out ICollection data)
            {
                data = null;
                DesignerActionUIService designerUIService = null;
                if (Component != null && Component.Site != null)
                {
                    designerUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                }
                if (designerUIService != null)
                {
                    try
                    {
                        _designer.SmartPanelTarget = SmartPanelPage.EditGroup;
                        designerUIService.ShowUI(Component);
                    }
                    finally
                    {
                        _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                    }
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Same pattern as the Edit Group command, with the Filters page as the target.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61463, "UpdateGridItemsPropertiesStatus")]
            private CommandStatus OnEditFilters(ICollection args, out ICollection data)
            {
                data = null;
                DesignerActionUIService designerUIService = null;
                if (Component != null && Component.Site != null)
                {
                    designerUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
                }
                if (designerUIService != null)
                {
                    try
                    {
                        _designer.SmartPanelTarget = SmartPanelPage.Filters;
                        designerUIService.ShowUI(Component);
                    }
                    finally
                    {
                        _designer.SmartPanelTarget = SmartPanelPage.HomePage;
                    }
                }
                return CommandStatus.NoError;
            }
            #region Charts

            /// <summary>
            /// Returns NoError without changing anything.
            /// </summary>
            private CommandStatus OnCommandSparklineType(ICollection args, out ICollection data)
            {
                data = null;
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Writes Line only when the current type differs, so choosing the active type leaves
            /// the property untouched. GetSparklineType reports Line for any non-constant type
            /// expression, so choosing Line while such an expression is set keeps that expression
            /// in place.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 357, null, "Line", true, false, "UpdateLineType")]
            private CommandStatus OnCommandLineType(ICollection args, out ICollection data)
            {
                data = null;
                var type = _designer.GetSparklineType();
                if (type != Rendering.Components.Sparkline.SparklineType.Line)
                {
                    _designer.SetSparklineType(Rendering.Components.Sparkline.SparklineType.Line);
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Same pattern as Line, for Area.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 358, null, "Area", true, false, "UpdateAreaType")]
            private CommandStatus OnCommandAreaType(ICollection args, out ICollection data)
            {
                data = null;
                var type = _designer.GetSparklineType();
                if (type != Rendering.Components.Sparkline.SparklineType.Area)
                {
                    _designer.SetSparklineType(Rendering.Components.Sparkline.SparklineType.Area);
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Same pattern as Line, for StackedBar, whose preview uses the first 8 placeholder
            /// values.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 359, null, "Stacked Bar", true, false, "UpdateStackedBarType")]
            private CommandStatus OnCommandStackedBarType(ICollection args, out ICollection data)
            {
                data = null;
                var type = _designer.GetSparklineType();
                if (type != Rendering.Components.Sparkline.SparklineType.StackedBar)
                {
                    _designer.SetSparklineType(Rendering.Components.Sparkline.SparklineType.StackedBar);
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Same pattern as Line, for Columns.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 360, null, "Columns", true, false, "UpdateColumnsType")]
            private CommandStatus OnCommandColumnsType(ICollection args, out ICollection data)
            {
                data = null;
                var type = _designer.GetSparklineType();
                if (type != Rendering.Components.Sparkline.SparklineType.Columns)
                {
                    _designer.SetSparklineType(Rendering.Components.Sparkline.SparklineType.Columns);
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Same pattern as Line, for Whiskers, whose preview uses the -1/0/1 values.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 361, null, "Whiskers", true, false, "UpdateWhiskersType")]
            private CommandStatus OnCommandWhiskersType(ICollection args, out ICollection data)
            {
                data = null;
                var type = _designer.GetSparklineType();
                if (type != Rendering.Components.Sparkline.SparklineType.Whiskers)
                {
                    _designer.SetSparklineType(Rendering.Components.Sparkline.SparklineType.Whiskers);
                }
                return CommandStatus.NoError;
            }

            /// <summary>
            /// The state reflects whether Line is the current type. It is also true while the type
            /// is a non-constant expression, because the designer reports Line then.
            /// </summary>
            CommandState UpdateLineType(int commandId)
            {
                return new CommandState(_designer.GetSparklineType() == Rendering.Components.Sparkline.SparklineType.Line);
            }

            /// <summary>
            /// Same comparison for Area. Each of these five status methods compares against a
            /// different type, so at most one of them matches at a time.
            /// </summary>
            CommandState UpdateAreaType(int commandId)
            {
                return new CommandState(_designer.GetSparklineType() == Rendering.Components.Sparkline.SparklineType.Area);
            }

            CommandState UpdateStackedBarType(int commandId)
            {
                return new CommandState(_designer.GetSparklineType() == Rendering.Components.Sparkline.SparklineType.StackedBar);
            }

            CommandState UpdateColumnsType(int commandId)
            {
                return new CommandState(_designer.GetSparklineType() == Rendering.Components.Sparkline.SparklineType.Columns);
            }

            CommandState UpdateWhiskersType(int commandId)
            {
                return new CommandState(_designer.GetSparklineType() == Rendering.Components.Sparkline.SparklineType.Whiskers);
            }
            #endregion
        }
    }
}
