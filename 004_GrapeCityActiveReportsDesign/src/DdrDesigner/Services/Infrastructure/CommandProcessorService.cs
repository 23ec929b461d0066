/*
 * Routes each designer command, identified by a group Guid and a numeric ID, to whatever should
 * act on it: the focused code editor, an in-place text editor, the undo service, the layer
 * operations, or a command item taken from the designer action lists of the report, its current
 * section, its fixed page or the selected components. QueryStatus classifies a command with
 * TestCommand, then tries the layer status and then a command item found by report, fixed-page,
 * section or selection. Execute flushes the code editor for save commands, tries
 * ExecuteGlobalCommand, and otherwise resolves a command item for the selection, spreading it over
 * a multi-selection inside one designer transaction. Services are fetched from the provider on
 * first use and cached, and one BorderSpec keeps the border style, width and color between calls
 * so the border apply commands receive it.
 */
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    // The border style commands' state is Win.Internal's BorderDefaults.BorderSpec.
    using BorderStyles = GrapeCity.ActiveReports.Design.Win.Internal.BorderDefaults;
    // Its context menu and command group ids are the ones ReportDesignerCommandHandler reads from UIContexts.
    using CommandConstants = GrapeCity.ActiveReports.Design.Win.Internal.UIContexts;
    // The report helpers it calls (IsFplReport, GetFixedPageDefinition ...) are DesignerUtilities'.
    using Utils = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities;
    // The zoom list it offers is ZoomConverter's, as the Designer's zoom box shows it.
    using ZoomValues = GrapeCity.ActiveReports.Design.Win.Internal.ZoomConverter;
    // The font name and size lists it offers are SystemFonts2's, as the font editors show them.
    using Fonts = GrapeCity.ActiveReports.Design.Win.Internal.SystemFonts2;
    // The delete prompt (with its DontDisplay switch for batch deletions) is Win.Internal's DeletePrompt.
    using DeletePromptDialog = GrapeCity.ActiveReports.Design.Win.Internal.DeletePrompt;

    // The command items are the ones the action lists' GetCommandItem gives, as the kept ReportDesignerCommandHandler reads them.
    using DesignerUICommandItem = GrapeCity.ActiveReports.Design.Win.Internal.CommandActionItem;
    using DesignerActionService = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService;
    /// <summary>
    /// Answers status queries and runs commands for the report designer through ICommandTarget;
    /// Dispose detaches the nested code-editor processor from the editor's selection event.
    /// </summary>
    internal sealed class CommandProcessorService : ICommandTarget, IDisposable
    {
        /// <summary>
        /// Entries are tested in array order by ContextMenuId.IsApplicable and the first match
        /// wins, so a UI context may appear twice, first paired with a component type and later
        /// with null, as ChartUIContext and DvChartUIContext do. Several contexts share one menu,
        /// for example both matrix row and column contexts map to MatrixGroupHeaderContextMenu.
        /// When nothing matches, GetMenuIDForContext falls back to ReportsDefaultContextMenu.
        /// </summary>
        private static readonly ContextMenuId[] contextMenus =
        {
            new ContextMenuId(typeof(PageReportModel.Report), CommandConstants.ReportUIContext, CommandConstants.ReportContextMenu),
            new ContextMenuId(typeof(PageReportModel.ReportSection), CommandConstants.ReportSectionUIContext, CommandConstants.ReportSectionContextMenu),

            new ContextMenuId(typeof(PageReportModel.TextBox), CommandConstants.TextboxUIContext, CommandConstants.TextboxContextMenu),
            new ContextMenuId(typeof(PageReportModel.CheckBox), CommandConstants.CheckboxUIContext, CommandConstants.CheckboxContextMenu),
            new ContextMenuId(typeof(PageReportModel.Table), CommandConstants.TableRowUIContext, CommandConstants.TableRowContextMenu),
            new ContextMenuId(typeof(PageReportModel.Table), CommandConstants.TableColumnUIContext, CommandConstants.TableColumnContextMenu),
            new ContextMenuId(null, CommandConstants.TableCellUIContext, CommandConstants.TableCellContextMenu),
            new ContextMenuId(null, CommandConstants.MergedTableCellUIContext, CommandConstants.MergedTableCellContextMenu),
            new ContextMenuId(null, CommandConstants.ContainerTableCellUIContext, CommandConstants.ContainerTableCellContextMenu),
            new ContextMenuId(null, CommandConstants.MergedContainerTableCellUIContext, CommandConstants.MergedContainerTableCellContextMenu),

            new ContextMenuId(typeof(PageReportModel.Matrix), CommandConstants.MatrixRowUIContext, CommandConstants.MatrixGroupHeaderContextMenu),
            new ContextMenuId(typeof(PageReportModel.Matrix), CommandConstants.MatrixColumnUIContext, CommandConstants.MatrixGroupHeaderContextMenu),
            new ContextMenuId(null, CommandConstants.MatrixDynaColumnGroupUIContext, CommandConstants.MatrixDynaGroupContextMenu),
            new ContextMenuId(null, CommandConstants.MatrixDynaRowGroupUIContext, CommandConstants.MatrixDynaGroupContextMenu),
            new ContextMenuId(null, CommandConstants.MatrixStaticColumnGroupUIContext, CommandConstants.MatrixStaticGroupContextMenu),
            new ContextMenuId(null, CommandConstants.MatrixStaticRowGroupUIContext, CommandConstants.MatrixStaticGroupContextMenu),
            new ContextMenuId(null, CommandConstants.MatrixCellUIContext, CommandConstants.MatrixCellContextMenu),
            new ContextMenuId(null, CommandConstants.MatrixCornerUIContext, CommandConstants.MatrixCellContextMenu),

            new ContextMenuId(typeof(PageReportModel.Chart), CommandConstants.ChartUIContext, CommandConstants.ChartContextMenu),
            new ContextMenuId(typeof(PageReportModel.Chart), CommandConstants.ChartDataAdornerUIContext, CommandConstants.ChartDataAdornerContextMenu),
            new ContextMenuId(typeof(PageReportModel.Chart), CommandConstants.ChartSeriesAdornerUIContext, CommandConstants.ChartSeriesAdornerContextMenu),
            new ContextMenuId(typeof(PageReportModel.Chart), CommandConstants.ChartCategoriesAdornerUIContext, CommandConstants.ChartCategoriesAdornerContextMenu),

            new ContextMenuId(null, CommandConstants.BandedListUIContext, CommandConstants.BandedListContextMenu),
            new ContextMenuId(null, CommandConstants.BarcodeUIContext, CommandConstants.BarcodeContextMenu),
            new ContextMenuId(null, CommandConstants.ChartUIContext, CommandConstants.ChartContextMenu),
            new ContextMenuId(null, CommandConstants.MapLayersAdornerUIContext, CommandConstants.MapLayersAdornerContextMenu),
            new ContextMenuId(null, CommandConstants.BulletGraphUIContext, CommandConstants.BulletChartContextMenu),
            new ContextMenuId(null, CommandConstants.SparklineGraphUIContext, CommandConstants.SparklineChartContextMenu),
            new ContextMenuId(null, CommandConstants.CalendarUIContext, CommandConstants.CalendarContextMenu),
            new ContextMenuId(typeof(PageReportModel.FixedPage), CommandConstants.FixedPageUIContext, CommandConstants.FixedPageTabContextMenu),

            new ContextMenuId(null, CommandConstants.TablixColumnHierarchyUIContext, CommandConstants.TablixColumnHierarchyContextMenu),
            new ContextMenuId(null, CommandConstants.TablixRowHierarchyUIContext, CommandConstants.TablixRowHierarchyContextMenu),
            new ContextMenuId(null, CommandConstants.TablixBodyUIContext, CommandConstants.TablixBodyContextMenu),
            new ContextMenuId(null, CommandConstants.TablixCornerUIContext, CommandConstants.TablixCornerContextMenu),
            new ContextMenuId(null, CommandConstants.TablixColumnHeaderUIContext, CommandConstants.TablixColumnHeaderContextMenu),
            new ContextMenuId(null, CommandConstants.TablixRowHeaderUIContext, CommandConstants.TablixRowHeaderContextMenu),

            new ContextMenuId(null, CommandConstants.ListGridCellUIContext, CommandConstants.ListContextMenu),
            new ContextMenuId(null, CommandConstants.ListColumnHeaderUIContext, CommandConstants.ListColumnHeaderContextMenu),
            new ContextMenuId(null, CommandConstants.ListRowHeaderUIContext, CommandConstants.ListRowHeaderContextMenu),

            new ContextMenuId(typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), CommandConstants.DvChartUIContext, CommandConstants.DvChartContextMenu),
            new ContextMenuId(typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), CommandConstants.DvChartValuesUIContext, CommandConstants.DvChartValuesAdornerContextMenu),
            new ContextMenuId(typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), CommandConstants.DvChartCategoryUIContext, CommandConstants.DvChartCategoryAdornerContextMenu),
            new ContextMenuId(typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), CommandConstants.DvChartDetailsUIContext, CommandConstants.DvChartDetailsAdornerContextMenu),
            new ContextMenuId(typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), CommandConstants.DvChartColorUIContext, CommandConstants.DvChartColorAdornerContextMenu),
            new ContextMenuId(typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), CommandConstants.DvChartShapeUIContext, CommandConstants.DvChartShapeAdornerContextMenu),
            new ContextMenuId(typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), CommandConstants.DvChartSizeUIContext, CommandConstants.DvChartSizeAdornerContextMenu),
            new ContextMenuId(typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), CommandConstants.DvChartCustomLabelUIContext, CommandConstants.DvChartCustomLabelAdornerContextMenu),
            new ContextMenuId(typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), CommandConstants.DvChartPointerUIContext, CommandConstants.DvChartPointerAdornerContextMenu),
            new ContextMenuId(null, CommandConstants.DvChartUIContext, CommandConstants.DvChartContextMenu),
        };

        /// <summary>
        /// Created in the constructor, unlike the service fields below, and disposed together with
        /// this object.
        /// </summary>
        private readonly CodeEditorCommandProcessor _codeEditorCommandProcessor;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Filled on the first read of SelectionService; the action, UI, designer, host and undo
        /// fields below follow the same pattern, and a null result is looked up again on the next
        /// read.
        /// </summary>
        private ICoreSelectionTrackService _selectionService;
        private DesignerActionService designerActionService;
        private CoreUIService coreUIService;
        private IARDesignerService _eudService;
        /// <summary>
        /// Layer and fixed-page code reads this field directly; by then it has been filled, because
        /// those paths first go through ReportDesigner, which reads the DesignerHost property.
        /// </summary>
        private IDesignerHost designerHost;
        private UndoService undoService;

        /// <summary>
        /// The current border choice: commands 265, 267 and 269 set its style, width or color
        /// through BorderSpec.Set* by ref when given a value and read it back when given none, and
        /// Execute hands it, together with the ID, to commands 271 through 277 as their parameters.
        /// </summary>
        private BorderStyles.BorderSpec borderStyles;

        public CommandProcessorService(IServiceProvider serviceProvider)
        {
            // Every service lookup here and in the nested processor goes through this provider, so
            // a null one is rejected at once.
            if (serviceProvider == null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            _serviceProvider = serviceProvider;

            // Starts from the BorderDefaults style, width and color until a border command changes
            // them.
            borderStyles = new BorderStyles.BorderSpec(
                                    BorderStyles.DefaultStyle,
                                    BorderStyles.DefaultWidth,
                                    BorderStyles.DefaultColor);

            // The nested processor resolves CoreUIService from the provider on each query, so it
            // needs the provider rather than a ready editor.
            _codeEditorCommandProcessor = new CodeEditorCommandProcessor(serviceProvider);
        }


        /// <summary>
        /// Builds the context-menu command for a component shown in a UI context, using the first
        /// matching table entry or the default menu id; a negative id yields null instead of a
        /// CommandID.
        /// </summary>
        internal static CommandID GetMenuForContext(IComponent component, System.Guid uiContext)
        {
            var menu = GetMenuIDForContext(component, uiContext);
            if (menu < 0)
            {
                return null;
            }
            return new CommandID(CommandConstants.ReportsMenuGroup, menu);
        }

        /// <summary>
        /// Status is settled in stages: TestCommand's group check, then the layer commands, then a
        /// command item looked up for the report, the fixed page, the current report section or the
        /// selection, whichever kind the ID belongs to.
        /// </summary>
        public CommandStatus QueryStatus(CommandID command)
        {
            CommandStatus res = TestCommand(command, out var isGlobalCommand);
            // A global command already has its final status from TestCommand, and an unsupported
            // one needs no command-item lookup.
            if (isGlobalCommand || !res.IsSupported)
            {
                return res;
            }

            // QueryLayerCommandStatus answers with IsGroupKnown for the layer IDs it can decide;
            // every other command gets UnknownGroup there and continues to the lookups below.
            res = QueryLayerCommandStatus(command);
            if (res.IsGroupKnown)
            {
                return res;
            }

            DesignerUICommandItem commandItem;
            // Report-level IDs are answered by the root report's command item, whatever is
            // selected.
            if (IsReportCommand(command))
            {
                commandItem = GetCommandItemForReport(command);
            }
            else if (IsFplCommand(command))
            {
                // In a report without a fixed page, the fixed-page IDs are reported neither
                // enabled nor visible, going by the argument order used for the status built
                // below.
                if (!Utils.IsFplReport(DesignerHost.RootComponent as PageReport))
                {
                    return new CommandStatus(false, true, false, false, false);
                }

                commandItem = GetCommandItemForFplReport(command);
            }
            else if (IsReportSectionCommand(command))
            {
                commandItem = GetCommandItemForReportSection(command);
            }
            else
            {
                commandItem = GetCommandItemForSelection(command);
            }

            // The command item's own Enabled, Visible and Latched flags make up the status.
            if (commandItem != null)
            {
                var enabled = commandItem.Enabled;
                // Command 31, which the code editor runs as SelectAll, is disabled when the report
                // alone is selected.
                if (command.ID == 31
                    && SelectionService.PrimarySelection is PageReportModel.Report
                    && SelectionService.SelectionCount == 1)
                {
                    enabled = false;
                }
                return new CommandStatus(true, true, enabled, commandItem.Visible, commandItem.Latched);
            }
            // No command item means the command stays supported but without enabled or visible
            // state.
            return CommandStatus.SupportedCommand;
        }

        /// <summary>
        /// Report-section commands go to the section the root's ReportDefinitionDesigner currently
        /// shows; no action service or no current section gives null.
        /// </summary>
        private DesignerUICommandItem GetCommandItemForReportSection(CommandID command)
        {
            if (DesignerActionService == null)
                return null;
            var reportSection = (DesignerHost.GetDesigner(DesignerHost.RootComponent) as ReportDefinitionDesigner).CurrentReportSection;
            if (reportSection == null)
                return null;
            return GetCommandItemForComponent(reportSection, command);
        }

        /// <summary>
        /// Fixed-page commands go to the fixed page definition of the root PageReport's report; a
        /// missing action service, root PageReport or page gives null.
        /// </summary>
        private DesignerUICommandItem GetCommandItemForFplReport(CommandID command)
        {
            if (DesignerActionService == null)
            {
                return null;
            }

            if (!(DesignerHost.RootComponent is PageReport root))
            {
                return null;
            }

            var page = Utils.GetFixedPageDefinition(root.Report);
            if (page == null)
            {
                return null;
            }

            return GetCommandItemForComponent(page, command);
        }

        /// <summary>
        /// IDs 367, 368, 369 and 371 are the ones answered by the fixed page's command item.
        /// </summary>
        private static bool IsFplCommand(CommandID command)
        {
            return command.ID == 369
                   || command.ID == 368
                   || command.ID == 367
                   || command.ID == 371;
        }

        /// <summary>
        /// IDs 4609 through 4613 are the ones answered by the current report section's command
        /// item, both in QueryStatus and in ExecuteGlobalCommand.
        /// </summary>
        private static bool IsReportSectionCommand(CommandID command)
        {
            return command.ID == 4609
                   || command.ID == 4610
                   || command.ID == 4611
                   || command.ID == 4612
                   || command.ID == 4613;
        }

        /// <summary>
        /// Order matters: a save first flushes the code editor, global commands are tried next, and
        /// only then is a command item resolved for the selection; UnknownGroup comes back when
        /// none of them applies.
        /// </summary>
        public CommandStatus Execute(CommandID command, ICollection paramsIn, out ICollection paramsOut)
        {
            // Flushing here makes the code editor's pending edits reach the report before any of
            // the save IDs runs.
            if (IsSaveCommand(command))
            {
                FlushCodeEditor();
            }

            // A handled global command returns its own status and output, and the selection is not
            // consulted.
            if (ExecuteGlobalCommand(command, paramsIn, out paramsOut, out var globalStatus))
            {
                return globalStatus;
            }

            var commandItem = GetCommandItemForSelection(command);
            if (commandItem != null)
            {
                // The border apply commands 271 through 277 ignore whatever the caller passed and
                // receive the command ID and the stored BorderSpec instead, so the style, width
                // and color chosen earlier are applied.
                if (command.Guid == CommandConstants.ReportsUICommandsGroup)
                {
                    if (command.ID == 271 ||
                        command.ID == 272 ||
                        command.ID == 273 ||
                        command.ID == 274 ||
                        command.ID == 275 ||
                        command.ID == 276 ||
                        command.ID == 277)
                    {
                        paramsIn = new object[] {command.ID, borderStyles};
                    }
                }

                // With several components selected, commands that AppliesToSelection accepts run
                // once per selected component inside one transaction rather than only on the
                // resolved item.
                if (SelectionService.SelectionCount > 1 && AppliesToSelection(command, commandItem))
                {
                    return ApplyCommandToSelection(command, paramsIn, out paramsOut);
                }

                // A single-item run; any output is also handed to the ICommandHost, when the
                // provider has one, for ExecuteCommonCommand.
                var status = commandItem.Execute(command, paramsIn, out paramsOut);
                if (paramsOut != null)
                {
                    if (_serviceProvider.GetService(typeof(ICommandHost)) is ICommandHost commandHost)
                    {
                        commandHost.ExecuteCommonCommand(command, paramsOut);
                    }
                }
                return status;
            }
            return CommandStatus.UnknownGroup;
        }

        /// <summary>
        /// A command spreads over a multi-selection when its item belongs to the primary selection
        /// itself, when it is ID 374, or when it is a border command other than 271; 271 stays
        /// single because for a grid selection it is already answered by the parent table.
        /// </summary>
        private bool AppliesToSelection(CommandID command, DesignerUICommandItem commandItem)
        {
            return commandItem.RelatedComponent == SelectionService.PrimarySelection ||
                   command.ID == 374 ||
                   (IsBorderCommand(command) && command.ID != 271);
        }

        /// <summary>
        /// True when every non-null selected IReportComponent sits in a table or is a
        /// GridRowColumn; objects that are neither do not count against it, so an empty selection
        /// also gives true.
        /// </summary>
        private static bool IsGridSelection(ICollection collection)
        {
            //There could be the Report item (when root item is selected in Report Explorer)
            foreach (var component in collection)
            {
                if (component == null)
                    continue;
                if (component is IReportComponent selected && !Utils.IsHostedInTable(selected) && !(component is GridRowColumn))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sorts a command by group: isGlobalCommand is set for the ones ExecuteGlobalCommand
        /// handles without a selection, so QueryStatus stops there; other known IDs come back
        /// visible or supported, and an unknown group gives UnknownGroup.
        /// </summary>
        private CommandStatus TestCommand(CommandID command, out bool isGlobalCommand)
        {
            isGlobalCommand = false;
            if (command.Guid == CommandConstants.VSStandardMenuGroup)
            {
                // IDs 43 and 29 run Undo and Redo, and 44 and 30 run Undo(n) and Redo(n), in
                // ExecuteGlobalCommand; they are global whenever the code editor can take focus or
                // an undo service exists.
                if (command.ID == 43
                    || command.ID == 29
                    || command.ID == 44
                    || command.ID == 30)
                {
                    if (_codeEditorCommandProcessor.IsCodeEditorCanFocus || UndoService != null)
                    {
                        isGlobalCommand = true;
                        if (_codeEditorCommandProcessor.IsCodeEditorCanFocus)
                        {
                            // The code editor supports 43 and 29 only, so 44 and 30 fall through
                            // to the designer's undo state below.
                            var cmdStatus = _codeEditorCommandProcessor.TestCommand(command);
                            if (cmdStatus.IsSupported)
                            {
                                return cmdStatus;
                            }
                        }

                        bool visible;
                        // Enablement follows the focused in-place editor's CanUndo or CanRedo when
                        // one is editing the primary selection, and the undo service's lists
                        // otherwise; IDs 43 and 44 read the undo side, 29 and 30 the redo side.
                        if (SelectionService.PrimarySelection is IComponent)
                        {
                            var inPlaceEditor = CoreUIService.GetInPlaceEditor(
                                DesignerHost.GetDesigner(SelectionService.PrimarySelection as IComponent) as
                                    ReportComponentDesigner);
                            if (inPlaceEditor != null && inPlaceEditor.Focused)
                            {
                                visible = command.ID == 43 ||
                                          command.ID == 44
                                    ? inPlaceEditor.CanUndo
                                    : inPlaceEditor.CanRedo;
                            }
                            else
                            {
                                visible = command.ID == 43 ||
                                          command.ID == 44
                                    ? UndoService.HasUndoList
                                    : UndoService.HasRedoList;
                            }
                        }
                        else
                        {
                            visible = command.ID == 43 ||
                                      command.ID == 44
                                ? UndoService.HasUndoList
                                : UndoService.HasRedoList;
                        }
                        // The computed flag goes into the enabled slot of the status, with the
                        // command visible and not latched.
                        return new CommandStatus(true, true, visible, true, false);
                    }
                }
            }

            // The code editor gets the first say on IDs 15, 16, 17, 26 and 31, which it runs as
            // Copy, Cut, Delete, Paste and SelectAll, whenever it can take focus.
            if (command.Guid == CommandConstants.VSStandardMenuGroup)
            {
                if (_codeEditorCommandProcessor.IsCodeEditorCanFocus)
                {
                    if (command.ID == 15
                        || command.ID == 16
                        || command.ID == 17
                        || command.ID == 26
                        || command.ID == 31)
                    {
                        var cmdStatus = _codeEditorCommandProcessor.TestCommand(command);
                        if (cmdStatus.IsSupported)
                        {
                            isGlobalCommand = true;
                            return cmdStatus;
                        }
                    }
                }

                // The listed IDs are reported as visible designer commands and still go through
                // the command-item lookup in QueryStatus; 298, 299, 500 and 501 return lists from
                // ExecuteGlobalCommand and are therefore global, and any other ID in this group is
                // unsupported.
                switch (command.ID)
                {
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 11:
                    case 12:
                    case 13:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                    case 26:
                    case 31:
                    case 33:
                    case 35:
                    case 36:
                    case 37:
                    case 39:
                    case 46:
                    case 47:
                    case 48:
                    case 49:
                    case 51:
                    case 52:
                    case 69:
                    case 70:
                    case 71:
                    case 73:
                    case 74:
                    case 77:
                    case 81:
                    case 397:
                    case 2057:
                    case 2058:
                    case 2059:
                        return CommandStatus.VisibleCommand;
                    case 298:
                    case 299:
                    case 500:
                    case 501:
                        isGlobalCommand = true;
                        return CommandStatus.VisibleCommand;
                    default:
                        return CommandStatus.UnsupportedCommand;
                }
            }
            // IDs 256, 257, 258, 545 and 546 are run against the report by ExecuteGlobalCommand
            // and so are global; the border, zoom and other listed IDs are visible but still
            // resolved per item; any other ID stays supported.
            if (command.Guid == CommandConstants.ReportsUICommandsGroup)
            {
                switch (command.ID)
                {
                    case 256:
                    case 257:
                    case 258:
                    case 545:
                    case 546:
                        isGlobalCommand = true;
                        return CommandStatus.VisibleCommand;
                    case 384:
                    case 385:
                    case 386:
                    case 387:
                    case 388:
                        return CommandStatus.VisibleCommand;
                    case 265:
                    case 266:
                    case 267:
                    case 268:
                    case 269:
                    case 270:
                    case 271:
                    case 272:
                    case 273:
                    case 274:
                    case 275:
                    case 276:
                    case 277:
                        return CommandStatus.VisibleCommand;
                    case 363:
                    case 373:
                    case 527:
                        return CommandStatus.VisibleCommand;
                    default:
                        return CommandStatus.SupportedCommand;
                }
            }
            // Custom group commands are all accepted here and left to the command-item lookup.
            if (command.Guid == CommandConstants.CustomUICommandGroup)
            {
                return CommandStatus.SupportedCommand;
            }

            // IDs 1809 and 1810 of this group are reported visible, all others supported.
            if (command.Guid == CommandConstants.ArCommandGroup)
            {
                if (command.ID == 1809 ||
                    command.ID == 1810)
                {
                    return CommandStatus.VisibleCommand;
                }
                return CommandStatus.SupportedCommand;
            }
            return CommandStatus.UnknownGroup;
        }

        /// <summary>
        /// Hands the action to the designer implementation when the host offers one, then
        /// invalidates the command states so the UI picks up the changed mode or master report.
        /// </summary>
        private void ExecuteCommandViaImpl(DesignerAction action)
        {
            if (DesignerHost.GetService(typeof(IReportDesignerImpl)) is IReportDesignerImpl impl)
            {
                impl.ExecuteAction(action, null);
            }

            if (DesignerHost.GetService(typeof(ICommandsStatusService)) is ICommandsStatusService service)
            {
                service.InvalidateCommandsState();
            }
        }

        /// <summary>
        /// Returns whether the command was handled here; status starts as NoError and paramsOut as
        /// null, and a false result lets Execute go on to the selection lookup.
        /// </summary>
        private bool ExecuteGlobalCommand(CommandID command, ICollection paramsIn, out ICollection paramsOut, out CommandStatus status)
        {
            status = CommandStatus.NoError;
            paramsOut = null;
            var handled = false;
            if (command.Guid == CommandConstants.ReportsUICommandsGroup)
            {
                switch (command.ID)
                {
                    // Report-level IDs run on the root PageReport's report; a missing host, root
                    // report or command item leaves the command unhandled.
                    case 256:
                    case 257:
                    case 258:
                    case 259:
                    case 260:
                    case 373:
                    case 384:
                    case 385:
                    case 386:
                    case 388:
                    case 527:
                    case 545:
                    case 546:
                    case 4608:
                        {
                            if (DesignerHost == null)
                                break;
                            if (!(DesignerHost.RootComponent is PageReport pageReport) || pageReport.Report == null)
                                break;
                            var commandItem = GetCommandItemForComponent(pageReport.Report, command);
                            if (commandItem != null)
                            {
                                status = commandItem.Execute(command, paramsIn, out paramsOut);
                                handled = true;
                            }

                            break;
                        }
                    // Report-section IDs run on the section the root's designer currently shows;
                    // without a current section or command item the command is left unhandled.
                    case 4609:
                    case 4610:
                    case 4611:
                    case 4612:
                    case 4613:
                        {
                            var designer = DesignerHost.GetDesigner(DesignerHost.RootComponent) as ReportDefinitionDesigner;
                            if (designer?.CurrentReportSection == null)
                                break;
                            var commandItem = GetCommandItemForComponent(designer.CurrentReportSection, command);
                            if (commandItem == null)
                                break;
                            status = commandItem.Execute(command, paramsIn, out paramsOut);
                            handled = true;
                            break;
                        }
                    // Border style: a value in paramsIn is parsed by BorderSpec.SetStyle into the
                    // stored spec, and with no value the current localized style is returned. A
                    // rejected value sets an execution error status but leaves handled false.
                    case 265:
                        {
                            if (paramsIn?.Count > 0)
                            {
                                if (BorderStyles.BorderSpec.SetStyle(InputParamsToString(paramsIn), ref borderStyles))
                                {
                                    handled = true;
                                }
                                else
                                {
                                    status = CommandStatus.CreateExecutionError(
                                        Resources.CommonResources.InvalidBorderStyle);
                                }
                            }
                            else
                            {
                                // An empty or null style gives an empty output array instead of an
                                // array holding an empty string.
                                paramsOut = StringToOutputParams(borderStyles.LocalizedStyle);
                                handled = true;
                            }
                            break;
                        }

                    case 266:
                        //Gets internal border styles which perform visual representation
                        paramsOut = BorderStyles.BorderVisualStyles;
                        handled = true;
                        break;
                    // Border width works the same way as the style: set when a value is passed,
                    // read back when none is.
                    case 267:
                        {
                            if (paramsIn?.Count > 0)
                            {
                                if (BorderStyles.BorderSpec.SetWidth(InputParamsToString(paramsIn), ref borderStyles))
                                {
                                    handled = true;
                                }
                                else
                                {
                                    status = CommandStatus.CreateExecutionError(
                                        Resources.CommonResources.InvalidBorderWidth);
                                }
                            }
                            else
                            {
                                // The stored width is returned as the command's single output
                                // value.
                                paramsOut = StringToOutputParams(borderStyles.Width);
                                handled = true;
                            }
                            break;
                        }
                    // Returns the fixed list of border widths offered for choosing.
                    case 268:
                        paramsOut = BorderStyles.BorderWidths;
                        handled = true;
                        break;
                    // Border color works like style and width, except that SetColor also receives
                    // the service provider.
                    case 269:
                        {
                            if (paramsIn?.Count > 0)
                            {
                                if (BorderStyles.BorderSpec.SetColor(_serviceProvider,
                                    InputParamsToString(paramsIn),
                                    ref borderStyles))
                                {
                                    handled = true;
                                }
                                else
                                {
                                    status = CommandStatus.CreateExecutionError(
                                        Resources.CommonResources.InvalidBorderColor);
                                }
                            }
                            else
                            {
                                // The stored color is returned as the command's single output
                                // value.
                                paramsOut = StringToOutputParams(borderStyles.Color);
                                handled = true;
                            }
                            break;
                        }
                    // Returns the fixed list of border colors offered for choosing.
                    case 270:
                        paramsOut = BorderStyles.BorderColors;
                        handled = true;
                        break;
                    // The zoom choices come back as an array copy of ZoomConverter's value
                    // strings.
                    case 387:
                        paramsOut = ZoomValues.ValueStrings.ToArray();
                        handled = true;
                        break;
                    // The mouse-mode and master-report IDs have no output; they run through the
                    // designer implementation, which also refreshes the command states.
                    case 520:
                        ExecuteCommandViaImpl(DesignerAction.MouseModeSelect);
                        handled = true;
                        break;
                    case 521:
                        ExecuteCommandViaImpl(DesignerAction.MouseModePan);
                        handled = true;
                        break;
                    case 532:
                        ExecuteCommandViaImpl(DesignerAction.MouseModeMarqueeZoom);
                        handled = true;
                        break;
                    case 363:
                        ExecuteCommandViaImpl(DesignerAction.SetMasterReport);
                        handled = true;
                        break;
                    //Layers
                    case 2305:
                    // Layer IDs 2305, 2306 and 2308 through 2310; ExecuteLayerCommand reports
                    // false only when there is no report designer or no layer.
                    case 2306:
                    case 2308:
                    case 2309:
                    case 2310:
                        handled = ExecuteLayerCommand(command.ID, paramsIn, out paramsOut);
                        break;
                }
            }

            // When the code editor can take focus it tries the command first; its
            // ExecuteGlobalCommand reports through status, and only a supported status ends
            // processing here.
            if (command.Guid == CommandConstants.VSStandardMenuGroup)
            {
                if (_codeEditorCommandProcessor.IsCodeEditorCanFocus)
                {
                    var handledByCodeEditor = _codeEditorCommandProcessor.ExecuteGlobalCommand(command, out status);
                    if (status.IsSupported)
                    {
                        return handledByCodeEditor;
                    }

                }
                // Undo (43) and Redo (29) go to the first of: a focused in-place editor on the
                // primary selection, a focused text editor of an ITextEditorDesigner, then the
                // designer's undo service.
                if (command.ID == 43 || command.ID == 29)
                {
                    if (UndoService != null)
                    {
                        if (SelectionService.PrimarySelection is IComponent)
                        {
                            var inPlaceEditor =
                                CoreUIService.GetInPlaceEditor(
                                    DesignerHost.GetDesigner(SelectionService.PrimarySelection as IComponent)
                                        as ReportComponentDesigner);
                            if (inPlaceEditor != null && inPlaceEditor.Focused)
                            {
                                if (command.ID == 43)
                                {
                                    inPlaceEditor.Undo();
                                }
                                else
                                {
                                    inPlaceEditor.Redo();
                                }
                                status = CommandStatus.NoError;
                                return true;
                            }

                            // The primary selection's designer may host its own text editor
                            // instead of an in-place editor; its undo and redo take precedence
                            // over the designer-wide undo.
                            var designer = DesignerHost.GetDesigner(SelectionService.PrimarySelection as IComponent) as ITextEditorDesigner;
                            if (designer != null && designer.TextEditor.Focused)
                            {
                                if (command.ID == 43)
                                {
                                    designer.TextEditor.Editor.Undo();
                                }
                                else
                                {
                                    designer.TextEditor.Editor.Redo();
                                }
                                status = CommandStatus.NoError;
                                return true;
                            }
                        }
                        if (command.ID == 43)
                        {
                            UndoService.Undo();
                        }
                        else
                        {
                            UndoService.Redo();
                        }
                        status = CommandStatus.NoError;
                        return true;
                    }
                }
                // Undo and redo of several steps at once, with the step count taken from the
                // single parameter.
                if (command.ID == 44 || command.ID == 30)
                {
                    if (UndoService != null)
                    {
                        // With no parameter or not exactly one, one step is undone or redone; a
                        // single null parameter gives -1. For example, paramsIn holding the boxed
                        // int 3 makes ID 44 call Undo(3).
                        var param = paramsIn == null || paramsIn.Count != 1 ? 1 : InputParams<int>(paramsIn) ?? -1;
                        if (command.ID == 44)
                        {
                            UndoService.Undo(param);
                        }
                        else
                        {
                            UndoService.Redo(param);
                        }
                        status = CommandStatus.NoError;
                        return true;
                    }

                }

                // List queries: 500 and 501 return the font names and sizes, 298 and 299 the undo
                // and redo step names; the latter two count as handled even without an undo
                // service, leaving paramsOut null.
                switch (command.ID)
                {
                    case 500:
                        paramsOut = Fonts.NameList;
                        handled = true;
                        break;
                    case 501:
                        paramsOut = Fonts.SizeList;
                        handled = true;
                        break;
                    case 298:
                        if (UndoService != null)
                        {
                            paramsOut = UndoService.GetUndoListNames();
                        }
                        handled = true;
                        break;
                    case 299:
                        if (UndoService != null)
                        {
                            paramsOut = UndoService.GetRedoListNames();
                        }
                        handled = true;
                        break;
                }
            }

            return handled;
        }

        /// <summary>
        /// The designer of the root PageReport's report, looked up again on every read and null
        /// when the root is not a PageReport.
        /// </summary>
        private ReportDesigner ReportDesigner
        {
            get
            {
                if (!(DesignerHost.RootComponent is PageReport pageReport))
                {
                    return null;
                }
                return DesignerHost.GetDesigner(pageReport.Report) as ReportDesigner;
            }
        }

        /// <summary>
        /// Answers status for the layer IDs without consulting command items; with no report
        /// designer, no layers or a layer that cannot be removed, UnknownGroup sends the query on
        /// to the usual lookups.
        /// </summary>
        private CommandStatus QueryLayerCommandStatus(CommandID command)
        {
            if (command.Guid != CommandConstants.ReportsUICommandsGroup || ReportDesigner == null)
                return CommandStatus.UnknownGroup;

            //For initial population report contains no layers
            //We must return UnknownGroup to handle level commands in GetCommandItemForSelection()
            var layers = ReportDesigner.DesignerProperties.Layers;
            if (layers.Count == 0)
                return CommandStatus.UnknownGroup;

            // The active layer is found by case-insensitive name, and the first layer stands in
            // when ActiveLayer names none of them.
            var layerDesigner = layers.FirstOrDefault(l => string.Equals(l.Name, ReportDesigner.ActiveLayer, StringComparison.InvariantCultureIgnoreCase)) ?? layers[0];
            var result = new CommandStatus(true, true, true, true, false);
            switch (command.ID)
            {
                case 2305:
                case 2308:
                case 2309:
                case 2310:
                    return result;
                case 2306:
                    // Removal is offered only when the layer collection allows removing the active
                    // layer.
                    if (layers.CanRemove(layerDesigner))
                    {
                        return result;
                    }
                    break;
            }
            return CommandStatus.UnknownGroup;
        }

        /// <summary>
        /// Runs the layer commands 2305 (add), 2306 (delete), 2308 and 2309 (reorder the layer's
        /// items) and 2310 (set or read the active layer); each change happens in a designer
        /// transaction so it can be undone as one step.
        /// </summary>
        private bool ExecuteLayerCommand(int commandId, ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;

            if (ReportDesigner == null)
                return false;

            var layers = ReportDesigner.DesignerProperties.Layers;
            if (layers.Count == 0)
                return false;

            var activeLayer = layers.FirstOrDefault(l => string.Equals(l.Name, ReportDesigner.ActiveLayer, StringComparison.InvariantCultureIgnoreCase)) ?? layers[0];

            // Makes a layer the active one by name and selects its designer, so the rest of the UI
            // shows it.
            Action<GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner.LayerDesigner> makeActive = layerDesigner =>
            {
                ReportDesigner.ActiveLayer = layerDesigner.Name;
                SelectionService.SetSelectedComponents(new[] { layerDesigner }, SelectionTypes.Replace);
            };

            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner.LayerDesigner newLayer;
            switch (commandId)
            {
                case 2305:

                    // The new layer takes the name from the first parameter when one is given;
                    // makeActive runs after the commit so the selection change stays out of the
                    // transaction.
                    using (var transaction = designerHost.CreateTransaction("Add layer"))
                    {
                        var name = InputParamsToString(paramsIn);
                        if (!string.IsNullOrEmpty(name))
                        {
                            newLayer = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner.LayerDesigner(layers, new Layer());
                            newLayer.NameProperty.SetValue(newLayer, name);
                            layers.AddWithNotify(newLayer);
                        }
                        else
                        {
                            //Add command on report explorer should invoke attached action
                            layers.AddWithNotify();
                            newLayer = layers.Last();
                        }
                        transaction.Commit();
                    }
                    makeActive(newLayer);
                    break;
                // Deleting a layer asks for confirmation, deletes every report item on it in all
                // sections or fixed pages, removes the layer, and then activates the layer now at
                // the removed position.
                case 2306:
                    {
                        //Also called by Report explorer remove command
                        if (layers.CanRemove(activeLayer))
                        {
                            if (!DeletePromptDialog.CheckIfUserCancelledDeletion(activeLayer.Name))
                            {
                                // The index is kept to choose the next active layer. For example,
                                // with three layers, removing index 2 leaves two, and 2 exceeds
                                // the last index 1, so the last layer is chosen; removing index 0
                                // activates the layer that was second.
                                var removedIndex = layers.IndexOf(activeLayer);
                                using (var transaction = designerHost.CreateTransaction("Delete layer"))
                                {
                                    // Items are deleted with the delete prompt suppressed, since
                                    // the user already confirmed the layer deletion.
                                    Action<PageReportModel.ReportComponentContainer> action = container =>
                                    {
                                        DeleteItems(AllLayerItemsForDelete(activeLayer.Name, container).ToArray(), true);
                                    };

                                    if (IsFpl())
                                    {
                                        ForeachFplPage(action);
                                    }
                                    else
                                    {
                                        ForeachSection(action);
                                    }
                                    ReportDesigner.DesignerProperties.Layers.RemoveWithNotify(activeLayer);
                                    transaction.Commit();
                                }
                                makeActive(removedIndex > layers.Count - 1 ? layers.Last() : layers[removedIndex]);
                            }
                        }
                        break;
                    }
                case 2308:
                case 2309:
                    // The layer's items in each container are selected and the same ID is rerun in
                    // the standard menu group, where GetCommandItemForSelection maps 2308 to 33
                    // and 2309 to 11 and runs them for the topmost items, all inside one
                    // transaction.
                    using (var transaction = designerHost.CreateTransaction("Layer z-index"))
                    {
                        Action<PageReportModel.IReportComponentContainer> action = items =>
                        {
                            var layerItems =
                                AllLayerItems(activeLayer.Name, items, item => item)
                                    .ToList();
                            SelectionService.SetSelectedComponents(layerItems, SelectionTypes.Replace);
                            Execute(new CommandID(CommandConstants.VSStandardMenuGroup, commandId), null, out var _);
                        };

                        // A fixed-page report is handled page by page, every other report through
                        // the report itself as one container.
                        if (IsFpl())
                        {
                            ForeachFplPage(page =>
                            {
                                action(page);
                            });
                        }
                        else
                        {
                            action(ReportDesigner.Report);
                        }

                        transaction.Commit();
                        break;
                    }
                case 2310:
                    {
                        // With a name, the layer with that case-insensitive name becomes active
                        // and an unknown name changes nothing; with no name, the active layer's
                        // name is returned.
                        var name = InputParamsToString(paramsIn);
                        if (!String.IsNullOrEmpty(name))
                        {
                            var selected = layers.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.InvariantCultureIgnoreCase));
                            if (selected != null)
                            {
                                makeActive(selected);
                            }
                        }
                        else
                        {
                            paramsOut = new[] { ReportDesigner.ActiveLayer };
                        }
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Decides whether layer work goes through fixed pages or report sections, based on the
        /// report designer's report.
        /// </summary>
        private bool IsFpl()
        {
            return Utils.IsFplReport(ReportDesigner.Report);
        }

        /// <summary>
        /// Visits each section's page header, body and page footer in that order, skipping a header
        /// or footer that is null.
        /// </summary>
        private void ForeachSection(Action<PageReportModel.ReportComponentContainer> action)
        {
            foreach (var reportSection in ReportDesigner.Report.ReportSections)
            {
                if (reportSection.Page.PageHeader != null)
                {
                    action(reportSection.Page.PageHeader);
                }
                action(reportSection.Body);
                if (reportSection.Page.PageFooter != null)
                    action(reportSection.Page.PageFooter);
            }
        }

        /// <summary>
        /// Visits every fixed page: each page descriptor is selected and command 370 is executed
        /// with its index and true before the action runs on its page. Afterwards command 370 is
        /// executed again with the index that was active before the loop.
        /// </summary>
        private void ForeachFplPage(Action<PageReportModel.ReportComponentContainer> action)
        {
            var fixedPage = Utils.GetFplDesigner(ReportDesigner.Report, designerHost);
            var current = fixedPage.PageDescriptors.IndexOf(fixedPage.ActivePageDescriptor);

            for (int i = 0; i < fixedPage.PageDescriptors.Count; i++)
            {
                var descriptor = fixedPage.PageDescriptors[i];
                SelectionService.SetSelectedComponents(new[] { descriptor }, SelectionTypes.Replace);
                Execute(new CommandID(CommandConstants.ReportsUICommandsGroup, 370), new ArrayList() { i, true }, out var _);
                action(descriptor.Page);
            }
            Execute(new CommandID(CommandConstants.ReportsUICommandsGroup, 370), new[] { current }, out var _);
        }

        /// <summary>
        /// Deletes report items by selecting each group of siblings and executing ID 17, the delete
        /// command; objects that are not ReportItem are skipped. The delete prompt's DontDisplay
        /// switch is restored in finally, so an exception does not leave the prompt suppressed.
        /// </summary>
        private void DeleteItems(ICollection items, bool suppresPrompt)
        {
            var current = DeletePromptDialog.DontDisplay;

            try
            {
                if (suppresPrompt)
                {
                    DeletePromptDialog.DontDisplay = true;
                }

                // Grouping by parent keeps each selection to items of one container, which the
                // single delete per group then acts on.
                foreach (var pair in items.OfType<ReportItem>().GroupBy(i => i.Parent))
                {
                    SelectionService.SetSelectedComponents(pair.ToList(), SelectionTypes.Replace);
                    Execute(new CommandID(CommandConstants.VSStandardMenuGroup, 17), null, out var _);
                }
            }
            finally
            {
                DeletePromptDialog.DontDisplay = current;
            }
        }

        /// <summary>
        /// Yields, through the selector, every item on the named layer, compared
        /// case-insensitively, at any depth; a matching container is yielded and then searched too,
        /// and a FixedPage is never yielded but its contents are searched.
        /// </summary>
        private IEnumerable<T> AllLayerItems<T>(string layerName, PageReportModel.IReportComponentContainer container, System.Func<ReportItem, T> action)
        {
            foreach (var component in container.Components)
            {
                if (component is ReportItem item && string.Equals(item.LayerName, layerName, StringComparison.InvariantCultureIgnoreCase) &&
                    !(item is PageReportModel.FixedPage))
                {
                    yield return action(item);
                }

                var itemsContainer = component as PageReportModel.IReportComponentContainer;
                if (itemsContainer != null)
                {
                    foreach (var child in AllLayerItems(layerName, itemsContainer, action))
                    {
                        yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike AllLayerItems, a container on the layer is yielded without its children, because
        /// deleting it takes them along; containers off the layer are searched. For example, a
        /// rectangle on layer A holding a text box on A yields only the rectangle, while a
        /// rectangle on B holding that text box yields the text box.
        /// </summary>
        private IEnumerable<ReportItem> AllLayerItemsForDelete(string layerName, PageReportModel.IReportComponentContainer container)
        {
            foreach (var component in container.Components)
            {
                var reportItem = component as ReportItem;
                var onLayer = reportItem != null && string.Equals(reportItem.LayerName, layerName, StringComparison.InvariantCultureIgnoreCase) &&
                              !(reportItem is PageReportModel.FixedPage);
                var itemsContainer = component as PageReportModel.IReportComponentContainer;
                if (itemsContainer != null && !onLayer)
                {
                    foreach (var reportItemOnlayer in AllLayerItemsForDelete(layerName, itemsContainer))
                    {
                        yield return reportItemOnlayer;
                    }
                }

                if (onLayer)
                {
                    yield return reportItem;
                }
            }
        }

        private ICoreSelectionTrackService SelectionService
        {
            get
            {
                if (_selectionService == null)
                {
                    _selectionService = _serviceProvider.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
                }
                return _selectionService;
            }
        }

        private DesignerActionService DesignerActionService
        {
            get
            {
                if (designerActionService == null)
                {
                    designerActionService = _serviceProvider.GetService(typeof(DesignerActionService)) as DesignerActionService;
                }
                return designerActionService;
            }
        }

        private CoreUIService CoreUIService
        {
            get
            {
                if (coreUIService == null)
                {
                    coreUIService = _serviceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
                }
                return coreUIService;
            }
        }

        private IARDesignerService EudService
        {
            get
            {
                if (_eudService == null)
                {
                    // Fetched through the generic GetService extension, unlike the other lookups
                    // here.
                    _eudService = _serviceProvider.GetService<IARDesignerService>();
                }
                return _eudService;
            }
        }

        private IDesignerHost DesignerHost
        {
            get
            {
                if (designerHost == null)
                {
                    designerHost = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
                }
                return designerHost;
            }
        }

        /// <summary>
        /// The null-forgiving operator only silences the compiler, so this can still be null;
        /// callers test it before use.
        /// </summary>
        private UndoService UndoService =>
            undoService ??= (_serviceProvider.GetService(typeof(UndoService)) as UndoService)!;

        private DesignerUICommandItem GetCommandItemForComponent(IComponent component, CommandID command)
        {
            return GetCommandItemForComponent(DesignerActionService, component, command);
        }

        /// <summary>
        /// Searches the component's action lists from last to first and returns the first command
        /// item for the command, so later lists take precedence; no action lists or no match gives
        /// null. The action service is dereferenced, so callers must check it is present.
        /// </summary>
        internal static DesignerUICommandItem GetCommandItemForComponent(DesignerActionService designerActionService, IComponent component, CommandID command)
        {
            var actions = designerActionService.GetComponentActions(component);
            if (actions != null)
            {
                for (var i = actions.Count - 1; i >= 0; i--)
                {
                    var cmdItem = actions[i].GetCommandItem(command);
                    if (cmdItem != null)
                    {
                        return cmdItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Report-level commands are resolved against the report of the root PageReport; no action
        /// service or no PageReport root gives null.
        /// </summary>
        private DesignerUICommandItem GetCommandItemForReport(CommandID command)
        {
            if (DesignerActionService == null)
            {
                return null;
            }
            if (DesignerHost.RootComponent is PageReport report)
            {
                return GetCommandItemForComponent(report.Report, command);
            }
            return null;
        }

        /// <summary>
        /// Finds the command item for the current selection: it applies special cases for border,
        /// layout, formatting, select-all and multi-selection commands and then walks up the parent
        /// chain from the primary selection until some ancestor supplies an item or the search is
        /// cut off.
        /// </summary>
        private DesignerUICommandItem GetCommandItemForSelection(CommandID command)
        {
            if (SelectionService == null || DesignerActionService == null)
            {
                return null;
            }
            var selectedItem = SelectionService.PrimarySelection as IComponent;
            var rc = selectedItem as ReportComponent;
            // Border command 271 on a selection made of table cells or rows and columns is sent to
            // the parent table, so the table's own handler applies it.
            if (command.ID == 271 && IsGridSelection(SelectionService.GetSelectedComponents()))
            {
                var dataRegion = GetParentDataRegion(selectedItem);
                if (dataRegion != null)
                {
                    if (dataRegion is PageReportModel.Table)
                    {
                        return GetCommandItemForComponent(dataRegion, command);
                    }
                }
            }
            // Layout commands: 2308 and 2309 climb to the topmost component below a Page or Body
            // and continue as standard IDs 33 and 11; other layout commands need
            // Utils.CanLayoutComponent to accept the selection.
            if (IsLayoutCommand(command))
            {
                if (command.ID == 2308 || command.ID == 2309)
                {
                    while (rc != null && rc.Parent != null && !(rc is PageReportModel.Page || rc is PageReportModel.Body))
                    {
                        selectedItem = rc.Parent;
                        rc = selectedItem as ReportComponent;
                    }

                    command = new CommandID(CommandConstants.VSStandardMenuGroup, command.ID == 2308 ? 33 : 11);
                }
                else if (!Utils.CanLayoutComponent(DesignerHost, selectedItem))
                {
                    return null;
                }
            }

            // Some commands must behave differently while text is being edited: a focused in-place
            // editor counts, and an active text editor of an ITextEditorDesigner overrides it with
            // its own focus state.
            var inPlaceEditorFocused = false;
            var primaryComponent = SelectionService.PrimarySelection as IComponent;
            if (primaryComponent != null)
            {
                var inPlaceEditor = CoreUIService.GetInPlaceEditor(DesignerHost.GetDesigner(primaryComponent) as ReportComponentDesigner);
                if (inPlaceEditor != null)
                {
                    inPlaceEditorFocused = inPlaceEditor.Focused;
                }
                if (DesignerHost.GetDesigner(primaryComponent) is ITextEditorDesigner textEditorDesigner && textEditorDesigner.TextEditor.Active)
                {
                    inPlaceEditorFocused = textEditorDesigner.TextEditor.Focused;
                }
            }

            if (selectedItem == null || !(selectedItem is ReportComponent))
            {
                // A non-ReportComponent child, such as an IReportItemChild, is asked first; its
                // item is used for a multi-selection only when every selected item supports the
                // command, and otherwise the search continues from the child's parent.
                if (SelectionService.PrimarySelection is IReportItemChild child)
                {
                    var childCommand = GetCommandItemForComponent(child, command);
                    if (childCommand != null)
                    {
                        if (SelectionService.SelectionCount <= 1 || AllItemsSupportCommand(command))
                        {
                            return childCommand;
                        }
                        return null;
                    }
                    selectedItem = child.Parent;
                }
            }
            else if (!inPlaceEditorFocused && IsFormattingCommand(command) && rc.Parent != null)
            {
                // Formatting commands outside text editing use the item's own item when it is
                // visible and enabled; otherwise they try the nearest ReportItem ancestor, or the
                // parent itself when that is a Report, Body or PageHeaderFooter.
                var itemCommand = GetCommandItemForComponent(rc, command);
                if (itemCommand != null && itemCommand.Visible && itemCommand.Enabled)
                {
                    return itemCommand;
                }
                var container = rc.Parent;
                if (!(container is PageReportModel.Report) && !(container is PageReportModel.Body) && !(container is PageReportModel.PageHeaderFooter))
                {
                    while (container != null && !(container is ReportItem))
                    {
                        container = ((PageReportModel.IReportComponent)container).Parent;
                    }
                }
                if (container != null)
                {
                    var containerCommand = GetCommandItemForComponent((IComponent)container, command);
                    if (containerCommand != null)
                    {
                        return containerCommand;
                    }
                }
            }

            // Select-all without a focused editor is answered by the report only, so nested items
            // do not take it over.
            var isSelectAllAndInPlaceEditorNotFocused = command.ID == 31 && !inPlaceEditorFocused;

            if (rc is PageReportModel.Tablix && rc.Parent is PageReportModel.Tablix)
            {
                //While the cell selected
                if (CommandItemForSelection(command, rc.Parent, isSelectAllAndInPlaceEditorNotFocused, inPlaceEditorFocused, out var item))
                {
                    return item;
                }
            }

            // ID 374 on a multi-selection takes the first enabled item among the selected report
            // items; on a single selection it takes the selected component's item.
            if (command.ID == 374)
            {
                if (SelectionService.SelectionCount > 1)
                {
                    var commandItem = AnyItemSupportsCommand(command);
                    if (commandItem != null)
                    {
                        return commandItem;
                    }
                }
                else
                {
                    var commandItem = GetCommandItemForComponent(selectedItem, command);
                    if (commandItem != null)
                    {
                        return commandItem;
                    }
                }
            }

            // Climbs from the selection through its parents, asking each level for a command item.
            while (selectedItem != null)
            {
                // Border commands take the first enabled item of any selected report item before
                // asking the current level.
                if (IsBorderCommand(command))
                {
                    var commandItem = AnyItemSupportsCommand(command);
                    if (commandItem != null)
                    {
                        return commandItem;
                    }
                }
                var dcmd = GetCommandItemForComponent(selectedItem, command);
                if (dcmd != null)
                {
                    // A tablix whose designer has no selected cells, or whose designer is not a
                    // TablixDesigner, does not answer, so the search goes on to its parent.
                    var skipTablix = selectedItem is PageReportModel.Tablix &&
                                     (!(DesignerHost.GetDesigner(selectedItem) is TablixDesigner tablixDesigner) || tablixDesigner.ViewModel.SelectedCells.Cells.Count == 0);
                    if (!skipTablix && (!isSelectAllAndInPlaceEditorNotFocused || selectedItem is PageReportModel.Report))
                    {
                        // A found item is still refused while editing for the IDs checked by
                        // IsVerticalAlignCommand, for a primary ReportItem in a multi-selection
                        // that not all items support, and for ID 298 on a multi-selection.
                        if ((inPlaceEditorFocused && IsVerticalAlignCommand(command)) || (SelectionService.PrimarySelection == selectedItem && SelectionService.SelectionCount > 1 && selectedItem is PageReportModel.ReportItem && !AllItemsSupportCommand(command)))
                        {
                            return null;
                        }
                        else if (command.ID == 298 && SelectionService.SelectionCount > 1)
                        {
                            return null;
                        }
                        return dcmd;
                    }
                }

                // CommandItemForSelection can also end the search with a null item, which then
                // becomes the result.
                if (CommandItemForSelection(command, selectedItem, isSelectAllAndInPlaceEditorNotFocused, inPlaceEditorFocused, out var item1))
                {
                    return item1;
                }

                // Item commands do not climb: when the selected item itself has no item for them,
                // nothing is returned.
                if (IsItemCommand(command))
                {
                    break;
                }

                rc = selectedItem as ReportComponent;
                if (rc == null)
                {
                    break;
                }
                selectedItem = rc.Parent;
            }
            return null;
        }

        /// <summary>
        /// Returns true when the search should stop at this component, with the item in the out
        /// value or null when a filter rejects it. Fixed-page commands on a Report are resolved
        /// against its fixed page definition, and report-section commands stop with no item here,
        /// because the section path answers them.
        /// </summary>
        private bool CommandItemForSelection(CommandID command, IComponent selectedItem, bool isSelectAllAndInPlaceEditorNotFocused, bool inPlaceEditorFocused, out DesignerUICommandItem commandItemForSelection)
        {
            commandItemForSelection = null;

            if (GetCommandItemForComponent(selectedItem, command) is { } commandItem)
            {
                if (!isSelectAllAndInPlaceEditorNotFocused || selectedItem is PageReportModel.Report)
                {
                    if (!inPlaceEditorFocused || !IsVerticalAlignCommand(command))
                    {
                        // A multi-selection whose primary item is this ReportItem gets the command
                        // only when all selected items support it.
                        if (SelectionService.PrimarySelection != selectedItem || SelectionService.SelectionCount <= 1 || !(selectedItem is PageReportModel.ReportItem) || AllItemsSupportCommand(command))
                        {
                            commandItemForSelection = commandItem;
                        }
                    }
                    return true;
                }
            }
            if (IsFplCommand(command) && selectedItem is PageReportModel.Report selectedReport)
            {
                var report = Utils.GetFixedPageDefinition(selectedReport);
                commandItemForSelection = GetCommandItemForComponent(report, command);
                return true;
            }

            if (IsReportSectionCommand(command))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the menu id of the first applicable table entry, or ReportsDefaultContextMenu
        /// when none applies.
        /// </summary>
        private static System.Int32 GetMenuIDForContext(IComponent component, System.Guid uiContext)
        {
            for (int i = 0; i < contextMenus.Length; i++)
            {
                if (contextMenus[i].IsApplicable(component, uiContext))
                {
                    return contextMenus[i].Id;
                }
            }
            return CommandConstants.ReportsDefaultContextMenu;
        }

        /// <summary>
        /// Wraps a string as command output; null or empty gives an empty array, so callers can
        /// test Count.
        /// </summary>
        internal static object[] StringToOutputParams(string stringValue)
        {
            return string.IsNullOrEmpty(stringValue) ? new object[0] : new object[] { stringValue };
        }

        /// <summary>
        /// Returns the first parameter as a string; null or empty input gives an empty string, and
        /// a first element that is not a string gives null.
        /// </summary>
        internal static string InputParamsToString(ICollection paramsIn)
        {
            if (paramsIn == null || paramsIn.Count == 0)
            {
                return string.Empty;
            }
            return paramsIn.Cast<object>().First() as string;
        }

        /// <summary>
        /// Unboxes the first parameter as T; null input, an empty collection or a null first
        /// element give null, and a boxed value of another type throws InvalidCastException on the
        /// cast.
        /// </summary>
        internal static T? InputParams<T>(ICollection paramsIn) where T : struct
        {
            if (paramsIn == null)
                return null;
            var enumerator = paramsIn.GetEnumerator();
            if (!enumerator.MoveNext() || enumerator.Current == null)
                return null;
            return (T)enumerator.Current;
        }

        /// <summary>
        /// The report-level IDs answered by the root report's command item in QueryStatus; 363 is
        /// among them for status but is executed through ExecuteCommandViaImpl.
        /// </summary>
        internal static bool IsReportCommand(CommandID command)
        {
            if (command.Guid == CommandConstants.ReportsUICommandsGroup)
            {
                if (command.ID == 256
                    || command.ID == 546
                    || command.ID == 257
                    || command.ID == 258
                    || command.ID == 527
                    || command.ID == 373
                    || command.ID == 384
                    || command.ID == 385
                    || command.ID == 388
                    || command.ID == 386
                    || command.ID == 259
                    || command.ID == 260
                    || command.ID == 4608
                    || command.ID == 363)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Border IDs 265 through 277: the setters and getters of style, width and color, their
        /// value lists, and the apply commands 271 through 277.
        /// </summary>
        private static bool IsBorderCommand(CommandID command)
        {
            if (command.Guid == CommandConstants.ReportsUICommandsGroup)
            {
                if (command.ID == 271
                    || command.ID == 277
                    || command.ID == 272
                    || command.ID == 273
                    || command.ID == 274
                    || command.ID == 275
                    || command.ID == 276
                    || command.ID == 265
                    || command.ID == 267
                    || command.ID == 269
                    || command.ID == 266
                    || command.ID == 268
                    || command.ID == 270)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// IDs 2057 to 2059, which lose their command item while an in-place or text editor has
        /// focus.
        /// </summary>
        private static bool IsVerticalAlignCommand(CommandID command)
        {
            if (command.Guid == CommandConstants.VSStandardMenuGroup)
            {
                if (command.ID == 2057
                    || command.ID == 2058
                    || command.ID == 2059)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The formatting IDs, which are answered by the item or its containing report item when no
        /// text editor has focus, instead of by climbing the whole chain.
        /// </summary>
        private static bool IsFormattingCommand(CommandID command)
        {
            if (command.Guid == CommandConstants.VSStandardMenuGroup)
            {
                if (command.ID == 16
                    || command.ID == 15
                    || command.ID == 26
                    || command.ID == 17
                    || command.ID == 1
                    || command.ID == 6
                    || command.ID == 3
                    || command.ID == 4
                    || command.ID == 7
                    || command.ID == 2
                    || command.ID == 37
                    || command.ID == 36
                    || command.ID == 35
                    || command.ID == 24
                    || command.ID == 49
                    || command.ID == 48
                    || command.ID == 23
                    || command.ID == 47
                    || command.ID == 22
                    || command.ID == 21
                    || command.ID == 46
                    || command.ID == 12
                    || command.ID == 13
                    || command.ID == 11
                    || command.ID == 33)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The layout IDs, which need Utils.CanLayoutComponent to accept the selection, apart from
        /// 2308 and 2309, which are remapped instead.
        /// </summary>
        private static bool IsLayoutCommand(CommandID command)
        {
            if (command.Guid != CommandConstants.VSStandardMenuGroup)
            {
                return false;
            }

            if (command.ID == 11
                || command.ID == 33
                || command.ID == 40
                || command.ID == 5
                || command.ID == 1
                || command.ID == 2
                || command.ID == 3
                || command.ID == 4
                || command.ID == 6
                || command.ID == 7
                || command.ID == 37
                || command.ID == 36
                || command.ID == 35
                || command.ID == 39
                || command.ID == 24
                || command.ID == 23
                || command.ID == 22
                || command.ID == 21
                || command.ID == 49
                || command.ID == 48
                || command.ID == 47
                || command.ID == 46
                || command.ID == 12
                || command.ID == 13
                || command.ID == 2309
                || command.ID == 2308)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Item commands, whose search stops at the selected item instead of climbing to its
        /// parents.
        /// </summary>
        private static bool IsItemCommand(CommandID command)
        {
            if (command.Guid == CommandConstants.ReportsUICommandsGroup)
            {
                if (command.ID == 271
                    || command.ID == 272
                    || command.ID == 273
                    || command.ID == 274
                    || command.ID == 275
                    || command.ID == 276
                    || command.ID == 277)
                {
                    return true;
                }
            }
            else if (command.Guid == CommandConstants.VSStandardMenuGroup)
            {
                if (command.ID == 11
                    || command.ID == 33
                    || command.ID == 40
                    || command.ID == 5
                    || command.ID == 51
                    || command.ID == 397)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when every selected object is a ReportItem or IReportItemChild with an enabled
        /// command item; a null or other object gives false, and an empty selection gives true.
        /// </summary>
        private bool AllItemsSupportCommand(CommandID command)
        {
            foreach (var component in SelectionService.GetSelectedComponents())
            {
                if (component == null)
                {
                    return false;
                }
                DesignerUICommandItem commandItem = null;
                if (component is ReportItem || component is IReportItemChild)
                {
                    commandItem = GetCommandItemForComponent(component as IComponent, command);
                }
                if (commandItem == null || !commandItem.Enabled)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the first enabled command item among the selected report items in selection
        /// order, or null; other selected objects are skipped.
        /// </summary>
        private DesignerUICommandItem AnyItemSupportsCommand(CommandID command)
        {
            foreach (var component in SelectionService.GetSelectedComponents())
            {
                if (component is ReportItem reportItem)
                {
                    var cmdItem = GetCommandItemForComponent(reportItem, command);
                    if (cmdItem != null && cmdItem.Enabled)
                    {
                        return cmdItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Every command applies to each selected item except standard ID 397, which stops after
        /// the first item that supports it.
        /// </summary>
        private static bool IsCommandApplicableToMultipleItems(CommandID command)
        {
            return command.Guid != CommandConstants.VSStandardMenuGroup ||
                   (command.ID != 397);
        }

        /// <summary>
        /// Finds the data region around a report component or the region owning a grid row or
        /// column; anything else gives null.
        /// </summary>
        private static PageReportModel.DataRegion GetParentDataRegion(object selection)
        {
            if (selection is PageReportModel.IReportComponent reportComponent)
                return Utils.GetParentDataRegion(reportComponent);
            else if (selection is GridRowColumn gridRowColumn)
                return gridRowColumn.Parent as PageReportModel.DataRegion;
            else
                return null;
        }

        /// <summary>
        /// Runs the command on each selected component that has a command item, inside one
        /// transaction named after the command group, and collects every output. The transaction is
        /// committed in finally, so an exception still closes it. The last execution error is kept;
        /// with no output at all that error is returned, otherwise the combined output goes to the
        /// ICommandHost and NoError comes back.
        /// </summary>
        private CommandStatus ApplyCommandToSelection(CommandID command, ICollection paramsIn, out ICollection paramsOut)
        {
            paramsOut = null;
            var status = CommandStatus.NoError;

            var selectedObjects = SelectionService.GetSelectedComponents();
            if (selectedObjects.Count == 0)
            {
                return status;
            }

            // When every input value is null, each item gets the previous item's output as its
            // input; for example, with input {null}, if the first item returns {"Solid"} the
            // second item receives {"Solid"}.
            var paramsInAllNull = paramsIn != null && paramsIn.Cast<object>().All(o => o == null);
            var pout = new List<object>();

            var transaction = DesignerHost.CreateTransaction(command.Guid.ToString());
            try
            {
                foreach (var selectedObject in selectedObjects)
                {
                    if (selectedObject is IComponent component)
                    {
                        if (GetCommandItemForComponent(component, command) is { } commandItem)
                        {
                            var s = commandItem.Execute(command, paramsIn, out paramsOut);
                            if (s.HasExecutionErrors)
                            {
                                status = s;
                            }

                            if (paramsOut != null)
                            {
                                foreach (var item in paramsOut)
                                {
                                    pout.Add(item);
                                }
                            }

                            if (paramsInAllNull)
                            {
                                //If all params are null each subsequent execute command should
                                //get params previously returned from this command.
                                paramsIn = paramsOut;
                            }

                            // A supported result for ID 397 ends the loop, so that command acts on
                            // one item only.
                            if (s.IsSupported && !IsCommandApplicableToMultipleItems(command))
                            {
                                break;
                            }
                        }
                    }
                }

                paramsOut = pout;

                if (pout.Count == 0 && status.HasExecutionErrors)
                {
                    return status; // We have some execution errors and there are no allowed items
                }

                // Process common command
                if (_serviceProvider.GetService(typeof(ICommandHost)) is ICommandHost commandHost)
                {
                    commandHost.ExecuteCommonCommand(command, pout);
                }
            }
            finally
            {
                transaction.Commit();
            }

            return CommandStatus.NoError;
        }

        /// <summary>
        /// The save IDs, before which Execute flushes the code editor.
        /// </summary>
        private static bool IsSaveCommand(CommandID command)
        {
            if (command.Guid == CommandConstants.VSStandardMenuGroup)
            {
                if (command.ID == 110
                    || command.ID == 111
                    || command.ID == 224
                    || command.ID == 225
                    || command.ID == 226
                    || command.ID == 331)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing when the UI service or its code editor is missing.
        /// </summary>
        private void FlushCodeEditor()
        {
            var codeEditor = CoreUIService?.GetCodeEditor();
            codeEditor?.Flush();
        }

        /// <summary>
        /// Releases only the code editor subscription; the cached services are not owned by this
        /// object.
        /// </summary>
        public void Dispose()
        {
            _codeEditorCommandProcessor.Dispose();
        }

        /// <summary>
        /// Handles the code editor's undo, redo, clipboard, delete and select-all commands while it
        /// can take focus, and invalidates command states when the editor's selection changes.
        /// </summary>
        internal sealed class CodeEditorCommandProcessor : IDisposable
        {
            /// <summary>
            /// Kept once found so Dispose can unsubscribe the selection handler it was given.
            /// </summary>
            private GrapeCity.ActiveReports.Design.DdrDesigner.Editors.CodeEditor _codeEditor;
            private readonly IServiceProvider _serviceProvider;
            private readonly ICommandsStatusService _commandsStatus;

            internal CodeEditorCommandProcessor(IServiceProvider serviceProvider)
            {
                if (serviceProvider == null)
                {
                    throw new ArgumentNullException(nameof(serviceProvider));
                }
                _serviceProvider = serviceProvider;
                // Resolved once; it may be null, in which case selection changes refresh nothing.
                _commandsStatus = _serviceProvider.GetService(typeof(ICommandsStatusService)) as ICommandsStatusService;
            }

            /// <summary>
            /// Looks the editor up until one is found and subscribes to its selection changes on
            /// that first success, so the handler is attached only once.
            /// </summary>
            private GrapeCity.ActiveReports.Design.DdrDesigner.Editors.CodeEditor Editor
            {
                get
                {
                    if (_codeEditor == null)
                    {
                        var coreUiService = _serviceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
                        _codeEditor = coreUiService?.GetCodeEditor() as GrapeCity.ActiveReports.Design.DdrDesigner.Editors.CodeEditor;
                        if (_codeEditor != null)
                        {
                            _codeEditor.SyntaxEditor.Selection.SelectionChanged += SelectionOnSelectionChanged;
                        }
                    }
                    return _codeEditor;
                }
            }

            /// <summary>
            /// Clipboard and delete availability depends on the editor selection, so command states
            /// are refreshed whenever it changes.
            /// </summary>
            private void SelectionOnSelectionChanged(object sender, EventArgs eventArgs)
            {
                _commandsStatus?.InvalidateCommandsState();
            }

            /// <summary>
            /// Asked of CoreUIService on every read, so it follows the editor's current state
            /// rather than a cached one.
            /// </summary>
            internal bool IsCodeEditorCanFocus
            {
                get
                {
                    var coreUiService = _serviceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
                    return coreUiService != null && coreUiService.IsCodeEditorCanFocus;
                }

            }

            /// <summary>
            /// Copy and cut need a selection of nonzero length that the selection itself permits;
            /// paste is allowed with no selection at all.
            /// </summary>
            public bool CanCopy(VelneNo.Editor.ISelection selection)
            {
                return selection != null && selection.SelectionLength != 0 && selection.CanCopy();
            }

            public bool CanCut(VelneNo.Editor.ISelection selection)
            {
                return selection != null && selection.SelectionLength != 0 && selection.CanCut();
            }

            public bool CanPaste(VelneNo.Editor.ISelection selection)
            {
                return selection == null || selection.CanPaste();
            }

            /// <summary>
            /// Enablement comes from the editor's undo and redo state, its selection and whether
            /// its text is empty; unknown IDs are unsupported. Without an editor the command stays
            /// supported but disabled.
            /// </summary>
            internal CommandStatus TestCommand(CommandID command)
            {
                var enabled = false;
                var supported = true;
                var codeEditor = Editor?.SyntaxEditor;
                if (codeEditor != null)
                {
                    switch (command.ID)
                    {
                        case 43:
                            enabled = codeEditor.Source.CanUndo();
                            break;
                        case 29:
                            enabled = codeEditor.Source.CanRedo();
                            break;
                        case 15:
                            enabled = CanCopy(codeEditor.Selection);
                            break;
                        case 16:
                            enabled = CanCut(codeEditor.Selection);
                            break;
                        case 26:
                            enabled = CanPaste(codeEditor.Selection);
                            break;
                        case 17:
                            enabled = !codeEditor.Selection.IsEmpty;
                            break;
                        case 31:
                            enabled = codeEditor.Source.Text.Length > 0;
                            break;
                        default:
                            supported = false;
                            break;
                    }
                }
                return new CommandStatus(true, supported, enabled, true, false);
            }

            /// <summary>
            /// Runs the command on the editor field and always returns true; the result lies in
            /// status, which becomes UnsupportedCommand for unknown IDs. While the field is still
            /// null nothing runs and status stays NoError.
            /// </summary>
            internal bool ExecuteGlobalCommand(CommandID command, out CommandStatus status)
            {
                var handled = true;
                status = CommandStatus.NoError;
                var codeEditor = _codeEditor?.SyntaxEditor;
                if (codeEditor != null)
                {
                    switch (command.ID)
                    {
                        case 43:
                            codeEditor.Source.Undo();
                            break;
                        case 29:
                            codeEditor.Source.Redo();
                            break;
                        case 15:
                            codeEditor.Selection.Copy();
                            break;
                        case 16:
                            codeEditor.Selection.Cut();
                            break;
                        case 26:
                            codeEditor.Selection.Paste();
                            break;
                        case 17:
                            codeEditor.Selection.Delete();
                            break;
                        case 31:
                            codeEditor.Selection.SelectAll();
                            break;
                        default:
                            handled = false;
                            break;
                    }
                }
                if (!handled)
                {
                    status = CommandStatus.UnsupportedCommand;
                }
                return true;
            }

            /// <summary>
            /// Detaches the selection handler and drops the editor, so a later Editor read would
            /// look it up and subscribe again.
            /// </summary>
            public void Dispose()
            {
                if (_codeEditor != null)
                {
                    if (_codeEditor.SyntaxEditor != null)
                    {
                        _codeEditor.SyntaxEditor.Selection.SelectionChanged -= SelectionOnSelectionChanged;
                    }
                    _codeEditor = null;
                }
            }
        }
    }
}
