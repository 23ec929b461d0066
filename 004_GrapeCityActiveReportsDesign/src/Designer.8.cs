/*
 * Adapts the designer's abstract DesignerAction values to the root designer, its
 * ReportDefinitionDesignerView and the host's ICommandTarget. The query methods answer checked,
 * enabled, visible and value questions. Some answers are read straight from view or designer
 * state, falling back to DesignerOptions when no root designer exists. Others map the action to a
 * CommandID through a lazily built static dictionary and ask the command target or command
 * processor. Load moves dirty tracking to the new ReportDocument, creates the designer host and
 * prepares the toolbox and report view. Tab changes flush the loader before the designer tab
 * change is raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents a report designer.
	/// </summary>
	[LicenseProvider(typeof(DesignerLicenseProvider))]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(CommonResources), "CommonResources.Designer.bmp")]
	[LocalizedDescription("Desc_Designer")]
    public partial class Designer : UserControl, IUIService, IARDesignerService
    {
		#region ddr report designer impl
		internal sealed partial class DdrReportImpl : IDdrReport
		{
			/// <summary>
			/// Tab actions compare the selected tab, so with no view the lifted comparison is null
			/// against a tab and yields false. Grid and snap toggles read the ReportDesigner, or
			/// DesignerOptions when there is no root designer. Mouse modes give false without a
			/// root designer, OpenChartWizard is always checked, and every other action asks the
			/// command target.
			/// </summary>
			public bool QueryActionChecked(DesignerAction a)
			{
				switch (a)
				{
					case DesignerAction.EditDesigner:
						return RootDesignerView?.SelectedDesignerTab == DesignerTab.Designer;
					case DesignerAction.EditScript:
						return RootDesignerView?.SelectedDesignerTab == DesignerTab.Script;
					case DesignerAction.EditPreview:
						return RootDesignerView?.SelectedDesignerTab == DesignerTab.Preview;
					case DesignerAction.ToggleViewGrid:
						return _rootDesigner?.ReportDesigner.DrawGrid ?? DesignerOptions.DrawGrid;
					case DesignerAction.ToggleSnapToGrid:
						return _rootDesigner?.ReportDesigner.SnapToGrid ?? DesignerOptions.SnapGrid;
					case DesignerAction.ToggleSnapToLines:
						return _rootDesigner?.ReportDesigner.SnapToLines ?? DesignerOptions.SnapLines;
					case DesignerAction.ToggleDimensionLines:
						return _rootDesigner?.ReportDesigner.DimensionLines ?? DesignerOptions.ShowDimensionLines;
					case DesignerAction.MouseModeSelect:
						return _rootDesigner?.BehaviorService.MouseMode == MouseMode.Select;
					case DesignerAction.MouseModePan:
						return _rootDesigner?.BehaviorService.MouseMode == MouseMode.Pan;
					case DesignerAction.OpenChartWizard:
						return true;
					default:
						// Actions missing from the map become ReportCommands.Empty, and a missing
						// command target gives false.
						return CmdTarget?.QueryStatus(Map(a)).IsSelected ?? false;
				}
			}

			/// <summary>
			/// The checks run in order: tab switching, locking and wizard actions are enabled
			/// unconditionally before any command lookup happens.
			/// </summary>
			public bool QueryActionEnabled(DesignerAction a)
			{
				if (a == DesignerAction.EditDesigner || a == DesignerAction.EditScript || a == DesignerAction.EditPreview ||
					a == DesignerAction.FormatLockControls)
					return true;

				if (a == DesignerAction.OpenTableWizard || a == DesignerAction.OpenTablixWizard ||
					a == DesignerAction.OpenChartWizard || a == DesignerAction.OpenDataRegionWizard)
					return true;

				// This check only ever disables: page header and footer are off without a root
				// designer, in Dashboard mode, or when the report names a MasterReport. Otherwise
				// they fall through to the command target at the end.
				if (a == DesignerAction.PageFooter || a == DesignerAction.PageHeader)
					if (_rootDesigner == null || _rootDesigner.Mode == Design.DesignMode.Dashboard || !string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport))
						return false;

				// These three actions take their state from the command processor rather than the
				// host command target, and are disabled in Dashboard mode.
				if (a == DesignerAction.SetMasterReport || a == DesignerAction.ConvertToMaster || a == DesignerAction.HeadingLevel)
				{
					if (_rootDesigner == null || _rootDesigner.Mode == Design.DesignMode.Dashboard)
						return false;
					var cs = _commandProcessor?.GetCommandState(Map(a));
					return cs?.Enabled ?? false;
				}

				return CmdTarget?.QueryStatus(Map(a)).IsEnabled ?? false;
			}

			/// <summary>
			/// Every action is visible by default; only page header/footer, the processor-driven
			/// actions and slicers are ever hidden.
			/// </summary>
			public bool QueryActionVisible(DesignerAction a)
			{
				if (a == DesignerAction.PageFooter || a == DesignerAction.PageHeader)
					if (_rootDesigner == null || _rootDesigner.Mode == Design.DesignMode.Dashboard)
						return false;

				switch (a)
				{
					case DesignerAction.ConvertToMaster:
					case DesignerAction.HeadingLevel:
					case DesignerAction.ReportParts:
						// With no command processor, or no state for the command, these actions
						// are hidden.
						var cs = _commandProcessor?.GetCommandState(Map(a));
						if (cs != null)
							return cs.Visible;
						return false;
					case DesignerAction.ReportSlicers:
						return _rootDesigner?.ReportDesigner.SlicersEnabled ?? false;
				}

				return true;
			}

			/// <summary>
			/// Returns the current value behind a value-carrying action, such as a font name or a
			/// color, or null when there is none.
			/// </summary>
			public object QueryActionValue(DesignerAction a)
			{
				// GridMode is read directly from the designer (or DesignerOptions), so it works
				// even before a command target exists.
				if (a == DesignerAction.GridMode)
				{
					return _rootDesigner?.ReportDesigner.GridMode ?? DesignerOptions.GridMode;
				}

				if (CmdTarget == null)
					return null;

				// The value is obtained by executing the mapped command with null input and
				// reading the first element the target hands back through the out enumerable.
				CmdTarget.Execute(Map(a), null, out var enumFromReqInfo);
				// Color actions return a Color: the first string element is converted through
				// DesignerHelper.ColorFromString.
				if ((a == DesignerAction.FormatBackColor || a == DesignerAction.FormatForeColor ||
					a == DesignerAction.FormatLineColor) && enumFromReqInfo != null)
				{
					return DesignerHelper.ColorFromString(enumFromReqInfo.OfType<string>().FirstOrDefault());
				}

				// Other actions return the first element as is, or null when the target supplied
				// no enumerable.
				return enumFromReqInfo?.Cast<object>().FirstOrDefault();
			}

			/// <summary>
			/// Reads Designer when no view exists yet; assigning while there is no view is ignored.
			/// </summary>
			public DesignerTab ActiveTab
			{
				get => RootDesignerView?.SelectedDesignerTab ?? DesignerTab.Designer;

				set
				{
					if (RootDesignerView != null)
					{
						RootDesignerView.SelectedDesignerTab = value;
					}
				}
			}

			/// <summary>
			/// Handlers are attached to the tab controller of the view that exists at the moment of
			/// subscription. A handler added while no view exists is silently dropped. Removal acts
			/// on whichever view is current at that time.
			/// </summary>
			public event EventHandler ActiveTabChanged
			{
				add
				{
					if (RootDesignerView != null)
					{
						RootDesignerView.DesignerTabController.SelectionChanged += value;
					}
				}

				remove
				{
					if (RootDesignerView != null)
					{
						RootDesignerView.DesignerTabController.SelectionChanged -= value;
					}
				}
			}

			public event Action ReloadReportEvent;

			/// <summary>
			/// Setting true notifies the loader with an empty ComponentChangedEventArgs so it marks
			/// itself changed. Setting false does nothing, so clearing the flag is left to the
			/// loader.
			/// </summary>
			public bool IsDirty
			{
				get => Loader?.IsDirty ?? false;
				set
				{
					if (value) Loader?.OnDesignerChanged(this, new ComponentChangedEventArgs(null, null, null, null));
				}
			}

			/// <summary>
			/// Null when there is no root designer or its default view is not a
			/// ReportDefinitionDesignerView; most members guard against that.
			/// </summary>
			private ReportDefinitionDesignerView RootDesignerView => ((IRootDesigner)_rootDesigner)?.GetView(ViewTechnology.Default) as ReportDefinitionDesignerView;
			/// <summary>
			/// Resolved lazily from the designer host. While the cached value is null or the
			/// NullTarget placeholder, it is looked up again on every access, so a real target is
			/// picked up once the host provides one. It then stays cached. With no host, whatever
			/// is cached, possibly null, is returned.
			/// </summary>
			private ICommandTarget CmdTarget
			{
				get
				{
					if (_commandTarget == null || _commandTarget is NullTarget)
					{
						var host = _designer._host;
						if (host != null)
						{
							_commandTarget = (ICommandTarget)host.GetService(typeof(ICommandTarget)) ?? NullTarget.Instance;
						}
					}

					return _commandTarget;
				}
			}

			private ReportDocument Loader => (ReportDocument)_designer._loader;

			/// <summary>
			/// Builds the map on first use; for example, EditCopy maps to StandardCommands.Copy and
			/// an unlisted action to ReportCommands.Empty.
			/// </summary>
			internal static CommandID Map(DesignerAction a)
			{
				InitActionsMap();
				return __actionsMap.TryGetValue(a, out var commandID) ? commandID : ReportCommands.Empty;
			}

			/// <summary>
			/// Builds the action-to-command dictionary once; later calls return immediately because
			/// the static field is already set.
			/// </summary>
			private static void InitActionsMap()
			{
				if (__actionsMap != null)
				{
					return;
				}

				// BringToFront and SendToBack each appear under two actions, so the map is not
				// one-to-one and the reverse map can keep only one action per command.
				__actionsMap = new Dictionary<DesignerAction, CommandID>
				{
					{ DesignerAction.EditCopy, StandardCommands.Copy },
					{ DesignerAction.EditCut, StandardCommands.Cut },
					{ DesignerAction.EditPaste, StandardCommands.Paste },
					{ DesignerAction.EditDelete, StandardCommands.Delete },
					{ DesignerAction.EditRedo, StandardCommands.Redo },
					{ DesignerAction.EditUndo, StandardCommands.Undo },
					{ DesignerAction.SelectAll, StandardCommands.SelectAll },
					{ DesignerAction.ZoomIn, ReportCommands.ZoomIn },
					{ DesignerAction.ZoomOut, ReportCommands.ZoomOut },
					{ DesignerAction.ZoomActual, ReportCommands.ZoomReset },
					{ DesignerAction.ZoomValue, ReportCommands.ZoomValue },
					{ DesignerAction.FormatAlignBottom, StandardCommands.AlignBottom },
					{ DesignerAction.FormatAlignCenter, StandardCommands.AlignVerticalCenters },
					{ DesignerAction.FormatAlignLeft, StandardCommands.AlignLeft },
					{ DesignerAction.FormatAlignMiddle, StandardCommands.AlignHorizontalCenters },
					{ DesignerAction.FormatAlignRight, StandardCommands.AlignRight },
					{ DesignerAction.FormatAlignTop, StandardCommands.AlignTop },
					{ DesignerAction.FormatSizeToGrid,  StandardCommands.SizeToGrid },
					{ DesignerAction.FormatAlignToGrid, StandardCommands.AlignToGrid },
					{ DesignerAction.FormatSizeSameWidth,  StandardCommands.SizeToControlWidth },
					{ DesignerAction.FormatSizeSameHeight,  StandardCommands.SizeToControlHeight },
					{ DesignerAction.FormatSizeBoth,  StandardCommands.SizeToControl },
					{ DesignerAction.FormatSpaceEquallyHorizontal,  StandardCommands.HorizSpaceMakeEqual },
					{ DesignerAction.FormatSpaceIncreaseHorizontal,  StandardCommands.HorizSpaceIncrease },
					{ DesignerAction.FormatSpaceDecreaseHorizontal,  StandardCommands.HorizSpaceDecrease },
					{ DesignerAction.FormatSpaceRemoveHorizontal,  StandardCommands.HorizSpaceConcatenate },
					{ DesignerAction.FormatSpaceEquallyVertical,  StandardCommands.VertSpaceMakeEqual },
					{ DesignerAction.FormatSpaceIncreaseVertical,  StandardCommands.VertSpaceIncrease },
					{ DesignerAction.FormatSpaceDecreaseVertical,  StandardCommands.VertSpaceDecrease },
					{ DesignerAction.FormatSpaceRemoveVertical,  StandardCommands.VertSpaceConcatenate },
					{ DesignerAction.FormatCenterHorizontally,  StandardCommands.CenterHorizontally },
					{ DesignerAction.FormatCenterVertically,  StandardCommands.CenterVertically },
					{ DesignerAction.FormatBringToFront,  StandardCommands.BringToFront },
					{ DesignerAction.FormatOrderBringToFront, StandardCommands.BringToFront },
					{ DesignerAction.FormatSendToBack,  StandardCommands.SendToBack },
					{ DesignerAction.FormatOrderSendToBack, StandardCommands.SendToBack },
					{ DesignerAction.FormatFontBold,  ReportCommands.Bold },
					{ DesignerAction.FormatFontItalic, ReportCommands.Italic },
					{ DesignerAction.FormatFontUnderline,  ReportCommands.Underline },
					{ DesignerAction.FormatTextAlignLeft,  ReportCommands.JustifyLeft },
					{ DesignerAction.FormatTextAlignRight,  ReportCommands.JustifyRight },
					{ DesignerAction.FormatTextAlignCenter,  ReportCommands.JustifyCenter },
					{ DesignerAction.FormatTextAlignJustify, ARMenuCommands.FullJustify },
					{ DesignerAction.FormatTextAlignTop, ReportCommands.JustifyTop },
					{ DesignerAction.FormatTextAlignMiddle, ReportCommands.JustifyMiddle },
					{ DesignerAction.FormatTextAlignBottom, ReportCommands.JustifyBottom },
					{ DesignerAction.FormatStyle, ReportCommands.StyleName },
					{ DesignerAction.FormatFontName, ReportCommands.FontName },
					{ DesignerAction.FormatFontSize,  ReportCommands.FontSize },
					{ DesignerAction.BordersNone,  ReportCommands.NoBorder },
					{ DesignerAction.BorderTop,  ReportCommands.TopBorder },
					{ DesignerAction.BorderBottom,  ReportCommands.BottomBorder },
					{ DesignerAction.BorderLeft,  ReportCommands.LeftBorder },
					{ DesignerAction.BorderRight,  ReportCommands.RightBorder },
					{ DesignerAction.BordersAll,  ReportCommands.BordersAll },
					{ DesignerAction.FormatLineColor,  ReportCommands.BorderColor },
					{ DesignerAction.FormatForeColor,  ReportCommands.ForeColor },
					{ DesignerAction.FormatBackColor,  ReportCommands.BackColor },
					{ DesignerAction.ReportParams,  ReportCommands.ReportParams },
					{ DesignerAction.ReportSlicers,  ReportCommands.ReportSlicers },
					{ DesignerAction.ReportParts,  ReportCommands.ReportParts },
					{ DesignerAction.ReportImages,  ReportCommands.ReportImages },
					{ DesignerAction.ReportProperties,  ReportCommands.ReportProperties },
					{ DesignerAction.StyleSheetEditor,  ReportCommands.StyleSheetEditor },
					{ DesignerAction.HeadingLevel, ReportCommands.HeadingLevel },
					{ DesignerAction.ConvertToMaster, ReportCommands.ConvertToMaster },
					{ DesignerAction.SetMasterReport, ReportCommands.SetMasterReport },
					{ DesignerAction.PageHeader, ReportCommands.PageHeader },
					{ DesignerAction.PageFooter, ReportCommands.PageFooter },
					{ DesignerAction.ReportSection, ReportCommands.AddReportSection },

					{ DesignerAction.EditDesigner, ReportCommands.ViewLayout },
					{ DesignerAction.EditScript, ReportCommands.ViewCode },
					{ DesignerAction.EditPreview, ReportCommands.ViewPreview },
					{ DesignerAction.GridMode,  ReportCommands.GridMode },
					{ DesignerAction.ToggleViewGrid, ReportCommands.ToggleViewGrid },
					{ DesignerAction.ToggleDimensionLines,  ReportCommands.ToggleDimensionLines },
					{ DesignerAction.ToggleSnapToGrid,  ReportCommands.ToggleSnapToGrid },
					{ DesignerAction.ToggleSnapToLines,  ReportCommands.ToggleSnapToLines },

					{ DesignerAction.MouseModeSelect, ReportCommands.MouseModeSelect },
					{ DesignerAction.MouseModePan,  ReportCommands.MouseModePan },
					{ DesignerAction.ForeColorDlg, ARMenuCommands.ForeColorDlg },
					{ DesignerAction.BackColorDlg, ARMenuCommands.BackColorDlg },
					{ DesignerAction.AddLayer,  ReportCommands.AddLayer },
					{ DesignerAction.DeleteLayer,  ReportCommands.DeleteLayer },
					{ DesignerAction.LayerBringToFront,  ReportCommands.LayerBringToFront },
					{ DesignerAction.LayerSendToBack,  ReportCommands.LayerSendToBack },
					{ DesignerAction.LayerSetActive,  ReportCommands.LayerSetActive },
					{ DesignerAction.OpenChartWizard, ReportCommands.OpenChartWizard }
				};
			}

			/// <summary>
			/// Returns null when no action maps to the given command.
			/// </summary>
			internal static DesignerAction? ReverseMap(CommandID a)
			{
				InitReverseActionsMap();
				return (__reverseActionsMap.TryGetValue(a, out var map)) ? map : default(DesignerAction?);
			}

			/// <summary>
			/// Depends on the forward map, so it is built first.
			/// </summary>
			private static void InitReverseActionsMap()
			{
				if (__reverseActionsMap != null)
				{
					return;
				}

				InitActionsMap();

				__reverseActionsMap = new Dictionary<CommandID, DesignerAction>();
				foreach (var item in __actionsMap)
				{
					// Duplicate commands overwrite earlier entries, so for a command shared by two
					// actions the one enumerated last is kept.
					__reverseActionsMap[item.Value] = item.Key;
				}
			}

			/// <summary>
			/// Switches the designer to a new ReportDocument and builds its host and view.
			/// </summary>
			private void Load(ReportDocument loader)
			{
				// Unhook the previous loader before hooking the new one, so dirty changes from a
				// report no longer shown stop raising report-changed notifications.
				if (Loader != null)
					Loader.IsDirtyChanged -= OnIsDirtyChanged;

				if (loader != null)
					loader.IsDirtyChanged += OnIsDirtyChanged;

				// The host must exist before its services can be queried below.
				_designer.CreateDesignerHost(loader);
				var container = _designer._host.GetService(typeof(IServiceContainer)) as IServiceContainer;
				var ps = _designer._host.GetService(typeof(IPackageService)) as IPackageService;

				if (container != null)
				{
					// The toolbox is initialized here only when the host offers no
					// IPackageService.
					if (ps == null)
					{
						_rootDesigner.InitToolbox();
					}

					{
						// Runs whenever the host provides an IServiceContainer, regardless of the
						// package service check above.
						RootDesignerView.EnsureReport();
					}
				}

				// Runs for every load, including one where the service container lookup failed.
				SetTabButtonsVisibility();
			}

			/// <summary>
			/// Forwards loader dirty changes as a report-changed notification, keeping the loader
			/// as the sender.
			/// </summary>
			private void OnIsDirtyChanged(object sender, EventArgs e)
			{
				_designer.OnReportChanged(sender, EventArgs.Empty);
			}

			private void UpdateCommandsState()
			{
				// The dispatcher pulls each command's state from the command processor; nothing
				// happens when either one is absent.
				_commandDispatcher?.UpdateCommandState(a => _commandProcessor?.GetCommandState(a));
			}

			/// <summary>
			/// Lets the loader react before the selected page changes.
			/// </summary>
			private void FplTabController_SelectedPageChanging(object sender, EventArgs e)
			{
				Loader.OnSelectedPageChanging();
			}

			/// <summary>
			/// Lets the loader react after the selected page has changed.
			/// </summary>
			private void FplTabController_SelectedPageChanged(object sender, EventArgs e)
			{
				Loader.OnSelectedPageChanged();
			}
			/// <summary>
			/// Flushes pending designer edits into the report before announcing the tab change, so
			/// the newly shown tab works on current content.
			/// </summary>
			private void TabControl_SelectedTabChanged(object sender, CurrentTabChangedEventArgs e)
			{
				try
				{
					Loader.Flush();
				}
				catch (MasterReportNotFoundException)
				{
					// A missing master report is reported to the user only when switching to
					// Preview; on other tabs it is swallowed. Any other exception from Flush
					// propagates.
					if (_designer.ActiveTab == DesignerTab.Preview)
						(_rootDesigner.DesignerHost.GetService(typeof(IUIService)) as IUIService).ShowError(CommonResources.UnableToLoadMasterReportException);
				}
				// The event carries the tab now active, read after the flush.
				var dtce = new DesignerTabChangedEventArgs(ActiveTab);
				((IARDesignerService)_designer).OnDesignerTabChanged(dtce);
			}
		}
		#endregion
    }
}
