/*
 * Routes the report designer's menu and toolbar commands to a handler and reports each command's
 * state. QueryStatus and Execute first try commands that are handled whatever is selected: undo
 * and redo, code-editor editing, default border settings, zoom and layout lists, mouse modes and
 * layers. Failing that, they find a CommandItem by asking the DesignerActionService for the
 * actions of the inner report, the fixed-page definition, the current report section, or the
 * primary selection and then its parents. Services are fetched lazily from the provider and cached
 * in fields. Border defaults live in borderStyles and are handed to border commands when they
 * execute. Layer commands group their edits in designer transactions and call Execute again to
 * select, reorder and delete items.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using VelneNo.Editor;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Command target for the page report designer; it owns a CodeEditorCommandProcessor, so it
	/// must be disposed to release the processor's event subscription.
	/// </summary>
	sealed internal class ReportDesignerCommandHandler : ICommandTarget, IDisposable
	{
		/// <summary>
		/// Created in the constructor and disposed in Dispose; TestCommand and ExecuteGlobalCommand
		/// consult it before any designer-level handling.
		/// </summary>
		readonly CodeEditorCommandProcessor _codeEditorCommandProcessor;
		readonly IServiceProvider _serviceProvider;

		/// <summary>
		/// Backing fields for the lazily resolved services below; a null lookup is not cached, so
		/// the provider is asked again on the next access.
		/// </summary>
		ICoreSelectionTrackService _selectionService;
		DesignerActionService designerActionService;
		CoreUIService coreUIService;
		IARDesignerService _eudService;
		IDesignerHost designerHost;
		UndoService undoService;

		/// <summary>
		/// Current default border style, width and color. Commands 265, 267 and 269 read or change
		/// it, and Execute passes it to commands 271–277.
		/// </summary>
		BorderStyleDefaults.BorderStyleSettings borderStyles;

		/// <summary>
		/// Throws on a null provider; the border settings start from the BorderStyleDefaults
		/// values, and services are not resolved until first use.
		/// </summary>
		public ReportDesignerCommandHandler(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
			{
				throw new ArgumentNullException(nameof(serviceProvider));
			}

			this._serviceProvider = serviceProvider;
			this.borderStyles = new BorderStyleDefaults.BorderStyleSettings(BorderStyleDefaults.DefaultStyle, BorderStyleDefaults.DefaultWidth, BorderStyleDefaults.DefaultColor);

			this._codeEditorCommandProcessor = new CodeEditorCommandProcessor(serviceProvider);
		}

		/// <summary>
		/// Maps a component and UI context to a command in ReportsMenuGroup. Null comes back only
		/// for a negative id; when no table entry matches, the default context menu id is used
		/// instead.
		/// </summary>
		internal static CommandID GetMenuForContext(IComponent component, Guid uiContext)
		{
			int contextMenuId = ReportDesignerCommandHandler.GetMenuIDForContext(component, uiContext);
			if (contextMenuId < 0)
			{
				return null;
			}
			return new CommandID(UIContexts.ReportsMenuGroup, contextMenuId);
		}

		/// <summary>
		/// Searched in array order by GetMenuIDForContext, and the first entry whose IsApplicable
		/// accepts the component and context wins. An earlier entry therefore takes precedence over
		/// a later one with the same context, as with the two ChartUIContext and the two
		/// DvChartUIContext entries.
		/// </summary>
		static readonly ContextMenuId[] contextMenus =
		{
			new ContextMenuId(typeof (Report), UIContexts.ReportUIContext, UIContexts.ReportContextMenu),
			new ContextMenuId(typeof (ReportSection), UIContexts.ReportSectionUIContext, UIContexts.ReportSectionContextMenu),
			new ContextMenuId(typeof (GrapeCity.ActiveReports.PageReportModel.TextBox), UIContexts.TextboxUIContext, UIContexts.TextboxContextMenu),
			new ContextMenuId(typeof (GrapeCity.ActiveReports.PageReportModel.CheckBox), UIContexts.CheckboxUIContext, UIContexts.CheckboxContextMenu),
			new ContextMenuId(typeof (Table), UIContexts.TableRowUIContext, UIContexts.TableRowContextMenu),
			new ContextMenuId(typeof (Table), UIContexts.TableColumnUIContext, UIContexts.TableColumnContextMenu),
			new ContextMenuId(null, UIContexts.TableCellUIContext, UIContexts.TableCellContextMenu),
			new ContextMenuId(null, UIContexts.MergedTableCellUIContext, UIContexts.MergedTableCellContextMenu),
			new ContextMenuId(null, UIContexts.ContainerTableCellUIContext, UIContexts.ContainerTableCellContextMenu),
			new ContextMenuId(null, UIContexts.MergedContainerTableCellUIContext, UIContexts.MergedContainerTableCellContextMenu),
			new ContextMenuId(typeof (Matrix), UIContexts.MatrixRowUIContext, UIContexts.MatrixGroupHeaderContextMenu),
			new ContextMenuId(typeof (Matrix), UIContexts.MatrixColumnUIContext, UIContexts.MatrixGroupHeaderContextMenu),
			new ContextMenuId(null, UIContexts.MatrixDynaColumnGroupUIContext, UIContexts.MatrixDynaGroupContextMenu),
			new ContextMenuId(null, UIContexts.MatrixDynaRowGroupUIContext, UIContexts.MatrixDynaGroupContextMenu),
			new ContextMenuId(null, UIContexts.MatrixStaticColumnGroupUIContext, UIContexts.MatrixStaticGroupContextMenu),
			new ContextMenuId(null, UIContexts.MatrixStaticRowGroupUIContext, UIContexts.MatrixStaticGroupContextMenu),
			new ContextMenuId(null, UIContexts.MatrixCellUIContext, UIContexts.MatrixCellContextMenu),
			new ContextMenuId(null, UIContexts.MatrixCornerUIContext, UIContexts.MatrixCellContextMenu),
			new ContextMenuId(typeof (GrapeCity.ActiveReports.PageReportModel.Chart), UIContexts.ChartUIContext, UIContexts.ChartContextMenu),
			new ContextMenuId(typeof (GrapeCity.ActiveReports.PageReportModel.Chart), UIContexts.ChartDataAdornerUIContext, UIContexts.ChartDataAdornerContextMenu),
			new ContextMenuId(typeof (GrapeCity.ActiveReports.PageReportModel.Chart), UIContexts.ChartSeriesAdornerUIContext, UIContexts.ChartSeriesAdornerContextMenu),
			new ContextMenuId(typeof (GrapeCity.ActiveReports.PageReportModel.Chart), UIContexts.ChartCategoriesAdornerUIContext, UIContexts.ChartCategoriesAdornerContextMenu),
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

			new ContextMenuId(typeof (GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartUIContext, UIContexts.DvChartContextMenu),
			new ContextMenuId(typeof (GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartValuesUIContext, UIContexts.DvChartValuesAdornerContextMenu),
			new ContextMenuId(typeof (GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartCategoryUIContext, UIContexts.DvChartCategoryAdornerContextMenu),
			new ContextMenuId(typeof (GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartDetailsUIContext, UIContexts.DvChartDetailsAdornerContextMenu),
			new ContextMenuId(typeof (GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartColorUIContext, UIContexts.DvChartColorAdornerContextMenu),
			new ContextMenuId(typeof (GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartShapeUIContext, UIContexts.DvChartShapeAdornerContextMenu),
			new ContextMenuId(typeof (GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartSizeUIContext, UIContexts.DvChartSizeAdornerContextMenu),
			new ContextMenuId(typeof (GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartCustomLabelUIContext, UIContexts.DvChartCustomLabelAdornerContextMenu),
			new ContextMenuId(typeof (GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart), UIContexts.DvChartPointerUIContext, UIContexts.DvChartPointerAdornerContextMenu),
			new ContextMenuId(null, UIContexts.DvChartUIContext, UIContexts.DvChartContextMenu)
		};

		/// <summary>
		/// Builds the status of a command in stages. The fixed table in TestCommand comes first.
		/// Global and unsupported commands stop there, then layer status, then a CommandItem
		/// resolved against the report, the fixed page, the current section or the selection. When
		/// a CommandItem is found, its Enabled, Visible and Latched values are copied into the
		/// result. Otherwise the command is simply reported as supported.
		/// </summary>
		public CommandStatus QueryStatus(CommandID command)
		{
			bool isGlobal;
			CommandStatus status = TestCommand(command, out isGlobal);

			// A global command's status is final here because ExecuteGlobalCommand handles it
			// without any selection context.
			if (isGlobal || !status.IsSupported)
				return status;

			// Layer status only overrides the lookup below when it knows the command; otherwise
			// the UnknownGroup result is discarded.
			status = QueryLayerCommandStatus(command);
			if (status.IsGroupKnown)
			{
				return status;
			}

			CommandItem commandAction;
			if (ReportDesignerCommandHandler.IsReportCommand(command))
			{
				commandAction = GetCommandItemForReport(command);
			}
			else if (IsFplCommand(command))
			{
				// For a report without a fixed page, an FPL command gets a status with enabled and
				// visible both false, so it is hidden instead of resolved.
				if (!ReportHelper.IsFplReport(this.DesignerHost.RootComponent as PageReport))
					return new CommandStatus(false, true, false, false, false);
				commandAction = GetCommandItemForFplReport(command);
			}
			else if (IsReportSectionCommand(command))
			{
				commandAction = GetCommandItemForReportSection(command);
			}
			else
			{
				commandAction = GetCommandItemForSelection(command);
			}

			if (commandAction != null)
			{
				bool enabled = commandAction.Enabled;
				// Command 31 is disabled when the Report itself is the only selected object, even
				// if its action item is enabled.
				if (command.ID == 31 && SelectionService.PrimarySelection is Report && SelectionService.SelectionCount == 1)
				{
					enabled = false;
				}
				return new CommandStatus(true, true, enabled, commandAction.Visible, commandAction.Latched);
			}

			// No action item claims the command, but TestCommand accepted it, so it is reported as
			// supported with the default state.
			return CommandStatus.SupportedCommand;
		}

		/// <summary>
		/// Resolves section commands against the root designer's CurrentReportSection; returns null
		/// when there is no action service or no current section.
		/// </summary>
		private CommandItem GetCommandItemForReportSection(CommandID command)
		{
			if (DesignerActionService == null)
			{
				return null;
			}

			var reportSection = (this.DesignerHost.GetDesigner(this.DesignerHost.RootComponent) as ReportDefinitionDesigner)
				.CurrentReportSection;
			if (reportSection == null)
			{
				return null;
			}

			return GetCommandItemForComponent(reportSection, command);
		}

		/// <summary>
		/// Resolves FPL commands against the fixed-page definition of the inner report, which is
		/// null for a report without fixed pages.
		/// </summary>
		private CommandItem GetCommandItemForFplReport(CommandID command)
		{
			if (DesignerActionService == null)
			{
				return null;
			}

			if (!(this.DesignerHost.RootComponent is PageReport pageReport))
				return null;

			var definition = ReportHelper.GetFixedPageDefinition(pageReport.Report);
			if (definition == null)
				return null;

			return GetCommandItemForComponent(definition, command);
		}

		/// <summary>
		/// Fixed-page command ids. QueryStatus checks the report type for them, and
		/// CommandItemForSelection redirects them to the fixed-page definition.
		/// </summary>
		private static bool IsFplCommand(CommandID command)
		{
			return command.ID == 369 ||
				command.ID == 368 ||
				command.ID == 367 ||
				command.ID == 371;
		}

		/// <summary>
		/// Ids that act on the current report section; ExecuteGlobalCommand runs the same ids
		/// directly, and CommandItemForSelection ends its parent walk on them.
		/// </summary>
		private static bool IsReportSectionCommand(CommandID command)
		{
			return
				command.ID == 4609 ||
				command.ID == 4610 ||
				command.ID == 4611 ||
				command.ID == 4612 ||
				command.ID == 4613
				;
		}

		/// <summary>
		/// Runs a command. Save commands flush the code editor first, then global commands are
		/// tried. Otherwise the selection's action item is used: once per selected component when
		/// the item applies to the whole selection, or once for the resolved item. Output
		/// parameters from a single execution are also passed to CommonCommandService when that
		/// service is present.
		/// </summary>
		public CommandStatus Execute(CommandID command, ICollection paramsIn, out ICollection paramsOut)
		{
			if (IsSaveCommand(command))
			{
				// Lets the code editor flush before a save command runs, so the save sees the
				// editor's current state.
				FlushCodeEditor();
			}

			//Commands to execute directly on the command handler
			if (ExecuteGlobalCommand(command, paramsIn, out paramsOut, out var status))
			{
				return status;
			}

			//Commands to execute in context based on main primary selection
			CommandItem action = GetCommandItemForSelection(command);
			if (action == null)
			{
				return CommandStatus.UnknownGroup;
			}

			if (command.Guid == UIContexts.ReportsUICommandsGroup)
			{
				if (command.ID == 271 ||
					command.ID == 272 ||
					command.ID == 273 ||
					command.ID == 274 ||
					command.ID == 275 ||
					command.ID == 276 ||
					command.ID == 277)
				{

					// The caller's parameters are replaced for border commands 271–277: the action
					// receives the command id and the current defaults, e.g. {273, borderStyles}.
					paramsIn = new object[] { command.ID, this.borderStyles };
				}
			}

			// Multi-selection handling runs only when AppliesToSelection agrees; otherwise the
			// single resolved item executes once, even with several objects selected.
			if (SelectionService.SelectionCount > 1 && AppliesToSelection(command, action))
			{
				return ApplyCommandToSelection(command, paramsIn, out paramsOut);
			}

			status = action.Execute(command, paramsIn, out paramsOut);

			// When the action returned output, it is passed on to CommonCommandService.
			if (paramsOut != null)
			{
				var commonCommandService = _serviceProvider.GetService(typeof(CommonCommandService)) as CommonCommandService;
				if (commonCommandService != null)
				{
					commonCommandService.ExecuteCommonCommand(command, paramsOut);
				}
			}

			return status;
		}

		/// <summary>
		/// True when the resolved item belongs to the primary selection itself, for command 374, or
		/// for border commands other than 271. When an item came from a parent found by walking up,
		/// the parent handles the command once instead of every selected component.
		/// </summary>
		private bool AppliesToSelection(CommandID command, CommandItem commandItem)
		{
			return
				ReferenceEquals(commandItem.RelatedComponent, SelectionService.PrimarySelection) ||
				command.ID == 374 ||
				(IsBorderCommand(command) && !(
					command.ID == 271)
					);
		}

		/// <summary>
		/// True when every IReportComponent in the collection is hosted in a table or is a
		/// GridRowColumn; objects that are not IReportComponent are ignored, and an empty
		/// collection yields true.
		/// </summary>
		static bool IsGridSelection(ICollection collection)
		{
			foreach (var item in collection)
			{
				if (item is IReportComponent reportItem && !ReportHelper.IsHostedInTable(reportItem) && !(item is GridRowColumn))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Fixed status table consulted before any action lookup. Blocks are tried in order: undo
		/// and redo, then code-editor edits, then the remaining standard-group ids, then the
		/// reports, custom and AR groups. isGlobalCommand tells QueryStatus that no selection-based
		/// lookup should follow.
		/// </summary>
		CommandStatus TestCommand(CommandID command, out bool isGlobalCommand)
		{
			isGlobalCommand = false;
			//EditorCommands
			if (command.Guid == UIContexts.VSStandardMenuGroup)
			{
				if (command.ID == 43 ||
					command.ID == 29 ||
					command.ID == 44 ||
					command.ID == 30)
				{
					// The undo family (43, 29, 44, 30) is global whenever the code editor can take
					// focus or an undo service exists. The ids 43 and 44 test the undo side; 29
					// and 30 test the redo side.
					if (_codeEditorCommandProcessor.IsCodeEditorCanFocus ||
						this.UndoService != null)
					{
						isGlobalCommand = true;
						if (_codeEditorCommandProcessor.IsCodeEditorCanFocus)
						{
							var inPlaceCommandStatus = _codeEditorCommandProcessor.TestCommand(command);
							if (inPlaceCommandStatus.IsSupported)
							{
								return inPlaceCommandStatus;
							}
						}
						// A focused in-place rich text editor reports its own CanUndo or CanRedo
						// in place of the designer's undo lists.
						if (SelectionService.PrimarySelection is IComponent)
						{
							RichTextBox inPlaceEditor = this.CoreUIService.GetInPlaceEditor(this.DesignerHost.GetDesigner(SelectionService.PrimarySelection as IComponent) as ReportComponentDesigner);
							if (inPlaceEditor != null && inPlaceEditor.Focused)
							{
								var hasItems = ((command.ID == 43 || command.ID == 44)
									? inPlaceEditor.CanUndo
									: inPlaceEditor.CanRedo);
								return new CommandStatus(true, true, hasItems, true, false);
							}
						}

						// Falls back to the designer undo service's lists to decide whether the
						// command is enabled.
						bool hasItemss = ((command.ID == 43 || command.ID == 44)
							? this.UndoService.HasUndoList
							: this.UndoService.HasRedoList);
						return new CommandStatus(true, true, hasItemss, true, false);
					}
				}
			}

			//CodeEditorCommands
			if (command.Guid == UIContexts.VSStandardMenuGroup)
			{
				// Edit commands go to the code editor only when it can focus and reports them
				// supported; otherwise they fall through to the context-independent table below.
				if (_codeEditorCommandProcessor.IsCodeEditorCanFocus)
				{
					switch (command.ID)
					{
						case 15:
						case 16:
						case 17:
						case 26:
						case 31:
							var inCodeEditorStatus = _codeEditorCommandProcessor.TestCommand(command);
							if (inCodeEditorStatus.IsSupported)
							{
								isGlobalCommand = true;
								return inCodeEditorStatus;
							}
							break;
					}
				}
			}

			//Context independent commands
			if (command.Guid == UIContexts.VSStandardMenuGroup)
			{
				// Ids listed here are visible and later resolved by context. The ids 298, 299, 500
				// and 501 are global because ExecuteGlobalCommand answers them. Any other id in
				// this group is unsupported.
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

			// In the reports group, 256–258, 545 and 546 are global. The other listed ids are
			// visible, and unlisted ids are supported with the default state.
			if (command.Guid == UIContexts.ReportsUICommandsGroup)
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

			//CustomPanelUICommands
			if (command.Guid == UIContexts.CustomUICommandGroup)
			{
				return CommandStatus.SupportedCommand;
			}

			//AR Form Commands
			if (command.Guid == UIContexts.ArCommandGroup)
			{
				// Only 1809 and 1810 are marked visible; other AR group ids are supported with the
				// default state.
				switch (command.ID)
				{
					case 1809:
					case 1810:
						return CommandStatus.VisibleCommand;
					default:
						return CommandStatus.SupportedCommand;
				}
			}

			// A command from any other group is left to other command targets.
			return CommandStatus.UnknownGroup;
		}

		/// <summary>
		/// Passes a designer action to the view, then invalidates command state so toolbar buttons
		/// reflect the new mode; each service is optional and skipped when absent.
		/// </summary>
		private void ExecuteCommandViaImpl(DesignerAction action)
		{
			var reportDesignerView = this.DesignerHost.GetService(typeof(IReportDesignerView)) as IReportDesignerView;
			var commandStateNotifier = this.DesignerHost.GetService(typeof(ICommandStateNotifier)) as ICommandStateNotifier;

			if (reportDesignerView != null)
			{
				reportDesignerView.ExecuteAction(action, null);
			}
			if (commandStateNotifier != null)
			{
				commandStateNotifier.InvalidateCommandsState();
			}
		}

		/// <summary>
		/// Returns true when the command was handled here, in which case status and paramsOut are
		/// final. Returning false makes Execute fall through to selection-based lookup, which
		/// discards any status set along the way.
		/// </summary>
		bool ExecuteGlobalCommand(CommandID command, ICollection paramsIn, out ICollection paramsOut, out CommandStatus status)
		{
			status = CommandStatus.NoError;
			paramsOut = null;
			bool executed = false;
			if (command.Guid == UIContexts.ReportsUICommandsGroup)
			{
				switch (command.ID)
				{
					// Report-level ids run on the inner Report's action item; when no item claims
					// the id, executed stays false and Execute tries the selection instead.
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
						if (DesignerHost == null)
						{
							break;
						}
						var pageReport = this.DesignerHost.RootComponent as PageReport;
						CommandItem commandAction;
						if (pageReport != null && pageReport.Report != null &&
							(commandAction = GetCommandItemForComponent(pageReport.Report, command)) != null)
						{
							status = commandAction.Execute(command, paramsIn, out paramsOut);
							executed = true;
						}
						break;
					case 4609:
					case 4610:
					case 4611:
					case 4612:
					case 4613:
						// Section ids run on the root designer's current section; without a
						// current section or a matching item they fall through to selection
						// lookup.
						var designer = this.DesignerHost.GetDesigner(this.DesignerHost.RootComponent) as ReportDefinitionDesigner;
						if (designer?.CurrentReportSection == null)
						{
							break;
						}
						commandAction = GetCommandItemForComponent(designer.CurrentReportSection, command);
						if (commandAction == null)
						{
							break;
						}
						status = commandAction.Execute(command, paramsIn, out paramsOut);
						executed = true;
						break;
					case 265:
						// The border get/set pattern: with parameters, the first one is parsed as
						// a string and stored; without parameters, the current value is returned.
						// An invalid value sets an execution-error status and reports the command
						// as not executed.
						if (paramsIn != null && paramsIn.Count > 0)
						{
							if (!BorderStyleDefaults.BorderStyleSettings.SetStyle(InputParamsToString(paramsIn), ref borderStyles))
							{
								status = CommandStatus.CreateExecutionError(CommonResources.InvalidBorderStyle);
								break;
							}
						}
						else
						{
							// An empty localized style yields an empty output array instead of one
							// empty string.
							paramsOut = StringToOutputParams(this.borderStyles.LocalizedStyle);
						}
						executed = true;
						break;
					case 266:
						// Commands 266, 268 and 270 return the lists of available styles, widths
						// and colors for drop-downs.
						paramsOut = BorderStyleDefaults.BorderVisualStyles;
						executed = true;
						break;
					case 267:
						if (paramsIn != null && paramsIn.Count > 0)
						{
							if (!BorderStyleDefaults.BorderStyleSettings.SetWidth(InputParamsToString(paramsIn), ref borderStyles))
							{
								status = CommandStatus.CreateExecutionError(CommonResources.InvalidBorderWidth);
								break;
							}
						}
						else
						{
							paramsOut = StringToOutputParams(this.borderStyles.Width);
						}
						executed = true;
						break;
					case 268:
						paramsOut = BorderStyleDefaults.BorderWidths;
						executed = true;
						break;
					case 269:
						if (paramsIn != null && paramsIn.Count > 0)
						{
							// Color parsing also receives the service provider, unlike style and
							// width.
							if (!BorderStyleDefaults.BorderStyleSettings.SetColor(_serviceProvider, InputParamsToString(paramsIn), ref borderStyles))
							{
								status = CommandStatus.CreateExecutionError(CommonResources.InvalidBorderColor);
								break;
							}
						}
						else
						{
							paramsOut = StringToOutputParams(this.borderStyles.Color);
						}
						executed = true;
						break;
					case 270:
						paramsOut = BorderStyleDefaults.BorderColors;
						executed = true;
						break;
					case 387:
						// Copies the zoom strings into a new array for the caller.
						paramsOut = ZoomValues.ValueStrings.ToArray();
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
					case 532:
						ExecuteCommandViaImpl(DesignerAction.MouseModeMarqueeZoom);
						executed = true;
						break;
					case 363:
						ExecuteCommandViaImpl(DesignerAction.SetMasterReport);
						executed = true;
						break;
					//layers
					case 2305:
					case 2306:
					case 2308:
					case 2309:
					case 2310:
						// Layer ids are delegated; ExecuteLayerCommand returns false only when
						// there is no report designer or no layer.
						executed = ExecuteLayerCommand(command.ID, paramsIn, out paramsOut);
						break;
				}
			}

			if (command.Guid == UIContexts.VSStandardMenuGroup)
			{
				//first testing global command in CodeEditor
				if (_codeEditorCommandProcessor.IsCodeEditorCanFocus)
				{
					bool executedCodeEditorCommand = _codeEditorCommandProcessor.ExecuteGlobalCommand(command, out status);
					if (status.IsSupported)
					{
						return executedCodeEditorCommand;
					}
				}

				//If CodeEditor can't process command, we going to execute in possible other way.
				if (command.ID == 43 ||
					command.ID == 29)
				{
					if (this.UndoService != null)
					{
						if (SelectionService.PrimarySelection is IComponent)
						{
							RichTextBox inPlaceEditor = this.CoreUIService.GetInPlaceEditor(this.DesignerHost.GetDesigner(SelectionService.PrimarySelection as IComponent) as ReportComponentDesigner);
							if (inPlaceEditor != null && inPlaceEditor.Focused)
							{
								if (command.ID == 43)
									inPlaceEditor.Undo();
								else
									inPlaceEditor.Redo();
							}
							else if (SelectionService.PrimarySelection is IComponent p)
							{
								var textEditor = this.DesignerHost.GetDesigner(p) as ITextEditorDesigner;
								if (textEditor != null && textEditor.TextEditor.Focused)
								{
									if (command.ID == 43)
										textEditor.TextEditor.Editor.Undo();
									else
										textEditor.TextEditor.Editor.Redo();
								}
								else
								{
									if (command.ID == 43)
										this.UndoService.Undo();
									else
										this.UndoService.Redo();
								}
							}
							else
							{
								if (command.ID == 43)
									this.UndoService.Undo();
								else
									this.UndoService.Redo();

							}
						}
						else
						{
							if (command.ID == 43)
								this.UndoService.Undo();
							else
								this.UndoService.Redo();
						}
						status = CommandStatus.NoError;
						return true;
					}
				}
				else if (command.ID == 44 ||
						 command.ID == 30)
				{
					if (this.UndoService != null)
					{
						int undoCount;

						// The step count is 1 unless exactly one parameter is given; that
						// parameter is unboxed as int, and a null parameter gives -1. For example,
						// {3} with command 44 calls Undo(3).
						if (paramsIn == null || paramsIn.Count != 1)
							undoCount = 1;
						else
							undoCount = InputParams<int>(paramsIn) ?? -1;

						if (command.ID == 44)
							this.UndoService.Undo(undoCount);
						else
							this.UndoService.Redo(undoCount);

						status = CommandStatus.NoError;
						return true;
					}
				}

				// These list queries count as executed even when no undo service exists, in which
				// case paramsOut stays null.
				switch (command.ID)
				{
					case 500:
						paramsOut = LayoutListCatalog.NameList;
						executed = true;
						break;
					case 501:
						paramsOut = LayoutListCatalog.SizeList;
						executed = true;
						break;
					case 298:
						if (this.UndoService != null)
						{
							paramsOut = this.UndoService.GetUndoListNames();
						}
						executed = true;
						break;
					case 299:
						if (this.UndoService != null)
						{
							paramsOut = this.UndoService.GetRedoListNames();
						}
						executed = true;
						break;
				}
			}

			return executed;
		}

		/// <summary>
		/// Designer of the PageReport's inner Report, recomputed on every access; null when the
		/// root component is not a PageReport.
		/// </summary>
		ReportDesigner ReportDesigner
		{
			get
			{
				if (!(this.DesignerHost.RootComponent is PageReport pageReport))
				{
					return null;
				}

				return this.DesignerHost.GetDesigner(pageReport.Report) as ReportDesigner;
			}
		}

		/// <summary>
		/// Test command for layer
		/// </summary>
		/// <param name="command"></param>
		CommandStatus QueryLayerCommandStatus(CommandID command)
		{
			// Layer commands are known only in the reports group with a report designer and at
			// least one layer. The active layer is matched by name ignoring case, falling back to
			// the first layer.
			if (command.Guid != UIContexts.ReportsUICommandsGroup || ReportDesigner == null)
			{
				return CommandStatus.UnknownGroup;
			}

			var layers = ReportDesigner.DesignerProperties.Layers;
			if (layers.Count == 0)
			{
				return CommandStatus.UnknownGroup;
			}

			var activeLayer =
				layers.FirstOrDefault(l => string.Equals(l.Name, ReportDesigner.ActiveLayer, StringComparison.InvariantCultureIgnoreCase)) ??
				layers[0];

			// Status used for enabled layer commands: supported, enabled, visible, not latched.
			var enabledCommand = new Func<CommandStatus>(() => new CommandStatus(true, true, true, true, false));
			switch (command.ID)
			{
				case 2305:
				case 2308:
				case 2309:
				case 2310:
					return enabledCommand();
				// Removal is offered only when the collection allows removing the active layer;
				// otherwise UnknownGroup lets QueryStatus continue with other lookups.
				case 2306:
					if (layers.CanRemove(activeLayer))
						return enabledCommand();
					break;
			}

			return CommandStatus.UnknownGroup;
		}

		/// <summary>
		/// Performs add (2305), delete (2306), z-order (2308, 2309) and get/set active layer
		/// (2310). It returns true for every id once a designer and a layer exist, even when
		/// nothing changed, such as a cancelled delete.
		/// </summary>
		bool ExecuteLayerCommand(int commandId, ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;
			if (ReportDesigner == null)
				return false;

			var layers = ReportDesigner.DesignerProperties.Layers;
			if (layers.Count == 0)
				return false;

			var activeLayer = layers.FirstOrDefault(l => string.Equals(l.Name, ReportDesigner.ActiveLayer, StringComparison.InvariantCultureIgnoreCase)) ?? layers[0];

			// Makes the given layer active and replaces the selection with its designer, so the
			// property grid shows that layer.
			Action<ReportDesigner.LayerDesigner> selectLayer = layerDesigner =>
			{
				ReportDesigner.ActiveLayer = layerDesigner.Name;
				SelectionService.SetSelectedComponents(new[] { layerDesigner }, SelectionTypes.Replace);
			};

			switch (commandId)
			{
				case 2305:
					{
						ReportDesigner.LayerDesigner newLayer;

						// The add happens in one transaction. A non-empty name from the first
						// parameter names a new Layer; otherwise the collection creates a default
						// one, taken as its last element.
						using (var tran = this.designerHost.CreateTransaction("Add layer"))
						{
							var name = InputParamsToString(paramsIn);

							if (!String.IsNullOrEmpty(name))
							{
								newLayer = new ReportDesigner.LayerDesigner(layers, new Layer());
								newLayer.NameProperty.SetValue(newLayer, name);

								layers.AddWithNotify(newLayer);
							}
							else
							{
								layers.AddWithNotify();
								newLayer = layers.Last();
							}

							tran.Commit();
						}

						// The new layer is selected after the transaction commits.
						selectLayer(newLayer);
					}
					break;

				case 2306:
					if (layers.CanRemove(activeLayer))
					{
						// Prompts with the layer name and proceeds only when the result is false.
						var flag = DeletePromptDialog.CheckIfUserCancelledDeletion(null, new string[] { activeLayer.Name });
						if (!flag)
						{

							// The index is captured before removal so the layer that takes its
							// place becomes active. For example, with [A,B,C], removing C (index
							// 2) leaves two layers, so B, the last, is selected; removing A (index
							// 0) selects B at index 0.
							var index = layers.IndexOf(activeLayer);

							using (var tran2 = this.designerHost.CreateTransaction("Delete layer"))
							{
								// Items on the layer are deleted from every container, each fixed
								// page or each section's header, body and footer, with the
								// per-item prompt suppressed, before the layer itself is removed
								// in the same transaction.
								Action<ReportComponentContainer> removeItemsFromContainer =
									container => { DeleteItems(AllLayerItemsForDelete(activeLayer.Name, container).ToArray(), true); };

								if (IsFpl())
									ForeachFplPage(removeItemsFromContainer);
								else
									ForeachSection(removeItemsFromContainer);

								ReportDesigner.DesignerProperties.Layers.RemoveWithNotify(activeLayer);

								tran2.Commit();
							}

							selectLayer(index > layers.Count - 1 ? layers.Last() : layers[index]);
						}
					}
					break;

				case 2308:
				case 2309:
					{
						// Z-order runs inside one transaction that the using declaration disposes
						// when this block ends.
						using var tran2 = this.designerHost.CreateTransaction("Layer z-index");

						Action<IReportComponentContainer> bringForward = items =>
						{
							// Selects every item on the active layer, then re-dispatches the same
							// id through the standard group; GetCommandItemForSelection turns 2308
							// into 33 and 2309 into 11 on the nearest Page or Body.
							var layerItems =
								this.AllLayerItems(activeLayer.Name, items, item => item).ToList();

							SelectionService.SetSelectedComponents(layerItems, SelectionTypes.Replace);

							Execute(new CommandID(UIContexts.VSStandardMenuGroup, commandId), null, out _);
						};

						// Fixed-page reports are processed page by page, since ForeachFplPage
						// switches pages between calls; other reports are processed as one
						// container.
						if (IsFpl())
						{
							this.ForeachFplPage(page => bringForward(page));
						}
						else
						{
							bringForward(ReportDesigner.Report);
						}

						tran2.Commit();
					}
					break;

				case 2310:
					{
						// With a name, the matching layer (ignoring case) becomes active and an
						// unknown name is ignored; without a name, the active layer's name is
						// returned.
						var name = InputParamsToString(paramsIn);

						if (!String.IsNullOrEmpty(name))
						{
							var layer = layers.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.InvariantCultureIgnoreCase));
							if (layer != null)
							{
								selectLayer(layer);
							}
						}
						else
						{
							paramsOut = new[] { ReportDesigner.ActiveLayer };
						}
					}
					break;
			}

			return true;
		}

		bool IsFpl()
		{
			return ReportHelper.IsFplReport(ReportDesigner.Report);
		}

		/// <summary>
		/// Visits each section's page header, body and page footer in that order, skipping a header
		/// or footer that is null.
		/// </summary>
		void ForeachSection(Action<ReportComponentContainer> action)
		{
			foreach (var reportSection in ReportDesigner.Report.ReportSections)
			{
				if (reportSection.Page.PageHeader != null)
					action(reportSection.Page.PageHeader);
				action(reportSection.Body);
				if (reportSection.Page.PageFooter != null)
					action(reportSection.Page.PageFooter);
			}
		}

		/// <summary>
		/// For each page descriptor, selects it and runs reports command 370 with {index, true}
		/// before handing its page to the action. Afterwards, 370 runs again with the index that
		/// was active at the start. The selection is left replaced by the last descriptor.
		/// </summary>
		void ForeachFplPage(Action<ReportComponentContainer> action)
		{
			var fixedPage = ReportHelper.GetFplDesigner(ReportDesigner.Report, this.designerHost);
			int activeIndex = fixedPage.PageDescriptors.IndexOf(fixedPage.ActivePageDescriptor);

			for (int i = 0; i < fixedPage.PageDescriptors.Count; i++)
			{
				var pageDescriptor = fixedPage.PageDescriptors[i];
				SelectionService.SetSelectedComponents(new[] { pageDescriptor }, SelectionTypes.Replace);
				Execute(new CommandID(UIContexts.ReportsUICommandsGroup, 370),
					new ArrayList { i, true }, out _);
				action(pageDescriptor.Page);
			}

			Execute(new CommandID(UIContexts.ReportsUICommandsGroup, 370),
				new[] { activeIndex }, out _);
		}

		/// <summary>
		/// Runs standard command 17 on the items, one group per Parent, because each call acts on
		/// the current selection. The prompt flag is saved and restored in finally, so a throwing
		/// command does not leave prompts suppressed; entries that are not ReportItem are ignored.
		/// </summary>
		void DeleteItems(ICollection items, bool suppresPrompt)
		{
			var dontDisplay = DeletePromptDialog.DontDisplay;

			try
			{
				if (suppresPrompt)
					DeletePromptDialog.DontDisplay = true;

				foreach (var gItems in items.OfType<ReportItem>().GroupBy(i => i.Parent))
				{
					SelectionService.SetSelectedComponents(gItems.ToList(), SelectionTypes.Replace);

					Execute(new CommandID(UIContexts.VSStandardMenuGroup, 17), null, out _);
				}
			}
			finally
			{
				DeletePromptDialog.DontDisplay = dontDisplay;
			}
		}

		/// <summary>
		/// Lazily walks the container depth first. A matching item (same layer ignoring case, not a
		/// FixedPage) is yielded and still descended into, so items nested in it on the same layer
		/// follow it.
		/// </summary>
		IEnumerable<T> AllLayerItems<T>(string layerName, IReportComponentContainer container, Func<ReportItem, T> action)
		{
			foreach (var item in container.Components)
			{
				if (item is ReportItem reportItem && string.Equals(reportItem.LayerName, layerName, StringComparison.InvariantCultureIgnoreCase) && !(reportItem is FixedPage))
				{
					yield return action(reportItem);
				}

				if (item is IReportComponentContainer subitem)
				{
					foreach (var r in AllLayerItems(layerName, subitem, action))
						yield return r;
				}
			}
		}

		/// <summary>
		/// Unlike AllLayerItems, a matching container is yielded without descending into it, so its
		/// children are not deleted separately. For example, a container on layer L holding a text
		/// box on L yields only the container; non-matching containers are searched and their
		/// matches yielded.
		/// </summary>
		IEnumerable<ReportItem> AllLayerItemsForDelete(string layerName, IReportComponentContainer container)
		{
			foreach (var item in container.Components)
			{
				var parentItem = item as ReportItem;
				bool flag = parentItem != null &&
					string.Equals(parentItem.LayerName, layerName, StringComparison.InvariantCultureIgnoreCase) &&
					!(parentItem is FixedPage);

				if (item is IReportComponentContainer subContainer && !flag)
				{
					foreach (var subitem in AllLayerItemsForDelete(layerName, subContainer))
					{
						yield return subitem;
					}
				}

				if (flag)
				{
					yield return parentItem;
				}
			}
		}


		#region private services properties

		/// <summary>
		/// Lazily resolved services; each getter caches a non-null result and asks the provider
		/// again while the cached value is null.
		/// </summary>
		ICoreSelectionTrackService SelectionService
		{
			get
			{
				return this._selectionService ?? (this._selectionService = this._serviceProvider.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService);
			}
		}

		DesignerActionService DesignerActionService
		{
			get { return this.designerActionService ?? (designerActionService = this._serviceProvider.GetService(typeof(DesignerActionService)) as DesignerActionService); }
		}
		CoreUIService CoreUIService
		{
			get { return this.coreUIService ?? (coreUIService = this._serviceProvider.GetService(typeof(CoreUIService)) as CoreUIService); }
		}

		IARDesignerService EudService
		{
			get { return this._eudService ?? (this._eudService = _serviceProvider.GetService<IARDesignerService>()); }
		}

		IDesignerHost DesignerHost
		{
			get { return this.designerHost ?? (this.designerHost = this._serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost); }
		}

		UndoService UndoService
		{
			get
			{
				return this.undoService ?? (this.undoService = _serviceProvider.GetService(typeof(UndoService)) as UndoService);
			}
		}

		#endregion private services properties

		CommandItem GetCommandItemForComponent(IComponent component, CommandID command)
		{
			return ReportDesignerCommandHandler.GetCommandItemForComponent(this.DesignerActionService, component, command);
		}

		/// <summary>
		/// Asks the action service for the component's action lists and scans them from last to
		/// first, so a later list wins over an earlier one that also handles the command; null when
		/// there are no lists or none claims the command.
		/// </summary>
		internal static CommandItem GetCommandItemForComponent(DesignerActionService designerActionService, IComponent component, CommandID command)
		{
			var actionsCollection = designerActionService.GetComponentActions(component);
			if (actionsCollection == null)
			{
				return null;
			}

			for (int i = actionsCollection.Count - 1; i >= 0; i--)
			{
				CommandItem actionItem;
				if ((actionItem = actionsCollection[i].GetCommandItem(command)) != null)
				{
					return actionItem;
				}
			}

			return null;
		}

		/// <summary>
		/// Resolves report-level commands against the PageReport's inner Report; null without an
		/// action service or a PageReport root.
		/// </summary>
		CommandItem GetCommandItemForReport(CommandID command)
		{
			if (DesignerActionService == null)
			{
				return null;
			}

			if (this.DesignerHost.RootComponent is PageReport pageReport)
				return GetCommandItemForComponent(pageReport.Report, command);
			return null;
		}

		/// <summary>
		/// Finds the action item for the current selection. Special cases come first: grid border
		/// 271, layout commands, item children, single-item formatting, nested tablix and command
		/// 374. Then the walk goes from the primary selection up through its parents until some
		/// component's item claims the command. A null result means no component handles it.
		/// </summary>
		CommandItem GetCommandItemForSelection(CommandID command)
		{
			if (SelectionService == null || DesignerActionService == null)
			{
				return null;
			}

			IComponent primarySelection = SelectionService.PrimarySelection as IComponent;
			// In the event of a multi-item selection, if any of those items are in a grid then that entire grid is in the
			// selection (but individual sub-items can not each be in the selection).
			if (command.ID == 271)
			{
				// When border command 271 targets a selection made entirely of grid content, the
				// parent Table handles it as a whole.
				var selectedComponents = SelectionService.GetSelectedComponents();
				if (IsGridSelection(selectedComponents))
				{
					var parentTable = GetParentDataRegion(primarySelection);
					if (parentTable != null && parentTable is Table)
						return GetCommandItemForComponent(parentTable, command);
				}

			}
			// start search an actionItem up the chain of parent components, stop when found.
			ReportComponent selection = primarySelection as ReportComponent;

			if (IsLayoutCommand(command))
			{
				// Layer z-order climbs to the nearest Page or Body (or the topmost component), and
				// the id is rewritten to standard 33 for 2308 or 11 for 2309.
				if (command.ID == 2308 || command.ID == 2309)
				{
					while (selection != null && selection.Parent != null && (!(selection is Page || selection is Body)))
					{
						primarySelection = selection.Parent;
						selection = primarySelection as ReportComponent;
					}
					command = new CommandID(UIContexts.VSStandardMenuGroup, command.ID == 2308 ? 33 : 11);
				}
				else if (!ReportHelper.CanLayoutComponent(this.DesignerHost, primarySelection))
				{
					return null;
				}
			}

			// Editor focus comes from a focused in-place rich text editor; an active text-editor
			// designer overrides it with its own focus state.
			bool inPlaceEditorFocused = false;
			IComponent prSelection = SelectionService.PrimarySelection as IComponent;
			if (prSelection != null)
			{
				var inPlaceEditor = this.CoreUIService.GetInPlaceEditor(
					this.DesignerHost.GetDesigner(prSelection) as ReportComponentDesigner);
				if (inPlaceEditor != null)
				{
					inPlaceEditorFocused = inPlaceEditor.Focused;
				}

				var tEditor = this.DesignerHost.GetDesigner(prSelection) as ITextEditorDesigner;
				if (tEditor != null)
				{
					if (tEditor.TextEditor.Active)
					{
						inPlaceEditorFocused = tEditor.TextEditor.Focused;
					}
				}
			}


			// For a selection that is not a ReportComponent, an IReportItemChild is tried first.
			// With several objects selected, its item is returned only if all of them support the
			// command; otherwise the walk continues from the child's Parent.
			if (primarySelection == null || !(primarySelection is ReportComponent))
			{
				//look for ReportItemChildDesigner
				IReportItemChild reportComponentWith = SelectionService.PrimarySelection as IReportItemChild;
				if (reportComponentWith != null)
				{
					CommandItem commandAction = GetCommandItemForComponent(reportComponentWith, command);
					if (commandAction != null)
					{
						return (SelectionService.SelectionCount <= 1 || AllItemsSupportCommand(command)) ? commandAction : null;
					}
					primarySelection = reportComponentWith.Parent;
				}
			}
			else if (!inPlaceEditorFocused && IsFormattingCommand(command) && selection.Parent != null) //First process single selection formatting, AR2 approach.
			{
				CommandItem firstCommandAction = GetCommandItemForComponent(selection, command);
				if (firstCommandAction != null && firstCommandAction.Visible && firstCommandAction.Enabled)
				{
					return firstCommandAction;
				}
				//if none found on the immediate parent, then inherit from parent container
				IComponent modelComponent = selection.Parent;
				if (!(modelComponent is Report) && !(modelComponent is Body) && !(modelComponent is PageHeaderFooter))
				{
					// Find possible model-item parent of this component.  It might be a table, a tablix,
					// some other later new kind of grid, or a linq table.
					while (modelComponent != null)
					{
						if (modelComponent is ReportItem)
						{
							break;
						}
						modelComponent = ((IReportComponent)modelComponent).Parent;
					}
				}
				if (modelComponent != null)	// then make one more-go at getting a command item.
				{
					var secCommandAction = GetCommandItemForComponent(modelComponent, command);
					if (secCommandAction != null)
					{
						return secCommandAction;
					}
				}
			}

			// First consider 'select all' commands and commands that should be enabled/disabled based on inPlaceEditor focus.
			bool isSelectAll = command.ID == 31 && !inPlaceEditorFocused;
			CommandItem tablixCommandAction;
			// A tablix nested directly in another tablix lets the outer one handle the command
			// first.
			if (selection is Tablix && selection.Parent is Tablix &&
				CommandItemForSelection(command, selection.Parent, isSelectAll, inPlaceEditorFocused, out tablixCommandAction))
			{
				return tablixCommandAction;
			}

			// Command 374 takes the first enabled item among several selected ReportItems, or the
			// primary selection's own item.
			if (command.ID == 374)
			{
				CommandItem designerActionCommand;
				if (SelectionService.SelectionCount > 1)
				{
					if ((designerActionCommand = AnyItemSupportsCommand(command)) != null)
					{
						return designerActionCommand;
					}
				}
				else if ((designerActionCommand = GetCommandItemForComponent(primarySelection, command)) != null)
				{
					return designerActionCommand;
				}
			}

			while (primarySelection != null)
			{
				CommandItem borderCommandItem;
				// Border commands are checked against the whole selection on every step of the
				// walk; any selected ReportItem with an enabled item wins.
				if (IsBorderCommand(command) && (borderCommandItem = AnyItemSupportsCommand(command)) != null)
				{
					return borderCommandItem;
				}

				CommandItem commandActionLast;
				if ((commandActionLast = GetCommandItemForComponent(primarySelection, command)) != null)
				{
					bool tablixWithoutSelectedCells = false;
					// A tablix with no selected cells, or without a TablixDesigner, does not
					// return its item here; CommandItemForSelection gets the next chance.
					if (primarySelection is Tablix)
					{
						TablixDesigner tablixDesigner = this.DesignerHost.GetDesigner(primarySelection) as TablixDesigner;
						tablixWithoutSelectedCells = tablixDesigner == null || tablixDesigner.ViewModel.SelectedCells.Cells.Count == 0;
					}

					//Select All called on subitem with unknown commands - special case for SelectAll
					if (!tablixWithoutSelectedCells && (!isSelectAll || (primarySelection is Report)))
					{
						// Vertical alignment is hidden while an editor has focus. A multi-selected
						// primary ReportItem also yields null unless every selected item supports
						// the command.
						if ((inPlaceEditorFocused && IsVerticalAlignCommand(command)) ||
							(SelectionService.PrimarySelection == primarySelection &&
							SelectionService.SelectionCount > 1 &&
							primarySelection is ReportItem &&
							!AllItemsSupportCommand(command)))
						{
							return null;
						}
						// Command 298 is not offered for multiple selected objects.
						if (command.ID == 298 && SelectionService.SelectionCount > 1)
						{
							return null;
						}
						return commandActionLast;
					}
				}

				CommandItem commandActionFromSelection;
				if (CommandItemForSelection(command, primarySelection, isSelectAll, inPlaceEditorFocused, out commandActionFromSelection))
				{
					return commandActionFromSelection;
				}
				// Item commands do not climb past the first component, and the walk ends at a
				// parent that is not a ReportComponent.
				if (IsItemCommand(command) ||
					(selection = primarySelection as ReportComponent) == null)
				{
					break;
				}
				primarySelection = selection.Parent;
			}
			return null;
		}

		/// <summary>
		/// Returns true to end the caller's walk, with commandItemForSelection possibly null to
		/// hide the command. Null is used while an editor has focus for vertical alignment, or when
		/// a multi-selected primary item has siblings that do not support the command.
		/// </summary>
		bool CommandItemForSelection(CommandID command,
					IComponent selectedItem,
					bool isSelectAllAndInPlaceEditorNotFocused,
					bool inPlaceEditorFocused,
					out CommandItem commandItemForSelection)
		{
			commandItemForSelection = null;
			CommandItem commandAction;
			if ((commandAction = GetCommandItemForComponent(selectedItem, command)) != null)
			{
				if (!isSelectAllAndInPlaceEditorNotFocused || (selectedItem is Report))
				{
					//for InPlaceEditor
					if (!inPlaceEditorFocused ||
						!IsVerticalAlignCommand(command))
					{
						//Arrangement proper visibility for Selected AllItems with PrimaryItem without support command
						if (!(SelectionService.PrimarySelection == selectedItem &&
							  SelectionService.SelectionCount > 1 &&
							  selectedItem is ReportItem &&
							  !AllItemsSupportCommand(command)))
						{
							commandItemForSelection = commandAction;
						}
					}
					return true;
				}
			}

			// An FPL command reaching a Report is answered by the report's fixed-page definition,
			// whether or not that lookup finds anything.
			if (IsFplCommand(command) && selectedItem is Report report)
			{
				var fixedPage = ReportHelper.GetFixedPageDefinition(report);
				commandItemForSelection = GetCommandItemForComponent(fixedPage, command);
				return true;
			}

			// Section commands end the walk with no item, since they are resolved against the
			// current section elsewhere.
			return IsReportSectionCommand(command);
		}

		/// <summary>
		/// Returns the id of the first applicable table entry, or the default reports context menu
		/// when none applies.
		/// </summary>
		static int GetMenuIDForContext(IComponent component, Guid uiContext)
		{
			for (int i = 0; i < ReportDesignerCommandHandler.contextMenus.Length; ++i)
			{
				if (ReportDesignerCommandHandler.contextMenus[i].IsApplicable(component, uiContext))
					return ReportDesignerCommandHandler.contextMenus[i].Id;
			}

			return UIContexts.ReportsDefaultContextMenu;
		}

		/// <summary>
		/// Null or empty becomes an empty array; otherwise a one-element array holding the string.
		/// </summary>
		internal static object[] StringToOutputParams(string stringValue)
		{
			object[] paramsOut;
			if (string.IsNullOrEmpty(stringValue))
			{
				paramsOut = new object[0];
			}
			else
			{
				paramsOut = new object[] { stringValue };
			}
			return paramsOut;
		}

		/// <summary>
		/// Returns the first parameter as a string: empty for a null or empty collection, and null
		/// when the first element is not a string.
		/// </summary>
		internal static string InputParamsToString(ICollection paramsIn)
		{
			return (paramsIn == null || paramsIn.Count == 0) ?
				string.Empty :
				paramsIn.Cast<object>().First() as string;
		}

		/// <summary>
		/// Returns the first parameter unboxed as T, or null for a null collection, an empty one,
		/// or a null first element; a boxed value of another type throws InvalidCastException.
		/// </summary>
		internal static T? InputParams<T>(ICollection paramsIn) where T : struct
		{
			if (paramsIn == null) return null;
			var enumerator = paramsIn.GetEnumerator();
			if (!enumerator.MoveNext() || enumerator.Current == null) return null;
			return (T)enumerator.Current;
		}

		/// <summary>
		/// Ids that QueryStatus resolves against the inner Report instead of the selection.
		/// </summary>
		internal static bool IsReportCommand(CommandID command)
		{
			if (command.Guid == UIContexts.ReportsUICommandsGroup)
			{
				switch (command.ID)
				{
					case 256:
					case 257:
					case 258:
					case 259:
					case 260:
					case 363:
					case 373:
					case 384:
					case 385:
					case 386:
					case 388:
					case 527:
					case 546:
					case 4608:
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Border ids: 265–270 get or set the stored defaults, and 271–277 apply borders to items.
		/// </summary>
		static bool IsBorderCommand(CommandID command)
		{
			if (command.Guid == UIContexts.ReportsUICommandsGroup)
			{
				switch (command.ID)
				{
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
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Vertical alignment ids, hidden while an in-place or text editor has focus.
		/// </summary>
		static bool IsVerticalAlignCommand(CommandID command)
		{
			if (command.Guid == UIContexts.VSStandardMenuGroup)
			{
				switch (command.ID)
				{
					case 2057:
					case 2058:
					case 2059:
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Formatting ids that prefer the selected component's own enabled item, then its model
		/// parent, before the general walk.
		/// </summary>
		static bool IsFormattingCommand(CommandID command)
		{
			if (command.Guid == UIContexts.VSStandardMenuGroup)
			{
				switch (command.ID)
				{
					case 1:
					case 2:
					case 3:
					case 4:
					case 6:
					case 7:
					case 11:
					case 12:
					case 13:
					case 15:
					case 16:
					case 17:
					case 21:
					case 22:
					case 23:
					case 24:
					case 26:
					case 33:
					case 35:
					case 36:
					case 37:
					case 46:
					case 47:
					case 48:
					case 49:
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Layout ids checked against ReportHelper.CanLayoutComponent; 2308 and 2309 are layer
		/// z-order ids rewritten during lookup.
		/// </summary>
		static bool IsLayoutCommand(CommandID command)
		{
			if (command.Guid != UIContexts.VSStandardMenuGroup)
			{
				return false;
			}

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
				case 21:
				case 22:
				case 23:
				case 24:
				case 33:
				case 35:
				case 36:
				case 37:
				case 39:
				case 40:
				case 46:
				case 47:
				case 48:
				case 49:
				case 2308:
				case 2309:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Ids that apply only to the selected component itself, so the walk in
		/// GetCommandItemForSelection does not climb to parents.
		/// </summary>
		static bool IsItemCommand(CommandID command)
		{
			if (command.Guid == UIContexts.ReportsUICommandsGroup)
			{
				switch (command.ID)
				{
					case 271:
					case 272:
					case 273:
					case 274:
					case 275:
					case 276:
					case 277:
						return true;
				}
				return false;
			}

			if (command.Guid == UIContexts.VSStandardMenuGroup)
			{
				switch (command.ID)
				{
					case 5:
					case 11:
					case 33:
					case 40:
					case 51:
					case 397:
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True only when every selected object has an enabled item for the command; a null entry,
		/// an object that is neither ReportItem nor IReportItemChild, or a disabled item gives
		/// false. An empty selection gives true.
		/// </summary>
		bool AllItemsSupportCommand(CommandID command)
		{
			foreach (var item in SelectionService.GetSelectedComponents())
			{
				if (item == null)
					return false;

				CommandItem action = null;
				if (item is ReportItem reportItem)
					action = GetCommandItemForComponent(reportItem, command);
				else if (item is IReportItemChild reportItemChild)
					action = GetCommandItemForComponent(reportItemChild, command);

				if (action == null || !action.Enabled)
					return false;
			}

			return true;
		}

		/// <summary>
		/// First enabled item among the selected ReportItems in selection order; other objects are
		/// skipped.
		/// </summary>
		CommandItem AnyItemSupportsCommand(CommandID command)
		{
			foreach (var r in SelectionService.GetSelectedComponents())
			{
				ReportItem item = r as ReportItem;
				if (item == null)
					continue;

				var commandItem = this.GetCommandItemForComponent(item, command);
				if (commandItem != null && commandItem.Enabled)
					return commandItem;
			}

			return null;
		}

		/// <summary>
		/// Only standard command 397 stops after the first selected component that supports it.
		/// </summary>
		static bool IsCommandApplicableToMultipleItems(CommandID command)
		{
			return !(command.Guid == UIContexts.VSStandardMenuGroup && command.ID == 397);
		}

		/// <summary>
		/// Parent data region of a report component via ReportHelper, or of a GridRowColumn via its
		/// Parent; null for anything else.
		/// </summary>
		private static DataRegion GetParentDataRegion(object selection)
		{
			var reportComponent = selection as IReportComponent;
			if (reportComponent != null)
				return ReportHelper.GetParentDataRegion(reportComponent);

			var gridRowColumn = selection as GridRowColumn;
			if (gridRowColumn != null)
				return gridRowColumn.Parent as DataRegion;

			return null;
		}

		/// <summary>
		/// Executes the command on each selected component that has its own item, inside one
		/// transaction named after the command group. The transaction is committed in finally, even
		/// when an action throws. Outputs are concatenated and sent to CommonCommandService.
		/// </summary>
		CommandStatus ApplyCommandToSelection(CommandID command, ICollection paramsIn, out ICollection paramsOut)
		{
			paramsOut = null;

			var status = CommandStatus.NoError;
			var collection = SelectionService.GetSelectedComponents();
			if (collection.Count == 0)
				return status;

			// A null paramsIn gives false; an empty collection gives true because All holds on no
			// elements.
			bool allNull = paramsIn?.Cast<object>().All(o => o == null) ?? false;
			var outList = new List<object>();
			var transaction = this.DesignerHost.CreateTransaction(command.Guid.ToString());
			try
			{
				foreach (var item in collection)
				{
					CommandItem action;
					if (item is IComponent component &&
						(action = this.GetCommandItemForComponent(component, command)) != null)
					{
						// paramsOut is overwritten by each execution; outList keeps the combined
						// results.
						var s = action.Execute(command, paramsIn, out paramsOut);
						// Only the last execution error is kept; later successes do not clear it.
						if (s.HasExecutionErrors)
							status = s;

						if (paramsOut != null)
						{
							foreach (var param in paramsOut)
							{
								outList.Add(param);
							}
						}

						// When every input was null, each component's output becomes the next
						// component's input, so the first result is handed on to the rest.
						if (allNull) paramsIn = paramsOut;

						if (s.IsSupported && !IsCommandApplicableToMultipleItems(command))
							break;
					}
				}

				paramsOut = outList;
				// An error is reported only when no component produced output; otherwise the
				// command counts as successful.
				if (outList.Count == 0 && status.HasExecutionErrors)
					return status;

				var commonCommandService = _serviceProvider.GetService(typeof(CommonCommandService)) as CommonCommandService;
				if (commonCommandService != null)
				{
					commonCommandService.ExecuteCommonCommand(command, outList);
				}

				return CommandStatus.NoError;
			}
			finally
			{
				transaction.Commit();
			}
		}

		/// <summary>
		/// Ids that make Execute flush the code editor before anything else runs.
		/// </summary>
		static bool IsSaveCommand(CommandID command)
		{
			if (command.Guid == UIContexts.VSStandardMenuGroup)
			{
				switch (command.ID)
				{
					case 110:
					case 111:
					case 224:
					case 225:
					case 226:
					case 331:
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Does nothing when there is no UI service or no code editor.
		/// </summary>
		void FlushCodeEditor()
		{
			if (CoreUIService == null)
				return;
			var codeEditor = CoreUIService.GetCodeEditor();
			if (codeEditor == null)
				return;
			codeEditor.Flush();
		}

		/// <summary>
		/// Disposing the processor drops its subscription to editor selection changes.
		/// </summary>
		public void Dispose()
		{
			this._codeEditorCommandProcessor.Dispose();
		}

		/// <summary>
		/// Forwards editing commands to the script code editor and refreshes command state when its
		/// text selection changes.
		/// </summary>
		sealed internal class CodeEditorCommandProcessor : IDisposable
		{
			/// <summary>
			/// Cached on first access through Editor, which also subscribes
			/// SelectionOnSelectionChanged; Dispose unsubscribes and clears it.
			/// </summary>
			CodeEditorControl _codeEditor;
			readonly IServiceProvider _serviceProvider;
			readonly ICommandStateNotifier _commandsStatus;

			internal CodeEditorCommandProcessor(IServiceProvider serviceProvider)
			{
				if (serviceProvider == null)
					throw new ArgumentNullException(nameof(serviceProvider));
				this._serviceProvider = serviceProvider;
				// The notifier may be null, in which case selection changes refresh nothing.
				this._commandsStatus = serviceProvider.GetService(typeof(ICommandStateNotifier)) as ICommandStateNotifier;
			}

			/// <summary>
			/// Looks up the code editor on each access until one is found, then caches it and
			/// subscribes to its selection changes once.
			/// </summary>
			CodeEditorControl Editor
			{
				get
				{
					if (_codeEditor == null)
					{
						var uiService = _serviceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
						this._codeEditor = uiService?.GetCodeEditor() as CodeEditorControl;
						if (_codeEditor != null)
						{
							_codeEditor.SyntaxEditor.Selection.SelectionChanged += SelectionOnSelectionChanged;
						}
					}
					return _codeEditor;
				}
			}

			/// <summary>
			/// A selection change alters whether copy, cut and delete can run, so command state is
			/// invalidated.
			/// </summary>
			void SelectionOnSelectionChanged(object sender, EventArgs eventArgs)
			{
				if (_commandsStatus != null)
				{
					_commandsStatus.InvalidateCommandsState();
				}
			}

			/// <summary>
			/// Asked of the UI service on every call and never cached, since the editor's ability
			/// to focus changes over time.
			/// </summary>
			internal bool IsCodeEditorCanFocus
			{
				get
				{
					var uiService = _serviceProvider.GetService(typeof(CoreUIService)) as CoreUIService;
					return uiService != null && uiService.IsCodeEditorCanFocus;
				}
			}

			#region Test commands

			/// <summary>
			/// Copy and cut need a selection of nonzero length that also allows the operation.
			/// </summary>
			public bool CanCopy(ISelection selection)
			{
				return selection != null && selection.SelectionLength != 0 && selection.CanCopy();
			}

			public bool CanCut(ISelection selection)
			{
				return selection != null && selection.SelectionLength != 0 && selection.CanCut();
			}

			/// <summary>
			/// A missing selection object counts as pasteable; otherwise the selection decides.
			/// </summary>
			public bool CanPaste(ISelection selection)
			{
				return selection == null || selection.CanPaste();
			}

			/// <summary>
			/// Without an editor, the status is supported but disabled; with an editor, an id
			/// outside the switch is unsupported, letting TestCommand fall through to designer
			/// handling.
			/// </summary>
			internal CommandStatus TestCommand(CommandID command)
			{
				var canExecute = false;
				var supported = true;

				var editor = this.Editor?.SyntaxEditor;

				if (editor != null)
				{
					switch (command.ID)
					{
						case 43:
							canExecute = editor.Source.CanUndo();
							break;
						case 29:
							canExecute = editor.Source.CanRedo();
							break;
						case 15:
							canExecute = CanCopy(editor.Selection);
							break;
						case 16:
							canExecute = CanCut(editor.Selection);
							break;
						case 26:
							canExecute = CanPaste(editor.Selection);
							break;
						case 17:
							canExecute = !editor.Selection.IsEmpty;
							break;
						case 31:
							canExecute = editor.Source.Text.Length > 0;
							break;
						default:
							supported = false;
							break;
					}
				}

				return new CommandStatus(true, supported, canExecute, true, false);
			}

			#endregion Test commands

			#region Execute commands

			/// <summary>
			/// Maps ids to the editor's source and selection operations through the cached field
			/// only. An id outside the switch sets the status to unsupported, and the caller relies
			/// on that status because the return value does not change.
			/// </summary>
			internal bool ExecuteGlobalCommand(CommandID command, out CommandStatus status)
			{
				var executed = true;
				status = CommandStatus.NoError;

				var editor = this._codeEditor?.SyntaxEditor;

				if (editor != null)
				{
					switch (command.ID)
					{
						case 43:
							editor.Source.Undo();
							break;
						case 29:
							editor.Source.Redo();
							break;
						case 15:
							editor.Selection.Copy();
							break;
						case 16:
							editor.Selection.Cut();
							break;
						case 26:
							editor.Selection.Paste();
							break;
						case 17:
							editor.Selection.Delete();
							break;
						case 31:
							editor.Selection.SelectAll();
							break;
						default:
							executed = false;
							break;
					}
				}

				if (!executed)
				{
					status = CommandStatus.UnsupportedCommand;
				}
				return true;// Still command is global because it will be used for non-focused code editor too. (Copy, etc)
			}

			#endregion Execute commands

			/// <summary>
			/// Unsubscribes only if an editor was cached and still has a SyntaxEditor, then drops
			/// the reference so a later Editor access looks it up again.
			/// </summary>
			public void Dispose()
			{
				if (_codeEditor != null)
				{
					if (_codeEditor.SyntaxEditor != null)
					{
						_codeEditor.SyntaxEditor.Selection.SelectionChanged -= this.SelectionOnSelectionChanged;
					}
					_codeEditor = null;
				}
			}
		}
	}
}
