/*
 * Routes designer actions to report-editing behaviour and reports their checked, enabled, visible
 * and current-value state. Each action is turned into a CommandID through a static table that is
 * built on first use. ExecuteAction offers that CommandID to the command processor first, then
 * handles file dialogs, tab switches, view toggles, wizards and mouse modes itself, and sends
 * everything else to the host's ICommandHandler. The query methods follow the same layering and
 * fall back to DesignSettings defaults when no root designer exists. Loading a document moves
 * dirty-state tracking to the new loader, rebuilds the designer host and its toolbox, and each tab
 * switch flushes the loader before the tab-changed notification is raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using Action = System.Action;
using ComponentCommand = GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommands;

namespace GrapeCity.ActiveReports.Design
{
    public partial class Designer : UserControl, IUIService, GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService
    {
        internal sealed partial class DdrReportImpl : IReportDesignerView
        {
            /// <summary>
            /// Runs an item-creation wizard of kind b. Argument a must be a DropItemRequest or
            /// null, and null means the wizard was opened without a drop. The outcome is copied
            /// back onto the request object afterwards, so a caller that passed a request can read
            /// the created component and the cancel flags from it.
            /// </summary>
            private void ProcessWizardAction(object a, WizardType b)
            {
                // A non-null a of any other type makes this cast throw InvalidCastException. For
                // null, a request with empty location, empty size, empty name and no data sets
                // takes its place.
                var wizardArgs = (DropItemRequest)a ??
                                 new DropItemRequest(DesignPoint.Empty, DesignSize.Empty, string.Empty, true, null, null);

                var ws = new ReportItemWizardHelper2(_designer);
                // Item construction is deferred through the lambda, so the helper decides when to
                // create an item and with what info; creation always goes through
                // DesignerUtilities.CreateReportItem against the designer's host.
                var wizardEventArgs = new ItemCreationRequest(wizardArgs.Location, wizardArgs.Size, info => DesignerUtilities.CreateReportItem(_designer.DesignerHost, info), wizardArgs.IsDndApiCall, wizardArgs.SelectedDataSetName, _designer.DesignerHost)
                {
                    ItemName = wizardArgs.ItemName
                };

                // The third argument tells the helper whether the request came from a real drop
                // (false) or was synthesised above (true).
                ws.ProcessWizardAction(wizardEventArgs, b, a == null, wizardArgs.ValidDataSets);

                // Results flow back from the helper's event args onto the caller's request object.
                wizardArgs.Component = wizardEventArgs.Item;
                wizardArgs.Cancelled = wizardEventArgs.AdditionCancelled;
                wizardArgs.SkippedAndCreated = wizardEventArgs.SkippedAndCreated;
                wizardArgs.ReportItemType = wizardEventArgs.ControlType;
            }

            /// <summary>
            /// Gives the command processor first refusal, using the mapped CommandID and b wrapped
            /// in a one-element array. Only if it returns false does the switch below run. Actions
            /// missing from the map reach the processor and the command handler as
            /// ComponentCommand.Empty.
            /// </summary>
            public void ExecuteAction(DesignerAction a, object b)
            {
                if (_commandProcessor != null)
                {
                    if (_commandProcessor.ProcessMenuCommand(Map(a), new object[] { b }))
                        return;
                }
                switch (a)
                {
                    case DesignerAction.FileOpen:
                        {
                            // The load filter depends on whether the currently loaded report is an
                            // FPL report; with no root designer the RDL filter is used.
                            var dlg = new OpenFileDialog
                            {
                                DefaultExt = Resources.CommonResources.PageReportDefaultExt,
                                FileName = string.Empty,
                                Filter = _rootDesigner != null && DesignerUtilities.IsFplReport(_rootDesigner.PageReport)
                                    ? Resources.CommonResources.PageReportLoadFilter
                                    : Resources.CommonResources.RdlReportLoadFilter
                            };
                            // The layout-changed notification for a report load is raised even
                            // when the dialog is cancelled and nothing is loaded.
                            if (dlg.ShowDialog(_designer) == DialogResult.OK)
                                Load(new FileInfo(dlg.FileName).FullName);
                            ((GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService)_designer).OnLayoutChanged(LayoutChangeType.ReportLoad);
                        }
                        break;
                    case DesignerAction.FileSave:
                        {
                            // The loader is flushed before the dialog opens, so the flush happens
                            // even when the user then cancels.
                            Loader.Flush();
                            var isMasterReport = _masterContentService != null && _masterContentService.IsMaster;
                            var isFplReport = _rootDesigner != null && DesignerUtilities.IsFplReport(_rootDesigner.PageReport);

                            // Filter precedence: an FPL report gets the page-report filter whether
                            // or not it is a master; otherwise a master report gets the master
                            // filter, and all others get the plain RDL filter.
                            var dlg = new SaveFileDialog
                            {
                                DefaultExt = Resources.CommonResources.PageReportDefaultExt,
                                FileName = string.Empty,
                                Filter = isFplReport
                                    ? Resources.CommonResources.SavePageReportFilter
                                    : isMasterReport
                                        ? Resources.CommonResources.SaveRdlReportMasterFilter
                                        : Resources.CommonResources.SaveRdlReportFilter
                            };
                            if (dlg.ShowDialog(_designer) == DialogResult.OK)
                                SaveReport(new FileInfo(dlg.FileName).FullName);
                        }
                        break;
                    case DesignerAction.EditScript:
                        // Switching to the script tab requires both scripting to be enabled and a
                        // root view; otherwise the action does nothing.
                        if (_designer.EnableScripting && RootDesignerView != null)
                        {
                            RootDesignerView.SelectedDesignerTab = DesignerTab.Script;
                            var editor = RootDesignerView.ScriptEditor;
                            // Focus is moved to the code editor only when the view exposes a
                            // script editor.
                            editor?.CodeEditorView.Focus();
                        }
                        break;
                    case DesignerAction.ToggleViewGrid:
                        // The four view toggles pass a setting name; QueryActionChecked reads the
                        // same settings back through the ReportDesigner properties DrawGrid,
                        // DimensionLines, SnapToGrid and SnapToLines.
                        ToggleShadowProperty("DrawGrid");
                        break;
                    case DesignerAction.GridMode:
                        // The grid mode value arrives in b; QueryActionValue reads it back from
                        // ReportDesigner.GridMode.
                        SetGridMode(b);
                        break;
                    case DesignerAction.ToggleDimensionLines:
                        ToggleShadowProperty("DimensionLines");
                        break;
                    case DesignerAction.ToggleSnapToGrid:
                        ToggleShadowProperty("SnapToGrid");
                        break;
                    case DesignerAction.ToggleSnapToLines:
                        ToggleShadowProperty("SnapToLines");
                        break;
                    case DesignerAction.FormatLockControls:
                        // Lock-controls is flipped directly on the designer settings rather than
                        // through the command handler, and QueryActionEnabled always reports it as
                        // enabled.
                        _designerSettings.LockControls = !_designerSettings.LockControls;
                        break;
                    case DesignerAction.OpenTableWizard:
                        // Each wizard runs only when the outer designer reports the action
                        // enabled; b is passed on as the drop request or null.
                        if (_designer.QueryActionEnabled(a))
                            ProcessWizardAction(b, WizardType.Table);
                        break;
                    case DesignerAction.OpenTablixWizard:
                        if (_designer.QueryActionEnabled(a))
                            ProcessWizardAction(b, WizardType.Tablix);
                        break;
                    case DesignerAction.OpenChartWizard:
                        if (_designer.QueryActionEnabled(a))
                            ProcessWizardAction(b, WizardType.Chart);
                        break;
                    case DesignerAction.OpenDataRegionWizard:
                        if (_designer.QueryActionEnabled(a))
                            ProcessWizardAction(b, WizardType.DataRegion);
                        break;
                    case DesignerAction.EditDesigner:
                        // Returning to the layout tab needs only a root view, unlike script and
                        // preview which also depend on the designer's enable flags.
                        if (RootDesignerView != null)
                            RootDesignerView.SelectedDesignerTab = DesignerTab.Designer;
                        break;
                    case DesignerAction.EditPreview:
                        if (_designer.EnablePreview && RootDesignerView != null)
                            RootDesignerView.SelectedDesignerTab = DesignerTab.Preview;
                        break;
                    case DesignerAction.MouseModeSelect:
                        // Mouse mode lives on the root designer's behavior service; with no root
                        // designer the action is ignored.
                        if (_rootDesigner != null)
                            _rootDesigner.BehaviorService.MouseMode = MouseMode.Select;
                        break;
                    case DesignerAction.MouseModePan:
                        if (_rootDesigner != null)
                            _rootDesigner.BehaviorService.MouseMode = MouseMode.Pan;
                        break;

                    // The three color actions share one path: a System.Drawing.Color argument is
                    // converted to the report model's color representation first, while any other
                    // value is passed on unchanged.
                    case DesignerAction.FormatForeColor:
                    case DesignerAction.FormatBackColor:
                    case DesignerAction.FormatLineColor:
                        if (b is Color clr)
                            b = DesignerUtilities.ToDdrColor(clr);
                        // When no command handler can be resolved the action is silently dropped;
                        // the out result is discarded.
                        CmdTarget?.Execute(Map(a), new object[] { b }, out _);
                        break;
                    default:
                        // Every remaining action, including those with no map entry, goes to the
                        // command handler with b as the single argument.
                        CmdTarget?.Execute(Map(a), new object[] { b }, out _);
                        break;
                }
            }

            /// <summary>
            /// Checked state comes from the selected tab, from the root designer's view settings,
            /// or from the mouse mode. When no root designer exists, the DesignSettings defaults
            /// are used. Anything else asks the command handler, and a missing handler yields
            /// false.
            /// </summary>
            public bool QueryActionChecked(DesignerAction a)
            {
                switch (a)
                {
                    case DesignerAction.EditScript:
                        // With no root view the lifted comparison of null against an enum value is
                        // false, so no tab reports checked.
                        return RootDesignerView?.SelectedDesignerTab == DesignerTab.Script;
                    case DesignerAction.ToggleViewGrid:
                        // Example: with no report loaded _rootDesigner is null, so the result is
                        // DesignSettings.DrawGrid rather than a per-report value.
                        return _rootDesigner?.ReportDesigner.DrawGrid ?? DesignSettings.DrawGrid;
                    case DesignerAction.ToggleSnapToGrid:
                        return _rootDesigner?.ReportDesigner.SnapToGrid ?? DesignSettings.SnapGrid;
                    case DesignerAction.ToggleSnapToLines:
                        return _rootDesigner?.ReportDesigner.SnapToLines ?? DesignSettings.SnapLines;
                    case DesignerAction.ToggleDimensionLines:
                        return _rootDesigner?.ReportDesigner.DimensionLines ?? DesignSettings.ShowDimensionLines;
                    case DesignerAction.EditDesigner:
                        return RootDesignerView?.SelectedDesignerTab == DesignerTab.Designer;
                    case DesignerAction.EditPreview:
                        return RootDesignerView?.SelectedDesignerTab == DesignerTab.Preview;
                    case DesignerAction.MouseModeSelect:
                        return _rootDesigner?.BehaviorService.MouseMode == MouseMode.Select;
                    case DesignerAction.MouseModePan:
                        return _rootDesigner?.BehaviorService.MouseMode == MouseMode.Pan;
                    case DesignerAction.OpenChartWizard:
                        // The chart wizard always reports checked, independent of any state.
                        return true;
                    default:
                        return CmdTarget?.QueryStatus(Map(a)).IsSelected == true;

                }
            }

            /// <summary>
            /// Order matters here. Tab switches, lock-controls and the four wizards are always
            /// enabled. Page header and footer are then ruled out in special cases, SetMasterReport
            /// asks the command processor, and everything else asks the command handler.
            /// </summary>
            public bool QueryActionEnabled(DesignerAction a)
            {
                if (a == DesignerAction.EditDesigner ||
                    a == DesignerAction.EditScript ||
                    a == DesignerAction.EditPreview ||
                    a == DesignerAction.FormatLockControls)
                    return true;

                if (a == DesignerAction.OpenTableWizard ||
                    a == DesignerAction.OpenTablixWizard ||
                    a == DesignerAction.OpenChartWizard ||
                    a == DesignerAction.OpenDataRegionWizard)
                    return true;
                // Page header and footer are disabled with no root designer, in dashboard mode, or
                // when the report names a master report. Example: MasterReport "Main" is
                // non-empty, so both return false. Short-circuiting guarantees _rootDesigner is
                // non-null before PageReport is read.
                if ((a == DesignerAction.PageHeader || a == DesignerAction.PageFooter) && (_rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard || !string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport)))
                    return false;

                if (a == DesignerAction.SetMasterReport)
                {
                    // Master-report assignment is never enabled in dashboard mode or without a
                    // root designer, before the processor is consulted.
                    if (_rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard)
                        return false;

                    var command = _commandProcessor?.GetCommandState(Map(a));
                    // A missing processor or missing command state both count as disabled.
                    return command != null && command.Enabled;
                }

                // Falls back to the command handler; a null handler or an unknown command gives
                // false.
                return CmdTarget?.QueryStatus(Map(a)).IsEnabled == true;
            }

            public bool QueryActionVisible(DesignerAction a)
            {
                // Page header and footer are hidden under the same conditions as in
                // QueryActionEnabled, except that a set master report does not hide them.
                if ((a == DesignerAction.PageHeader || a == DesignerAction.PageFooter) && (_rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard))
                    return false;

                if (a == DesignerAction.ReportParts)
                {
                    // Report-parts visibility is owned by the command processor, and no processor
                    // or no state means hidden.
                    var command = _commandProcessor?.GetCommandState(Map(a));
                    return command?.Visible == true;
                }
                // Slicers are visible only when the root designer has them enabled; without a root
                // designer they are hidden.
                if (a == DesignerAction.ReportSlicers)
                    return _rootDesigner?.ReportDesigner.SlicersEnabled ?? false;
                // Every other action is always visible.
                return true;
            }

            /// <summary>
            /// Grid mode is read from the designer settings, with DesignSettings as the fallback.
            /// Every other value is obtained by executing the mapped command with null arguments
            /// and reading its out result. Color commands return their first string parsed by
            /// ColorFromString; other commands return the first element or null.
            /// </summary>
            public object QueryActionValue(DesignerAction a)
            {
                if (a == DesignerAction.GridMode)
                    return (_rootDesigner?.ReportDesigner.GridMode) ?? DesignSettings.GridMode;
                if (CmdTarget == null)
                    return null;
                // This executes the command purely to read its current value; no argument array is
                // passed.
                CmdTarget.Execute(Map(a), null, out var result);
                if ((a == DesignerAction.FormatLineColor
                    || a == DesignerAction.FormatForeColor
                    || a == DesignerAction.FormatBackColor)
                    && result != null)
                    return DesignerUtilities.ColorFromString(result.OfType<string>().FirstOrDefault());
                if (result == null)
                    return null;
                // Cast<object> on the result throws if any element is not an object, so the first
                // element is returned as is.
                return result.Cast<object>().FirstOrDefault();
            }

            public DesignerTab ActiveTab
            {
                // With no root view the designer tab is reported, and the setter below is ignored.
                get => RootDesignerView?.SelectedDesignerTab ?? DesignerTab.Designer;
                set
                {
                    if (RootDesignerView != null)
                        RootDesignerView.SelectedDesignerTab = value;
                }
            }

            /// <summary>
            /// Subscriptions are forwarded to the tab controller of the current view. A handler
            /// added while no view exists is not stored anywhere and will never be called, even
            /// after a view appears.
            /// </summary>
            public event EventHandler ActiveTabChanged
            {
                add
                {
                    if (RootDesignerView != null)
                        RootDesignerView.DesignerTabController.SelectionChanged += value;
                }
                remove
                {
                    if (RootDesignerView != null)
                        RootDesignerView.DesignerTabController.SelectionChanged -= value;
                }
            }

            public event Action ReloadReportEvent
            {
                // Handlers accumulate in reloadReportHandler; raising the event is done elsewhere
                // through that field.
                add { reloadReportHandler += value; }
                remove { reloadReportHandler -= value; }
            }

            public bool IsDirty
            {
                // Reports false when no loader is present.
                get => Loader?.IsDirty == true;
                set
                {
                    // Setting true marks the document changed by sending a change notification
                    // with all-null arguments; setting false has no effect here.
                    if (value)
                        Loader?.OnDesignerChanged(this, new ComponentChangedEventArgs(null, null, null, null));
                }
            }

            /// <summary>
            /// Resolved on every access; null when the root designer is absent, is not an
            /// IRootDesigner, or its default view is of another type.
            /// </summary>
            private ReportDefinitionDesignerView RootDesignerView => (_rootDesigner as IRootDesigner)?.GetView(ViewTechnology.Default) as ReportDefinitionDesignerView;
            private ICommandHandler CmdTarget
            {
                get
                {
                    // The handler is looked up again whenever the cache is empty or holds the
                    // NullTarget placeholder, so a handler registered with the host later is
                    // picked up on the next access.
                    if (_commandTarget == null || _commandTarget is DdrReportImpl.NullTarget)
                    {
                        if (_designer._host is IServiceProvider serviceProvider)
                            _commandTarget = (ICommandHandler)serviceProvider.GetService(typeof(ICommandHandler)) ?? NullTarget.Instance;
                    }
                    return _commandTarget;
                }
            }
            /// <summary>
            /// Throws InvalidCastException if the designer's loader is not a ReportDocument.
            /// </summary>
            private ReportDocument Loader => (ReportDocument)_designer._loader;

            // Menu commands
            internal static CommandID Map(DesignerAction a)
            {
                // Unknown actions map to ComponentCommand.Empty rather than failing.
                InitActionsMap();
                return __actionsMap.TryGetValue(a, out var result) ? result : ComponentCommand.Empty;
            }

            private static void InitActionsMap()
            {
                // The table is built once, on the first call to Map or ReverseMap, and reused
                // afterwards.
                if (__actionsMap != null)
                    return;

                // Most actions map to their own command, but the two bring-to-front actions share
                // StandardCommands.BringToFront and the two send-to-back actions share
                // StandardCommands.SendToBack.
                __actionsMap = new Dictionary<DesignerAction, CommandID>
                {
                    { DesignerAction.EditCopy, StandardCommands.Copy },
                    { DesignerAction.EditCut, StandardCommands.Cut },
                    { DesignerAction.EditPaste, StandardCommands.Paste },
                    { DesignerAction.EditDelete, StandardCommands.Delete },
                    { DesignerAction.EditRedo, StandardCommands.Redo },
                    { DesignerAction.EditUndo, StandardCommands.Undo },
                    { DesignerAction.SelectAll, StandardCommands.SelectAll },
                    { DesignerAction.ZoomIn, ComponentCommand.ZoomIn },
                    { DesignerAction.ZoomOut, ComponentCommand.ZoomOut },
                    { DesignerAction.ZoomActual, ComponentCommand.ZoomReset },
                    { DesignerAction.ZoomValue, ComponentCommand.ZoomValue },
                    { DesignerAction.FormatAlignBottom, StandardCommands.AlignBottom },
                    { DesignerAction.FormatAlignCenter, StandardCommands.AlignVerticalCenters },
                    { DesignerAction.FormatAlignLeft, StandardCommands.AlignLeft },
                    { DesignerAction.FormatAlignMiddle, StandardCommands.AlignHorizontalCenters },
                    { DesignerAction.FormatAlignRight, StandardCommands.AlignRight  },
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

                    { DesignerAction.FormatFontBold, ComponentCommand.Bold },
                    { DesignerAction.FormatFontItalic, ComponentCommand.Italic },
                    { DesignerAction.FormatFontUnderline, ComponentCommand.Underline },
                    { DesignerAction.FormatTextAlignLeft, ComponentCommand.JustifyLeft },
                    { DesignerAction.FormatTextAlignRight, ComponentCommand.JustifyRight },
                    { DesignerAction.FormatTextAlignCenter, ComponentCommand.JustifyCenter },
                    { DesignerAction.FormatTextAlignJustify, ARMenuCommands.FullJustify },
                    { DesignerAction.FormatTextAlignTop, ComponentCommand.JustifyTop },
                    { DesignerAction.FormatTextAlignMiddle, ComponentCommand.JustifyMiddle },
                    { DesignerAction.FormatTextAlignBottom, ComponentCommand.JustifyBottom },
                    { DesignerAction.FormatStyle, ComponentCommand.StyleName },
                    { DesignerAction.FormatFontName, ComponentCommand.FontName },
                    { DesignerAction.FormatFontSize, ComponentCommand.FontSize },

                    { DesignerAction.BordersNone, ComponentCommand.NoBorder },
                    { DesignerAction.BorderTop, ComponentCommand.TopBorder },
                    { DesignerAction.BorderBottom, ComponentCommand.BottomBorder },
                    { DesignerAction.BorderLeft, ComponentCommand.LeftBorder },
                    { DesignerAction.BorderRight, ComponentCommand.RightBorder },
                    { DesignerAction.BordersAll, ComponentCommand.BordersAll },
                    { DesignerAction.FormatLineColor, ComponentCommand.BorderColor },
                    { DesignerAction.FormatForeColor, ComponentCommand.ForeColor },
                    { DesignerAction.FormatBackColor, ComponentCommand.BackColor },

                    { DesignerAction.ReportParams, ComponentCommand.ReportParams },
                    { DesignerAction.ReportSlicers, ComponentCommand.ReportSlicers },
                    { DesignerAction.ReportParts, ComponentCommand.ReportParts },
                    { DesignerAction.ReportImages, ComponentCommand.ReportImages },
                    { DesignerAction.ReportProperties, ComponentCommand.ReportProperties },
                    { DesignerAction.StyleSheetEditor, ComponentCommand.StyleSheetEditor },

                    { DesignerAction.HeadingLevel, ComponentCommand.HeadingLevel },

                    { DesignerAction.ConvertToMaster, ComponentCommand.ConvertToMaster },
                    { DesignerAction.SetMasterReport, ComponentCommand.SetMasterReport },
                    { DesignerAction.PageHeader, ComponentCommand.PageHeader },
                    { DesignerAction.PageFooter, ComponentCommand.PageFooter },
                    { DesignerAction.ReportSection, ComponentCommand.AddReportSection },

                    { DesignerAction.EditDesigner, ComponentCommand.ViewLayout },
                    { DesignerAction.EditScript, ComponentCommand.ViewCode },
                    { DesignerAction.EditPreview, ComponentCommand.ViewPreview },
                    { DesignerAction.GridMode, ComponentCommand.GridMode },
                    { DesignerAction.ToggleViewGrid, ComponentCommand.ToggleViewGrid },
                    { DesignerAction.ToggleDimensionLines, ComponentCommand.ToggleDimensionLines },
                    { DesignerAction.ToggleSnapToGrid, ComponentCommand.ToggleSnapToGrid },
                    { DesignerAction.ToggleSnapToLines, ComponentCommand.ToggleSnapToLines },

                    { DesignerAction.MouseModeSelect, ComponentCommand.MouseModeSelect },
                    { DesignerAction.MouseModePan, ComponentCommand.MouseModePan },

                    { DesignerAction.ForeColorDlg, ARMenuCommands.ForeColorDlg },
                    { DesignerAction.BackColorDlg, ARMenuCommands.BackColorDlg },
                    { DesignerAction.AddLayer, ComponentCommand.AddLayer },
                    { DesignerAction.DeleteLayer, ComponentCommand.DeleteLayer },

                    { DesignerAction.LayerBringToFront, ComponentCommand.LayerBringToFront },
                    { DesignerAction.LayerSendToBack, ComponentCommand.LayerSendToBack },

                    { DesignerAction.LayerSetActive, ComponentCommand.LayerSetActive },

                    { DesignerAction.OpenChartWizard, ComponentCommand.OpenChartWizard }
                };
            }

            /// <summary>
            /// Returns null for any CommandID not found in the reverse table.
            /// </summary>
            internal static DesignerAction? ReverseMap(CommandID a)
            {
                InitReverseActionsMap();
                return __reverseActionsMap.TryGetValue(a, out var result) ? result : (DesignerAction?)null;
            }

            private static void InitReverseActionsMap()
            {
                if (__reverseActionsMap != null)
                    return;

                // The forward table must exist first because the reverse table is derived from it.
                InitActionsMap();
                __reverseActionsMap = new Dictionary<CommandID, DesignerAction>();
                // Later keys overwrite earlier ones, so each shared command maps back to only one
                // action. Example: StandardCommands.BringToFront resolves to whichever of
                // FormatBringToFront and FormatOrderBringToFront is enumerated last.
                foreach (var value in __actionsMap)
                    __reverseActionsMap[value.Value] = value.Key;
            }
            /// <summary>
            /// Moves the IsDirtyChanged subscription from the current loader to the new one, so
            /// only the active document drives OnReportChanged. The designer host is then built for
            /// the new document, and the toolbox and view are prepared for it.
            /// </summary>
            private void Load(ReportDocument loader)
            {
                if (Loader != null)
                {
                    Loader.IsDirtyChanged -= OnIsDirtyChanged;
                }
                if (loader != null)
                {
                    loader.IsDirtyChanged += OnIsDirtyChanged;
                }
                // The services below are read from the host created by this call, so this must
                // come before them.
                _designer.CreateDesignerHost(loader);
                var serviceContainer = ((IServiceProvider)_designer._host).GetService(typeof(IServiceContainer)) as IServiceContainer;
                var packageService = ((IServiceProvider)_designer._host).GetService(typeof(IPackageService)) as IPackageService;
                if (serviceContainer != null)
                {
                    // The root designer builds its own toolbox only when the host offers no
                    // IPackageService.
                    if (packageService == null)
                    {
                        _rootDesigner.InitToolbox();
                    }
                    // The view's report is ensured only when a service container exists;
                    // RootDesignerView is used without a null check here.
                    RootDesignerView.EnsureReport();
                }

                // Tab button visibility is refreshed after every load, whether or not a service
                // container was found.
                SetTabButtonsVisibility();
            }

            private void OnIsDirtyChanged(object sender, EventArgs e)
            {
                // The original sender is preserved but the event args are replaced with
                // EventArgs.Empty.
                _designer.OnReportChanged(sender, EventArgs.Empty);
            }

            private void UpdateCommandsState()
            {
                // The dispatcher asks for each command's state through the processor; with no
                // processor every lookup yields null.
                _commandDispatcher?.UpdateCommandState(a => _commandProcessor?.GetCommandState(a));
            }

            private void FplTabController_SelectedPageChanging(object _, EventArgs __)
            {
                // Page switches in the FPL tab controller are relayed to the loader, before and
                // after the change.
                Loader.OnSelectedPageChanging();
            }

            private void FplTabController_SelectedPageChanged(object _, EventArgs __)
            {
                Loader.OnSelectedPageChanged();
            }

            private void TabControl_SelectedTabChanged(object sender, CurrentTabChangedEventArgs e)
            {
                try
                {
                    // Each tab switch flushes pending edits into the document first.
                    Loader.Flush();
                }
                catch (MasterReportNotFoundException)
                {
                    // A missing master report is reported to the user only when the newly active
                    // tab is Preview; on other tabs the exception is swallowed. Other exceptions
                    // from Flush propagate and skip the notification below.
                    if (_designer.ActiveTab == DesignerTab.Preview)
                        (_rootDesigner.DesignerHost.GetService(typeof(IUIService)) as IUIService).ShowError(Resources.CommonResources.UnableToLoadMasterReportException);
                }
                // The tab-changed notification still fires after a caught master-report failure
                // and carries the tab now active.
                var designerTabChangedEventArgs = new DesignerTabChangedEventArgs(ActiveTab);
                ((GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService)_designer).OnDesignerTabChanged(designerTabChangedEventArgs);
            }
        }

    }
}
