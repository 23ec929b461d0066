/*
 * Routes designer commands for a page report: QueryStatus reports whether a CommandID is
 * supported, enabled, visible and latched, and Execute runs it. Both first try handlers that do
 * not depend on the selection: the code editor, the undo stack, the shared border defaults,
 * layers, and items on the report, FPL page or current section. Otherwise a CommandActionItem is
 * looked up in the designer action lists, walking from the primary selection up through its
 * parents. Commands applied to a multiple selection run per component inside one designer
 * transaction. Services come lazily from the provider and are cached in fields, and a nested
 * processor sends edit commands to the code editor whenever it can take focus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using DvChart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
using PageReport = GrapeCity.ActiveReports.PageReport;
using DesignerActionService = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService;
using DesignerActionListCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionListCollection;
using LayerDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner.LayerDesigner;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Command target for the report designer; Dispose must be called to detach the nested
	/// processor from the code editor's selection event.
	/// </summary>
	internal sealed class ReportDesignerCommandHandler : DdrDesigner.ICommandTarget, IDisposable
	{
		/// <summary>
		/// Pairs an optional component type and an interaction context with a context menu id.
		/// GetMenuIDForContext scans the table in order and takes the first applicable entry, so
		/// entry order matters. The typed Chart and DvChart entries sit above the null-typed
		/// entries for the same ChartUIContext and DvChartUIContext.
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
			new ContextMenuId(typeof(GrapeCity.ActiveReports.PageReportModel.Chart), UIContexts.ChartUIContext, UIContexts.ChartContextMenu),
			new ContextMenuId(typeof(GrapeCity.ActiveReports.PageReportModel.Chart), UIContexts.ChartDataAdornerUIContext, UIContexts.ChartDataAdornerContextMenu),
			new ContextMenuId(typeof(GrapeCity.ActiveReports.PageReportModel.Chart), UIContexts.ChartSeriesAdornerUIContext, UIContexts.ChartSeriesAdornerContextMenu),
			new ContextMenuId(typeof(GrapeCity.ActiveReports.PageReportModel.Chart), UIContexts.ChartCategoriesAdornerUIContext, UIContexts.ChartCategoriesAdornerContextMenu),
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
			new ContextMenuId(typeof(DvChart), UIContexts.DvChartUIContext, UIContexts.DvChartContextMenu),
			new ContextMenuId(typeof(DvChart), UIContexts.DvChartValuesUIContext, UIContexts.DvChartValuesAdornerContextMenu),
			new ContextMenuId(typeof(DvChart), UIContexts.DvChartCategoryUIContext, UIContexts.DvChartCategoryAdornerContextMenu),
			new ContextMenuId(typeof(DvChart), UIContexts.DvChartDetailsUIContext, UIContexts.DvChartDetailsAdornerContextMenu),
			new ContextMenuId(typeof(DvChart), UIContexts.DvChartColorUIContext, UIContexts.DvChartColorAdornerContextMenu),
			new ContextMenuId(typeof(DvChart), UIContexts.DvChartShapeUIContext, UIContexts.DvChartShapeAdornerContextMenu),
			new ContextMenuId(typeof(DvChart), UIContexts.DvChartSizeUIContext, UIContexts.DvChartSizeAdornerContextMenu),
			new ContextMenuId(typeof(DvChart), UIContexts.DvChartTextUIContext, UIContexts.DvChartTextAdornerContextMenu),
			new ContextMenuId(typeof(DvChart), UIContexts.DvChartCustomLabelUIContext, UIContexts.DvChartCustomLabelAdornerContextMenu),
			new ContextMenuId(typeof(DvChart), UIContexts.DvChartPointerUIContext, UIContexts.DvChartPointerAdornerContextMenu),
			new ContextMenuId(null, UIContexts.DvChartUIContext, UIContexts.DvChartContextMenu),
		};
		private System.Nullable<bool> _excelSupported;
		private readonly CodeEditorCommandProcessor _codeEditorCommandProcessor;
		private readonly IServiceProvider _serviceProvider;
		private ICoreSelectionTrackService _selectionService;
		private DesignerActionService designerActionService;
		private CoreUIService coreUIService;
		private IARDesignerService _eudService;
		private IDesignerHost designerHost;
		private UndoService undoService;
		/// <summary>
		/// Shared border style, width and color. Commands 265 to 270 read and change it, and
		/// Execute passes it as the second input to commands 271 to 277.
		/// </summary>
		private BorderDefaults.BorderSpec borderStyles;
		public ReportDesignerCommandHandler(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
			{
				throw new System.ArgumentNullException("serviceProvider");
			}
			_serviceProvider = serviceProvider;
			// Starts from the BorderDefaults style, width and color until a command changes them.
			borderStyles = new BorderDefaults.BorderSpec(BorderDefaults.DefaultStyle, BorderDefaults.DefaultWidth, BorderDefaults.DefaultColor);
			_codeEditorCommandProcessor = new CodeEditorCommandProcessor(serviceProvider);
		}
		/// <summary>
		/// Wraps the matched menu id in a CommandID of the reports menu group; a negative id gives
		/// null instead of a CommandID.
		/// </summary>
		internal static CommandID GetMenuForContext(IComponent component, Guid interactionContext)
		{
			int menuId = GetMenuIDForContext(component, interactionContext);
			if (menuId < 0)
			{
				return null;
			}
			return new CommandID(UIContexts.ReportsMenuGroup, menuId);
		}
		/// <summary>
		/// Order of checks: TestCommand decides alone when it marks the group as handled or the
		/// command as unsupported; layer commands come next; then the command is routed to the
		/// report, the FPL page, the current section or the selection to find the action item that
		/// supplies the enabled, visible and latched flags.
		/// </summary>
		public CommandStatus QueryStatus(CommandID commandId)
		{
			bool unknownGroup;
			CommandStatus r = TestCommand(commandId, out unknownGroup);
			if (unknownGroup || !r.IsSupported)
			{
				return r;
			}
			r = QueryLayerCommandStatus(commandId);
			if (r.IsGroupKnown)
			{
				return r;
			}
			CommandActionItem cmd;
			if (IsReportCommand(commandId))
			{
				cmd = GetCommandItemForReport(commandId);
			}
			else if (IsFplCommand(commandId))
			{
				// FPL commands on a report that is not FPL get a fixed status without any item
				// lookup.
				if (!ReportDesignHelpers.IsFplReport(DesignerHost.RootComponent as PageReport))
				{
					return new CommandStatus(false, true, false, false, false);
				}
				cmd = GetCommandItemForFplReport(commandId);
			}
			else if (IsReportSectionCommand(commandId))
			{
				cmd = GetCommandItemForReportSection(commandId);
			}
			else
			{
				cmd = GetCommandItemForSelection(commandId);
			}
			if (cmd != null)
			{
				bool enabled = cmd.Enabled;
				// Command 31 is reported disabled when the report itself is the only selected
				// component, even if its item says enabled.
				if (commandId.ID == 31 &&
					SelectionService.PrimarySelection is Report &&
					SelectionService.SelectionCount == 1)
				{
					enabled = false;
				}
				return new CommandStatus(true, true, enabled, cmd.Visible, cmd.Latched);
			}
			// When no action item is found the command still counts as supported, only without
			// item-specific flags.
			return CommandStatus.SupportedCommand;
		}
		private CommandActionItem GetCommandItemForReportSection(CommandID commandId)
		{
			if (DesignerActionService == null)
			{
				return null;
			}
			// The item is looked up on the root designer's current report section, not on the
			// selection.
			ReportSection section = (DesignerHost.GetDesigner(DesignerHost.RootComponent) as ReportDefinitionDesigner).CurrentReportSection;
			if (section == null)
			{
				return null;
			}
			return this.GetCommandItemForComponent(section, commandId);
		}
		private CommandActionItem GetCommandItemForFplReport(CommandID commandId)
		{
			if (DesignerActionService == null)
			{
				return null;
			}
			PageReport page = DesignerHost.RootComponent as PageReport;
			if (page == null)
			{
				return null;
			}
			// The lookup goes to the report's FixedPage definition; a report without one yields
			// null.
			FixedPage fixedPage = ReportDesignHelpers.GetFixedPageDefinition(page.Report);
			if (fixedPage == null)
			{
				return null;
			}
			return this.GetCommandItemForComponent(fixedPage, commandId);
		}
		/// <summary>
		/// IDs that act on the FPL fixed page rather than on the selection; QueryStatus and
		/// CommandItemForSelection both test this set.
		/// </summary>
		private static bool IsFplCommand(CommandID cmdId)
		{
			return cmdId.ID == 369 ||
				cmdId.ID == 368 ||
				cmdId.ID == 367 ||
				cmdId.ID == 371;
		}
		/// <summary>
		/// IDs that act on the current report section; ExecuteGlobalCommand runs them there, and
		/// CommandItemForSelection stops its parent walk on them.
		/// </summary>
		private static bool IsReportSectionCommand(CommandID cmdId)
		{
			return cmdId.ID == 4609 ||
				cmdId.ID == 4610 ||
				cmdId.ID == 4611 ||
				cmdId.ID == 4612 ||
				cmdId.ID == 4613;
		}
		/// <summary>
		/// Execution order: save commands flush the code editor, global commands run without
		/// looking at the selection, and everything else goes to the action item found for the
		/// selection. UnknownGroup is returned when no step handles the command.
		/// </summary>
		public CommandStatus Execute(CommandID commandId, ICollection inputParams, out ICollection outputParams)
		{
			if (IsSaveCommand(commandId))
			{
				// Flushes the code editor before any save command runs.
				FlushCodeEditor();
			}
			CommandStatus status;
			if (ExecuteGlobalCommand(commandId, inputParams, out outputParams, out status))
			{
				return status;
			}
			CommandActionItem cmd = GetCommandItemForSelection(commandId);
			if (cmd != null)
			{
				if (commandId.Guid == UIContexts.ReportsUICommandsGroup)
				{
					if (commandId.ID == 271 || commandId.ID == 272 ||
						commandId.ID == 273 || commandId.ID == 274 ||
						commandId.ID == 275 || commandId.ID == 276 ||
						commandId.ID == 277)
					{
						// The border commands 271 to 277 ignore the caller's input and get their
						// own ID plus the shared borderStyles as a two-element input.
						inputParams = new object[] { commandId.ID, borderStyles };
					}
				}
				// With several components selected, commands that AppliesToSelection accepts run
				// once per selected component instead of once on the found item.
				if (SelectionService.SelectionCount > 1 && AppliesToSelection(commandId, cmd))
				{
					return ApplyCommandToSelection(commandId, inputParams, out outputParams);
				}
				status = cmd.Execute(commandId, inputParams, out outputParams);
				// Any output from the item is also passed to
				// IReportDesignerServiceKey.ExecuteCommonCommand when that service exists.
				if (outputParams != null)
				{
					IReportDesignerServiceKey commExe = _serviceProvider.GetService(typeof(IReportDesignerServiceKey)) as IReportDesignerServiceKey;
					if (commExe != null)
					{
						commExe.ExecuteCommonCommand(commandId, outputParams);
					}
				}
				return status;
			}
			return CommandStatus.UnknownGroup;
		}
		/// <summary>
		/// True when the item belongs to the primary selection itself, for command 374, and for
		/// border commands other than 271. For 271 on a grid selection the item belongs to the
		/// parent table, so it runs once on the table.
		/// </summary>
		private bool AppliesToSelection(CommandID cmdId, CommandActionItem cmd)
		{
			if (cmd.RelatedComponent == SelectionService.PrimarySelection ||
				cmdId.ID == 374)
			{
				return true;
			}
			return IsBorderCommand(cmdId) && cmdId.ID != 271;
		}
		/// <summary>
		/// True when every non-null object is a table-hosted component, a GridRowColumn or not an
		/// IReportComponent at all. An empty collection counts as a grid selection.
		/// </summary>
		private static bool IsGridSelection(ICollection objects)
		{
			foreach (object obj in objects)
			{
				if (obj == null)
				{
					continue;
				}
				IReportComponent reportComponent = obj as IReportComponent;
				if (reportComponent == null || ReportDesignHelpers.IsHostedInTable(reportComponent) || obj is GridRowColumn)
				{
					continue;
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// Gives a first verdict on a command from its group and ID. unknownGroup set to true means
		/// the returned status is final for QueryStatus; false lets QueryStatus refine a supported
		/// command from layer state or an action item.
		/// </summary>
		private CommandStatus TestCommand(CommandID commandId, out bool unknownGroup)
		{
			unknownGroup = false;
			// IDs 43, 29, 44 and 30 go through the undo path. The code editor answers first when
			// it can focus; otherwise a focused in-place RichTextBox reports its CanUndo or
			// CanRedo, and the UndoService lists decide last.
			if (commandId.Guid == UIContexts.VSStandardMenuGroup && (commandId.ID == 43 || commandId.ID == 29 || commandId.ID == 44 || commandId.ID == 30))
			{
				if (_codeEditorCommandProcessor.IsCodeEditorCanFocus || UndoService != null)
				{
					unknownGroup = true;
					if (_codeEditorCommandProcessor.IsCodeEditorCanFocus)
					{
						var crs = _codeEditorCommandProcessor.TestCommand(commandId);
						if (crs.IsSupported)
						{
							return crs;
						}
					}
					if (SelectionService.PrimarySelection is IComponent)
					{
						System.Windows.Forms.RichTextBox inPlaceEditor = this.CoreUIService.GetInPlaceEditor(this.DesignerHost.GetDesigner(this.SelectionService.PrimarySelection as IComponent) as ReportComponentDesigner);
						if (inPlaceEditor != null && inPlaceEditor.Focused)
						{
							// 43 and 44 test CanUndo; 29 and 30 test CanRedo.
							var status = commandId.ID == 43 || commandId.ID == 44
								? inPlaceEditor.CanUndo
								: inPlaceEditor.CanRedo;
							return new CommandStatus(true, true, status, true, false);
						}
					}
					bool _enabled = commandId.ID == 43 || commandId.ID == 44
						? UndoService.HasUndoList
						: UndoService.HasRedoList;
					return new CommandStatus(true, true, _enabled, true, false);
				}
			}
			if (commandId.Guid == UIContexts.VSStandardMenuGroup)
			{
				// While the code editor can focus, it answers for 15, 16, 17, 26 and 31; IDs it
				// does not support fall through to the general list below.
				if (_codeEditorCommandProcessor.IsCodeEditorCanFocus)
				{
					switch (commandId.ID)
					{
						case 15:
						case 16:
						case 17:
						case 26:
						case 31:
							CommandStatus result = _codeEditorCommandProcessor.TestCommand(commandId);
							if (result.IsSupported)
							{
								unknownGroup = true;
								return result;
							}
							break;
					}
				}
				// These IDs are visible but leave unknownGroup false, so QueryStatus still asks
				// layers and action items whether they are enabled.
				switch (commandId.ID)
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
					// 298, 299, 500 and 501 only return lists through ExecuteGlobalCommand, so
					// their visible status is final.
					case 298:
					case 299:
					case 500:
					case 501:
						unknownGroup = true;
						return CommandStatus.VisibleCommand;
				}
				// Any other standard-group ID is unsupported, and QueryStatus returns that status
				// unchanged.
				return CommandStatus.UnsupportedCommand;
			}
			if (commandId.Guid == UIContexts.ReportsUICommandsGroup)
			{
				switch (commandId.ID)
				{
					// Report-level IDs whose visible status is final without any item lookup.
					case 256:
					case 257:
					case 258:
					case 545:
					case 546:
						unknownGroup = true;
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
					// Unlisted IDs in this group are supported and get their flags from the action
					// item lookup.
					default:
						return CommandStatus.SupportedCommand;
				}
			}
			if (commandId.Guid == UIContexts.CustomUICommandGroup)
			{
				return CommandStatus.SupportedCommand;
			}
			if (commandId.Guid == UIContexts.ArCommandGroup)
			{
				// 1809 and 1810 are visible; other IDs in this group are only supported.
				if (commandId.ID == 1809 || commandId.ID == 1810)
				{
					return CommandStatus.VisibleCommand;
				}
				return CommandStatus.SupportedCommand;
			}
			return CommandStatus.UnknownGroup;
		}
		/// <summary>
		/// Sends a designer action to the IReportDesignerHost, then asks ICommandStateNotifier to
		/// refresh command states; each step is skipped when its service is missing.
		/// </summary>
		private void ExecuteCommandViaImpl(DesignerAction action)
		{
			var am = this.DesignerHost.GetService(typeof(IReportDesignerHost)) as IReportDesignerHost;
			var hub = this.DesignerHost.GetService(typeof(ICommandStateNotifier)) as ICommandStateNotifier;
			if (am != null)
			{
				am.ExecuteAction(action, null);
			}
			if (hub != null)
			{
				hub.InvalidateCommandsState();
			}
		}
		/// <summary>
		/// Runs the commands that do not depend on the selection. It returns true when it handled
		/// the command, with result and outputParams set; false sends Execute on to the selection
		/// lookup.
		/// </summary>
		private bool ExecuteGlobalCommand(CommandID commandId, ICollection inputParams, out ICollection outputParams, out CommandStatus result)
		{
			result = CommandStatus.NoError;
			outputParams = null;
			bool executed = false;
			if (commandId.Guid == UIContexts.ReportsUICommandsGroup)
			{
				switch (commandId.ID)
				{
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
						// Report-level commands run on the action item of the PageReport's Report;
						// a root that is not a PageReport leaves the command unhandled.
						if (DesignerHost != null)
						{
							PageReport pReport = DesignerHost.RootComponent as PageReport;
							if (pReport != null && pReport.Report != null)
							{
								CommandActionItem cmd = GetCommandItemForComponent(pReport.Report, commandId);
								if (cmd != null)
								{
									result = cmd.Execute(commandId, inputParams, out outputParams);
									executed = true;
								}
							}
						}
						break;
					case 4609:
					case 4610:
					case 4611:
					case 4612:
					case 4613:
						{
							ReportDefinitionDesigner rptDesigner = DesignerHost.GetDesigner(DesignerHost.RootComponent) as ReportDefinitionDesigner;
							// Section commands run on the root designer's current section; without
							// a section or item they stay unhandled.
							if (rptDesigner?.CurrentReportSection != null)
							{
								CommandActionItem cmd = GetCommandItemForComponent(rptDesigner.CurrentReportSection, commandId);
								if (cmd == null)
									break;
								result = cmd.Execute(commandId, inputParams, out outputParams);
								executed = true;
							}
						}
						break;
					case 265:
						// With an input, the first element is parsed as the new border style.
						// Without one, the current localized style is returned as a one-element
						// output, or as an empty output when the style is empty. A rejected value
						// sets an execution error and leaves executed false.
						if (inputParams != null && inputParams.Count > 0)
						{
							if (!BorderDefaults.BorderSpec.SetStyle(InputParamsToString(inputParams), ref borderStyles))
							{
								result = CommandStatus.CreateExecutionError(CommonResources.InvalidBorderStyle);
								break;
							}
						}
						else
						{
							outputParams = StringToOutputParams(borderStyles.LocalizedStyle);
						}
						executed = true;
						break;
					case 266:
						// Returns the list of available border styles; 268 and 270 do the same for
						// widths and colors.
						outputParams = BorderDefaults.BorderVisualStyles;
						executed = true;
						break;
					case 267:
						if (inputParams != null && inputParams.Count > 0)
						{
							if (!BorderDefaults.BorderSpec.SetWidth(InputParamsToString(inputParams), ref borderStyles))
							{
								result = CommandStatus.CreateExecutionError(CommonResources.InvalidBorderWidth);
								break;
							}
						}
						else
						{
							outputParams = StringToOutputParams(borderStyles.Width);
						}
						executed = true;
						break;
					case 268:
						outputParams = BorderDefaults.BorderWidths;
						executed = true;
						break;
					case 269:
						if (inputParams != null && inputParams.Count > 0)
						{
							if (!BorderDefaults.BorderSpec.SetColor(_serviceProvider, InputParamsToString(inputParams), ref borderStyles))
							{
								result = CommandStatus.CreateExecutionError(CommonResources.InvalidBorderColor);
								break;
							}
						}
						else
						{
							outputParams = StringToOutputParams(borderStyles.Color);
						}
						executed = true;
						break;
					case 270:
						outputParams = BorderDefaults.BorderColors;
						executed = true;
						break;
					case 387:
						// Returns the zoom value strings as an array.
						outputParams = ZoomHelper.ValueStrings.ToArray();
						executed = true;
						break;
					case 520:
						ExecuteCommandViaImpl(DesignerAction.MouseModeSelect);
						executed = true;
						break;
					case 521:
						ExecuteCommandViaImpl(DesignerAction.MouseModePan);
						executed = true;
						break;
					case 363:
						ExecuteCommandViaImpl(DesignerAction.SetMasterReport);
						executed = true;
						break;
					case 2305:
					case 2306:
					case 2308:
					case 2309:
					case 2310:
						// Layer commands report handled only when ExecuteLayerCommand finds a
						// report designer with at least one layer.
						executed = ExecuteLayerCommand(commandId.ID, inputParams, out outputParams);
						break;
				}
			}
			else if (commandId.Guid == UIContexts.VSStandardMenuGroup)
			{
				if (_codeEditorCommandProcessor.IsCodeEditorCanFocus)
				{
					// The code editor gets the first chance; only a supported result ends the
					// search, with its handled flag returned.
					bool handle = _codeEditorCommandProcessor.ExecuteGlobalCommand(commandId, out result);
					if (result.IsSupported)
					{
						return handle;
					}
				}
				// 43 undoes and 29 redoes. The first focused target wins: the in-place RichTextBox
				// of the primary selection, then the text editor of an ITextEditorDesigner, then
				// the designer UndoService.
				if (commandId.ID == 43 || commandId.ID == 29)
				{
					if (UndoService != null)
					{
						bool handled = false;
						if (SelectionService.PrimarySelection is IComponent)
						{
							System.Windows.Forms.RichTextBox inPlaceEditor = this.CoreUIService.GetInPlaceEditor(this.DesignerHost.GetDesigner(this.SelectionService.PrimarySelection as IComponent) as ReportComponentDesigner);
							if (inPlaceEditor != null && inPlaceEditor.Focused)
							{
								if (commandId.ID == 43)
								{
									inPlaceEditor.Undo();
								}
								else
								{
									inPlaceEditor.Redo();
								}
								handled = true;
							}
						}
						if (!handled && SelectionService.PrimarySelection is IComponent component)
						{
							ITextEditorDesigner designer = this.DesignerHost.GetDesigner(component) as ITextEditorDesigner;
							if (designer != null && designer.TextEditor.Focused)
							{
								if (commandId.ID == 43)
								{
									designer.TextEditor.Editor.Undo();
								}
								else
								{
									designer.TextEditor.Editor.Redo();
								}
								handled = true;
							}
						}
						if (!handled)
						{
							if (commandId.ID == 43)
							{
								this.UndoService.Undo();
							}
							else
							{
								this.UndoService.Redo();
							}
						}
						// Once an UndoService exists, these commands count as handled even when a
						// focused editor did the work.
						result = CommandStatus.NoError;
						return true;
					}
				}
				else if (commandId.ID == 44 || commandId.ID == 30)
				{
					if (UndoService != null)
					{
						int count;
						// 44 and 30 undo or redo several steps. A missing input or one whose
						// element count is not exactly 1 means one step; a single null element
						// gives -1. InputParams casts a single non-null element to int, so any
						// other type throws.
						if (inputParams == null || inputParams.Count != 1)
						{
							count = 1;
						}
						else
						{
							count = InputParams<int>(inputParams) ?? -1;
						}
						if (commandId.ID == 44)
						{
							this.UndoService.Undo(count);
						}
						else
						{
							this.UndoService.Redo(count);
						}
						result = CommandStatus.NoError;
						return true;
					}
				}
				switch (commandId.ID)
				{
					case 500:
						// 500 and 501 return the system font names and sizes; 298 and 299 return
						// the undo and redo step names, or null output when there is no
						// UndoService.
						outputParams = SystemFonts2.NameList;
						executed = true;
						break;
					case 501:
						outputParams = SystemFonts2.SizeList;
						executed = true;
						break;
					case 298:
						if (UndoService != null)
						{
							outputParams = UndoService.GetUndoListNames();
						}
						executed = true;
						break;
					case 299:
						if (UndoService != null)
						{
							outputParams = UndoService.GetRedoListNames();
						}
						executed = true;
						break;
				}
			}
			return executed;
		}
		/// <summary>
		/// Designer of the PageReport's inner Report, or null when the root is not a PageReport.
		/// Reading it also caches the designerHost field through the DesignerHost property.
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
		/// Reports layer commands as enabled when the report has layers. 2306 is enabled only when
		/// the active layer can be removed; anything else returns UnknownGroup so QueryStatus
		/// continues.
		/// </summary>
		private CommandStatus QueryLayerCommandStatus(CommandID commandId)
		{
			if (!(commandId.Guid == UIContexts.ReportsUICommandsGroup && ReportDesigner != null))
			{
				return CommandStatus.UnknownGroup;
			}
			var layers = this.ReportDesigner.DesignerProperties.Layers;
			if (layers.Count == 0)
			{
				return CommandStatus.UnknownGroup;
			}
			// The active layer is matched by name ignoring case; with no match the first layer
			// stands in.
			var layerDesigner = layers.FirstOrDefault(n => string.Equals(n.Name, this.ReportDesigner.ActiveLayer, StringComparison.InvariantCultureIgnoreCase)) ?? layers[0];
			var status = new CommandStatus(true, true, true, true, false);
			switch (commandId.ID)
			{
				case 2305:
				case 2308:
				case 2309:
				case 2310:
					return status;
				case 2306:
					if (layers.CanRemove(layerDesigner))
					{
						return status;
					}
					break;
			}
			return CommandStatus.UnknownGroup;
		}
		/// <summary>
		/// Runs layer commands on the active layer and returns true once a report designer with
		/// layers exists, whatever the ID. 2305 adds, 2306 deletes, 2308 and 2309 move the layer's
		/// items through standard commands 33 and 11, and 2310 selects a layer by name or returns
		/// the active name.
		/// </summary>
		private bool ExecuteLayerCommand(int commandId, ICollection inputParams, out ICollection outputParams)
		{
			outputParams = null;
			if (ReportDesigner == null)
			{
				return false;
			}
			var layers = this.ReportDesigner.DesignerProperties.Layers;
			if (layers.Count == 0)
			{
				return false;
			}
			var layerDesigner = layers.FirstOrDefault(n => string.Equals(n.Name, this.ReportDesigner.ActiveLayer, StringComparison.InvariantCultureIgnoreCase)) ?? layers[0];
			// Selecting a layer both makes it active and replaces the component selection with its
			// designer.
			void SelectLayer(LayerDesigner layer)
			{
				this.ReportDesigner.ActiveLayer = layer.Name;
				this.SelectionService.SetSelectedComponents(new[] { layer }, SelectionTypes.Replace);
			}
			LayerDesigner nLayer;
			switch (commandId)
			{
				case 2305:
					// The designerHost field is already set here, because the ReportDesigner check
					// above went through the DesignerHost property.
					using (DesignerTransaction t = designerHost.CreateTransaction("Add layer"))
					{
						string layerName = InputParamsToString(inputParams);
						// A non-empty name builds a LayerDesigner with that name; an empty or
						// missing name lets the collection add a layer and takes the last one as
						// the new layer.
						if (!string.IsNullOrEmpty(layerName))
						{
							nLayer = new LayerDesigner(layers, new Layer());
							nLayer.NameProperty.SetValue(nLayer, layerName);
							layers.AddWithNotify(nLayer);
						}
						else
						{
							layers.AddWithNotify();
							nLayer = layers.Last();
						}
						t.Commit();
					}
					SelectLayer(nLayer);
					break;
				case 2306:
					// Deletion needs a removable layer and the user not cancelling the delete
					// prompt; otherwise nothing changes.
					if (layers.CanRemove(layerDesigner) && !DeletePrompt.CheckIfUserCancelledDeletion(new[] { layerDesigner.Name }))
					{
						// The index is taken before removal so a neighbour can be selected
						// afterwards.
						var index = layers.IndexOf(layerDesigner);
						using (DesignerTransaction t = designerHost.CreateTransaction("Delete layer"))
						{
							void DeleteLayerElements(ReportComponentContainer container)
							{
								// The layer's items are deleted first, page by page for FPL
								// reports or part by part for each section, and the layer itself
								// is removed last, all in one transaction.
								DeleteItems(AllLayerItemsForDelete(layerDesigner.Name, container).ToArray(), true);
							}
							if (IsFpl())
							{
								ForeachFplPage(DeleteLayerElements);
							}
							else
							{
								ForeachSection(DeleteLayerElements);
							}
							this.ReportDesigner.DesignerProperties.Layers.RemoveWithNotify(layerDesigner);
							t.Commit();
						}
						// Selects the layer that moved into the freed index, or the last one when
						// the deleted layer was at the end. Example: with three layers and index 2
						// deleted, Count becomes 2, 2 > 1, so the last layer is chosen.
						SelectLayer(index > layers.Count - 1 ? layers.Last() : layers[index]);
					}
					break;
				case 2308:
				case 2309:
					using (DesignerTransaction t = designerHost.CreateTransaction("Layer z-index"))
					{
						void MoveLayer(IReportComponentContainer container)
						{
							// Every item on the layer, including nested ones, is selected, and the
							// standard command with the same ID is run. GetCommandItemForSelection
							// maps 2308 to 33 and 2309 to 11 on the nearest Page or Body.
							var layerItems = AllLayerItems(layerDesigner.Name, container, n => n).ToList();
							SelectionService.SetSelectedComponents(layerItems, SelectionTypes.Replace);
							Execute(new CommandID(UIContexts.VSStandardMenuGroup, commandId), null, out _);
						}
						if (IsFpl())
						{
							// For FPL reports this runs once per page; otherwise it runs once on
							// the whole Report.
							ForeachFplPage(layerItems => MoveLayer(layerItems));
						}
						else
						{
							MoveLayer(this.ReportDesigner.Report);
						}
						t.Commit();
					}
					break;
				case 2310:
					var name = InputParamsToString(inputParams);
					if (!string.IsNullOrEmpty(name))
					{
						LayerDesigner found = layers.FirstOrDefault(n => string.Equals(n.Name, name, StringComparison.InvariantCultureIgnoreCase));
						if (found != null)
						{
							SelectLayer(found);
						}
					}
					else
					{
						// With no name, the active layer name is returned as the only output.
						outputParams = new[] { this.ReportDesigner.ActiveLayer };
					}
					break;
			}
			return true;
		}
		private bool IsFpl()
		{
			return ReportDesignHelpers.IsFplReport(this.ReportDesigner.Report);
		}
		/// <summary>
		/// Calls the action on each section's page header when present, then the body, then the
		/// page footer when present.
		/// </summary>
		private void ForeachSection(Action<ReportComponentContainer> a)
		{
			foreach (ReportSection section in ReportDesigner.Report.ReportSections)
			{
				if (section.Page.PageHeader != null)
				{
					a.Invoke(section.Page.PageHeader);
				}
				a.Invoke(section.Body);
				if (section.Page.PageFooter != null)
				{
					a.Invoke(section.Page.PageFooter);
				}
			}
		}
		/// <summary>
		/// Visits each FPL page: selects its page descriptor and runs command 370 with its index
		/// and true before calling the action on the page. Afterwards the index saved before the
		/// loop is passed to command 370 again.
		/// </summary>
		private void ForeachFplPage(Action<ReportComponentContainer> a)
		{
			var fplDesigner = ReportDesignHelpers.GetFplDesigner(this.ReportDesigner.Report, designerHost);
			var currentIdx = fplDesigner.PageDescriptors.IndexOf(fplDesigner.ActivePageDescriptor);
			for (int i = 0; i < fplDesigner.PageDescriptors.Count; i++)
			{
				var item = fplDesigner.PageDescriptors[i];
				this.SelectionService.SetSelectedComponents(new[] {item}, SelectionTypes.Replace);
				this.Execute(new CommandID(UIContexts.ReportsUICommandsGroup, 370), new ArrayList { i, true }, out _);
				a.Invoke(item.Page);
			}
			this.Execute(new CommandID(UIContexts.ReportsUICommandsGroup, 370), new[] {currentIdx}, out _);
		}
		/// <summary>
		/// Deletes the ReportItems among the given items. The delete prompt is turned off while
		/// deleteComponents is true and its previous setting is restored in finally, even when a
		/// delete throws.
		/// </summary>
		private void DeleteItems(ICollection items, bool deleteComponents)
		{
			var don = DeletePrompt.DontDisplay;
			try
			{
				if (deleteComponents)
				{
					DeletePrompt.DontDisplay = true;
				}
				// Items are grouped by parent, and each group is selected and deleted through
				// standard command 17 separately; objects that are not ReportItems are skipped.
				foreach (var group in items.OfType<ReportItem>().GroupBy(n => n.Parent))
				{
					SelectionService.SetSelectedComponents(group.ToList(), SelectionTypes.Replace);
					Execute(new CommandID(UIContexts.VSStandardMenuGroup, 17), null, out var outputParams);
				}
			}
			finally
			{
				DeletePrompt.DontDisplay = don;
			}
		}
		/// <summary>
		/// Depth-first walk that maps each ReportItem on the layer (name compared ignoring case,
		/// FixedPage excluded) and still descends into matching containers, so nested items on the
		/// same layer are also returned.
		/// </summary>
		private IEnumerable<T> AllLayerItems<T>(string layerName, IReportComponentContainer container, Func<ReportItem, T> action)
		{
			foreach (object component in container.Components)
			{
				if (component is ReportItem item &&
					string.Equals(item.LayerName, layerName, StringComparison.InvariantCultureIgnoreCase) &&
					!(item is FixedPage))
				{
					yield return action.Invoke(item);
				}
				if (component is IReportComponentContainer container2)
				{
					foreach (var component2 in AllLayerItems(layerName, container2, action))
					{
						yield return component2;
					}
				}
			}

		}
		/// <summary>
		/// Like AllLayerItems but does not descend into a matching container, so a matching
		/// container is returned once, without its descendants. Non-matching containers are
		/// searched, and their matching descendants are returned before moving on.
		/// </summary>
		private IEnumerable<ReportItem> AllLayerItemsForDelete(string layerName, IReportComponentContainer container)
		{
			foreach (object component in container.Components)
			{
				ReportItem item = component as ReportItem;
				bool matches = item != null &&
					string.Equals(item.LayerName, layerName, StringComparison.InvariantCultureIgnoreCase) &&
					!(item is FixedPage);
				if (component is IReportComponentContainer container2 && !matches)
				{
					foreach (var component2 in AllLayerItemsForDelete(layerName, container2))
					{
						yield return component2;
					}
				}
				if (matches)
				{
					yield return item;
				}
			}

		}
		/// <summary>
		/// Fetched from the provider on first use and cached; a null lookup is retried on the next
		/// access.
		/// </summary>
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
		/// <summary>
		/// Each service property caches the first non-null lookup and queries again while it is
		/// still null.
		/// </summary>
		private DesignerActionService DesignerActionService => this.designerActionService ?? (this.designerActionService = _serviceProvider.GetService(typeof(DesignerActionService)) as DesignerActionService);
		private CoreUIService CoreUIService => this.coreUIService ?? (this.coreUIService = _serviceProvider.GetService(typeof(CoreUIService)) as CoreUIService);
		private IARDesignerService EudService => this._eudService ?? (this._eudService = _serviceProvider.FindService<IARDesignerService>());
		private IDesignerHost DesignerHost => this.designerHost ?? (this.designerHost = _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost);
		private UndoService UndoService => this.undoService ?? (this.undoService = _serviceProvider.GetService(typeof(UndoService)) as UndoService);

		/// <summary>
		/// Asks the action service for the component's action lists and searches them from last to
		/// first, so the last list that offers the command wins. It returns null when there are no
		/// lists or none offers the command.
		/// </summary>
		internal static CommandActionItem GetCommandItemForComponent(DesignerActionService actionService, IComponent component, CommandID commandId)
		{
			DesignerActionListCollection actionLists = actionService.GetComponentActions(component);
			if (actionLists == null)
			{
				return null;
			}
			for (int i = actionLists.Count - 1; i >= 0; i--)
			{
				CommandActionItem cmdItem;
				if ((cmdItem = actionLists[i].GetCommandItem(commandId)) != null)
				{
					return cmdItem;
				}
			}
			return null;
		}
		private CommandActionItem GetCommandItemForComponent(IComponent component, CommandID commandId)
		{
			return GetCommandItemForComponent(DesignerActionService, component, commandId);
		}
		private CommandActionItem GetCommandItemForReport(CommandID commandId)
		{
			if (DesignerActionService == null)
			{
				return null;
			}
			PageReport page = DesignerHost.RootComponent as PageReport;
			if (page != null)
			{
				return this.GetCommandItemForComponent(page.Report, commandId);
			}
			return null;
		}
		/// <summary>
		/// Finds the action item for a command from the current selection. Special cases come
		/// first: 271 on tables, layout checks, and the text-editor focus that limits formatting
		/// commands. Then the primary selection and each of its parents are tried in turn until one
		/// supplies an item.
		/// </summary>
		private CommandActionItem GetCommandItemForSelection(CommandID commandId)
		{
			if (SelectionService == null || DesignerActionService == null)
			{
				return null;
			}
			IComponent primSel = SelectionService.PrimarySelection as IComponent;
			ReportComponent rc = primSel as ReportComponent;
			CommandActionItem cmd;
			// For 271 on a grid selection the item comes from the parent Table, so the command
			// acts on the table as a whole.
			if (commandId.ID == 271 && IsGridSelection(SelectionService.GetSelectedComponents()))
			{
				DataRegion parentDataRegion = ReportDesignerCommandHandler.GetParentDataRegion(primSel);
				if (parentDataRegion != null && parentDataRegion is Table)
				{
					return this.GetCommandItemForComponent(parentDataRegion, commandId);
				}
			}
			if (IsLayoutCommand(commandId))
			{
				if (commandId.ID == 2308 || commandId.ID == 2309)
				{
					// Layer z-order commands climb to the nearest Page or Body, or to a component
					// without a parent, and become standard command 33 for 2308 or 11 for 2309.
					while (rc != null && rc.Parent != null && !(rc is Page || rc is Body))
					{
						primSel = rc.Parent;
						rc = primSel as ReportComponent;
					}
					commandId = new CommandID(UIContexts.VSStandardMenuGroup, commandId.ID == 2308 ? 33 : 11);
				}
				else if (!ReportDesignHelpers.CanLayoutComponent(DesignerHost, primSel))
				{
					// Other layout commands give no item when ReportDesignHelpers says the
					// selection cannot be laid out.
					return null;
				}
			}
			// Focus is read from the in-place RichTextBox first; an active ITextEditorDesigner
			// text editor overrides that reading.
			bool inPlaceEditorFocused = false;
			if (SelectionService.PrimarySelection is IComponent comp)
			{
				System.Windows.Forms.RichTextBox inPlaceEditor = this.CoreUIService.GetInPlaceEditor(this.DesignerHost.GetDesigner(comp) as ReportComponentDesigner);
				if (inPlaceEditor != null)
				{
					inPlaceEditorFocused = inPlaceEditor.Focused;
				}
				var designer = this.DesignerHost.GetDesigner(comp) as ITextEditorDesigner;
				if (designer != null && designer.TextEditor.Active)
				{
					inPlaceEditorFocused = designer.TextEditor.Focused;
				}
			}
			if (primSel == null || !(primSel is ReportComponent))
			{
				// A selected IReportItemChild is tried first. With several components selected,
				// its item counts only when every selected item supports the command and it is
				// enabled; when it offers no item the search moves to its parent.
				IReportItemChild designer = SelectionService.PrimarySelection as IReportItemChild;
				if (designer != null)
				{
					if ((cmd = this.GetCommandItemForComponent(designer, commandId)) != null)
					{
						if ((SelectionService.SelectionCount <= 1) || AllItemsSupportCommand(commandId))
						{
							return cmd;
						}
						return null;
					}
					primSel = designer.Parent;
				}

			}
			else if (!inPlaceEditorFocused && IsFormattingCommand(commandId) && rc.Parent != null)
			{
				// Formatting commands on a nested component use the component's own item only when
				// it is visible and enabled. Otherwise they go to the nearest ReportItem ancestor,
				// or to a parent that is a Report, Body or PageHeaderFooter.
				if ((cmd = this.GetCommandItemForComponent(rc, commandId)) != null && cmd.Visible && cmd.Enabled)
				{
					return cmd;
				}
				IReportComponentContainer parent = rc.Parent;
				if (!(parent is Report) && !(parent is Body) && !(parent is PageHeaderFooter))
				{
					for (; parent != null; parent = parent.Parent)
					{
						if (parent is ReportItem)
						{
							break;
						}
					}
				}
				if (parent != null)
				{
					if ((cmd = this.GetCommandItemForComponent(parent, commandId)) != null)
					{
						return cmd;
					}
				}
			}
			// When checkEnabled is true, only the Report answers command 31 in the walk below;
			// other components are skipped.
			bool checkEnabled = commandId.ID == 31 && !inPlaceEditorFocused;
			// A Tablix nested in another Tablix lets the outer Tablix answer first.
			if (rc is Tablix && rc.Parent is Tablix)
			{
				if (CommandItemForSelection(commandId, rc.Parent, checkEnabled, inPlaceEditorFocused, out var result2))
				{
					return result2;
				}
			}
			// With several components selected, 374 takes the first enabled item of any selected
			// ReportItem; with one, it asks the primary selection.
			if (commandId.ID == 374)
			{
				if (SelectionService.SelectionCount > 1)
				{
					cmd = AnyItemSupportsCommand(commandId);
					if (cmd != null)
					{
						return cmd;
					}
				}
				else
				{
					if ((cmd = this.GetCommandItemForComponent(primSel, commandId)) != null)
					{
						return cmd;
					}
				}
			}
			while (primSel != null)
			{
				// Border commands take the first enabled item of any selected ReportItem before
				// the current component is asked.
				if (IsBorderCommand(commandId))
				{
					cmd = AnyItemSupportsCommand(commandId);
					if (cmd != null)
					{
						return cmd;
					}
				}
				if ((cmd = this.GetCommandItemForComponent(primSel, commandId)) != null)
				{
					bool noSelectedCells = false;
					if (primSel is Tablix)
					{
						TablixDesigner designer = this.DesignerHost.GetDesigner(primSel) as TablixDesigner;
						// A Tablix gives its item only when its designer has selected cells; with
						// no designer it counts as having none.
						noSelectedCells = designer == null || designer.ViewModel.SelectedCells.Cells.Count == 0;
					}
					if (!noSelectedCells && (!checkEnabled || primSel is Report))
					{
						// A focused editor blocks the vertical align commands. With several
						// components selected, a primary ReportItem blocks any command that not
						// all selected items support and enable.
						if ((inPlaceEditorFocused && IsVerticalAlignCommand(commandId)) ||
							(primSel == SelectionService.PrimarySelection && SelectionService.SelectionCount > 1 &&
							 primSel is ReportItem && !AllItemsSupportCommand(commandId)))
						{
							return null;
						}
						// Command 298 gives no item with more than one component selected.
						if (commandId.ID == 298 && SelectionService.SelectionCount > 1)
						{
							return null;
						}
						return cmd;
					}
				}
				// True from the helper ends the search, even with a null item.
				if (CommandItemForSelection(commandId, primSel, checkEnabled, inPlaceEditorFocused, out var result))
				{
					return result;
				}
				// Item commands stop after the first component that did not answer instead of
				// asking its parents.
				if (IsItemCommand(commandId))
				{
					break;
				}
				// The walk ends at a component that is not a ReportComponent, or when Parent
				// returns null.
				rc = primSel as ReportComponent;
				if (null == rc)
					break;
				primSel = rc.Parent;
			}
			return null;
		}
		/// <summary>
		/// Returns true when the search should stop at sel, with outputCmd holding the item or
		/// null. A found item stops the search unless checkEnabled excludes sel, but it is left out
		/// when a focused editor blocks a vertical align command or the multiple selection does not
		/// all support it.
		/// </summary>
		private bool CommandItemForSelection(CommandID commandId, IComponent sel, bool checkEnabled, bool inPlaceEditorFocused, out CommandActionItem outputCmd)
		{
			outputCmd = null;
			CommandActionItem cmd;
			if ((cmd = this.GetCommandItemForComponent(sel, commandId)) != null)
			{
				if (!checkEnabled || sel is Report)
				{
					if (!(inPlaceEditorFocused && IsVerticalAlignCommand(commandId)))
					{
						if (!(SelectionService.PrimarySelection == sel && SelectionService.SelectionCount > 1 &&
							sel is ReportItem && !AllItemsSupportCommand(commandId)))
						{
							outputCmd = cmd;
						}
					}
					return true;
				}
			}
			// FPL commands on a Report use the item of its FixedPage definition.
			if (IsFplCommand(commandId))
			{
				if (sel is Report)
				{
					FixedPage fixedPage = ReportDesignHelpers.GetFixedPageDefinition(sel as Report);
					outputCmd = this.GetCommandItemForComponent(fixedPage, commandId);
					return true;
				}
			}
			// Section commands always stop the walk here, giving null unless sel itself supplied
			// an item above.
			if (IsReportSectionCommand(commandId))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the id of the first applicable table entry, or the default reports context menu
		/// when none applies.
		/// </summary>
		private static int GetMenuIDForContext(IComponent component, Guid interactionContext)
		{
			for (int i = 0; i < contextMenus.Length; i++)
			{
				if (contextMenus[i].IsApplicable(component, interactionContext))
				{
					return contextMenus[i].Id;
				}
			}
			return UIContexts.ReportsDefaultContextMenu;
		}
		/// <summary>
		/// Null or empty strings give an empty array; any other string gives a one-element array.
		/// </summary>
		internal static object[] StringToOutputParams(string s)
		{
			object[] outputParams;
			if (string.IsNullOrEmpty(s))
			{
				outputParams = new object[0];
			}
			else
			{
				outputParams = new object[1];
				outputParams[0] = s;
			}
			return outputParams;
		}
		/// <summary>
		/// First element as a string; empty or null input gives string.Empty, and a first element
		/// that is not a string gives null.
		/// </summary>
		internal static string InputParamsToString(ICollection inputParams)
		{
			if (inputParams == null || inputParams.Count == 0)
			{
				return string.Empty;
			}
			return inputParams.Cast<object>().First() as string;
		}
		/// <summary>
		/// Unboxes the first element to T. A null or empty collection, or a null first element,
		/// gives null; an element of another type throws InvalidCastException.
		/// </summary>
		internal static T? InputParams<T>(ICollection inputParams) where T : struct
		{
			if (inputParams == null)
			{
				return null;
			}
			IEnumerator e = inputParams.GetEnumerator();
			if (!e.MoveNext() || e.Current == null)
			{
				return null;
			}
			return (T)e.Current;
		}
		/// <summary>
		/// Report-level command IDs that QueryStatus routes to the Report's own action item.
		/// </summary>
		internal static bool IsReportCommand(CommandID commandId)
		{
			if (commandId.Guid == UIContexts.ReportsUICommandsGroup)
			{
				if (commandId.ID == 256 || commandId.ID == 546 || commandId.ID == 257 ||
					commandId.ID == 258 || commandId.ID == 527 || commandId.ID == 373 ||
					commandId.ID == 384 || commandId.ID == 385 || commandId.ID == 388 ||
					commandId.ID == 386 || commandId.ID == 259 || commandId.ID == 260 ||
					commandId.ID == 4608 || commandId.ID == 363)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Covers both the defaults commands 265 to 270 and the apply commands 271 to 277.
		/// </summary>
		private static bool IsBorderCommand(CommandID commandId)
		{
			if (commandId.Guid == UIContexts.ReportsUICommandsGroup)
			{
				if (commandId.ID == 271 || commandId.ID == 277 ||
					commandId.ID == 272 || commandId.ID == 273 ||
					commandId.ID == 274 ||
					commandId.ID == 275 || commandId.ID == 276 ||
					commandId.ID == 265 || commandId.ID == 267 ||
					commandId.ID == 269 || commandId.ID == 266 ||
					commandId.ID == 268 || commandId.ID == 270)
				{
					return true;
				}
			}
			return false;
		}
		private static bool IsVerticalAlignCommand(CommandID commandId)
		{
			if (commandId.Guid == UIContexts.VSStandardMenuGroup)
			{
				if (commandId.ID == 2057 || commandId.ID == 2058 ||
					commandId.ID == 2059)
				{
					return true;
				}
			}
			return false;
		}
		private static bool IsFormattingCommand(CommandID commandId)
		{
			if (commandId.Guid == UIContexts.VSStandardMenuGroup)
			{
				if (commandId.ID == 16 || commandId.ID == 15 ||
					commandId.ID == 26 || commandId.ID == 17 ||
					commandId.ID == 1 || commandId.ID == 6 ||
					commandId.ID == 3 || commandId.ID == 4 ||
					commandId.ID == 7 || commandId.ID == 2 ||
					commandId.ID == 37 || commandId.ID == 36 ||
					commandId.ID == 35 || commandId.ID == 24 ||
					commandId.ID == 49 || commandId.ID == 48 ||
					commandId.ID == 23 || commandId.ID == 47 ||
					commandId.ID == 22 || commandId.ID == 21 ||
					commandId.ID == 46 || commandId.ID == 12 ||
					commandId.ID == 13 || commandId.ID == 11 ||
					commandId.ID == 33)
				{
					return true;
				}
			}
			return false;
		}
		private static bool IsLayoutCommand(CommandID commandId)
		{
			if (commandId.Guid != UIContexts.VSStandardMenuGroup)
				return false;
			if (commandId.ID == 11 || commandId.ID == 33 ||
				commandId.ID == 40 || commandId.ID == 5 ||
				commandId.ID == 1 || commandId.ID == 2 ||
				commandId.ID == 3 || commandId.ID == 4 ||
				commandId.ID == 6 || commandId.ID == 7 ||
				commandId.ID == 37 || commandId.ID == 36 ||
				commandId.ID == 35 || commandId.ID == 39 ||
				commandId.ID == 24 || commandId.ID == 23 ||
				commandId.ID == 22 || commandId.ID == 21 ||
				commandId.ID == 49 || commandId.ID == 48 ||
				commandId.ID == 47 || commandId.ID == 46 ||
				commandId.ID == 12 || commandId.ID == 13 ||
				commandId.ID == 2309 || commandId.ID == 2308)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Commands that GetCommandItemForSelection does not pass up to parent components.
		/// </summary>
		private static bool IsItemCommand(CommandID commandId)
		{
			if (commandId.Guid == UIContexts.ReportsUICommandsGroup)
			{
				if (commandId.ID == 271 || commandId.ID == 272 ||
					commandId.ID == 273 || commandId.ID == 274 ||
					commandId.ID == 275 || commandId.ID == 276 ||
					commandId.ID == 277)
				{
					return true;
				}
			}
			else if (commandId.Guid == UIContexts.VSStandardMenuGroup)
			{
				if (commandId.ID == 11 || commandId.ID == 33 ||
					commandId.ID == 40 || commandId.ID == 5 ||
					commandId.ID == 51 || commandId.ID == 397)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// True only when every selected component is a ReportItem or IReportItemChild with an
		/// enabled item for the command. A null entry or any other object gives false, and an empty
		/// selection gives true.
		/// </summary>
		private bool AllItemsSupportCommand(CommandID commandId)
		{
			foreach (object item in SelectionService.GetSelectedComponents())
			{
				if (item == null)
				{
					return false;
				}
				CommandActionItem cmd = null;
				IComponent component = item as ReportItem;
				if (component == null)
				{
					component = item as IReportItemChild;
				}
				if (component != null)
				{
					cmd = GetCommandItemForComponent(component, commandId);
				}
				if (cmd == null || !cmd.Enabled)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// First enabled item among the selected ReportItems in selection order; other objects are
		/// skipped.
		/// </summary>
		private CommandActionItem AnyItemSupportsCommand(CommandID commandId)
		{
			foreach (object item in SelectionService.GetSelectedComponents())
			{
				if (!(item is ReportItem ri))
				{
					continue;
				}
				CommandActionItem cmd = this.GetCommandItemForComponent(ri, commandId);
				if (cmd == null || !cmd.Enabled)
				{
					continue;
				}
				return cmd;
			}
			return null;
		}
		/// <summary>
		/// Every command except standard 397 runs on all selected components; 397 stops after the
		/// first component that supports it.
		/// </summary>
		private static bool IsCommandApplicableToMultipleItems(CommandID commandId)
		{
			return
				commandId.Guid != UIContexts.VSStandardMenuGroup ||
				commandId.ID != 397;
		}
		/// <summary>
		/// A report component gives its parent data region; a GridRowColumn gives its parent when
		/// that parent is a DataRegion.
		/// </summary>
		private static DataRegion GetParentDataRegion(object comp)
		{
			IReportComponent reportComponent = comp as IReportComponent;
			if (reportComponent != null)
			{
				return ReportDesignHelpers.GetParentDataRegion(reportComponent);
			}
			GridRowColumn column = comp as GridRowColumn;
			if (column != null)
			{
				return column.Parent as DataRegion;
			}
			return null;
		}
		/// <summary>
		/// Runs the command on each selected component that has an item, inside one transaction
		/// that is committed in finally even when a command fails. Outputs from all components are
		/// collected and passed to ExecuteCommonCommand.
		/// </summary>
		private CommandStatus ApplyCommandToSelection(CommandID commandId, ICollection inputParams, out ICollection outputParams)
		{
			outputParams = null;
			CommandStatus returnValue = CommandStatus.NoError;
			ICollection comps = SelectionService.GetSelectedComponents();
			if (comps.Count == 0)
			{
				return returnValue;
			}
			// When every input element is null, each component's output becomes the next
			// component's input. Example: with input [null], the first component runs with [null]
			// and the second with whatever the first returned. An empty input collection also
			// passes this test.
			bool applyOutputToNextInput = inputParams != null && inputParams.Cast<object>().All(n => n == null);
			List<object> allOutputParams = new List<object>();
			DesignerTransaction tra = DesignerHost.CreateTransaction(commandId.Guid.ToString());
			try
			{
				foreach (object compRaw in comps)
				{
					if (!(compRaw is IComponent comp))
					{
						continue;
					}
					CommandActionItem cmd = this.GetCommandItemForComponent(comp, commandId);
					if (cmd == null)
					{
						continue;
					}
					ICollection curOutParams;
					var cst = cmd.Execute(commandId, inputParams, out curOutParams);
					// Any execution error is kept, and the last one wins, but the loop continues.
					if (cst.HasExecutionErrors)
					{
						returnValue = cst;
					}
					if (curOutParams != null)
					{
						foreach (var item in curOutParams)
						{
							allOutputParams.Add(item);
						}
					}
					if (applyOutputToNextInput)
					{
						inputParams = curOutParams;
					}
					if (cst.IsSupported && !IsCommandApplicableToMultipleItems(commandId))
					{
						break;
					}
				}
				outputParams = allOutputParams;
				// An error is returned only when no component produced output; otherwise NoError
				// is returned.
				if (allOutputParams.Count == 0 && returnValue.HasExecutionErrors)
				{
					return returnValue;
				}
				IReportDesignerServiceKey commExe = _serviceProvider.GetService(typeof(IReportDesignerServiceKey)) as IReportDesignerServiceKey;
				if (commExe != null)
				{
					commExe.ExecuteCommonCommand(commandId, allOutputParams);
				}
				return CommandStatus.NoError;
			}
			finally
			{
				tra.Commit();
			}
		}
		private static bool IsSaveCommand(CommandID cmdId)
		{
			if (cmdId.Guid == UIContexts.VSStandardMenuGroup)
			{
				if (cmdId.ID == 110 || cmdId.ID == 111 ||
					cmdId.ID == 224 || cmdId.ID == 225 ||
					cmdId.ID == 226 || cmdId.ID == 331)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Flushes the code editor, if the UI service supplies one, before a save command runs.
		/// </summary>
		private void FlushCodeEditor()
		{
			ICodeEditor editor = CoreUIService?.GetCodeEditor();
			editor?.Flush();
		}
		public void Dispose()
		{
			_codeEditorCommandProcessor.Dispose();
		}

		/// <summary>
		/// Sends edit and undo commands to the code editor. It subscribes to the editor's selection
		/// changes so that command states are recomputed when the selection moves.
		/// </summary>
		internal sealed class CodeEditorCommandProcessor : IDisposable
		{
			private CodeEditor _codeEditor;
			private readonly IServiceProvider _serviceProvider;
			private readonly ICommandStateNotifier _commandsStatus;

			internal CodeEditorCommandProcessor(IServiceProvider serviceProvider)
			{
				if (serviceProvider == null)
				{
					throw new System.ArgumentNullException(nameof(serviceProvider));
				}
				_serviceProvider = serviceProvider;
				_commandsStatus = _serviceProvider.GetService(typeof(ICommandStateNotifier)) as ICommandStateNotifier;
			}
			/// <summary>
			/// Resolves the code editor on first successful access and subscribes once; the handler
			/// is removed again in Dispose.
			/// </summary>
			private CodeEditor Editor
			{
				get
				{
					if (_codeEditor == null)
					{
						var coreUI = _serviceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
						_codeEditor = coreUI?.GetCodeEditor() as CodeEditor;
						if (_codeEditor != null)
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
			/// Queried from the UI service on every call, with no caching, so it follows the
			/// current focus state.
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
			/// Copy and cut need a non-empty selection that allows the operation; a null selection
			/// returns false.
			/// </summary>
			public bool CanCopy(VelneNo.Editor.ISelection selection)
			{
				if (selection != null)
				{
					if (selection.SelectionLength != 0)
					{
						return selection.CanCopy();
					}
				}
				return false;
			}
			public bool CanCut(VelneNo.Editor.ISelection selection)
			{
				if (selection != null)
				{
					if (selection.SelectionLength != 0)
					{
						return selection.CanCut();
					}
				}
				return false;
			}
			public bool CanPaste(VelneNo.Editor.ISelection selection)
			{
				// A null selection still allows paste.
				return selection == null || selection.CanPaste();
			}
			/// <summary>
			/// Maps each ID to the editor state that enables it: undo or redo availability, copy,
			/// cut or paste permission, a non-empty selection for 17, and non-empty text for 31.
			/// IDs outside the switch clear _supported; without a syntax editor the status comes
			/// back disabled.
			/// </summary>
			internal CommandStatus TestCommand(CommandID commandId)
			{
				bool _enabled = false;
				bool _supported = true;
				// The do-while(false) lets a missing editor leave early through break.
				do
				{
					var syntaxEditor = this.Editor?.SyntaxEditor;
					if (syntaxEditor == null)
					{
						break;
					}
					switch (commandId.ID)
					{
						case 43:
							_enabled = syntaxEditor.Source.CanUndo();
							break;
						case 29:
							_enabled = syntaxEditor.Source.CanRedo();
							break;
						case 15:
							_enabled = CanCopy(syntaxEditor.Selection);
							break;
						case 16:
							_enabled = CanCut(syntaxEditor.Selection);
							break;
						case 26:
							_enabled = CanPaste(syntaxEditor.Selection);
							break;
						case 17:
							_enabled = !syntaxEditor.Selection.IsEmpty;
							break;
						case 31:
							_enabled = syntaxEditor.Source.Text.Length > 0;
							break;
						default:
							_supported = false;
							break;
					}
				} while (false);
				return new CommandStatus(true, _supported, _enabled, true, false);
			}
			/// <summary>
			/// Runs the editor operation for each known ID and reports the outcome through result,
			/// which is UnsupportedCommand for any other ID. The return value is always true, so
			/// callers decide by result.IsSupported. It reads the cached field, not Editor, so it
			/// depends on Editor having resolved the code editor earlier.
			/// </summary>
			internal bool ExecuteGlobalCommand(CommandID commandId, out CommandStatus result)
			{
				bool _executed = true;
				result = CommandStatus.NoError;
				var syntaxEditor = this._codeEditor?.SyntaxEditor;
				if (syntaxEditor != null)
				{
					switch (commandId.ID)
					{
						case 43:
							syntaxEditor.Source.Undo();
							break;
						case 29:
							syntaxEditor.Source.Redo();
							break;
						case 15:
							syntaxEditor.Selection.Copy();
							break;
						case 16:
							syntaxEditor.Selection.Cut();
							break;
						case 26:
							syntaxEditor.Selection.Paste();
							break;
						case 17:
							syntaxEditor.Selection.Delete();
							break;
						case 31:
							syntaxEditor.Selection.SelectAll();
							break;
						default:
							_executed = false;
							break;
					}
				}
				if (!_executed)
				{
					result = CommandStatus.UnsupportedCommand;
				}
				return true;
			}
			/// <summary>
			/// Detaches the selection handler when a syntax editor exists and drops the cached
			/// editor, so a later Editor access looks it up and subscribes again.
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
