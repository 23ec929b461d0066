/*
 * Connects report conversion and master-report commands to the page-report designer view, and
 * builds the designer's WinForms menu and tool strips. A conversion produces new report XML.
 * ReloadReport loads that XML back into the view, marks it dirty, raises a report-load layout
 * change and asks any package service to reload. DdrReportImplCommandProcessor maps command IDs to
 * execute handlers and to state predicates such as ConversionStatusCheck, which read the shared
 * _rootDesigner and return early when it is null. ToolStripHandler builds the requested strips,
 * subscribes their events, records them in _toolStrips and refreshes them through UpdateToolBars.
 */
using ComponentCommand = GrapeCity.ActiveReports.Design.Win.Internal.ReportDesignerCommands;
namespace GrapeCity.ActiveReports.Design {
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
    using ReportDesignMode = GrapeCity.ActiveReports.Design.DesignMode;

    public partial class Designer : UserControl, IUIService, IARDesignerService {
        internal sealed partial class DdrReportImpl : IReportDesignerView {
            /// <summary>
            /// Produces master-report XML from the current page report and reloads the view from
            /// it. In the mode's default (zero) value, the converter output is replaced: the report
            /// is downgraded in place and serialized to RDL instead.
            /// </summary>
            private void ConvertReport() {
                if (_rootDesigner == null) return;

                var xml = ReportConverter.ConvertCplToMaster(_rootDesigner.PageReport);

                // default(ReportDesignMode) is the enum's zero value. Only that mode takes the
                // downgrade-and-serialize branch.
                if (_rootDesigner.Mode == default(ReportDesignMode)) {
                    ReportExtensions.Downgrade(_rootDesigner.PageReport.Report);
                    xml = _rootDesigner.PageReport.ToRdlString();
                }

                // Whichever XML was chosen above replaces the loaded report. Any unsaved in-memory
                // state is rebuilt from this string.
                ReloadReport(xml);
            }

            /// <summary>
            /// Reloads the view from an XML string by wrapping its UTF-8 bytes in a memory stream
            /// and passing it to Load with the current document path. Afterwards it marks the
            /// document dirty and notifies listeners.
            /// </summary>
            private void ReloadReport(string xml) {
                // VSHosted is read once, so the finally block shows the designer only if this
                // method hid it, even if the flag changes during the load.
                var vsHosted = _rootDesigner.VSHosted;
                if (vsHosted) {
                    // The designer is hidden during the load when hosted. The finally block shows
                    // it again even if Load throws.
                    _designer.Hide();
                }

                try {
                    // The stream is disposed as soon as Load returns, so Load has to read
                    // everything it needs before returning.
                    using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml))) {
                        Load(stream, _docPath, null);
                    }

                    // The reloaded content has not been saved to _docPath, so the document is
                    // flagged as modified.
                    IsDirty = true;

                    // Notify designer about layout changes to update all context menu items.
                    ((IARDesignerService)_designer).OnLayoutChanged(LayoutChangeType.ReportLoad);

