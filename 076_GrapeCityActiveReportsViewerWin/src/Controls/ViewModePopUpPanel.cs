/*
 * A pop-up panel for picking the viewer's page layout: single page, continuous, galley or a
 * multi-page grid. Opening it marks the button for the viewer's current mode as active. Clicking
 * single, continuous or galley sets the mode on the viewer and calls ClickAction. The multi-page
 * button only grows the panel and shows the grid editor. A selected grid size is sent through the
 * toolbar's SetViewType command; cancelling restores the active button and shrinks the panel
 * again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.ViewModel;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using df = GrapeCity.ActiveReports.Viewer.Win.Internal.DpiHelper;
using Action=System.Action;
using Viewer = GrapeCity.ActiveReports.Viewer.Win.Viewer;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	class ViewModePopUpPanel : PopUpPanel
	{
		private Viewer _viewer;
		/// <summary>
		/// Called after a mode is applied, for example to close the pop-up. It is not called when
		/// the multi-page editor is only being opened.
		/// </summary>
		internal Action ClickAction;
		private readonly int MinimizedHeight;
		private readonly int MaximizedHeight;
		private IntPtr _lastHandle = IntPtr.Zero;

		private IContainer components;
		private Panel backgroundPanel;
		private Panel editorPanel;
		private ToolHoverButton singlePageBtn;
		private ToolHoverButton continuousBtn;
		private ToolHoverButton galleyBtn;
		private ToolHoverButton multiPageBtn;
		private GridSizeEditor editor;

		public ViewModePopUpPanel(Viewer viewer)
		{
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;

			this._viewer = viewer;
			// Set on all four buttons; what blockClick does lies inside ToolHoverButton.
			this.singlePageBtn.blockClick = true;
			this.continuousBtn.blockClick = true;
			this.galleyBtn.blockClick = true;
			this.multiPageBtn.blockClick = true;

			// Collapsed height is the four button heights stacked; expanded height adds 160 pixels
			// for the editor. Example: buttons 38 high give 152 and 312.
			MinimizedHeight = singlePageBtn.Height + continuousBtn.Height + galleyBtn.Height + multiPageBtn.Height;
			MaximizedHeight = MinimizedHeight + 160;

			this.editor.GridSizeSelected += (sender, args) =>
			{
				InvokeGridSizeSelected(args);
			};
			this.editor.GridSizeSelectionCancelled += (sender, args) =>
			{
				InvokeGridSizeCancelled(args);
			};
			Scale();

			// Keeps the galley button's Enabled state tied to the toolbar's AllowGalleyMode.
			galleyBtn.Bind(_viewer.ViewModel.Toolbar, (m) => m.AllowGalleyMode, (btn, b) => btn.Enabled = b);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Skips scaling when the same handle is reported again, and in the designer.
			if (Handle == _lastHandle)
			{
				return;
			}
			_lastHandle = Handle;
			if (DesignMode)
				return;
			Scale();
		}

	/// <summary>
	/// Scales each button's image size, image position and text offsets for the control's DPI.
	/// Every call scales the current values again.
	/// </summary>
	private void Scale()
		{
			this.galleyBtn.ImageSize = df.Scale(this, this.galleyBtn.ImageSize);
			this.galleyBtn.ImagePosition = new Point(df.Scale(this, this.galleyBtn.ImagePosition.X),
				df.Scale(this, this.galleyBtn.ImagePosition.Y));
			this.galleyBtn.HorizontalTextOffset = df.Scale(this, this.galleyBtn.HorizontalTextOffset);
			this.galleyBtn.HorizontalHotkeyTextOffset = df.Scale(this, this.galleyBtn.HorizontalHotkeyTextOffset);

			this.multiPageBtn.ImageSize = df.Scale(this, this.multiPageBtn.ImageSize);
			this.multiPageBtn.ImagePosition = new Point(df.Scale(this, this.multiPageBtn.ImagePosition.X),
				df.Scale(this, this.multiPageBtn.ImagePosition.Y));
			this.multiPageBtn.HorizontalTextOffset = df.Scale(this, this.multiPageBtn.HorizontalTextOffset);
			this.multiPageBtn.HorizontalHotkeyTextOffset = df.Scale(this, this.multiPageBtn.HorizontalHotkeyTextOffset);

			this.continuousBtn.ImageSize = df.Scale(this, this.continuousBtn.ImageSize);
			this.continuousBtn.ImagePosition = new Point(df.Scale(this, this.continuousBtn.ImagePosition.X),
				df.Scale(this, this.continuousBtn.ImagePosition.Y));
			this.continuousBtn.HorizontalTextOffset = df.Scale(this, this.continuousBtn.HorizontalTextOffset);
			this.continuousBtn.HorizontalHotkeyTextOffset = df.Scale(this, this.continuousBtn.HorizontalHotkeyTextOffset);

			this.singlePageBtn.ImageSize = df.Scale(this, this.singlePageBtn.ImageSize);
			this.singlePageBtn.ImagePosition = new Point(df.Scale(this, this.singlePageBtn.ImagePosition.X),
				df.Scale(this, this.singlePageBtn.ImagePosition.Y));
			this.singlePageBtn.HorizontalTextOffset = df.Scale(this, this.singlePageBtn.HorizontalTextOffset);
			this.singlePageBtn.HorizontalHotkeyTextOffset = df.Scale(this, this.singlePageBtn.HorizontalHotkeyTextOffset);
		}

		private void SinglePageViewSelected(object sender, EventArgs e)
		{
			SetViewMode(GrapeCity.Viewer.Common.Model.ViewType.SinglePage, false);
			ClickAction?.Invoke();
		}

		private void ContinuousViewSelected(object sender, EventArgs e)
		{
			SetViewMode(GrapeCity.Viewer.Common.Model.ViewType.ContinuousPage, false);
			ClickAction?.Invoke();
		}

		private void GalleyModeSelected(object sender, EventArgs e)
		{
			// Galley is applied as single-page view with the galley flag set.
			SetViewMode(GrapeCity.Viewer.Common.Model.ViewType.SinglePage, true);
			ClickAction?.Invoke();
		}

		/// <summary>
		/// Does not change the view mode; it only expands the panel so a grid size can be picked.
		/// </summary>
		private void MultiPageViewSelected(object sender, EventArgs e)
		{
			Height = MaximizedHeight;
			editor.Enabled = true;
			editor.Visible = true;
			editorPanel.Visible = true;
		}

		private void SetViewMode(GrapeCity.Viewer.Common.Model.ViewType viewMode, bool isGalleyMode)
		{
			if (_viewer != null)
			{
				_viewer.ViewType = viewMode;
				// Galley is only kept on together with SinglePage, so any other mode turns it off.
				_viewer.GalleyMode = viewMode == GrapeCity.Viewer.Common.Model.ViewType.SinglePage && isGalleyMode;
			}

			// The editor shows the viewer's current columns by rows only in multi-page mode;
			// otherwise it is reset to an empty 0 by 0 selection.
			if (_viewer.ViewType == GrapeCity.Viewer.Common.Model.ViewType.MultiplePage)
			{
				editor.SelectedSize = new Size(_viewer.MultiplePageCols, _viewer.MultiplePageRows);
			}
			else
			{
				editor.SelectedSize = new Size(0, 0);
			}

			// The galley flag takes precedence over the view type, and any type that is not single
			// or continuous maps to the multi-page button.
			HoverButton button;
			if (isGalleyMode)
			{
				button = galleyBtn;
			}
			else if (viewMode == GrapeCity.Viewer.Common.Model.ViewType.SinglePage)
			{
				button = singlePageBtn;
			}
			else if (viewMode == GrapeCity.Viewer.Common.Model.ViewType.ContinuousPage)
			{
				button = continuousBtn;
			}
			else
			{
				button = multiPageBtn;
			}
			button.Active = true;
			// Clears Active on every other HoverButton in the background panel, so exactly one
			// mode button appears selected.
			foreach (var control in backgroundPanel.Controls)
			{
				if (control is HoverButton otherRadioBtn)
					if (otherRadioBtn != button)
						otherRadioBtn.Active = false;
			}
		}

		private void InvokeGridSizeCancelled(EventArgs e)
		{
			// Re-applies the viewer's current mode only to refresh the button highlight and editor
			// selection, then collapses the editor.
			SetViewMode(_viewer.ViewType, _viewer.GalleyMode);
			HideMultipageEditor();
		}

		private void InvokeGridSizeSelected(GridSizeEventArgs e)
		{
			_viewer.GalleyMode = false;
			// The grid height is passed before the grid width; galley is switched off first.
			_viewer.ViewModel.Toolbar.SetViewType.Execute(new ViewTypeParameters(GrapeCity.Viewer.Common.Model.ViewType.MultiplePage, e.NewGridSize.Height, e.NewGridSize.Width));
			ClickAction?.Invoke();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			// Each time the panel is shown, the highlight is resynced with the viewer's state,
			// which may have changed from outside the panel.
			if (Visible)
			{
				SetViewMode(_viewer.ViewType, _viewer.GalleyMode);
			}
			base.OnVisibleChanged(e);
		}

		internal void HideMultipageEditor()
		{
			if (editorPanel.Visible)
			{
				editor.Visible = false;
				editor.Enabled = false;
				editorPanel.Visible = false;
			}
			// The height is reset even when the editor was already hidden.
			Height = MinimizedHeight;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls: four mode buttons and the editor panel inside backgroundPanel, with
		/// the grid editor capped at 5 by 4. Each button's Click is wired to its handler here.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ViewModePopUpPanel));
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
