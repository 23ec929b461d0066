/*
 * Adapts a section-report designer to the IDdrReport surface. It creates, loads and saves report
 * layouts, tracks the dirty flag, and turns DesignerAction values into menu command IDs that run
 * through the report designer's command processor. The create and load paths call Activate before
 * working with the report, and DetachHost undoes the event subscriptions and the service
 * registration they depend on. A static dictionary, built on first use, maps actions to
 * CommandIDs, and a reverse dictionary is derived from it. ExecuteAction and the Query methods
 * check that dictionary only after handling the tab, chart and dialog actions on their own.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.IO.Compression;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using DragDropEffects = GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors.DragDropEffects;
using IDropTarget = GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors.IDropTarget;
using DragEventArgs = GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors.DragEventArgs;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Collections.Immutable;
using System.Windows.Forms.VisualStyles;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Design
{
    [ToolboxItem(true)]
    [LocalizedDescription("Desc_Designer")]
    [ToolboxBitmapAttribute(typeof(CommonResources), "CommonResources.Designer.bmp")]
    [LicenseProvider(typeof(DesignerLicenseProvider))]
    public partial class Designer : UserControl, IUIService, IARDesignerService
    {
        private sealed partial class ArReportImpl : IDdrReport
        {
            /// <summary>
            /// Tears down the link to the hosting report designer. Because _reportDesigner is set
            /// to null at the end and checked at the start, a second call returns at once and does
            /// nothing.
            /// </summary>
            public void DetachHost()
            {
                if (_reportDesigner == null)
                {
                    return;
                }

                if (UndoManager != null)
                {
                    // This removes the outer designer's OnReportChanged from the undo manager,
                    // which is a different handler from this class's OnReportChanged removed
                    // below.
                    UndoManager.Changed -= _designer.OnReportChanged;
                }

                if (_unsubscribeSelTab != null)
                {
                    // The stored unsubscribe delegate is called once and then cleared, so a later
                    // detach cannot call it a second time.
                    _unsubscribeSelTab();
                    _unsubscribeSelTab = null;
                }

                if (_report != null)
                {
                    // The Changed and LocateCredentials handlers are removed before the reference
                    // is dropped, so the old report no longer calls back into this designer.
                    _report.Changed -= OnReportChanged;
                    _report.LocateCredentials -= _designer.OnLocateCredentialsSection;
                }

                _report = null;

                // Removes the serialization service from the hosting container as part of the
                // detach.
                HostingServiceContainer.RemoveService(typeof(System.ComponentModel.Design.Serialization.IDesignerSerializationService));
                _reportDesigner = null;
            }
            /// <summary>
            /// Builds an empty section report and loads it into the designer. Any report type other
            /// than Section throws ArgumentException before any designer state changes.
            /// </summary>
            public void NewReport(DesignerReportType reportType)
            {
                if (reportType != DesignerReportType.Section)
                    throw new ArgumentException("Specified report type not supported");

                Activate();

                // The clear and the layout load share one host transaction named "New report",
                // which is committed only after the new layout has loaded.
                using (var t = _designer._host.CreateTransaction("New report"))
                {
                    ReportDesigner.ClearReport();
                    var sr = new GrapeCity.ActiveReports.SectionReport();
                    // The new report is created in CrossPlatform compatibility mode before its
                    // layout is serialized, so the loaded layout carries that mode.
                    sr.CompatibilityMode = GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform;
                    var sections = sr.Sections;
                    // Add detail section
                    var dt = new GrapeCity.ActiveReports.SectionReportModel.Detail();
                    // The new report gets one Detail section with the localized default name, and
                    // InsertPageHF then adds the page header and footer around it.
                    dt.Name = CommonResources.DefaultSectionReportDetailName;
                    sections.Add(dt);
                    sr.Sections.InsertPageHF();

                    // The layout is sent through a memory stream: SaveLayout writes it, and an
                    // XmlReader over the same stream feeds it into the designer's ARReport.
                    var ms = new System.IO.MemoryStream();
                    using (var w = XmlWriter.Create(ms))
                    {
                        sr.SaveLayout(ms);
                        // The stream has to be rewound after SaveLayout leaves it at the end.
                        // Without this the reader would start at end of stream and find no layout.
                        ms.Position = 0;
                        using (var xr = XmlReader.Create(ms))
                        {
                            _designer.ARReport.LoadLayout(xr);
                        }
                    }

                    t.Commit();
                }

                // After the commit, the undo history is cleared and the dirty flag reset. The user
                // therefore cannot undo back to the previous report, and the fresh report does not
                // count as unsaved.
                ReportDesigner.UndoManager.Clear();
                _report.IsDirty = false;
            }

            /// <summary>
            /// Activates with a file-based EndUserDesignerLoader, then clears undo history and the
            /// dirty flag, so a freshly opened file starts unmodified.
            /// </summary>
            public void Load(string filename)
            {
                Activate(new ArDesigner.EndUserDesignerLoader(filename));
                ReportDesigner.UndoManager.Clear();
                _report.IsDirty = false;
            }

            /// <summary>
            /// Unlike the file overload, this one does not clear the undo history or reset IsDirty
            /// after loading from the stream.
            /// </summary>
            public void Load(Stream stream)
            {
                Activate();
                _report.LoadLayout(stream);
            }

            public void Load(XmlReader reader, string baseUrl)
            {
                Load(reader, baseUrl, null);
            }

            /// <summary>
            /// The display name is stored before Activate runs. When reportDisplayName is null, as
            /// in the two-argument overload, a null is stored.
            /// </summary>
            public void Load(XmlReader reader, string baseUrl, string reportDisplayName)
            {
                _reportDisplayName = reportDisplayName;
                Activate();
                _report.LoadLayout(reader);
                // The resource base URI is set only when baseUrl is non-empty, the report has a
                // ResourceLocator and a URI can be built. For example, C:\reports\a.rpx gives the
                // directory C:\reports plus a separator, that is C:\reports\. The trailing
                // separator makes relative resources resolve inside that folder rather than
                // replacing its last segment.
                if (!string.IsNullOrEmpty(baseUrl)
                    && _report.ResourceLocator != null
                    && Uri.TryCreate(Path.GetDirectoryName(baseUrl) + Path.DirectorySeparatorChar, UriKind.RelativeOrAbsolute, out var uri))
                {
                    _report.ResourceLocator.BaseUri = uri;
                }
            }

            /// <summary>
            /// IsDirty is read before SaveLayout. The viewer is invalidated only if the report had
            /// unsaved changes at that moment, so saving an unchanged report leaves the viewer
            /// alone.
            /// </summary>
            public void SaveReport(string filename)
            {
                var isDirty = _report.IsDirty;
                _report.SaveLayout(filename);
                if (isDirty)
                {
                    ReportDesignerMain.InvalidateViewer();
                }
            }

            /// <summary>
            /// The stream overload follows the same rule: the viewer is invalidated only when the
            /// report was dirty before the save.
            /// </summary>
            public void SaveReport(Stream stream)
            {
                var isDirty = _report.IsDirty;
                _report.SaveLayout(stream);
                if (isDirty)
                {
                    ReportDesignerMain.InvalidateViewer();
                }
            }

            /// <summary>
            /// The XmlWriter overload also reads the dirty flag before writing, and invalidates the
            /// viewer only if it was set.
            /// </summary>
            public void SaveReport(XmlWriter writer)
            {
                var isDirty = _report.IsDirty;
                _report.SaveLayout(writer);
                if (isDirty)
                {
                    ReportDesignerMain.InvalidateViewer();
                }
            }

            /// <summary>
            /// Empty body, so calling this has no effect for this report kind.
            /// </summary>
            public void ExitEditModeImmediately()
            {
            }

            public DesignerTab ActiveTab
            {
                // Reports the Designer tab when there is no main designer control. Setting the
                // value is ignored in that case.
                get => ReportDesignerMain?.SelectedDesignerTab ?? DesignerTab.Designer;
                set
                {
                    if (ReportDesignerMain != null)
                        ReportDesignerMain.SelectedDesignerTab = value;
                }
            }

            /// <summary>
            /// Handlers are forwarded to the tab controller's SelectionChanged. If
            /// ReportDesignerMain is null when a handler is added, that handler is dropped and
            /// never attached; the same goes for removal.
            /// </summary>
            public event EventHandler ActiveTabChanged
            {
                add
                {
                    if (ReportDesignerMain != null)
                        ReportDesignerMain.DesignerTabController.SelectionChanged += value;
                }
                remove
                {
                    if (ReportDesignerMain != null)
                        ReportDesignerMain.DesignerTabController.SelectionChanged -= value;
                }
            }

            /// <summary>
            /// Runs a designer action and returns silently if either designer object is missing.
            /// The tab, chart-wizard and dialog actions are handled directly and return. Any other
            /// action is looked up in the action map and run only if its command state exists and
            /// is enabled. Unmapped actions do nothing.
            /// </summary>
            public void ExecuteAction(DesignerAction action, object value)
            {
                var reportDesigner = ReportDesigner;
                var designerMain = ReportDesignerMain;
                if (reportDesigner == null || designerMain == null)
                    return;
                switch (action)
                {
                    case DesignerAction.EditScript:
                        // The Script tab opens only when scripting is enabled on the outer
                        // designer, and the script editor then gets focus.
                        if (_designer.EnableScripting)
                        {
                            designerMain.SelectedDesignerTab = DesignerTab.Script;
                            designerMain.ScriptEditor.Focus();
                        }
                        return;

                    case DesignerAction.EditDesigner:
                        if (!reportDesigner.DesignerTabActive)
                        {
                            designerMain.SelectedDesignerTab = DesignerTab.Designer;
                        }
                        return;

                    case DesignerAction.EditPreview:
                        // Switching to Preview needs both that Preview is not already active and
                        // that preview is enabled on the outer designer.
                        if (!reportDesigner.PreviewTabActive && _designer.EnablePreview)
                        {
                            designerMain.SelectedDesignerTab = DesignerTab.Preview;
                        }
                        return;

                    case DesignerAction.EnableChartWizard:
                        // Flips the current flag; the value argument is ignored for this action.
                        EnableChartWizard = !EnableChartWizard;
                        return;
                    case DesignerAction.OpenOutputFormatDialog:
                        // These dialog actions go through QueryActionEnabled first. For
                        // OpenOutputFormatDialog that means the designer must report
                        // CanOpenOutputFormatDialog.
                        if (QueryActionEnabled(action))
                        {
                            reportDesigner.OpenOutputFormatDialog();
                        }
                        return;
                    case DesignerAction.OpenChartCustomize:
                        if (QueryActionEnabled(action))
                        {
                            reportDesigner.OpenChartCustomize(value);
                        }
                        return;
                    case DesignerAction.OpenChartWizard:
                        if (QueryActionEnabled(action))
                        {
                            reportDesigner.OpenChartWizard(value);
                        }
                        return;
                }

                if (GetActionMap().TryGetValue(action, out var cmdId))
                {
                    var cmdState = reportDesigner.CommandProcessor.GetCommandState(cmdId);
                    if (cmdState != null && cmdState.Enabled)
                    {
                        // The action's value is passed to the command processor as a one-element
                        // argument array.
                        reportDesigner.CommandProcessor.ProcessMenuCommand(cmdId, new[] { value });
                    }
                }
            }

            /// <summary>
            /// Returns the shared action-to-command dictionary, building it on first call through
            /// ??=. The same CommandID can appear under more than one action: BringToFront serves
            /// both FormatBringToFront and FormatOrderBringToFront, and SendToBack serves both send
            /// actions.
            /// </summary>
            static Dictionary<DesignerAction, CommandID> GetActionMap()
            {
                return __actionsMap ??= new Dictionary<DesignerAction, CommandID>
                {
                    { DesignerAction.InsertGroupHF, ArDesigner.ReportDesigner.ARMenuCommands.InsertGroupHF },
                    { DesignerAction.InsertReportHF, ArDesigner.ReportDesigner.ARMenuCommands.InsertReportHF },
#pragma warning disable 618
                    { DesignerAction.InsertPageHF, ArDesigner.ReportDesigner.ARMenuCommands.InsertPageHF },
#pragma warning restore 618
                    { DesignerAction.EditPaste, StandardCommands.Paste },
                    { DesignerAction.EditCut, StandardCommands.Cut },
                    { DesignerAction.EditCopy, StandardCommands.Copy },
                    { DesignerAction.EditDelete, StandardCommands.Delete },
                    { DesignerAction.SelectAll, StandardCommands.SelectAll },
                    { DesignerAction.FormatBorder, ArDesigner.ReportDesigner.ARMenuCommands.FormatBorder },
                    { DesignerAction.BordersNone, ArDesigner.ReportDesigner.ARMenuCommands.NoBorder },
                    { DesignerAction.BorderTop, ArDesigner.ReportDesigner.ARMenuCommands.TopBorder },
                    { DesignerAction.BorderBottom, ArDesigner.ReportDesigner.ARMenuCommands.BottomBorder },
                    { DesignerAction.BorderLeft, ArDesigner.ReportDesigner.ARMenuCommands.LeftBorder },
                    { DesignerAction.BorderRight, ArDesigner.ReportDesigner.ARMenuCommands.RightBorder },
                    { DesignerAction.BordersAll, ArDesigner.ReportDesigner.ARMenuCommands.BordersAll },
                    { DesignerAction.FormatLineColor, ArDesigner.ReportDesigner.ARMenuCommands.BorderColor },
                    { DesignerAction.EditOleObject, ArDesigner.ReportDesigner.ARMenuCommands.EditOle },
                    { DesignerAction.InsertRTFField, ArDesigner.ReportDesigner.ARMenuCommands.InsertField },
                    { DesignerAction.FormatTextAlignLeft, ArDesigner.ReportDesigner.ARMenuCommands.LeftJustify },
                    { DesignerAction.FormatTextAlignRight, ArDesigner.ReportDesigner.ARMenuCommands.RightJustify },
                    { DesignerAction.FormatTextAlignCenter, ArDesigner.ReportDesigner.ARMenuCommands.CenterJustify },
                    { DesignerAction.FormatTextAlignJustify, ArDesigner.ReportDesigner.ARMenuCommands.FullJustify },
                    { DesignerAction.FormatTextAlignTop, ArDesigner.ReportDesigner.ARMenuCommands.TopJustify },
                    { DesignerAction.FormatTextAlignBottom, ArDesigner.ReportDesigner.ARMenuCommands.BottomJustify },
                    { DesignerAction.FormatTextAlignMiddle, ArDesigner.ReportDesigner.ARMenuCommands.MiddleJustify },
                    { DesignerAction.ToggleSnapToGrid, ArDesigner.ReportDesigner.ARMenuCommands.ToggleSnapToGrid },
                    { DesignerAction.ToggleSnapToLines, ArDesigner.ReportDesigner.ARMenuCommands.ToggleSnapToLines },
                    { DesignerAction.ToggleViewGrid, ArDesigner.ReportDesigner.ARMenuCommands.ToggleViewGrid },
                    { DesignerAction.GridMode, ArDesigner.ReportDesigner.ARMenuCommands.GridMode },
                    { DesignerAction.ToggleDimensionLines, ArDesigner.ReportDesigner.ARMenuCommands.ToggleDimensionLines },
                    { DesignerAction.FormatBringToFront, StandardCommands.BringToFront },
                    { DesignerAction.FormatSendToBack, StandardCommands.SendToBack },
                    { DesignerAction.FormatOrderBringToFront, StandardCommands.BringToFront },
                    { DesignerAction.FormatOrderSendToBack, StandardCommands.SendToBack },
                    { DesignerAction.ReorderGroups, ArDesigner.ReportDesigner.ARMenuCommands.ReorderGroups },

                    { DesignerAction.EditUndo, StandardCommands.Undo },
                    { DesignerAction.EditRedo, StandardCommands.Redo },
                    { DesignerAction.FormatRTFBullets, ArDesigner.ReportDesigner.ARMenuCommands.Bullets },
                    { DesignerAction.FormatRTFIndent, ArDesigner.ReportDesigner.ARMenuCommands.Indent },
                    { DesignerAction.FormatRTFOutdent, ArDesigner.ReportDesigner.ARMenuCommands.Outdent },

                    { DesignerAction.FormatAlignLeft, StandardCommands.AlignLeft },
                    { DesignerAction.FormatAlignRight, StandardCommands.AlignRight },
                    { DesignerAction.FormatAlignTop, StandardCommands.AlignTop },
                    { DesignerAction.FormatAlignBottom, StandardCommands.AlignBottom },
                    { DesignerAction.FormatAlignCenter, StandardCommands.AlignVerticalCenters },
                    { DesignerAction.FormatAlignMiddle, StandardCommands.AlignHorizontalCenters },

                    { DesignerAction.FormatSizeBoth, StandardCommands.SizeToControl },
                    { DesignerAction.FormatSizeSameHeight, StandardCommands.SizeToControlHeight },
                    { DesignerAction.FormatSizeSameWidth, StandardCommands.SizeToControlWidth },

                    { DesignerAction.FormatSpaceDecreaseHorizontal, StandardCommands.HorizSpaceDecrease },
                    { DesignerAction.FormatSpaceDecreaseVertical, StandardCommands.VertSpaceDecrease },
                    { DesignerAction.FormatSpaceIncreaseHorizontal, StandardCommands.HorizSpaceIncrease },
                    { DesignerAction.FormatSpaceIncreaseVertical, StandardCommands.VertSpaceIncrease },
                    { DesignerAction.FormatSpaceRemoveHorizontal, StandardCommands.HorizSpaceConcatenate },
                    { DesignerAction.FormatSpaceRemoveVertical, StandardCommands.VertSpaceConcatenate },
                    { DesignerAction.FormatSpaceEquallyHorizontal, StandardCommands.HorizSpaceMakeEqual },
                    { DesignerAction.FormatSpaceEquallyVertical, StandardCommands.VertSpaceMakeEqual },

                    { DesignerAction.FormatCenterHorizontally, StandardCommands.CenterHorizontally },
                    { DesignerAction.FormatCenterVertically, StandardCommands.CenterVertically },

                    { DesignerAction.FormatAlignToGrid, StandardCommands.AlignToGrid },
                    { DesignerAction.FormatSizeToGrid, StandardCommands.SizeToGrid },

                    { DesignerAction.FormatFontBold, ArDesigner.ReportDesigner.ARMenuCommands.Bold },
                    { DesignerAction.FormatFontItalic, ArDesigner.ReportDesigner.ARMenuCommands.Italic },
                    { DesignerAction.FormatFontUnderline, ArDesigner.ReportDesigner.ARMenuCommands.Underline },
                    { DesignerAction.DataSourceSetup, ArDesigner.ReportDesigner.ARMenuCommands.ReportEditDataSource },

                    { DesignerAction.FileOpen, ArDesigner.ReportDesigner.ARMenuCommands.ReportLoadLayout },
                    { DesignerAction.FileSave, ArDesigner.ReportDesigner.ARMenuCommands.ReportSaveLayout },

                    { DesignerAction.ReportSettings, ArDesigner.ReportDesigner.ARMenuCommands.ReportEditSettings },

                    { DesignerAction.FormatLockControls, StandardCommands.LockControls },
                    { DesignerAction.FormatForeColor, ArDesigner.ReportDesigner.ARMenuCommands.ForeColor },
                    { DesignerAction.FormatBackColor, ArDesigner.ReportDesigner.ARMenuCommands.BackColor },

                    { DesignerAction.FormatFontSize, ArDesigner.ReportDesigner.ARMenuCommands.FontSize },
                    { DesignerAction.FormatFontName, ArDesigner.ReportDesigner.ARMenuCommands.FontName },
                    { DesignerAction.FormatStyle, ArDesigner.ReportDesigner.ARMenuCommands.ClassName },

                    { DesignerAction.ZoomIn, ArDesigner.ReportDesigner.ARMenuCommands.ZoomIn },
                    { DesignerAction.ZoomOut, ArDesigner.ReportDesigner.ARMenuCommands.ZoomOut },
                    { DesignerAction.ZoomActual, ArDesigner.ReportDesigner.ARMenuCommands.ZoomActual },
                    { DesignerAction.ZoomValue, ArDesigner.ReportDesigner.ARMenuCommands.ZoomValue },

                    { DesignerAction.MouseModeSelect, ArDesigner.ReportDesigner.ARMenuCommands.MouseModeSelect },
                    { DesignerAction.MouseModePan, ArDesigner.ReportDesigner.ARMenuCommands.MouseModePan },

                    { DesignerAction.ForeColorDlg, ArDesigner.ReportDesigner.ARMenuCommands.ForeColorDlg },
                    { DesignerAction.BackColorDlg, ArDesigner.ReportDesigner.ARMenuCommands.BackColorDlg },
                };
            }

            /// <summary>
            /// The loader is flushed before the event is raised, then DesignerTabChangedEventArgs
            /// is built from the current ActiveTab and passed to the outer designer's tab-changed
            /// notification.
            /// </summary>
            private void TabControl_SelectedTabChanged(object sender, CurrentTabChangedEventArgs e)
            {
                _designer._loader.Flush();
                var evt = new DesignerTabChangedEventArgs(ActiveTab);
                ((IARDesignerService)_designer).OnDesignerTabChanged(evt);
            }

            /// <summary>
            /// Invalidate(true) repaints the whole designer control including its child controls
            /// whenever the report changes.
            /// </summary>
            private void OnReportChanged(object sender, EventArgs e)
            {
                _designer.Invalidate(true);
            }

            /// <summary>
            /// Returns false when there is no report designer. The three tab actions report which
            /// tab is active, and EnableChartWizard reports its flag. A mapped command counts as
            /// checked only when its state Value is a bool that is true, so non-bool values, such
            /// as a zoom value, give false.
            /// </summary>
            public bool QueryActionChecked(DesignerAction action)
            {

                if (ReportDesigner == null)
                {
                    return false;
                }

                if (action == DesignerAction.EditScript)
                {
                    return ReportDesigner.ScriptTabActive;
                }

                if (action == DesignerAction.EditDesigner)
                {
                    return ReportDesigner.DesignerTabActive;
                }

                if (action == DesignerAction.EditPreview)
                {
                    return ReportDesigner.PreviewTabActive;
                }

                if (action == DesignerAction.EnableChartWizard)
                {
                    return EnableChartWizard;
                }

                if (GetActionMap().TryGetValue(action, out var cmdId))
                {
                    var cmdState = ReportDesigner.CommandProcessor.GetCommandState(cmdId);
                    if (cmdState?.Value is bool state)
                    {
                        return state;
                    }
                }

                return false;
            }

            /// <summary>
            /// Returns false when there is no report designer. Tab, chart, line and output-format
            /// actions are answered here without the command processor. EnableChartWizard returns
            /// its flag and OpenOutputFormatDialog defers to the designer. The rest of that group,
            /// including EditPreview, returns true whatever EnablePreview is set to.
            /// </summary>
            public bool QueryActionEnabled(DesignerAction action)
            {
                if (ReportDesigner == null)
                {
                    return false;
                }

                if (action == DesignerAction.EditScript
                    || action == DesignerAction.EnableChartWizard
                    || action == DesignerAction.EditPreview
                    || action == DesignerAction.EditDesigner
                    || action == DesignerAction.OpenOutputFormatDialog
                    || action == DesignerAction.FormatLineStyle
                    || action == DesignerAction.FormatLineColor
                    || action == DesignerAction.OpenChartWizard
                    || action == DesignerAction.OpenChartCustomize)
                {
                    // FormatLineStyle has no entry in the action map, so this group is the only
                    // place where it can come out as enabled.
                    if (action == DesignerAction.EnableChartWizard)
                        return EnableChartWizard;

                    if (action == DesignerAction.EditScript)
                        return true;

                    if (action == DesignerAction.OpenOutputFormatDialog)
                        return ReportDesigner.CanOpenOutputFormatDialog();

                    return true;
                }
                // The three wizard actions are always reported as disabled, matching
                // QueryActionVisible, which hides them.
                if (action == DesignerAction.OpenTableWizard
                    || action == DesignerAction.OpenTablixWizard
                    || action == DesignerAction.OpenDataRegionWizard)
                {
                    return false;
                }
                // Any other action is enabled only if it is mapped and the command processor
                // returns a state for it; an unmapped action gives false.
                if (GetActionMap().TryGetValue(action, out var cmdId))
                {
                    var cmdState = ReportDesigner.CommandProcessor.GetCommandState(cmdId);
                    if (cmdState != null)
                    {
                        return cmdState.Enabled;
                    }
                }
                return false;
            }

            /// <summary>
            /// Returns the raw command state value, such as the current font name or zoom for the
            /// matching actions. It returns null when there is no designer, the action is unmapped,
            /// or the processor has no state for it.
            /// </summary>
            public object QueryActionValue(DesignerAction action)
            {
                if (ReportDesigner == null)
                {
                    return null;
                }

                if (GetActionMap().TryGetValue(action, out var cmdId))
                {
                    var cmdState = ReportDesigner.CommandProcessor.GetCommandState(cmdId);
                    if (cmdState != null)
                    {
                        return cmdState.Value;
                    }
                }

                return null;
            }

            /// <summary>
            /// Visibility does not depend on designer state. Only the six listed actions are
            /// hidden, and every other action, mapped or not, is reported visible.
            /// </summary>
            public bool QueryActionVisible(DesignerAction action)
            {
                switch (action)
                {
                    case DesignerAction.ReportSlicers:
                    case DesignerAction.ReportParts:
                    case DesignerAction.OpenTableWizard:
                    case DesignerAction.OpenTablixWizard:
                    case DesignerAction.OpenDataRegionWizard:
                    case DesignerAction.ConvertToMaster:
                        return false;
                    default:
                        return true;
                }
            }

            /// <summary>
            /// Translates an action to its CommandID, or null when the action has no entry in the
            /// map.
            /// </summary>
            internal static CommandID Map(DesignerAction action)
            {
                return GetActionMap().TryGetValue(action, out var cmdId) ? cmdId : null;
            }

            /// <summary>
            /// Builds the CommandID-to-action dictionary once, then returns early on later calls.
            /// </summary>
            private static void InitReverseActionsMap()
            {
                if (__reverseActionsMap != null)
                {
                    return;
                }

                // GetActionMap is called first because the loop below reads the __actionsMap field
                // directly and would find it null on first use. When two actions share one
                // CommandID, the pair enumerated later overwrites the earlier one.
                GetActionMap();
                __reverseActionsMap = new();
                foreach (var item in __actionsMap)
                {
                    __reverseActionsMap[item.Value] = item.Key;
                }
            }

            /// <summary>
            /// Maps a command back to a DesignerAction and returns null for a command with no
            /// mapped action. The reverse dictionary is built on demand first.
            /// </summary>
            internal static DesignerAction? ReverseMap(CommandID cmdId)
            {
                InitReverseActionsMap();
                if (__reverseActionsMap.TryGetValue(cmdId, out var action))
                {
                    return action;
                }

                return null;
            }

            /// <summary>
            /// Reads and writes the report's own dirty flag. It needs an attached report, because
            /// DetachHost sets _report to null.
            /// </summary>
            public bool IsDirty
            {
                get => _report.IsDirty;
                set => _report.IsDirty = value;
            }
        }
    }
}
