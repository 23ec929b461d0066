/*
 * A WinForms tool strip for a report viewer that holds the sidebar, print, zoom, view-type,
 * page-navigation, history, mouse-mode, annotation and touch-mode items and connects them to a
 * ToolbarViewModel. The constructor builds the items through InitializeComponent, then applies the
 * Modern styles and icons. BindToModel, called after construction, wires item events to model
 * commands and model properties back to item state, keeping most of the undo handles in _bindings.
 * SetMode switches between the modern look (custom renderer, 48 px items, rounded borders) and the
 * professional renderer with designer sizes. Dispose releases the kept handles and raises
 * _disposed, which binding callbacks check before touching the page box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	using Resources = GrapeCity.ActiveReports.Viewer.Win.Properties.Resources;
	class TouchModeToolstrip : ToolStrip
	{
		#region Control fields

		private IContainer components;
		/// <summary>
		/// Set by Dispose and checked inside the tstbCurrent binding callbacks, so model changes
		/// that arrive after disposal don't write to the disposed text box.
		/// </summary>
		private bool _disposed;
		/// <summary>
		/// Handles that undo event subscriptions and model bindings; Dispose disposes each one and
		/// clears its slot.
		/// </summary>
		private List<IDisposable> _bindings = new List<IDisposable>();
		private ToolStripButton tsbCopy;
		private ToolStripSeparator tsSep1;
		private ToolStripButton tsbPrint;
		private ToolStripButton tsbZoomOut;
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
		private ToolStripButton cancelButton;
		private ToolStripSeparator tsSep6;
		private ToolStripButton tsbPanMode;
		private ToolStripButton tsbCopySelect;
		private ToolStripButton tsbSnapshot;
		private ToolStripSeparator tsSep7;
		private ToolStripButton tsbFirstPage;
		private ToolStripButton tsbPrevPage;
		private TouchModeToolStripTextBox tstbCurrent;
		private ToolStripButton tsbNextPage;
		private ToolStripButton tsbLastPage;
		private ToolStripSeparator tsSep8;
		private ToolStripButton tsbHistoryBack;
		private ToolStripButton tsbHistoryForward;
		private ToolStripSeparator tsSep9;
		private ToolStripButton tsbBackToParent;
		private ToolStripSeparator tsSep10;
		private ToolStripSeparator tsSep11;
		private ToolStripDropDownButton tsbAnnotations;
		private ToolStripAnnotationDropDown annotationsDropdown;
		private ToolStripSeparator tsSep12;
		private ToolStripButton tsbTouchMode;
		private ToolStripButton tsbSortAndFilter;

		#endregion

		/// <summary>
		/// Evaluates to null if the hosted control is not a ZoomComboBox, but the constructor and
		/// BindToModel dereference it, so they rely on the hosted control being one.
		/// </summary>
		ZoomComboBox CurrentZoomComboBox => tstbCurrentZoom.Control as ZoomComboBox;
		/// <summary>
		/// Starting theme, read only by the constructor; SetMode applies a new theme without
		/// storing it here.
		/// </summary>
		UITheme _mode = UITheme.Modern;

		/// <summary>
		/// Initializes a new instance of the Toolstrip control.
		/// </summary>
		public TouchModeToolstrip()
		{
			InitializeComponent();
			if (CurrentZoomComboBox is ModernZoomComboBox cb)
			{
				cb.UITheme = _mode;
				// Moves the drop-down list 4 px left and 18 px down, and makes it 2 px wider than
				// the host item.
				cb.DropDownOffsetX = -4;
				cb.DropDownOffsetY = 18;
				cb.DropDownWidth = tstbCurrentZoom.Width + 2;
			}
			SwitchStyles(_mode);
			// Icons are set after styles so they stay final after the non-Modern branch of
			// SwitchStyles reapplies designer resources to every item.
			SwitchIcons(_mode);
			ToolStripTextBoxDisposeHelper.CreateToolStripDisposeHelpers(this);
			GripStyle = ToolStripGripStyle.Hidden;
			// Hidden until the AllowCancel listener in BindToModel shows it in place of Refresh.
			cancelButton.Visible = false;
			// Scales a 17 px item height from 96 DPI to the control's DPI, e.g. at 144 DPI 17 *
			// 144 / 96 = 25.5, truncated to 25.
			CurrentZoomComboBox.ItemHeight = (int)(17f * CurrentZoomComboBox.DpiX / 96f);
			// A multiline TextBox is not limited to its font-based height, so the 56 px height set
			// by the Modern style can take effect; the KeyPress handler below keeps Enter from
			// adding a line break.
			tstbCurrent.TextBox.Multiline = true;
		}

		/// <summary>
		/// Connects the toolstrip to an existing toolbar view model.
		/// </summary>
		/// <param name="model">The toolbar model to connect to.</param>
		public void BindToModel(ToolbarViewModel model, bool isTouchSupported)
		{
			// Throws on a null model before any handler is attached, so a failed call leaves
			// nothing to undo.
			if (model == null)
			{
				throw new ArgumentNullException(nameof(model));
			}

			// A negative wheel delta (scrolling down) goes to the next page, and any other delta,
			// zero included, goes to the previous page. CanExecute is checked first, so scrolling
			// past the first or last page does nothing.
			MouseEventHandler onMouseWheel = (sender, e) =>
			{
				if (e.Delta < 0)
				{
					if (model.GoNextPage.CanExecute(default))
					{
						model.GoNextPage.Execute(default);
					}
				}
				else
				{
					if (model.GoPreviousPage.CanExecute(default))
					{
						model.GoPreviousPage.Execute(default);
					}
				}
			};
			tstbCurrent.TextBox.MouseWheel += onMouseWheel;
			// The wrapper runs the unsubscribe action when disposed, so Dispose detaches the
			// lambda from the text box.
			_bindings.Add(new EventHandlerWrapper(() => tstbCurrent.TextBox.MouseWheel -= onMouseWheel));

			// Pushes the button's checked state into the model; the SidebarVisible binding below
			// pushes it back, keeping both sides in step whichever side changes.
			EventHandler onToggleSidebar = (sender, e) => { model.SidebarVisible = tsbToogleSidebar.Checked; };
			tsbToogleSidebar.CheckedChanged += onToggleSidebar;
			_bindings.Add(new EventHandlerWrapper(() => tsbToogleSidebar.CheckedChanged -= onToggleSidebar));

			// Switches to multi-page view, passing the selected grid's Height first and then its
			// Width.
			EventHandler<GridSizeEventArgs> onSelectGridSize =
				(sender, args) => model.SetViewType.Execute(new ViewTypeParameters(ViewType.MultiplePage, args.NewGridSize.Height, args.NewGridSize.Width));
			tsbMultiPageMode.GridSizeSelected += onSelectGridSize;
			_bindings.Add(new EventHandlerWrapper(() => tsbMultiPageMode.GridSizeSelected -= onSelectGridSize));

			// Enter commits the typed text to CurrentPageAndCount; Up and Down step one page back
			// or forward, and mark the key handled so the text box ignores it.
			KeyEventHandler onTsSpinnerKeyDown = (_, e) =>
			{
				switch (e.KeyCode)
				{
					case Keys.Enter:
						model.CurrentPageAndCount = tstbCurrent.Text;
						break;
					case Keys.Up:
						e.Handled = true;
						if (model.GoPreviousPage.CanExecute(default))
						{
							model.GoPreviousPage.Execute(default);
						}
						break;
					case Keys.Down:
						e.Handled = true;
						if (model.GoNextPage.CanExecute(default))
						{
							model.GoNextPage.Execute(default);
						}
						break;
				}
			};
			tstbCurrent.KeyDown += onTsSpinnerKeyDown;
			_bindings.Add(new EventHandlerWrapper(() => tstbCurrent.KeyDown -= onTsSpinnerKeyDown));

			// Swallows the carriage return that follows Enter, so the multiline box never gets a
			// line break in the page text.
			KeyPressEventHandler onTsSpinnerKeyPress = (_, e) =>
			{
				if (e.KeyChar == '\r')
				{
					e.Handled = true;
				}
			};
			tstbCurrent.KeyPress += onTsSpinnerKeyPress;
			_bindings.Add(new EventHandlerWrapper(() => tstbCurrent.KeyPress -= onTsSpinnerKeyPress));

			// Clears the focus flag when the box loses focus, so the next time the model sets it
			// to true the PageNumberHasFocus binding focuses the box again.
			EventHandler onTsSpinnerLostFocus = (sender, e) => model.PageNumberHasFocus = false;
			tstbCurrent.LostFocus += onTsSpinnerLostFocus;
			_bindings.Add(new EventHandlerWrapper(() => tstbCurrent.LostFocus -= onTsSpinnerLostFocus));

			// model events
			model
				.Listen(m => m.AllowCancel, () =>
				{
					// Refresh and Cancel swap in a single layout pass; exactly one of them is
					// visible for any AllowCancel value.
					SuspendLayout();
					tsbRefresh.Visible = !model.AllowCancel;
					cancelButton.Visible = model.AllowCancel;
					ResumeLayout();
				});

			// The annotations drop-down and the zoom combo box bind themselves to the same model.
			annotationsDropdown.BindToModel(model);

			CurrentZoomComboBox.BindToModel(model);
			// Each Bind call returns a handle kept for Dispose. Command forms run the model
			// command on click, with a fixed argument where one is given. Property forms run the
			// callback with the model value to set Checked, Enabled, Visible or Text. Touch-mode
			// values go through Utility.ToBool with isTouchSupported.
			_bindings.AddRange(new IDisposable[]
			{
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
				tsbContinuousMode.Bind(model.SetViewType, new ViewTypeParameters(ViewType.ContinuousPage)),
				tsbContinuousMode.Bind(model, m => m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd),
				tsbFind.Bind(model.DisplayFindDialog),
				tsbSortAndFilter.Bind(model.ToggleSortAndFilter),
				tsbSortAndFilter.Bind( model, m => m.SortAndFilterAvailable, (btn, available) => btn.Enabled = available),
				tsbSortAndFilter.Bind( model, m => m.SidebarInteractivityPaneActive, (btn, b) => btn.Checked = b),
				tsbGalleyMode.Bind(model, m => m.AllowGalleyMode, (btn, b) => btn.Visible = b),
				tsbGalleyMode.Bind(model, m => m.GalleyMode, (btn, b) => btn.Checked = b),
				tsbGalleyMode.Bind(model.SetGalleyMode),
				tsbCopy.Bind(model.CopySelection),
				tstbCurrent.Bind(model, m => m.IsUIEnabled, (t, hd) => { if (!_disposed)
						t.Enabled = hd; }),
				tstbCurrent.Bind(model, m => m.CurrentPageAndCount, (box, s) => { if (!_disposed)
						Viewer.SafeWin32Call(() => box.Text = s); }),
				tstbCurrent.Bind(model, m => m.PageNumberHasFocus, (box, b) => { if (b)
						box.Focus(); }),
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

				tsbPanMode.Bind(model, m => m.MouseMode, (btn, mode) =>
				   btn.Checked = mode == MouseMode.Pan),
				tsbPanMode.Bind(model.SetMouseMode, MouseMode.Pan),
				tsbSnapshot.Bind(model, m => m.MouseMode, (btn, mode) =>
				   btn.Checked = mode == MouseMode.Snapshot),
				tsbSnapshot.Bind(model.SetMouseMode, MouseMode.Snapshot),
				tsbCopySelect.Bind(model, m => m.MouseMode, (btn, mode) =>
				   btn.Checked = mode == MouseMode.SelectCopy),
				tsbCopySelect.Bind(model.SetMouseMode, MouseMode.SelectCopy),
			tsSep12.Bind(model, m => m.TouchModeButtonVisibility, (s, v) => s.Visible = Utility.ToBool(v, isTouchSupported)),
			tsbTouchMode.Bind(model, m => m.TouchMode, (btn, mode) => btn.Checked = Utility.ToBool(mode, isTouchSupported)),
			tsbTouchMode.Bind(model, m => m.TouchModeButtonVisibility, (btn, v) => btn.Visible = Utility.ToBool(v, isTouchSupported)),
			tsbTouchMode.Bind(model.SetTouchMode, () => Utility.ToTouchMode(tsbTouchMode.Checked)),
			tsbTouchMode.Bind(model, m => m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd),
			});
		}

		/// <summary>
		/// Sets the theme of the toolstrip.
		/// </summary>
		/// <param name="mode"> The requested theme of the toolstrip. </param>
		/// <param name="model"> View model with which to synchronize data. </param>
		public void SetMode(UITheme mode, ToolbarViewModel model)
		{
			// Applies the same three steps as the constructor, in the same order, for the
			// requested theme.
			if (CurrentZoomComboBox is ModernZoomComboBox cb)
			{
				cb.UITheme = mode;
			}
			SwitchStyles(mode);
			SwitchIcons(mode);
		}

		/// <summary>
		/// For Modern, installs ModernToolStripRenderer, gives every item 4 px padding and margin,
		/// sizes buttons to 48x48 and the zoom and page boxes to 90 px wide, and paints rounded
		/// borders on them. For any other theme, it installs the professional renderer, resets
		/// padding and margin, reapplies designer resources, and removes the border painting and
		/// transparent arrow colors.
		/// </summary>
		private void SwitchStyles(UITheme mode)
		{
			if (mode == UITheme.Modern)
			{
				(tsbMultiPageMode.DropDown as MultiPageDropdown).SetMode(mode);
				annotationsDropdown.SetMode(mode);
				Renderer = new ModernToolStripRenderer();
				for (int i = 0; i < Items.Count; ++i)
				{
					Items[i].Padding = new Padding(4, 4, 4, 4);
					Items[i].Margin = new Padding(4, 4, 4, 4);

					// Only a host whose control is a ZoomComboBox gets the zoom styling; other
					// hosts fall through to the type checks below.
					if (Items[i] is ToolStripControlHost host && host.Control is ZoomComboBox zoomComboBox)
					{
						host.Paint += PaintRoundedBorder;
						zoomComboBox.ArrowBackColor = Color.Transparent;
						zoomComboBox.ArrowBackDisabledColor = Color.Transparent;
						zoomComboBox.HoverArrowBackColor = Color.Transparent;
						zoomComboBox.CheckedArrowBackColor = Color.Transparent;

						zoomComboBox.Size = new Size(90, 48);
						// Clips the combo box to its 90x48 bounds; the non-Modern branch sets
						// Region back to null to remove the clip.
						zoomComboBox.Region = new Region(new Rectangle(0, 0, 90, 48));
						zoomComboBox.BorderStyle = ButtonBorderStyle.None;
					}
					else if (Items[i] is ToolStripTextBox textBox)
					{
						textBox.Size = new Size(90, 56);
						textBox.BackColor = Color.White;
						textBox.Paint += PaintRoundedBorder;
						textBox.BorderStyle = BorderStyle.None;
					}
					else if (Items[i] is ToolStripDropDownButton dropDownButton)
					{
						dropDownButton.ShowDropDownArrow = false;
						dropDownButton.Size = new Size(48, 48);
					}
					else if (Items[i] is ToolStripButton button)
					{
						button.Size = new Size(48, 48);
					}
				}
				// Returning here keeps the non-Modern reset below from undoing the Modern
				// settings.
				return;
			}

			(tsbMultiPageMode.DropDown as MultiPageDropdown).SetMode(mode);
			annotationsDropdown.SetMode(mode);
			Renderer = new ToolStripProfessionalRenderer();

			// Reads the same resources InitializeComponent applied, keyed by each item's Name.
			var resources = new ComponentResourceManager(typeof(TouchModeToolstrip));

			for (int i = 0; i < Items.Count; ++i)
			{
				Items[i].Padding = new Padding(0, 0, 0, 0);
				Items[i].Margin = new Padding(0, 1, 0, 2);
				// Reapplying the designer resources restores the item properties those resources
				// hold, such as size, undoing the 48 px and 90 px values set by the Modern branch.
				resources.ApplyResources(Items[i], Items[i].Name);

				if (Items[i] is ToolStripControlHost host && host.Control is ZoomComboBox zoomComboBox)
				{
					host.Paint -= PaintRoundedBorder;
					zoomComboBox.ArrowBackColor = SystemColors.Control;
					zoomComboBox.ArrowBackDisabledColor = SystemColors.Control;
					// Hover color for the arrow area in the non-Modern look, given as an opaque
					// ARGB value.
					zoomComboBox.HoverArrowBackColor = Color.FromArgb(255, 179, 215, 243);
					zoomComboBox.Region = null;
					zoomComboBox.BorderStyle = ButtonBorderStyle.Solid;
				}
				else if (Items[i] is ToolStripTextBox textBox)
				{
					textBox.BackColor = SystemColors.Window;
					textBox.Paint -= PaintRoundedBorder;
					textBox.BorderStyle = BorderStyle.FixedSingle;
				}
				else if (Items[i] is ToolStripDropDownButton dropDownButton)
				{
					dropDownButton.ShowDropDownArrow = true;
				}
			}
		}

		/// <summary>
		/// Modern uses the 30 px icon set; any other theme uses the 24 px set that
		/// InitializeComponent assigns.
		/// </summary>
		private void SwitchIcons(UITheme mode)
		{
			if (mode == UITheme.Modern)
			{
				tsbToogleSidebar.Image = Resources.CmdIcon_toc_modern_30px;
				tsbPrint.Image = Resources.CmdIcon_print_modern_30px;
				tsbGalleyMode.Image = Resources.CmdIcon_GalleyMode_modern_30px;
				tsbCopy.Image = Resources.CmdIcon_Copy_modern_30px;
				tsbFind.Image = Resources.CmdIcon_search_modern_30px;
				tsbSortAndFilter.Image = Resources.CmdIcon_sort_and_filter_modern_30px;
				tsbZoomOut.Image = Resources.CmdIcon_zoomout_modern_30px;
				tsbZoomIn.Image = Resources.CmdIcon_zoomin_modern_30px;
				tsbFitWidth.Image = Resources.CmdIcon_fitWidth_modern_30px;
				tsbFitPage.Image = Resources.CmdIcon_fitPage_modern_30px;
				tsbSinglePage.Image = Resources.CmdIcon_singlepage_modern_30px;
				tsbContinuousMode.Image = Resources.CmdIcon_Continuous_modern_30px;
				tsbMultiPageMode.Image = Resources.CmdIcon_multipage_modern_30px;
				tsbFirstPage.Image = Resources.CmdIcon_firstpage_modern_30px;
				tsbPrevPage.Image = Resources.CmdIcon_previouspage_modern_30px;
				tsbNextPage.Image = Resources.CmdIcon_nextpage_modern_30px;
				tsbLastPage.Image = Resources.CmdIcon_lastpage_modern_30px;
				tsbHistoryBack.Image = Resources.CmdIcon_Backward_modern_30px;
				tsbHistoryForward.Image = Resources.CmdIcon_forward_modern_30px;
				tsbBackToParent.Image = Resources.CmdIcon_BackToParent_modern_30px;
				tsbRefresh.Image = Resources.CmdIcon_Refresh_modern_30px;
				tsbPanMode.Image = Resources.CmdIcon_MouseModePan_modern_30px;
				tsbCopySelect.Image = Resources.CmdIcon_MouseModeCopySelect_modern_30px;
				tsbSnapshot.Image = Resources.CmdIcon_MouseModeSnapshot_modern_30px;
				tsbAnnotations.Image = Resources.CmdIcon_Annotation_modern_30px;
				cancelButton.Image = Resources.Close_modern_30px;
				tsbTouchMode.Image = Resources.CmdIcon_TouchMode_modern_30px;
			}
			else
			{
				tsbToogleSidebar.Image = Resources.CmdIcon_toc_24px;
				tsbPrint.Image = Resources.CmdIcon_print_24px;
				tsbGalleyMode.Image = Resources.CmdIcon_GalleyMode_24px;
				tsbCopy.Image = Resources.CmdIcon_Copy_24px;
				tsbFind.Image = Resources.CmdIcon_search_24px;
				tsbSortAndFilter.Image = Resources.CmdIcon_sort_and_filter_24px;
				tsbZoomOut.Image = Resources.CmdIcon_zoomout_24px;
				tsbZoomIn.Image = Resources.CmdIcon_zoomin_24px;
				tsbFitWidth.Image = Resources.CmdIcon_fitWidth_24px;
				tsbFitPage.Image = Resources.CmdIcon_fitPage_24px;
				tsbSinglePage.Image = Resources.CmdIcon_singlepage_24px;
				tsbContinuousMode.Image = Resources.CmdIcon_Continuous_24px;
				tsbMultiPageMode.Image = Resources.CmdIcon_multipage_24px;
				tsbFirstPage.Image = Resources.CmdIcon_firstpage_24px;
				tsbPrevPage.Image = Resources.CmdIcon_previouspage_24px;
				tsbNextPage.Image = Resources.CmdIcon_nextpage_24px;
				tsbLastPage.Image = Resources.CmdIcon_lastpage_24px;
				tsbHistoryBack.Image = Resources.CmdIcon_Backward_24px;
				tsbHistoryForward.Image = Resources.CmdIcon_forward_24px;
				tsbBackToParent.Image = Resources.CmdIcon_BackToParent_24px;
				tsbRefresh.Image = Resources.CmdIcon_Refresh_24px;
				tsbPanMode.Image = Resources.CmdIcon_MouseModePan_24px;
				tsbCopySelect.Image = Resources.CmdIcon_MouseModeCopySelect_24px;
				tsbSnapshot.Image = Resources.CmdIcon_MouseModeSnapshot_24px;
				tsbAnnotations.Image = Resources.CmdIcon_Annotation_24px;
				cancelButton.Image = Resources.Close_24px;
				tsbTouchMode.Image = Resources.CmdIcon_TouchMode_24px;
			}
		}

		/// <summary>
		/// Paint handler for the zoom host and page text box in the Modern theme: strokes a rounded
		/// rectangle in the secondary color with a 2 px pen.
		/// </summary>
		private void PaintRoundedBorder(object sender, PaintEventArgs e)
		{
			// Insets the clip rectangle by 1 px on each side so the 2 px stroke stays inside the
			// item, e.g. a 90x48 clip gives a path around (1, 1, 88, 46).
			GraphicsPath path = RenderingTools.CreateRoundedRect(new Rectangle(1, 1, e.ClipRectangle.Width - 2, e.ClipRectangle.Height - 2));

			using (Pen pen = new Pen(ModernColors.Secondary, 2))
			{
				RenderingTools.DrawPath(e.Graphics, pen, path);
			}
		}

		#region Disposing

		/// <summary>
		/// Disposes each binding handle and clears its slot; the null-conditional call skips slots
		/// already cleared, so disposing twice does no harm. _disposed is set whether or not
		/// disposing is true, before the base class releases the control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_bindings != null)
				{
					for (int i = 0; i < _bindings.Count; ++i)
					{
						_bindings[i]?.Dispose();
						_bindings[i] = null;
					}
				}
				components?.Dispose();
			}
			_disposed = true;
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Creates every item, applies its designer resources and 24 px icon, and adds them to
		/// Items in display order, with layout suspended until the end.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(GrapeCity.ActiveReports.Viewer.Win.Views.TouchModeToolstrip));
			tsbToogleSidebar = new System.Windows.Forms.ToolStripButton();
			tsSep1 = new System.Windows.Forms.ToolStripSeparator();
			tsbPrint = new System.Windows.Forms.ToolStripButton();
			tsSep5 = new System.Windows.Forms.ToolStripSeparator();
			tsbCopy = new System.Windows.Forms.ToolStripButton();
			tsSep4 = new System.Windows.Forms.ToolStripSeparator();
			tsbZoomOut = new System.Windows.Forms.ToolStripButton();
			tsbZoomIn = new System.Windows.Forms.ToolStripButton();
			tsSep2 = new System.Windows.Forms.ToolStripSeparator();
			tsbFitWidth = new System.Windows.Forms.ToolStripButton();
			tsbFitPage = new System.Windows.Forms.ToolStripButton();
			tsSep3 = new System.Windows.Forms.ToolStripSeparator();
			tsbGalleyMode = new System.Windows.Forms.ToolStripButton();
			tsbSinglePage = new System.Windows.Forms.ToolStripButton();
			tsbContinuousMode = new System.Windows.Forms.ToolStripButton();
			tsbFind = new System.Windows.Forms.ToolStripButton();
			tsbSortAndFilter = new System.Windows.Forms.ToolStripButton();
			tsbRefresh = new System.Windows.Forms.ToolStripButton();
			cancelButton = new System.Windows.Forms.ToolStripButton();
			tsSep6 = new System.Windows.Forms.ToolStripSeparator();
			tsbPanMode = new System.Windows.Forms.ToolStripButton();
			tsbCopySelect = new System.Windows.Forms.ToolStripButton();
			tsbSnapshot = new System.Windows.Forms.ToolStripButton();
			tsSep7 = new System.Windows.Forms.ToolStripSeparator();
			tsbFirstPage = new System.Windows.Forms.ToolStripButton();
			tsbPrevPage = new System.Windows.Forms.ToolStripButton();
			tstbCurrent = new GrapeCity.ActiveReports.Viewer.Win.Controls.TouchModeToolStripTextBox();
			tsbNextPage = new System.Windows.Forms.ToolStripButton();
			tsbLastPage = new System.Windows.Forms.ToolStripButton();
			tsSep8 = new System.Windows.Forms.ToolStripSeparator();
			tsbHistoryBack = new System.Windows.Forms.ToolStripButton();
			tsbHistoryForward = new System.Windows.Forms.ToolStripButton();
			tsSep9 = new System.Windows.Forms.ToolStripSeparator();
			tsbBackToParent = new System.Windows.Forms.ToolStripButton();
			tsSep10 = new System.Windows.Forms.ToolStripSeparator();
			tsSep11 = new System.Windows.Forms.ToolStripSeparator();
			tsSep12 = new System.Windows.Forms.ToolStripSeparator();
			tsbTouchMode = new System.Windows.Forms.ToolStripButton();
			tstbCurrentZoom = new System.Windows.Forms.ToolStripControlHost(new GrapeCity.ActiveReports.Viewer.Win.Controls.ModernZoomComboBox());
			tsbMultiPageMode = new GrapeCity.ActiveReports.Viewer.Win.Controls.MultiPageDropDownButton();
			tsbAnnotations = new System.Windows.Forms.ToolStripDropDownButton();
			annotationsDropdown = new GrapeCity.ActiveReports.Viewer.Win.Controls.ToolStripAnnotationDropDown();
			SuspendLayout();
			// 
			// tsbToogleSidebar
			// 
			resources.ApplyResources(tsbToogleSidebar, "tsbToogleSidebar");
			tsbToogleSidebar.CheckOnClick = true;
			tsbToogleSidebar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbToogleSidebar.Image = Resources.CmdIcon_toc_24px;
			tsbToogleSidebar.Name = "tsbToogleSidebar";
			// 
			// tsSep1
			// 
			tsSep1.Name = "tsSep1";
			resources.ApplyResources(tsSep1, "tsSep1");
			// 
			// tsbPrint
			// 
			resources.ApplyResources(tsbPrint, "tsbPrint");
			tsbPrint.Image = Resources.CmdIcon_print_24px;
			tsbPrint.Name = "tsbPrint";
			// 
			// tsSep5
			// 
			tsSep5.Name = "tsSep5";
			resources.ApplyResources(tsSep5, "tsSep5");
			// 
			// tsbCopy
			// 
			resources.ApplyResources(tsbCopy, "tsbCopy");
			tsbCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbCopy.Image = Resources.CmdIcon_Copy_24px;
			tsbCopy.Name = "tsbCopy";
			// 
			// tsSep4
			// 
			tsSep4.Name = "tsSep4";
			resources.ApplyResources(tsSep4, "tsSep4");
			// 
			// tsbZoomOut
			// 
			resources.ApplyResources(tsbZoomOut, "tsbZoomOut");
			tsbZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbZoomOut.Image = Resources.CmdIcon_zoomout_24px;
			tsbZoomOut.Name = "tsbZoomOut";
			// 
			// tsbZoomIn
			// 
			resources.ApplyResources(tsbZoomIn, "tsbZoomIn");
			tsbZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbZoomIn.Image = Resources.CmdIcon_zoomin_24px;
			tsbZoomIn.Name = "tsbZoomIn";
			// 
			// tsSep2
			// 
			tsSep2.Name = "tsSep2";
			resources.ApplyResources(tsSep2, "tsSep2");
			// 
			// tsbFitWidth
			// 
			resources.ApplyResources(tsbFitWidth, "tsbFitWidth");
			tsbFitWidth.CheckOnClick = true;
			tsbFitWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbFitWidth.Image = Resources.CmdIcon_fitWidth_24px;
			tsbFitWidth.Name = "tsbFitWidth";
			// 
			// tsbFitPage
			// 
			resources.ApplyResources(tsbFitPage, "tsbFitPage");
			tsbFitPage.CheckOnClick = true;
			tsbFitPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbFitPage.Image = Resources.CmdIcon_fitPage_24px;
			tsbFitPage.Name = "tsbFitPage";
			// 
			// tsSep3
			// 
			tsSep3.Name = "tsSep3";
			resources.ApplyResources(tsSep3, "tsSep3");
			// 
			// tsbGalleyMode
			// 
			resources.ApplyResources(tsbGalleyMode, "tsbGalleyMode");
			tsbGalleyMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbGalleyMode.Image = Resources.CmdIcon_GalleyMode_24px;
			tsbGalleyMode.Name = "tsbGalleyMode";
			// 
			// tsbSinglePage
			// 
			resources.ApplyResources(tsbSinglePage, "tsbSinglePage");
			tsbSinglePage.CheckOnClick = true;
			tsbSinglePage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbSinglePage.Image = Resources.CmdIcon_singlepage_24px;
			tsbSinglePage.Name = "tsbSinglePage";
			// 
			// tsbContinuousMode
			// 
			resources.ApplyResources(tsbContinuousMode, "tsbContinuousMode");
			tsbContinuousMode.CheckOnClick = true;
			tsbContinuousMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbContinuousMode.Image = Resources.CmdIcon_Continuous_24px;
			tsbContinuousMode.Name = "tsbContinuousMode";
			// 
			// tsbFind
			// 
			resources.ApplyResources(tsbFind, "tsbFind");
			tsbFind.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbFind.Image = Resources.CmdIcon_search_24px;
			tsbFind.Name = "tsbFind";
			// 
			// tsbSortAndFilter
			// 
			resources.ApplyResources(tsbSortAndFilter, "tsbSortAndFilter");
			tsbSortAndFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbSortAndFilter.Image = Resources.CmdIcon_sort_and_filter_24px;
			tsbSortAndFilter.Name = "tsbSortAndFilter";
			// 
			// tsbRefresh
			// 
			resources.ApplyResources(tsbRefresh, "tsbRefresh");
			tsbRefresh.Image = Resources.CmdIcon_Refresh_24px;
			tsbRefresh.Name = "tsbRefresh";
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.Image = Resources.Close_24px;
			cancelButton.Name = "cancelButton";
			// 
			// tsSep6
			// 
			tsSep6.Name = "tsSep6";
			resources.ApplyResources(tsSep6, "tsSep6");
			// 
			// tsbPanMode
			// 
			resources.ApplyResources(tsbPanMode, "tsbPanMode");
			tsbPanMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbPanMode.Image = Resources.CmdIcon_MouseModePan_24px;
			tsbPanMode.Name = "tsbPanMode";
			// 
			// tsbCopySelect
			// 
			resources.ApplyResources(tsbCopySelect, "tsbCopySelect");
			tsbCopySelect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbCopySelect.Image = Resources.CmdIcon_MouseModeCopySelect_24px;
			tsbCopySelect.Name = "tsbCopySelect";
			// 
			// tsbSnapshot
			// 
			resources.ApplyResources(tsbSnapshot, "tsbSnapshot");
			tsbSnapshot.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbSnapshot.Image = Resources.CmdIcon_MouseModeSnapshot_24px;
			tsbSnapshot.Name = "tsbSnapshot";
			// 
			// tsSep7
			// 
			tsSep7.Name = "tsSep7";
			resources.ApplyResources(tsSep7, "tsSep7");
			// 
			// tsbFirstPage
			// 
			resources.ApplyResources(tsbFirstPage, "tsbFirstPage");
			tsbFirstPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbFirstPage.Image = Resources.CmdIcon_firstpage_24px;
			tsbFirstPage.Name = "tsbFirstPage";
			// 
			// tsbPrevPage
			// 
			resources.ApplyResources(tsbPrevPage, "tsbPrevPage");
			tsbPrevPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbPrevPage.Image = Resources.CmdIcon_previouspage_24px;
			tsbPrevPage.Name = "tsbPrevPage";
			// 
			// tstbCurrent
			// 
			resources.ApplyResources(tstbCurrent, "tstbCurrent");
			tstbCurrent.Name = "tstbCurrent";
			// 
			// tsbNextPage
			// 
			resources.ApplyResources(tsbNextPage, "tsbNextPage");
			tsbNextPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbNextPage.Image = Resources.CmdIcon_nextpage_24px;
			tsbNextPage.Name = "tsbNextPage";
			// 
			// tsbLastPage
			// 
			resources.ApplyResources(tsbLastPage, "tsbLastPage");
			tsbLastPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbLastPage.Image = Resources.CmdIcon_lastpage_24px;
			tsbLastPage.Name = "tsbLastPage";
			// 
			// tsSep8
			// 
			tsSep8.Name = "tsSep8";
			resources.ApplyResources(tsSep8, "tsSep8");
			// 
			// tsbHistoryBack
			// 
			resources.ApplyResources(tsbHistoryBack, "tsbHistoryBack");
			tsbHistoryBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbHistoryBack.Image = Resources.CmdIcon_Backward_24px;
			tsbHistoryBack.Name = "tsbHistoryBack";
			// 
			// tsbHistoryForward
			// 
			resources.ApplyResources(tsbHistoryForward, "tsbHistoryForward");
			tsbHistoryForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbHistoryForward.Image = Resources.CmdIcon_forward_24px;
			tsbHistoryForward.Name = "tsbHistoryForward";
			// 
			// tsSep9
			// 
			tsSep9.Name = "tsSep9";
			resources.ApplyResources(tsSep9, "tsSep9");
			// 
			// tsbBackToParent
			// 
			resources.ApplyResources(tsbBackToParent, "tsbBackToParent");
			tsbBackToParent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbBackToParent.Image = Resources.CmdIcon_BackToParent_24px;
			tsbBackToParent.Name = "tsbBackToParent";
			// 
			// tsSep10
			// 
			tsSep10.Name = "tsSep10";
			resources.ApplyResources(tsSep10, "tsSep10");
			// 
			// tsSep11
			// 
			tsSep11.Name = "tsSep11";
			resources.ApplyResources(tsSep11, "tsSep11");
			// 
			// tsSep12
			// 
			tsSep12.Name = "tsSep12";
			resources.ApplyResources(tsSep12, "tsSep12");
			// 
			// tsbTouchMode
			// 
			resources.ApplyResources(tsbTouchMode, "tsbTouchMode");
			tsbTouchMode.CheckOnClick = true;
			tsbTouchMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbTouchMode.Image = Resources.CmdIcon_TouchMode_24px;
			tsbTouchMode.Name = "tsbTouchMode";
			tsbTouchMode.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			// 
			// tstbCurrentZoom
			// 
			tstbCurrentZoom.Name = "tstbCurrentZoom";
			resources.ApplyResources(tstbCurrentZoom, "tstbCurrentZoom");
			// 
			// tsbMultiPageMode
			// 
			resources.ApplyResources(tsbMultiPageMode, "tsbMultiPageMode");
			tsbMultiPageMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbMultiPageMode.Image = Resources.CmdIcon_multipage_24px;
			tsbMultiPageMode.Name = "tsbMultiPageMode";
			// 
			// tsbAnnotations
			// 
			resources.ApplyResources(tsbAnnotations, "tsbAnnotations");
			tsbAnnotations.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tsbAnnotations.DropDown = annotationsDropdown;
			tsbAnnotations.Image = Resources.CmdIcon_Annotation_24px;
			tsbAnnotations.Name = "tsbAnnotations";
			// 
			// annotationsDropdown
			// 
			annotationsDropdown.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			annotationsDropdown.Name = "annotationsDropdown";
			annotationsDropdown.OwnerItem = tsbAnnotations;
			resources.ApplyResources(annotationsDropdown, "annotationsDropdown");
			// 
			// TouchModeToolstrip
			// 
			Items.AddRange(new ToolStripItem[] {
            tsbToogleSidebar,
            tsbSortAndFilter,
            tsSep1,
            tsbPrint,
            tsbGalleyMode,
            tsSep5,
            tsbCopy,
            tsbFind,
            tsSep4,
            tsbZoomOut,
            tsbZoomIn,
            tstbCurrentZoom,
            tsSep2,
            tsbFitWidth,
            tsbFitPage,
            tsSep3,
            tsbSinglePage,
            tsbContinuousMode,
            tsbMultiPageMode,
            tsSep7,
        tsbFirstPage,
            tsbPrevPage,
            tstbCurrent,
            tsbNextPage,
            tsbLastPage,
            tsSep8,
            tsbHistoryBack,
            tsbHistoryForward,
            tsSep9,
            tsbBackToParent,
            tsSep10,
            tsbRefresh,
            cancelButton,
            tsSep6,
            tsbPanMode,
            tsbCopySelect,
            tsbSnapshot,
            tsSep11,
            tsbAnnotations,
            tsSep12,
            tsbTouchMode});
			ResumeLayout(false);
		}

		#endregion
	}
}
