/*
 * Routes the page-report designer's menu commands. QueryStatus reports whether each command is
 * supported, visible, enabled and latched, and Execute runs it. Both first try handlers that do
 * not depend on the selection: code-editor focus, undo and redo, border settings, zoom, layers,
 * and report-level and report-section commands. Only then do they look up a CommandItem from the
 * designer action lists of the selected component, walking up its parents when needed. Service
 * references are looked up lazily and cached in fields. Border style, width and colour set by one
 * command are kept and passed to later border-applying commands. Layer operations re-enter Execute
 * by changing the selection and reissuing standard z-order and delete commands inside designer
 * transactions. A nested processor sends clipboard, undo and select-all commands to the code
 * editor whenever it can take focus.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using DesignerActionService = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Linq;
    using GrapeCity.ActiveReports.Core.Rendering.Tools;
    using GrapeCity.ActiveReports.Design.ArDesigner;
    using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
    using GrapeCity.ActiveReports.Design.DdrDesigner;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.ActiveReports.PageReportModel;


    /// <summary>
    /// The only resource released by Dispose is the nested code-editor processor's subscription to
    /// the editor's selection events.
    /// </summary>
    internal sealed class ReportCommandHandler : ICommandHandler, IDisposable
    {
        #region Command ids

        /// <summary>
        /// Ids in this block are compared only when the command's Guid is VSStandardMenuGroup, as
        /// TestCommand, IsFormattingCommand and IsLayoutCommand do. The same number under another
        /// group is a different command. The values must equal what the menus send, so renumbering
        /// one breaks its menu item.
        /// </summary>
        private const int AlignBottomMenuID = 1;
        private const int AlignHorizontalCentersMenuID = 2;
        private const int AlignLeftMenuID = 3;
        private const int AlignRightMenuID = 4;
        private const int AlignToGridMenuID = 5;
        private const int AlignTopMenuID = 6;
        private const int AlignVerticalCentersMenuID = 7;
        private const int BringToFrontMenuID = 11;
        private const int CenterHorizontallyMenuID = 12;
        private const int CenterVerticallyMenuID = 13;
        private const int CopyMenuID = 15;
        private const int CutMenuID = 16;
        private const int DeleteMenuID = 17;
        private const int FontNameMenuID = 18;
        private const int FontSizeMenuID = 19;
        private const int HorizontalSpaceConcatenateMenuID = 21;
        private const int HorizontalSpaceDecreaseMenuID = 22;
        private const int HorizontalSpaceIncreaseMenuID = 23;
        private const int HorizontalSpaceMakeEqualMenuID = 24;
        private const int PasteMenuID = 26;
        private const int RedoMenuID = 29;
        private const int MultiLevelRedoMenuID = 30;
        private const int SelectAllMenuID = 31;
        private const int SendToBackMenuID = 33;
        private const int SizeToControlMenuID = 35;
        private const int SizeToControlHeightMenuID = 36;
        private const int SizeToControlWidthMenuID = 37;
        private const int SizeToGridMenuID = 39;
        private const int SnapToGridMenuID = 40;
        private const int UndoMenuID = 43;
        private const int MultiLevelUndoMenuID = 44;
        private const int VerticalSpaceConcatenateMenuID = 46;
        private const int VerticalSpaceDecreaseMenuID = 47;
        private const int VerticalSpaceIncreaseMenuID = 48;
        private const int VerticalSpaceMakeEqualMenuID = 49;
        private const int BackColorMenuID = 51;
        private const int BoldMenuID = 52;
        private const int ForeColorMenuID = 69;
        private const int ItalicMenuID = 70;
        private const int JustifyCenterMenuID = 71;
        private const int JustifyLeftMenuID = 73;
        private const int JustifyRightMenuID = 74;
        private const int UnderlineMenuID = 77;
        private const int StrikethroughMenuID = 81;
        private const int SaveMenuID = 110;
        private const int SaveAsMenuID = 111;
        private const int SaveSolutionMenuID = 224;
        private const int SaveSolutionAsMenuID = 225;
        private const int SaveProjectItemAsMenuID = 226;
        private const int SaveProjectItemMenuID = 331;
        private const int UndoListMenuID = 298;
        private const int RedoListMenuID = 299;
        private const int PropertiesMenuID = 397;
        private const int FontNameListMenuID = 500;
        private const int FontSizeListMenuID = 501;
        private const int TopAlignMenuID = 2057;
        private const int MiddleAlignMenuID = 2058;
        private const int BottomAlignMenuID = 2059;

        /// <summary>
        /// Ids in this block are compared only under ReportsUICommandsGroup. The three layer
        /// z-order and current-layer ids are the exception: ExecuteLayerCommand also reissues
        /// SetToBack and SetToFront under the standard group, and GetCommandItemForSelection
        /// recognises them there.
        /// </summary>
        private const int ShowPageHeaderFooterMenuID = 256;
        private const int HidePageHeaderFooterMenuID = 257;
        private const int EditReportVariablesMenuID = 258;
        private const int EditLinkMenuID = 259;
        private const int RemoveLinkMenuID = 260;
        private const int BorderStyleMenuID = 265;
        private const int BorderStyleListMenuID = 266;
        private const int BorderWidthMenuID = 267;
        private const int BorderWidthListMenuID = 268;
        private const int BorderColorMenuID = 269;
        private const int BorderColorListMenuID = 270;
        private const int BorderMenuID = 271;
        private const int OutsideBorderMenuID = 272;
        private const int InsideBorderMenuID = 273;
        private const int BorderLeftMenuID = 274;
        private const int BorderTopMenuID = 275;
        private const int BorderRightMenuID = 276;
        private const int BorderBottomMenuID = 277;
        private const int SetMasterReportMenuID = 363;
        private const int CreateFixedPageMenuID = 367;
        private const int ClearFixedPageContentMenuID = 368;
        private const int CopyContainerToFixedPageMenuID = 369;
        /// <summary>
        /// No switch in this handler answers this id. ForeachFplPage sends it through Execute after
        /// selecting a page descriptor, so it reaches the command item of that selection.
        /// </summary>
        private const int ActivatePageMenuID = 370;
        private const int CopySectionToFixedPageMenuID = 371;
        private const int ViewCodeMenuID = 373;
        private const int SelectionPropertiesMenuID = 374;
        private const int ReportOptionsMenuID = 384;
        private const int ReportSectionOptionsMenuID = 385;
        private const int VisibilityMenuID = 386;
        private const int ZoomListMenuID = 387;
        private const int DesignerPropertiesMenuID = 388;
        private const int MouseModeSelectMenuID = 520;
        private const int MouseModePanMenuID = 521;
        private const int CreateSubreportMenuID = 527;
        private const int EditMasterMenuID = 545;
        private const int EditDrillDownMenuID = 546;
        private const int CreateLayerMenuID = 2305;
        private const int DeleteLayerMenuID = 2306;
        private const int SetToBackLayerMenuID = 2308;
        private const int SetToFrontLayerMenuID = 2309;
        private const int CurrentLayerMenuID = 2310;
        private const int ReportPropertiesMenuID = 4608;
        private const int ReportSectionAddMenuID = 4609;
        private const int ReportSectionDeleteMenuID = 4610;
        private const int ReportSectionPropertiesMenuID = 4611;
        private const int ReportSectionHeaderMenuID = 4612;
        private const int ReportSectionFooterMenuID = 4613;

        /// <summary>
        /// Ids of ArCommandGroup. TestCommand only reports them as visible and does nothing else
        /// with them.
        /// </summary>
        private const int CurrentLayerComboBoxCommand = 1809;
        private const int NextLayerCommand = 1810;

        #endregion

        #region  Data members 

        private bool? _excelSupported;        

        private readonly CodeEditorCommandProcessor _codeEditorCommandProcessor;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// GetMenuIDForContext scans this table from the start, and the first entry whose
        /// IsApplicable accepts the component and command group wins. Order therefore matters where
        /// a UI context appears twice: ChartUIContext and DvChartUIContext each have an entry with
        /// a type and a later entry with null. Those later entries only take effect when the
        /// earlier ones do not apply.
        /// </summary>
        private static readonly ContextMenuId[] contextMenus =
        {
            new ContextMenuId(typeof(Report), UIContexts.ReportUIContext, UIContexts.ReportContextMenu),
            new ContextMenuId(typeof(ReportSection), UIContexts.ReportSectionUIContext, UIContexts.ReportSectionContextMenu),
            new ContextMenuId(typeof(TextBox), UIContexts.TextboxUIContext, UIContexts.TextboxContextMenu),
            new ContextMenuId(typeof(CheckBox), UIContexts.CheckboxUIContext, UIContexts.CheckboxContextMenu),
            new ContextMenuId(typeof(Table), UIContexts.TableRowUIContext, UIContexts.TableRowContextMenu),
            new ContextMenuId(typeof(Table), UIContexts.TableColumnUIContext, UIContexts.TableColumnContextMenu),
            new ContextMenuId(null, UIContexts.TableCellUIContext, UIContexts.TableCellContextMenu),
            new ContextMenuId(null, UIContexts.MergedTableCellUIContext, UIContexts.MergedTableCellContextMenu),
            new ContextMenuId(null, UIContexts.ContainerTableCellUIContext, UIContexts.ContainerTableCellContextMenu),
            new ContextMenuId(null, UIContexts.MergedContainerTableCellUIContext, UIContexts.MergedContainerTableCellContextMenu),
            new ContextMenuId(typeof(Matrix), UIContexts.MatrixRowUIContext, UIContexts.MatrixGroupHeaderContextMenu),
            new ContextMenuId(typeof(Matrix), UIContexts.MatrixColumnUIContext, UIContexts.MatrixGroupHeaderContextMenu),
            new ContextMenuId(null, UIContexts.MatrixDynaColumnGroupUIContext, UIContexts.MatrixDynaGroupContextMenu),
            new ContextMenuId(null, UIContexts.MatrixDynaRowGroupUIContext, UIContexts.MatrixDynaGroupContextMenu),
            new ContextMenuId(null, UIContexts.MatrixStaticColumnGroupUIContext, UIContexts.MatrixStaticGroupContextMenu),
            new ContextMenuId(null, UIContexts.MatrixStaticRowGroupUIContext, UIContexts.MatrixStaticGroupContextMenu),
            new ContextMenuId(null, UIContexts.MatrixCellUIContext, UIContexts.MatrixCellContextMenu),
            new ContextMenuId(null, UIContexts.MatrixCornerUIContext, UIContexts.MatrixCellContextMenu),
            new ContextMenuId(typeof(Chart), UIContexts.ChartUIContext, UIContexts.ChartContextMenu),
            new ContextMenuId(typeof(Chart), UIContexts.ChartDataAdornerUIContext, UIContexts.ChartDataAdornerContextMenu),
            new ContextMenuId(typeof(Chart), UIContexts.ChartSeriesAdornerUIContext, UIContexts.ChartSeriesAdornerContextMenu),
            new ContextMenuId(typeof(Chart), UIContexts.ChartCategoriesAdornerUIContext,
                UIContexts.ChartCategoriesAdornerContextMenu),
            new ContextMenuId(null, UIContexts.BandedListUIContext, UIContexts.BandedListContextMenu),
            new ContextMenuId(null, UIContexts.BarcodeUIContext, UIContexts.BarcodeContextMenu),
            new ContextMenuId(null, UIContexts.ChartUIContext, UIContexts.ChartContextMenu),
            new ContextMenuId(null, UIContexts.MapLayersAdornerUIContext, UIContexts.MapLayersAdornerContextMenu),
            new ContextMenuId(null, UIContexts.BulletGraphUIContext, UIContexts.BulletChartContextMenu),
            new ContextMenuId(null, UIContexts.SparklineGraphUIContext, UIContexts.SparklineChartContextMenu),
            new ContextMenuId(null, UIContexts.CalendarUIContext, UIContexts.CalendarContextMenu),
            new ContextMenuId(typeof(FixedPage), UIContexts.FixedPageUIContext, UIContexts.FixedPageTabContextMenu),
            new ContextMenuId(null, UIContexts.TablixColumnHierarchyUIContext, UIContexts.TablixColumnHierarchyContextMenu),
            new ContextMenuId(null, UIContexts.TablixRowHierarchyUIContext, UIContexts.TablixRowHierarchyContextMenu),
            new ContextMenuId(null, UIContexts.TablixBodyUIContext, UIContexts.TablixBodyContextMenu),
            new ContextMenuId(null, UIContexts.TablixCornerUIContext, UIContexts.TablixCornerContextMenu),
            new ContextMenuId(null, UIContexts.TablixColumnHeaderUIContext, UIContexts.TablixColumnHeaderContextMenu),
            new ContextMenuId(null, UIContexts.TablixRowHeaderUIContext, UIContexts.TablixRowHeaderContextMenu),

            new ContextMenuId(null, UIContexts.ListGridCellUIContext, UIContexts.ListContextMenu),
            new ContextMenuId(null, UIContexts.ListColumnHeaderUIContext, UIContexts.ListColumnHeaderContextMenu),
            new ContextMenuId(null, UIContexts.ListRowHeaderUIContext, UIContexts.ListRowHeaderContextMenu),
            
            new ContextMenuId(typeof(Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartUIContext, UIContexts.DvChartContextMenu),
            new ContextMenuId(typeof(Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartValuesUIContext, UIContexts.DvChartValuesAdornerContextMenu),
            new ContextMenuId(typeof(Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartCategoryUIContext, UIContexts.DvChartCategoryAdornerContextMenu),
            new ContextMenuId(typeof(Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartDetailsUIContext, UIContexts.DvChartDetailsAdornerContextMenu),
            new ContextMenuId(typeof(Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartColorUIContext, UIContexts.DvChartColorAdornerContextMenu),
            new ContextMenuId(typeof(Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartShapeUIContext, UIContexts.DvChartShapeAdornerContextMenu),
            new ContextMenuId(typeof(Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartSizeUIContext, UIContexts.DvChartSizeAdornerContextMenu),
            new ContextMenuId(typeof(Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartCustomLabelUIContext, UIContexts.DvChartCustomLabelAdornerContextMenu),
            new ContextMenuId(typeof(Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartPointerUIContext, UIContexts.DvChartPointerAdornerContextMenu),
            new ContextMenuId(null, UIContexts.DvChartUIContext, UIContexts.DvChartContextMenu)
        };
        #endregion



        /// <summary>
        /// A null provider throws ArgumentNullException. Border settings start at the
        /// BorderDefaults style, width and colour. Designer services are not resolved here; the
        /// cached properties further down fetch each one on first use.
        /// </summary>
        public ReportCommandHandler(IServiceProvider serviceProvider)
        {
            if(serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }
            _serviceProvider = serviceProvider;
            borderStyles = new BorderDefaults.BorderSettings(BorderDefaults.DefaultStyle, BorderDefaults.DefaultWidth, BorderDefaults.DefaultColor);
            _codeEditorCommandProcessor = new CodeEditorCommandProcessor(serviceProvider);


        }
        #region Public 
        /// <summary>
        /// Wraps the context-menu id in a CommandID of ReportsMenuGroup, whatever group was passed
        /// in. Null is returned only for a negative id, which can come only from a table entry or
        /// from the ReportsDefaultContextMenu fallback.
        /// </summary>
        internal static CommandID GetMenuForContext(IComponent component, Guid commandGroup)
        {
            int iMenuID = GetMenuIDForContext(component, commandGroup);
            if(iMenuID < 0)
            {
                return null;
            }
            return new CommandID(UIContexts.ReportsMenuGroup, iMenuID);
        }
        /// <summary>
        /// Status is computed in stages. First a static check by id, then layer commands, then
        /// fixed-page (FPL), report and report-section commands against fixed targets. Last comes
        /// the designer action item of the current selection. An item found in any stage supplies
        /// the enabled, visible and latched flags.
        /// </summary>
        public CommandStatus QueryStatus(CommandID commandId)
        {
            bool known;
            // When known comes back true, the static answer is final. This is the case for undo
            // and redo, list drop-downs, report-level dialogs and code-editor clipboard commands,
            // whose state does not depend on the selected component.
            CommandStatus res = TestCommand(commandId, out known);
            // An unsupported result is also returned at once, so unknown groups and unlisted
            // standard ids never reach the more costly designer-action lookups below.
            if(known || !res.IsSupported)
            {
                return res;
            }

            // Answered from the report's layer list. The group is reported as unknown when the
            // command is not a layer command, when there is no report designer, or when there are
            // no layers, and the remaining stages then run.
            res = QueryLayerCommandStatus(commandId);
            if (res.IsGroupKnown)
            {
                return res;
            }
            CommandItem commandItem;
            if(IsReportCommand(commandId))
            {
                commandItem = GetCommandItemForReport(commandId);
            }
            else if (IsFplCommand(commandId))
            {
                // FPL commands only apply to fixed-page reports. For any other root, the returned
                // status has enabled and visible false, in the positions where the final return
                // below puts them.
                if (!DesignerHelpers.IsFplReport(DesignerHost.RootComponent as PageReport))
                {
                    return new CommandStatus(false, true, false, false, false);
                }
                commandItem = GetCommandItemForFplReport(commandId);
            }
            else if (IsReportSectionCommand(commandId))
            {
                commandItem = GetCommandItemForReportSection(commandId);
            }
            else
            {
                commandItem = GetCommandItemForSelection(commandId);
            }

            if(commandItem != null)
            {
                var enabled = commandItem.Enabled;
                // Select All is disabled when the only selected object is the Report itself, for
                // example after clicking empty design surface, even though the report's own action
                // item may say it is enabled.
                if (commandId.ID == SelectAllMenuID && 
                    SelectionService.PrimarySelection is Report &&
                    SelectionService.SelectionCount == 1)
                {
                    enabled = false;
                }
                return new CommandStatus(true, true, enabled, commandItem.Visible, commandItem.Latched);
            }

            // A supported command for which no item was found keeps the default supported status.
            return CommandStatus.SupportedCommand;

        }

        /// <summary>
        /// Report-section commands act on the section the root ReportDefinitionDesigner currently
        /// shows, not on the selection. Null is returned when the action service or the current
        /// section is missing.
        /// </summary>
        private CommandItem GetCommandItemForReportSection(CommandID commandId)
        {
            var actionService = DesignerActionService;
            if (actionService == null) return null;

            var designer = DesignerHost.GetDesigner(DesignerHost.RootComponent) as ReportDefinitionDesigner;
            var reportSection = designer.CurrentReportSection;
            if (reportSection == null) return null;
            return GetCommandItemForComponent(reportSection, commandId);  
        }
        /// <summary>
        /// FPL commands go to the fixed-page definition of the root report, found through
        /// DesignerHelpers. A null is returned at any missing link: action service, PageReport
        /// root, or page definition.
        /// </summary>
        private CommandItem GetCommandItemForFplReport(CommandID commandId)
        {
            var actionService = DesignerActionService;
            if (actionService == null) return null;
            var reportRoot = DesignerHost.RootComponent as PageReport;
            if (reportRoot == null) return null;
            var fr = DesignerHelpers.GetFixedPageDefinition(reportRoot.Report);
            if (fr == null) return null;
            return GetCommandItemForComponent(fr, commandId);

        }
        private static bool IsFplCommand(CommandID commandId)
        {
            return commandId.ID == CopyContainerToFixedPageMenuID ||
                   commandId.ID == ClearFixedPageContentMenuID ||
                   commandId.ID == CreateFixedPageMenuID ||
                   commandId.ID == CopySectionToFixedPageMenuID;
        }
        private static bool IsReportSectionCommand(CommandID commandId)
        {
            return commandId.ID == ReportSectionAddMenuID ||
                    commandId.ID == ReportSectionDeleteMenuID ||
                    commandId.ID == ReportSectionPropertiesMenuID ||
                    commandId.ID == ReportSectionHeaderMenuID ||
                    commandId.ID == ReportSectionFooterMenuID;
        }


        /// <summary>
        /// Execute first lets ExecuteGlobalCommand try commands with fixed targets. Otherwise it
        /// resolves the command against the selection, applying it to every selected item or only
        /// to the one matched item.
        /// </summary>
        public CommandStatus Execute(CommandID cmdId, ICollection cmdParameters, out ICollection ret)
        {
            if(IsSaveCommand(cmdId))
            {
                // Save commands flush the code editor before anything else. This runs in addition
                // to normal processing, so the save itself still goes through the lookups below.
                FlushCodeEditor();
            }
            CommandStatus res;
            if(ExecuteGlobalCommand(cmdId, cmdParameters, out ret, out res))
            {
                return res;
            }

            var commandItem = GetCommandItemForSelection(cmdId);
            if (commandItem != null)
            {
                if (cmdId.Guid == UIContexts.ReportsUICommandsGroup)
                {
                    if (cmdId.ID == BorderMenuID ||
                        cmdId.ID == OutsideBorderMenuID ||
                        cmdId.ID == InsideBorderMenuID ||
                        cmdId.ID == BorderLeftMenuID ||
                        cmdId.ID == BorderTopMenuID ||
                        cmdId.ID == BorderRightMenuID ||
                        cmdId.ID == BorderBottomMenuID)
                    {
                        // Border-applying commands ignore the caller's parameters. They receive
                        // the command id and the current borderStyles, which earlier BorderStyle,
                        // BorderWidth and BorderColor commands set.
                        cmdParameters = new object[] { cmdId.ID, borderStyles };
                    }
                }
                // With several components selected, the command is applied to each of them when
                // AppliesToSelection allows it. Otherwise only the single resolved item runs.
                if (SelectionService.SelectionCount > 1 &&
                    AppliesToSelection(cmdId, commandItem))
                {
                    return ApplyCommandToSelection(cmdId, cmdParameters, out ret);
                }
                res = commandItem.Execute(cmdId, cmdParameters, out ret);
                // A non-null result from the item is also given to the optional
                // ICommonCommandExecutor service, the same hand-off ApplyCommandToSelection makes
                // with its combined results.
                if (ret != null)
                {
                    var bchelper = _serviceProvider.GetService(typeof (ICommonCommandExecutor)) as ICommonCommandExecutor;
                    if (bchelper != null)
                    {
                        bchelper.ExecuteCommonCommand(cmdId, ret);
                    }
                }
                return res;
            }
            // Reached when neither a global handler nor any designer action item accepts the
            // command.
            return CommandStatus.UnknownGroup;
        }

        /// <summary>
        /// Decides whether a multi-selection command runs on every selected component. This holds
        /// when the resolved item belongs to the primary selection, for Selection Properties, and
        /// for every border command except BorderMenuID itself. BorderMenuID on a grid selection is
        /// resolved to the parent Table in GetCommandItemForSelection and must run only once.
        /// </summary>
        private bool AppliesToSelection(CommandID commandId, CommandItem commandItem)
        {
            if(commandItem.RelatedComponent == SelectionService.PrimarySelection ||
                    commandId.ID == SelectionPropertiesMenuID)
            {
                return true;
            }
            if(IsBorderCommand(commandId) && !(commandId.ID == BorderMenuID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false at the first selected report component that is not hosted in a table and
        /// is not a GridRowColumn. Nulls, non-report objects, table-hosted components and row or
        /// column headers are skipped. An empty selection gives true.
        /// </summary>
        private static bool IsGridSelection(ICollection selection)
        {
            foreach (object o in selection)
            {
                if (o == null)
                {
                    continue;
                }
                IReportComponent ric = o as IReportComponent;
                if (ric == null || DesignerHelpers.IsHostedInTable(ric) || o is GridRowColumn)
                {
                    continue;
                }
                return false;
            }
            return true;
        }

        #endregion

        #region private

        /// <summary>
        /// Gives a static status from the command group and id alone, plus the focus state of the
        /// editors. The known flag tells QueryStatus whether this answer is final or only a
        /// starting point for the designer-action lookup.
        /// </summary>
        private CommandStatus TestCommand(CommandID commandId, out bool known)
        {
            known = false;

            if(commandId.Guid == UIContexts.VSStandardMenuGroup)
            {
                // Undo and redo are handled here only when the code editor can take focus or an
                // UndoService exists. Otherwise they fall through to the general standard-group
                // switch.
                if((commandId.ID == UndoMenuID || 
                    commandId.ID == RedoMenuID ||
                    commandId.ID == MultiLevelUndoMenuID ||
                    commandId.ID == MultiLevelRedoMenuID) &&
                   (_codeEditorCommandProcessor.IsCodeEditorCanFocus ||
                    UndoService != null))
                {
                    known = true;
                    // A code editor that can take focus answers first. Its status is used whenever
                    // it reports the command as supported.
                    if (_codeEditorCommandProcessor.IsCodeEditorCanFocus)
                    {
                        var res = _codeEditorCommandProcessor.TestCommand(commandId);
                        if (res.IsSupported)
                        {
                            return res;
                        }
                        
                    }
                    
                    // A focused in-place editor of the primary selection takes priority over the
                    // designer's undo stack. Its CanUndo or CanRedo becomes the enabled flag.
                    if(SelectionService.PrimarySelection is IComponent)
                    {
                        var editor = CoreUIService.GetInPlaceEditor(
                                     DesignerHost.GetDesigner(SelectionService.PrimarySelection as IComponent) as ReportComponentDesigner);
                        if(editor != null && editor.Focused)
                        {
                            bool matchSource = (commandId.ID == UndoMenuID || commandId.ID == MultiLevelUndoMenuID)
                                                   ? editor.CanUndo
                                                   : editor.CanRedo;

                            return new CommandStatus(true, true, matchSource, true, false);
                        }

                    }
                    // Otherwise enabled follows whether the UndoService has entries to undo or
                    // redo. The multi-level variants share the single-step test, so a multi-level
                    // undo is enabled whenever a single undo would be.
                    CommandStatus cmdStatus = new CommandStatus(
                            true, 
                            true, 
                            (commandId.ID == UndoMenuID || commandId.ID == MultiLevelUndoMenuID)
                                ? UndoService.HasUndoList
                                : UndoService.HasRedoList, 
                            true, 
                            false);
                    return cmdStatus;

                    
                }

            }
            if(commandId.Guid == UIContexts.VSStandardMenuGroup)
            {
                // While the code editor can take focus, clipboard, delete and select-all go to it
                // when it supports them. Otherwise these ids continue to the designer switch
                // below.
                if(_codeEditorCommandProcessor.IsCodeEditorCanFocus)
                {
                    switch(commandId.ID)
                    {
                        case CopyMenuID:
                        case CutMenuID:
                        case PasteMenuID:
                        case DeleteMenuID:
                        case SelectAllMenuID:
                            var res = _codeEditorCommandProcessor.TestCommand(commandId);
                            if(res.IsSupported)
                            {
                                known = true; 
                                return res;       
                            }
                            break;
                    }
                }

                // These commands are returned as visible with known left false. QueryStatus then
                // still resolves the selection's action item to compute the real enabled and
                // latched state.
                switch (commandId.ID)
                {
                    case AlignBottomMenuID:
                    case AlignHorizontalCentersMenuID:
                    case AlignLeftMenuID:
                    case AlignRightMenuID:
                    case AlignToGridMenuID:
                    case AlignTopMenuID:
                    case AlignVerticalCentersMenuID:
                    case BringToFrontMenuID:
                    case CenterHorizontallyMenuID:
                    case CenterVerticallyMenuID:
                    case CopyMenuID:
                    case CutMenuID:
                    case DeleteMenuID:
                    case FontNameMenuID:
                    case FontSizeMenuID:
                    case HorizontalSpaceConcatenateMenuID:
                    case HorizontalSpaceDecreaseMenuID:
                    case HorizontalSpaceIncreaseMenuID:
                    case HorizontalSpaceMakeEqualMenuID:
                    case PasteMenuID:
                    case SelectAllMenuID:
                    case SendToBackMenuID:
                    case SizeToControlMenuID:
                    case SizeToControlHeightMenuID:
                    case SizeToControlWidthMenuID:
                    case SizeToGridMenuID:
                    case VerticalSpaceConcatenateMenuID:
                    case VerticalSpaceDecreaseMenuID:
                    case VerticalSpaceIncreaseMenuID:
                    case VerticalSpaceMakeEqualMenuID:
                    case BackColorMenuID:
                    case BoldMenuID:
                    case ForeColorMenuID:
                    case ItalicMenuID:
                    case JustifyCenterMenuID:
                    case JustifyLeftMenuID:
                    case JustifyRightMenuID:
                    case UnderlineMenuID:
                    case StrikethroughMenuID:
                    case PropertiesMenuID:
                    case TopAlignMenuID:
                    case MiddleAlignMenuID:
                    case BottomAlignMenuID:
                        return CommandStatus.VisibleCommand;

                    // List drop-downs such as font names or undo history are marked known because
                    // their contents do not depend on the selection. ExecuteGlobalCommand fills
                    // them.
                    case UndoListMenuID:
                    case RedoListMenuID:
                    case FontNameListMenuID:
                    case FontSizeListMenuID:
                        known = true;
                        return CommandStatus.VisibleCommand;

                    // Any other standard-group id is unsupported, and QueryStatus returns that
                    // status without further lookups.
                    default:
                        return CommandStatus.UnsupportedCommand;
                }
            }

            if (commandId.Guid == UIContexts.ReportsUICommandsGroup)
            {
                switch (commandId.ID)
                {
                    // Page header and footer, report variables, master and drill-down editing are
                    // marked known: their visible status is final here.
                    case ShowPageHeaderFooterMenuID:
                    case HidePageHeaderFooterMenuID:
                    case EditReportVariablesMenuID:
                    case EditMasterMenuID:
                    case EditDrillDownMenuID:
                        known = true;
                        return CommandStatus.VisibleCommand;
                    // These are visible but not known, so QueryStatus still asks the root report's
                    // action item for enabled and latched.
                    case ReportOptionsMenuID:
                    case ReportSectionOptionsMenuID:
                    case VisibilityMenuID:
                    case ZoomListMenuID:
                    case DesignerPropertiesMenuID:
                        return CommandStatus.VisibleCommand;


                    case BorderStyleMenuID:
                    case BorderStyleListMenuID:
                    case BorderWidthMenuID:
                    case BorderWidthListMenuID:
                    case BorderColorMenuID:
                    case BorderColorListMenuID:
                    case BorderMenuID:
                    case OutsideBorderMenuID:
                    case InsideBorderMenuID:
                    case BorderLeftMenuID:
                    case BorderTopMenuID:
                    case BorderRightMenuID:
                    case BorderBottomMenuID:
                        return CommandStatus.VisibleCommand;

                    case SetMasterReportMenuID:
                    case ViewCodeMenuID:
                    case CreateSubreportMenuID:
                        return CommandStatus.VisibleCommand;

                    default:
                        // Remaining report-group ids, including the layer and FPL commands, are
                        // supported but unresolved, so the layer, FPL, report and selection stages
                        // in QueryStatus decide them.
                        return CommandStatus.SupportedCommand;
                }

            }

            // Custom commands carry no static information and are left entirely to the
            // designer-action lookup.
            if (commandId.Guid == UIContexts.CustomUICommandGroup)
            {
                return CommandStatus.SupportedCommand;
            }

            if (commandId.Guid == UIContexts.ArCommandGroup)
            {
                switch (commandId.ID)
                {
                    case CurrentLayerComboBoxCommand:
                    case NextLayerCommand:
                        return CommandStatus.VisibleCommand;
                    default:
                        return CommandStatus.SupportedCommand;
                }
            }
            else
            {
                return CommandStatus.UnknownGroup;
            }

        }
        /// <summary>
        /// Runs a designer action on the report designer view and then invalidates the command
        /// state, so menu and toolbar items are re-queried. Either service may be absent, and that
        /// step is then skipped.
        /// </summary>
        private void ExecuteCommandViaImpl(DesignerAction commandID)
        {
            var designerView = DesignerHost.GetService(typeof (IReportDesignerView)) as IReportDesignerView;
            var cmdStatus = DesignerHost.GetService(typeof(ICommandsStateNotifier)) as ICommandsStateNotifier;
            if (designerView != null)
            {
                designerView.ExecuteAction(commandID, null);
            }
            if (cmdStatus != null)
            {
                cmdStatus.InvalidateCommandsState();
            }
        }
        /// <summary>
        /// Handles commands whose target does not depend on the selection. It returns true when it
        /// has dealt with the command, and then cmdStatus and cmdReturn are the result. On false,
        /// Execute goes on to the selection-based lookup, and any status set here is discarded.
        /// </summary>
        private bool ExecuteGlobalCommand(CommandID commandId, ICollection cmdParameters, out ICollection cmdReturn, out CommandStatus cmdStatus)
        {
            cmdStatus = CommandStatus.NoError;
            cmdReturn = null;

            bool result = false;

            if (commandId.Guid == UIContexts.ReportsUICommandsGroup)
            {
                switch (commandId.ID)
                {
                    case ShowPageHeaderFooterMenuID:
                    case HidePageHeaderFooterMenuID:
                    case EditReportVariablesMenuID:
                    case EditLinkMenuID:
                    case RemoveLinkMenuID:
                    case ViewCodeMenuID:
                    case ReportOptionsMenuID:
                    case ReportSectionOptionsMenuID:
                    case VisibilityMenuID:
                    case DesignerPropertiesMenuID:
                    case CreateSubreportMenuID:
                    case EditMasterMenuID:
                    case EditDrillDownMenuID:
                    case ReportPropertiesMenuID:
                        // Report-level commands run on the root report's action item regardless of
                        // what is selected. A missing host, root or item returns false so the
                        // selection path can still try the command.
                        if (DesignerHost != null)
                        {
                            var rootReport = DesignerHost.RootComponent as PageReport;
                            if (rootReport == null || rootReport.Report == null)
                                return false;
                            var item = GetCommandItemForComponent(rootReport.Report, commandId);
                            if (item == null)
                                return false;
                            cmdStatus = item.Execute(commandId, cmdParameters, out cmdReturn);
                            result = true;
                        }
                        return result;

                    case ReportSectionAddMenuID:
                    case ReportSectionDeleteMenuID:
                    case ReportSectionPropertiesMenuID:
                    case ReportSectionHeaderMenuID:
                    case ReportSectionFooterMenuID:
                        // Section commands run on the section currently shown by the root
                        // designer, not on the selection.
                        var designer = DesignerHost.GetDesigner(DesignerHost.RootComponent) as ReportDefinitionDesigner;
                        if (designer?.CurrentReportSection == null)
                            return false;
                        var commandItem = GetCommandItemForComponent(designer.CurrentReportSection, commandId);
                        if (commandItem == null)
                            return false;
                        cmdStatus = commandItem.Execute(commandId, cmdParameters, out cmdReturn);
                        result = true;
                        return result;
                    
                    #region border
                    case BorderStyleMenuID:
                        // With a parameter, the first element is parsed as a style. Without one,
                        // the current style is returned in localised form as a one-element array,
                        // or an empty array when the style string is empty. A rejected value sets
                        // an execution error and returns without marking the command handled.
                        if (cmdParameters != null && cmdParameters.Count > 0)
                        {
                            if (BorderDefaults.BorderSettings.SetStyle(InputParamsToString(cmdParameters), ref borderStyles) == false)
                            {
                                cmdStatus = CommandStatus.CreateExecutionError(CommonResources.InvalidBorderStyle);
                                return result;
                            }
                        }
                        else
                        {
                            cmdReturn = StringToOutputParams(borderStyles.LocalizedStyle);
                        }
                        result = true;
                        return result;
                    case BorderStyleListMenuID:
                        // The three list commands return fixed collections from BorderDefaults to
                        // fill the style, width and colour drop-downs.
                        cmdReturn = BorderDefaults.BorderVisualStyles;
                        result = true;
                        return result;
                    // Follows the same pattern as the style command: set from the first parameter,
                    // or read back the current width when no parameters are given.
                    case BorderWidthMenuID:
                        if (cmdParameters != null && cmdParameters.Count > 0)
                        {
                            if (BorderDefaults.BorderSettings.SetWidth(InputParamsToString(cmdParameters), ref borderStyles) == false)
                            {
                                cmdStatus = CommandStatus.CreateExecutionError(CommonResources.InvalidBorderWidth);
                                return result;
                            }
                        }
                        else
                        {
                            cmdReturn = StringToOutputParams(borderStyles.Width);
                        }
                        result = true;
                        return result;
                    case BorderWidthListMenuID:
                        cmdReturn = BorderDefaults.BorderWidths;
                        result = true;
                        return result;
                    // Colour parsing also gets the service provider, unlike the style and width
                    // setters.
                    case BorderColorMenuID:
                        if (cmdParameters != null && cmdParameters.Count > 0)
                        {
                            if (BorderDefaults.BorderSettings.SetColor(_serviceProvider, InputParamsToString(cmdParameters), ref borderStyles) == false)
                            {
                                cmdStatus = CommandStatus.CreateExecutionError(CommonResources.InvalidBorderColor);
                                return result;
                            }
                        }
                        else
                        {
                            cmdReturn = StringToOutputParams(borderStyles.Color);
                        }
                        result = true;
                        return result;
                    case BorderColorListMenuID:
                        cmdReturn = BorderDefaults.BorderColors;
                        result = true;
                        return result;
                    #endregion

                    case ZoomListMenuID:
                        // Returns the zoom levels as strings for the zoom combo box.
                        cmdReturn = ZoomLevels.ValueStrings.ToArray();
                        result = true;
                        return result;

                    case MouseModeSelectMenuID:
                        ExecuteCommandViaImpl(DesignerAction.MouseModeSelect);
                        result = true;
                        return result;

                    case MouseModePanMenuID:
                        ExecuteCommandViaImpl(DesignerAction.MouseModePan);
                        result = true;
                        return result;

                    case SetMasterReportMenuID:
                        ExecuteCommandViaImpl(DesignerAction.SetMasterReport);
                        result = true;
                        return result;

                    // Layer commands are delegated. A false result means there is no report
                    // designer or no layers, and the selection path then runs.
                    case CreateLayerMenuID:
                    case DeleteLayerMenuID:
                    case SetToBackLayerMenuID:
                    case SetToFrontLayerMenuID:
                    case CurrentLayerMenuID:
                        return ExecuteLayerCommand(commandId.ID, cmdParameters,out cmdReturn); 
                    default:
                        return result;

                }
            }

            if (commandId.Guid == UIContexts.VSStandardMenuGroup)
            {
                // When the code editor can take focus it handles the command first. Its status is
                // used only when it supports the id; otherwise the designer handlers below run.
                if (_codeEditorCommandProcessor.IsCodeEditorCanFocus)
                {
                    var codeCh = _codeEditorCommandProcessor.ExecuteGlobalCommand(commandId,out cmdStatus);
                    if (cmdStatus.IsSupported)
                    {
                        return codeCh;
                    }

                }
                // Undo and redo target the focused in-place editor first, then a focused text
                // editor of the selection's designer, and only then the designer's UndoService.
                // The command counts as handled in every case once the service exists.
                if ((commandId.ID == UndoMenuID ||
                    commandId.ID == RedoMenuID) && UndoService != null)
                {
                    var obj = SelectionService.PrimarySelection as IComponent;
                    var editor = obj != null
                        ? CoreUIService.GetInPlaceEditor(DesignerHost.GetDesigner(obj) as ReportComponentDesigner)
                        : null;
                    if (editor != null && editor.Focused)
                    {
                        if (commandId.ID == UndoMenuID)
                            editor.Undo();
                        else
                            editor.Redo();
                    }
                    else
                    {
                        var textEditor = obj != null ? DesignerHost.GetDesigner(obj) as ITextEditorDesigner : null;
                        if (textEditor != null && textEditor.TextEditor.Focused)
                        {
                            if (commandId.ID == UndoMenuID)
                                textEditor.TextEditor.Editor.Undo();
                            else textEditor.TextEditor.Editor.Redo();
                        }
                        else if (commandId.ID == UndoMenuID)
                            UndoService.Undo();
                        else 
                            UndoService.Redo();
                    }
                    cmdStatus = CommandStatus.NoError;
                    return true;
                }
                if ((commandId.ID == MultiLevelUndoMenuID || commandId.ID == MultiLevelRedoMenuID) && UndoService != null)
                {
                    // Number of steps for multi-level undo or redo. A missing parameter list, or
                    // one whose count is not exactly one, means 1 step. A single null element
                    // gives -1. For example, parameters {3} undo three steps. The element must be
                    // a boxed int, since the unboxing cast in InputParams throws for other types.
                    var i = (cmdParameters == null || cmdParameters.Count != 1) ? 1 : (int)(InputParams<int>(cmdParameters) ?? -1);
                    if (commandId.ID == MultiLevelUndoMenuID)
                        UndoService.Undo(i);
                    else UndoService.Redo(i);

                    cmdStatus = CommandStatus.NoError;
                    return true;
                }
                switch (commandId.ID)
                {
                    case FontNameListMenuID:
                        cmdReturn = FontCatalog.NameList;
                        result = true;
                        break;
                    case FontSizeListMenuID:
                        cmdReturn = FontCatalog.SizeList;
                        result = true;
                        break;

                    // Undo and redo lists are handled even without an UndoService. cmdReturn then
                    // stays null.
                    case UndoListMenuID:
                        if (UndoService != null)
                        {
                            cmdReturn = UndoService.GetUndoListNames();
                        }


                        result = true;
                        break;
                    case RedoListMenuID:
                        if (UndoService != null)
                        {
                            cmdReturn = UndoService.GetRedoListNames();
                        }
                        result = true;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Designer of the Report inside the root PageReport, or null when the root is not a
        /// PageReport. It is recomputed on every access, so it always follows the current root.
        /// </summary>
        private ReportDesigner ReportDesigner
        {
            get
            {
                var report = DesignerHost.RootComponent as PageReport;
                return report == null ? null : DesignerHost.GetDesigner(report.Report) as ReportDesigner;
            }
        }

        /// <summary>
        /// Gives layer commands a fully enabled status once there is a report designer with at
        /// least one layer. Delete is enabled only when the active layer may be removed. Any other
        /// case reports the group as unknown so QueryStatus moves on.
        /// </summary>
        private CommandStatus QueryLayerCommandStatus(CommandID commandId)
        {
            if (commandId.Guid != UIContexts.ReportsUICommandsGroup || 
                ReportDesigner == null)
            {
                return CommandStatus.UnknownGroup;
            }
            var layers = ReportDesigner.DesignerProperties.Layers;

            if (layers.Count == 0)
            {
                return CommandStatus.UnknownGroup;
            }
            // The active layer is matched by name ignoring case, so an ActiveLayer of "layer1"
            // finds a layer named "Layer1". When none matches, the first layer counts as current.
            var currentLayer = layers.FirstOrDefault(e => String.Equals(e.Name, ReportDesigner.ActiveLayer, StringComparison.InvariantCultureIgnoreCase))
                ?? layers[0];
            var cmdStatus = new CommandStatus(true, true, true, true, false);
            switch (commandId.ID)
            {
                case CreateLayerMenuID:
                case SetToBackLayerMenuID:
                case SetToFrontLayerMenuID:
                case CurrentLayerMenuID:
                    return cmdStatus;
                    
                case DeleteLayerMenuID:
                    if (layers.CanRemove(currentLayer))
                    {
                        return cmdStatus;
                    }
                    break;
                    
                    
            }
            return CommandStatus.UnknownGroup;
        }

        /// <summary>
        /// Runs the five layer commands. It returns false only when there is no report designer or
        /// no layers; every layer id that reaches the switch is reported as handled.
        /// </summary>
        private bool ExecuteLayerCommand(int commandId, ICollection cmdParameters, out ICollection cmdReturn)
        {
            cmdReturn = null;

            if (ReportDesigner == null)
            {
                return false;
            }
            var layers = ReportDesigner.DesignerProperties.Layers;
            if (layers.Count == 0)
            {
                return false;
            }
            var activeLayer = layers.FirstOrDefault(e => String.Equals(e.Name, ReportDesigner.ActiveLayer, StringComparison.InvariantCultureIgnoreCase))
                ?? layers[0];
            // Makes the layer active and selects its designer object, so the property grid and
            // layer combo show it after create, delete or switch.
            Action<ReportDesigner.LayerDesigner> updatePageSelection = (r) =>
            {
                    ReportDesigner.ActiveLayer = r.Name;
                    SelectionService.SetSelectedComponents(new[] {r}, SelectionTypes.Replace);
            };
            switch (commandId)
            {
                case CreateLayerMenuID:
                    {
                        ReportDesigner.LayerDesigner newLayer;
                        using (var transaction = designerHost.CreateTransaction("Add layer"))
                        {
                            // The new layer is named from the first parameter when one is given.
                            // Otherwise AddWithNotify creates a default layer, which is taken as
                            // the last entry of the list.
                            var layerName = InputParamsToString(cmdParameters);
                            if (!string.IsNullOrEmpty(layerName))
                            {
                                newLayer = new ReportDesigner.LayerDesigner(layers, new Layer());
                                newLayer.NameProperty.SetValue(newLayer, layerName);
                                layers.AddWithNotify(newLayer);
                            }
                            else
                            {
                                layers.AddWithNotify();
                                newLayer = layers.Last();
                            }
                            transaction.Commit();
                        }

                        updatePageSelection(newLayer);
                    }
                    break;
                case DeleteLayerMenuID:
                    // Deletion needs both a removable layer and the user's confirmation in the
                    // delete prompt, which shows the layer's name.
                    if (layers.CanRemove(activeLayer) &&
                        !DeletePrompt.CheckIfUserCancelledDeletion(new[] {activeLayer.Name}))
                    {
                        // The index is recorded before removal so the selection can move to the
                        // layer that takes its place. For example, with three layers, deleting
                        // index 2 leaves two, so the last one (index 1) is selected. Deleting
                        // index 0 selects the new first layer.
                        var index = layers.IndexOf(activeLayer);
                        using (var trans = designerHost.CreateTransaction("Delete layer"))
                        {
                            // Items on the layer are deleted in every container: each FPL page, or
                            // each section's header, body and footer. Children come before their
                            // parents and delete prompts are suppressed. The layer itself is
                            // removed afterwards in the same transaction.
                            Action<ReportComponentContainer> deleteLayerItems = (a) =>
                            {
                                var items = AllLayerItemsForDelete(activeLayer.Name, a).ToArray();
                                DeleteItems(items, true);
                            };
                            if (IsFpl())
                            {
                                ForeachFplPage(deleteLayerItems);
                            }
                            else
                            {
                                ForeachSection(deleteLayerItems);
                            }
                            ReportDesigner.DesignerProperties.Layers.RemoveWithNotify(activeLayer);
                            trans.Commit();
                        }

                        updatePageSelection(index > layers.Count - 1 ? layers.Last() : layers[index]);
                    }
                    break;
                case SetToBackLayerMenuID:
                case SetToFrontLayerMenuID:
                    // For each container, the active layer's items are selected and the layer
                    // command is reissued under the standard group with the same id.
                    // GetCommandItemForSelection rewrites it to Send To Back or Bring To Front on
                    // the items' container.
                    using (var trans = designerHost.CreateTransaction("Layer z-index"))
                    {
                        Action<IReportComponentContainer> changeZIndex = a =>
                        {
                            // The item list is materialised before the selection changes, because
                            // AllLayerItems is lazy and walks the live component tree.
                            var items = AllLayerItems(activeLayer.Name, a, d => d).ToList();
                            SelectionService.SetSelectedComponents(items, SelectionTypes.Replace);
                            ICollection tmp;
                            Execute(new CommandID(UIContexts.VSStandardMenuGroup, commandId), null, out tmp);
                        };
                        if (IsFpl())
                        {
                            ForeachFplPage((a) => changeZIndex(a));
                        }
                        else
                        {
                            // Outside FPL, one pass over the report is enough because
                            // AllLayerItems recurses through every nested container.
                            changeZIndex(ReportDesigner.Report);
                        }
                        
                        trans.Commit();
                    }
                    
                    break;
                case CurrentLayerMenuID:
                    {
                        // With a name, the matching layer (ignoring case) becomes active; unknown
                        // names are ignored. Without a name, the active layer's name is returned
                        // as a one-element array.
                        var layerName = InputParamsToString(cmdParameters);
                        if (!string.IsNullOrEmpty(layerName))
                        {

                            var layerToSelect =
                                layers.FirstOrDefault(e => string.Equals(e.Name, layerName, StringComparison.InvariantCultureIgnoreCase));
                            if (layerToSelect != null)
                            {
                                updatePageSelection(layerToSelect);
                            }
                        }
                        else
                        {
                            cmdReturn = new[] { ReportDesigner.ActiveLayer };
                        }
                    }
                    break;
            }
            return true;
        }

        private bool IsFpl()
        {
            return DesignerHelpers.IsFplReport(ReportDesigner.Report);
        }

        /// <summary>
        /// Runs the action on each section's page header when present, its body, and its page
        /// footer when present, in that order.
        /// </summary>
        private void ForeachSection(Action<ReportComponentContainer> action)
        {
            foreach (var section in ReportDesigner.Report.ReportSections)
            {
                if (section.Page.PageHeader != null)
                {
                    action(section.Page.PageHeader);
                }                    
                action(section.Body);
                if (section.Page.PageFooter != null)
                {
                    action(section.Page.PageFooter);
                }                    
            }
        }

        /// <summary>
        /// Activates each fixed page in turn by selecting its descriptor and sending ActivatePage
        /// with the index and true. The action then runs on that page's content. Afterwards the
        /// page that was active before is activated again, with the index as its only parameter.
        /// For example, with three pages and page 1 active, pages 0, 1 and 2 are visited, and page
        /// 1 is reactivated at the end.
        /// </summary>
        private void ForeachFplPage(Action<ReportComponentContainer> action)
        {
            ICollection tmp;
            var fplDesigner = DesignerHelpers.GetFplDesigner(ReportDesigner.Report, designerHost);
            var activeIndex = fplDesigner.PageDescriptors.IndexOf(fplDesigner.ActivePageDescriptor);
            for (int i = 0; i < fplDesigner.PageDescriptors.Count; i++)
            {
                var page = fplDesigner.PageDescriptors[i];
                SelectionService.SetSelectedComponents(new[] { page }, SelectionTypes.Replace);
                Execute(new CommandID(UIContexts.ReportsUICommandsGroup, ActivatePageMenuID), new ArrayList { i, true }, out tmp);
                action(page.Page);
            }
            Execute(new CommandID(UIContexts.ReportsUICommandsGroup, ActivatePageMenuID), new[] { activeIndex }, out tmp);
        }
        /// <summary>
        /// Deletes items through the standard Delete command, one parent group at a time, since
        /// that command acts on the current selection. The previous prompt setting is restored in
        /// finally, even if a delete throws.
        /// </summary>
        private void DeleteItems(ICollection items,bool dontDisplay)
        {
            var prevState = DeletePrompt.DontDisplay;
            try
            {
                if (dontDisplay)
                {
                    DeletePrompt.DontDisplay = true;
                }
                // Groups keep the order in which their first item appears. With the child-first
                // order from AllLayerItemsForDelete, nested items are removed before the
                // containers that hold them.
                foreach (var group in items.OfType<ReportItem>().GroupBy(g => g.Parent))
                {
                    SelectionService.SetSelectedComponents(group.ToList(), SelectionTypes.Replace);
                    ICollection tmp;
                    Execute(new CommandID(UIContexts.VSStandardMenuGroup, DeleteMenuID), null, out tmp);
                }
            }
            finally
            {
                DeletePrompt.DontDisplay = prevState;
            }
        }
        /// <summary>
        /// Lazily yields the projection of every ReportItem on the named layer, matched ignoring
        /// case. Each item comes before the items nested in it. A FixedPage is never yielded
        /// itself, but its contents are still searched.
        /// </summary>
        private IEnumerable<T> AllLayerItems<T>(string layerName, IReportComponentContainer container, Func<ReportItem, T> action)
        {
            foreach (var item in container.Components)
            {
                var reportItem = item as ReportItem;
                if (reportItem != null && string.Equals(reportItem.LayerName, layerName, StringComparison.InvariantCultureIgnoreCase)
                    && !(reportItem is FixedPage))
                {
                    yield return action(reportItem);
                }
                var subContainer = item as IReportComponentContainer;
                if (subContainer != null)
                {
                    foreach (var subItem in AllLayerItems(layerName, subContainer, action))
                    {
                        yield return subItem;
                    }
                }
            }
        }

        /// <summary>
        /// Same layer match as AllLayerItems, but children are yielded before their parent. For
        /// example, a Rectangle on layer L holding a TextBox also on L yields the TextBox first, so
        /// deleting the container never comes before its children.
        /// </summary>
        private IEnumerable<ReportItem> AllLayerItemsForDelete(string layerName, IReportComponentContainer container)
        {
            foreach (var item in container.Components)
            {
                var reportItem = item as ReportItem;
                var process = reportItem != null && string.Equals(reportItem.LayerName, layerName, StringComparison.InvariantCultureIgnoreCase)
                    && !(reportItem is FixedPage);
                var subContainer = item as IReportComponentContainer;
                if (subContainer != null)
                {
                    foreach (var subItem in AllLayerItemsForDelete(layerName, subContainer))
                    {

                        yield return subItem;
                    }
                }
                if (process)
                {
                    yield return reportItem;
                }
            }
        }
        #region cmds environment
        /// <summary>
        /// Each cached service property asks the provider only while its field is null. A missing
        /// service is therefore looked up again on every access until it appears.
        /// </summary>
        private ICoreSelectionTrackService SelectionService
        {
            get
            {
                if(_selectionService == null)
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
                if(designerActionService == null)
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
                if(coreUIService == null)
                {
                    coreUIService = _serviceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
                }
                return coreUIService;
            }
        }

        private IARDesignerService EudService {
            get
            {
                if (_eudService == null)
                {
                    _eudService = _serviceProvider.GetService<IARDesignerService>();
                }
                return _eudService;
            }
        }
        /// <summary>
        /// The designerHost field is filled only by this getter. ExecuteLayerCommand and
        /// ForeachFplPage read the field directly, which works because the ReportDesigner property
        /// has already gone through this getter.
        /// </summary>
        private IDesignerHost DesignerHost
        {
            get
            {
                if(designerHost == null)
                {
                    designerHost = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
                }
                return designerHost;
            }
        }

        private UndoService UndoService
        {
            get
            {
                if(undoService == null)
                {
                    undoService = _serviceProvider.GetService(typeof(UndoService)) as UndoService;
                }
                return undoService;
            }
        }
        #endregion
        private CommandItem GetCommandItemForComponent(IComponent component, CommandID commandId)
        {
            return GetCommandItemForComponent(DesignerActionService, component, commandId);
        }

        /// <summary>
        /// Action lists are scanned from last to first, so a later list's item for the same command
        /// wins over an earlier one. Null comes back when the component has no actions or no list
        /// knows the command. The action service must not be null.
        /// </summary>
        static internal CommandItem GetCommandItemForComponent(DesignerActionService actionService, IComponent component, CommandID commandId)
        {
            DesignerActionListCollection map = actionService.GetComponentActions(component);
            if(map == null)
            {
                return null;
            }
            for( int i = map.Count - 1; i >= 0 ; i-- )
            {
                CommandItem ret;
                if((ret = map[i].GetCommandItem(commandId)) != null)
                {
                    return ret;
                }
            }

            return null;
        }

        /// <summary>
        /// Report-level commands always target the Report inside the root PageReport, never the
        /// selection.
        /// </summary>
        private CommandItem GetCommandItemForReport(CommandID commandId)
        {
            var actionService = DesignerActionService;
            if(actionService == null) return null;
            var reportRoot = DesignerHost.RootComponent as PageReport;
            if(reportRoot != null)
            {
                return GetCommandItemForComponent(reportRoot.Report, commandId);
            }
            return null;
        }
        /// <summary>
        /// Resolves a command against the selection. Special cases come first: border commands on
        /// table cells, layout commands, adorners, and formatting inside containers. Then a loop
        /// walks from the primary selection up through parents until some component's action list
        /// provides an item that passes the multi-selection and focus checks.
        /// </summary>
        private CommandItem GetCommandItemForSelection(CommandID commandId)
        {
            if(SelectionService == null || DesignerActionService == null) return null;

            
            IComponent primary = SelectionService.PrimarySelection as IComponent;
            // When every selected object belongs to a table grid, the border command is sent to
            // the Table that contains the primary selection, so it applies once to the whole grid.
            if (commandId.ID == BorderMenuID && IsGridSelection(SelectionService.GetSelectedComponents()))
            {
                var dr = GetParentDataRegion(primary);
                if (dr != null && dr is Table)
                {
                    return GetCommandItemForComponent(dr, commandId);
                }
            }
            var reportComponent = primary as ReportComponent;
            if (IsLayoutCommand(commandId))
            {
                // Layer z-order commands are changed into the standard Send To Back or Bring To
                // Front, applied to the selection's container.
                if (commandId.ID == SetToBackLayerMenuID || commandId.ID == SetToFrontLayerMenuID)
                {
                    // Select parent container unless it's a Body or a Page itself
                    while (reportComponent != null && reportComponent.Parent != null &&
                        !(reportComponent is Page || reportComponent is Body))
                    {
                        primary = reportComponent.Parent;
                        reportComponent = primary as ReportComponent;
                    }

                    commandId = new CommandID(UIContexts.VSStandardMenuGroup, commandId.ID == SetToBackLayerMenuID ? SendToBackMenuID : BringToFrontMenuID);
                }
                else if (!DesignerHelpers.CanLayoutComponent(DesignerHost, primary))
                {
                    return null;
                }
            }
            // Tracks whether text editing has focus. An active text editor designer overrides the
            // in-place editor's answer. Select All and vertical alignment behave differently while
            // text is being edited.
            bool isTexteditor = false;
            var component = SelectionService.PrimarySelection as IComponent;
            if(component != null)
            {
                var editor = CoreUIService.GetInPlaceEditor(
                                DesignerHost.GetDesigner(component) as ReportComponentDesigner);
                if(editor != null)
                {
                    isTexteditor = editor.Focused;
                }
                var teditor = DesignerHost.GetDesigner(component) as ITextEditorDesigner;
                if (teditor != null && teditor.TextEditor.Active)
                {
                    isTexteditor = teditor.TextEditor.Focused;
                }
            }
            
            // The primary selection is not a report component, for example a chart adorner. The
            // adorner's own item is used when there is a single selection or every selected item
            // supports the command. When the adorner has no item, the search continues from the
            // adorner's parent.
            if (primary == null || !(primary is ReportComponent))
            {
                // try adorner
                var adorner = SelectionService.PrimarySelection as IReportItemChild;
                if (adorner != null)
                {
                    CommandItem adornerCmdItem = GetCommandItemForComponent(adorner, commandId);
                    if (adornerCmdItem != null)
                    {
                        if (SelectionService.SelectionCount <= 1 || AllItemsSupportCommand(commandId))
                        {
                            return adornerCmdItem;
                        }
                        return null;
                    }
                    primary = adorner.Parent;
                }
            }
            else if (!isTexteditor && IsFormattingCommand(commandId) && reportComponent.Parent != null)
            {
                var item = GetCommandItemForComponent(reportComponent, commandId);
                if (item != null && item.Visible  && item.Enabled)
                {
                    return item;
                }
                var parent = reportComponent.Parent;
                if (!(parent is Report) && !(parent is Body) && !(parent is PageHeaderFooter))
                {
                    while (parent != null)
                    {
                        if (parent is ReportItem)
                            break;
                        parent = parent.Parent;
                    }
                }
                if (parent != null)
                {
                    item = GetCommandItemForComponent(parent, commandId);
                    if (item != null)
                    {
                        return item;
                    }
                }

            }

            // Select All is matched only on the Report, and only while no text editor has focus.
            bool selectAllCmd = (commandId.ID == SelectAllMenuID && !isTexteditor);
            //Проверка на то попали ли мы на строку/колонку таблицы
            CommandItem cmdItem;
            // When a Tablix sits inside another Tablix, the outer one is asked first.
            if (reportComponent is Tablix && reportComponent.Parent is Tablix &&
                CommandItemForSelection(commandId, reportComponent.Parent, selectAllCmd, isTexteditor, out cmdItem))
            {
                return cmdItem;
            }

            // For Selection Properties on a multi-selection, the first selected report item with
            // an enabled item is used. For a single selection, the primary component's item is
            // used.
            if (commandId.ID == SelectionPropertiesMenuID)
            {
                if (SelectionService.SelectionCount > 1)
                {
                    cmdItem = AnyItemSupportsCommand(commandId);
                    if (cmdItem != null)
                    {
                        return cmdItem;
                    }
                }
                else if (GetCommandItemForComponent(primary, commandId) != null)
                {
                    return GetCommandItemForComponent(primary, commandId);
                }
            }

            while(primary != null)
            {
                // Border commands use the first enabled item anywhere in the selection, not just
                // on the primary.
                if (IsBorderCommand(commandId))
                {
                    cmdItem = AnyItemSupportsCommand(commandId);
                    if (cmdItem != null)
                    {
                        return cmdItem;
                    }
                }
                cmdItem = GetCommandItemForComponent(primary, commandId);
                // A Tablix item counts only while its view model has cells selected. Otherwise the
                // search goes on to the second check and then up to the parent.
                if (cmdItem != null && primary is Tablix)
                {
                    var tablixDesigner = DesignerHost.GetDesigner(primary) as TablixDesigner;
                    if (tablixDesigner == null || tablixDesigner.ViewModel.SelectedCells.Cells.Count == 0)
                        cmdItem = null;
                }
                if (cmdItem != null && (!selectAllCmd || primary is Report))
                {
                    if (isTexteditor && IsVerticalAlignCommand(commandId))
                    {
                        return null;
                    }
                    // Multi-selection commands whose target is the primary report item are refused
                    // unless every selected item supports them and has them enabled.
                    if (SelectionService.PrimarySelection == primary && SelectionService.SelectionCount > 1 &&
                        primary is ReportItem && !AllItemsSupportCommand(commandId))
                    {
                        return null;
                    }
                    if (commandId.ID == UndoListMenuID &&
                        SelectionService.SelectionCount > 1)
                    {
                        return null;
                    }
                    return cmdItem;
                }

                // This second check also ends the walk for FPL commands on the Report and for
                // section commands, which get no item here.
                if (CommandItemForSelection(commandId, primary, selectAllCmd, isTexteditor, out cmdItem))
                    return cmdItem;

                // Item commands such as borders, z-order, snap, back colour and properties stay on
                // the selected component. Other commands climb to its parent for the next pass.
                if (!IsItemCommand(commandId) && primary is ReportComponent)
                {
                    primary = ((ReportComponent)primary).Parent;
                }
                else
                    break;
            }
            return null;
        }

        /// <summary>
        /// Returns true to stop the upward walk whenever the component has an item for the command,
        /// even when a filter leaves commandItem null. The filters are: a select-all not aimed at
        /// the Report, vertical alignment during text editing, and a multi-selection that does not
        /// all support the command.
        /// </summary>
        private bool CommandItemForSelection(CommandID commandId, IComponent primary, bool selectAllCmd, bool isTexteditor, out CommandItem commandItem)
        {
            commandItem = null;
            CommandItem cmdItem;

            if ((cmdItem = GetCommandItemForComponent(primary, commandId)) != null)
            {
                if (!selectAllCmd || primary is Report)
                {
                    if (!isTexteditor || !IsVerticalAlignCommand(commandId))
                    {
                        if (SelectionService.PrimarySelection != primary ||
                            SelectionService.SelectionCount <= 1 || !(primary is ReportItem) ||
                            AllItemsSupportCommand(commandId))
                            commandItem = cmdItem;
                    }

                    return true;
                }
            }
            // On the Report, FPL commands go to the fixed-page definition's item.
            if (IsFplCommand(commandId) && primary is Report)
            {
                var fr = DesignerHelpers.GetFixedPageDefinition(primary as Report);
                commandItem = GetCommandItemForComponent(fr, commandId);
                return true;
            }
            // Section commands stop the walk with no item, since QueryStatus and
            // ExecuteGlobalCommand resolve them against the current section instead.
            if (IsReportSectionCommand(commandId))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first table entry that applies, or the default report context menu when none
        /// does.
        /// </summary>
        private static int GetMenuIDForContext(IComponent component, Guid commandGroup)
        {
            for(int ii = 0; ii < contextMenus.Length; ii++)
            {
                if(contextMenus[ii].IsApplicable(component, commandGroup))
                {
                    return contextMenus[ii].Id;
                }
            }
            return UIContexts.ReportsDefaultContextMenu;
        }


        /// <summary>
        /// Shared zero-length result, used when there is no value to return.
        /// </summary>
        readonly private static object[] emptyArray = { };
        internal static object[] StringToOutputParams(string str)
        {
            return string.IsNullOrEmpty(str) ? emptyArray : (new object[] { str });
        }
        /// <summary>
        /// Returns the first parameter as a string, or an empty string for a null or empty list. A
        /// first element that is not a string gives null.
        /// </summary>
        internal static string InputParamsToString(ICollection cmdParameters)
        {
            return cmdParameters == null || cmdParameters.Count == 0 ? string.Empty : cmdParameters.Cast<object>().First() as string;
        }
        /// <summary>
        /// Returns the first parameter as a nullable value, or null when the list is null, empty,
        /// or starts with null. The unboxing cast throws InvalidCastException when the element is a
        /// boxed value of another type.
        /// </summary>
        internal static T? InputParams<T>(ICollection cmdParameters) where T: struct
        {
            if (cmdParameters == null) return default(T?);
            var enumerator = cmdParameters.GetEnumerator();
            if (!enumerator.MoveNext() || enumerator.Current == null) return default(T?);
            return (T?)enumerator.Current;
        }
        /// <summary>
        /// Commands that always target the root report. QueryStatus uses this list to read their
        /// state from the root report's action item.
        /// </summary>
        internal static bool IsReportCommand(CommandID commandId)
        {
            if (commandId.Guid == UIContexts.ReportsUICommandsGroup &&
                (commandId.ID == ShowPageHeaderFooterMenuID ||
                 commandId.ID == EditDrillDownMenuID ||
                 commandId.ID == HidePageHeaderFooterMenuID ||
                 commandId.ID == EditReportVariablesMenuID ||
                 commandId.ID == CreateSubreportMenuID ||
                 commandId.ID == ViewCodeMenuID ||
                 commandId.ID == ReportOptionsMenuID ||
                 commandId.ID == ReportSectionOptionsMenuID ||
                 commandId.ID == DesignerPropertiesMenuID ||
                 commandId.ID == VisibilityMenuID ||
                 commandId.ID == EditLinkMenuID ||
                 commandId.ID == RemoveLinkMenuID ||
                 commandId.ID == ReportPropertiesMenuID ||
                 commandId.ID == SetMasterReportMenuID))
            {
                return true;
            }

            return false;
        }



        

        /// <summary>
        /// Covers both the commands that apply borders and the style, width and colour setters and
        /// lists. Any selected item may then supply the command item.
        /// </summary>
        private static bool IsBorderCommand(CommandID commandId)
        {
            if(commandId.Guid == UIContexts.ReportsUICommandsGroup &&
                (commandId.ID == BorderMenuID ||
                 commandId.ID == BorderBottomMenuID ||
                 commandId.ID == OutsideBorderMenuID ||
                 commandId.ID == InsideBorderMenuID ||
                 commandId.ID == BorderLeftMenuID ||
                 commandId.ID == BorderTopMenuID ||
                 commandId.ID == BorderRightMenuID ||
                 commandId.ID == BorderStyleMenuID ||
                 commandId.ID == BorderWidthMenuID ||
                 commandId.ID == BorderColorMenuID ||
                 commandId.ID == BorderStyleListMenuID ||
                 commandId.ID == BorderWidthListMenuID ||
                 commandId.ID == BorderColorListMenuID))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Top, middle and bottom alignment, which are refused while a text editor has focus.
        /// </summary>
        private static bool IsVerticalAlignCommand(CommandID commandId)
        {
            if(commandId.Guid == UIContexts.VSStandardMenuGroup &&
                (commandId.ID == TopAlignMenuID ||
                 commandId.ID == MiddleAlignMenuID ||
                 commandId.ID == BottomAlignMenuID))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Commands that climb from a nested component to its nearest ReportItem ancestor when the
        /// component itself has no usable item.
        /// </summary>
        private static bool IsFormattingCommand(CommandID commandId)
        {
            if(commandId.Guid == UIContexts.VSStandardMenuGroup &&
                (commandId.ID == CutMenuID ||
                 commandId.ID == CopyMenuID ||
                 commandId.ID == PasteMenuID ||
                 commandId.ID == DeleteMenuID ||
                 commandId.ID == AlignBottomMenuID ||
                 commandId.ID == AlignTopMenuID ||
                 commandId.ID == AlignLeftMenuID ||
                 commandId.ID == AlignRightMenuID ||
                 commandId.ID == AlignVerticalCentersMenuID ||
                 commandId.ID == AlignHorizontalCentersMenuID ||
                 commandId.ID == SizeToControlWidthMenuID ||
                 commandId.ID == SizeToControlHeightMenuID ||
                 commandId.ID == SizeToControlMenuID ||
                 commandId.ID == HorizontalSpaceMakeEqualMenuID ||
                 commandId.ID == VerticalSpaceMakeEqualMenuID ||
                 commandId.ID == VerticalSpaceIncreaseMenuID ||
                 commandId.ID == HorizontalSpaceIncreaseMenuID ||
                 commandId.ID == VerticalSpaceDecreaseMenuID ||
                 commandId.ID == HorizontalSpaceDecreaseMenuID ||
                 commandId.ID == HorizontalSpaceConcatenateMenuID ||
                 commandId.ID == VerticalSpaceConcatenateMenuID ||
                 commandId.ID == CenterHorizontallyMenuID ||
                 commandId.ID == CenterVerticallyMenuID ||
                 commandId.ID == BringToFrontMenuID ||
                 commandId.ID == SendToBackMenuID
                 ))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Commands checked against CanLayoutComponent before lookup. The layer z-order ids match
        /// here only when ExecuteLayerCommand reissues them under the standard group.
        /// </summary>
        private static bool IsLayoutCommand(CommandID commandId)
        {
            if (commandId.Guid != UIContexts.VSStandardMenuGroup)
            {
                return false;
            }
            if (commandId.ID == BringToFrontMenuID ||
                commandId.ID == SendToBackMenuID ||
                commandId.ID == SnapToGridMenuID ||
                commandId.ID == AlignToGridMenuID ||
                commandId.ID == AlignBottomMenuID ||
                commandId.ID == AlignHorizontalCentersMenuID ||
                commandId.ID == AlignLeftMenuID ||
                commandId.ID == AlignRightMenuID ||
                commandId.ID == AlignToGridMenuID ||
                commandId.ID == AlignTopMenuID ||
                commandId.ID == AlignVerticalCentersMenuID ||
                commandId.ID == SizeToControlWidthMenuID ||
                commandId.ID == SizeToControlHeightMenuID ||
                commandId.ID == SizeToControlMenuID ||
                commandId.ID == SizeToGridMenuID ||
                commandId.ID == HorizontalSpaceMakeEqualMenuID ||
                commandId.ID == HorizontalSpaceIncreaseMenuID ||
                commandId.ID == HorizontalSpaceDecreaseMenuID ||
                commandId.ID == HorizontalSpaceConcatenateMenuID ||
                commandId.ID == VerticalSpaceMakeEqualMenuID ||
                commandId.ID == VerticalSpaceIncreaseMenuID ||
                commandId.ID == VerticalSpaceDecreaseMenuID ||
                commandId.ID == VerticalSpaceConcatenateMenuID ||
                commandId.ID == CenterHorizontallyMenuID ||
                commandId.ID == CenterVerticallyMenuID ||
                commandId.ID == SetToFrontLayerMenuID ||
                commandId.ID == SetToBackLayerMenuID)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Commands that must stay on the component they were resolved for. The upward walk in
        /// GetCommandItemForSelection stops at them.
        /// </summary>
        private static bool IsItemCommand(CommandID commandId)
        {
            if(commandId.Guid == UIContexts.ReportsUICommandsGroup)
            {
                if (commandId.ID == BorderMenuID ||
                    commandId.ID == OutsideBorderMenuID ||
                    commandId.ID == InsideBorderMenuID ||
                    commandId.ID == BorderLeftMenuID ||
                    commandId.ID == BorderTopMenuID ||
                    commandId.ID == BorderRightMenuID ||
                    commandId.ID == BorderBottomMenuID)
                {
                    return true;
                }
            }
            else if(commandId.Guid == UIContexts.VSStandardMenuGroup)
            {
                if (commandId.ID == BringToFrontMenuID ||
                    commandId.ID == SendToBackMenuID ||
                    commandId.ID == SnapToGridMenuID ||
                    commandId.ID == AlignToGridMenuID ||
                    commandId.ID == BackColorMenuID ||
                    commandId.ID == PropertiesMenuID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when every selected object is a ReportItem or IReportItemChild whose item for
        /// the command exists and is enabled. A null entry or any other object type gives false. An
        /// empty selection gives true.
        /// </summary>
        private bool AllItemsSupportCommand(CommandID commandId)
        {
            foreach (var component in SelectionService.GetSelectedComponents())
            {
                if (component == null)
                {
                    return false;
                }
                CommandItem commandItem = null;
                IComponent parent = component as ReportItem;
                if (parent == null)
                {
                    parent = component as IReportItemChild;
                }
                if (parent != null)
                {
                    commandItem = GetCommandItemForComponent(parent, commandId);
                }

                if (commandItem == null || !commandItem.Enabled)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns the first enabled item among the selected ReportItems, in selection order,
        /// skipping every other object. Null is returned when none qualifies.
        /// </summary>
        private CommandItem AnyItemSupportsCommand(CommandID commandId)
        {
            foreach (var component in SelectionService.GetSelectedComponents())
            {
                var parent = component as ReportItem;
                if (parent == null)
                    continue;
                var commandItem = GetCommandItemForComponent(parent, commandId);

                if (commandItem != null && commandItem.Enabled)
                {
                    return commandItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Properties in the standard group is the only command treated as single-target.
        /// ApplyCommandToSelection stops after the first item that supports it.
        /// </summary>
        private static bool IsCommandApplicableToMultipleItems(CommandID commandId)
        {
            return commandId.Guid != UIContexts.VSStandardMenuGroup || commandId.ID != PropertiesMenuID;
        }

        /// <summary>
        /// Report components use DesignerHelpers to find their data region. A grid row or column
        /// uses its direct parent, as long as that parent is a DataRegion.
        /// </summary>
        private static DataRegion GetParentDataRegion(object object1)
        {
            var reportComponent = object1 as IReportComponent;
            if (reportComponent != null)
            {
                return DesignerHelpers.GetParentDataRegion(reportComponent);
            }
            var row = object1 as GridRowColumn;
            if (row != null)
            {
                return row.Parent as DataRegion;
            }
            return null;
        }

        private DesignerActionService designerActionService;
        private CoreUIService coreUIService;
        private IARDesignerService _eudService;
        private ICoreSelectionTrackService _selectionService;
        private IDesignerHost designerHost;
        private UndoService undoService;
        /// <summary>
        /// Current border style, width and colour. The three setter commands change it, they return
        /// it when called without parameters, and border-applying commands receive it as their
        /// parameter.
        /// </summary>
        private BorderDefaults.BorderSettings borderStyles;



        /// <summary>
        /// Runs the command on every selected component that has an item for it, inside one
        /// transaction named after the command group's Guid. The transaction is committed in
        /// finally, even if an item throws. An empty selection returns no error with a null result.
        /// </summary>
        private CommandStatus ApplyCommandToSelection(CommandID cmdid, ICollection parms, out ICollection cmdReturn)
        {

            cmdReturn = null;
            var result = CommandStatus.NoError;
            if (SelectionService.GetSelectedComponents().Count == 0)
                return result;

            // When every parameter is null, including an empty but non-null list, each item's
            // return value becomes the next item's parameters. For example, {null} goes to the
            // first item, and its result {x} goes to the second.
            var iterateComand = parms != null && parms.Cast<object>().All(q => q == null);

            var itemres = new List<object>();
            DesignerTransaction trans = DesignerHost.CreateTransaction(cmdid.Guid.ToString());
            try
            {
                foreach (var component in SelectionService.GetSelectedComponents())
                {
                    if (component is IComponent)
                    {
                        CommandItem cmdItem;
                        if ((cmdItem = GetCommandItemForComponent(component as IComponent, cmdid)) != null)
                        {
                            // An item with an execution error replaces the overall result, so the
                            // last failing status is the one kept.
                            CommandStatus cmdStatus = cmdItem.Execute(cmdid, parms, out cmdReturn);
                            if (cmdStatus.HasExecutionErrors)
                            {
                                result = cmdStatus;
                            }
                            if (cmdReturn != null)
                            {
                                foreach (var item in cmdReturn)
                                {
                                    itemres.Add(item);
                                }
                            }

                            if (iterateComand)
                                parms = cmdReturn;

                            if (cmdStatus.IsSupported && !IsCommandApplicableToMultipleItems(cmdid))
                                break;
                        }

                    }
                }
                // All returned values are merged in selection order. The error status is reported
                // only when no item returned anything. Otherwise the merged values go to the
                // optional ICommonCommandExecutor, and the call succeeds.
                cmdReturn = itemres;
                if (itemres.Count == 0 && result.HasExecutionErrors)
                    return result;


                var bchelper = _serviceProvider.GetService(typeof (ICommonCommandExecutor)) as ICommonCommandExecutor;
                if (bchelper != null)
                {
                    bchelper.ExecuteCommonCommand(cmdid, itemres);
                }
                return CommandStatus.NoError;
            }
            finally
            {
                trans.Commit();
            }
        }






        #endregion
        /// <summary>
        /// Save commands for the file, solution and project item, all in the standard group.
        /// Execute flushes the code editor before handling them.
        /// </summary>
        private static bool IsSaveCommand(CommandID commandId)
        {
            if (commandId.Guid == UIContexts.VSStandardMenuGroup &&
                (commandId.ID == SaveMenuID ||
                 commandId.ID == SaveAsMenuID ||
                 commandId.ID == SaveSolutionMenuID ||
                 commandId.ID == SaveSolutionAsMenuID ||
                 commandId.ID == SaveProjectItemAsMenuID ||
                 commandId.ID == SaveProjectItemMenuID))
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Does nothing when the UI service or the code editor is missing.
        /// </summary>
        private void FlushCodeEditor()
        {
            var editor = CoreUIService?.GetCodeEditor();
            editor?.Flush();
        }

        #region Code editor commands baseline

        /// <summary>
        /// Carries out clipboard, delete, select-all and undo and redo for the code editor while
        /// the outer handler reports that it can take focus. It refreshes menu state whenever the
        /// text selection changes.
        /// </summary>
        internal sealed class CodeEditorCommandProcessor : IDisposable
        {
            private CodeEditor _codeEditor;
            private readonly IServiceProvider _serviceProvider;
            private readonly ICommandsStateNotifier _commandsStatus;

            internal CodeEditorCommandProcessor(IServiceProvider serviceProvider)
            {
                if(serviceProvider == null)
                {
                    throw new ArgumentNullException("serviceProvider");
                }
                _serviceProvider = serviceProvider;
                _commandsStatus = _serviceProvider.GetService(typeof(ICommandsStateNotifier)) as ICommandsStateNotifier;

            }



            /// <summary>
            /// The editor is fetched once and cached. A single SelectionChanged subscription is
            /// added when it is first found, and Dispose removes it.
            /// </summary>
            private CodeEditor Editor
            {
                get
                {
                    if(_codeEditor == null)
                    {
                        var ues = _serviceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
                        _codeEditor = ues?.GetCodeEditor() as CodeEditor;
                        if(_codeEditor != null)
                        {
                            _codeEditor.SyntaxEditor.Selection.SelectionChanged += SelectionOnSelectionChanged;
                        }
                    }
                    return _codeEditor;
                }
            }

            private void SelectionOnSelectionChanged(object sender, EventArgs e)
            {
                _commandsStatus?.InvalidateCommandsState();
            }
            /// <summary>
            /// Asked of the UI service on every call, so it follows focus changes without caching.
            /// </summary>
            internal bool IsCodeEditorCanFocus
            {
                get
                {
                    var coreUI = _serviceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
                    return coreUI != null && coreUI.IsCodeEditorCanFocus;

                }
            }

            /// <summary>
            /// An empty selection cannot be copied, and the selection object is not consulted in
            /// that case.
            /// </summary>
            public bool CanCopy(Selection selection)
            {
                if (selection != null && selection.SelectionLength != 0)
                    return selection.CanCopy();
                return false;
            }

            public bool CanCut(Selection selection)
            {
                if (selection != null && selection.SelectionLength != 0)
                    return selection.CanCut();
                return false;
            }

            /// <summary>
            /// A missing selection counts as pastable. Otherwise the selection decides.
            /// </summary>
            public bool CanPaste(Selection selection)
            {
                return selection == null || selection.CanPaste();
            }

            /// <summary>
            /// Ids this processor does not handle are reported with the second flag false, which
            /// the outer handler treats as not supported. When no editor exists, handled ids come
            /// back with enabled false.
            /// </summary>
            internal CommandStatus TestCommand(CommandID commandId)
            {
                var status = false;
                var matched = true;

                var editor = Editor?.SyntaxEditor;
                if (editor != null)
                {
                    switch (commandId.ID)
                    {
                        case UndoMenuID:
                            status = editor.Source.CanUndo();
                            break;
                        case RedoMenuID:
                            status = editor.Source.CanRedo();
                            break;
                        case CopyMenuID:
                            status = CanCopy(editor.Selection);
                            break;
                        case CutMenuID:
                            status = CanCut(editor.Selection);
                            break;
                        case PasteMenuID:
                            status = CanPaste(editor.Selection);
                            break;
                        case DeleteMenuID:
                            status = !editor.Selection.IsEmpty;
                            break;
                        case SelectAllMenuID:
                            status = editor.Source.Text.Length > 0;
                            break;
                        default:
                            matched = false;
                            break;

                    }
                }

                return new CommandStatus(true, matched, status, true, false);
            }

            /// <summary>
            /// Works on the cached editor field, not the Editor property. It does something only
            /// after Editor has been read, which happens through TestCommand during status queries.
            /// With no editor it reports no error and does nothing.
            /// </summary>
            internal bool ExecuteGlobalCommand(CommandID commandId,out CommandStatus cmdStatus)
            {
                var success = true;
                cmdStatus = CommandStatus.NoError;
                var syntaxEditor = _codeEditor?.SyntaxEditor;
                if (syntaxEditor != null)
                {
                    switch (commandId.ID)
                    {
                        // Undo goes through a cast to Document, and the cast throws if the source
                        // is of another type. Redo calls the source directly.
                        case UndoMenuID:
                            ((Document)syntaxEditor.Source).Undo();
                            break;
                        case RedoMenuID:
                            syntaxEditor.Source.Redo();
                            break;
                        case CopyMenuID:
                            syntaxEditor.Selection.Copy();
                            break;
                        case CutMenuID:
                            syntaxEditor.Selection.Cut();
                            break;
                        case PasteMenuID:
                            syntaxEditor.Selection.Paste();
                            break;
                        case DeleteMenuID:
                            syntaxEditor.Selection.Delete();
                            break;
                        case SelectAllMenuID:
                            syntaxEditor.Selection.SelectAll();
                            break;
                        default:
                            success = false;
                            break;

                    }
                }
                if(!success)
                {
                    cmdStatus = CommandStatus.UnsupportedCommand;
                }

                // Returns true in every case. The outer handler relies on cmdStatus.IsSupported to
                // tell whether the command was actually processed.
                return true;
            }



            /// <summary>
            /// Removes the selection handler and drops the cached editor. A later access to Editor
            /// fetches it again and subscribes anew.
            /// </summary>
            public void Dispose()
            {
                if(_codeEditor != null)
                {
                    if(_codeEditor.SyntaxEditor != null)
                    {
                        _codeEditor.SyntaxEditor.Selection.SelectionChanged -= SelectionOnSelectionChanged;
                    }
                    _codeEditor = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Releases the code-editor processor's event subscription; the cached services are not
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            _codeEditorCommandProcessor.Dispose();
         }
    }
}