                    // When the host provides no IPackageService, the active-document reload is
                    // skipped and the method still completes normally.
                    var packageService = _designer.DesignerHost.GetService(typeof(IPackageService)) as IPackageService;
                    if (packageService != null) {
                        packageService.ReloadActiveDocument();
                    }
                } finally {
                    if (vsHosted) {
                        _designer.Show();
                    }
                }
            }

            /// <summary>
            /// Command handler that answers every execute and status query with UnsupportedCommand.
            /// It has no state, so one shared Instance is enough.
            /// </summary>
            private sealed class NullTarget : ICommandHandler {
                public static readonly ICommandHandler Instance = new NullTarget();

                public CommandStatus Execute(CommandID commandID, ICollection selection, out ICollection output) {
                    // An empty array rather than null, so callers can enumerate the output without
                    // a null check.
                    output = new object[0];
                    return CommandStatus.UnsupportedCommand;
                }

                CommandStatus ICommandHandler.QueryStatus(CommandID commandID) { return CommandStatus.UnsupportedCommand; }
            }

            /// <summary>
            /// Command processor for this view. It binds the ConvertToMaster and SetMasterReport
            /// execute handlers and registers the state predicates that enable them.
            /// </summary>
            private sealed class DdrReportImplCommandProcessor : StandardCommandProcessor {
                private readonly DdrReportImpl _impl;

                public DdrReportImplCommandProcessor(DdrReportImpl impl) {
                    _impl = impl;
                    InitializeHandlersMap();
                }

                /// <summary>
                /// Registers two execute handlers and three state handlers. The execute lambdas
                /// ignore their argument and call straight into the owning view.
                /// </summary>
                private void InitializeHandlersMap() {
                    // Local helper that turns a CommandID predicate into a parameterless Func
                    // bound to that ID. The same Func is passed for the first two state arguments,
                    // and a constant false for the third.
                    void StateHandler(CommandID r, System.Func<CommandID, bool> fn) {
                        var t = r;
                        Func<bool> s = () => fn.Invoke(t);
                        AddStateHandler(t, s, s, ConstantFunc(false));
                    }

                    AddMenuCommandHandler(ComponentCommand.ConvertToMaster, a => _impl.ConvertReport());
                    AddMenuCommandHandler(ComponentCommand.SetMasterReport, a => _impl.SetMasterReport());

                    // Both conversion commands share one predicate, which tells them apart by
                    // command ID.
                    StateHandler(ComponentCommand.ConvertToMaster, _impl.ConversionStatusCheck);
                    StateHandler(ComponentCommand.SetMasterReport, _impl.ConversionStatusCheck);
                    // ReportParts gets only a state handler here; this processor binds no execute
                    // handler for it.
                    StateHandler(ComponentCommand.ReportParts, _impl.ReportPartsStatusCheck);
                }
            }

            /// <summary>
            /// Registers this view's menu commands with an IMenuCommandService and routes their
            /// invocation to the supplied invokeHandler.
            /// </summary>
            private sealed class DdrReportImplCommandDispatcher : MenuCommandDispatcherBase {
                public DdrReportImplCommandDispatcher(IMenuCommandService mcs, Action<CommandID> invokeHandler) : base(mcs) {
                    InitializeMenuCommandService(invokeHandler);
                }

                public override void InitializeMenuCommandService(Action<CommandID> invokeHandler) {
                    // Without a menu command service, nothing is registered and the call is a
                    // no-op.
                    if (_mcs == null) return;

                    // The command list is cleared and refilled on each call, so calling this again
                    // re-registers commands instead of adding a second copy.
                    RemoveCommands();
                    // Only ConvertToMaster is added through this dispatcher; SetMasterReport is
                    // not registered here.
                    _menuCommands.Add(CreateMenuCommand(ComponentCommand.ConvertToMaster, invokeHandler));

                    foreach (var menuCommand in _menuCommands) {
                        _mcs.AddCommand(menuCommand);
                    }
                }
            }

            /// <summary>
            /// Runs the data wizard through the report explorer registered in the host's service
            /// container under ITreeView. If no such explorer exists, it creates a temporary
            /// explorer for this call.
            /// </summary>
            public void RunDataWizard() {
                if (_rootDesigner?.DesignerHost == null) return;
                var serviceContainer = _rootDesigner.DesignerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
                if (serviceContainer == null) return;

                // The as-cast yields null when the ITreeView service is missing or is not a
                // ReportExplorer2. Both cases fall through to the temporary explorer.
                var reportExplorer = serviceContainer.GetService(typeof(ITreeView)) as ReportExplorer2;
                if (reportExplorer != null) {
                    reportExplorer.RunDataWizard();
                    return;
                }
                {
                    // The temporary explorer gets the designer's credentials cache and report
                    // designer. It is disposed as soon as the wizard returns.
                    using (var reportExplorer2 = new ReportExplorer2(_designer.GetCredentialsCacheService())) {
                        reportExplorer2.ReportDesigner = _designer;
                        reportExplorer2.RunDataWizard();
                    }
                }
            }

            /// <summary>
            /// Decides whether the two conversion commands are enabled. Every command is false with
            /// no root designer, in Dashboard mode, for an FPL report, or when the master content
            /// service reports a master. Otherwise SetMasterReport is always true. ConvertToMaster
            /// is true only while the report's MasterReport is null or empty; for example, a report
            /// that already names a master enables SetMasterReport but not ConvertToMaster.
            /// </summary>
            private bool ConversionStatusCheck(CommandID id) {
                if (_rootDesigner == null || _rootDesigner.Mode == ReportDesignMode.Dashboard) return false;

                if (!DesignerUtilities.IsFplReport(_rootDesigner.PageReport) && !_masterContentService.IsMaster) {
                    return id.ID == ComponentCommand.SetMasterReport.ID || string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport);
                }

                return false;
            }

            /// <summary>
            /// Returns true only for a non-FPL report in the default (zero) mode, and then only if
            /// DesignerUtilities allows multi-section reports for this designer. Every other case
            /// is false.
            /// </summary>
            private bool ConversionToMultiSectionStatusCheck(CommandID id) {
                if (_rootDesigner == null) return false;

                var isFpl = DesignerUtilities.IsFplReport(_rootDesigner.PageReport);
                if (_rootDesigner.Mode == default(ReportDesignMode) && !isFpl) {
                    return DesignerUtilities.IsMultiSectionReportsAllowed(_designer);
                }

                return false;
            }

            /// <summary>
            /// Enables ReportParts only for a non-FPL report in MultiSection mode that neither
            /// references a master report nor is itself a master. Each failed condition returns
            /// false at once.
            /// </summary>
            private bool ReportPartsStatusCheck(CommandID id) {
                if (_rootDesigner == null) return false;
                if (DesignerUtilities.IsFplReport(_rootDesigner.PageReport)) return false;
                if (_rootDesigner.Mode != ReportDesignMode.MultiSection) return false; // Only from MSR
                if (!string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport) || _rootDesigner.PageReport.Report.IsMaster) return false;
                return true;
            }

            /// <summary>
            /// Hands master-report selection to MasterReportSetter, passing Load so it can reload
            /// the view itself.
            /// </summary>
            private void SetMasterReport() {
                if (_rootDesigner == null) return;

                MasterReportSetter.SetMasterReport(_rootDesigner, _designer, Load, out var created);
                // reloadReportHandler is invoked only when the setter reports that it created
                // something, and only if a handler is attached.
                if (created) {
                    reloadReportHandler?.Invoke();
                }

                // The document is marked dirty whether or not anything was created.
                IsDirty = true;
            }

            /// <summary>
            /// Flips a boolean shadow property on the designed report. A null value is left
            /// untouched.
            /// </summary>
            private void ToggleShadowProperty(string propertyName) {
                if (_rootDesigner == null) return;

                var shadowPropDesc = _rootDesigner.ReportDesigner.ShadowProperties[propertyName];
                var val = shadowPropDesc.GetValue(_rootDesigner.ReportDesigner.Report);

                if (val == null) return;
                // The cast requires the stored value to be a bool; any other non-null type throws
                // InvalidCastException.
                shadowPropDesc.SetValue(_rootDesigner.ReportDesigner.Report, !(bool)val);
            }

            /// <summary>
            /// Set grid mode
            /// </summary>
            /// <param name="param">GridMode, if null - switch grid mode</param>
            private void SetGridMode(object param) {
                // With no root designer, only DesignSettings.GridMode is updated. A null param
                // then does nothing, because there is no current value to toggle.
                if (_rootDesigner == null) {
                    if (param != null) DesignSettings.GridMode = (GridMode)param;
                    return;
                }

                var shadowPropDesc = _rootDesigner.ReportDesigner.ShadowProperties["GridMode"];
                var report = _rootDesigner.ReportDesigner.Report;

                // With a null param the mode toggles: Dots becomes Lines and Lines becomes Dots.
                // Any other GridMode value, or a value that is not a GridMode, is left unchanged.
                if (param == null) {
                    // switch mode
                    var val = shadowPropDesc.GetValue(report);
                    if (!(val is GridMode gridMode)) return;

                    switch (gridMode) {
                        case GridMode.Dots:
                            shadowPropDesc.SetValue(report, GridMode.Lines);
                            break;
                        case GridMode.Lines:
                            shadowPropDesc.SetValue(report, GridMode.Dots);
                            break;
                    }
                } else {
                    // set specified mode
                    shadowPropDesc.SetValue(report, (GridMode)param);
                }
            }

            /// <summary>
            /// Pairs the owning view with a drop request. Both public fields must be set before
            /// CreateItem is called.
            /// </summary>
            internal sealed class WizardContext {
                public DdrReportImpl Owner;
                public DropItemRequest args;

                internal PageReportModel.ReportItem CreateItem(Type defaultType) {
                    // Uses the request's ReportItemType when it is present, otherwise defaultType.
                    // The item is created through the owner's designer host.
                    return DesignerUtilities.CreateReportItem(Owner._designer.DesignerHost, args.ReportItemType ?? defaultType);
                }
            }
        }

        internal sealed partial class ToolStripHandler : IDisposable {
            private readonly Designer _designer;
            /// <summary>
            /// Every strip returned by CreateToolStrips is appended here.
            /// </summary>
            private readonly List<ToolStrip> _toolStrips = new List<ToolStrip>();
            private ToolStripComboBox _zoomToolStrip;
            private readonly ICommandsStateNotifier _commandsStatus;
            /// <summary>
            /// Filled in the constructor with six actions: style, font size, font name, zoom value,
            /// foreground colour and background colour.
            /// </summary>
            private readonly DesignerAction[] _designerActionsHandledByToolStripItem;

            /// <summary>
            /// Throws on a null designer. The host must supply an ICommandsStateNotifier: a missing
            /// service makes the event subscription throw NullReferenceException, and a wrong type
            /// makes the cast throw.
            /// </summary>
            public ToolStripHandler(Designer designer) {
                if (designer == null) {
                    throw new ArgumentNullException("designer");
                }

                _designer = designer;
                _commandsStatus = (ICommandsStateNotifier)_designer.DesignerHost.GetService(typeof(ICommandsStateNotifier));
                _commandsStatus.CommandsStateChanged += OnCommandsStateChanged;
                _designerActionsHandledByToolStripItem = new[] { DesignerAction.FormatStyle, DesignerAction.FormatFontSize, DesignerAction.FormatFontName,
                  DesignerAction.ZoomValue, DesignerAction.FormatForeColor, DesignerAction.FormatBackColor
                };
            }

            /// <summary>
            /// Builds one strip per requested kind, in request order, and names each one for
            /// accessibility. It subscribes events on every strip, tracks them and refreshes their
            /// state before returning them.
            /// </summary>
            public IList<ToolStrip> CreateToolStrips(IEnumerable<DesignerToolStrips> stripsToCreate) {
                var strips = new List<DesignerToolStrips>(stripsToCreate);
                var retval = new List<ToolStrip>();
                foreach (var stripToCreate in stripsToCreate) {
                    ToolStrip toolStrip;

                    switch (stripToCreate) {
                        // All returns at once with the eight standard strips, so the result holds
                        // only those. For example, {Zoom, All} returns just the eight from All.
                        case DesignerToolStrips.All:
                            return CreateToolStrips(new[] { DesignerToolStrips.Menu, DesignerToolStrips.Report, DesignerToolStrips.Edit, DesignerToolStrips.Undo, DesignerToolStrips.Zoom, DesignerToolStrips.Borders, DesignerToolStrips.Format, DesignerToolStrips.Layout });
                        case DesignerToolStrips.Menu:
                            // The Menu kind is a MenuStrip holding the File, Edit and Report
                            // top-level menus.
                            toolStrip = New<MenuStrip>(CreateMenuItems(_designer));
                            break;
                        case DesignerToolStrips.Report:
                            toolStrip = New<ToolStrip>(new ToolStripItem[] {
                                NewEnabledButton(CommonResources.cbNew, Images.CmdNewReport, DesignerAction.NewReport),
                                NewEnabledButton(CommonResources.cbOpen, Images.CmdOpen, DesignerAction.FileOpen),
                                NewEnabledButton(CommonResources.cbSave, Images.CmdSave, DesignerAction.FileSave),
                            });
                            break;
                        case DesignerToolStrips.Edit:
                            toolStrip = New<ToolStrip>(new ToolStripItem[] {
                                NewEnabledButton(CommonResources.cbCut, Images.CmdCut, DesignerAction.EditCut),
                                NewEnabledButton(CommonResources.cbCopy, Images.CmdCopy, DesignerAction.EditCopy),
                                NewEnabledButton(CommonResources.cbPaste, Images.CmdPaste, DesignerAction.EditPaste),
                                NewEnabledButton(CommonResources.cbDelete, Images.CmdDelete, DesignerAction.EditDelete),
                            });
                            break;
                        case DesignerToolStrips.Undo:
                            toolStrip = New<ToolStrip>(new ToolStripItem[]
                                                       {NewEnabledButton(CommonResources.cbUndo, Images.CmdUndo, DesignerAction.EditUndo),
                                                        NewEnabledButton(CommonResources.cbRedo, Images.CmdRedo, DesignerAction.EditRedo),});
                            break;
                        case DesignerToolStrips.Zoom:
                            toolStrip =
                              New<ToolStrip>(
                                new ToolStripItem[] {
                                    NewEnabledButton(CommonResources.ZoomOut, Images.CmdZoomOut, DesignerAction.ZoomOut),
                                    NewEnabledButton(CommonResources.ZoomIn, Images.CmdZoomIn, DesignerAction.ZoomIn),
                                    CreateZoomCombo(),
                                    NewSeparator,
                                    NewEnabledButton(CommonResources.cbActualSize, Images.CmdActualSize, DesignerAction.ZoomActual)
                                });
                            break;
                        case DesignerToolStrips.Borders:
                            // Every border button is created through NewDisabledButton, unlike the
                            // Report, Edit and Undo buttons.
                            toolStrip = New<ToolStrip>(new ToolStripItem[]
                                                       {
                                                         NewDisabledButton(CommonResources.cbBordersNone, Images.CmdNoBorders, DesignerAction.BordersNone),
                                                         NewDisabledButton(CommonResources.cbBordersAll, Images.CmdOutBorders, DesignerAction.BordersAll),
                                                         NewDisabledButton(CommonResources.cbBorderTop, Images.CmdTopBorder, DesignerAction.BorderTop),
                                                         NewDisabledButton(CommonResources.cbBorderBottom, Images.CmdBottomBorder, DesignerAction.BorderBottom),
                                                         NewDisabledButton(CommonResources.cbBorderLeft, Images.CmdLeftBorder, DesignerAction.BorderLeft),
                                                         NewDisabledButton(CommonResources.cbBorderRight, Images.CmdRightBorder, DesignerAction.BorderRight),
                                                       });
                            break;
                        case DesignerToolStrips.Format:
                            // The font-settings items are built from the designer host.
                            toolStrip = New<ToolStrip>(CreateToolsFontSettings(_designer.DesignerHost));
                            break;
                        case DesignerToolStrips.Layout:
                            toolStrip = New<ToolStrip>(CreateLayoutToolStrips());
                            break;
                        default:
                            // An undefined enum value throws before any strip is subscribed or
                            // tracked.
                            throw new InvalidEnumArgumentException("stripsToCreate", (int)stripToCreate, typeof(DesignerToolStrips));
                    }
                    // The name is "toolStrip" plus the enum name, for example "toolStripZoom".
                    toolStrip.AccessibleName = "toolStrip" + stripToCreate.ToString();
                    retval.Add(toolStrip);
                }
                // Subscription happens only after every strip is built, so a throw in the loop
                // above leaves no strip subscribed.
                foreach (var toolStrip in retval) {
                    SubscribeEvents(toolStrip);
                    // The Disposed handler casts the sender back to ToolStrip and unsubscribes its
                    // events.
                    toolStrip.Disposed += (_, __) => UnsubscribeEvents((ToolStrip)_);
                }
                _toolStrips.AddRange(retval);
                // Runs after the new strips are added to _toolStrips, so their initial state is
                // refreshed along with the existing ones.
                UpdateToolBars();
                return retval;
            }

            /// <summary>
            /// Layout strip order: align to grid; the left, center and right alignments; the top,
            /// middle and bottom alignments; the sizing and spacing buttons, created disabled; then
            /// bring to front and send to back. NewSeparator splits the groups.
            /// </summary>
            private static IEnumerable<ToolStripItem> CreateLayoutToolStrips() {
                return new ToolStripItem[] {
                  NewEnabledButton(CommonResources.cbAlignToGrid, Images.CmdAlignToGrid, DesignerAction.FormatAlignToGrid),
                  NewSeparator,

                  NewEnabledButton(CommonResources.cbAlignLefts, Images.CmdAlignLeft, DesignerAction.FormatAlignLeft),
                  NewEnabledButton(CommonResources.cbAlignCenters, Images.CmdAlignVerticalCenters, DesignerAction.FormatAlignCenter),
                  NewEnabledButton(CommonResources.cbAlignRights, Images.CmdAlignRight, DesignerAction.FormatAlignRight),
                  NewSeparator,
                  NewEnabledButton(CommonResources.cbAlignTops, Images.CmdAlignTop, DesignerAction.FormatAlignTop),
                  NewEnabledButton(CommonResources.cbAlignMiddles, Images.CmdAlignHorizontalCenters, DesignerAction.FormatAlignMiddle),
                  NewEnabledButton(CommonResources.cbAlignBottoms, Images.CmdAlignBottom, DesignerAction.FormatAlignBottom),
                  NewSeparator,

                  NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControlWidth, Images.CmdSizeToControlWidth, DesignerAction.FormatSizeSameWidth),
                  NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControlHeight, Images.CmdSizeToControlHeight, DesignerAction.FormatSizeSameHeight),
                  NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControl, Images.CmdSizeToControl, DesignerAction.FormatSizeBoth),
                  NewDisabledButton(CommonResources.cbSizeToGrid, Images.CmdSizeToGrid, DesignerAction.FormatSizeToGrid),
                  NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceMakeEqual, Images.CmdHorizSpaceMakeEqual, DesignerAction.FormatSpaceEquallyHorizontal),
                  NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceIncrease, Images.CmdHorizSpaceIncrease, DesignerAction.FormatSpaceIncreaseHorizontal),
                  NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceDecrease, Images.CmdHorizSpaceDecrease, DesignerAction.FormatSpaceDecreaseHorizontal),
                  NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceConcatenate, Images.CmdHorizSpaceConcatenate, DesignerAction.FormatSpaceRemoveHorizontal),
                  NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceMakeEqual, Images.CmdVertSpaceMakeEqual, DesignerAction.FormatSpaceEquallyVertical),
                  NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceIncrease, Images.CmdVertSpaceIncrease, DesignerAction.FormatSpaceIncreaseVertical),
                  NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceDecrease, Images.CmdVertSpaceDecrease, DesignerAction.FormatSpaceDecreaseVertical),
                  NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceConcatenate, Images.CmdVertSpaceConcatenate, DesignerAction.FormatSpaceRemoveVertical),
                  NewSeparator,
                  NewEnabledButton(CommonResources.cbBringToFront, Images.CmdBringToFront, DesignerAction.FormatOrderBringToFront),
                  NewEnabledButton(CommonResources.cbSendToBack, Images.CmdSendToBack, DesignerAction.FormatOrderSendToBack),
                };
            }

            /// <summary>
            /// Copies items into a list first, so a lazy sequence is enumerated exactly once before
            /// AddRange. Any ToolStrip subclass with a parameterless constructor, such as
            /// MenuStrip, can be built.
            /// </summary>
            private static ToolStrip New<T>(IEnumerable<ToolStripItem> items) where T : ToolStrip, new() {
                var itemsCopy = new List<ToolStripItem>(items);
                var ts = new T();
                ts.Items.AddRange(itemsCopy.ToArray());
                return ts;
            }

            /// <summary>
            /// Builds the File, Edit and Report top-level menus. Edit's Delete entry is the only
            /// one given no shortcut key.
            /// </summary>
            private static IEnumerable<ToolStripItem> CreateMenuItems(Designer designer) {
                var fileMenu = new ToolStripMenuItem(CommonResources.cbFile, null, new ToolStripItem[] {
                    NewMenuItem(CommonResources.cbNew, Images.CmdNewReport, DesignerAction.NewReport, Keys.Control | Keys.N),
                    NewMenuItem(CommonResources.cbOpen, Images.CmdOpen, DesignerAction.FileOpen, Keys.Control | Keys.O),
                    NewMenuItem(CommonResources.cbSave, Images.CmdSave, DesignerAction.FileSave, Keys.Control | Keys.S)
                });
                var editMenu = new ToolStripMenuItem(CommonResources.cbEdit, null, new ToolStripItem[] {
                    NewMenuItem(CommonResources.cbUndo, Images.CmdUndo, DesignerAction.EditUndo, Keys.Control | Keys.Z),
                    NewMenuItem(CommonResources.cbRedo, Images.CmdRedo, DesignerAction.EditRedo, Keys.Control | Keys.Y),
                    NewSeparator,
                    NewMenuItem(CommonResources.cbCut, Images.CmdCut, DesignerAction.EditCut, Keys.Control | Keys.X),
                    NewMenuItem(CommonResources.cbCopy, Images.CmdCopy, DesignerAction.EditCopy, Keys.Control | Keys.C),
                    NewMenuItem(CommonResources.cbPaste, Images.CmdPaste, DesignerAction.EditPaste, Keys.Control | Keys.V),
                    NewMenuItem(CommonResources.cbDelete, Images.CmdDelete, DesignerAction.EditDelete),
                    NewSeparator,
                    NewMenuItem(CommonResources.cbSelectAll, Images.CmdSelectAll, DesignerAction.SelectAll, Keys.Control | Keys.A)
                });
                // The Report menu comes from GetReportToolstrip for this designer, not from a
                // fixed item list like File and Edit.
                var reportMenu = GetReportToolstrip(designer);
                return new ToolStripItem[] { fileMenu, editMenu, reportMenu };
            }
        }
    }
}
