/*
 * A popup panel that lets the user choose the viewer's view mode: single page, continuous, galley,
 * or multi-page with a grid of columns and rows. Clicking a mode button calls SetViewMode, which
 * writes the mode to the viewer, syncs the grid editor's selection and leaves only the matching
 * button active, then invokes ClickAction so the host can react. The multi-page button instead
 * grows the panel and reveals the grid editor. Choosing a grid runs the toolbar's SetViewType
 * command, while cancelling restores the highlight from the viewer and shrinks the panel again.
 * Each time the panel becomes visible, the highlight is resynced from the viewer's current state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Views.Internal.ViewModePopUp;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Controls;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Viewer.Win.Internal;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    internal class ViewModePopUpPanel : PopUpPanel
    {
        private Viewer _viewer;
        /// <summary>
        /// Callback run after a mode has been chosen; it may be null, since every call site uses a
        /// null-conditional invoke.
        /// </summary>
        internal System.Action ClickAction;
        /// <summary>
        /// Height with only the four mode buttons showing; MaximizedHeight adds 160 pixels of room
        /// for the grid editor.
        /// </summary>
        private readonly int MinimizedHeight;
        private readonly int MaximizedHeight;
        #region Designer

        private IContainer components = null;
        private Panel backgroundPanel;
        private Panel editorPanel;
        private ToolHoverButton singlePageBtn;
        private ToolHoverButton continuousBtn;
        private ToolHoverButton galleyBtn;
        private ToolHoverButton multiPageBtn;
        private GridSizeEditor editor;

        #endregion
        public ViewModePopUpPanel(Viewer viewer)
        {
            this.InitializeComponent();
            this.Font = DefaultFontFactory.ApplicationDefaultFont;
            this._viewer = viewer;

            // from this popup, do not allow choose mode when clicking buttons 
            singlePageBtn.blockClick = true;
            continuousBtn.blockClick = true;
            galleyBtn.blockClick = true;
            multiPageBtn.blockClick = true;

            // Computed after InitializeComponent so the button heights from resources are
            // included; Scale below changes only images and text offsets, not heights.
            MinimizedHeight = singlePageBtn.Height + continuousBtn.Height + galleyBtn.Height + multiPageBtn.Height;
            MaximizedHeight = MinimizedHeight + 160;

            // Editor events are routed here so the grid choice or its cancellation updates the
            // viewer and the panel.
            editor.GridSizeSelected += (sender, args) => this.InvokeGridSizeSelected(args);
            editor.GridSizeSelectionCancelled += (sender, args) => this.InvokeGridSizeCancelled(args);
            Scale();

            // The galley button's Enabled state follows the toolbar model's AllowGalleyMode for as
            // long as the binding lives.
            galleyBtn.Bind(_viewer.ViewModel.Toolbar, m => m.AllowGalleyMode, (btn, b) => { btn.Enabled = b; });
        }

        /// <summary>
        /// Rescales each button's image size, image position and text offsets from their designer
        /// values to the current DPI; each value is scaled from what it currently holds, so a
        /// second call would scale it again.
        /// </summary>
        private void Scale()
        {
            this.galleyBtn.ImageSize = this.galleyBtn.ImageSize.ScaleToCurrentDpi();
            this.galleyBtn.ImagePosition = new Point(this.galleyBtn.ImagePosition.X.ScaleToCurrentDpiX(), this.galleyBtn.ImagePosition.Y.ScaleToCurrentDpiY());
            this.galleyBtn.HorizontalTextOffset = this.galleyBtn.HorizontalTextOffset.ScaleToCurrentDpiX();
            this.galleyBtn.HorizontalHotkeyTextOffset = this.galleyBtn.HorizontalHotkeyTextOffset.ScaleToCurrentDpiX();

            this.multiPageBtn.ImageSize = this.multiPageBtn.ImageSize.ScaleToCurrentDpi();
            this.multiPageBtn.ImagePosition = new Point(this.multiPageBtn.ImagePosition.X.ScaleToCurrentDpiX(), this.multiPageBtn.ImagePosition.Y.ScaleToCurrentDpiY());
            this.multiPageBtn.HorizontalTextOffset = this.multiPageBtn.HorizontalTextOffset.ScaleToCurrentDpiX();
            this.multiPageBtn.HorizontalHotkeyTextOffset = this.multiPageBtn.HorizontalHotkeyTextOffset.ScaleToCurrentDpiX();

            this.continuousBtn.ImageSize = this.continuousBtn.ImageSize.ScaleToCurrentDpi();
            this.continuousBtn.ImagePosition = new Point(this.continuousBtn.ImagePosition.X.ScaleToCurrentDpiX(), this.continuousBtn.ImagePosition.Y.ScaleToCurrentDpiY());
            this.continuousBtn.HorizontalTextOffset = this.continuousBtn.HorizontalTextOffset.ScaleToCurrentDpiX();
            this.continuousBtn.HorizontalHotkeyTextOffset = this.continuousBtn.HorizontalHotkeyTextOffset.ScaleToCurrentDpiX();

            this.singlePageBtn.ImageSize = this.singlePageBtn.ImageSize.ScaleToCurrentDpi();
            this.singlePageBtn.ImagePosition = new Point(this.singlePageBtn.ImagePosition.X.ScaleToCurrentDpiX(), this.singlePageBtn.ImagePosition.Y.ScaleToCurrentDpiY());
            this.singlePageBtn.HorizontalTextOffset = this.singlePageBtn.HorizontalTextOffset.ScaleToCurrentDpiX();
            this.singlePageBtn.HorizontalHotkeyTextOffset = this.singlePageBtn.HorizontalHotkeyTextOffset.ScaleToCurrentDpiX();
        }

        private void SinglePageViewSelected(object sender, EventArgs e)
        {
            this.SetViewMode(ViewType.SinglePage, false);
            this.ClickAction?.Invoke();
        }


        private void ContinuousViewSelected(object sender, EventArgs e)
        {
            this.SetViewMode(ViewType.Continuous, false);
            this.ClickAction?.Invoke();
        }

        private void GalleyModeSelected(object sender, EventArgs e)
        {
            // Galley is represented as single-page with the galley flag set, not as its own
            // ViewType.
            this.SetViewMode(ViewType.SinglePage, true);
            this.ClickAction?.Invoke();
        }

        /// <summary>
        /// Does not change the view mode or call ClickAction; the panel stays open until a grid
        /// size is picked or the selection is cancelled.
        /// </summary>
        private void MultiPageViewSelected(object sender, EventArgs e)
        {
            this.Height = this.MaximizedHeight;
            this.editor.Enabled = true;
            this.editor.Visible = true;
            this.editorPanel.Visible = true;
        }

        private void SetViewMode(ViewType viewMode, bool isGalleyMode)
        {
            if (this._viewer != null)
            {
                this._viewer.ViewType = viewMode;
                // The galley flag is kept only with single-page mode; choosing any other mode
                // clears it.
                this._viewer.GalleyMode = viewMode == ViewType.SinglePage && isGalleyMode;
            }

            // Reads the mode back from the viewer, so the editor preselects the current grid only
            // in multi-page mode, as Size(columns, rows), e.g. 3 columns by 2 rows gives Size(3,
            // 2); otherwise the selection is cleared to 0 by 0.
            if (this._viewer.ViewType == ViewType.MultiPage)
            {
                this.editor.SelectedSize = new Size(this._viewer.MultiplePageCols, this._viewer.MultiplePageRows);
            }
            else
            {
                this.editor.SelectedSize = new Size(0, 0);
            }

            HoverButton newHighlightedButton;
            // Galley takes precedence over the mode, since galley is stored as single-page.
            if (isGalleyMode)
            {
                newHighlightedButton = galleyBtn;
            }
            else
            {
                switch (viewMode)
                {
                    case ViewType.SinglePage:
                        newHighlightedButton = singlePageBtn;
                        break;
                    case ViewType.Continuous:
                        newHighlightedButton = continuousBtn;
                        break;
                    // Multi-page and any other mode fall through to the multi-page button.
                    default:
                        newHighlightedButton = multiPageBtn;
                        break;
                }
            }

            newHighlightedButton.Active = true;

            // Deactivates every other HoverButton directly inside backgroundPanel; editorPanel is
            // not a HoverButton, so it is skipped.
            foreach (Control subControl in backgroundPanel.Controls)
            {
                // ReSharper disable once PossibleUnintendedReferenceComparison
                if (subControl is HoverButton button && button != newHighlightedButton)
                {
                    button.Active = false;
                }
            }
        }

        /// <summary>
        /// Restores the highlight to the viewer's actual mode, then collapses the editor.
        /// </summary>
        private void InvokeGridSizeCancelled(EventArgs e)
        {
            this.SetViewMode(this._viewer.ViewType, this._viewer.GalleyMode);
            this.HideMultipageEditor();
        }

        private void InvokeGridSizeSelected(GridSizeEventArgs e)
        {
            this._viewer.GalleyMode = false;
            // Galley is cleared first; the parameters take rows from the grid's Height and columns
            // from its Width, matching the Size(columns, rows) used when preselecting.
            this._viewer.ViewModel.Toolbar.SetViewType.Execute(new ViewTypeParameters(ViewType.MultiPage, e.NewGridSize.Height, e.NewGridSize.Width));
            this.ClickAction?.Invoke();
        }

        /// <summary>
        /// Resyncs the highlight every time the panel is shown, since the mode may have changed
        /// elsewhere in the meantime.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (this.Visible)
            {
                this.SetViewMode(this._viewer.ViewType, this._viewer.GalleyMode);
            }
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Hides the editor only if it is showing, but always resets the panel to the buttons-only
        /// height.
        /// </summary>
        internal void HideMultipageEditor()
        {
            if (this.editorPanel.Visible)
            {
                this.editor.Visible = false;
                this.editor.Enabled = false;
                this.editorPanel.Visible = false;
            }
            this.Height = this.MinimizedHeight;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The four mode buttons and editorPanel are children of
        /// backgroundPanel, which SetViewMode scans, and the editor allows at most 5 columns by 4
        /// rows.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ViewModePopUpPanel));
            this.backgroundPanel = new Panel();
            this.editorPanel = new Panel();
            this.editor = new GridSizeEditor();
            this.multiPageBtn = new ToolHoverButton();
            this.galleyBtn = new ToolHoverButton();
            this.continuousBtn = new ToolHoverButton();
            this.singlePageBtn = new ToolHoverButton();
            this.backgroundPanel.SuspendLayout();
            this.editorPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // backgroundPanel
            // 
            resources.ApplyResources(this.backgroundPanel, "backgroundPanel");
            this.backgroundPanel.BackColor = Color.FromArgb(241, 241, 241);
            this.backgroundPanel.Controls.Add(this.editorPanel);
            this.backgroundPanel.Controls.Add(this.multiPageBtn);
            this.backgroundPanel.Controls.Add(this.galleyBtn);
            this.backgroundPanel.Controls.Add(this.continuousBtn);
            this.backgroundPanel.Controls.Add(this.singlePageBtn);
            this.backgroundPanel.Name = "backgroundPanel";
            // 
            // editorPanel
            // 
            this.editorPanel.BackColor = Color.FromArgb(241, 241, 241);
            this.editorPanel.Controls.Add(this.editor);
            resources.ApplyResources(this.editorPanel, "editorPanel");
            this.editorPanel.Name = "editorPanel";
            // 
            // editor
            // 
            this.editor.CellSize = 30;
            this.editor.CellSpacing = 6;
            resources.ApplyResources(this.editor, "editor");
            this.editor.MaximumRange = new Size(5, 4);
            this.editor.MinimumRange = new Size(0, 0);
            this.editor.Name = "editor";
            this.editor.ReApplyColors = null;
            this.editor.SelectedSize = new Size(0, 0);
            this.editor.VisibleRange = new Size(5, 4);
            //
            // multiPageBtn
            //
            this.multiPageBtn.Active = false;
            this.multiPageBtn.ActiveColor = Color.FromArgb(175, 175, 175);
            this.multiPageBtn.ActiveFontColor = Color.Empty;
            resources.ApplyResources(this.multiPageBtn, "multiPageBtn");
            this.multiPageBtn.FlatAppearance.BorderSize = 0;
            this.multiPageBtn.HorizontalHotkeyTextOffset = 120;
            this.multiPageBtn.HorizontalTextOffset = 40;
            this.multiPageBtn.HotkeyText = "Ctrl+I";
            this.multiPageBtn.HoverColor = Color.FromArgb(216, 216, 216);
            this.multiPageBtn.HoverFontColor = Color.Empty;
            this.multiPageBtn.ImagePosition = new Point(10, 7);
            this.multiPageBtn.ImageSize = new Size(24, 24);
            this.multiPageBtn.IsTextShown = true;
            this.multiPageBtn.Name = "multiPageBtn";
            this.multiPageBtn.NonActiveColor = Color.Empty;
            this.multiPageBtn.NonActiveFontColor = Color.Empty;
            this.multiPageBtn.UseVisualStyleBackColor = true;
            this.multiPageBtn.Click += new EventHandler(this.MultiPageViewSelected);
            // 
            // galleyBtn
            // 
            this.galleyBtn.Active = false;
            this.galleyBtn.ActiveColor = Color.FromArgb(175, 175, 175);
            this.galleyBtn.ActiveFontColor = Color.Empty;
            resources.ApplyResources(this.galleyBtn, "galleyBtn");
            this.galleyBtn.FlatAppearance.BorderSize = 0;
            this.galleyBtn.HorizontalHotkeyTextOffset = 0;
            this.galleyBtn.HorizontalTextOffset = 40;
            this.galleyBtn.HotkeyText = null;
            this.galleyBtn.HoverColor = Color.FromArgb(216, 216, 216);
            this.galleyBtn.HoverFontColor = Color.Empty;
            this.galleyBtn.ImagePosition = new Point(10, 7);
            this.galleyBtn.ImageSize = new Size(24, 24);
            this.galleyBtn.IsTextShown = true;
            this.galleyBtn.Name = "galleyBtn";
            this.galleyBtn.NonActiveColor = Color.Empty;
            this.galleyBtn.NonActiveFontColor = Color.Empty;
            this.galleyBtn.UseVisualStyleBackColor = true;
            this.galleyBtn.Click += new EventHandler(this.GalleyModeSelected);
            // 
            // continuousBtn
            // 
            this.continuousBtn.Active = false;
            this.continuousBtn.ActiveColor = Color.FromArgb(175, 175, 175);
            this.continuousBtn.ActiveFontColor = Color.Empty;
            this.continuousBtn.BackColor = SystemColors.Control;
            resources.ApplyResources(this.continuousBtn, "continuousBtn");
            this.continuousBtn.FlatAppearance.BorderSize = 0;
            this.continuousBtn.HorizontalHotkeyTextOffset = 120;
            this.continuousBtn.HorizontalTextOffset = 40;
            this.continuousBtn.HotkeyText = "Ctrl+M";
            this.continuousBtn.HoverColor = Color.FromArgb(216, 216, 216);
            this.continuousBtn.HoverFontColor = Color.Empty;
            this.continuousBtn.ImagePosition = new Point(10, 7);
            this.continuousBtn.ImageSize = new Size(24, 24);
            this.continuousBtn.IsTextShown = true;
            this.continuousBtn.Name = "continuousBtn";
            this.continuousBtn.NonActiveColor = Color.Empty;
            this.continuousBtn.NonActiveFontColor = Color.Empty;
            this.continuousBtn.UseVisualStyleBackColor = false;
            this.continuousBtn.Click += new EventHandler(this.ContinuousViewSelected);
            // 
            // singlePageBtn
            // 
            this.singlePageBtn.Active = false;
            this.singlePageBtn.ActiveColor = Color.FromArgb(175, 175, 175);
            this.singlePageBtn.ActiveFontColor = Color.Empty;
            resources.ApplyResources(this.singlePageBtn, "singlePageBtn");
            this.singlePageBtn.FlatAppearance.BorderSize = 0;
            this.singlePageBtn.HorizontalHotkeyTextOffset = 120;
            this.singlePageBtn.HorizontalTextOffset = 40;
            this.singlePageBtn.HotkeyText = "Ctrl+S";
            this.singlePageBtn.HoverColor = Color.FromArgb(216, 216, 216);
            this.singlePageBtn.HoverFontColor = Color.Empty;
            this.singlePageBtn.ImagePosition = new Point(10, 7);
            this.singlePageBtn.ImageSize = new Size(24, 24);
            this.singlePageBtn.IsTextShown = true;
            this.singlePageBtn.Name = "singlePageBtn";
            this.singlePageBtn.NonActiveColor = Color.Empty;
            this.singlePageBtn.NonActiveFontColor = Color.Empty;
            this.singlePageBtn.UseVisualStyleBackColor = true;
            this.singlePageBtn.Click += new EventHandler(this.SinglePageViewSelected);
            // 
            // ViewModePopUpPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.FromArgb(224, 224, 224);
            this.Controls.Add(this.backgroundPanel);
            this.Name = "ViewModePopUpPanel";
            this.backgroundPanel.ResumeLayout(false);
            this.editorPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
