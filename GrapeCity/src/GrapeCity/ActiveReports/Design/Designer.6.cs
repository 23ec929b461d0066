/*
 * Handles menu commands for the report designer. DesignerCommandProcessor binds the
 * ConvertToMaster and SetMasterReport commands to handlers on the owning DdrDesignerImpl, and
 * gates each command with a status check. Two static dictionaries, built lazily, translate between
 * DesignerAction values and CommandIDs in both directions. Load moves dirty-change notifications
 * onto the new report document and then builds the designer host. ConvertReport and
 * SetMasterReport produce new report content and reload it, after which the report is marked
 * dirty. ToolStripHandler subscribes to command-state changes from the host's notifier as soon as
 * it is constructed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;
using text = GrapeCity.ActiveReports.Design.Resources.text;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Implements the ActiveReports Designer.
	/// </summary>
	public partial class Designer : System.Windows.Forms.UserControl, System.Windows.Forms.Design.IUIService, IARDesignerService
	{
		internal sealed partial class DdrDesignerImpl : IReportDesignerHost
		{
			/// <summary>
			/// Placeholder command target that reports every command as unsupported; CmdTarget
			/// treats it as "not resolved yet" and looks the service up again on the next access.
			/// </summary>
			internal sealed class NullCommandTarget : ICommandTarget
			{
				/// <summary>
				/// One shared instance is enough; CmdTarget detects the placeholder by its type
				/// rather than by reference.
				/// </summary>
				public static readonly ICommandTarget Instance = new NullCommandTarget();

				public CommandStatus Execute(CommandID cmdId, ICollection args, out ICollection results)
				{
					// The out parameter must be assigned, and an empty array lets callers
					// enumerate results without a null check.
					results = new object[] { };
					return CommandStatus.UnsupportedCommand;
				}

				CommandStatus ICommandTarget.QueryStatus(CommandID cmdId)
				{
					return CommandStatus.UnsupportedCommand;
				}
			}

			internal sealed class DesignerCommandProcessor : GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors.StandardCommandProcessor
			{
				private readonly DdrDesignerImpl _impl;

				public DesignerCommandProcessor(DdrDesignerImpl impl)
				{
					_impl = impl;
					// Handlers are registered in the constructor, so the processor can answer
					// command queries as soon as it exists.
					InitializeHandlersMap();
				}

				private void InitializeHandlersMap()
				{
					AddMenuCommandHandler(ReportDesignerCommands.ConvertToMaster, (p) => _impl.ConvertReport());
					AddMenuCommandHandler(ReportDesignerCommands.SetMasterReport, (p) => _impl.SetMasterReport());

					// Supplies the same check for the first two state delegates and a constant
					// false for the third; the check receives the command's own ID, so one method
					// can serve several commands.
					void StateHandler(CommandID commandId, Func<CommandID, bool> checkHandler)
					{
						AddStateHandler(commandId, () => checkHandler(commandId), () => checkHandler(commandId), ConstantFunc(false));
					}
					// Both conversion commands share ConversionStatusCheck, which tells them apart
					// by CommandID.ID.
					StateHandler(ReportDesignerCommands.ConvertToMaster, _impl.ConversionStatusCheck);
					StateHandler(ReportDesignerCommands.SetMasterReport, _impl.ConversionStatusCheck);
					// ReportParts gets only a state handler here; no menu handler for it is
					// registered in this processor.
					StateHandler(ReportDesignerCommands.ReportParts, _impl.ReportPartsStatusCheck);
				}
			}

			internal sealed class MenuCommandDispatcher2 : MenuCommandDispatcherBase
			{
				public MenuCommandDispatcher2(IMenuCommandService mcs, Action<CommandID> commandHandler) : base(mcs)
				{
					InitializeMenuCommandService(commandHandler);
				}

				public override void InitializeMenuCommandService(Action<CommandID> commandHandler)
				{
					// With no menu command service there is nowhere to register commands, so the
					// method returns before touching the command list.
					if (_mcs == null)
						return;

					// The existing commands are removed before the list is rebuilt, because this
					// override can run again with a different handler.
					RemoveCommands();

					// Only ConvertToMaster is registered through this dispatcher.
					this._menuCommands.Add(CreateMenuCommand(ReportDesignerCommands.ConvertToMaster, commandHandler));
					foreach (MenuCommand mc in _menuCommands)
						_mcs.AddCommand(mc);
				}
			}

			#region API
			/// <summary>
			/// Gets or sets a value indicating whether the report has been modified since the report was
			/// loaded or saved.
			/// </summary>
			public bool IsDirty
			{
				get
				{
					// Reports false when no report document is loaded.
					return Loader != null && Loader.IsDirty;
				}
				set
				{
					// Only true has an effect: it raises a change notification with all-null
					// arguments through the loader's normal change path. Assigning false leaves
					// the loader's state unchanged.
					if (value && Loader != null)
						Loader.OnDesignerChanged(this, new System.ComponentModel.Design.ComponentChangedEventArgs(null, null, null, null));
				}
			}
			#endregion

			private DdrDesigner.Designers.ReportDefinitionDesignerView RootDesignerView
			{
				// Yields null when there is no root designer or when its default view is not a
				// ReportDefinitionDesignerView.
				get { return ((System.ComponentModel.Design.IRootDesigner)_rootDesigner)?.GetView(System.ComponentModel.Design.ViewTechnology.Default) as DdrDesigner.Designers.ReportDefinitionDesignerView; }
			}

			private ICommandTarget CmdTarget
			{
				get
				{
					// Resolves the target again while it is null or the placeholder, so a host
					// created later is picked up. If the host is still null, the current value
					// (possibly null) is returned.
					if (_commandTarget == null || _commandTarget is NullCommandTarget)
					{
						IServiceProvider host = _designer._host;
						if (host != null)
							_commandTarget = (ICommandTarget)host.GetService(typeof(ICommandTarget)) ?? NullCommandTarget.Instance;
					}
					return _commandTarget;
				}
			}

			private ReportDocument Loader
			{
				// The cast throws if the designer holds a loader of another type; a null loader
				// passes through as null.
				get { return (ReportDocument)_designer._loader; }
			}

			/// <summary>
			/// Raised after the report was reloaded by setting a master report.
			/// </summary>
			public event Action ReloadReportEvent
			{
				// Subscribers are kept in refreshReportAction, which SetMasterReport invokes only
				// when the report was actually reloaded.
				add { refreshReportAction += value; }
				remove { refreshReportAction -= value; }
			}

			/// <summary>
			/// Unmapped actions yield ReportDesignerCommands.Empty rather than throwing.
			/// </summary>
			internal static CommandID Map(DesignerAction a)
			{
				InitActionsMap();
				CommandID rv;
				if (!__actionsMap.TryGetValue(a, out rv))
					return ReportDesignerCommands.Empty;

				return rv;
			}

			/// <summary>
			/// Returns null for a CommandID that no action maps to.
			/// </summary>
			internal static DesignerAction? ReverseMap(CommandID a)
			{
				InitReverseActionsMap();
				DesignerAction rv;
				if (__reverseActionsMap.TryGetValue(a, out rv))
					return rv;

				return null;
			}

			private static void InitActionsMap()
			{
				// The map is built once, on first use, and reused for every later lookup.
				if (__actionsMap != null)
					return;

				// Some commands appear twice: FormatBringToFront and FormatOrderBringToFront both
				// map to BringToFront, and the two send-to-back actions both map to SendToBack.
				__actionsMap = new Dictionary<DesignerAction, CommandID>()
				{
					{ DesignerAction.EditCopy, StandardCommands.Copy },
					{ DesignerAction.EditCut, StandardCommands.Cut },
					{ DesignerAction.EditPaste, StandardCommands.Paste },
					{ DesignerAction.EditDelete, StandardCommands.Delete },
					{ DesignerAction.EditRedo, StandardCommands.Redo },
					{ DesignerAction.EditUndo, StandardCommands.Undo },
					{ DesignerAction.SelectAll, StandardCommands.SelectAll },
					{ DesignerAction.ZoomIn, ReportDesignerCommands.ZoomIn },
					{ DesignerAction.ZoomOut, ReportDesignerCommands.ZoomOut },
					{ DesignerAction.ZoomActual, ReportDesignerCommands.ZoomReset },
					{ DesignerAction.ZoomValue, ReportDesignerCommands.ZoomValue },
					{ DesignerAction.FormatAlignBottom, StandardCommands.AlignBottom },
					{ DesignerAction.FormatAlignCenter, StandardCommands.AlignVerticalCenters },
					{ DesignerAction.FormatAlignLeft, StandardCommands.AlignLeft },
					{ DesignerAction.FormatAlignMiddle, StandardCommands.AlignHorizontalCenters },
					{ DesignerAction.FormatAlignRight, StandardCommands.AlignRight },
					{ DesignerAction.FormatAlignTop, StandardCommands.AlignTop },
					{ DesignerAction.FormatSizeToGrid, StandardCommands.SizeToGrid },
					{ DesignerAction.FormatAlignToGrid, StandardCommands.AlignToGrid },
					{ DesignerAction.FormatSizeSameWidth, StandardCommands.SizeToControlWidth },
					{ DesignerAction.FormatSizeSameHeight, StandardCommands.SizeToControlHeight },
					{ DesignerAction.FormatSizeBoth, StandardCommands.SizeToControl },
					{ DesignerAction.FormatSpaceEquallyHorizontal, StandardCommands.HorizSpaceMakeEqual },
					{ DesignerAction.FormatSpaceIncreaseHorizontal, StandardCommands.HorizSpaceIncrease },
					{ DesignerAction.FormatSpaceDecreaseHorizontal, StandardCommands.HorizSpaceDecrease },
					{ DesignerAction.FormatSpaceRemoveHorizontal, StandardCommands.HorizSpaceConcatenate },
					{ DesignerAction.FormatSpaceEquallyVertical, StandardCommands.VertSpaceMakeEqual },
					{ DesignerAction.FormatSpaceIncreaseVertical, StandardCommands.VertSpaceIncrease },
					{ DesignerAction.FormatSpaceDecreaseVertical, StandardCommands.VertSpaceDecrease },
					{ DesignerAction.FormatSpaceRemoveVertical, StandardCommands.VertSpaceConcatenate },
					{ DesignerAction.FormatCenterHorizontally, StandardCommands.CenterHorizontally },
					{ DesignerAction.FormatCenterVertically, StandardCommands.CenterVertically },
					{ DesignerAction.FormatBringToFront, StandardCommands.BringToFront },
					{ DesignerAction.FormatOrderBringToFront, StandardCommands.BringToFront },
					{ DesignerAction.FormatSendToBack, StandardCommands.SendToBack },
					{ DesignerAction.FormatOrderSendToBack, StandardCommands.SendToBack },
					{ DesignerAction.FormatFontBold, ReportDesignerCommands.Bold },
					{ DesignerAction.FormatFontItalic, ReportDesignerCommands.Italic },
					{ DesignerAction.FormatFontUnderline, ReportDesignerCommands.Underline },
					{ DesignerAction.FormatTextAlignLeft, ReportDesignerCommands.JustifyLeft },
					{ DesignerAction.FormatTextAlignRight, ReportDesignerCommands.JustifyRight },
					{ DesignerAction.FormatTextAlignCenter, ReportDesignerCommands.JustifyCenter },
					{ DesignerAction.FormatTextAlignJustify, ARMenuCommands.FullJustify },
					{ DesignerAction.FormatTextAlignTop, ReportDesignerCommands.JustifyTop },
					{ DesignerAction.FormatTextAlignMiddle, ReportDesignerCommands.JustifyMiddle },
					{ DesignerAction.FormatTextAlignBottom, ReportDesignerCommands.JustifyBottom },
					{ DesignerAction.FormatStyle, ReportDesignerCommands.StyleName },
					{ DesignerAction.FormatFontName, ReportDesignerCommands.FontName },
					{ DesignerAction.FormatFontSize, ReportDesignerCommands.FontSize },
					{ DesignerAction.BordersNone, ReportDesignerCommands.NoBorder },
					{ DesignerAction.BorderTop, ReportDesignerCommands.TopBorder },
					{ DesignerAction.BorderBottom, ReportDesignerCommands.BottomBorder },
					{ DesignerAction.BorderLeft, ReportDesignerCommands.LeftBorder },
					{ DesignerAction.BorderRight, ReportDesignerCommands.RightBorder },
					{ DesignerAction.BordersAll, ReportDesignerCommands.BordersAll },
					{ DesignerAction.FormatLineColor, ReportDesignerCommands.BorderColor },
					{ DesignerAction.FormatForeColor, ReportDesignerCommands.ForeColor },
					{ DesignerAction.FormatBackColor, ReportDesignerCommands.BackColor },
					{ DesignerAction.ReportParams, ReportDesignerCommands.ReportParams },
					{ DesignerAction.ReportSlicers, ReportDesignerCommands.ReportSlicers },
					{ DesignerAction.ReportParts, ReportDesignerCommands.ReportParts },
					{ DesignerAction.ReportImages, ReportDesignerCommands.ReportImages },
					{ DesignerAction.ReportProperties, ReportDesignerCommands.ReportProperties },
					{ DesignerAction.StyleSheetEditor, ReportDesignerCommands.StyleSheetEditor },
					{ DesignerAction.HeadingLevel, ReportDesignerCommands.HeadingLevel },
					{ DesignerAction.ConvertToMaster, ReportDesignerCommands.ConvertToMaster },
					{ DesignerAction.SetMasterReport, ReportDesignerCommands.SetMasterReport },
					{ DesignerAction.PageHeader, ReportDesignerCommands.PageHeader },
					{ DesignerAction.PageFooter, ReportDesignerCommands.PageFooter },
					{ DesignerAction.ReportSection, ReportDesignerCommands.AddReportSection },
					{ DesignerAction.EditDesigner, ReportDesignerCommands.ViewLayout},
					{ DesignerAction.EditScript, ReportDesignerCommands.ViewCode },
					{ DesignerAction.EditPreview, ReportDesignerCommands.ViewPreview },
					{ DesignerAction.GridMode, ReportDesignerCommands.GridMode},
					{ DesignerAction.ToggleViewGrid, ReportDesignerCommands.ToggleViewGrid },
					{ DesignerAction.ToggleDimensionLines, ReportDesignerCommands.ToggleDimensionLines },
					{ DesignerAction.ToggleSnapToGrid, ReportDesignerCommands.ToggleSnapToGrid },
					{ DesignerAction.ToggleSnapToLines, ReportDesignerCommands.ToggleSnapToLines },
					{ DesignerAction.MouseModeSelect,  ReportDesignerCommands.MouseModeSelect},
					{ DesignerAction.MouseModePan, ReportDesignerCommands.MouseModePan },
					{ DesignerAction.ForeColorDlg , ARMenuCommands.ForeColorDlg },
					{ DesignerAction.BackColorDlg , ARMenuCommands.BackColorDlg },
					{ DesignerAction.AddLayer , ReportDesignerCommands.AddLayer},
					{ DesignerAction.DeleteLayer , ReportDesignerCommands.DeleteLayer },
					{ DesignerAction.LayerBringToFront , ReportDesignerCommands.LayerBringToFront},
					{ DesignerAction.LayerSendToBack, ReportDesignerCommands.LayerSendToBack},
					{ DesignerAction.LayerSetActive , ReportDesignerCommands.LayerSetActive },
					{ DesignerAction.OpenChartWizard, ReportDesignerCommands.OpenChartWizard }
				};
			}

			private static void InitReverseActionsMap()
			{
				if (__reverseActionsMap != null)
					return;

				// The reverse map is derived from the forward map, so the forward map must exist
				// first.
				InitActionsMap();
				__reverseActionsMap = new Dictionary<CommandID, DesignerAction>();
				foreach (var action in __actionsMap)
				{
					// The indexer is used instead of Add because several actions share one
					// CommandID; Add would throw on the duplicate, while the indexer lets the
					// entry enumerated later win.
					__reverseActionsMap[action.Value] = action.Key;
				}
			}

			private void Load(ReportDocument loader)
			{
				// Unsubscribes from whatever loader the designer currently holds before the new
				// one is attached, so a replaced document stops raising dirty notifications here.
				if (Loader != null)
				{
					Loader.IsDirtyChanged -= OnIsDirtyChanged;
				}
				if (loader != null)
				{
					loader.IsDirtyChanged += OnIsDirtyChanged;
				}
				// The host is created only after the subscription is moved, and the services below
				// are read from this newly created host.
				_designer.CreateDesignerHost(loader);
				IServiceProvider host = _designer._host;
				IServiceContainer sc = host.GetService(typeof(IServiceContainer)) as IServiceContainer;
				IPackageService pkgService = host.GetService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.IPackageService)) as IPackageService;
				if (sc != null)
				{
					if (pkgService == null)
					{
						// The toolbox is initialized here only when no package service is present.
						_rootDesigner.InitToolbox();
					}
					RootDesignerView.EnsureReport();
				}
				SetTabButtonsVisibility();
			}

			private void OnIsDirtyChanged(object sender, EventArgs e)
			{
				// Forwards the change with EventArgs.Empty; the original event arguments are not
				// passed on.
				_designer.OnReportChanged(sender, EventArgs.Empty);
			}

			private void UpdateCommandsState()
			{	
				// Does nothing without a dispatcher; without a processor, each command's state
				// query yields null.
				_commandDispatcher?.UpdateCommandState(cmd => _commandProcessor?.GetCommandState(cmd));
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
					// The document is flushed before the tab-change event is raised. A missing
					// master report is caught, and the error is shown only when the new tab is
					// Preview.
					Loader.Flush();
				}
				catch (MasterReportNotFoundException)
				{
					if (_designer.ActiveTab == DesignerTab.Preview)
					{
						(_rootDesigner.DesignerHost.GetService(typeof(IUIService)) as IUIService).ShowError(CommonResources.UnableToLoadMasterReportException);
					}
				}

				// The tab-changed notification is raised even when the flush failed.
				DesignerTabChangedEventArgs args = new DesignerTabChangedEventArgs(ActiveTab);
				((IARDesignerService)this._designer).OnDesignerTabChanged(args);
			}

			private void ConvertReport()
			{
				if (_rootDesigner is null)
					return;

				// Conversion to a master report is computed first; in GroupSection mode that
				// result is replaced below.
				string rdl = ReportConverter.ConvertCplToMaster(_rootDesigner.PageReport);

				if (_rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.GroupSection)
				{
					//converting back from master to cpl
					_rootDesigner.PageReport.Report.Downgrade();
					// Downgrade changes the report in place, so it is serialized again afterward
					// to get the reverted RDL.
					rdl = _rootDesigner.PageReport.ToRdlString();
				}

				ReloadReport(rdl);
			}

			private void ReloadReport(string rdl)
			{
				// When hosted in Visual Studio, the designer is hidden during the reload; the
				// finally block shows it again even if loading throws.
				bool shouldRestoreVisibility = _rootDesigner.VSHosted;
				if (shouldRestoreVisibility)
					_designer.Hide();

				try
				{
					// The RDL text is encoded as UTF-8 into an in-memory stream and loaded under
					// the current document path.
					using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(rdl)))
					{
						Load(stream, _docPath, null);
					}
					// Marked dirty because the reloaded content no longer matches what was saved.
					IsDirty = true;
					((IARDesignerService)_designer).OnLayoutChanged(LayoutChangeType.ReportLoad);
					var pkgService = _designer.DesignerHost.GetService(typeof(IPackageService)) as IPackageService;
					if (pkgService != null)
					{
						// Lets a package host refresh its active document after the reload.
						pkgService.ReloadActiveDocument();
					}
				}
				finally
				{
					if (shouldRestoreVisibility)
						_designer.Show();
				}
			}

			/// <summary>
			/// Example: for a non-FPL report that is not a master and has an empty MasterReport,
			/// both commands are enabled. If MasterReport is "X", only SetMasterReport stays
			/// enabled. Dashboard mode, a master report or an FPL report disables both.
			/// </summary>
			private bool ConversionStatusCheck(CommandID id)
			{
				if (_rootDesigner is null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard)
					return false;

				if (!ReportDesignHelpers.IsFplReport(_rootDesigner.PageReport))
				{
					if (_masterContentService.IsMaster)
						return false;

					return id.ID == ReportDesignerCommands.SetMasterReport.ID || string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport);
				}

				return false;
			}

		
			/// <summary>
			/// Returns true only in GroupSection mode for a non-FPL report, and then only if
			/// multi-section reports are allowed for this designer.
			/// </summary>
			private bool ConversionToMultiSectionStatusCheck(CommandID id)
			{
				if ((_rootDesigner is null)) return false;

				bool isMasterDesigner = ReportDesignHelpers.IsFplReport(_rootDesigner.PageReport);

				if ((_rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.GroupSection))
				{
					if (isMasterDesigner == false) return ReportDesignHelpers.IsMultiSectionReportsAllowed(_designer);
				}

				return false;
			}

			/// <summary>
			/// Report parts are allowed only for a non-FPL report in MultiSection mode that is
			/// neither a master nor linked to one.
			/// </summary>
			private bool ReportPartsStatusCheck(CommandID id)
			{
				if (_rootDesigner == null)
				{
					return false;
				}

				if (ReportDesignHelpers.IsFplReport(_rootDesigner.PageReport))
					return false;

				if (_rootDesigner.Mode != GrapeCity.ActiveReports.Design.DesignMode.MultiSection)
					return false;

				if (!string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport) || _rootDesigner.PageReport.Report.IsMaster)
					return false;

				return true;
			}

			private void SetMasterReport()
			{
				if (_rootDesigner is null)
					return;

				// Load is passed as the reload callback; reloaded reports whether the report was
				// actually reloaded, which decides whether subscribers are notified.
				MasterReportSetter.SetMasterReport(_rootDesigner, _designer, Load, out var reloaded);
				if (reloaded && this.refreshReportAction != null)
				{
					this.refreshReportAction();
				}
				// The report is marked dirty whether or not a reload happened.
				IsDirty = true;
			}


			/// <summary>
			/// Only toggle bool properties :)
			/// </summary>
			private void ToggleShadowProperty(string name)
			{
				if (_rootDesigner is null)
					return;

				PropertyDescriptor pd = _rootDesigner.ReportDesigner.ShadowProperties[name];
				// The value is read through the shadow property descriptor. A null value stops the
				// toggle; any other non-bool value would make the cast below throw.
				object value = pd.GetValue(_rootDesigner.ReportDesigner.Report);
				if (value is null)
					return;
				pd.SetValue(_rootDesigner.ReportDesigner.Report, !(bool)value);
			}

			private void SetGridMode(object parameter)
			{
				// With no root designer, an explicit mode goes to GridSettings2, and a null
				// parameter does nothing.
				if (_rootDesigner is null)
				{
					if (parameter != null)
						GridSettings2.GridMode = (GridMode)parameter;
					return;
				}

				var pd = _rootDesigner.ReportDesigner.ShadowProperties["GridMode"];
				GrapeCity.ActiveReports.PageReportModel.Report report = _rootDesigner.ReportDesigner.Report;
				// A null parameter toggles between Dots and Lines; any other mode is left as it
				// is.
				if (parameter is null)
				{
					object value = pd.GetValue(report);
					if (value is not GridMode)
						return;
					switch ((GridMode)value)
					{
						case GridMode.Dots:
							pd.SetValue(report, GridMode.Lines);
							break;
						case GridMode.Lines:
							pd.SetValue(report, GridMode.Dots);
							break;
					}
					return;
				}
				// The parameter must be a GridMode; any other type makes the cast throw.
				pd.SetValue(report, (GridMode)parameter);
			}

			public void RunDataWizard()
			{
				// Requires a designer host with a service container; otherwise the wizard is not
				// run.
				if (this._rootDesigner?.DesignerHost == null)
					return;
				
				if (this._rootDesigner.DesignerHost.GetService(typeof(IServiceContainer)) is not IServiceContainer sc)
					return;

				// Reuses the explorer tree registered as the tree view model when there is one.
				if (sc.GetService(typeof(ITreeViewModel)) is ReportExplorerTree wizard)
				{
					wizard.RunDataWizard();
				}
				else
				{
					// Otherwise a temporary explorer tree is bound to this designer, runs the
					// wizard and is disposed straight after.
					using (wizard = new ReportExplorerTree())
					{
						wizard.ReportDesigner = this._designer;
						wizard.RunDataWizard();
					}
				}
			}
		}

		internal sealed partial class ToolStripHandler : System.IDisposable
		{
			private readonly Designer _designer;
			private ToolStripComboBox _zoomToolStrip;
			private readonly List<ToolStrip> _toolStrips = new List<ToolStrip>();
			private readonly ICommandStateNotifier _commandsStatus;
			/// <summary>
			/// Six actions, fixed in the constructor.
			/// </summary>
			private readonly DesignerAction[] _designerActionsHandledByToolStripItem;

			public ToolStripHandler(Designer designer)
			{
				if (designer == null)
					throw new ArgumentNullException("designer");

				_designer = designer;

				// The notifier is fetched from the designer host and cast directly, and the
				// handler is subscribed at once, so state changes reach this handler from
				// construction onward.
				_commandsStatus = (ICommandStateNotifier)_designer.DesignerHost.GetService(typeof(ICommandStateNotifier));
				_commandsStatus.CommandsStateChanged += OnCommandsStateChanged;

				_designerActionsHandledByToolStripItem = new[]{
					DesignerAction.FormatStyle,
					DesignerAction.FormatFontSize,
					DesignerAction.FormatFontName,
					DesignerAction.ZoomValue,
					DesignerAction.FormatForeColor,
					DesignerAction.FormatBackColor
				};
			}
		}
	}
}
