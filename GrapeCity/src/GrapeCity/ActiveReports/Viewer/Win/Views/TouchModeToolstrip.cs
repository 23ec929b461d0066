/*
 * Builds a touch-friendly WinForms report viewer toolbar and connects it to a ToolbarViewModel.
 * The constructor lays out the items through InitializeComponent, then applies the Modern look,
 * because _mode starts as Modern. BindToModel wires every item in both directions: model
 * properties drive Checked, Enabled, Visible and text, and clicks, keys and the mouse wheel run
 * model commands or write model properties. SetMode later switches between Default and Modern
 * themes by replacing the zoom box at item index 10 and reapplying styles and icons. After
 * disposal, callbacks check _disposed and skip touching the page text box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System.ComponentModel;
using GrapeCity.ActiveReports.Viewer.Win.Core.Styles;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Localization;
using GrapeCity.ActiveReports.Viewer.Win.Services;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Internal.Localization;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Adornments;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Viewer.Win.Controls.Design;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	/// <summary>
	/// A ToolStrip whose items are fixed fields built in InitializeComponent. SetMode finds the
	/// zoom box by its position in Items, so the item order matters.
	/// </summary>
	internal class TouchModeToolstrip : ToolStrip
	{
		#region Fields
		private IContainer components;
		private bool _disposed;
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
		#endregion

		#region .Ctor
		/// <summary>
		/// At this point _mode already holds Modern from its field initializer, so both
		/// SwitchStyles and SwitchIcons apply the Modern look here.
		/// </summary>
		public TouchModeToolstrip()
		{
			InitializeComponent();

			// InitializeComponent hosts a ModernZoomComboBox, so this branch runs on construction.
			// Its dropdown width is set from the host, two pixels wider.
			if (CurrentZoomComboBox is ModernZoomComboBox modernZoom)
			{
				modernZoom.UITheme = this._mode;
				modernZoom.DropDownOffsetX = -4;
				modernZoom.DropDownOffsetY = 18;
				modernZoom.DropDownWidth = this.tstbCurrentZoom.Width + 2;
			}

			this.SwitchStyles(this._mode);
			this.SwitchIcons(this._mode);

			ToolStripTextBoxDisposeHelper.CreateToolStripDisposeHelpers(this);
			this.GripStyle = ToolStripGripStyle.Hidden;
			this.cancelButton.Visible = false;

			// Scales a 17-pixel item height from 96 DPI. At 144 DPI this is 17 × 1.5 = 25.5, and
			// the int cast truncates it to 25.
			CurrentZoomComboBox.ItemHeight = (int)(17f * CurrentZoomComboBox.DpiX / 96f);
			// A single-line WinForms TextBox keeps a height taken from its font; multiline lets
			// the box take the taller size set during styling.
			this.tstbCurrent.TextBox.Multiline = true;
		}

		/// <summary>
		/// Re-reads the hosted control on every access, so it follows the new host after SetMode
		/// replaces it. It yields null if that control is not a ZoomComboBox, and callers use it
		/// without a check.
		/// </summary>
		private ZoomComboBox CurrentZoomComboBox => tstbCurrentZoom.Control as ZoomComboBox;

		#endregion

		#region public methods
		/// <summary>
		/// Each call adds further event handlers and bindings, and every lambda captures this
		/// model. Enabled, visibility and Checked states follow the model, and the buttons run its
		/// commands.
		/// </summary>
		public void BindToModel(ToolbarViewModel model, bool isTouchSupported)
		{
			if (model == null) throw new ArgumentNullException(nameof(model));

			// Scrolling down gives a negative Delta and moves to the next page. Any other Delta,
			// zero included, moves back a page. Each move runs only when CanExecute allows it.
			tstbCurrent.TextBox.MouseWheel += (_, e) =>
			{
				if (e.Delta < 0)
				{
					if (model.GoNextPage.CanExecute(null))
						model.GoNextPage.Execute(null);
				}
				else
				{
					if (model.GoPreviousPage.CanExecute(null))
						model.GoPreviousPage.Execute(null);
				}
			};

			tsbZoomIn.Bind(model.ZoomIn);
			tsbZoomOut.Bind(model.ZoomOut);
			CurrentZoomComboBox.BindToModel(model);
			// Each fit button gets two bindings: one mirrors the model flag into Checked, and one
			// runs SetZoomMode with a fixed ZoomMode argument.
			tsbFitWidth.Bind(model, m => m.IsFitWidth, (btn, b) => { btn.Checked = b; });
			tsbFitWidth.Bind(model.SetZoomMode, ZoomMode.FitWidth);
			tsbFitPage.Bind(model, m => m.IsFitPage, (btn, b) => { btn.Checked = b; });
			tsbFitPage.Bind(model.SetZoomMode, ZoomMode.FitPage);
			tsbPrint.Bind(model.Print);
			tsbToogleSidebar.Bind(model, m => m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd);
			tsbToogleSidebar.Bind(model, m => m.SidebarVisible, (btn, b) => { btn.Checked = b; });
			// Together with the binding above, this makes the sidebar state two-way: the model
			// sets Checked, and a user toggle writes Checked back to SidebarVisible.
			tsbToogleSidebar.CheckedChanged += (a, b) => model.SidebarVisible = tsbToogleSidebar.Checked;
			tsbSinglePage.Bind(model, m => m.IsSinglePage, (btn, b) => { btn.Checked = b; });
			tsbSinglePage.Bind(model.SetViewType, new ViewTypeParameters(ViewType.SinglePage));
			tsbSinglePage.Bind(model, m => m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd);
			tsbMultiPageMode.Bind(model, m => m.IsUIEnabled, (btn, hd) => btn.Enabled = hd);
			// The dropdown reports the chosen grid, and its Height and Width become the row and
			// column arguments of the MultiPage view type.
			tsbMultiPageMode.GridSizeSelected += (sender, args) =>
			{
				model.SetViewType.Execute(new ViewTypeParameters(ViewType.MultiPage, args.NewGridSize.Height, args.NewGridSize.Width));
			};
			tsbContinuousMode.Bind(model, m => m.IsContinuous, (btn, b) => { btn.Checked = b; });
			tsbContinuousMode.Bind(model.SetViewType, new ViewTypeParameters(ViewType.Continuous));
			tsbContinuousMode.Bind(model, m => m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd);
			tsbFind.Bind(model.DisplayFindDialog);
			tsbGalleyMode.Bind(model, m => m.AllowGalleyMode, (btn, b) => btn.Visible = b);
			tsbGalleyMode.Bind(model, m => m.GalleyMode, (btn, b) => btn.Checked = b);
			tsbGalleyMode.Bind(model.SetGalleyMode);
			tsbCopy.Bind(model.CopySelection);

			// Bindings can fire after the toolbar is disposed, and _disposed makes them skip
			// touching the text box then.
			tstbCurrent.Bind(model, m => m.IsUIEnabled, (t, hd) =>
			{
				if (!_disposed)
					t.Enabled = hd;
			});
			tstbCurrent.Bind(model, m => m.CurrentPageAndCount,
				(box, s) =>
				{
					if (!_disposed)
						Viewer.SafeWin32Call(() => box.Text = s);
				});
			// Only true moves focus. Setting the flag back to false is left to the LostFocus
			// handler below.
			tstbCurrent.Bind(model, m => m.PageNumberHasFocus, (box, b) =>
			{
				if (b)
					box.Focus();
			});

			//Page navigation
			tstbCurrent.KeyDown += (_, e) =>
			{
				switch (e.KeyCode)
				{
					case Keys.Return:
						// The typed text goes back through the CurrentPageAndCount setter
						// unchanged, and the model parses it.
						model.CurrentPageAndCount = this.tstbCurrent.Text;
						break;
					// Marking Up and Down handled keeps the text box from acting on them itself.
					// Up goes to the previous page and Down to the next.
					case Keys.Up:
						e.Handled = true;
						if (model.GoPreviousPage.CanExecute(null))
							model.GoPreviousPage.Execute(null);
						break;
					case Keys.Down:
						e.Handled = true;
						if (model.GoNextPage.CanExecute(null))
							model.GoNextPage.Execute(null);
						break;
				}
			};

			//to skip ding sound on enter
			tstbCurrent.KeyPress += (_, e) =>
			{
				if (e.KeyChar == '\r')
				{
					e.Handled = true;
				}
			};

			// Resetting the flag when focus leaves means a later change to true triggers Focus
			// again.
			tstbCurrent.LostFocus += (_, e) => model.PageNumberHasFocus = false;

			tsbFirstPage.Bind(model.GoFirstPage);
			tsbPrevPage.Bind(model.GoPreviousPage);
			tsbNextPage.Bind(model.GoNextPage);
			tsbLastPage.Bind(model.GoLastPage);
			tsbHistoryBack.Bind(model.GoHistoryBack);
			tsbHistoryForward.Bind(model.GoHistoryNext);
			// The separator uses the same AllowBackToParent flag as the button, so they appear and
			// disappear together.
			tsSep9.Bind(model, m => m.AllowBackToParent, (btn, b) => btn.Visible = b);
			tsbBackToParent.Bind(model.BackToParentReport);
			tsbBackToParent.Bind(model, m => m.AllowBackToParent, (btn, b) => btn.Visible = b);
			tsbRefresh.Bind(model.RefreshReport);
			cancelButton.Bind(model.CancelLoading);
			// Refresh and Cancel share one slot, and exactly one of them is visible. Suspending
			// layout makes the swap a single layout pass.
			model.Listen(m => m.AllowCancel, () =>
			{
				this.SuspendLayout();
				tsbRefresh.Visible = !model.AllowCancel;
				cancelButton.Visible = model.AllowCancel;
				this.ResumeLayout(true);
			});
			// Each mouse-mode button is checked only when MouseMode equals its own value. For
			// these three modes that leaves one button checked, and for any other mode none.
			tsbPanMode.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = mode == MouseMode.Pan);
			tsbPanMode.Bind(model.SetMouseMode, MouseMode.Pan);
			tsbSnapshot.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = mode == MouseMode.Snapshot);
			tsbSnapshot.Bind(model.SetMouseMode, MouseMode.Snapshot);
			tsbCopySelect.Bind(model, m => m.MouseMode, (btn, mode) => btn.Checked = mode == MouseMode.CopySelect);
			tsbCopySelect.Bind(model.SetMouseMode, MouseMode.CopySelect);

			annotationsDropdown.BindToModel(model);

			// Visibility for both this separator and the touch button is worked out from the model
			// value together with isTouchSupported.
			tsSep12.Bind(model, (m) => m.TouchModeButtonVisibility, (s, v) =>
			{
				s.Visible = Utility.ToBool(v, isTouchSupported);
			});
			this.tsbTouchMode.Bind(model, m => m.TouchMode, (btn, mode) => btn.Checked = Utility.ToBool(mode, isTouchSupported));
			this.tsbTouchMode.Bind(model, (m) => m.TouchModeButtonVisibility, (btn, v) =>
			{
				btn.Visible = Utility.ToBool(v, isTouchSupported);
			});
			// The argument is built from the button's Checked state each time the command runs,
			// not captured once at bind time.
			tsbTouchMode.Bind(model.SetTouchMode, () =>
			{
				return Utility.ToTouchMode(this.tsbTouchMode.Checked);
			});

			this.tsbTouchMode.Bind(model, m => m.IsUIEnabled, (btn, hrd) => btn.Enabled = hrd);
		}

		/// <summary>
		/// Calling with the current mode does nothing. A real switch replaces the hosted zoom box
		/// at index 10, the slot tstbCurrentZoom holds in InitializeComponent, and binds the new
		/// box to the model. For UITheme values other than Default and Modern, only icons and
		/// styles are reapplied.
		/// </summary>
		public void SetMode(UITheme mode, ToolbarViewModel model)
		{
			if (this._mode == mode) return;
			this._mode = mode;

			if (this._mode == UITheme.Default)
			{
				// The Default theme uses a TouchModeZoomComboBox and sets no dropdown offsets or
				// width.
				tstbCurrentZoom = new ToolStripControlHost(new TouchModeZoomComboBox());
				CurrentZoomComboBox.BindToModel(model);

				Items.RemoveAt(10);
				Items.Insert(10, this.tstbCurrentZoom);
			}
			else if (this._mode == UITheme.Modern)
			{
				var zoomComboBox = new ModernZoomComboBox();
				zoomComboBox.UITheme = this._mode;
				zoomComboBox.DropDownOffsetX = -4;
				zoomComboBox.DropDownOffsetY = 18;
				// The width is read from the host that is still in place, before the new host
				// replaces it.
				zoomComboBox.DropDownWidth = this.tstbCurrentZoom.Width + 2;
				tstbCurrentZoom = new ToolStripControlHost(zoomComboBox);
				CurrentZoomComboBox.BindToModel(model);

				Items.RemoveAt(10);
				Items.Insert(10, this.tstbCurrentZoom);
			}

			this.SwitchIcons(mode);
			this.SwitchStyles(mode);
		}
		#endregion

		#region private methods

		/// <summary>
		/// Both branches set the theme on the two dropdowns and then walk every item. A
		/// ToolStripTextBox is also a ToolStripControlHost, so the first test's ZoomComboBox
		/// condition is what sends text boxes to the second branch. Separators get only padding and
		/// margin.
		/// </summary>
		private void SwitchStyles(UITheme mode)
		{
			if (mode == UITheme.Modern)
			{
				(this.tsbMultiPageMode.DropDown as Controls.MultiPageDropdown).SetMode(mode);
				this.annotationsDropdown.SetMode(mode);

				this.Renderer = new ModernToolStripRenderer();
				for (int i = 0; i < this.Items.Count; i++)
				{
					this.Items[i].Padding = new Padding(4, 4, 4, 4);
					this.Items[i].Margin = new Padding(4, 4, 4, 4);

					if (this.Items[i] is ToolStripControlHost tscH && tscH.Control is ZoomComboBox zCom)
					{
						// This handler is added here and removed in the Default branch. SetMode's
						// early return keeps it from being added twice to the same host.
						tscH.Paint += this.PaintRoundedBorder;
						zCom.ArrowBackColor = Color.Transparent;
						zCom.ArrowBackDisabledColor = Color.Transparent;
						zCom.HoverArrowBackColor = Color.Transparent;
						zCom.CheckedArrowBackColor = Color.Transparent;
						zCom.Size = new Size(90, 48);
						// The Region clips the combo box to exactly 90×48, matching the size set
						// above.
						zCom.Region = new Region(new Rectangle(0, 0, 90, 48));
						zCom.BorderStyle = ButtonBorderStyle.None;
					}
					else if (this.Items[i] is ToolStripTextBox tstbTextBox)
					{
						tstbTextBox.Size = new Size(90, 56);
						tstbTextBox.BackColor = Color.White;
						tstbTextBox.Paint += this.PaintRoundedBorder;
						tstbTextBox.BorderStyle = BorderStyle.None;
					}
					else if (this.Items[i] is ToolStripDropDownButton tstbDB)
					{
						tstbDB.ShowDropDownArrow = false;
						tstbDB.Size = new Size(48, 48);
					}
					else if (this.Items[i] is ToolStripButton tstb)
					{
						tstb.Size = new Size(48, 48);
					}
				}
			}
			else
			{
				(this.tsbMultiPageMode.DropDown as Controls.MultiPageDropdown).SetMode(mode);
				this.annotationsDropdown.SetMode(mode);

				this.Renderer = new ToolStripProfessionalRenderer();
				// Re-applying each item's resources by name restores the layout values from the
				// resources that InitializeComponent first applied.
				var resources = new ComponentResourceManager(typeof(TouchModeToolstrip));
				for (int i = 0; i < this.Items.Count; i++)
				{
					this.Items[i].Padding = new Padding(0, 0, 0, 0);
					this.Items[i].Margin = new Padding(0, 1, 0, 2);
					resources.ApplyResources(this.Items[i], this.Items[i].Name);
					if (this.Items[i] is ToolStripControlHost tscH && tscH.Control is ZoomComboBox zCom)
					{
						tscH.Paint -= this.PaintRoundedBorder;
						zCom.ArrowBackColor = SystemColors.Control;
						zCom.ArrowBackDisabledColor = SystemColors.Control;
						// The hover color is a fixed ARGB value rather than a system color.
						zCom.HoverArrowBackColor = Color.FromArgb(255, 179, 215, 243);
						zCom.Region = null;
						zCom.BorderStyle = ButtonBorderStyle.Solid;
					}
					else if (this.Items[i] is ToolStripTextBox tstbTextBox)
					{
						tstbTextBox.BackColor = SystemColors.Window;
						tstbTextBox.Paint -= this.PaintRoundedBorder;
						tstbTextBox.BorderStyle = BorderStyle.Fixed3D;
					}
					else if (this.Items[i] is ToolStripDropDownButton tstbDB)
					{
						tstbDB.ShowDropDownArrow = true;
					}
				}
			}
		}

		/// <summary>
		/// Modern uses the 30-pixel image set and returns early. Every other theme falls through to
		/// the 24-pixel set, the same images InitializeComponent assigns.
		/// </summary>
		private void SwitchIcons(UITheme mode)
		{
			if (mode == UITheme.Modern)
			{
				this.tsbToogleSidebar.Image = Win.Properties.Resources.CmdIcon_toc_modern_30px;
				this.tsbPrint.Image = Win.Properties.Resources.CmdIcon_print_modern_30px;
				this.tsbGalleyMode.Image = Win.Properties.Resources.CmdIcon_GalleyMode_modern_30px;
				this.tsbCopy.Image = Win.Properties.Resources.CmdIcon_Copy_modern_30px;
				this.tsbFind.Image = Win.Properties.Resources.CmdIcon_search_modern_30px;
				this.tsbZoomOut.Image = Win.Properties.Resources.CmdIcon_zoomout_modern_30px;
				this.tsbZoomIn.Image = Win.Properties.Resources.CmdIcon_zoomin_modern_30px;
				this.tsbFitWidth.Image = Win.Properties.Resources.CmdIcon_fitWidth_modern_30px;
				this.tsbFitPage.Image = Win.Properties.Resources.CmdIcon_fitPage_modern_30px;
				this.tsbSinglePage.Image = Win.Properties.Resources.CmdIcon_singlepage_modern_30px;
				this.tsbContinuousMode.Image = Win.Properties.Resources.CmdIcon_Continuous_modern_30px;
				this.tsbMultiPageMode.Image = Win.Properties.Resources.CmdIcon_multipage_modern_30px;
				this.tsbFirstPage.Image = Win.Properties.Resources.CmdIcon_firstpage_modern_30px;
				this.tsbPrevPage.Image = Win.Properties.Resources.CmdIcon_previouspage_modern_30px;
				this.tsbNextPage.Image = Win.Properties.Resources.CmdIcon_nextpage_modern_30px;
				this.tsbLastPage.Image = Win.Properties.Resources.CmdIcon_lastpage_modern_30px;
				this.tsbHistoryBack.Image = Win.Properties.Resources.CmdIcon_Backward_modern_30px;
				this.tsbHistoryForward.Image = Win.Properties.Resources.CmdIcon_forward_modern_30px;
				this.tsbBackToParent.Image = Win.Properties.Resources.CmdIcon_BackToParent_modern_30px;
				this.tsbRefresh.Image = Win.Properties.Resources.CmdIcon_Refresh_modern_30px;
				this.tsbPanMode.Image = Win.Properties.Resources.CmdIcon_MouseModePan_modern_30px;
				this.tsbCopySelect.Image = Win.Properties.Resources.CmdIcon_MouseModeCopySelect_modern_30px;
				this.tsbSnapshot.Image = Win.Properties.Resources.CmdIcon_MouseModeSnapshot_modern_30px;
				this.tsbAnnotations.Image = Win.Properties.Resources.CmdIcon_Annotation_modern_30px;
				this.cancelButton.Image = Win.Properties.Resources.Close_modern_30px;
				this.tsbTouchMode.Image = Win.Properties.Resources.CmdIcon_TouchMode_modern_30px;
				return;
			}

			this.tsbToogleSidebar.Image = Win.Properties.Resources.CmdIcon_toc_24px;
			this.tsbPrint.Image = Win.Properties.Resources.CmdIcon_print_24px;
			this.tsbGalleyMode.Image = Win.Properties.Resources.CmdIcon_GalleyMode_24px;
			this.tsbCopy.Image = Win.Properties.Resources.CmdIcon_Copy_24px;
			this.tsbFind.Image = Win.Properties.Resources.CmdIcon_search_24px;
			this.tsbZoomOut.Image = Win.Properties.Resources.CmdIcon_zoomout_24px;
			this.tsbZoomIn.Image = Win.Properties.Resources.CmdIcon_zoomin_24px;
			this.tsbFitWidth.Image = Win.Properties.Resources.CmdIcon_fitWidth_24px;
			this.tsbFitPage.Image = Win.Properties.Resources.CmdIcon_fitPage_24px;
			this.tsbSinglePage.Image = Win.Properties.Resources.CmdIcon_singlepage_24px;
			this.tsbContinuousMode.Image = Win.Properties.Resources.CmdIcon_Continuous_24px;
			this.tsbMultiPageMode.Image = Win.Properties.Resources.CmdIcon_multipage_24px;
			this.tsbFirstPage.Image = Win.Properties.Resources.CmdIcon_firstpage_24px;
			this.tsbPrevPage.Image = Win.Properties.Resources.CmdIcon_previouspage_24px;
			this.tsbNextPage.Image = Win.Properties.Resources.CmdIcon_nextpage_24px;
			this.tsbLastPage.Image = Win.Properties.Resources.CmdIcon_lastpage_24px;
			this.tsbHistoryBack.Image = Win.Properties.Resources.CmdIcon_Backward_24px;
			this.tsbHistoryForward.Image = Win.Properties.Resources.CmdIcon_forward_24px;
			this.tsbBackToParent.Image = Win.Properties.Resources.CmdIcon_BackToParent_24px;
			this.tsbRefresh.Image = Win.Properties.Resources.CmdIcon_Refresh_24px;
			this.tsbPanMode.Image = Win.Properties.Resources.CmdIcon_MouseModePan_24px;
			this.tsbCopySelect.Image = Win.Properties.Resources.CmdIcon_MouseModeCopySelect_24px;
			this.tsbSnapshot.Image = Win.Properties.Resources.CmdIcon_MouseModeSnapshot_24px;
			this.tsbAnnotations.Image = Win.Properties.Resources.CmdIcon_Annotation_24px;
			this.cancelButton.Image = Win.Properties.Resources.Close_24px;
			this.tsbTouchMode.Image = Win.Properties.Resources.CmdIcon_TouchMode_24px;
		}

		/// <summary>
		/// The path is inset by one pixel on each side of the clip rectangle. A 90×48 clip gives
		/// Rectangle(1, 1, 88, 46), traced with a 2-pixel pen in the secondary modern color.
		/// </summary>
		private void PaintRoundedBorder(object sender, PaintEventArgs e)
		{
			var path = RenderingTools.CreateRoundedRect(new Rectangle(1, 1, e.ClipRectangle.Width - 2, e.ClipRectangle.Height - 2));
			using (var pen = new Pen(ModernColors.Secondary, 2f))
			{
				RenderingTools.DrawPath(e.Graphics, pen, path);
			}
		}

		/// <summary>
		/// This initializer runs before the constructor body, so construction always starts in the
		/// Modern theme.
		/// </summary>
		private UITheme _mode = UITheme.Modern;
		#endregion

		#region Dispose
		/// <summary>
		/// _disposed is set before base.Dispose runs. Binding callbacks that fire during or after
		/// teardown therefore see it and leave the text box alone.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			this._disposed = true;

			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// The AddRange order sets each item's index. SetMode depends on tstbCurrentZoom being item
		/// 10, so inserting or moving items before it breaks the zoom-box swap.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(TouchModeToolstrip));
			this.tsbToogleSidebar = new ToolStripButton();
			this.tsSep1 = new ToolStripSeparator();
			this.tsbPrint = new ToolStripButton();
			this.tsSep5 = new ToolStripSeparator();
			this.tsbCopy = new ToolStripButton();
			this.tsSep4 = new ToolStripSeparator();
			this.tsbZoomOut = new ToolStripButton();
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
			this.cancelButton = new ToolStripButton();
			this.tsSep6 = new ToolStripSeparator();
			this.tsbPanMode = new ToolStripButton();
			this.tsbCopySelect = new ToolStripButton();
			this.tsbSnapshot = new ToolStripButton();
			this.tsSep7 = new ToolStripSeparator();
			this.tsbFirstPage = new ToolStripButton();
			this.tsbPrevPage = new ToolStripButton();
			this.tstbCurrent = new TouchModeToolStripTextBox();
			this.tsbNextPage = new ToolStripButton();
			this.tsbLastPage = new ToolStripButton();
			this.tsSep8 = new ToolStripSeparator();
			this.tsbHistoryBack = new ToolStripButton();
			this.tsbHistoryForward = new ToolStripButton();
			this.tsSep9 = new ToolStripSeparator();
			this.tsbBackToParent = new ToolStripButton();
			this.tsSep10 = new ToolStripSeparator();
			this.tsSep11 = new ToolStripSeparator();
			this.tsSep12 = new ToolStripSeparator();
			this.tsbTouchMode = new ToolStripButton();
			this.tstbCurrentZoom = new ToolStripControlHost(new ModernZoomComboBox());
			this.tsbMultiPageMode = new MultiPageDropDownButton();
			this.tsbAnnotations = new ToolStripDropDownButton();
			this.annotationsDropdown = new ToolStripAnnotationDropDown();
			this.SuspendLayout();
			// 
			// tsbToogleSidebar
			// 
			resources.ApplyResources(this.tsbToogleSidebar, "tsbToogleSidebar");
			this.tsbToogleSidebar.CheckOnClick = true;
			this.tsbToogleSidebar.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbToogleSidebar.Image = Win.Properties.Resources.CmdIcon_toc_24px;
			this.tsbToogleSidebar.Name = "tsbToogleSidebar";
			// 
			// tsSep1
			// 
			this.tsSep1.Name = "tsSep1";
			resources.ApplyResources(this.tsSep1, "tsSep1");
			// 
			// tsbPrint
			// 
			resources.ApplyResources(this.tsbPrint, "tsbPrint");
			this.tsbPrint.Image = Win.Properties.Resources.CmdIcon_print_24px;
			this.tsbPrint.Name = "tsbPrint";
			// 
			// tsSep5
			// 
			this.tsSep5.Name = "tsSep5";
			resources.ApplyResources(this.tsSep5, "tsSep5");
			// 
			// tsbCopy
			// 
			resources.ApplyResources(this.tsbCopy, "tsbCopy");
			this.tsbCopy.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbCopy.Image = Win.Properties.Resources.CmdIcon_Copy_24px;
			this.tsbCopy.Name = "tsbCopy";
			// 
			// tsSep4
			// 
			this.tsSep4.Name = "tsSep4";
			resources.ApplyResources(this.tsSep4, "tsSep4");
			// 
			// tsbZoomOut
			// 
			resources.ApplyResources(this.tsbZoomOut, "tsbZoomOut");
			this.tsbZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbZoomOut.Image = Win.Properties.Resources.CmdIcon_zoomout_24px;
			this.tsbZoomOut.Name = "tsbZoomOut";
			// 
			// tsbZoomIn
			// 
			resources.ApplyResources(this.tsbZoomIn, "tsbZoomIn");
			this.tsbZoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbZoomIn.Image = Win.Properties.Resources.CmdIcon_zoomin_24px;
			this.tsbZoomIn.Name = "tsbZoomIn";
			// 
			// tsSep2
			// 
			this.tsSep2.Name = "tsSep2";
			resources.ApplyResources(this.tsSep2, "tsSep2");
			// 
			// tsbFitWidth
			// 
			resources.ApplyResources(this.tsbFitWidth, "tsbFitWidth");
			this.tsbFitWidth.CheckOnClick = true;
			this.tsbFitWidth.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbFitWidth.Image = Win.Properties.Resources.CmdIcon_fitWidth_24px;
			this.tsbFitWidth.Name = "tsbFitWidth";
			// 
			// tsbFitPage
			// 
			resources.ApplyResources(this.tsbFitPage, "tsbFitPage");
			this.tsbFitPage.CheckOnClick = true;
			this.tsbFitPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbFitPage.Image = Win.Properties.Resources.CmdIcon_fitPage_24px;
			this.tsbFitPage.Name = "tsbFitPage";
			// 
			// tsSep3
			// 
			this.tsSep3.Name = "tsSep3";
			resources.ApplyResources(this.tsSep3, "tsSep3");
			// 
			// tsbGalleyMode
			// 
			resources.ApplyResources(this.tsbGalleyMode, "tsbGalleyMode");
			this.tsbGalleyMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbGalleyMode.Image = Win.Properties.Resources.CmdIcon_GalleyMode_24px;
			this.tsbGalleyMode.Name = "tsbGalleyMode";
			// 
			// tsbSinglePage
			// 
			resources.ApplyResources(this.tsbSinglePage, "tsbSinglePage");
			this.tsbSinglePage.CheckOnClick = true;
			this.tsbSinglePage.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbSinglePage.Image = Win.Properties.Resources.CmdIcon_singlepage_24px;
			this.tsbSinglePage.Name = "tsbSinglePage";
			// 
			// tsbContinuousMode
			// 
			resources.ApplyResources(this.tsbContinuousMode, "tsbContinuousMode");
			this.tsbContinuousMode.CheckOnClick = true;
			this.tsbContinuousMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbContinuousMode.Image = Win.Properties.Resources.CmdIcon_Continuous_24px;
			this.tsbContinuousMode.Name = "tsbContinuousMode";
			// 
			// tsbFind
			// 
			resources.ApplyResources(this.tsbFind, "tsbFind");
			this.tsbFind.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbFind.Image = Win.Properties.Resources.CmdIcon_search_24px;
			this.tsbFind.Name = "tsbFind";
			// 
			// tsbRefresh
			// 
			resources.ApplyResources(this.tsbRefresh, "tsbRefresh");
			this.tsbRefresh.Image = Win.Properties.Resources.CmdIcon_Refresh_24px;
			this.tsbRefresh.Name = "tsbRefresh";
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Image = Win.Properties.Resources.Close_24px;
			this.cancelButton.Name = "cancelButton";
			// 
			// tsSep6
			// 
			this.tsSep6.Name = "tsSep6";
			resources.ApplyResources(this.tsSep6, "tsSep6");
			// 
			// tsbPanMode
			// 
			resources.ApplyResources(this.tsbPanMode, "tsbPanMode");
			this.tsbPanMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbPanMode.Image = Win.Properties.Resources.CmdIcon_MouseModePan_24px;
			this.tsbPanMode.Name = "tsbPanMode";
			// 
			// tsbCopySelect
			// 
			resources.ApplyResources(this.tsbCopySelect, "tsbCopySelect");
			this.tsbCopySelect.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbCopySelect.Image = Win.Properties.Resources.CmdIcon_MouseModeCopySelect_24px;
			this.tsbCopySelect.Name = "tsbCopySelect";
			// 
			// tsbSnapshot
			// 
			resources.ApplyResources(this.tsbSnapshot, "tsbSnapshot");
			this.tsbSnapshot.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbSnapshot.Image = Win.Properties.Resources.CmdIcon_MouseModeSnapshot_24px;
			this.tsbSnapshot.Name = "tsbSnapshot";
			// 
			// tsSep7
			// 
			this.tsSep7.Name = "tsSep7";
			resources.ApplyResources(this.tsSep7, "tsSep7");
			// 
			// tsbFirstPage
			// 
			resources.ApplyResources(this.tsbFirstPage, "tsbFirstPage");
			this.tsbFirstPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbFirstPage.Image = Win.Properties.Resources.CmdIcon_firstpage_24px;
			this.tsbFirstPage.Name = "tsbFirstPage";
			// 
			// tsbPrevPage
			// 
			resources.ApplyResources(this.tsbPrevPage, "tsbPrevPage");
			this.tsbPrevPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbPrevPage.Image = Win.Properties.Resources.CmdIcon_previouspage_24px;
			this.tsbPrevPage.Name = "tsbPrevPage";
			// 
			// tstbCurrent
			// 
			resources.ApplyResources(this.tstbCurrent, "tstbCurrent");
			this.tstbCurrent.Name = "tstbCurrent";
			// 
			// tsbNextPage
			// 
			resources.ApplyResources(this.tsbNextPage, "tsbNextPage");
			this.tsbNextPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbNextPage.Image = Win.Properties.Resources.CmdIcon_nextpage_24px;
			this.tsbNextPage.Name = "tsbNextPage";
			// 
			// tsbLastPage
			// 
			resources.ApplyResources(this.tsbLastPage, "tsbLastPage");
			this.tsbLastPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbLastPage.Image = Win.Properties.Resources.CmdIcon_lastpage_24px;
			this.tsbLastPage.Name = "tsbLastPage";
			// 
			// tsSep8
			// 
			this.tsSep8.Name = "tsSep8";
			resources.ApplyResources(this.tsSep8, "tsSep8");
			// 
			// tsbHistoryBack
			// 
			resources.ApplyResources(this.tsbHistoryBack, "tsbHistoryBack");
			this.tsbHistoryBack.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbHistoryBack.Image = Win.Properties.Resources.CmdIcon_Backward_24px;
			this.tsbHistoryBack.Name = "tsbHistoryBack";
			// 
			// tsbHistoryForward
			// 
			resources.ApplyResources(this.tsbHistoryForward, "tsbHistoryForward");
			this.tsbHistoryForward.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbHistoryForward.Image = Win.Properties.Resources.CmdIcon_forward_24px;
			this.tsbHistoryForward.Name = "tsbHistoryForward";
			// 
			// tsSep9
			// 
			this.tsSep9.Name = "tsSep9";
			resources.ApplyResources(this.tsSep9, "tsSep9");
			// 
			// tsbBackToParent
			// 
			resources.ApplyResources(this.tsbBackToParent, "tsbBackToParent");
			this.tsbBackToParent.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbBackToParent.Image = Win.Properties.Resources.CmdIcon_BackToParent_24px;
			this.tsbBackToParent.Name = "tsbBackToParent";
			// 
			// tsSep10
			// 
			this.tsSep10.Name = "tsSep10";
			resources.ApplyResources(this.tsSep10, "tsSep10");
			// 
			// tsSep11
			// 
			this.tsSep11.Name = "tsSep11";
			resources.ApplyResources(this.tsSep11, "tsSep11");
			// 
			// tsSep12
			// 
			this.tsSep12.Name = "tsSep12";
			resources.ApplyResources(this.tsSep12, "tsSep12");
			// 
			// tsbTouchMode
			// 
			resources.ApplyResources(this.tsbTouchMode, "tsbTouchMode");
			this.tsbTouchMode.CheckOnClick = true;
			this.tsbTouchMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbTouchMode.Image = Win.Properties.Resources.CmdIcon_TouchMode_24px;
			this.tsbTouchMode.Name = "tsbTouchMode";
			this.tsbTouchMode.Overflow = ToolStripItemOverflow.Never;
			// 
			// tstbCurrentZoom
			// 
			this.tstbCurrentZoom.Name = "tstbCurrentZoom";
			resources.ApplyResources(this.tstbCurrentZoom, "tstbCurrentZoom");
			// 
			// tsbMultiPageMode
			// 
			resources.ApplyResources(this.tsbMultiPageMode, "tsbMultiPageMode");
			this.tsbMultiPageMode.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbMultiPageMode.Image = Win.Properties.Resources.CmdIcon_multipage_24px;
			this.tsbMultiPageMode.Name = "tsbMultiPageMode";
			// 
			// tsbAnnotations
			// 
			resources.ApplyResources(this.tsbAnnotations, "tsbAnnotations");
			this.tsbAnnotations.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbAnnotations.DropDown = this.annotationsDropdown;
			this.tsbAnnotations.Image = Win.Properties.Resources.CmdIcon_Annotation_24px;
			this.tsbAnnotations.Name = "tsbAnnotations";
			// 
			// annotationsDropdown
			// 
			this.annotationsDropdown.LayoutStyle = ToolStripLayoutStyle.Flow;
			this.annotationsDropdown.Name = "annotationsDropdown";
			this.annotationsDropdown.OwnerItem = this.tsbAnnotations;
			resources.ApplyResources(this.annotationsDropdown, "annotationsDropdown");
			// 
			// TouchModeToolstrip
			// 
			this.Items.AddRange(new ToolStripItem[]
			{
				this.tsbToogleSidebar,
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
			this.ResumeLayout(false);
		}

		#endregion
	}
}
