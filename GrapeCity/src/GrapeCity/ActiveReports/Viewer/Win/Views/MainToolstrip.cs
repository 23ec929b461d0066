/*
 * A WinForms ToolStrip that serves as the report viewer's main toolbar. The constructor runs the
 * designer-generated InitializeComponent, applies the Modern theme's styles and icons, sets up the
 * zoom combo box, fonts and localized tooltips, then scales item sizes to the screen DPI.
 * BindToModel wires every item to a ToolbarViewModel: commands are attached to buttons, model
 * properties drive Checked, Enabled and Visible, and a few key, wheel and focus events write
 * values back. The three-argument overload adds dashboard-dependent visibility from a ViewerModel.
 * SetMode restyles the strip between Modern and the classic look, and the _disposed flag set in
 * Dispose turns several bound callbacks into no-ops once the strip is gone.
 */
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using GrapeCity.Viewer.Common;
using ToolStripRenderer = GrapeCity.ActiveReports.Viewer.Win.Theming.ToolStripRenderer;
using static GrapeCity.ActiveReports.Viewer.Common.Internal.BindingExtensions;
using static GrapeCity.Viewer.Common.Model.ActiveModelListenExtensions;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    /// <summary>
    /// Tool strip implementation of the main tool bar view.
    /// </summary>
    internal partial class MainToolstrip : ToolStrip, IColorableControl
    {

#pragma warning disable SA1306 // Field names must begin with lower-case letter

        /// <summary>
        /// Current theme. It starts as Modern, so the constructor applies Modern styles and icons,
        /// and SetMode compares against it to skip a switch to the theme already shown.
        /// </summary>
        Viewer.Common.Model.UITheme _mode = UITheme.Modern;
        /// <summary>
        /// DPI that the current item sizes correspond to. It starts at 96, so the first ScaleToDpi
        /// call scales relative to 96, and it is overwritten with each DPI applied so a later call
        /// scales relative to the last one.
        /// </summary>
        SizeF AutoScaleDimensions = new SizeF(96.0F, 96.0F);
        /// <summary>
        /// Set to true by Dispose. Model callbacks check it so that notifications arriving after
        /// disposal leave the disposed items alone.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <c>MainToolstrip</c> class.
        /// </summary>
        public MainToolstrip()
        {
            // Must run first: every statement below dereferences items that InitializeComponent
            // creates.
            InitializeComponent();
            // SwitchStyles gives the freshly created items the Modern renderer, padding and fixed
            // sizes; SwitchIcons then replaces the designer's classic images with the Modern set.
            SwitchStyles(_mode);
            SwitchIcons(_mode);
            // The hosted control is created in InitializeComponent as a ModernZoomComboBox, so
            // this cast holds. Its drop-down is made six pixels wider than the box and opens 4
            // pixels to the left and 6 pixels down.
            var cb = ((ModernZoomComboBox)tstbCurrentZoom.Control);
            cb.UITheme = _mode;
            cb.DropDownWidth = cb.Width + 6;
            cb.DropDownOffsetX = -4;
            cb.DropDownOffsetY = 6;
            // The font is set on the strip and again on the two text-entry items so that they all
            // use the same application default.
            this.Font = DefaultFontFactory.ApplicationDefaultFont;
            tstbCurrentZoom.Font = DefaultFontFactory.ApplicationDefaultFont;
            tstbCurrent.Font = DefaultFontFactory.ApplicationDefaultFont;
            // Tooltips come from the localized strings table rather than from the designer
            // resources.
            LocalizeComponent();
            // Runs once every item exists, since it is given the whole strip.
            ToolStripTextBoxDisposeHelper.CreateToolStripDisposeHelpers(this);

            // The cancel button starts hidden; it only appears when the model's AllowCancel turns
            // true, which hides Refresh in exchange (see BindToModel).
            GripStyle = ToolStripGripStyle.Hidden;
            cancelButton.Visible = false;
            // Scaling runs last, so the fixed sizes that SwitchStyles just set are the ones
            // multiplied.
            ScaleToDpi(GraphicsExtensions2.ScreenResolution.X, GraphicsExtensions2.ScreenResolution.Y);
        }

        /// <summary>
        /// Multiplies ImageScalingSize and each item's Size by the ratio of the target DPI to the
        /// recorded AutoScaleDimensions, then records the target DPI. Layout is suspended so the
        /// strip lays out once at the end. For example, at 120 DPI the factor is 1.25, so 24x24
        /// images become 30x30 and a 32x32 button becomes 40x40.
        /// </summary>
        private void ScaleToDpi(float dpiX, float dpiY)
        {
            this.SuspendLayout();
            var scaleWidthFactor = dpiX / AutoScaleDimensions.Width;
            var scaleHeightFactor = dpiY / AutoScaleDimensions.Height;
            // At 96 DPI both factors are 1 and sizes are unchanged. The int casts truncate, so 32
            // × 1.1 = 35.2 becomes 35.
            if ((scaleWidthFactor > float.Epsilon) || (scaleHeightFactor > float.Epsilon))
            {
                ImageScalingSize = new Size((int)(ImageScalingSize.Width * scaleWidthFactor), (int)(ImageScalingSize.Height * scaleHeightFactor));
                // Each item is resized directly, including separators and the hosted controls.
                foreach (ToolStripItem item in Items.OfType<ToolStripItem>())
                {
                    item.Size = new Size((int)(item.Size.Width * scaleWidthFactor), (int)(item.Size.Height * scaleHeightFactor));
                }

                // Recording the DPI just applied means a second call at the same DPI yields
                // factors of 1 rather than scaling again.
                AutoScaleDimensions = new SizeF(dpiX, dpiY);
            }
            this.ResumeLayout();
        }

        /// <summary>
        /// Assigns tooltips to every button, to the annotations drop-down and to the page text box
        /// from the localized strings table. The zoom host and the separators are not given
        /// tooltips here. It is called from the constructor and again by the classic branch of
        /// SwitchStyles.
        /// </summary>
        private void LocalizeComponent()
        {
            cancelButton.ToolTipText = strings.MainToolstrip_cancelButtonToolTipText;
            tsbAnnotations.ToolTipText = strings.MainToolstrip_tsbAnnotationsToolTipText;
            tsbBackToParent.ToolTipText = strings.MainToolstrip_tsbBackToParentToolTipText;
            tsbContinuousMode.ToolTipText = strings.MainToolstrip_tsbContinuousModeToolTipText;
            tsbCopySelect.ToolTipText = strings.MainToolstrip_tsbCopySelectToolTipText;
            tsbCopy.ToolTipText = strings.MainToolstrip_tsbCopyToolTipText;
            tsbFind.ToolTipText = strings.MainToolstrip_tsbFindToolTipText;
            tsbFirstPage.ToolTipText = strings.MainToolstrip_tsbFirstPageToolTipText;
            tsbFitPage.ToolTipText = strings.MainToolstrip_tsbFitPageToolTipText;
            tsbFitWidth.ToolTipText = strings.MainToolstrip_tsbFitWidthToolTipText;
            tsbHistoryBack.ToolTipText = strings.MainToolstrip_tsbHistoryBackToolTipText;
            tsbHistoryForward.ToolTipText = strings.MainToolstrip_tsbHistoryForwardToolTipText;
            tsbLastPage.ToolTipText = strings.MainToolstrip_tsbLastPageToolTipText;
            tsbMultiPageMode.ToolTipText = strings.MainToolstrip_tsbMultiPageModeToolTipText;
            tsbNextPage.ToolTipText = strings.MainToolstrip_tsbNextPageToolTipText;
            tsbPanMode.ToolTipText = strings.MainToolstrip_tsbPanModeToolTipText;
            tsbPrevPage.ToolTipText = strings.MainToolstrip_tsbPrevPageToolTipText;
            tsbPrint.ToolTipText = strings.MainToolstrip_tsbPrintToolTipText;
            tsbRefresh.ToolTipText = strings.MainToolstrip_tsbRefreshToolTipText;
            tsbSinglePage.ToolTipText = strings.MainToolstrip_tsbSinglePageToolTipText;
            tsbSnapshot.ToolTipText = strings.MainToolstrip_tsbSnapshotToolTipText;
            tsbToogleSidebar.ToolTipText = strings.MainToolstrip_tsbToogleSidebarToolTipText;
            tsbTouchMode.ToolTipText = strings.MainToolstrip_tsbTouchModeToolTipText;
            tsbZoomIn.ToolTipText = strings.MainToolstrip_tsbZoomInToolTipText;
            tsbZoomOut.ToolTipText = strings.MainToolstrip_tsbZoomOutToolTipText;
            tstbCurrent.ToolTipText = strings.MainToolstrip_tstbCurrentToolTipText;
            tsbGalleyMode.ToolTipText = strings.MainToolstrip_tsbGalleyModeToolTipText;
        }

        /// <summary>
        /// Runs the core binding first, then adds bindings driven by the viewer model's
        /// IsDashboard. When IsDashboard is true, the galley, single-page, multi-page, continuous
        /// and print buttons are disabled and hidden, and separators tsSep1 and tsSep3 are hidden
        /// along with them.
        /// </summary>
        public void BindToModel(Viewer.Common.ViewModel.ToolbarViewModel model, bool isTouchSupported, ViewerModel viewerModel)
        {
            BindToModel(model, isTouchSupported);
            // Galley visibility follows AllowGalleyMode except in a dashboard, where it is forced
            // off. tsSep1 is made to match the button's resulting visibility.
            tsbGalleyMode.Bind(model, m => m.AllowGalleyMode, (btn, b) =>
            {
                btn.Visible = viewerModel.IsDashboard ? false : b;
                DisableSeparator(tsSep1, btn.Visible);
            });
            // The Checked state mirrors the model's GalleyMode, and a click executes
            // SetGalleyMode.
            tsbGalleyMode.Bind(model, m => m.GalleyMode, (btn, b) =>
            {
                btn.Checked = b;
            }
            );
            tsbGalleyMode.Bind(model.SetGalleyMode);
            // This binding and the AllowGalleyMode binding both write Visible and tsSep1, so
            // whichever notification arrives last decides the result.
            tsbGalleyMode.Bind(viewerModel, m => m.IsDashboard, (btn, b) =>
            {
                if (_disposed)
                    return;
                btn.Enabled = !b;
                btn.Visible = !b;
                DisableSeparator(tsSep1, !b);
            });
            // The single-page, multi-page and continuous callbacks all write the same value to
            // tsSep3, so the separator stays consistent whichever of them fires.
            tsbSinglePage.Bind(viewerModel, m => m.IsDashboard, (btn, b) =>
            {
                if (_disposed)
                    return;
                btn.Enabled = !b;
                btn.Visible = !b;
                DisableSeparator(tsSep3, !b);
            });
            tsbMultiPageMode.Bind(viewerModel, m => m.IsDashboard, (btn, b) =>
            {
                if (_disposed)
                    return;
                btn.Enabled = !b;
                btn.Visible = !b;
                DisableSeparator(tsSep3, !b);
            });
            tsbContinuousMode.Bind(viewerModel, m => m.IsDashboard, (btn, b) =>
            {
                if(_disposed)
                    return;
                btn.Enabled = !b;
                btn.Visible = !b;
                DisableSeparator(tsSep3, !b);
            });
            // Print is enabled only outside a dashboard and only when the report is not in galley
            // mode. GalleyMode is read at the moment this IsDashboard callback runs.
            tsbPrint.Bind(viewerModel, m => m.IsDashboard, (btn, b) =>
            {
                if (_disposed)
                    return;
                btn.Enabled = !b && !viewerModel.Report.GalleyMode;
                btn.Visible = !b;
            });
        }

        /// <summary>
        /// Core binding, which throws ArgumentNullException for a null model. Buttons are bound to
        /// the model's commands, item states follow model properties through Bind callbacks, and
        /// events on the page box and sidebar button write values back to the model.
        /// isTouchSupported is only passed into the ToBool conversions of the touch-mode values.
        /// </summary>
        public void BindToModel(Viewer.Common.ViewModel.ToolbarViewModel model, bool isTouchSupported)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));
            // A negative wheel delta (scrolling down) moves to the next page; any other delta,
            // including zero, moves to the previous page. Each move runs only if its command's
            // CanExecute returns true.
            tstbCurrent.TextBox.MouseWheel += (_, e) =>
            {
                if(e.Delta < 0)
                {
                    if (model.GoNextPage.CanExecute())
                        model.GoNextPage.Execute();
                }
                else if (model.GoPreviousPage.CanExecute())
                    model.GoPreviousPage.Execute();
            };

            tsbZoomIn.Bind(model.ZoomIn);
            tsbZoomOut.Bind(model.ZoomOut);
            // The zoom combo box binds itself to the model through its own BindToModel.
            CurrentZoomComboBox.BindToModel(model);
            // The fit buttons take their Checked state from the model, and a click executes
            // SetZoomMode with a fixed ZoomMode argument. Because the designer also sets
            // CheckOnClick, the model binding is what keeps the check mark in step with the actual
            // zoom mode.
            tsbFitWidth.Bind(model, m => m.IsFitWidth, (btn, b) => btn.Checked = b);
            tsbFitWidth.Bind(model.SetZoomMode, ZoomMode.FitWidth);
            tsbFitPage.Bind(model, m => m.IsFitPage, (btn, b) => btn.Checked = b);
            tsbFitPage.Bind(model.SetZoomMode, ZoomMode.FitPage);
            tsbPrint.Bind(model.Print);
            // The sidebar toggle is enabled only while the model reports IsUIEnabled.
            tsbToogleSidebar.Bind(model, m => m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd);
            tsbToogleSidebar.Bind(model, m => m.SidebarVisible, (btn, b) => btn.Checked = b);
            // Two-way link: SidebarVisible sets Checked, and CheckedChanged writes Checked back.
            // When the change comes from the model, the value written back is the same one the
            // model already holds.
            tsbToogleSidebar.CheckedChanged += (a, b) =>
            {
                model.SidebarVisible = tsbToogleSidebar.Checked;
            };
            // Each view-type button is checked from its own model flag and, on a click, executes
            // SetViewType with a fixed ViewTypeParameters.
            tsbSinglePage.Bind(model, m => m.IsSinglePage, (btn, b) => btn.Checked = b);
            tsbSinglePage.Bind(model.SetViewType, new ViewTypeParameters(ViewType.SinglePage));
            tsbSinglePage.Bind(model, m => m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd);
            tsbMultiPageMode.Bind(model, m => m.IsUIEnabled, (btn, hd) => btn.Enabled = hd);
            // The grid chosen in the drop-down becomes a MultiPage view with Height as rows and
            // Width as columns; a grid of Width 3 and Height 2 gives 2 rows and 3 columns.
            tsbMultiPageMode.GridSizeSelected += (sender, args) =>
            {
                model.SetViewType.Execute(new ViewTypeParameters(ViewType.MultiPage, rows: args.NewGridSize.Height, columns: args.NewGridSize.Width));
            };
            tsbContinuousMode.Bind(model, m => m.IsContinuous, (btn, b) => btn.Checked = b);
            tsbContinuousMode.Bind(model.SetViewType, new ViewTypeParameters(ViewType.Continuous));
            tsbContinuousMode.Bind(model, m => m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd);
            tsbFind.Bind(model.DisplayFindDialog);
            tsbCopy.Bind(model.CopySelection);
            // Enabled and Text updates are skipped after disposal. The page text is assigned
            // through Viewer.SafeWin32Call.
            tstbCurrent.Bind(model, m => m.IsUIEnabled, (t, hd) =>
            {
                if (!_disposed)
                    t.Enabled = hd;
            });
            tstbCurrent.Bind(model, m => m.CurrentPageAndCount, (box, s) =>
            {
                if (!_disposed)
                    Viewer.SafeWin32Call(() => { box.Text = s; });
            });
            // Only a true value focuses the box. LostFocus resets the flag to false, so the next
            // true arrives as a change again.
            tstbCurrent.Bind(model, m => m.PageNumberHasFocus, (box, b) =>
            {
                if (b)
                    box.Focus();
            });
            // Return commits the typed text to CurrentPageAndCount. Up and Down are marked handled
            // and step to the previous or next page, each only if its command can execute.
            tstbCurrent.KeyDown += (_, e) =>
            {
                switch (e.KeyCode)
                {
                    case Keys.Return:
                        model.CurrentPageAndCount = tstbCurrent.Text;
                        break;
                    case Keys.Up:
                        e.Handled = true;
                        if (model.GoPreviousPage.CanExecute())
                            model.GoPreviousPage.Execute();
                        break;
                    case Keys.Down:
                        e.Handled = true;
                        if (model.GoNextPage.CanExecute())
                            model.GoNextPage.Execute();
                        break;
                }
            };
            tstbCurrent.LostFocus += (_, e) =>
            {
                model.PageNumberHasFocus = false;
            };
            // The navigation and history buttons are bound only to commands; any enabling is left
            // to those command bindings.
            tsbFirstPage.Bind(model.GoFirstPage);
            tsbPrevPage.Bind(model.GoPreviousPage);
            tsbNextPage.Bind(model.GoNextPage);
            tsbLastPage.Bind(model.GoLastPage);
            tsbHistoryBack.Bind(model.GoHistoryBack);
            tsbHistoryForward.Bind(model.GoHistoryNext);
            // The back-to-parent separator and button share AllowBackToParent, so they appear and
            // disappear together.
            tsSep9.Bind(model, m => m.AllowBackToParent, (btn, b) => btn.Visible = b);
            tsbBackToParent.Bind(model.BackToParentReport);
            tsbBackToParent.Bind(model, m => m.AllowBackToParent, (btn, b) => btn.Visible = b);
            tsbRefresh.Bind(model.RefreshReport);
            cancelButton.Bind(model.CancelLoading);
            // Refresh and Cancel swap places: exactly one of them is visible, depending on
            // AllowCancel. Suspending layout around the swap means the strip lays out once instead
            // of twice.
            model.Listen(m => m.AllowCancel, new Action(() =>
            {
                this.SuspendLayout();
                tsbRefresh.Visible = !model.AllowCancel;
                cancelButton.Visible = model.AllowCancel;
                this.ResumeLayout(true);
            }));
            // Each mouse-mode button is checked only when MouseMode equals its own mode, so at
            // most one is checked, and a click executes SetMouseMode with that mode. All three
            // buttons and tsSep6 share MouseModeButtonsVisible.
            tsSep6.Bind(model, m => m.MouseModeButtonsVisible, (a, b) => a.Visible = b);
            tsbPanMode.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = mode == MouseMode.Pan);
            tsbPanMode.Bind(model.SetMouseMode, MouseMode.Pan);
            tsbPanMode.Bind(model, m => m.MouseModeButtonsVisible, (a, b) => a.Visible = b);
            tsbSnapshot.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = mode == MouseMode.Snapshot);
            tsbSnapshot.Bind(model.SetMouseMode, MouseMode.Snapshot);
            tsbSnapshot.Bind(model, m => m.MouseModeButtonsVisible, (a, b) => a.Visible = b);
            tsbCopySelect.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = mode == MouseMode.CopySelect);
            tsbCopySelect.Bind(model.SetMouseMode, MouseMode.CopySelect);
            tsbCopySelect.Bind(model, m => m.MouseModeButtonsVisible, (a, b) => a.Visible = b);
            // Annotations: Enabled follows AnnotationButtonsAvailable, while the button and
            // tsSep11 share AnnotationButtonVisible. The drop-down binds its own entries through
            // its BindToModel.
            tsSep11.Bind(model, m => m.AnnotationButtonVisible, (btn, b) => btn.Visible = b);
            tsbAnnotations.Bind(model, m => m.AnnotationButtonsAvailable, (btn, b) => btn.Enabled = b);
            tsbAnnotations.Bind(model, m => m.AnnotationButtonVisible, (btn, b) => btn.Visible = b);
            annotationsDropdown.BindToModel(model);
            // Visibility and checked state of the touch items come from model values converted
            // with ToBool and isTouchSupported.
            tsSep12.Bind(model, m => m.TouchModeButtonVisibility, (s, v) => s.Visible = v.ToBool(isTouchSupported));
            tsbTouchMode.Bind(model, m => m.TouchMode, (btn, mode) => btn.Checked = mode.ToBool(isTouchSupported));
            tsbTouchMode.Bind(model, m => m.TouchModeButtonVisibility, (btn, v) => btn.Visible = v.ToBool(isTouchSupported));
            // The SetTouchMode argument is computed by the lambda from the button's current
            // Checked state, not fixed when the binding is made.
            tsbTouchMode.Bind(model.SetTouchMode, () => Utility.ToTouchMode(tsbTouchMode.Checked));
            tsbTouchMode.Bind(model, m => m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd);
        }


        /// <summary>
        /// Only sets Visible, to the value passed in, which may be true.
        /// </summary>
        private void DisableSeparator(ToolStripSeparator separator, bool visible) => separator.Visible = visible;

        /// <summary>
        /// As a side effect, this replaces Renderer with ColorableToolStrip.Instance, overriding
        /// the renderer that SwitchStyles chose. It returns the colorable elements of the page box,
        /// then the multi-page button, then the zoom combo box.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            Renderer = ColorableToolStrip.Instance;
            return tstbCurrent.GetComponentElements()
                .Concat(tsbMultiPageMode.GetComponentElements())
                .Concat(CurrentZoomComboBox.GetComponentElements());
        }

        /// <summary>
        /// The strip reports no colorable child controls; its elements come only from GetElements.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();

        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// Returns early if the theme is unchanged. Otherwise it resets ImageScalingSize to 24x24
        /// for Modern or 16x16 for classic, then updates the icons, the item styles and the zoom
        /// combo's theme. The reset replaces any DPI-scaled image size set by the constructor.
        /// </summary>
        public void SetMode(UITheme mode)
        {
            if (_mode == mode)
                return;
            _mode = mode;
            if (_mode == UITheme.Modern)
            {
                ImageScalingSize = new Size(24, 24);
            }
            else
            {
                ImageScalingSize = new Size(16, 16);
            }
            SwitchIcons(mode);
            SwitchStyles(mode);
            ((ModernZoomComboBox)tstbCurrentZoom.Control).UITheme = mode;
        }

        /// <summary>
        /// The Modern branch installs ModernToolStripRenderer, gives every item 4-pixel padding and
        /// margins, and fixes sizes: zoom box 80x32, page box 90x32 (white, borderless, rounded
        /// border), buttons 32x32, drop-down buttons 38x32. The classic branch installs
        /// ToolStripProfessionalRenderer and reapplies the designer resources to each item,
        /// restoring auto-size, system colors and 3D borders. Both branches pass the mode to the
        /// multi-page and annotation drop-downs.
        /// </summary>
        private void SwitchStyles(UITheme mode)
        {
            if (mode == UITheme.Modern)
            {
                (tsbMultiPageMode.DropDown as MultiPageDropdown).SetMode(mode);
                annotationsDropdown.SetMode(mode);
                Renderer = new ModernToolStripRenderer();
                for (var i = 0; i < Items.Count; i++)
                {
                    Items[i].Padding = new Padding(4, 4, 4, 4);
                    Items[i].Margin = new Padding(4, 4, 4, 4);
                    // ToolStripTextBox also derives from ToolStripControlHost, so this branch
                    // requires a ZoomComboBox control; the page box falls through to the text-box
                    // branch. The Paint handler added here is removed by the classic branch, so
                    // switching back and forth does not stack handlers.
                    if (Items[i] is ToolStripControlHost && (Items[i] as ToolStripControlHost).Control is ZoomComboBox)
                    {
                        (Items[i] as ToolStripControlHost).Paint += PaintRoundedBorder;
                        ((ZoomComboBox)((Items[i] as ToolStripControlHost).Control)).ArrowBackColor = Color.Transparent;
                        ((ZoomComboBox)((Items[i] as ToolStripControlHost).Control)).ArrowBackDisabledColor = Color.Transparent;
                        ((ZoomComboBox)((Items[i] as ToolStripControlHost).Control)).HoverArrowBackColor = Color.Transparent;
                        ((ZoomComboBox)((Items[i] as ToolStripControlHost).Control)).CheckedArrowBackColor = Color.Transparent;
                        ((ZoomComboBox)((Items[i] as ToolStripControlHost).Control)).Size = new Size(80, 32);
                        ((ZoomComboBox)((Items[i] as ToolStripControlHost).Control)).BorderStyle = ButtonBorderStyle.None;
                    }
                    else if (Items[i] is ToolStripTextBox)
                    {
                        (Items[i] as ToolStripTextBox).Size = new Size(90, 32);
                        (Items[i] as ToolStripTextBox).BackColor = Color.White;
                        (Items[i] as ToolStripTextBox).Paint += PaintRoundedBorder;
                        (Items[i] as ToolStripTextBox).BorderStyle = BorderStyle.None;
                    }
                    else if (Items[i] is ToolStripButton)
                    {
                        (Items[i] as ToolStripButton).AutoSize = false;
                        (Items[i] as ToolStripButton).Size = new Size(32, 32);
                        (Items[i] as ToolStripButton).ImageScaling = ToolStripItemImageScaling.SizeToFit;
                    }
                    else if (Items[i] is ToolStripDropDownButton)
                    {
                        (Items[i] as ToolStripDropDownButton).AutoSize = false;
                        (Items[i] as ToolStripDropDownButton).Size = new Size(38, 32);
                        (Items[i] as ToolStripDropDownButton).ImageScaling = ToolStripItemImageScaling.SizeToFit;
                    }
                }
            }
            else
            {
                (tsbMultiPageMode.DropDown as MultiPageDropdown).SetMode(mode);
                annotationsDropdown.SetMode(mode);
                // In the classic branch the professional renderer draws the items with their
                // restored auto-size dimensions.
                Renderer = new ToolStripProfessionalRenderer();
                // A fresh resource manager reapplies each item's designer resources by Name,
                // undoing the fixed Modern sizes.
                var resources = new ComponentResourceManager(typeof(MainToolstrip));
                for (var i = 0; i < Items.Count; i++)
                {
                    Items[i].AutoSize = true;
                    Items[i].Padding = new Padding(0, 0, 0, 0);
                    // Margins of 0, 1, 0 and 2 pixels, with padding cleared, replace the Modern
                    // 4-pixel spacing.
                    Items[i].Margin = new Padding(0, 1, 0, 2);
                    resources.ApplyResources(Items[i], Items[i].Name);
                    // Reassigns the localized tooltips after ApplyResources, so they win over any
                    // ToolTipText carried by the resources.
                    LocalizeComponent();
                    if (Items[i] is ToolStripButton)
                    {
                        (Items[i] as ToolStripButton).AutoSize = true;
                        (Items[i] as ToolStripButton).ImageScaling = ToolStripItemImageScaling.SizeToFit;
                    }
                    else if (Items[i] is ToolStripControlHost && (Items[i] as ToolStripControlHost).Control is ZoomComboBox)
                    {
                        (Items[i] as ToolStripControlHost).Paint -= PaintRoundedBorder;
                        ((ZoomComboBox)((Items[i] as ToolStripControlHost).Control)).ArrowBackColor = SystemColors.Control;
                        ((ZoomComboBox)((Items[i] as ToolStripControlHost).Control)).ArrowBackDisabledColor = SystemColors.Control;
                        ((ZoomComboBox)((Items[i] as ToolStripControlHost).Control)).HoverArrowBackColor = Color.FromArgb(255, 179, 215, 243);
                        ((ZoomComboBox)((Items[i] as ToolStripControlHost).Control)).Region = null;
                        ((ZoomComboBox)((Items[i] as ToolStripControlHost).Control)).BorderStyle = ButtonBorderStyle.Solid;
                    }
                    else if (Items[i] is ToolStripTextBox)
                    {
                        (Items[i] as ToolStripTextBox).BackColor = SystemColors.Window;
                        (Items[i] as ToolStripTextBox).Paint -= PaintRoundedBorder;
                        (Items[i] as ToolStripTextBox).BorderStyle = BorderStyle.Fixed3D;
                    }
                    else if (Items[i] is ToolStripDropDownButton)
                    {
                        (Items[i] as ToolStripDropDownButton).AutoSize = true;
                        (Items[i] as ToolStripDropDownButton).ShowDropDownArrow = true;
                        (Items[i] as ToolStripDropDownButton).ImageScaling = ToolStripItemImageScaling.SizeToFit;
                    }
                }
            }
        }

        /// <summary>
        /// Modern uses the "_modern" image variants, and any other theme uses the images the
        /// designer assigns. Both branches cover every button and the annotations drop-down;
        /// separators and text items carry no image.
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
            }
        }

        /// <summary>
        /// Draws a 2-pixel rounded outline in ModernColors.Secondary, inset one pixel from the clip
        /// rectangle. Because it uses ClipRectangle, the outline matches the repainted area: a
        /// 90x32 clip gives the rectangle (1, 1, 88, 30).
        /// </summary>
        private void PaintRoundedBorder(object sender, PaintEventArgs e)
        {
            var r = new Rectangle(1, 1, e.ClipRectangle.Width - 2, e.ClipRectangle.Height - 2);
            var pth = RenderingTools.CreateRoundedRect(r);
            // The pen is disposed as soon as the path has been drawn.
            using (var pen = new Pen(ModernColors.Secondary, 2))
                RenderingTools.DrawPath(e.Graphics, pen, pth);
        }
    }
}
