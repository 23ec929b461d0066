/*
 * Builds the designer's menu bar and toolbars from a list of requested strip kinds, and registers
 * each new strip with the owning handler so its events stay wired until it is disposed.
 * CreateToolStrips picks a layout per kind and wraps the items in a MenuStrip or ToolStrip through
 * New. The items come from small factory helpers, and each one carries its DesignerAction as a
 * string Tag. The zoom combo box is the only item wired here: it sends typed or picked zoom values
 * to the designer and then refreshes the toolbars. The latest zoom combo is kept in
 * _zoomToolStrip, shared with the rest of the handler.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Text.Json;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Design;
using System.Drawing.Printing;


namespace GrapeCity.ActiveReports.Design
{
    /// <summary>
    /// Represents the control that allows you to create and edit Page and RDLX reports.
    /// </summary>
    public partial class Designer : UserControl, System.Windows.Forms.Design.IUIService, IARDesignerService
    {
        internal sealed partial class ToolStripHandler : IDisposable
        {
            /// <summary>
            /// Builds one strip per requested kind, in request order, and returns them. A null
            /// argument makes the List copy constructor throw ArgumentNullException. An empty
            /// sequence returns an empty list but still calls UpdateToolBars. Requesting a kind
            /// twice builds two separate strips. For Zoom this means _zoomToolStrip ends up holding
            /// the second combo.
            /// </summary>
            public IList<ToolStrip> CreateToolStrips(IEnumerable<DesignerToolStrips> a)
            {
                IList<DesignerToolStrips> list = new List<DesignerToolStrips>(a);
                IList<ToolStrip> list2 = new List<ToolStrip>();
                foreach (DesignerToolStrips designerToolStrips in a)
                {
                    ToolStrip toolStrip;
                    // All short-circuits the loop: the method returns the result of a recursive
                    // call with the eight concrete kinds, and any kinds listed after All in the
                    // request are not processed.
                    switch (designerToolStrips)
                    {
                        case DesignerToolStrips.All:
                            return CreateToolStrips(new DesignerToolStrips[]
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
                        // The menu is built as a MenuStrip rather than a plain ToolStrip. Its
                        // Report menu depends on the report currently loaded in _designer.
                        case DesignerToolStrips.Menu:
                            toolStrip = New<MenuStrip>(CreateMenuItems(_designer));
                            break;
                        case DesignerToolStrips.Report:
                            toolStrip = New<ToolStrip>(new ToolStripItem[]
                            {
                                NewEnabledButton(CommonResources.cbNew, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdNewReport, DesignerAction.NewReport),
                                NewEnabledButton(CommonResources.cbOpen, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdOpen, DesignerAction.FileOpen),
                                NewEnabledButton(CommonResources.cbSave, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdSave, DesignerAction.FileSave)
                            });
                            break;
                        case DesignerToolStrips.Edit:
                            toolStrip = New<ToolStrip>(new ToolStripItem[]
                            {
                                NewEnabledButton(CommonResources.cbCut, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdCut, DesignerAction.EditCut),
                                NewEnabledButton(CommonResources.cbCopy, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdCopy, DesignerAction.EditCopy),
                                NewEnabledButton(CommonResources.cbPaste, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdPaste, DesignerAction.EditPaste),
                                NewEnabledButton(CommonResources.cbDelete, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdDelete, DesignerAction.EditDelete)
                            });
                            break;
                        case DesignerToolStrips.Undo:
                            toolStrip = New<ToolStrip>(new ToolStripItem[]
                            {
                                NewEnabledButton(CommonResources.cbUndo, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdUndo, DesignerAction.EditUndo),
                                NewEnabledButton(CommonResources.cbRedo, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdRedo, DesignerAction.EditRedo)
                            });
                            break;
                        case DesignerToolStrips.Zoom:
                            toolStrip = New<ToolStrip>(new ToolStripItem[]
                            {
                                NewEnabledButton(CommonResources.ZoomOut, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdZoomOut, DesignerAction.ZoomOut),
                                NewEnabledButton(CommonResources.ZoomIn, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdZoomIn, DesignerAction.ZoomIn),
                                CreateZoomCombo(),
                                NewSeparator,
                                NewEnabledButton(CommonResources.cbActualSize, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdActualSize, DesignerAction.ZoomActual)
                            });
                            break;
                        // Every border button starts disabled. Nothing in this method enables them
                        // later.
                        case DesignerToolStrips.Borders:
                            toolStrip = New<ToolStrip>(new ToolStripItem[]
                            {
                                NewDisabledButton(CommonResources.cbBordersNone, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdNoBorders, DesignerAction.BordersNone),
                                NewDisabledButton(CommonResources.cbBordersAll, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdOutBorders, DesignerAction.BordersAll),
                                NewDisabledButton(CommonResources.cbBorderTop, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdTopBorder, DesignerAction.BorderTop),
                                NewDisabledButton(CommonResources.cbBorderBottom, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdBottomBorder, DesignerAction.BorderBottom),
                                NewDisabledButton(CommonResources.cbBorderLeft, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdLeftBorder, DesignerAction.BorderLeft),
                                NewDisabledButton(CommonResources.cbBorderRight, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdRightBorder, DesignerAction.BorderRight)
                            });
                            break;
                        case DesignerToolStrips.Format:
                            // The designer host is passed through as a service provider. Only the
                            // two color buttons use it.
                            toolStrip = New<ToolStrip>(CreateToolsFontSettings(_designer.DesignerHost));
                            break;
                        case DesignerToolStrips.Layout:
                            toolStrip = New<ToolStrip>(CreateLayoutToolStrips());
                            break;
                        // Any value outside the listed kinds throws. The parameter name reported
                        // is "stripsToCreate", not the name of this method's parameter.
                        default:
                            throw new InvalidEnumArgumentException("stripsToCreate", (int)designerToolStrips, typeof(DesignerToolStrips));
                    }
                    // The name is derived from the enum member, for example Zoom gives
                    // "toolStripZoom", so every strip kind gets a distinct accessible name.
                    toolStrip.AccessibleName = "toolStrip" + designerToolStrips.ToString();
                    list2.Add(toolStrip);
                }
                // Events are attached only after every requested strip has been built. Each strip
                // unsubscribes itself when it is disposed, so a disposed strip leaves no handlers
                // behind.
                foreach (ToolStrip ts in list2)
                {
                    SubscribeEvents(ts);
                    ts.Disposed += delegate (object ci, EventArgs b)
                    {
                        UnsubscribeEvents((ToolStrip)ci);
                    };
                }
                // The strips are registered in _toolStrips before UpdateToolBars runs, so the
                // refresh already covers the new strips.
                _toolStrips.AddRange(list2);
                UpdateToolBars();
                return list2;
            }

            /// <summary>
            /// The layout strip has four groups separated by separators: align to grid, horizontal
            /// alignment (left, center, right), vertical alignment (top, middle, bottom), then
            /// sizing and spacing, and finally z-order. Alignment and z-order buttons start
            /// enabled. The eleven sizing and spacing buttons start disabled.
            /// </summary>
            private static IEnumerable<ToolStripItem> CreateLayoutToolStrips()
            {
                return new ToolStripItem[]
                {
                    NewEnabledButton(CommonResources.cbAlignToGrid, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdAlignToGrid, DesignerAction.FormatAlignToGrid),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbAlignLefts, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdAlignLeft, DesignerAction.FormatAlignLeft),
                    NewEnabledButton(CommonResources.cbAlignCenters, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdAlignVerticalCenters, DesignerAction.FormatAlignCenter),
                    NewEnabledButton(CommonResources.cbAlignRights, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdAlignRight, DesignerAction.FormatAlignRight),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbAlignTops, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdAlignTop, DesignerAction.FormatAlignTop),
                    NewEnabledButton(CommonResources.cbAlignMiddles, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdAlignHorizontalCenters, DesignerAction.FormatAlignMiddle),
                    NewEnabledButton(CommonResources.cbAlignBottoms, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdAlignBottom, DesignerAction.FormatAlignBottom),
                    NewSeparator,
                    NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControlWidth, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdSizeToControlWidth, DesignerAction.FormatSizeSameWidth),
                    NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControlHeight, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdSizeToControlHeight, DesignerAction.FormatSizeSameHeight),
                    NewDisabledButton(CommonResources.cbLayoutToolbarSizeToControl, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdSizeToControl, DesignerAction.FormatSizeBoth),
                    NewDisabledButton(CommonResources.cbSizeToGrid, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdSizeToGrid, DesignerAction.FormatSizeToGrid),
                    NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceMakeEqual, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdHorizSpaceMakeEqual, DesignerAction.FormatSpaceEquallyHorizontal),
                    NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceIncrease, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdHorizSpaceIncrease, DesignerAction.FormatSpaceIncreaseHorizontal),
                    NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceDecrease, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdHorizSpaceDecrease, DesignerAction.FormatSpaceDecreaseHorizontal),
                    NewDisabledButton(CommonResources.cbLayoutToolbarHorizSpaceConcatenate, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdHorizSpaceConcatenate, DesignerAction.FormatSpaceRemoveHorizontal),
                    NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceMakeEqual, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdVertSpaceMakeEqual, DesignerAction.FormatSpaceEquallyVertical),
                    NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceIncrease, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdVertSpaceIncrease, DesignerAction.FormatSpaceIncreaseVertical),
                    NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceDecrease, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdVertSpaceDecrease, DesignerAction.FormatSpaceDecreaseVertical),
                    NewDisabledButton(CommonResources.cbLayoutToolbarVertSpaceConcatenate, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdVertSpaceConcatenate, DesignerAction.FormatSpaceRemoveVertical),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbBringToFront, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdBringToFront, DesignerAction.FormatOrderBringToFront),
                    NewEnabledButton(CommonResources.cbSendToBack, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdSendToBack, DesignerAction.FormatOrderSendToBack)
                };
            }

            /// <summary>
            /// Copies the items into an array and adds them in one AddRange call. T is created
            /// through its parameterless constructor, which the new() constraint guarantees. The
            /// result is typed as ToolStrip, so a MenuStrip comes back as its base type.
            /// </summary>
            private static ToolStrip New<T>(IEnumerable<ToolStripItem> a) where T : ToolStrip, new()
            {
                var list = new List<ToolStripItem>(a);
                ToolStrip toolStrip = (ToolStrip)Activator.CreateInstance<T>();
                toolStrip.Items.AddRange(list.ToArray());
                return toolStrip;
            }

            /// <summary>
            /// Returns three top-level menus: File, Edit and Report. Only the Report menu reads the
            /// designer argument. File and Edit have fixed contents.
            /// </summary>
            private static IEnumerable<ToolStripItem> CreateMenuItems(Designer a)
            {
                ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(CommonResources.cbFile, null, new ToolStripItem[]
                {
                    NewMenuItem(CommonResources.cbNew, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdNewReport, DesignerAction.NewReport, Keys.N | Keys.Control),
                    NewMenuItem(CommonResources.cbOpen, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdOpen, DesignerAction.FileOpen, Keys.O | Keys.Control),
                    NewMenuItem(CommonResources.cbSave, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdSave, DesignerAction.FileSave, Keys.S | Keys.Control)
                });
                // Every Edit entry except Delete gets a Ctrl shortcut, because Delete uses the
                // overload that takes no keys.
                ToolStripMenuItem toolStripMenuItem2 = new ToolStripMenuItem(CommonResources.cbEdit, null, new ToolStripItem[]
                {
                    NewMenuItem(CommonResources.cbUndo, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdUndo, DesignerAction.EditUndo, Keys.Z | Keys.Control),
                    NewMenuItem(CommonResources.cbRedo, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdRedo, DesignerAction.EditRedo, Keys.Y | Keys.Control),
                    NewSeparator,
                    NewMenuItem(CommonResources.cbCut, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdCut, DesignerAction.EditCut, Keys.X | Keys.Control),
                    NewMenuItem(CommonResources.cbCopy, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdCopy, DesignerAction.EditCopy, Keys.C | Keys.Control),
                    NewMenuItem(CommonResources.cbPaste, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdPaste, DesignerAction.EditPaste, Keys.V | Keys.Control),
                    NewMenuItem(CommonResources.cbDelete, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdDelete, DesignerAction.EditDelete),
                    NewSeparator,
                    NewMenuItem(CommonResources.cbSelectAll, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdSelectAll, DesignerAction.SelectAll, Keys.A | Keys.Control)
                });
                ToolStripMenuItem reportToolstrip = GetReportToolstrip(a);
                return new ToolStripItem[]
                {
                    toolStripMenuItem,
                    toolStripMenuItem2,
                    reportToolstrip
                };
            }

            /// <summary>
            /// Builds the Report menu from the designer's current state at the moment of the call.
            /// When the report is not a PageReport, has no designer, or the host is null, both
            /// flags fall back to false. In that case the slicers entry is left out and the page
            /// header and footer entries are kept. For example, a dashboard report whose designer
            /// has slicers enabled gets the slicers entry but loses both page header and page
            /// footer.
            /// </summary>
            internal static ToolStripMenuItem GetReportToolstrip(Designer a)
            {
                var report = (a.Report as PageReport)?.Report;
                // The designer is looked up through DesignerHost for the inner report object, not
                // for the PageReport wrapper. A designer that is not a ReportDesigner counts as
                // missing.
                var designer = report is null ? null : (a.DesignerHost?.GetDesigner(report) as ReportDesigner);
                var slicersEnabled = (bool?)(designer?.SlicersEnabled) ?? false;
                var isDashboard = designer != null && designer.Report?.ViewerType == ViewerType.Dashboard;
                // Optional entries are written as null in the array and removed by the Where
                // filter. The menu therefore never contains null items, and the other entries keep
                // their order.
                return new ToolStripMenuItem(CommonResources.MainMenuReport, null, new ToolStripItem[]
                {
                    NewMenuItem(CommonResources.ReportMenuConvertToMaster, null, DesignerAction.ConvertToMaster, Keys.None),
                    NewMenuItem(CommonResources.ReportMenuReportParams, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdReportParams, DesignerAction.ReportParams, Keys.None),
                    NewMenuItem(CommonResources.ReportMenuReportImages, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdEmbededImages, DesignerAction.ReportImages, Keys.None),
                    NewMenuItem(CommonResources.ReportMenuReportProperties, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdReportProperties, DesignerAction.ReportProperties, Keys.None),
                    slicersEnabled ? NewMenuItem(CommonResources.ReportMenuReportSlicers, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdReportSlicers, DesignerAction.ReportSlicers, Keys.None) : null,
                    NewMenuItem(CommonResources.ReportMenuReportParts, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdReportParts, DesignerAction.ReportParts, Keys.None),
                    NewMenuItem(CommonResources.ReportMenuStyleSheetEditor, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdStyleSheetEditor, DesignerAction.StyleSheetEditor, Keys.None),
                    NewMenuItem(CommonResources.ReportMenuSetMasterReport, null, DesignerAction.SetMasterReport),
                    NewSeparator,
                    NewSubMenu(CommonResources.ReportMenuView, CreateViewSubMenu()),
                    NewSeparator,
                    !isDashboard ? NewMenuItem(CommonResources.ReportMenuPageHeader, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdPageHeader, DesignerAction.PageHeader, Keys.None) : null,
                    !isDashboard ? NewMenuItem(CommonResources.ReportMenuPageFooter, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdPageFooter, DesignerAction.PageFooter, Keys.None) : null,
                    NewMenuItem(CommonResources.ReportMenuAddReportSection, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdAdd, DesignerAction.ReportSection, Keys.None)
                }.Where((ToolStripItem cd) => cd != null).ToArray<ToolStripItem>());
            }

            /// <summary>
            /// The View submenu has three entries, which switch between the designer, script and
            /// preview views through their actions.
            /// </summary>
            private static ToolStripItem[] CreateViewSubMenu()
            {
                return new ToolStripItem[]
                {
                    NewMenuItem(CommonResources.DesignerTabPage, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdDesignerTab, DesignerAction.EditDesigner, Keys.None),
                    NewMenuItem(CommonResources.ScriptTabPage, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdCodeTab, DesignerAction.EditScript, Keys.None),
                    NewMenuItem(CommonResources.PreviewTabPage, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdPreviewTab, DesignerAction.EditPreview, Keys.None)
                };
            }


            /// <summary>
            /// The combo box allows free text (DropDown style) as well as picking from the list.
            /// Sorted is off, so the values appear in ZoomHelper's order. AutoSize is off so that
            /// the computed width is kept.
            /// </summary>
            private ToolStripComboBox CreateZoomCombo()
            {
                ToolStripComboBox zoomCombo = new ToolStripComboBox
                {
                    AccessibleName = CommonResources.Zoom,
                    Sorted = false,
                    AutoSize = false,
                    DropDownStyle = ComboBoxStyle.DropDown,
                    Font = DefaultFontFactory.ApplicationDefaultFont
                };
                // The tag is set the same way as on buttons, so the combo carries the ZoomValue
                // action name like every other item.
                SetItemTag(zoomCombo, DesignerAction.ZoomValue);
                zoomCombo.Items.AddRange(ZoomHelper.ValueStrings.ToArray());
                // The width is the widest zoom string's measured width plus 0.175 times the
                // horizontal DPI, rounded up. For example, at 96 DPI a widest string of 40 pixels
                // gives 40 + 16.8 = 56.8, which becomes 57. Null strings are measured as empty.
                zoomCombo.Width = (int)Math.Ceiling(
                    ZoomHelper.ValueStrings.Max(a =>
                    TextRenderer.MeasureText(a ?? string.Empty, zoomCombo.Font).Width + 0.175f * DpiScaler.DpiX)
                );
                zoomCombo.SelectedIndexChanged += ZoomComboSelectedIndexChanged;
                zoomCombo.KeyDown += ZoomComboKeyDown;
                // Storing the combo in the shared field means each later call replaces the
                // previous reference.
                _zoomToolStrip = zoomCombo;
                return zoomCombo;
            }

            /// <summary>
            /// Only Return commits typed text. Other keys are ignored here and simply edit the box.
            /// </summary>
            private void ZoomComboKeyDown(object a, KeyEventArgs b)
            {
                if (b.KeyCode == Keys.Return)
                {
                    ToolStripComboBox toolStripComboBox = (ToolStripComboBox)a;
                    // The raw typed string is passed, unlike the selection handler, which passes
                    // the list item object.
                    _designer.ExecuteAction(DesignerAction.ZoomValue, toolStripComboBox.Text);
                    UpdateToolBars();
                    // Selecting all text after committing means the next typed value replaces the
                    // old one.
                    toolStripComboBox.SelectAll();
                }
            }

            /// <summary>
            /// Fires for list picks. If the selected index becomes -1, SelectedItem is null, and
            /// that null is passed to ExecuteAction as the zoom value.
            /// </summary>
            private void ZoomComboSelectedIndexChanged(object a, EventArgs b)
            {
                object selectedItem = ((ToolStripComboBox)a).SelectedItem;
                _designer.ExecuteAction(DesignerAction.ZoomValue, selectedItem);
                UpdateToolBars();
            }

            /// <summary>
            /// Builds the Format strip. It starts with three combo-style editors for style name,
            /// font family and font size, whose base sizes are scaled through DpiScaler. Then come
            /// bold, italic and underline, fore and back color, four text alignments, and the
            /// bullet, indent and outdent actions. The initial values are an empty style name,
            /// "Arial" and 10.
            /// </summary>
            private IEnumerable<ToolStripItem> CreateToolsFontSettings(IServiceProvider a)
            {
                return new List<ToolStripItem>(new ToolStripItem[]
                {
                    NewStyleNameButton(CommonResources.cbStyleNamesCombo, string.Empty,
                        DpiScaler.ScaleToCurrentDpi(new Size(120, 22)), DesignerAction.FormatStyle),
                    NewFontButton<global::GrapeCity.ActiveReports.Design.Controls.FontFamilyNameEditor>(CommonResources.cbFontNamesCombo, "Arial",
                        DpiScaler.ScaleToCurrentDpi(new Size(160, 22)), DesignerAction.FormatFontName),
                    NewFontButton<global::GrapeCity.ActiveReports.Design.Controls.FontFamilySizeEditor>(CommonResources.cbFontSizesCombo, 10,
                        DpiScaler.ScaleToCurrentDpi(new Size(50, 22)), DesignerAction.FormatFontSize),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbBold, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdBold, DesignerAction.FormatFontBold),
                    NewEnabledButton(CommonResources.cbItalic, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdItalic, DesignerAction.FormatFontItalic),
                    NewEnabledButton(CommonResources.cbUnderline, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdUnderline, DesignerAction.FormatFontUnderline),
                    NewSeparator,
                    NewColorButton(CommonResources.cbForeColor, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdForeColor, DesignerAction.FormatForeColor, a),
                    NewColorButton(CommonResources.cbBackColor, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdBackColor, DesignerAction.FormatBackColor, a),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbAlignLeft, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdTextAlignLeft, DesignerAction.FormatTextAlignLeft),
                    NewEnabledButton(CommonResources.cbAlignCenter, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdTextAlignCenter, DesignerAction.FormatTextAlignCenter),
                    NewEnabledButton(CommonResources.cbAlignRight, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdTextAlignRight, DesignerAction.FormatTextAlignRight),
                    NewEnabledButton(CommonResources.cbAlignJustify, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdTextAlignJustify, DesignerAction.FormatTextAlignJustify),
                    NewSeparator,
                    NewEnabledButton(CommonResources.cbBullets, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdBullets, DesignerAction.FormatRTFBullets),
                    NewEnabledButton(CommonResources.cbIndent, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdIndent, DesignerAction.FormatRTFIndent),
                    NewEnabledButton(CommonResources.cbOutdent, global::GrapeCity.ActiveReports.Design.Resources.Images.CmdOutdent, DesignerAction.FormatRTFOutdent)
                });
            }

            /// <summary>
            /// The tag holds the action's string form, such as "ZoomValue", not the enum value
            /// itself. A null action throws NullReferenceException.
            /// </summary>
            private static void SetItemTag(ToolStripItem a, object b)
            {
                a.Tag = b.ToString();
            }

            /// <summary>
            /// Creates a menu item with no click handler and no shortcut. The item carries only its
            /// action tag.
            /// </summary>
            private static ToolStripItem NewMenuItem(string a, Image b, object c)
            {
                ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(a, b, (EventHandler)null);
                SetItemTag(toolStripMenuItem, c);
                return toolStripMenuItem;
            }

            /// <summary>
            /// Same as the overload without keys, but it also assigns the shortcut keys. Keys.None
            /// leaves the item without a shortcut.
            /// </summary>
            private static ToolStripItem NewMenuItem(string a, Image b, object c, Keys d)
            {
                ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(a, b, null, d);
                SetItemTag(toolStripMenuItem, c);
                return toolStripMenuItem;
            }
            /// <summary>
            /// Submenu headers get no tag, so they carry no action of their own.
            /// </summary>
            private static ToolStripItem NewSubMenu(string a, ToolStripItem[] b)
            {
                ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(a);
                toolStripMenuItem.DropDownItems.AddRange(b);
                return toolStripMenuItem;
            }

            /// <summary>
            /// Buttons created here start disabled and stay that way until other code changes their
            /// Enabled property.
            /// </summary>
            private static ToolStripItem NewDisabledButton(string a, Image b, DesignerAction c)
            {
                return NewButton(a, b, c, false);
            }



            /// <summary>
            /// The button shows only its image, so the text is not drawn on the strip.
            /// DoubleClickEnabled lets the button raise DoubleClick events as well as Click.
            /// </summary>
            private static ToolStripItem NewButton(string a, Image b, DesignerAction c, bool d)
            {
                ToolStripButton toolStripButton = new ToolStripButton(a, b);
                SetItemTag(toolStripButton, c);
                toolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
                toolStripButton.Enabled = d;
                toolStripButton.DoubleClickEnabled = true;
                return toolStripButton;
            }
        }
    }
}
