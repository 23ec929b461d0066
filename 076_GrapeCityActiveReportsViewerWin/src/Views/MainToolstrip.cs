/*
 * Builds the viewer's main toolbar as a WinForms ToolStrip and keeps it in step with the view
 * models. InitializeComponent creates and orders the buttons, separators, page-number box and zoom
 * combo host. The constructor then applies the Modern styles and icons, fonts, localized tooltips
 * and a DPI rescale. BindToModel links each item to a ToolbarViewModel, and optionally a
 * ViewerModel, storing each subscription as an IDisposable in _bindings so Dispose can detach
 * them. SetMode switches between the Modern and classic looks. The _disposed flag lets model
 * callbacks that arrive after Dispose return without touching items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using Color = System.Drawing.Color;
using Size = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    /// <summary>
    /// Implements IColorableControl so the theming code can recolor the page box, the multi-page
    /// dropdown and the zoom combo through GetElements.
    /// </summary>
    internal class MainToolstrip : ToolStrip, IColorableControl
    {
        private IContainer components;
        /// <summary>
        /// Set at the end of Dispose. Binding callbacks check it and return early, because a model
        /// can still raise changes after the toolbar is gone.
        /// </summary>
        private bool _disposed;
        private ToolStripButton tsbCopy;
        private ToolStripSeparator tsSep1;
        private ToolStripButton tsbPrint;
        private ToolStripButton tsbZoomOut;
        /// <summary>
        /// Hosts the ModernZoomComboBox created in InitializeComponent. Both CurrentZoomComboBox
        /// and the constructor reach that combo through the host's Control property.
        /// </summary>
        private ToolStripControlHost tstbCurrentZoom;
        private ToolStripButton tsbZoomIn;
        private ToolStripSeparator tsSep2;
        private ToolStripButton tsbFitWidth;
        private ToolStripButton tsbFitPage;
        private ToolStripSeparator tsSep3;
        private ToolStripButton tsbSinglePage;
        private ToolStripButton tsbContinuousMode;
        private MultiPageDropDownButton tsbMultiPageMode;
        private ToolStripButton tsbFind;
        private ToolStripButton tsbRefresh;
        private ToolStripButton tsbGalleyMode;
        private ToolStripSeparator tsSep4;
        private ToolStripSeparator tsSep5;
        private ToolStripButton tsbToogleSidebar;
        private ToolStripButton tsbSortAndFilter;
        private ToolStripButton cancelButton;
        private ToolStripSeparator tsSep6;
        private ToolStripButton tsbPanMode;
        private ToolStripButton tsbCopySelect;
        private ToolStripButton tsbSnapshot;
        private ToolStripSeparator tsSep7;
        private ToolStripButton tsbFirstPage;
        private ToolStripButton tsbPrevPage;
        /// <summary>
        /// Page-number box. The Enter key writes its text to model.CurrentPageAndCount, and a
        /// binding writes the model's value back into it.
        /// </summary>
        private ToolStripTextBox tstbCurrent;
        private ToolStripButton tsbNextPage;
        private ToolStripButton tsbLastPage;
        private ToolStripSeparator tsSep8;
        private ToolStripButton tsbHistoryBack;
        private ToolStripButton tsbHistoryForward;
        private ToolStripSeparator tsSep9;
        private ToolStripButton tsbBackToParent;
        private ToolStripSeparator tsSep10;
        private ToolStripSeparator tsSep11;
        private ToolStripSeparator tsSep12;
        private ToolStripButton tsbTouchMode;
        private ToolStripDropDownButton tsbAnnotations;
        /// <summary>
        /// Assigned as tsbAnnotations.DropDown in InitializeComponent, and themed separately in
        /// SwitchStyles through its own SetMode.
        /// </summary>
        private ToolStripAnnotationDropDown annotationsDropdown;

        /// <summary>
        /// The as cast yields null if the host holds a control that is not a ZoomComboBox. Dispose
        /// guards the result with ?., but BindToModel and GetElements call members on it directly.
        /// </summary>
        private ZoomComboBox CurrentZoomComboBox
        {
            get { return tstbCurrentZoom.Control as ZoomComboBox; }
        }

        /// <summary>
        /// Runs once per type, before the first instance is built, so the
        /// EmbeddedResourceManager.InjectTo call for ViewerStrings always happens before any
        /// LocalizeComponent call reads those strings.
        /// </summary>
        static MainToolstrip()
        {
            EmbeddedResourceManager.InjectTo(typeof(ViewerStrings));
        }

        /// <summary>
        /// Starts as Modern, matching the styles the constructor applies. Because SetMode returns
        /// early when the mode is unchanged, calling SetMode(UITheme.Modern) on a new toolbar does
        /// nothing.
        /// </summary>
        private UITheme _mode = UITheme.Modern;
        /// <summary>
        /// Holds every disposable subscription made by both BindToModel overloads. Dispose disposes
        /// each entry and then sets its slot to null.
        /// </summary>
        private List<IDisposable> _bindings = new List<IDisposable>();

        public MainToolstrip()
        {
            // Must run first, because every later step reads item fields that this method creates.
            InitializeComponent();

            // The designer code sets the classic icons, so the Modern styles and icons are applied
            // here to match the initial _mode.
            SwitchStyles(_mode);
            SwitchIcons(_mode);

            // The direct cast throws InvalidCastException if the host holds any other type. At
            // this point the combo's width is the 80 pixels that SwitchStyles just set, so the
            // dropdown is 86 wide and is shifted 4 pixels left and 6 down from the combo.
            ModernZoomComboBox zoomCombo = (ModernZoomComboBox)tstbCurrentZoom.Control;
            zoomCombo.UITheme = _mode;
            zoomCombo.DropDownWidth = zoomCombo.Width + 6;
            zoomCombo.DropDownOffsetX = -4;
            zoomCombo.DropDownOffsetY = 6;

            // The same default font is set on the strip and on both hosted inputs, because the
            // hosted text box and combo are set separately from the strip here.
            Font = DefaultFontFactory.ApplicationDefaultFont;
            tstbCurrentZoom.Font = DefaultFontFactory.ApplicationDefaultFont;
            tstbCurrent.Font = DefaultFontFactory.ApplicationDefaultFont;

            // Runs after the resource loading in InitializeComponent, so these tooltip texts
            // replace any tooltip text applied from resources.
            LocalizeComponent();

            ToolStripTextBoxDisposeHelper.CreateToolStripDisposeHelpers(this);

            // Hides the drag grip.
            GripStyle = ToolStripGripStyle.Hidden;

            // Starts hidden. The AllowCancel listener in BindToModel shows this button in place of
            // tsbRefresh while cancelling is allowed.
            cancelButton.Visible = false;

            // Runs last, so it scales the Modern sizes that SwitchStyles has already set, using
            // the screen's DPI.
            ScaleToDpi(
                Internal.GraphicsExtensions2.ScreenResolution.X,
                Internal.GraphicsExtensions2.ScreenResolution.Y);
        }

        /// <summary>
        /// The DPI that the current item sizes were laid out for. It starts at 96, and ScaleToDpi
        /// replaces it after scaling, so a second call at the same DPI gives a ratio of 1 and
        /// leaves sizes unchanged.
        /// </summary>
        private SizeF AutoScaleDimensions = new SizeF(96, 96);

        /// <summary>
        /// Multiplies ImageScalingSize and each item's Size by the ratio of the target DPI to
        /// AutoScaleDimensions. At 144 DPI the ratio is 1.5, so a 32x32 button becomes 48x48 and a
        /// 24x24 image size becomes 36x36. Layout is suspended so the strip lays out only once,
        /// after all sizes change.
        /// </summary>
        private void ScaleToDpi(float dpiX, float dpiY)
        {
            SuspendLayout();

            var ratioX = dpiX / AutoScaleDimensions.Width;
            var ratioY = dpiY / AutoScaleDimensions.Height;

            // Skips scaling only when both ratios are at or below float.Epsilon, as with a zero
            // DPI. A ratio of exactly 1 still passes and rewrites every size to its current value.
            if (ratioX > float.Epsilon || ratioY > float.Epsilon)
            {
                // The int casts truncate. For example, a 38-pixel width at a 1.25 ratio gives
                // 47.5, which becomes 47.
                this.ImageScalingSize = new Size((int)(this.ImageScalingSize.Width * ratioX), (int)(this.ImageScalingSize.Height * ratioY));
                foreach (ToolStripItem tsItem in Items.OfType<ToolStripItem>())
                {   
                    tsItem.Size = new Size((int)(tsItem.Size.Width * ratioX), (int)(tsItem.Size.Height * ratioY));
                }
                // Records the new DPI so later ratios are measured from the sizes that were just
                // set.
                AutoScaleDimensions = new SizeF(dpiX, dpiY);
            }

            ResumeLayout();
        }

        /// <summary>
        /// Sets each item's tooltip from ViewerStrings. The classic branch of SwitchStyles calls
        /// this again after each ApplyResources, so these texts keep replacing the resource values.
        /// </summary>
        private void LocalizeComponent()
        {
            cancelButton.ToolTipText = ViewerStrings.MainToolstrip_cancelButtonToolTipText;
            tsbAnnotations.ToolTipText = ViewerStrings.MainToolstrip_tsbAnnotationsToolTipText;
            tsbBackToParent.ToolTipText = ViewerStrings.MainToolstrip_tsbBackToParentToolTipText;
            tsbContinuousMode.ToolTipText = ViewerStrings.MainToolstrip_tsbContinuousModeToolTipText;
            tsbCopySelect.ToolTipText = ViewerStrings.MainToolstrip_tsbCopySelectToolTipText;
            tsbCopy.ToolTipText = ViewerStrings.MainToolstrip_tsbCopyToolTipText;
            tsbFind.ToolTipText = ViewerStrings.MainToolstrip_tsbFindToolTipText;
            tsbFirstPage.ToolTipText = ViewerStrings.MainToolstrip_tsbFirstPageToolTipText;
            tsbFitPage.ToolTipText = ViewerStrings.MainToolstrip_tsbFitPageToolTipText;
            tsbFitWidth.ToolTipText = ViewerStrings.MainToolstrip_tsbFitWidthToolTipText;
            tsbHistoryBack.ToolTipText = ViewerStrings.MainToolstrip_tsbHistoryBackToolTipText;
            tsbHistoryForward.ToolTipText = ViewerStrings.MainToolstrip_tsbHistoryForwardToolTipText;
            tsbLastPage.ToolTipText = ViewerStrings.MainToolstrip_tsbLastPageToolTipText;
            tsbMultiPageMode.ToolTipText = ViewerStrings.MainToolstrip_tsbMultiPageModeToolTipText;
            tsbNextPage.ToolTipText = ViewerStrings.MainToolstrip_tsbNextPageToolTipText;
            tsbPanMode.ToolTipText = ViewerStrings.MainToolstrip_tsbPanModeToolTipText;
            tsbPrevPage.ToolTipText = ViewerStrings.MainToolstrip_tsbPrevPageToolTipText;
            tsbPrint.ToolTipText = ViewerStrings.MainToolstrip_tsbPrintToolTipText;
            tsbRefresh.ToolTipText = ViewerStrings.MainToolstrip_tsbRefreshToolTipText;
            tsbSinglePage.ToolTipText = ViewerStrings.MainToolstrip_tsbSinglePageToolTipText;
            tsbSnapshot.ToolTipText = ViewerStrings.MainToolstrip_tsbSnapshotToolTipText;
            tsbToogleSidebar.ToolTipText = ViewerStrings.MainToolstrip_tsbToogleSidebarToolTipText;
            tsbTouchMode.ToolTipText = ViewerStrings.MainToolstrip_tsbTouchModeToolTipText;
            tsbZoomIn.ToolTipText = ViewerStrings.MainToolstrip_tsbZoomInToolTipText;
            tsbZoomOut.ToolTipText = ViewerStrings.MainToolstrip_tsbZoomOutToolTipText;
            tstbCurrent.ToolTipText = ViewerStrings.MainToolstrip_tstbCurrentToolTipText;
            tsbGalleyMode.ToolTipText = ViewerStrings.MainToolstrip_tsbGalleyModeToolTipText;
            tsbSortAndFilter.ToolTipText = ViewerStrings.MainToolstrip_tsbSortAndFilter;
        }

        /// <summary>
        /// Calls the two-argument overload first, then adds bindings for galley mode,
        /// sort-and-filter and dashboard state. When viewerModel.IsDashboard is true, the galley,
        /// single-page, multi-page and continuous buttons are hidden and disabled, Print is hidden,
        /// and tsSep1 and tsSep3 are hidden with them.
        /// </summary>
        public void BindToModel(ToolbarViewModel model, bool isTouchSupported, ViewerModel viewerModel)
        {
            BindToModel(model, isTouchSupported);
            _bindings.AddRange(new IDisposable[]
            {
                tsbGalleyMode.Bind(model, m => m.AllowGalleyMode, (btn, b) => { btn.Visible = viewerModel.IsDashboard ? false : b; 
                    DisableSeparator(this.tsSep1, btn.Visible); }),
                tsbGalleyMode.Bind(model, m => m.GalleyMode, (btn, b) => btn.Checked = b),
                tsbGalleyMode.Bind(model.SetGalleyMode),
                tsbSortAndFilter.Bind(model.ToggleSortAndFilter),
                tsbSortAndFilter.Bind(model, m => m.SortAndFilterAvailable, (btn, available) => btn.Enabled = available),
                tsbSortAndFilter.Bind(model, m => m.SidebarInteractivityPaneActive, (btn, b) => btn.Checked = b),

                tsbGalleyMode.Bind(viewerModel, m => m.IsDashboard, (btn, b) =>
                {
                    // Returns without touching items if Dispose has already run, because the
                    // ViewerModel can raise IsDashboard after the toolbar is disposed.
                    if (_disposed)
                    {
                        return;
                    }
                    btn.Enabled = !b;
                    btn.Visible = !b;
                    // tsSep1 is shared with the AllowGalleyMode binding above. Both write to it,
                    // so it reflects whichever callback ran last.
                    DisableSeparator(this.tsSep1, !b);
                }),
                tsbSinglePage.Bind(viewerModel, m => m.IsDashboard, (btn, b) =>
                {
                    if (_disposed)
                    {
                        return;
                    }
                    btn.Enabled = !b;
                    btn.Visible = !b;
                    // tsSep3 is set by three bindings that all derive its value from the same
                    // IsDashboard flag, so they always agree.
                    DisableSeparator(this.tsSep3, !b);
                }),
                tsbMultiPageMode.Bind(viewerModel, m => m.IsDashboard, (btn, b) =>
                {
                    if (_disposed)
                    {
                        return;
                    }
                    btn.Enabled = !b;
                    btn.Visible = !b;
                    DisableSeparator(this.tsSep3, !b);
                }),
                tsbContinuousMode.Bind(viewerModel, m => m.IsDashboard, (btn, b) =>
                {
                    if (_disposed)
                    {
                        return;
                    }
                    btn.Enabled = !b;
                    btn.Visible = !b;
                    DisableSeparator(this.tsSep3, !b);
                }),
                tsbPrint.Bind(viewerModel, m => m.IsDashboard, (btn, b) =>
                {
                    if (_disposed)
                    {
                        return;
                    }
                    // Print is enabled only outside dashboard mode and only when the report is not
                    // in galley mode. Report.GalleyMode is read only when IsDashboard changes, so
                    // a later galley-mode change does not re-run this line.
                    btn.Enabled = !b && !viewerModel.Report.GalleyMode;
                    btn.Visible = !b;
                })
            });
        }

        /// <summary>
        /// Throws ArgumentNullException for a null model. It first wires raw WinForms events, each
        /// paired with an EventHandlerWrapper whose action unsubscribes it, and then adds the Bind
        /// subscriptions. All of them go into _bindings.
        /// </summary>
        public void BindToModel(ToolbarViewModel model, bool isTouchSupported)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

#pragma warning disable AC0001 // IDisposable field/property should be disposed in a Dispose method
            // A negative Delta, from wheeling toward the user, moves to the next page. Any other
            // Delta, including zero, moves to the previous page. CanExecute is checked first, so
            // at the first or last page the wheel does nothing.
            var mouseWheel = new MouseEventHandler((_, e) =>
            {
                if (e.Delta < 0)
                {
                    // Page down
                    if (model.GoNextPage.CanExecute(null))
                    {
                        model.GoNextPage.Execute(null);
                    }
                }
                else
                {
                    // Page up
                    if (model.GoPreviousPage.CanExecute(null))
                    {
                        model.GoPreviousPage.Execute(null);
                    }
                }
            });
            tstbCurrent.TextBox.MouseWheel += mouseWheel;

            // The wrapper stores the unsubscribe action, so disposing this entry in Dispose
            // removes the lambda from MouseWheel.
            _bindings.Add(new EventHandlerWrapper(() => tstbCurrent.TextBox.MouseWheel -= mouseWheel));
#pragma warning restore AC0001 // IDisposable field/property should be disposed in a Dispose method

            // Pushes the button's checked state to model.SidebarVisible. The SidebarVisible
            // binding below sets Checked from the model, which raises CheckedChanged and writes
            // the same value back.
            var checkedChanged = new EventHandler((_, e) => model.SidebarVisible = tsbToogleSidebar.Checked);
            tsbToogleSidebar.CheckedChanged += checkedChanged;

            _bindings.Add(new EventHandlerWrapper(() => tsbToogleSidebar.CheckedChanged -= checkedChanged));


            // Switches to the multi-page view, passing the picked grid's Height before its Width.
            // For example, a grid 3 wide and 2 high sends (MultiplePage, 2, 3).
            var gridSizeSelected = new EventHandler<GridSizeEventArgs>((_, args) =>
            {
                model.SetViewType.Execute(new ViewTypeParameters(ViewType.MultiplePage, args.NewGridSize.Height, args.NewGridSize.Width));
            });

            tsbMultiPageMode.GridSizeSelected += gridSizeSelected;

            _bindings.Add(new EventHandlerWrapper(() => tsbMultiPageMode.GridSizeSelected -= gridSizeSelected));

            // Enter hands the typed text to CurrentPageAndCount for the model to interpret. Up and
            // Down set Handled so the box does not act on the arrow key, then move one page back
            // or forward if the command allows it. All other keys are left to the text box.
            var keyDown = new KeyEventHandler((_, e) =>
            {
                switch (e.KeyCode)
                {
                    case Keys.Enter:
                        model.CurrentPageAndCount = tstbCurrent.Text;
                        break;
                    case Keys.Up:
                        e.Handled = true;
                        if (model.GoPreviousPage.CanExecute(null))
                        {
                            model.GoPreviousPage.Execute(null);
                        }
                        break;
                    case Keys.Down:
                        e.Handled = true;
                        if (model.GoNextPage.CanExecute(null))
                        {
                            model.GoNextPage.Execute(null);
                        }
                        break;
                }
            });
            tstbCurrent.KeyDown += keyDown;

            _bindings.Add(new EventHandlerWrapper(() => tstbCurrent.KeyDown -= keyDown));

            // Clears PageNumberHasFocus when the box loses focus, so the model's flag matches the
            // box. The PageNumberHasFocus binding focuses the box only when that flag is true.
            var lostFocus = new EventHandler((_, e) => model.PageNumberHasFocus = false);

            tstbCurrent.LostFocus += lostFocus;

            _bindings.Add(new EventHandlerWrapper(() => tstbCurrent.LostFocus -= lostFocus));

            // Swaps Refresh for Cancel while loading can be cancelled. The layout is suspended so
            // both visibility changes land in one layout pass.
            model.Listen(m => m.AllowCancel, () =>
            {
                this.SuspendLayout();
                tsbRefresh.Visible = !model.AllowCancel;
                cancelButton.Visible = model.AllowCancel;
                this.ResumeLayout(true);
            });

            // The annotations dropdown and the zoom combo bind to the same model through their own
            // BindToModel methods.
            annotationsDropdown.BindToModel(model);
            CurrentZoomComboBox.BindToModel(model);

            // Bind(command) and Bind(command, parameter) link an item to a model command.
            // Bind(model, selector, action) runs the action with the item and the selected
            // property's value. Each call returns an IDisposable stored in _bindings. The
            // touch-mode bindings convert the model's values with ToBool(isTouchSupported), and
            // the touch-mode command gets its parameter from the button's current Checked state
            // through Utility.ToTouchMode.
            _bindings.AddRange(new IDisposable[]
            {
#pragma warning disable AC0001 // IDisposable field/property should be disposed in a Dispose method
                tsbZoomIn.Bind(model.ZoomIn),
                tsbZoomOut.Bind(model.ZoomOut),
                tsbFitWidth.Bind(model, m => m.IsFitWidth, (btn, b) => btn.Checked = b),
                tsbFitWidth.Bind(model.SetZoomMode, ZoomMode.FitWidth),
                tsbFitPage.Bind(model, m => m.IsFitPage, (btn, b) => btn.Checked = b),
                tsbFitPage.Bind(model.SetZoomMode, ZoomMode.FitPage),
                tsbPrint.Bind(model.Print),
                tsbToogleSidebar.Bind(model, m => m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd),
                tsbToogleSidebar.Bind(model, m => m.SidebarVisible, (btn, b) => btn.Checked = b),
                tsbSinglePage.Bind(model, m => m.IsSinglePage, (btn, b) => btn.Checked = b),
                tsbSinglePage.Bind(model.SetViewType, new ViewTypeParameters(ViewType.SinglePage)),
                tsbSinglePage.Bind(model, m => m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd),
                tsbMultiPageMode.Bind(model, m => m.IsUIEnabled, (btn, hd) => btn.Enabled = hd),
                tsbContinuousMode.Bind(model, m => m.IsContinuous, (btn, b) => btn.Checked = b),
                tsbContinuousMode.Bind(model.SetViewType, new ViewTypeParameters(ViewType.ContinuousSinglePage)),
                tsbContinuousMode.Bind(model, m => m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd),
                tsbFind.Bind(model.DisplayFindDialog),
                tsbCopy.Bind(model.CopySelection),
                tstbCurrent.Bind(model, m => m.IsUIEnabled, (t, hd) =>
                {
                    // Skips enabling once the toolbar is disposed.
                    if ( !_disposed )
                        t.Enabled = hd;
                }),
                tstbCurrent.Bind(model, m => m.CurrentPageAndCount, (box, s) =>
                {
                    // Once the toolbar is disposed the text is not set. Otherwise the assignment
                    // goes through Viewer.SafeWin32Call.
                    if (!_disposed)
                        Viewer.SafeWin32Call(() => box.Text = s);
                }), 
                tstbCurrent.Bind(model, m => m.PageNumberHasFocus, (box, b) =>
                {
                    // Only a true value moves focus to the box. A false value leaves focus where
                    // it is.
                    if (b) box.Focus();
                }),
                tsbFirstPage.Bind(model.GoFirstPage),
                tsbPrevPage.Bind(model.GoPreviousPage),
                tsbNextPage.Bind(model.GoNextPage),
                tsbLastPage.Bind(model.GoLastPage),
                tsbHistoryBack.Bind(model.GoHistoryBack),
                tsbHistoryForward.Bind(model.GoHistoryNext),
                tsSep9.Bind(model, m => m.AllowBackToParent, (btn, b) => btn.Visible = b),
                tsbBackToParent.Bind(model.BackToParentReport),
                tsbBackToParent.Bind(model, m => m.AllowBackToParent, (btn, b) => btn.Visible = b),
                tsbRefresh.Bind(model.RefreshReport),
                cancelButton.Bind(model.CancelLoading),
                tsSep6.Bind(model, m => m.MouseModeButtonsVisible, (a, b) => a.Visible = b),
                tsbPanMode.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = mode == MouseMode.DragPan),
                tsbPanMode.Bind(model.SetMouseMode, MouseMode.DragPan),
                tsbPanMode.Bind(model, m => m.MouseModeButtonsVisible, (a, b) => a.Visible = b),
                tsbSnapshot.Bind(model, m=>m.MouseMode, (btn, mode)=> btn.Checked = mode == MouseMode.Snapshot),
                tsbSnapshot.Bind(model.SetMouseMode, MouseMode.Snapshot),
                tsbSnapshot.Bind(model, m=>m.MouseModeButtonsVisible, (a,b) => a.Visible = b),
                tsbCopySelect.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = mode == MouseMode.TextSelection),
                tsbCopySelect.Bind(model.SetMouseMode, MouseMode.TextSelection),
                tsbCopySelect.Bind(model, m=>m.MouseModeButtonsVisible, (a, b) => a.Visible = b),
                tsSep11.Bind(model, m => m.AnnotationButtonVisible, (btn, b) => btn.Visible = b),
                tsbAnnotations.Bind(model, m => m.AnnotationButtonsAvailable, (btn, b) => btn.Enabled = b),
                tsbAnnotations.Bind (model, m => m.AnnotationButtonVisible, (btn, b) => btn.Visible = b),
                tsSep12.Bind(model, m=>m.TouchModeButtonVisibility,
                    (s, v) => s.Visible = v.ToBool(isTouchSupported)),
                tsbTouchMode.Bind(model, m=>m.TouchMode, (btn, mode) => btn.Checked = mode.ToBool(isTouchSupported)),
                tsbTouchMode.Bind(model, m=>m.TouchModeButtonVisibility,
                    (btn, v) => btn.Visible = v.ToBool(isTouchSupported)),
#pragma warning restore AC0001 // IDisposable field/property should be disposed in a Dispose method
                tsbTouchMode.Bind(model.SetTouchMode,
                () => Utility.ToTouchMode(tsbTouchMode.Checked)),
                tsbTouchMode.Bind(model, m=>m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd),
#pragma warning disable AC0001 // IDisposable field/property should be disposed in a Dispose method
            });
        }

        /// <summary>
        /// Only sets the separator's Visible to the flag passed in, so passing true shows the
        /// separator.
        /// </summary>
        private void DisableSeparator(ToolStripSeparator separator, bool visible)
        {
            separator.Visible = visible;
        }

        /// <summary>
        /// Also replaces Renderer with ColorableToolStrip.Instance, overriding the renderer
        /// SwitchStyles chose until SwitchStyles runs again. It returns the elements of the page
        /// box, then the multi-page button, then the zoom combo, in that order.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            Renderer = ColorableToolStrip.Instance;
            return tstbCurrent.GetComponentElements()
                .Concat(tsbMultiPageMode.GetComponentElements())
                .Concat(CurrentZoomComboBox.GetComponentElements());
        }

        /// <summary>
        /// Reports no child controls. The colorable parts are all returned by GetElements instead.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return Enumerable.Empty<IColorableControl>();
        }

        /// <summary>
        /// The attribute makes the designer serialize this callback.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// Returns early if the mode is unchanged. Modern uses a fixed 24x24 image size, while
        /// classic uses 16x16 scaled by DpiScaling to the current DPI. Icons, item styles and the
        /// zoom combo's theme are then switched to match.
        /// </summary>
        public void SetMode(UITheme mode)
        {
            if (_mode == mode)
            {
                return;
            }

            _mode = mode;
            if (_mode == UITheme.Modern)
            {
                this.ImageScalingSize = new Size(24, 24);
            }
            else
            {
                this.ImageScalingSize = Internal.DpiScaling.ScaleToCurrentDpi(new Size(16, 16));
            }
            SwitchIcons(mode);
            SwitchStyles(mode);
            ((ModernZoomComboBox)tstbCurrentZoom.Control).UITheme = mode;
        }

        /// <summary>
        /// Modern applies a custom renderer, 4-pixel padding and margins, and fixed sizes: 32x32
        /// buttons, 38x32 dropdown buttons, a 90x32 white borderless page box and an 80x32 zoom
        /// combo with transparent arrows. Classic applies the professional renderer and
        /// auto-sizing, zero padding with a 0,1,0,2 margin, reloaded resource values and system
        /// colors, and removes the rounded-border handlers.
        /// </summary>
        private void SwitchStyles(UITheme mode)
        {
            if (mode == UITheme.Modern)
            {
                ((tsbMultiPageMode.DropDown as MultiPageDropdown)).SetMode(mode);
                annotationsDropdown.SetMode(mode);
                Renderer = new ModernToolStripRenderer();
                for (var i = 0; i < Items.Count; i++)
                {
                    Items[i].Padding = new Padding(4, 4, 4, 4);
                    Items[i].Margin = new Padding(4, 4, 4, 4);
                    // ToolStripTextBox also derives from ToolStripControlHost, so the zoom check
                    // runs first. The continue skips the later branches only for the zoom host,
                    // and the page box falls through to the text box branch.
                    if (Items[i] is ToolStripControlHost host)
                    {
                        if (host.Control is ZoomComboBox zoom)
                        {
                            // Each Modern pass adds this handler and each classic pass removes it.
                            // Because SetMode ignores a repeat of the current mode, handlers do
                            // not pile up when the mode switches back and forth.
                            host.Paint += PaintRoundedBorder;
                            zoom.ArrowBackColor = Color.Transparent;
                            zoom.ArrowBackDisabledColor = Color.Transparent;
                            zoom.HoverArrowBackColor = Color.Transparent;
                            zoom.CheckedArrowBackColor = Color.Transparent;
                            zoom.Size = new Size(80, 32);
                            zoom.BorderStyle = ButtonBorderStyle.None;
                            continue;
                        }
                    }
                    if (Items[i] is ToolStripTextBox textBox)
                    {
                        textBox.Size = new Size(90, 32);
                        textBox.BackColor = Color.White;                        
                        textBox.Paint += PaintRoundedBorder;
                        textBox.BorderStyle = BorderStyle.None;
                    }
                    else if (Items[i] is ToolStripButton btn)
                    {
                        
                        btn.AutoSize = false;
                        btn.Size = new Size(32, 32);
                        btn.ImageScaling = ToolStripItemImageScaling.SizeToFit;
                    }
                    else if (Items[i] is ToolStripDropDownButton dropDownButton)
                    {
                        dropDownButton.AutoSize = false;
                        dropDownButton.Size = new Size(38, 32);
                        dropDownButton.ImageScaling = ToolStripItemImageScaling.SizeToFit;
                    }
                }
            }
            else
            {
                ((tsbMultiPageMode.DropDown as MultiPageDropdown)).SetMode(mode);
                annotationsDropdown.SetMode(mode);
                Renderer = new ToolStripProfessionalRenderer();
                // Reloads the values the designer stored for each item, looked up by the item's
                // Name, undoing the fixed Modern sizes.
                var resources = new ComponentResourceManager(typeof(MainToolstrip));
                for (var i = 0; i < Items.Count; i++)
                {
                    Items[i].AutoSize = true;
                    Items[i].Padding = new Padding(0, 0, 0, 0);
                    Items[i].Margin = new Padding(0, 1, 0, 2);
                    resources.ApplyResources(Items[i], Items[i].Name);
                    // Runs once per item inside the loop, so tooltip text applied by
                    // ApplyResources is always replaced by the ViewerStrings texts.
                    LocalizeComponent();
                    if (Items[i] is ToolStripButton btn)
                    {
                        btn.AutoSize = true;
                        btn.ImageScaling = ToolStripItemImageScaling.SizeToFit;
                    }
                    else if (Items[i] is ToolStripControlHost host)
                    {
                        if (host.Control is ZoomComboBox zoom)
                        {
                            host.Paint -= PaintRoundedBorder;
                            zoom.ArrowBackColor = SystemColors.Control;
                            zoom.ArrowBackDisabledColor = SystemColors.Control;
                            zoom.HoverArrowBackColor = Color.FromArgb(255, 179, 215, 243);
                            // Clears any clipping region on the combo so it paints its full
                            // rectangle with the solid border.
                            zoom.Region = null;
                            zoom.BorderStyle = ButtonBorderStyle.Solid;
                            continue;
                        }
                    }
                    if (Items[i] is ToolStripTextBox textBox)
                    {
                        textBox.BackColor = SystemColors.Window;
                        textBox.Paint -= PaintRoundedBorder;
                        textBox.BorderStyle = BorderStyle.Fixed3D;
                    }
                    else if (Items[i] is ToolStripDropDownButton dropDownButton)
                    {
                        dropDownButton.AutoSize = true;
                        dropDownButton.ShowDropDownArrow = true;
                        dropDownButton.ImageScaling = ToolStripItemImageScaling.SizeToFit;
                    }
                }
            }
        }

        /// <summary>
        /// Sets every button's image for the given mode. The classic set is the same set of images
        /// that InitializeComponent assigns.
        /// </summary>
        private void SwitchIcons(UITheme mode)
        {
            if (mode == UITheme.Modern)
            {
                tsbToogleSidebar.Image = Properties.Resources.CmdIcon_toc_modern;
                tsbPrint.Image = Properties.Resources.CmdIcon_print_modern;
                tsbGalleyMode.Image = Properties.Resources.CmdIcon_GalleyMode_modern;
                tsbCopy.Image = Properties.Resources.CmdIcon_Copy_modern;
                tsbFind.Image = Properties.Resources.CmdIcon_search_modern;
                tsbZoomOut.Image = Properties.Resources.CmdIcon_zoomout_modern;
                tsbZoomIn.Image = Properties.Resources.CmdIcon_zoomin_modern;
                tsbFitWidth.Image = Properties.Resources.CmdIcon_fitWidth_modern;
                tsbFitPage.Image = Properties.Resources.CmdIcon_fitPage_modern;
                tsbSinglePage.Image = Properties.Resources.CmdIcon_singlepage_modern;
                tsbContinuousMode.Image = Properties.Resources.CmdIcon_Continuous_modern;
                tsbMultiPageMode.Image = Properties.Resources.CmdIcon_multipage_modern;
                tsbFirstPage.Image = Properties.Resources.CmdIcon_firstpage_modern;
                tsbPrevPage.Image = Properties.Resources.CmdIcon_previouspage_modern;
                tsbNextPage.Image = Properties.Resources.CmdIcon_nextpage_modern;
                tsbLastPage.Image = Properties.Resources.CmdIcon_lastpage_modern;
                tsbHistoryBack.Image = Properties.Resources.CmdIcon_Backward_modern;
                tsbHistoryForward.Image = Properties.Resources.CmdIcon_forward_modern;
                tsbBackToParent.Image = Properties.Resources.CmdIcon_BackToParent_modern;
                tsbRefresh.Image = Properties.Resources.CmdIcon_Refresh_modern;
                tsbPanMode.Image = Properties.Resources.CmdIcon_MouseModePan_modern;
                tsbCopySelect.Image = Properties.Resources.CmdIcon_MouseModeCopySelect_modern;
                tsbSnapshot.Image = Properties.Resources.CmdIcon_MouseModeSnapshot_modern;
                tsbAnnotations.Image = Properties.Resources.CmdIcon_Annotation_modern;
                cancelButton.Image = Properties.Resources.Close_modern;
                tsbTouchMode.Image = Properties.Resources.CmdIcon_TouchMode_modern;
                tsbSortAndFilter.Image = Properties.Resources.CmdIcon_sort_and_filter_modern;
            }
            else
            {
                tsbToogleSidebar.Image = Properties.Resources.CmdIcon_toc;
                tsbPrint.Image = Properties.Resources.CmdIcon_print;
                tsbGalleyMode.Image = Properties.Resources.CmdIcon_GalleyMode;
                tsbCopy.Image = Properties.Resources.CmdIcon_Copy;
                tsbFind.Image = Properties.Resources.CmdIcon_search;
                tsbZoomOut.Image = Properties.Resources.CmdIcon_zoomout;
                tsbZoomIn.Image = Properties.Resources.CmdIcon_zoomin;
                tsbFitWidth.Image = Properties.Resources.CmdIcon_fitWidth;
                tsbFitPage.Image = Properties.Resources.CmdIcon_fitPage;
                tsbSinglePage.Image = Properties.Resources.CmdIcon_singlepage;
                tsbContinuousMode.Image = Properties.Resources.CmdIcon_Continuous;
                tsbMultiPageMode.Image = Properties.Resources.CmdIcon_multipage;
                tsbFirstPage.Image = Properties.Resources.CmdIcon_firstpage;
                tsbPrevPage.Image = Properties.Resources.CmdIcon_previouspage;
                tsbNextPage.Image = Properties.Resources.CmdIcon_nextpage;
                tsbLastPage.Image = Properties.Resources.CmdIcon_lastpage;
                tsbHistoryBack.Image = Properties.Resources.CmdIcon_Backward;
                tsbHistoryForward.Image = Properties.Resources.CmdIcon_forward;
                tsbBackToParent.Image = Properties.Resources.CmdIcon_BackToParent;
                tsbRefresh.Image = Properties.Resources.CmdIcon_Refresh;
                tsbPanMode.Image = Properties.Resources.CmdIcon_MouseModePan;
                tsbCopySelect.Image = Properties.Resources.CmdIcon_MouseModeCopySelect;
                tsbSnapshot.Image = Properties.Resources.CmdIcon_MouseModeSnapshot;
                tsbAnnotations.Image = Properties.Resources.CmdIcon_Annotation;
                cancelButton.Image = Properties.Resources.Close;
                tsbTouchMode.Image = Properties.Resources.CmdIcon_TouchMode;
                tsbSortAndFilter.Image = Properties.Resources.CmdIcon_sort_and_filter;
            }
        }

        /// <summary>
        /// Draws a 2-pixel rounded outline in ModernColors.Secondary, inset by 1 pixel. It is sized
        /// from the clip rectangle, so a 90x32 clip gives the rectangle (1, 1, 88, 30).
        /// </summary>
        private void PaintRoundedBorder(object sender, PaintEventArgs e)
        {
            System.Drawing.Drawing2D.GraphicsPath path = RenderingTools.CreateRoundedRect(new Rectangle(1, 1, e.ClipRectangle.Width-2, e.ClipRectangle.Height-2));
            using (var pen = new Pen(ModernColors.Secondary, 2)) {
                RenderingTools.DrawPath(e.Graphics, pen, path);
            }            
        }

        /// <summary>
        /// Disposes each binding, the annotations dropdown, the zoom combo and components, then
        /// sets _disposed. base.Dispose runs only when the control is not already disposed and has
        /// a window handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_bindings != null)
                {
                    for (int i = 0; i < _bindings.Count; i++)
                    {
                        // The ?. covers slots that an earlier Dispose call already set to null.
                        _bindings[i]?.Dispose();
                        _bindings[i] = null;
                    }
                }
                annotationsDropdown?.Dispose();
                CurrentZoomComboBox?.Dispose();
                components?.Dispose();
            }
            // Set whether or not disposing is true, so the binding guards stop acting after any
            // Dispose call.
            _disposed = true;
            if (!IsDisposed && IsHandleCreated)
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Creates every item with its classic icon and loads its resource values by name. It then
        /// adds the items to Items in display order, which differs from the order they are created.
        /// SwitchStyles and ScaleToDpi both walk Items, so they use this order. The initial image
        /// scaling size is 24x24.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(MainToolstrip));
            this.tsbToogleSidebar = new ToolStripButton();
            this.tsbSortAndFilter = new ToolStripButton();
            this.tsSep1 = new ToolStripSeparator();
            this.tsbPrint = new ToolStripButton();
            this.tsSep5 = new ToolStripSeparator();
            this.tsbCopy = new ToolStripButton();
            this.tsSep4 = new ToolStripSeparator();
            this.tsbZoomOut = new ToolStripButton();
            this.tstbCurrentZoom = new ToolStripControlHost(new ModernZoomComboBox());
            this.tsbZoomIn = new ToolStripButton();
            this.tsSep2 = new ToolStripSeparator();
            this.tsbFitWidth = new ToolStripButton();
            this.tsbFitPage = new ToolStripButton();
            this.tsSep3 = new ToolStripSeparator();
            this.tsbGalleyMode = new ToolStripButton();
            this.tsbSinglePage = new ToolStripButton();
            this.tsbContinuousMode = new ToolStripButton();
            this.tsbFind = new ToolStripButton();
            this.tsbRefresh = new ToolStripButton();
            this.tsbMultiPageMode = new MultiPageDropDownButton();
            this.cancelButton = new ToolStripButton();
            this.tsSep6 = new ToolStripSeparator();
            this.tsbPanMode = new ToolStripButton();
            this.tsbCopySelect = new ToolStripButton();
            this.tsbSnapshot = new ToolStripButton();
            this.tsSep7 = new ToolStripSeparator();
            this.tsbFirstPage = new ToolStripButton();
            this.tsbPrevPage = new ToolStripButton();
            this.tstbCurrent = new ToolStripTextBox();
            this.tsbNextPage = new ToolStripButton();
            this.tsbLastPage = new ToolStripButton();
            this.tsSep8 = new ToolStripSeparator();
            this.tsbHistoryBack = new ToolStripButton();
            this.tsbHistoryForward = new ToolStripButton();
            this.tsSep9 = new ToolStripSeparator();
            this.tsbBackToParent = new ToolStripButton();
            this.tsSep10 = new ToolStripSeparator();
            this.tsSep11 = new ToolStripSeparator();
            this.tsbAnnotations = new ToolStripDropDownButton();
            this.annotationsDropdown = new ToolStripAnnotationDropDown();
            this.tsSep12 = new ToolStripSeparator();
            this.tsbTouchMode = new ToolStripButton();
            this.SuspendLayout();

            this.tsbToogleSidebar.CheckOnClick = true;
            this.tsbToogleSidebar.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbToogleSidebar.Image = Properties.Resources.CmdIcon_toc;
            resources.ApplyResources(this.tsbToogleSidebar, "tsbToogleSidebar");
            this.tsbToogleSidebar.Name = "tsbToogleSidebar";

            this.tsbSortAndFilter.CheckOnClick = true;
            this.tsbSortAndFilter.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbSortAndFilter.Image = Properties.Resources.CmdIcon_sort_and_filter;
            resources.ApplyResources(this.tsbSortAndFilter, "tsbSortAndFilter");
            this.tsbSortAndFilter.Name = "tsbSortAndFilter";

            this.tsSep1.Name = "tsSep1";
            resources.ApplyResources(this.tsSep1, "tsSep1");

            this.tsbPrint.Image = Properties.Resources.CmdIcon_print;
            resources.ApplyResources(this.tsbPrint, "tsbPrint");
            this.tsbPrint.Name = "tsbPrint";

            this.tsSep5.Name = "tsSep5";
            resources.ApplyResources(this.tsSep5, "tsSep5");

            this.tsbCopy.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbCopy.Image = Properties.Resources.CmdIcon_Copy;
            resources.ApplyResources(this.tsbCopy, "tsbCopy");
            this.tsbCopy.Name = "tsbCopy";

            this.tsSep4.Name = "tsSep4";
            resources.ApplyResources(this.tsSep4, "tsSep4");

            this.tsbZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbZoomOut.Image = Properties.Resources.CmdIcon_zoomout;
            resources.ApplyResources(this.tsbZoomOut, "tsbZoomOut");
            this.tsbZoomOut.Name = "tsbZoomOut";

            this.tstbCurrentZoom.Name = "tstbCurrentZoom";
            resources.ApplyResources(this.tstbCurrentZoom, "tstbCurrentZoom");

            this.tsbZoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbZoomIn.Image = Properties.Resources.CmdIcon_zoomin;
            resources.ApplyResources(this.tsbZoomIn, "tsbZoomIn");
            this.tsbZoomIn.Name = "tsbZoomIn";

            this.tsSep2.Name = "tsSep2";
            resources.ApplyResources(this.tsSep2, "tsSep2");

            this.tsbFitWidth.CheckOnClick = true;
            this.tsbFitWidth.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbFitWidth.Image = Properties.Resources.CmdIcon_fitWidth;
            resources.ApplyResources(this.tsbFitWidth, "tsbFitWidth");
            this.tsbFitWidth.Name = "tsbFitWidth";

            this.tsbFitPage.CheckOnClick = true;
            this.tsbFitPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbFitPage.Image = Properties.Resources.CmdIcon_fitPage;
            resources.ApplyResources(this.tsbFitPage, "tsbFitPage");
            this.tsbFitPage.Name = "tsbFitPage";

            this.tsSep3.Name = "tsSep3";
            resources.ApplyResources(this.tsSep3, "tsSep3");

            this.tsbGalleyMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbGalleyMode.Image = Properties.Resources.CmdIcon_GalleyMode;
            resources.ApplyResources(this.tsbGalleyMode, "tsbGalleyMode");
            this.tsbGalleyMode.Name = "tsbGalleyMode";

            this.tsbSinglePage.CheckOnClick = true;
            this.tsbSinglePage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbSinglePage.Image = Properties.Resources.CmdIcon_singlepage;
            resources.ApplyResources(this.tsbSinglePage, "tsbSinglePage");
            this.tsbSinglePage.Name = "tsbSinglePage";

            this.tsbContinuousMode.CheckOnClick = true;
            this.tsbContinuousMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbContinuousMode.Image = Properties.Resources.CmdIcon_Continuous;
            resources.ApplyResources(this.tsbContinuousMode, "tsbContinuousMode");
            this.tsbContinuousMode.Name = "tsbContinuousMode";

            this.tsbFind.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbFind.Image = Properties.Resources.CmdIcon_search;
            resources.ApplyResources(this.tsbFind, "tsbFind");
            this.tsbFind.Name = "tsbFind";

            this.tsbRefresh.Image = Properties.Resources.CmdIcon_Refresh;
            resources.ApplyResources(this.tsbRefresh, "tsbRefresh");
            this.tsbRefresh.Name = "tsbRefresh";

            this.tsbMultiPageMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbMultiPageMode.Image = Properties.Resources.CmdIcon_multipage;
            resources.ApplyResources(this.tsbMultiPageMode, "tsbMultiPageMode");
            this.tsbMultiPageMode.Name = "tsbMultiPageMode";

            this.cancelButton.Image = Properties.Resources.Close;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";

            this.tsSep6.Name = "tsSep6";
            resources.ApplyResources(this.tsSep6, "tsSep6");

            this.tsbPanMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbPanMode.Image = Properties.Resources.CmdIcon_MouseModePan;
            resources.ApplyResources(this.tsbPanMode, "tsbPanMode");
            this.tsbPanMode.Name = "tsbPanMode";

            this.tsbCopySelect.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbCopySelect.Image = Properties.Resources.CmdIcon_MouseModeCopySelect;
            resources.ApplyResources(this.tsbCopySelect, "tsbCopySelect");
            this.tsbCopySelect.Name = "tsbCopySelect";

            this.tsbSnapshot.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbSnapshot.Image = Properties.Resources.CmdIcon_MouseModeSnapshot;
            resources.ApplyResources(this.tsbSnapshot, "tsbSnapshot");
            this.tsbSnapshot.Name = "tsbSnapshot";

            this.tsSep7.Name = "tsSep7";
            resources.ApplyResources(this.tsSep7, "tsSep7");

            this.tsbFirstPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbFirstPage.Image = Properties.Resources.CmdIcon_firstpage;
            resources.ApplyResources(this.tsbFirstPage, "tsbFirstPage");
            this.tsbFirstPage.Name = "tsbFirstPage";

            this.tsbPrevPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbPrevPage.Image = Properties.Resources.CmdIcon_previouspage;
            resources.ApplyResources(this.tsbPrevPage, "tsbPrevPage");
            this.tsbPrevPage.Name = "tsbPrevPage";

            resources.ApplyResources(this.tstbCurrent, "tstbCurrent");
            this.tstbCurrent.Name = "tstbCurrent";

            this.tsbNextPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbNextPage.Image = Properties.Resources.CmdIcon_nextpage;
            resources.ApplyResources(this.tsbNextPage, "tsbNextPage");
            this.tsbNextPage.Name = "tsbNextPage";

            this.tsbLastPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbLastPage.Image = Properties.Resources.CmdIcon_lastpage;
            resources.ApplyResources(this.tsbLastPage, "tsbLastPage");
            this.tsbLastPage.Name = "tsbLastPage";

            this.tsSep8.Name = "tsSep8";
            resources.ApplyResources(this.tsSep8, "tsSep8");

            this.tsbHistoryBack.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbHistoryBack.Image = Properties.Resources.CmdIcon_Backward;
            resources.ApplyResources(this.tsbHistoryBack, "tsbHistoryBack");
            this.tsbHistoryBack.Name = "tsbHistoryBack";

            this.tsbHistoryForward.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbHistoryForward.Image = Properties.Resources.CmdIcon_forward;
            resources.ApplyResources(this.tsbHistoryForward, "tsbHistoryForward");
            this.tsbHistoryForward.Name = "tsbHistoryForward";

            this.tsSep9.Name = "tsSep9";
            resources.ApplyResources(this.tsSep9, "tsSep9");

            this.tsbBackToParent.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbBackToParent.Image = Properties.Resources.CmdIcon_BackToParent;
            resources.ApplyResources(this.tsbBackToParent, "tsbBackToParent");
            this.tsbBackToParent.Name = "tsbBackToParent";

            this.tsSep10.Name = "tsSep10";
            resources.ApplyResources(this.tsSep10, "tsSep10");

            this.tsSep11.Name = "tsSep11";
            resources.ApplyResources(this.tsSep11, "tsSep11");

            this.annotationsDropdown.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.annotationsDropdown.Name = "annotationsDropdown";
            resources.ApplyResources(this.annotationsDropdown, "annotationsDropdown");

            this.tsbAnnotations.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbAnnotations.DropDown = this.annotationsDropdown;
            this.tsbAnnotations.Image = Properties.Resources.CmdIcon_Annotation;
            resources.ApplyResources(this.tsbAnnotations, "tsbAnnotations");
            this.tsbAnnotations.Name = "tsbAnnotations";

            this.tsSep12.Name = "tsSep12";
            resources.ApplyResources(this.tsSep12, "tsSep12");

            this.tsbTouchMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbTouchMode.CheckOnClick = true;
            this.tsbTouchMode.Overflow = ToolStripItemOverflow.Never;
            this.tsbTouchMode.Image = Properties.Resources.CmdIcon_TouchMode;
            resources.ApplyResources(this.tsbTouchMode, "tsbTouchMode");
            this.tsbTouchMode.Name = "tsbTouchMode";

            this.AccessibleName = "toolStripMain";
            this.Items.AddRange(new ToolStripItem[]
            {
                this.tsbToogleSidebar,
                this.tsbSortAndFilter,
                this.tsSep1,
                this.tsbPrint,
                this.tsbGalleyMode,
                this.tsSep5,
                this.tsbCopy,
                this.tsbFind,
                this.tsSep4,
                this.tsbZoomOut,
                this.tsbZoomIn,
                this.tstbCurrentZoom,
                this.tsSep2,
                this.tsbFitWidth,
                this.tsbFitPage,
                this.tsSep3,
                this.tsbSinglePage,
                this.tsbContinuousMode,
                this.tsbMultiPageMode,
                this.tsSep7,
                this.tsbFirstPage,
                this.tsbPrevPage,
                this.tstbCurrent,
                this.tsbNextPage,
                this.tsbLastPage,
                this.tsSep8,
                this.tsbHistoryBack,
                this.tsbHistoryForward,
                this.tsSep9,
                this.tsbBackToParent,
                this.tsSep10,
                this.tsbRefresh,
                this.cancelButton,
                this.tsSep6,
                this.tsbPanMode,
                this.tsbCopySelect,
                this.tsbSnapshot,
                this.tsSep11,
                this.tsbAnnotations,
                this.tsSep12,
                this.tsbTouchMode
            });
            this.ImageScalingSize = new Size(24, 24);
            this.ResumeLayout(false);
        }
    }
}
