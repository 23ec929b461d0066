/*
 * Shows the row and column group hierarchies of the designer held by ViewModel in two
 * FlatGroupsView panes. The panes sit in a split container that a toolbar button switches between
 * stacked and side by side. UpdateItems clears both panes and lays them out again from the
 * designer's member lists. The SelectedItem setter stores the selection and forwards the new and
 * previous items to both panes. Theme colors arrive through GetElements, and the ColorsChanged
 * handler repaints the editor and re-inverts its icons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.GroupEditor
{
	/// <summary>
	/// The flat group editor.
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FlatGroupEditor : GenericGroupEditor
	{
		/// <summary>
		/// Selection shared by both panes. UpdateItems clears it directly, so a reload raises no
		/// selection event.
		/// </summary>
		private VisualItem _selectedItem;
		private IContainer components;
		private FlatGroupsView ColGroupsView;
		private Panel toolPanel;
		private SplitContainer MainSplitContainer;
		private SplitContainer RowGroupSplitContainer;
		private SplitContainer ColGroupSplitContainer;
		private FlatGroupsView RowGroupsView;
		private Label ColGroupsTitle;
		private PictureBox ColGroupsIcon;
		private PictureBox RowGroupsIcon;
		private Label RowGroupsTitle;
		private HoverButton modeToggleButton;
		private ToolTip toolTip;

		/// <summary>
		/// Used by OnPaint to draw on the editor's own window instead of through the Graphics of
		/// the Paint event.
		/// </summary>
		[DllImport("User32.dll", EntryPoint = "GetDCEx")]
		internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, int flags);

		[DllImport("User32.dll", EntryPoint = "ReleaseDC")]
		private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		/// <summary>
		/// Runs before the first instance is built, so the resource injection comes before every
		/// FlatGroupEditorResources read in the constructor.
		/// </summary>
		static FlatGroupEditor()
		{
			EmbeddedResourceManager.InjectTo(typeof(GrapeCity.ActiveReports.Design.Resources.FlatGroupEditorResources));
		}

		/// <summary>
		/// Hooked to toolPanel's Paint. It draws a one-pixel light grey line at the toggle button's
		/// Bottom, from 4 px inside toolPanel's left edge to 2 px inside its right edge.
		/// </summary>
		private void OnPaint(object sender, PaintEventArgs e)
		{
			var color = Color.FromArgb(224, 224, 224);

			const DeviceContextValues flags = DeviceContextValues.Cache | DeviceContextValues.Window | DeviceContextValues.Clipsiblings;
			// The Cache flag hands out a shared device context, so it must be returned with
			// ReleaseDC.
			IntPtr hdc = GetDCEx(this.Handle, IntPtr.Zero, (int)flags);

			// The finally block releases the device context even if creating the Graphics or
			// drawing throws.
			try
			{
			using (var g = Graphics.FromHdc(hdc))
			{
				using (var pen = new Pen(color, 1))
				{
					g.DrawLine(pen, new Point(toolPanel.Left + 4, modeToggleButton.Bottom), new Point(toolPanel.Right - 2, modeToggleButton.Bottom));
				}
			}
			}
			finally
			{
				ReleaseDC(this.Handle, hdc);
			}
		}

		/// <summary>
		/// Initializes a new <see cref="FlatGroupEditor"/> instance.
		/// </summary>
		public FlatGroupEditor()
			: base()
		{
			InitializeComponent();
			MainSplitContainer.Dock = DockStyle.Fill;
			// Repaints the editor, re-inverts the icons and refreshes both panes, so a theme
			// change reaches every part. InvertImages does nothing while InvertIcon is null.
			ColorsChanged += () =>
			{
				Refresh();
				InvertImages();
				ColGroupsView.Refresh();
				RowGroupsView.Refresh();
			};

			toolPanel.Paint += OnPaint;
			MainSplitContainer.Orientation = Orientation.Horizontal;
			// Height is read after InitializeComponent has applied the resource size. A 400 px
			// tall container, for example, gets its splitter at 200.
			MainSplitContainer.SplitterDistance = MainSplitContainer.Height / 2;
			SetModeToggleButtonIcon();

			// Splitter distances loaded from resources are rescaled for DPI only when the
			// runtime's major version is below 6. On later runtimes they are used as loaded.
			if (Environment.Version.Major < 6)
			{
				RowGroupSplitContainer.SplitterDistance = RowGroupSplitContainer.SplitterDistance.ScaleToCurrentDpiY();
			}
			// Both panes refer back to this editor. Only the row pane is flagged, which overrides
			// the false value set in InitializeComponent.
			RowGroupsView.Editor = ColGroupsView.Editor = this;
			RowGroupsView.IsRowGroups = true;

			// The icon box and its image are both scaled from the bitmap's native size, so they
			// stay the same size at any DPI.
			RowGroupsIcon.Size = FlatGroupEditorResources.RowGroup.Size.ScaleToCurrentDpi();
			RowGroupsIcon.Image = FlatGroupEditorResources.RowGroup.ScaleToCurrentDpi(FlatGroupEditorResources.RowGroup.Size);
			RowGroupsTitle.TextAlign = ContentAlignment.MiddleLeft;
			RowGroupsTitle.Width = RowGroupsTitle.Size.Width.ScaleToCurrentDpiX();

			if (Environment.Version.Major < 6)
			{
				ColGroupSplitContainer.SplitterDistance = ColGroupSplitContainer.SplitterDistance.ScaleToCurrentDpiY();
			}
			ColGroupsIcon.Size = FlatGroupEditorResources.ColGroup.Size.ScaleToCurrentDpi();
			ColGroupsIcon.Image = FlatGroupEditorResources.ColGroup.ScaleToCurrentDpi(FlatGroupEditorResources.ColGroup.Size);
			// Only the column title gets its text here. The row title keeps the text loaded by
			// ApplyResources.
			ColGroupsTitle.Text = FlatGroupEditorResources.ColumnGroups;
			ColGroupsTitle.Width = ColGroupsTitle.Size.Width.ScaleToCurrentDpiX();

			// Each pane re-aligns its items whenever its content panel resizes, which includes the
			// size changes caused by the orientation toggle.
			ColGroupSplitContainer.Panel2.SizeChanged += (s, e) =>
			{
				ColGroupsView.Align();
			};

			RowGroupSplitContainer.Panel2.SizeChanged += (s, e) =>
			{
				RowGroupsView.Align();
			};

			modeToggleButton.Click += (s, e) =>
			{
				// Each click flips the orientation and splits the new axis in half. A 600 px wide
				// editor switched to vertical gets its splitter at 300. The icon and tooltip are
				// then updated to match.
				if (MainSplitContainer.Orientation == Orientation.Vertical)
				{
					MainSplitContainer.Orientation = Orientation.Horizontal;
					MainSplitContainer.SplitterDistance = MainSplitContainer.Height / 2;
				}
				else
				{
					MainSplitContainer.Orientation = Orientation.Vertical;
					MainSplitContainer.SplitterDistance = MainSplitContainer.Width / 2;
				}
				SetModeToggleButtonIcon();
			};
		}

		/// <inheritdoc/>
		protected override void UpdateItems()
		{
			// Both panes and HierarchyItems are cleared before the null check, so a null ViewModel
			// leaves the editor empty rather than stale.
			_selectedItem = null;

			RowGroupsView.Reset();
			ColGroupsView.Reset();
			HierarchyItems.Clear();

			if (ViewModel == null)
			{
				return;
			}

			var updatedDesigner = ViewModel.Designer.InternalDesigner;
			RowGroupsView.LayoutItems(updatedDesigner.RowHierarchy.Members.ToList<TxMemberDesigner>());
			ColGroupsView.LayoutItems(updatedDesigner.ColumnHierarchy.Members.ToList<TxMemberDesigner>());

			// Invalidate repaints the editor after both panes have been rebuilt.
			Invalidate();
		}

		internal override VisualItem SelectedItem
		{
			get
			{
				return _selectedItem;
			}

			set
			{
				// The previous item is kept so each pane can clear its old highlight. The event is
				// raised even when the same item is set again, and it is raised before the panes
				// are told.
				VisualItem prev = _selectedItem;
				_selectedItem = value;
				RaiseSelectionChanged();
				RowGroupsView.SelectionChanged(_selectedItem, prev);
				ColGroupsView.SelectionChanged(_selectedItem, prev);
			}
		}

		private void SetModeToggleButtonIcon()
		{
			// Without an InvertIcon function the DPI-scaled bitmap is used. With one, the raw
			// bitmap is inverted against the button's current back color.
			if (InvertIcon == null)
			{
				modeToggleButton.Image = MainSplitContainer.Orientation == Orientation.Horizontal ? FlatGroupEditorResources.HorizontalMode.ScaleToCurrentDpi(FlatGroupEditorResources.HorizontalMode.Size) : FlatGroupEditorResources.VerticalMode.ScaleToCurrentDpi(FlatGroupEditorResources.VerticalMode.Size);
			}
			else
			{
				modeToggleButton.Image = MainSplitContainer.Orientation == Orientation.Horizontal ? InvertIcon(FlatGroupEditorResources.HorizontalMode, modeToggleButton.BackColor) : InvertIcon(FlatGroupEditorResources.VerticalMode, modeToggleButton.BackColor);
			}
			// The tooltip follows the same orientation test as the image, so the two always
			// describe the same mode.
			toolTip.SetToolTip(modeToggleButton, MainSplitContainer != null && MainSplitContainer.Orientation == Orientation.Horizontal ? FlatGroupEditorResources.HorizontalModeTooltip : FlatGroupEditorResources.VerticalModeTooltip);
		}
		#region IColorableControl members
		/// <inheritdoc/>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Action<IColorableControl> ReApplyColors { get; set; }

		/// <inheritdoc/>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Action ColorsChanged { get; set; }

		/// <inheritdoc/>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

		/// <inheritdoc/>
		protected override void InvertImages()
		{
			// While InvertIcon is null, the DPI-scaled images set in the constructor remain.
			if (InvertIcon == null)
				return;

			RowGroupsIcon.Image = InvertIcon(FlatGroupEditorResources.RowGroup, RowGroupsIcon.BackColor);
			ColGroupsIcon.Image = InvertIcon(FlatGroupEditorResources.ColGroup, ColGroupsIcon.BackColor);
			SetModeToggleButtonIcon();
		}

		/// <inheritdoc/>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerable<IColorableControl> GetChildControls()
		{
			// Returning both panes lets theming reach their own elements as well as this editor's.
			return new IColorableControl[] { ColGroupsView, RowGroupsView };
		}

		/// <inheritdoc/>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerable<ColorableElement> GetElements()
		{
			// Ten elements, one per color target. ActiveCaption colors the title strips (Panel1)
			// with their icon or title. Panel colors the content panes and their views, and its
			// Border entry colors the editor and both inner split containers. PanelSeparator
			// colors the tool panel and the main split container.
			return new[]
			{
				new ColorableElement
				{
					ControlType = ControlType.ActiveCaption,
					ElementType = ElementType.Background,
					ApplyColor = (a) => RowGroupSplitContainer.Panel1.BackColor = RowGroupsIcon.BackColor = a
				},
				new ColorableElement
				{
					ControlType = ControlType.ActiveCaption,
					ElementType = ElementType.Text,
					ApplyColor = (a) => RowGroupSplitContainer.Panel1.ForeColor = RowGroupsTitle.ForeColor = a
				},
				new ColorableElement
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Background,
					ApplyColor = (a) => RowGroupSplitContainer.Panel2.BackColor = RowGroupsView.BackColor = a
				},
				new ColorableElement
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Text,
					ApplyColor = (a) => RowGroupSplitContainer.Panel2.ForeColor = RowGroupsView.ForeColor = a
				},
				new ColorableElement
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Border,
					ApplyColor = (a) => ColGroupSplitContainer.BackColor = BackColor = RowGroupSplitContainer.BackColor = a
				},
				new ColorableElement
				{
					ControlType = ControlType.PanelSeparator,
					ElementType = ElementType.Background,
					ApplyColor = (a) => toolPanel.BackColor = MainSplitContainer.BackColor = a
				},
				new ColorableElement
				{
					ControlType = ControlType.ActiveCaption,
					ElementType = ElementType.Background,
					ApplyColor = (a) => ColGroupSplitContainer.Panel1.BackColor = ColGroupsIcon.BackColor = a
				},
				new ColorableElement
				{
					ControlType = ControlType.ActiveCaption,
					ElementType = ElementType.Text,
					ApplyColor = (a) => ColGroupSplitContainer.Panel1.ForeColor = ColGroupsTitle.ForeColor = a
				},
				new ColorableElement
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Background,
					ApplyColor = (a) => ColGroupSplitContainer.Panel2.BackColor = ColGroupsView.BackColor = a
				},
				new ColorableElement
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Text,
					ApplyColor = (a) => ColGroupSplitContainer.Panel2.ForeColor = ColGroupsView.ForeColor = a
				}
			};
		}
		#endregion

		/// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
			// components owns the tooltip, so it is disposed here. ResetBinding runs only for
			// explicit disposal, before the base class releases its own state.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			if (disposing)
			{
				ResetBinding();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the control tree: the tool panel and MainSplitContainer, with row groups in its
		/// first panel and column groups in its second. The hard-coded colors here are defaults
		/// that the ApplyColor actions from GetElements overwrite when they are invoked.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(FlatGroupEditor));
			toolPanel = new Panel();
			modeToggleButton = new HoverButton();
			RowGroupSplitContainer = new SplitContainer();
			RowGroupsIcon = new PictureBox();
			RowGroupsTitle = new Label();
			RowGroupsView = new FlatGroupsView();
			ColGroupSplitContainer = new SplitContainer();
			ColGroupsIcon = new PictureBox();
			ColGroupsTitle = new Label();
			ColGroupsView = new FlatGroupsView();
			MainSplitContainer = new SplitContainer();
			toolTip = new ToolTip(components);
			toolPanel.SuspendLayout();
			((ISupportInitialize)RowGroupSplitContainer).BeginInit();
			RowGroupSplitContainer.Panel1.SuspendLayout();
			RowGroupSplitContainer.Panel2.SuspendLayout();
			RowGroupSplitContainer.SuspendLayout();
			((ISupportInitialize)RowGroupsIcon).BeginInit();
			((ISupportInitialize)ColGroupSplitContainer).BeginInit();
			ColGroupSplitContainer.Panel1.SuspendLayout();
			ColGroupSplitContainer.Panel2.SuspendLayout();
			ColGroupSplitContainer.SuspendLayout();
			((ISupportInitialize)ColGroupsIcon).BeginInit();
			((ISupportInitialize)MainSplitContainer).BeginInit();
			MainSplitContainer.Panel1.SuspendLayout();
			MainSplitContainer.Panel2.SuspendLayout();
			MainSplitContainer.SuspendLayout();
			SuspendLayout();
			// 
			// toolPanel
			// 
			toolPanel.BackColor = Color.FromArgb(241, 241, 241);
			toolPanel.Controls.Add(modeToggleButton);
			resources.ApplyResources(toolPanel, "toolPanel");
			toolPanel.Name = "toolPanel";
			// 
			// modeToggleButton
			// 
			modeToggleButton.Active = false;
			modeToggleButton.ActiveColor = Color.Empty;
			modeToggleButton.ActiveFontColor = Color.Empty;
			resources.ApplyResources(modeToggleButton, "modeToggleButton");
			modeToggleButton.HoverColor = Color.Empty;
			modeToggleButton.HoverFontColor = Color.Empty;
			modeToggleButton.IsTextShown = true;
			modeToggleButton.Name = "modeToggleButton";
			modeToggleButton.NonActiveColor = Color.Empty;
			modeToggleButton.NonActiveFontColor = Color.Empty;
			modeToggleButton.TabStop = false;
			// 
			// RowGroupSplitContainer
			// 
			RowGroupSplitContainer.BackColor = Color.FromArgb(241, 241, 241);
			resources.ApplyResources(RowGroupSplitContainer, "RowGroupSplitContainer");
			RowGroupSplitContainer.FixedPanel = FixedPanel.Panel1;
			RowGroupSplitContainer.Name = "RowGroupSplitContainer";
			RowGroupSplitContainer.Panel1.BackColor = Color.FromArgb(224, 224, 224);
			RowGroupSplitContainer.Panel1.Controls.Add(RowGroupsIcon);
			RowGroupSplitContainer.Panel1.Controls.Add(RowGroupsTitle);
			resources.ApplyResources(RowGroupSplitContainer.Panel2, "RowGroupSplitContainer.Panel2");
			RowGroupSplitContainer.Panel2.BackColor = Color.FromArgb(241, 241, 241);
			RowGroupSplitContainer.Panel2.Controls.Add(RowGroupsView);
			// 
			// RowGroupsIcon
			// 
			resources.ApplyResources(RowGroupsIcon, "RowGroupsIcon");
			RowGroupsIcon.Name = "RowGroupsIcon";
			RowGroupsIcon.TabStop = false;
			// 
			// RowGroupsTitle
			// 
			resources.ApplyResources(RowGroupsTitle, "RowGroupsTitle");
			RowGroupsTitle.ForeColor = Color.Black;
			RowGroupsTitle.Name = "RowGroupsTitle";
			RowGroupsTitle.UseCompatibleTextRendering = true;
			// 
			// RowGroupsView
			// 
			RowGroupsView.BackColor = Color.FromArgb(241, 241, 241);
			RowGroupsView.Editor = null;
			resources.ApplyResources(RowGroupsView, "RowGroupsView");
			RowGroupsView.IsRowGroups = false;
			RowGroupsView.Name = "RowGroupsView";
			RowGroupsView.ReApplyColors = null;
			// 
			// ColGroupSplitContainer
			// 
			ColGroupSplitContainer.BackColor = Color.FromArgb(241, 241, 241);
			resources.ApplyResources(ColGroupSplitContainer, "ColGroupSplitContainer");
			ColGroupSplitContainer.FixedPanel = FixedPanel.Panel1;
			ColGroupSplitContainer.Name = "ColGroupSplitContainer";
			ColGroupSplitContainer.Panel1.BackColor = Color.FromArgb(224, 224, 224);
			ColGroupSplitContainer.Panel1.Controls.Add(ColGroupsTitle);
			ColGroupSplitContainer.Panel1.Controls.Add(ColGroupsIcon);
			resources.ApplyResources(ColGroupSplitContainer.Panel2, "ColGroupSplitContainer.Panel2");
			ColGroupSplitContainer.Panel2.BackColor = Color.FromArgb(241, 241, 241);
			ColGroupSplitContainer.Panel2.Controls.Add(ColGroupsView);
			// 
			// ColGroupsIcon
			// 
			resources.ApplyResources(ColGroupsIcon, "ColGroupsIcon");
			ColGroupsIcon.Name = "ColGroupsIcon";
			ColGroupsIcon.TabStop = false;
			// 
			// ColGroupsTitle
			// 
			resources.ApplyResources(ColGroupsTitle, "ColGroupsTitle");
			ColGroupsTitle.ForeColor = Color.Black;
			ColGroupsTitle.Name = "ColGroupsTitle";
			ColGroupsTitle.UseCompatibleTextRendering = true;
			// 
			// ColGroupsView
			// 
			ColGroupsView.BackColor = Color.FromArgb(241, 241, 241);
			ColGroupsView.Editor = null;
			resources.ApplyResources(ColGroupsView, "ColGroupsView");
			ColGroupsView.IsRowGroups = false;
			ColGroupsView.Name = "ColGroupsView";
			ColGroupsView.ReApplyColors = null;
			// 
			// MainSplitContainer
			// 
			resources.ApplyResources(MainSplitContainer, "MainSplitContainer");
			MainSplitContainer.BackColor = Color.FromArgb(241, 241, 241);
			MainSplitContainer.Name = "MainSplitContainer";
			MainSplitContainer.Panel1.BackColor = Color.FromArgb(241, 241, 241);
			MainSplitContainer.Panel1.Controls.Add(RowGroupSplitContainer);
			MainSplitContainer.Panel2.Controls.Add(ColGroupSplitContainer);
			// 
			// FlatGroupEditor
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			BackColor = Color.FromArgb(241, 241, 241);
			Controls.Add(MainSplitContainer);
			Controls.Add(toolPanel);
			Name = "FlatGroupEditor";
			toolPanel.ResumeLayout(false);
			RowGroupSplitContainer.Panel1.ResumeLayout(false);
			RowGroupSplitContainer.Panel2.ResumeLayout(false);
			((ISupportInitialize)RowGroupSplitContainer).EndInit();
			RowGroupSplitContainer.ResumeLayout(false);
			((ISupportInitialize)RowGroupsIcon).EndInit();
			ColGroupSplitContainer.Panel1.ResumeLayout(false);
			ColGroupSplitContainer.Panel2.ResumeLayout(false);
			((ISupportInitialize)ColGroupSplitContainer).EndInit();
			ColGroupSplitContainer.ResumeLayout(false);
			((ISupportInitialize)ColGroupsIcon).EndInit();
			MainSplitContainer.Panel1.ResumeLayout(false);
			MainSplitContainer.Panel2.ResumeLayout(false);
			((ISupportInitialize)MainSplitContainer).EndInit();
			MainSplitContainer.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
