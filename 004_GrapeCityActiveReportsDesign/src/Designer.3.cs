/*
 * Links the report view to the designer host, maps its menu commands, and builds the designer
 * toolbars. Loading a report moves dirty-state forwarding to the new loader, builds a designer
 * host, and prepares the toolbox and report. A command processor binds the convert-to-master and
 * set-master commands to actions, and gates them and the report-parts command with checks on
 * report kind and designer mode. Converting or reloading turns the report into XML, loads it again
 * from a UTF-8 memory stream, and marks the document dirty. The toolbar handler builds tool strips
 * for the requested kinds, keeps them in a list, and hooks their events until they are disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Viewer.Win;
using CalroRenamics.Globalization;

namespace GrapeCity.ActiveReports.Design
{
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		internal sealed partial class DdrReportImpl : IReportDesignerView
		{
			/// <summary>
			/// Builds the command-to-action lookup lazily by inverting the action map, and returns
			/// at once if it already exists. If two actions share one CommandID, the indexer
			/// overwrites the entry, so the action enumerated last wins.
			/// </summary>
			private static void InitReverseActionsMap()
			{
				if (__reverseActionsMap != null) return;

				// The reverse map is derived from the forward map, so the forward map must be
				// built first.
				InitActionsMap();
				__reverseActionsMap = new Dictionary<CommandID, DesignerAction>();
				foreach (KeyValuePair<DesignerAction, CommandID> pair in DdrReportImpl.__actionsMap)
					__reverseActionsMap[pair.Value] = pair.Key;
			}

			/// <summary>
			/// Moves the IsDirtyChanged subscription from the previous Loader to the new one before
			/// the host is created, so only the incoming loader forwards dirty changes. A null
			/// loader only removes the old subscription.
			/// </summary>
			private void Load(ReportLoader loader)
			{
				if (Loader != null)
					Loader.IsDirtyChanged -= OnIsDirtyChanged;

				if (loader != null)
					loader.IsDirtyChanged += OnIsDirtyChanged;

				_designer.CreateDesignerHost(loader);
				var container = ((IServiceProvider)_designer._host).GetService(typeof(IServiceContainer)) as IServiceContainer;
				IPackageService package = ((IServiceProvider)_designer._host).GetService(typeof(IPackageService)) as IPackageService;
				if (container != null)
				{
					// The toolbox is set up here only when no package service is present.
					// EnsureReport runs whenever a service container is available.
					if (package == null)
						_rootDesigner.InitToolbox();
					RootDesignerView.EnsureReport();
				}
				SetTabButtonsVisibility();
			}

			/// <summary>
			/// Raises the designer's report-changed notification with the loader as sender and
			/// empty event args.
			/// </summary>
			private void OnIsDirtyChanged(object sender, EventArgs eventArgs)
			{
				_designer.OnReportChanged(sender, EventArgs.Empty);
			}

			private void UpdateCommandsState()
			{
				// Does nothing until a dispatcher exists. If the processor is null, the lambda
				// yields null as the state for each command.
				if (_commandDispatcher == null)
					return;
				_commandDispatcher.UpdateCommandState(menuCommand => _commandProcessor?.GetCommandState(menuCommand));
			}

			/// <summary>
			/// Binds two menu commands to actions on the owning view and registers enable-state
			/// getters for three commands.
			/// </summary>
			private sealed class DdrReportImplCommandProcessor : StandardCommandProcessor
			{
				private readonly DdrReportImpl _impl;

				public DdrReportImplCommandProcessor(DdrReportImpl ddrReportImpl)
				{
					_impl = ddrReportImpl;
					InitializeHandlersMap();
				}

				private void InitializeHandlersMap()
				{
					AddMenuCommandHandler(DesignerCommandIds.ConvertToMaster, _ => _impl.ConvertReport());
					AddMenuCommandHandler(DesignerCommandIds.SetMasterReport, _ => _impl.SetMasterReport());

					// Wraps a per-command check into a parameterless getter. The same getter is
					// passed for both leading state arguments, and Fn(false) for the last one.
					void StateHandler(CommandID commandId, Func<CommandID, bool> fn)
					{
						Func<bool> getter = () => fn(commandId);
						AddStateHandler(commandId, getter, getter, Fn(false));
					}

					// Both conversion commands share one check, which tells them apart by command
					// ID.
					StateHandler(DesignerCommandIds.ConvertToMaster, _impl.ConversionStatusCheck);
					StateHandler(DesignerCommandIds.SetMasterReport, _impl.ConversionStatusCheck);
					StateHandler(DesignerCommandIds.ReportParts, _impl.ReportPartsStatusCheck);
				}
			}

			private void FplTabController_SelectedPageChanging(object sender, EventArgs e)
			{
				Loader.OnSelectedPageChanging();
			}

			private void FplTabController_SelectedPageChanged(object sender, EventArgs e)
			{
				Loader.OnSelectedPageChanged();
			}

			/// <summary>
			/// Flushes pending loader changes before announcing the tab switch. A missing master
			/// report is reported to the user only when the new tab is Preview. In every case the
			/// tab-changed event is still raised afterwards.
			/// </summary>
			private void TabControl_SelectedTabChanged(object sender, DesignerTabEventArgs e)
			{
				try
				{
					Loader.Flush();
				}
				catch (MasterReportNotFoundException)
				{
					if (_designer.ActiveTab == DesignerTab.Preview)
					{
						var uiService = _rootDesigner.DesignerHost.GetService(typeof(IUIService)) as IUIService;
						uiService.ShowError(CommonResources.UnableToLoadMasterReportException);
					}
				}

				var args = new DesignerTabChangedEventArgs(ActiveTab);
				((IARDesignerService)_designer).OnDesignerTabChanged(args);
			}

			private sealed class DdrReportImplCommandDispatcher : MenuCommandDispatcherBase
			{
				public DdrReportImplCommandDispatcher(IMenuCommandService menuCommandService, Action<CommandID> action)
					: base(menuCommandService)
				{
					// Registers commands as soon as the dispatcher is constructed.
					InitializeMenuCommandService(action);
				}

				public override void InitializeMenuCommandService(Action<CommandID> action)
				{
					// Without a menu command service, no commands are registered.
					if (_mcs == null)
						return;

					RemoveCommands();

					// Only ConvertToMaster is added here, with the given action as its handler.
					_menuCommands.Add(CreateMenuCommand(DesignerCommandIds.ConvertToMaster, action));

					foreach (var menuCommand in _menuCommands)
					{
						_mcs.AddCommand(menuCommand);
					}
				}
			}

			/// <summary>
			/// Runs the master conversion on the current page report. In PageReport mode the
			/// converted XML is replaced by the RDL of the current report after Downgrade is called
			/// on it.
			/// </summary>
			private void ConvertReport()
			{
				if (_rootDesigner == null)
					return;

				var resultXml = ReportConverter.ConvertCplToMaster(_rootDesigner.PageReport);

				if (_rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.PageReport)
				{
					_rootDesigner.PageReport.Report.Downgrade();
					resultXml = _rootDesigner.PageReport.ToRdlString();
				}

				ReloadReport(resultXml);
			}

			private void ReloadReport(string resultXml)
			{
				// When the designer is hosted in Visual Studio, the control stays hidden during
				// the reload. The finally block shows it again even if Load throws.
				var rootControlHidden = _rootDesigner.VSHosted;
				if (rootControlHidden)
					((Control) _designer).Hide();

				try
				{
					// The XML is encoded as UTF-8 and loaded under the same document path, so the
					// document keeps its location.
					using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(resultXml)))
						Load(stream, _docPath, null);

					// The reloaded report is marked dirty, a ReportLoad layout change is raised,
					// and any package service is asked to reload the active document.
					IsDirty = true;
					((IARDesignerService) _designer).OnLayoutChanged(LayoutChangeType.ReportLoad);
					var package = _designer.DesignerHost.GetService(typeof(IPackageService)) as IPackageService;
					package?.ReloadActiveDocument();
				}
				finally
				{
					if (rootControlHidden)
						((Control) _designer).Show();
				}
			}

			/// <summary>
			/// Returns false in Dashboard mode, for FPL reports, and for reports that are already
			/// master reports. Otherwise SetMasterReport is always enabled, and ConvertToMaster is
			/// enabled only when the report names no master. For example, a report whose
			/// MasterReport is "m.rdlx" enables SetMasterReport but not ConvertToMaster.
			/// </summary>
			private bool ConversionStatusCheck(CommandID commandID)
			{
				if (_rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard)
					return false;

				if (!(ReportHelper.IsFplReport(_rootDesigner.PageReport)))
				{
					var r = !_masterContentService.IsMaster;

					if (r)
						return (commandID.ID == DesignerCommandIds.SetMasterReport.ID
						        || string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport));
				}

				return false;
			}

			private bool ConversionToMultiSectionStatusCheck(CommandID commandID)
			{
				if (_rootDesigner == null)
					return false;

				bool isSection = ReportHelper.IsFplReport(_rootDesigner.PageReport);

				if (_rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.PageReport)
				{
					if (!isSection)
						return ReportHelper.IsMultiSectionReportsAllowed(_designer);
				}

				return false;
			}

			/// <summary>
			/// Enabled only in MultiSection mode, for a report that is not FPL, does not reference
			/// a master, and is not a master itself.
			/// </summary>
			private bool ReportPartsStatusCheck(CommandID commandID)
			{
				if (_rootDesigner == null)
					return false;

				if (ReportHelper.IsFplReport(_rootDesigner.PageReport))
					return false;

				if (_rootDesigner.Mode != GrapeCity.ActiveReports.Design.DesignMode.MultiSection)
					return false;

				if (!string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport) ||
					_rootDesigner.PageReport.Report.IsMaster)
					return false;

				return true;
			}

			private void SetMasterReport()
			{
				if (_rootDesigner == null)
					return;

				// The helper receives Load as its callback for loading the result. The deferred
				// action runs only when the helper reports a conversion.
				MasterReportHelper.SetMasterReport(_rootDesigner, _designer, Load, out bool converted);

				if (converted && deferredAction != null)
					deferredAction();

				// The document is marked dirty whether or not a conversion happened.
				IsDirty = true;
			}

			public void ReloadCurrentReport()
			{
				if (_rootDesigner == null)
					return;

				// Reloads from the document path, which is null when there is no DocData, and then
				// marks the document dirty.
				MasterReportHelper.Reload(_rootDesigner.ReportDesigner.DocData?.Path, _rootDesigner.PageReport, _designer, Load);
				IsDirty = true;
			}

			/// <summary>
			/// Flips a boolean shadow property on the report. A null value leaves it unchanged.
			/// </summary>
			private void ToggleShadowProperty(string shadowPropertyName)
			{
				if (_rootDesigner == null)
					return;
				var property = _rootDesigner.ReportDesigner.ShadowProperties[shadowPropertyName];
				var value = property.GetValue(_rootDesigner.ReportDesigner.Report);
				if (value == null)
					return;
				property.SetValue(_rootDesigner.ReportDesigner.Report, !(bool)value);
			}

			private void SetGridMode(object gridMode)
			{
				// Without a root designer, only the global default grid mode is set, and a null
				// argument changes nothing.
				if (_rootDesigner == null)
				{
					if (gridMode != null)
						Globals.GridMode = (GridMode)gridMode;
					return;
				}

				var property = _rootDesigner.ReportDesigner.ShadowProperties["GridMode"];
				var report = _rootDesigner.ReportDesigner.Report;
				// A null argument toggles between Dots and Lines. For example, Dots becomes Lines.
				// Any other current mode, or a value that is not a GridMode, is left as it is.
				if (gridMode == null)
				{
					var value = property.GetValue(report);
					if (!(value is GridMode))
						return;
					switch ((GridMode)value)
					{
						case GridMode.Dots:
							property.SetValue(report, GridMode.Lines);
							break;
						case GridMode.Lines:
							property.SetValue(report, GridMode.Dots);
							break;
					}
				}
				else
					property.SetValue(report, (GridMode)gridMode);
			}

			/// <summary>
			/// Returns quietly when there is no designer host or service container.
			/// </summary>
			public void RunDataWizard()
			{
				if (_rootDesigner?.DesignerHost == null)
					return;

				var container = _rootDesigner.DesignerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
				if (container == null)
					return;

				var svc = container.GetService(typeof(ExplorerModel)) as DataWizard;
				// A wizard registered in the container takes precedence. Otherwise a temporary
				// wizard is created, run, and disposed.
				if (svc != null)
				{
					svc.RunDataWizard();
					return;
				}

				using (var dataWizard = new DataWizard(_designer, _designer.GetCredentialsCacheService()))
				{
					dataWizard.ReportDesigner = _designer;
					dataWizard.RunDataWizard();
				}
			}

			/// <summary>
			/// Command target that rejects every command as unsupported. Callers share the single
			/// Instance.
			/// </summary>
			private sealed class NullTarget : ICommandTarget
			{
				public static readonly ICommandTarget Instance = new NullTarget();

				public CommandStatus Execute(CommandID command, ICollection paramsIn, out ICollection paramsOut)
				{
					// Returns an empty array rather than null, so callers can enumerate the result
					// safely.
					paramsOut = new object[0];
					return CommandStatus.UnsupportedCommand;
				}

				CommandStatus ICommandTarget.QueryStatus(CommandID command)
				{
					return CommandStatus.UnsupportedCommand;
				}
			}
		}

		internal sealed partial class ToolStripHandler : IDisposable
		{
			private readonly Designer _designer;
			private ToolStripComboBox _zoomToolStrip;
			private readonly ICommandStateNotifier _commandsStatus;
			private readonly DesignerAction[] _designerActionsHandledByToolStripItem;
			/// <summary>
			/// Every strip returned by CreateToolStrips is appended here.
			/// </summary>
			private readonly List<ToolStrip> _toolStrips = new List<ToolStrip>();

			public ToolStripHandler(Designer designer)
			{
				// Requires a designer, which supplies the host used to look up the command state
				// notifier.
				if (designer == null)
					throw new ArgumentNullException("designer");

				_designer = designer;
				_commandsStatus = (ICommandStateNotifier)_designer.DesignerHost.GetService(typeof(ICommandStateNotifier));
				// Command state changes from the host are observed from construction onward.
				_commandsStatus.CommandsStateChanged += OnCommandsStateChanged;

				_designerActionsHandledByToolStripItem = new[]
				{
					DesignerAction.FormatStyle,
					DesignerAction.FormatFontSize,
					DesignerAction.FormatFontName,
					DesignerAction.ZoomValue,
					DesignerAction.FormatForeColor,
					DesignerAction.FormatBackColor
				};
			}

			/// <summary>
			/// Builds one strip for each requested kind, in input order, then wires the strips'
			/// events, records them, and refreshes the toolbars.
			/// </summary>
			public IList<ToolStrip> CreateToolStrips(IEnumerable<DesignerToolStrips> stripsToCreate)
			{
				// ReSharper disable once UnusedVariable
				var list = new List<DesignerToolStrips>(stripsToCreate);

				IList<ToolStrip> toolStrips = new List<ToolStrip>();

				foreach (var item in stripsToCreate)
				{
					ToolStrip toolStrip;
					switch (item)
					{
						case DesignerToolStrips.All:
							// All is expanded by recursion into the eight concrete kinds, and that
							// call's result is returned directly.
							return CreateToolStrips(new[]
							{
								DesignerToolStrips.Menu,
								DesignerToolStrips.Report,
								DesignerToolStrips.Edit,
								DesignerToolStrips.Undo,
								DesignerToolStrips.Zoom,
								DesignerToolStrips.Borders,
								DesignerToolStrips.Format,
								DesignerToolStrips.Layout,
							});

						case DesignerToolStrips.Menu:
							// Only the menu kind is built as a MenuStrip. Every other kind is a
							// plain ToolStrip.
							toolStrip = New<MenuStrip>(CreateMenuItems(_designer));
							break;

						case DesignerToolStrips.Report:
							toolStrip = New<ToolStrip>(new ToolStripItem[]
							{
								NewEnabledButton(CommonResources.cbNew, DesignerCommands.CmdNewReport, DesignerAction.NewReport),
								NewEnabledButton(CommonResources.cbOpen, CommandIcons.cmdidOpen, DesignerAction.FileOpen),
								NewEnabledButton(CommonResources.cbSave, CommandIcons.cmdidSave, DesignerAction.FileSave),
							});
							break;

						case DesignerToolStrips.Edit:
							toolStrip = New<ToolStrip>(new ToolStripItem[]
							{
								NewEnabledButton(CommonResources.cbCut, CommandIcons.cmdidCut, DesignerAction.EditCut),
								NewEnabledButton(CommonResources.cbCopy, CommandIcons.cmdidCopy, DesignerAction.EditCopy),
								NewEnabledButton(CommonResources.cbPaste, CommandIcons.cmdidPaste, DesignerAction.EditPaste),
								NewEnabledButton(CommonResources.cbDelete, CommandIcons.CmdCommonDelete, DesignerAction.EditDelete),
							});
							break;

						case DesignerToolStrips.Undo:
							toolStrip = New<ToolStrip>(new ToolStripItem[]
							{
								NewEnabledButton(CommonResources.cbUndo, CommandIcons.cmdidUndo, DesignerAction.EditUndo),
								NewEnabledButton(CommonResources.cbRedo, CommandIcons.cmdidRedo, DesignerAction.EditRedo),
							});
							break;

						case DesignerToolStrips.Zoom:
							toolStrip = New<ToolStrip>(new ToolStripItem[]
							{
								NewEnabledButton(CommonResources.ZoomOut, DesignerCommands.CmdZoomOut, DesignerAction.ZoomOut),
								NewEnabledButton(CommonResources.ZoomIn, DesignerCommands.CmdZoomIn, DesignerAction.ZoomIn),
								CreateZoomCombo(),
								NewSeparator,
								NewEnabledButton(CommonResources.cbActualSize, DesignerCommands.CmdActualSize, DesignerAction.ZoomActual),
							});
							break;

						// Every border button starts disabled.
						case DesignerToolStrips.Borders:
							toolStrip = New<ToolStrip>(new ToolStripItem[]
							{
								NewDisabledButton(CommonResources.cbBordersNone, DesignerCommands.CmdNoBorders, DesignerAction.BordersNone),
								NewDisabledButton(CommonResources.cbBordersAll, DesignerCommands.CmdOutBorders, DesignerAction.BordersAll),
								NewDisabledButton(CommonResources.cbBorderTop, DesignerCommands.CmdTopBorder, DesignerAction.BorderTop),
								NewDisabledButton(CommonResources.cbBorderBottom, DesignerCommands.CmdBottomBorder, DesignerAction.BorderBottom),
								NewDisabledButton(CommonResources.cbBorderLeft, DesignerCommands.CmdLeftBorder, DesignerAction.BorderLeft),
								NewDisabledButton(CommonResources.cbBorderRight, DesignerCommands.CmdRightBorder, DesignerAction.BorderRight),
							});
							break;

						case DesignerToolStrips.Format:
							toolStrip = New<ToolStrip>(CreateToolsFontSettings(_designer.DesignerHost));
							break;

						case DesignerToolStrips.Layout:
							toolStrip = New<ToolStrip>(CreateLayoutToolStrips());
							break;

						default:
							// Any value not handled above throws, naming the parameter and the
							// offending value.
							throw new InvalidEnumArgumentException("stripsToCreate", (int)item, typeof(DesignerToolStrips));
					}

					// The accessible name is "toolStrip" followed by the kind's name, for example
					// "toolStripZoom".
					toolStrip.AccessibleName = "toolStrip" + item;
					toolStrip.Font = DefaultFontFactory.ApplicationDefaultFont;
					toolStrips.Add(toolStrip);
				}

				// Events are hooked only after every strip is built. The Disposed handler unhooks
				// a strip's events when it is disposed.
				foreach (ToolStrip toolStrip in toolStrips)
				{
					SubscribeEvents(toolStrip);
					toolStrip.Disposed += (sender, args) => UnsubscribeEvents((ToolStrip) sender);
				}

				_toolStrips.AddRange(toolStrips);

				// Refreshes item states so the new strips match the current command state.
				UpdateToolBars();

				return toolStrips;
			}

			/// <summary>
			/// Groups grid alignment, horizontal alignment, vertical alignment, sizing and spacing,
			/// and z-order, with separators between the groups. The sizing and spacing buttons
			/// start disabled.
			/// </summary>
			private static IEnumerable<ToolStripItem> CreateLayoutToolStrips()
			{
				return new ToolStripItem[]
				{
					NewEnabledButton(CommonResources.cbAlignToGrid, DesignerCommands.CmdAlignToGrid, DesignerAction.FormatAlignToGrid),
					NewSeparator,
					NewEnabledButton(CommonResources.cbAlignLefts, DesignerCommands.CmdAlignLeft, DesignerAction.FormatAlignLeft),
					NewEnabledButton(CommonResources.cbAlignCenters, DesignerCommands.CmdAlignVerticalCenters, DesignerAction.FormatAlignCenter),
					NewEnabledButton(CommonResources.cbAlignRights, DesignerCommands.CmdAlignRight, DesignerAction.FormatAlignRight),
					NewSeparator,
					NewEnabledButton(CommonResources.cbAlignTops, DesignerCommands.CmdAlignTop, DesignerAction.FormatAlignTop),
					NewEnabledButton(CommonResources.cbAlignMiddles, DesignerCommands.CmdAlignHorizontalCenters, DesignerAction.FormatAlignMiddle),
					NewEnabledButton(CommonResources.cbAlignBottoms, DesignerCommands.CmdAlignBottom, DesignerAction.FormatAlignBottom),
					NewSeparator,
					NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControlWidth, DesignerCommands.CmdSizeToControlWidth, DesignerAction.FormatSizeSameWidth),
					NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControlHeight, DesignerCommands.CmdSizeToControlHeight, DesignerAction.FormatSizeSameHeight),
					NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControl, DesignerCommands.CmdSizeToControl, DesignerAction.FormatSizeBoth),
					NewDisabledButton(CommonResources.cbSizeToGrid, DesignerCommands.CmdSizeToGrid, DesignerAction.FormatSizeToGrid),
					NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceMakeEqual, DesignerCommands.CmdHorizSpaceMakeEqual, DesignerAction.FormatSpaceEquallyHorizontal),
					NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceIncrease, DesignerCommands.CmdHorizSpaceIncrease, DesignerAction.FormatSpaceIncreaseHorizontal),
					NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceDecrease, DesignerCommands.CmdHorizSpaceDecrease, DesignerAction.FormatSpaceDecreaseHorizontal),
					NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceConcatenate, DesignerCommands.CmdHorizSpaceConcatenate, DesignerAction.FormatSpaceRemoveHorizontal),
					NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceMakeEqual, DesignerCommands.CmdVertSpaceMakeEqual, DesignerAction.FormatSpaceEquallyVertical),
					NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceIncrease, DesignerCommands.CmdVertSpaceIncrease, DesignerAction.FormatSpaceIncreaseVertical),
					NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceDecrease, DesignerCommands.CmdVertSpaceDecrease, DesignerAction.FormatSpaceDecreaseVertical),
					NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceConcatenate, DesignerCommands.CmdVertSpaceConcatenate, DesignerAction.FormatSpaceRemoveVertical),
					NewSeparator,
					NewEnabledButton(CommonResources.cbBringToFront, CommandIcons.cmdidBringToFront, DesignerAction.FormatOrderBringToFront),
					NewEnabledButton(CommonResources.cbSendToBack, CommandIcons.cmdidSendToBack, DesignerAction.FormatOrderSendToBack)
				};
			}

			/// <summary>
			/// Creates a strip of type T and adds the given items to it in one AddRange call, in
			/// their original order.
			/// </summary>
			private static ToolStrip New<T>(IEnumerable<ToolStripItem> items) where T : ToolStrip, new()
			{
				var itemsAsList = new List<ToolStripItem>(items);

				ToolStrip toolStrip = new T();
				toolStrip.Items.AddRange(itemsAsList.ToArray());

				return toolStrip;
			}
		}
	}
}
