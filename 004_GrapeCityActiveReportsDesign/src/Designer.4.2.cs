/*
 * Hosts the report designer inside the Designer component and builds its tool strips.
 * DdrReportImpl connects a report loader to a newly created designer host and forwards the
 * loader's dirty-state changes to the designer. It reacts to tab and page switches and carries out
 * report-level commands: converting to a master report, setting a master report, reloading,
 * toggling shadow and grid properties, and running the data wizard. Its nested command processor
 * maps commands to handlers and enabled-state checks, and its dispatcher registers the convert
 * command with the menu command service. ToolStripHandler turns requested strip codes into tool
 * strips and tracks each strip it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using CalroRenamics.Globalization;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using Rdl = GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Design
{
	#region Design component

	public partial class Designer : IARDesignerService
	{
		#region Designer Host

		/// <summary>
		/// Implements the report designer host
		/// </summary>
		internal sealed partial class DdrReportImpl : DdrReportBase
		{
			// Initializes reverse actions map
			private static void InitReverseActionsMap()
			{
				// The reverse map is built once and cached in a static field, so every later call
				// returns here.
				if (__reverseActionsMap != null)
				{
					return;
				}
				// The actions map must exist first because the reverse map is derived entirely
				// from it.
				InitActionsMap();
				__reverseActionsMap = new Dictionary<CommandID, DesignerAction>();
				foreach (KeyValuePair<DesignerAction, CommandID> kvp in __actionsMap)
				{
					// If two actions share one CommandID, the later entry in enumeration order
					// overwrites the earlier, so each command maps back to a single action.
					__reverseActionsMap[kvp.Value] = kvp.Key;
				}
			}
			private void Load(ReportLoader loader)
			{
				// The handler is detached from the previous loader before the new one is attached,
				// so edits in a replaced report no longer raise report-changed.
				if (Loader != null)
				{
					Loader.IsDirtyChanged -= OnIsDirtyChanged;
				}
				if (loader != null)
				{
					loader.IsDirtyChanged += OnIsDirtyChanged;
				}
				// The services below are read from the host created here, so this call must come
				// before them.
				_designer.CreateDesignerHost(loader);
				IServiceContainer services = _designer._host.GetService(typeof(IServiceContainer)) as IServiceContainer;
				IPackageService packageService = _designer._host.GetService(typeof(IPackageService)) as IPackageService;
				if (services != null)
				{
					// The toolbox is initialized here only when the host supplies no package
					// service.
					if (packageService == null)
					{
						_rootDesigner.InitToolbox();
					}
					// The report is ensured only when the host exposes a service container;
					// without one, only the tab buttons are updated.
					RootDesignerView.EnsureReport();
				}
				SetTabButtonsVisibility();
			}

			private void OnIsDirtyChanged(object sender, EventArgs eventArgs)
			{
				// Every dirty-state change is reported as a report change, with the loader as
				// sender and empty event arguments.
				_designer.OnReportChanged(sender, EventArgs.Empty);
			}

			private void UpdateCommandsState()
			{
				// With no dispatcher nothing is updated; with no processor the state callback
				// yields null for every command.
				_commandDispatcher?.UpdateCommandState(menuCommand => _commandProcessor?.GetCommandState(menuCommand));
			}

			private void FplTabController_SelectedPageChanging(object sender, EventArgs e)
			{
				Loader.OnSelectedPageChanging();
			}

			private void FplTabController_SelectedPageChanged(object sender, EventArgs e)
			{
				Loader.OnSelectedPageChanged();
			}

			private void TabControl_SelectedTabChanged(object sender, CurrentTabChangedEventArgs e)
			{
				try
				{
					// Pending edits are flushed before the new tab is used. A missing master
					// report is reported to the user only when the Preview tab is active; on other
					// tabs the exception is swallowed.
					Loader.Flush();
				}
				catch (MasterReportNotFoundException)
				{
					if (_designer.ActiveTab == DesignerTab.Preview)
					{
						(_rootDesigner.DesignerHost.GetService(typeof(IUIService)) as IUIService).ShowError(CommonResources.UnableToLoadMasterReportException);
					}
				}

				// The tab-changed notification is raised whether or not the flush failed.
				DesignerTabChangedEventArgs args = new DesignerTabChangedEventArgs(ActiveTab);
				(_designer as IARDesignerService).OnDesignerTabChanged(args);
			}

			private void ConvertReport()
			{
				if (_rootDesigner == null)
				{
					return;
				}

				var resultXml = ReportConverter.ConvertCplToMaster(_rootDesigner.PageReport);

				// When the mode equals the enum's default value, the converted XML is discarded.
				// The report is downgraded in place and serialized again instead.
				if (_rootDesigner.Mode == default(GrapeCity.ActiveReports.Design.DesignMode))
				{
					_rootDesigner.PageReport.Report.Downgrade();
					resultXml = _rootDesigner.PageReport.ToRdlString();
				}

				ReloadReport(resultXml);
			}

			private void ReloadReport(string resultXml)
			{
				// In a VS-hosted designer the view is hidden during the reload, and the finally
				// block shows it again even if loading throws.
				var hideDesigner = _rootDesigner.VSHosted;
				if (hideDesigner)
				{
					_designer.Hide();
				}
				try
				{
					// The XML is encoded as UTF-8 into a memory stream and loaded under the
					// current document path.
					using (Stream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(resultXml)))
					{
						Load(stream, _docPath, null);
					}

					// The reloaded content has not been saved yet, so the report is marked dirty.
					IsDirty = true;

					(_designer as IARDesignerService).OnLayoutChanged(LayoutChangeType.ReportLoad);

					var packageService = _designer.DesignerHost.GetService(typeof(IPackageService)) as IPackageService;
					// Reloading the active document happens only when a package service is
					// registered.
					packageService?.ReloadActiveDocument();
				}
				finally
				{
					if (hideDesigner)
					{
						_designer.Show();
					}
				}
			}

			private bool ConversionStatusCheck(CommandID commandID)
			{
				// There is no designer or the mode is Dashboard, so neither master command is
				// enabled.
				if (_rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard)
				{
					return false;
				}

				bool isFpl = DesignerUtilities.IsFplReport(_rootDesigner.PageReport);

				if (!isFpl)
				{
					// Only non-Fpl reports that are not themselves masters reach the per-command
					// test; every other report gets false.
					bool glue = !_masterContentService.IsMaster;
					if (glue)
					{
						// SetMasterReport is always enabled here, while ConvertToMaster requires
						// an empty MasterReport. For example, a report that already names a master
						// enables SetMasterReport but not ConvertToMaster.
						return commandID.ID == ExplorerCommands.SetMasterReport.ID || String.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport);
					}
				}

				return false;
			}

			private bool ConversionToMultiSectionStatusCheck(CommandID commandID)
			{
				if (_rootDesigner == null)
				{
					return false;
				}

				bool isFpl = DesignerUtilities.IsFplReport(_rootDesigner.PageReport);

				// Only the default mode with a non-Fpl report defers to the multi-section
				// permission; every other combination returns false.
				if (_rootDesigner.Mode == default(GrapeCity.ActiveReports.Design.DesignMode))
				{
					if (!isFpl)
					{
						return DesignerUtilities.IsMultiSectionReportsAllowed(_designer);
					}
				}

				return false;
			}

			private bool ReportPartsStatusCheck(CommandID commandID)
			{
				if (_rootDesigner == null)
				{
					return false;
				}

				// Report parts are enabled only for a non-Fpl report in MultiSection mode that
				// neither is a master nor names one.
				if (DesignerUtilities.IsFplReport(_rootDesigner.PageReport))
				{
					return false;
				}

				if (_rootDesigner.Mode != GrapeCity.ActiveReports.Design.DesignMode.MultiSection)
				{
					return false;
				}

				if (!string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport)
					|| _rootDesigner.PageReport.Report.IsMaster)
				{
					return false;
				}

				return true;
			}

			private void SetMasterReport()
			{
				if (_rootDesigner == null)
				{
					return;
				}

				// Load is passed as the callback the helper uses to reload the report. The
				// converted flag decides whether MasterReportChanged is raised.
				MasterReportHelper.SetMasterReport(_rootDesigner, _designer, Load, out var converted);

				if (converted)
				{
					MasterReportChanged?.Invoke();
				}

				// The report is marked dirty whether or not a conversion took place.
				IsDirty = true;
			}

			public void ReloadCurrentReport()
			{
				if (_rootDesigner == null)
				{
					return;
				}

				// The path passed on is null when the report designer has no document data.
				MasterReportHelper.Reload(_rootDesigner.ReportDesigner.DocData?.Path, _rootDesigner.PageReport, _designer, Load);

				IsDirty = true;
			}

			private void ToggleShadowProperty(string shadowPropertyName)
			{
				if (_rootDesigner == null)
				{
					return;
				}
				var property = _rootDesigner.ReportDesigner.ShadowProperties[shadowPropertyName];
				var value = property.GetValue(_rootDesigner.ReportDesigner.Report);
				// A null value leaves the property unchanged. Any other value is cast to bool and
				// inverted, so the named shadow property must hold a bool.
				if (value == null)
				{
					return;
				}
				property.SetValue(_rootDesigner.ReportDesigner.Report, !(bool)value);
			}

			private void SetGridMode(object gridMode)
			{
				// With no root designer, a given mode is stored in Globals.GridMode and a null
				// request does nothing.
				if (_rootDesigner == null)
				{
					if (gridMode != null)
						Globals.GridMode = (GrapeCity.ActiveReports.Design.GridMode)gridMode;
					return;
				}
				var property = _rootDesigner.ReportDesigner.ShadowProperties["GridMode"];
				var report = _rootDesigner.ReportDesigner.Report;
				// A null argument means toggle: Dots becomes Lines and Lines becomes Dots. Any
				// other grid value is left as is, and a value that is not a GridMode returns
				// early.
				if (gridMode == null)
				{
					var value = property.GetValue(report);
					if (!(value is GridMode))
					{
						return;
					}
					switch ((GridMode)value)
					{
						case GridMode.Dots:
							property.SetValue(report, GrapeCity.ActiveReports.Design.GridMode.Lines);
							break;
						case GridMode.Lines:
							property.SetValue(report, GrapeCity.ActiveReports.Design.GridMode.Dots);
							break;
					}
				}
				else
				{
					// An explicit mode is written directly, bypassing the toggle.
					property.SetValue(report, (GridMode)gridMode);
				}
			}

			public void RunDataWizard()
			{
				if (_rootDesigner?.DesignerHost == null)
				{
					return;
				}
				var container = _rootDesigner.DesignerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
				if (container == null)
				{
					return;
				}
				// The tree registered under DataWizardService is reused when present. Otherwise a
				// temporary tree is created and disposed once the wizard has run.
				var dw = container.GetService(typeof(DataWizardService)) as ReportExplorerTree;
				if (dw != null)
				{
					dw.RunDataWizard();
				}
				else
				{
					using (var wizard = new ReportExplorerTree(_designer, _designer.GetCredentialsCacheService()))
					{
						wizard.ReportDesigner = _designer;
						wizard.RunDataWizard();
					}
				}
			}
			#region Nested classes

			/// <summary>
			/// A command target that reports every command as unsupported and returns an empty
			/// output collection from Execute.
			/// </summary>
			private sealed class NullTarget : CommandTarget
			{
				/// <summary>
				/// One shared instance serves as the target wherever a no-op target is needed.
				/// </summary>
				public static readonly CommandTarget Instance = new NullTarget();
				public CommandStatus Execute(CommandID command, ICollection paramsIn, out ICollection paramsOut)
				{
					paramsOut = new object[] { };
					return CommandStatus.UnsupportedCommand;
				}
				CommandStatus CommandTarget.QueryStatus(CommandID command)
				{
					return CommandStatus.UnsupportedCommand;
				}

			}
			/// <summary>
			/// Processes report-level commands of the DdrReportImpl
			/// </summary>
			private sealed class DdrReportImplCommandProcessor : StandardCommandProcessor
			{
				private readonly DdrReportImpl _impl;

				public DdrReportImplCommandProcessor(DdrReportImpl ddrReportImpl)
				{
					_impl = ddrReportImpl;
					// Handlers are registered in the constructor, so the processor is usable as
					// soon as it is built.
					InitializeHandlersMap();
				}

				private void InitializeHandlersMap()
				{
					// Both menu commands ignore their argument and call back into the owning
					// DdrReportImpl.
					AddMenuCommandHandler(ExplorerCommands.ConvertToMaster, (obj) => _impl.ConvertReport());
					AddMenuCommandHandler(ExplorerCommands.SetMasterReport, (obj) => _impl.SetMasterReport());

					// ConvertToMaster and SetMasterReport share one check, which tells them apart
					// by the command ID passed in.
					StateHandler(ExplorerCommands.ConvertToMaster, _impl.ConversionStatusCheck);
					StateHandler(ExplorerCommands.SetMasterReport, _impl.ConversionStatusCheck);
					StateHandler(ExplorerCommands.ReportParts, _impl.ReportPartsStatusCheck);

#pragma warning disable S1006 // Method overrides should not change parameter defaults
					// The local function binds the command ID into a parameterless closure. It
					// passes that closure as two of the state arguments and Fn(false) as the
					// third.
					void StateHandler(CommandID commandId, Func<CommandID, bool> fn)
					{
						Func<bool> func = () => fn(commandId);
						AddStateHandler(commandId, func, func, Fn(false));
					}
#pragma warning restore S1006 // Method overrides should not change parameter defaults
				}
			}

			/// <summary>
			/// Dispatches report-level commands of the DdrReportImpl
			/// </summary>
			private sealed class DdrReportImplCommandDispatcher : MenuCommandDispatcherBase
			{
				public DdrReportImplCommandDispatcher(IMenuCommandService menuCommandService, Action<CommandID> action)
					: base(menuCommandService)
				{
					InitializeMenuCommandService(action);
				}

				public override void InitializeMenuCommandService(Action<CommandID> action)
				{
					// Without a menu command service nothing is registered.
					if (_mcs == null)
						return;
					// RemoveCommands runs before the list is refilled. Only ConvertToMaster is
					// added, bound to the supplied action.
					RemoveCommands();
					_menuCommands.Add(CreateMenuCommand(ExplorerCommands.ConvertToMaster, action));

					foreach (MenuCommand command in _menuCommands)
					{
						_mcs.AddCommand(command);
					}
				}

			}
			#endregion
		}

		/// <summary>
		/// Handles report designer tool strips
		/// </summary>
		internal sealed partial class ToolStripHandler : IDisposable
		{
			#region Static and const
			private readonly Designer _designer;
			private readonly List<ToolStrip> _toolStrips = new List<ToolStrip>();
			private ToolStripComboBox _zoomToolStrip;
			/// <summary>
			/// The command state service whose CommandsStateChanged event this handler listens to.
			/// </summary>
			private readonly CommandStateService _commandsStatus;
			/// <summary>
			/// A fixed set of style, font, zoom-value and color actions kept for lookup by this
			/// class.
			/// </summary>
			private readonly DesignerAction[] _designerActionsHandledByToolStripItem;

			public ToolStripHandler(Designer designer)
			{
				if (designer == null)
					throw new ArgumentNullException(nameof(designer));
				_designer = designer;
				// The host must provide a CommandStateService. The cast throws for any other type,
				// and a null result fails on the subscription below.
				_commandsStatus = (CommandStateService)_designer.DesignerHost.GetService(typeof(CommandStateService));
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
			#endregion

			public IList<ToolStrip> CreateToolStrips(IEnumerable<DesignerToolStrips> stripsToCreate)
			{
				var strips = new List<DesignerToolStrips>(stripsToCreate);
				IList<ToolStrip> createdStrips = new List<ToolStrip>();
				// Each code in the sequence produces exactly one strip, in the order given.
				foreach (var stripCode in stripsToCreate)
				{
					ToolStrip ts;
					switch (stripCode)
					{
						case DesignerToolStrips.All:
							// All short-circuits: the method recurses with the eight concrete
							// codes and returns that result, so codes after All in the request are
							// not processed.
							return CreateToolStrips(new[] {DesignerToolStrips.Menu, DesignerToolStrips.Report, DesignerToolStrips.Edit, DesignerToolStrips.Undo, DesignerToolStrips.Zoom, DesignerToolStrips.Borders, DesignerToolStrips.Format, DesignerToolStrips.Layout});
						case DesignerToolStrips.Menu:
							// Only the Menu code produces a MenuStrip; every other code produces a
							// plain ToolStrip.
							ts = New<MenuStrip>(CreateMenuItems(_designer));
							break;
						case DesignerToolStrips.Report:
							ts = New<ToolStrip>(
								NewEnabledButton(CommonResources.cbNew, ToolbarIcons.CmdNewReport, DesignerAction.NewReport),
								NewEnabledButton(CommonResources.cbOpen, CommonCommandImages.cmdidOpen, DesignerAction.FileOpen),
								NewEnabledButton(CommonResources.cbSave, CommonCommandImages.cmdidSave, DesignerAction.FileSave));
							break;

						case DesignerToolStrips.Edit:
							ts = New<ToolStrip>(
								NewEnabledButton(CommonResources.cbCut, CommonCommandImages.cmdidCut, DesignerAction.EditCut),
								NewEnabledButton(CommonResources.cbCopy, CommonCommandImages.cmdidCopy, DesignerAction.EditCopy),
								NewEnabledButton(CommonResources.cbPaste, CommonCommandImages.cmdidPaste, DesignerAction.EditPaste),
								NewEnabledButton(CommonResources.cbDelete, CommonCommandImages.CmdCommonDelete, DesignerAction.EditDelete));
							break;

						case DesignerToolStrips.Undo:
							ts = New<ToolStrip>(
								NewEnabledButton(CommonResources.cbUndo, CommonCommandImages.cmdidUndo, DesignerAction.EditUndo),
								NewEnabledButton(CommonResources.cbRedo, CommonCommandImages.cmdidRedo, DesignerAction.EditRedo));
							break;

						case DesignerToolStrips.Zoom:
							ts = New<ToolStrip>(
								NewEnabledButton(CommonResources.ZoomOut, ToolbarIcons.CmdZoomOut, DesignerAction.ZoomOut),
								NewEnabledButton(CommonResources.ZoomIn, ToolbarIcons.CmdZoomIn, DesignerAction.ZoomIn),
								CreateZoomCombo(),
								NewSeparator,
								NewEnabledButton(CommonResources.cbActualSize, ToolbarIcons.CmdActualSize, DesignerAction.ZoomActual));
							break;

						case DesignerToolStrips.Borders:
							// Border buttons start disabled, unlike the file, edit, undo and zoom
							// buttons.
							ts = New<ToolStrip>(
								NewDisabledButton(CommonResources.cbBordersNone, ToolbarIcons.CmdNoBorders, DesignerAction.BordersNone),
								NewDisabledButton(CommonResources.cbBordersAll, ToolbarIcons.CmdOutBorders, DesignerAction.BordersAll),
								NewDisabledButton(CommonResources.cbBorderTop, ToolbarIcons.CmdTopBorder, DesignerAction.BorderTop),
								NewDisabledButton(CommonResources.cbBorderBottom, ToolbarIcons.CmdBottomBorder, DesignerAction.BorderBottom),
								NewDisabledButton(CommonResources.cbBorderLeft, ToolbarIcons.CmdLeftBorder, DesignerAction.BorderLeft),
								NewDisabledButton(CommonResources.cbBorderRight, ToolbarIcons.CmdRightBorder, DesignerAction.BorderRight)
							);
							break;

						case DesignerToolStrips.Format:
							ts = New<ToolStrip>(CreateToolsFontSettings(_designer.DesignerHost));
							break;

						case DesignerToolStrips.Layout:
							ts = New<ToolStrip>(CreateLayoutToolStrips());
							break;

						default:
							// Any code not handled above throws, naming the offending value.
							throw new InvalidEnumArgumentException(nameof(stripsToCreate), (int)stripCode, typeof(DesignerToolStrips));
					}
					// The accessible name is the enum name with a prefix, so the Zoom code yields
					// "toolStripZoom".
					ts.AccessibleName = "toolStrip" + stripCode;
					ts.Font = DefaultFontFactory.ApplicationDefaultFont;
					createdStrips.Add(ts);
				}
				// Events are subscribed only after every strip is built. Each strip unsubscribes
				// itself when disposed, so disposed strips stop receiving updates.
				foreach (var ts in createdStrips)
				{
					SubscribeEvents(ts);
					ts.Disposed += delegate (object sender, EventArgs args)
					{
						UnsubscribeEvents((ToolStrip)sender);
					};
				}
				// New strips join the tracked list before UpdateToolBars runs, so that refresh
				// covers them too.
				_toolStrips.AddRange(createdStrips);
				UpdateToolBars();
				return createdStrips;
			}

			/// <summary>
			/// Alignment and order buttons start enabled, while the size and spacing buttons start
			/// disabled. Separators divide the groups.
			/// </summary>
			private static IEnumerable<ToolStripItem> CreateLayoutToolStrips()
			{
				return new[]
				{
					NewEnabledButton(CommonResources.cbAlignToGrid, ToolbarIcons.CmdAlignToGrid, DesignerAction.FormatAlignToGrid),
					NewSeparator,
					// Align
					NewEnabledButton(CommonResources.cbAlignLefts, ToolbarIcons.CmdAlignLeft, DesignerAction.FormatAlignLeft),
					NewEnabledButton(CommonResources.cbAlignCenters, ToolbarIcons.CmdAlignVerticalCenters, DesignerAction.FormatAlignCenter),
					NewEnabledButton(CommonResources.cbAlignRights, ToolbarIcons.CmdAlignRight, DesignerAction.FormatAlignRight),
					NewSeparator,
					NewEnabledButton(CommonResources.cbAlignTops, ToolbarIcons.CmdAlignTop, DesignerAction.FormatAlignTop),
					NewEnabledButton(CommonResources.cbAlignMiddles, ToolbarIcons.CmdAlignHorizontalCenters, DesignerAction.FormatAlignMiddle),
					NewEnabledButton(CommonResources.cbAlignBottoms, ToolbarIcons.CmdAlignBottom, DesignerAction.FormatAlignBottom),
					NewSeparator,
					// Size
					NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControlWidth, ToolbarIcons.CmdSizeToControlWidth, DesignerAction.FormatSizeSameWidth),
					NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControlHeight, ToolbarIcons.CmdSizeToControlHeight, DesignerAction.FormatSizeSameHeight),
					NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControl, ToolbarIcons.CmdSizeToControl, DesignerAction.FormatSizeBoth),
					NewDisabledButton(CommonResources.cbSizeToGrid, ToolbarIcons.CmdSizeToGrid, DesignerAction.FormatSizeToGrid),
					// HorizontalSpacing
					NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceMakeEqual, ToolbarIcons.CmdHorizSpaceMakeEqual, DesignerAction.FormatSpaceEquallyHorizontal),
					NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceIncrease, ToolbarIcons.CmdHorizSpaceIncrease, DesignerAction.FormatSpaceIncreaseHorizontal),
					NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceDecrease, ToolbarIcons.CmdHorizSpaceDecrease, DesignerAction.FormatSpaceDecreaseHorizontal),
					NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceConcatenate, ToolbarIcons.CmdHorizSpaceConcatenate, DesignerAction.FormatSpaceRemoveHorizontal),
					// VerticalSpacing
					NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceMakeEqual, ToolbarIcons.CmdVertSpaceMakeEqual, DesignerAction.FormatSpaceEquallyVertical),
					NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceIncrease, ToolbarIcons.CmdVertSpaceIncrease, DesignerAction.FormatSpaceIncreaseVertical),
					NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceDecrease, ToolbarIcons.CmdVertSpaceDecrease, DesignerAction.FormatSpaceDecreaseVertical),
					NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceConcatenate, ToolbarIcons.CmdVertSpaceConcatenate, DesignerAction.FormatSpaceRemoveVertical),
					NewSeparator,
					// Order
					NewEnabledButton(CommonResources.cbBringToFront, CommonCommandImages.cmdidBringToFront, DesignerAction.FormatOrderBringToFront),
					NewEnabledButton(CommonResources.cbSendToBack, CommonCommandImages.cmdidSendToBack, DesignerAction.FormatOrderSendToBack)
				};
			}

			/// <summary>
			/// The item sequence is materialized once and added in a single AddRange. The type
			/// parameter lets the same helper build either a MenuStrip or a ToolStrip.
			/// </summary>
			private static ToolStrip New<T>(IEnumerable<ToolStripItem> items)
				where T : ToolStrip, new()
			{
				var itemList = new List<ToolStripItem>(items);
				var retval = new T();
				retval.Items.AddRange(itemList.ToArray());
				return retval;
			}
		}
		#endregion
	}
	#endregion
} // namespace
