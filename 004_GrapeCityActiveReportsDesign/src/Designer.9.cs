/*
 * Converts the open report to a master report, decides which conversion commands are enabled, and
 * builds the designer's toolbars. DdrReportImpl either converts the report definition or, in
 * master mode, downgrades and serializes it. It then reloads that text through Load, marks the
 * document dirty and notifies the layout and package services. Predicate methods decide whether
 * conversion, set-master and report-parts commands are enabled, and a command processor binds
 * those command IDs to the conversion methods and predicates. ToolStripHandler listens to a
 * command state service and builds toolstrips for the requested kinds, hooking each strip's events
 * until it is disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using CommandID = System.ComponentModel.Design.CommandID;

namespace GrapeCity.ActiveReports.Design
{
    [LicenseProvider(typeof(Win.Internal.DesignerLicenseProvider)), ToolboxItem(true), ToolboxBitmap(typeof(CommonResources), "CommonResources.Designer.bmp"), LocalizedDescription("Desc_Designer")]
    public partial class Designer : UserControl, IUIService, IARDesignerService
    {
        internal sealed partial class DdrReportImpl : Win.Internal.IDdrReport
        {
            /// <summary>
            /// Turns the current report into a master-report definition and reloads it. Outside
            /// master mode the converter's output is used. In master mode the report is downgraded
            /// in place and its RDL text replaces the converted string. Without a root designer
            /// nothing happens.
            /// </summary>
            private void ConvertReport()
            {
                if (_rootDesigner == null)
                {
                    return;
                }
                string reportDefinition = ReportConverter.ConvertCplToMaster(_rootDesigner.PageReport);
                if (_rootDesigner.Mode == Design.DesignMode.Master)
                {
                    // Downgrade changes the report object, so it has to run before ToRdlString
                    // serializes that object.
                    Rdl.Tools.ReportExtensions.Downgrade(_rootDesigner.PageReport.Report);
                    reportDefinition = _rootDesigner.PageReport.ToRdlString();
                }
                ReloadReport(reportDefinition);
            }

            /// <summary>
            /// Reloads the designer from a definition string. When hosted in Visual Studio, the
            /// designer is hidden for the reload, and the finally block shows it again even if Load
            /// throws.
            /// </summary>
            private void ReloadReport(string reportDefinition)
            {
                bool flag = _rootDesigner.VSHosted;
                if (flag)
                    _designer.Hide();
                try
                {
                    // Load takes a stream, so the text is encoded as UTF-8 bytes in a memory
                    // stream, which is disposed as soon as Load returns.
                    using (System.IO.Stream stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(reportDefinition)))
                    {
                        Load(stream, _docPath, null);
                    }

                    // The reloaded content differs from the file on disk, so the document is
                    // marked dirty. Layout listeners are then told of a ReportLoad, and the
                    // package service is asked to reload the active document only when the host
                    // provides one.
                    IsDirty = true;
                    ((IARDesignerService)_designer).OnLayoutChanged((LayoutChangeType.ReportLoad));
                    var ps = _designer.DesignerHost.GetService(typeof(IPackageService)) as IPackageService;
                    ps?.ReloadActiveDocument();
                }
                finally
                {
                    if (flag)
                        _designer.Show();
                }
            }

            /// <summary>
            /// Shared state predicate for ConvertToMaster and SetMasterReport. It returns false
            /// with no root designer, in dashboard mode, for an FPL report, or when the master
            /// content service reports IsMaster. Otherwise SetMasterReport is enabled, and any
            /// other command ID only when the report names no master report. Example: MasterReport
            /// empty means both commands are enabled; MasterReport set means only SetMasterReport
            /// is.
            /// </summary>
            private bool ConversionStatusCheck(CommandID a)
            {
                if (_rootDesigner == null || _rootDesigner.Mode == Design.DesignMode.Dashboard)
                {
                    return false;
                }
                var isFplReport = Win.Internal.DesignerHelper.IsFplReport(_rootDesigner.PageReport);
                return isFplReport ? false : (_masterContentService.IsMaster ? false : a.ID == Win.Internal.ReportCommands.SetMasterReport.ID || string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport));
            }

            /// <summary>
            /// True only in master mode, for a non-FPL report, when DesignerHelper allows
            /// multi-section reports for this designer. Every other case yields false.
            /// </summary>
            private bool ConversionToMultiSectionStatusCheck(CommandID a)
            {
                if (_rootDesigner == null)
                {
                    return false;
                }
                var isFplReport = Win.Internal.DesignerHelper.IsFplReport(_rootDesigner.PageReport);
                return _rootDesigner.Mode == Design.DesignMode.Master ? (isFplReport ? false : Win.Internal.DesignerHelper.IsMultiSectionReportsAllowed(_designer)) : false;
            }

            /// <summary>
            /// Enables report parts only for a non-FPL report in multi-section mode that neither
            /// references a master report nor is itself a master.
            /// </summary>
            private bool ReportPartsStatusCheck(CommandID a)
            {
                if (_rootDesigner == null)
                {
                    return false;
                }
                var isFplReport = Win.Internal.DesignerHelper.IsFplReport(_rootDesigner.PageReport);
                if (isFplReport)
                {
                    return false;
                }
                if (_rootDesigner.Mode != Design.DesignMode.MultiSection)
                {
                    return false;
                }
                if (!string.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport) || _rootDesigner.PageReport.Report.IsMaster)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Lets MasterReportService choose and apply a master report. Load is passed as the
            /// callback it can use to reload the document. The out flag raises the
            /// section-designers-changed event, while IsDirty is set whatever the flag's value.
            /// </summary>
            private void SetMasterReport()
            {
                if (_rootDesigner == null)
                {
                    return;
                }
                Win.Internal.MasterReportService.SetMasterReport(_rootDesigner, _designer, Load, out var report);
                if (report)
                {
                    _sectionDesignersChanged?.Invoke();
                }
                IsDirty = true;
            }

            /// <summary>
            /// Flips a boolean shadow property of the report by name. A null current value leaves
            /// it unchanged, and any other non-bool value throws InvalidCastException at the cast.
            /// </summary>
            private void ToggleShadowProperty(string propertyName)
            {
                if (_rootDesigner == null)
                {
                    return;
                }
                var pd = _rootDesigner.ReportDesigner.ShadowProperties[propertyName];
                var shadowPropertyValue = pd.GetValue(_rootDesigner.ReportDesigner.Report);
                if (shadowPropertyValue == null)
                {
                    return;
                }
                pd.SetValue(_rootDesigner.ReportDesigner.Report, !(bool)shadowPropertyValue);
            }

            /// <summary>
            /// Without a root designer, a non-null argument only becomes the global GridMode
            /// option, and null does nothing. With a designer, null toggles the report's grid
            /// between Lines and Dots, and a non-null argument is cast to GridMode and stored.
            /// Example: current Dots with null args becomes Lines.
            /// </summary>
            private void SetGridMode(object args)
            {
                if (_rootDesigner == null)
                {
                    if (args != null)
                        Win.Internal.DesignerOptions.GridMode = (GridMode)args;
                    return;
                }
                var pd = _rootDesigner.ReportDesigner.ShadowProperties["GridMode"];
                var report = _rootDesigner.ReportDesigner.Report;
                if (args == null)
                {
                    // A null or non-GridMode value fails the pattern match and leaves the setting
                    // untouched.
                    if (!(pd.GetValue(report) is GridMode gridMode))
                    {
                        return;
                    }
                    // Only Lines and Dots swap. Any other GridMode value matches no case and stays
                    // as it is.
                    switch (gridMode)
                    {
                        case GridMode.Lines:
                            pd.SetValue(report, GridMode.Dots);
                            return;
                        case GridMode.Dots:
                            pd.SetValue(report, GridMode.Lines);
                            return;
                    }
                }
                else
                {
                    pd.SetValue(report, (GridMode)args);
                }
            }

            /// <summary>
            /// Runs the data wizard. It uses the DataSetTree registered in the host's service
            /// container under DataWizardService if there is one. Otherwise it creates a temporary
            /// DataSetTree with the designer's credentials cache. It returns quietly when the host
            /// or its service container is missing.
            /// </summary>
            public void RunDataWizard() 
            {
                if (_rootDesigner?.DesignerHost == null)
                {
                    return;
                }
                var serviceContainer = _rootDesigner.DesignerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
                if (serviceContainer == null)
                {
                    return;
                }
                // The registered instance is only used here. Only the temporary instance created
                // below is disposed, by its using block.
                if (serviceContainer.GetService(typeof(Win.Internal.DataWizardService)) is Win.Internal.DataSetTree dataWizard)
                {
                    dataWizard.RunDataWizard();
                    return;
                }
                using (var dataWizard2 = new Win.Internal.DataSetTree(_designer.GetCredentialsCacheService()) { ReportDesigner = _designer })
                {
                    dataWizard2.RunDataWizard();
                }
            }

            /// <summary>
            /// Command target that reports every command as UnsupportedCommand, exposed as a single
            /// shared Instance. Execute hands back an empty array rather than null for the failed
            /// items.
            /// </summary>
            private sealed class NullTarget : Win.Internal.ICommandTarget
            {
                public static NullTarget Instance { get; } = new NullTarget();

                public CommandStatus Execute(CommandID cmdID, ICollection items, out ICollection failedItems)
                {
                    failedItems = new object[0];
                    return CommandStatus.UnsupportedCommand;
                }
                CommandStatus Win.Internal.ICommandTarget.QueryStatus(CommandID cmdID)
                {
                    return CommandStatus.UnsupportedCommand;
                }
            }

            /// <summary>
            /// Forwards execution to the command processor. QueryCommandState yields null when no
            /// processor is set, whereas this call expects one to exist.
            /// </summary>
            private void ExecuteMenuCommand(CommandID commandId)
            {
                _commandProcessor.ProcessMenuCommand(commandId);
            }

            private CommandState QueryCommandState(CommandID commandId)
            {
                return _commandProcessor?.GetCommandState(commandId);
            }

            private sealed partial class DdrReportImplCommandProcessor : StandardCommandProcessor
            {
                /// <summary>
                /// _impl must be assigned before InitializeHandlersMap, because the map reads
                /// _impl.ConversionStatusCheck and the other method groups when it registers them.
                /// </summary>
                public DdrReportImplCommandProcessor(DdrReportImpl impl)
                {
                    _impl = impl;
                    InitializeHandlersMap();
                }

                /// <summary>
                /// Binds ConvertToMaster and SetMasterReport to their DdrReportImpl actions. It
                /// also registers enablement predicates for those two and for ReportParts. The two
                /// conversion commands share ConversionStatusCheck, which tells them apart by the
                /// command ID it receives.
                /// </summary>
                private void InitializeHandlersMap()
                {
                    AddMenuCommandHandler(Win.Internal.ReportCommands.ConvertToMaster, a =>
                    {
                        _impl.ConvertReport();
                    });
                    AddMenuCommandHandler(Win.Internal.ReportCommands.SetMasterReport, a =>
                    {
                        _impl.SetMasterReport();
                    });
                    StateHandler(Win.Internal.ReportCommands.ConvertToMaster, _impl.ConversionStatusCheck);
                    StateHandler(Win.Internal.ReportCommands.SetMasterReport, _impl.ConversionStatusCheck);
                    StateHandler(Win.Internal.ReportCommands.ReportParts, _impl.ReportPartsStatusCheck);

                    // Wraps a predicate taking a command ID into a parameterless callback bound to
                    // cmd. The same callback goes in both of AddStateHandler's first two state
                    // slots.
                    void StateHandler(CommandID cmd, Func<CommandID, bool> stateGetter)
                    {
                        Func<bool> getStateCb = () => stateGetter(cmd);
                        AddStateHandler(cmd, getStateCb, getStateCb, Fn(false));
                    }
                }

                /// <summary>
                /// Member form of the local StateHandler wrapper, binding commandId into the
                /// callback the same way.
                /// </summary>
                private void RegisterStateHandler(CommandID commandId, Func<CommandID, bool> stateGetter)
                {
                    Func<bool> getStateCb = () => stateGetter(commandId);
                    AddStateHandler(commandId, getStateCb, getStateCb, Fn(false));
                }

                /// <summary>
                /// Adapter with an object parameter that ignores its argument and runs the report
                /// conversion.
                /// </summary>
                private void ConvertReportCommand(object args)
                {
                    _impl.ConvertReport();
                }

                /// <summary>
                /// Adapter with an object parameter that ignores its argument and runs the
                /// master-report assignment.
                /// </summary>
                private void SetMasterReportCommand(object args)
                {
                    _impl.SetMasterReport();
                }
            }

            /// <summary>
            /// Registers ConvertToMaster with the menu command service, routing its invocation to
            /// the supplied handleCommand delegate. The constructor performs this registration at
            /// once.
            /// </summary>
            private sealed class DdrReportImplCommandDispatcher : MenuCommandDispatcherBase
            {
                public DdrReportImplCommandDispatcher(IMenuCommandService mcs, Action<CommandID> handleCommand) : base(mcs)
                {
                    InitializeMenuCommandService(handleCommand);
                }

                public override void InitializeMenuCommandService(Action<CommandID> handleCommand)
                {
                    // With no menu command service available, nothing is registered.
                    if (_mcs == null)
                    {
                        return;
                    }
                    // RemoveCommands runs before ConvertToMaster is added to _menuCommands, and
                    // every entry of _menuCommands is then added to the service.
                    RemoveCommands();
                    _menuCommands.Add(MenuCommandDispatcherBase.CreateMenuCommand(
                         Win.Internal.ReportCommands.ConvertToMaster, handleCommand));

                    foreach (var menuCommand in _menuCommands)
                    {
                        _mcs.AddCommand(menuCommand);
                    }
                }
            }
        }
        internal sealed partial class ToolStripHandler : IDisposable
        {
            /// <summary>
            /// The toolstrip list exists before the null check throws. The host must provide a
            /// CommandStateService: the as-cast gives null otherwise, and subscribing to
            /// CommandsStateChanged then throws NullReferenceException. The array lists the style,
            /// font size, font name, zoom value and fore and back color actions.
            /// </summary>
            public ToolStripHandler(Designer designer)
            {
                _toolStrips = new List<ToolStrip>();
                if (designer == null)
                {
                    throw new ArgumentNullException(nameof(designer));
                }
                _designer = designer;
                _commandsStatus = (_designer.DesignerHost.GetService(typeof(Win.Internal.CommandStateService)) as Win.Internal.CommandStateService);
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
            /// Builds one strip per requested kind, in input order, and each one is tagged, hooked
            /// to events, tracked and refreshed. When All is met, the method returns the result of
            /// a recursive call with the eight concrete kinds. Entries after All are not processed,
            /// and strips built for earlier entries are not returned. Example: [Edit, All] returns
            /// eight strips, Menu first.
            /// </summary>
            public IList<ToolStrip> CreateToolStrips(IEnumerable<DesignerToolStrips> stripsToCreate)
            {
                new List<DesignerToolStrips>(stripsToCreate);
                IList<ToolStrip> list = new List<ToolStrip>();
                foreach (DesignerToolStrips designerToolStrips in stripsToCreate)
                {
                    ToolStrip item;
                    switch (designerToolStrips)
                    {
                        case DesignerToolStrips.All:
                            return CreateToolStrips(new[]
                            {
                                DesignerToolStrips.Menu,
                                DesignerToolStrips.Report,
                                DesignerToolStrips.Edit,
                                DesignerToolStrips.Undo,
                                DesignerToolStrips.Zoom,
                                DesignerToolStrips.Borders,
                                DesignerToolStrips.Format,
                                DesignerToolStrips.Layout
                            });
                        case DesignerToolStrips.Menu:
                            // Only the Menu kind builds a MenuStrip. Every other kind builds a
                            // plain ToolStrip.
                            item = New<MenuStrip>(CreateMenuItems(_designer));
                            break;
                        case DesignerToolStrips.Report:
                            item = New<ToolStrip>(new ToolStripItem[]
                            {
                                NewEnabledButton(CommonResources.cbNew, Images.CmdNewReport,
                                    DesignerAction.NewReport),
                                NewEnabledButton(CommonResources.cbOpen, Images.CmdOpen, DesignerAction.FileOpen),
                                NewEnabledButton(CommonResources.cbSave, Images.CmdSave, DesignerAction.FileSave)
                            });
                            break;
                        case DesignerToolStrips.Edit:
                            item = New<ToolStrip>(new ToolStripItem[]
                            {
                                NewEnabledButton(CommonResources.cbCut, Images.CmdCut, DesignerAction.EditCut),
                                NewEnabledButton(CommonResources.cbCopy, Images.CmdCopy, DesignerAction.EditCopy),
                                NewEnabledButton(CommonResources.cbPaste, Images.CmdPaste, DesignerAction.EditPaste),
                                NewEnabledButton(CommonResources.cbDelete, Images.CmdDelete,
                                    DesignerAction.EditDelete)
                            });
                            break;
                        case DesignerToolStrips.Undo:
                            item = New<ToolStrip>(new ToolStripItem[]
                            {
                                NewEnabledButton(CommonResources.cbUndo, Images.CmdUndo, DesignerAction.EditUndo),
                                NewEnabledButton(CommonResources.cbRedo, Images.CmdRedo, DesignerAction.EditRedo)
                            });
                            break;
                        case DesignerToolStrips.Zoom:
                            item = New<ToolStrip>(new ToolStripItem[]
                            {
                                NewEnabledButton(CommonResources.ZoomOut, Images.CmdZoomOut, DesignerAction.ZoomOut),
                                NewEnabledButton(CommonResources.ZoomIn, Images.CmdZoomIn, DesignerAction.ZoomIn),
                                CreateZoomCombo(), NewSeparator,
                                NewEnabledButton(CommonResources.cbActualSize, Images.CmdActualSize,
                                    DesignerAction.ZoomActual)
                            });
                            break;
                        case DesignerToolStrips.Borders:
                            // All border buttons are created disabled, unlike the enabled buttons
                            // of the Report, Edit, Undo and Zoom strips.
                            item = New<ToolStrip>(new ToolStripItem[]
                            {
                                NewDisabledButton(CommonResources.cbBordersNone, Images.CmdNoBorders,
                                    DesignerAction.BordersNone),
                                NewDisabledButton(CommonResources.cbBordersAll, Images.CmdOutBorders,
                                    DesignerAction.BordersAll),
                                NewDisabledButton(CommonResources.cbBorderTop, Images.CmdTopBorder,
                                    DesignerAction.BorderTop),
                                NewDisabledButton(CommonResources.cbBorderBottom, Images.CmdBottomBorder,
                                    DesignerAction.BorderBottom),
                                NewDisabledButton(CommonResources.cbBorderLeft, Images.CmdLeftBorder,
                                    DesignerAction.BorderLeft),
                                NewDisabledButton(CommonResources.cbBorderRight, Images.CmdRightBorder,
                                    DesignerAction.BorderRight)
                            });
                            break;
                        case DesignerToolStrips.Format:
                            item = New<ToolStrip>(CreateToolsFontSettings(_designer.DesignerHost));
                            break;
                        case DesignerToolStrips.Layout:
                            item = New<ToolStrip>(CreateLayoutToolStrips());
                            break;
                        // A value outside the listed kinds throws InvalidEnumArgumentException
                        // carrying the parameter name and the value's integer form.
                        default:
                            throw new InvalidEnumArgumentException(nameof(stripsToCreate), (int)designerToolStrips,
                                typeof(DesignerToolStrips));
                    }
                    // Example: the Zoom kind gets the accessible name "toolStripZoom".
                    item.AccessibleName = "toolStrip" + designerToolStrips;
                    list.Add(item);
                }
                // Each new strip subscribes to events. Its Disposed handler undoes that
                // subscription, casting the sender, which is the strip the handler was attached
                // to.
                foreach (ToolStrip toolStrip in list)
                {
                    SubscribeEvents(toolStrip);
                    toolStrip.Disposed += delegate(object s, EventArgs _)
                    {
                        UnsubscribeEvents((ToolStrip)s);
                    };
                }
                // UpdateToolBars runs only after the new strips have joined _toolStrips.
                _toolStrips.AddRange(list);
                UpdateToolBars();
                return list;
            }

            /// <summary>
            /// Layout items in order: align to grid, then three horizontal alignments, then three
            /// vertical alignments. Next come the size and spacing buttons, all created disabled,
            /// and finally bring-to-front and send-to-back, with groups split by separators.
            /// </summary>
            private static IEnumerable<ToolStripItem> CreateLayoutToolStrips()
            {
                return new ToolStripItem[]
                {
                    NewEnabledButton(CommonResources.cbAlignToGrid, Images.CmdAlignToGrid,
                        DesignerAction.FormatAlignToGrid),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbAlignLefts, Images.CmdAlignLeft,
                        DesignerAction.FormatAlignLeft),
                    NewEnabledButton(CommonResources.cbAlignCenters, Images.CmdAlignVerticalCenters,
                        DesignerAction.FormatAlignCenter),
                    NewEnabledButton(CommonResources.cbAlignRights, Images.CmdAlignRight,
                        DesignerAction.FormatAlignRight),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbAlignTops, Images.CmdAlignTop, DesignerAction.FormatAlignTop),
                    NewEnabledButton(CommonResources.cbAlignMiddles, Images.CmdAlignHorizontalCenters,
                        DesignerAction.FormatAlignMiddle),
                    NewEnabledButton(CommonResources.cbAlignBottoms, Images.CmdAlignBottom,
                        DesignerAction.FormatAlignBottom),
                    NewSeparator,
                    NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControlWidth, Images.CmdSizeToControlWidth,
                        DesignerAction.FormatSizeSameWidth),
                    NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControlHeight,
                        Images.CmdSizeToControlHeight, DesignerAction.FormatSizeSameHeight),
                    NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControl, Images.CmdSizeToControl,
                        DesignerAction.FormatSizeBoth),
                    NewDisabledButton(CommonResources.cbSizeToGrid, Images.CmdSizeToGrid,
                        DesignerAction.FormatSizeToGrid),
                    NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceMakeEqual,
                        Images.CmdHorizSpaceMakeEqual, DesignerAction.FormatSpaceEquallyHorizontal),
                    NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceIncrease,
                        Images.CmdHorizSpaceIncrease, DesignerAction.FormatSpaceIncreaseHorizontal),
                    NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceDecrease,
                        Images.CmdHorizSpaceDecrease, DesignerAction.FormatSpaceDecreaseHorizontal),
                    NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceConcatenate,
                        Images.CmdHorizSpaceConcatenate, DesignerAction.FormatSpaceRemoveHorizontal),
                    NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceMakeEqual,
                        Images.CmdVertSpaceMakeEqual, DesignerAction.FormatSpaceEquallyVertical),
                    NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceIncrease,
                        Images.CmdVertSpaceIncrease, DesignerAction.FormatSpaceIncreaseVertical),
                    NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceDecrease,
                        Images.CmdVertSpaceDecrease, DesignerAction.FormatSpaceDecreaseVertical),
                    NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceConcatenate,
                        Images.CmdVertSpaceConcatenate, DesignerAction.FormatSpaceRemoveVertical),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbBringToFront, Images.CmdBringToFront,
                        DesignerAction.FormatOrderBringToFront),
                    NewEnabledButton(CommonResources.cbSendToBack, Images.CmdSendToBack,
                        DesignerAction.FormatOrderSendToBack)
                };
            }

            /// <summary>
            /// Copies the items, creates a T through its parameterless constructor, which the new()
            /// constraint guarantees, and adds all items in one AddRange call. The result is typed
            /// as ToolStrip, so a MenuStrip is returned through its base type.
            /// </summary>
            private static ToolStrip New<T>(IEnumerable<ToolStripItem> items) where T : ToolStrip, new()
            {
                List<ToolStripItem> list = new List<ToolStripItem>(items);
                ToolStrip toolStrip = Activator.CreateInstance<T>();
                toolStrip.Items.AddRange(list.ToArray());
                return toolStrip;
            }
        }
    }
}
