/*
 * Shows the row and column group hierarchies of a tablix in two HierarchyView panes, each under a
 * header with an icon and a title, inside a main split the user can flip between side-by-side and
 * stacked. UpdateItems clears both views and the shared HierarchyItems, then lays out the row and
 * column hierarchy members of the current ViewModel's designer. Selection lives in one field and
 * is pushed to both views with its previous value. Theme colors come in through GetElements
 * setters, and ColorsChanged then reapplies the stored button color and rebuilds icons through
 * InvertIcon and a four-slot toggle image cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.GroupEditor
{
	/// <summary>
	/// Displays the <see cref="Tablix"/> report items groups.
	/// </summary>
	[LocalizedDescriptionAttribute2("Desc_GroupEditor")]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(CommonResources), "CommonResources.GroupEditor.bmp")]
	public sealed class GroupEditor : GenericGroupEditor
	{
		/// <summary>
		/// Selection shared by both views; UpdateItems clears it directly, bypassing the setter.
		/// </summary>
		private HierarchyItem _selectedItem;
		private IContainer components;
		private HierarchyView ColGroupsView;
		private SplitContainer MainSplitContainer;
		private TableLayoutPanel RowGroupTableLayoutPanel;
		private TableLayoutPanel ColGroupTableLayoutPanel;
		private SplitContainer RowGroupSplitContainer;
		private SplitContainer ColGroupSplitContainer;
		private HierarchyView RowGroupsView;
		private Label ColGroupsTitle;
		private PictureBox ColGroupsIcon;
		private PictureBox RowGroupsIcon;
		private Label RowGroupsTitle;
		private PictureBox ModeToggleButton;
		private ToolTip ModeToggleToolTip;

		internal override HierarchyItem SelectedItem
		{
			get => _selectedItem;
			set
			{
				// The old item is captured before overwriting so each view can repaint both the
				// newly selected and the previously selected item; this runs even when the value
				// is unchanged.
				var old = _selectedItem;
				_selectedItem = value;
				RaiseSelectionChanged();
				RowGroupsView.SelectionChanged(_selectedItem, old);
				ColGroupsView.SelectionChanged(_selectedItem, old);
			}
		}

		/// <summary>
		/// Inverted toggle icons by orientation and hover: 0 horizontal, 1 horizontal hovered, 2
		/// vertical, 3 vertical hovered.
		/// </summary>
		private readonly Image[] _toggleImages = new Image[4];
		/// <summary>
		/// The ActiveCaption background setter in GetElements replaces these two colors, which only
		/// reach the button on hover changes or ColorsChanged.
		/// </summary>
		private Color _modeToggleButtonBackColor = Color.WhiteSmoke;
		private Color _modeToggleButtonHoverBackColor = Color.Gainsboro;

		/// <summary>
		/// Initializes a new instance of the <see cref="GroupEditor"/> class.
		/// </summary>
		public GroupEditor()
		{
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;

			// GetElements only stores the button color in a field, so it is applied here, and
			// icons are re-inverted against the new back colors.
			ColorsChanged += () =>
			{
				Refresh();
				ModeToggleButton.BackColor = _modeToggleButtonBackColor;
				InvertImages();
				ColGroupsView.Refresh();
				RowGroupsView.Refresh();
			};
			// Both views report back to this editor; only the row view is flagged, because
			// InitializeComponent sets both flags false.
			RowGroupsView.Editor = ColGroupsView.Editor = this;
			RowGroupsView.IsRowGroups = true;
			RowGroupsIcon.Image = GroupEditorResources.RowGroup;
			ColGroupsIcon.Image = GroupEditorResources.ColGroup;

			// Panel2 of each header split hosts a view, so the view re-aligns whenever that panel
			// resizes.
			ColGroupSplitContainer.Panel2.SizeChanged += (a, b) => { ColGroupsView.Align(); };
			RowGroupSplitContainer.Panel2.SizeChanged += (a, b) => { RowGroupsView.Align(); };

			ModeToggleButton.Image = GroupEditorResources.VerticalMode;
			// The icon is reselected after the color change because cached images are inverted
			// against one specific back color.
			ModeToggleButton.MouseEnter += (_, __) =>
			{
				ModeToggleButton.BackColor = _modeToggleButtonHoverBackColor;
				SetModeToggleButtonIcon();
			};
			ModeToggleButton.MouseLeave += (_, __) =>
			{
				ModeToggleButton.BackColor = _modeToggleButtonBackColor;
				SetModeToggleButtonIcon();
			};

			ModeToggleButton.Click += (_, __) =>
			{
				// The splitter is recentred for the new orientation, e.g. an 800-pixel-wide editor
				// switched to Vertical gets a distance of 400.
				if (MainSplitContainer.Orientation == Orientation.Horizontal)
				{
					MainSplitContainer.Orientation = Orientation.Vertical;
					MainSplitContainer.SplitterDistance = MainSplitContainer.Width / 2;
					ModeToggleToolTip.SetToolTip(ModeToggleButton, GroupEditorResources.SwitchToVerticalMode);
				}
				else
				{
					MainSplitContainer.Orientation = Orientation.Horizontal;
					MainSplitContainer.SplitterDistance = MainSplitContainer.Height / 2;
					ModeToggleToolTip.SetToolTip(ModeToggleButton, GroupEditorResources.SwitchToHorizontalMode);
				}

				SetModeToggleButtonIcon();
			};

			// MainSplitContainer's orientation is never set in InitializeComponent, so it starts
			// at the SplitContainer default, Vertical.
			ModeToggleToolTip.SetToolTip(ModeToggleButton,
				MainSplitContainer != null && MainSplitContainer.Orientation == Orientation.Horizontal
					? GroupEditorResources.SwitchToHorizontalMode
					: GroupEditorResources.SwitchToVerticalMode);
		}

		/// <summary>
		/// Header height is the larger icon side plus its vertical margin: a 20x20 icon with
		/// Padding(5) gives 20 + 10 = 30.
		/// </summary>
		internal void ScaleToCurrentDpi()
		{
			var iconSize = Math.Max(RowGroupsIcon.Width, RowGroupsIcon.Height);
			var newMinSize = iconSize + RowGroupsIcon.Margin.Vertical;
			// The chained assignment sets Panel1MinSize first, so SplitterDistance is never below
			// the minimum when it is applied.
			RowGroupSplitContainer.SplitterDistance = RowGroupSplitContainer.Panel1MinSize = newMinSize;
			ColGroupSplitContainer.SplitterDistance = ColGroupSplitContainer.Panel1MinSize = newMinSize;

			// Top margin centres the title: with height 30 and a 20-pixel title it is (30 - 20) /
			// 2 = 5.
			RowGroupsTitle.Margin = ColGroupsTitle.Margin = new Padding(0, (newMinSize - RowGroupsTitle.Height) / 2, 0, 0);
			RowGroupsIcon.Size = ColGroupsIcon.Size = ModeToggleButton.Size = new Size(iconSize, iconSize);
		}

		protected override void UpdateItems()
		{
			_selectedItem = null;
			RowGroupsView.Reset();
			ColGroupsView.Reset();
			HierarchyItems.Clear();
			// Without a ViewModel, the editor stays empty after the reset.
			if (this.ViewModel == null)
				return;

			RowGroupsView.LayoutItems(ViewModel.Designer.InternalDesigner.RowHierarchy.Members.ToList<TxMemberDesigner>());
			ColGroupsView.LayoutItems(ViewModel.Designer.InternalDesigner.ColumnHierarchy.Members.ToList<TxMemberDesigner>());
			Invalidate();
		}

		/// <summary>
		/// Each entry maps a theme control and element type to a setter. Row and column headers
		/// have separate entries with the same keys; only the row header's background also stores
		/// the toggle button's normal color. ButtonHover only stores the hover color.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerable<ColorableElement> GetElements()
		{
			return new ColorableElement[]
			{
				new()
				{
					ControlType = ControlType.ActiveCaption,
					ElementType = ElementType.Background,
					ApplyColor = (a) => RowGroupSplitContainer.Panel1.BackColor =
						RowGroupsIcon.BackColor = _modeToggleButtonBackColor = a
				},
				new()
				{
					ControlType = ControlType.ActiveCaption,
					ElementType = ElementType.Text,
					ApplyColor = (a) => { RowGroupSplitContainer.Panel1.ForeColor = RowGroupsTitle.ForeColor = a; }
				},
				new()
				{
					ControlType = ControlType.ButtonHover,
					ElementType = ElementType.Background,
					ApplyColor = (a) => { _modeToggleButtonHoverBackColor = a; }
				},
				new()
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Background,
					ApplyColor = (a) => { RowGroupSplitContainer.Panel2.BackColor = RowGroupsView.BackColor = a; }
				},
				new()
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Text,
					ApplyColor = (a) => { RowGroupSplitContainer.Panel2.ForeColor = RowGroupsView.ForeColor = a; }
				},
				new()
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Border,
					ApplyColor = (a) =>
					{
						// With splitter widths of 1, this back color shows as the thin lines
						// between header and view.
						RowGroupSplitContainer.BackColor = ColGroupSplitContainer.BackColor = BackColor = a;
					}
				},
				new()
				{
					ControlType = ControlType.PanelSeparator,
					ElementType = ElementType.Background,
					ApplyColor = (a) => { MainSplitContainer.BackColor = a; }
				},
				new()
				{
					ControlType = ControlType.ActiveCaption,
					ElementType = ElementType.Background,
					ApplyColor = (a) => { ColGroupSplitContainer.Panel1.BackColor = ColGroupsIcon.BackColor = a; }
				},
				new()
				{
					ControlType = ControlType.ActiveCaption,
					ElementType = ElementType.Text,
					ApplyColor = (a) => { ColGroupSplitContainer.Panel1.ForeColor = ColGroupsTitle.ForeColor = a; }
				},
				new()
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Background,
					ApplyColor = (a) => { ColGroupSplitContainer.Panel2.BackColor = ColGroupsView.BackColor = a; }
				},
				new()
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Text,
					ApplyColor = (a) => { ColGroupSplitContainer.Panel2.ForeColor = ColGroupsView.ForeColor = a; }
				},
			};
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerable<IColorableControl> GetChildControls()
		{
			// The two views are themed as child controls in their own right.
			return new IColorableControl[] { ColGroupsView, RowGroupsView };
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Action<IColorableControl> ReApplyColors { get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Action ColorsChanged { get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

		/// <summary>
		/// Without InvertIcon, nothing is regenerated. Otherwise the header icons are rebuilt from
		/// the untouched resources, and cached toggle images are disposed and cleared so
		/// GetToggleImage rebuilds them with the current colors.
		/// </summary>
		protected override void InvertImages()
		{
			if (InvertIcon is null)
				return;
			RowGroupsIcon.Image = InvertIcon(GroupEditorResources.RowGroup, RowGroupsIcon.BackColor);
			ColGroupsIcon.Image = InvertIcon(GroupEditorResources.ColGroup, ColGroupsIcon.BackColor);
			for (int i = 0; i < _toggleImages.Length; i++)
			{
				if (_toggleImages[i] != null)
				{
					_toggleImages[i].Dispose();
					_toggleImages[i] = null;
				}
			}

			SetModeToggleButtonIcon();
		}

		private Image GetToggleImage(Orientation mode, bool hovered)
		{
			// Example: Vertical and hovered gives 2 + 1 = 3.
			var index = mode == Orientation.Horizontal ? 0 : 2;
			if (hovered)
				index++;
			// Only reached when InvertIcon is set, since SetModeToggleButtonIcon returns earlier
			// otherwise.
			_toggleImages[index] ??= InvertIcon(
				mode == Orientation.Horizontal ? GroupEditorResources.HorizontalMode : GroupEditorResources.VerticalMode,
				hovered ? _modeToggleButtonHoverBackColor : _modeToggleButtonBackColor);
			return _toggleImages[index];
		}

		private void SetModeToggleButtonIcon()
		{
			if (InvertIcon is null)
			{
				ModeToggleButton.Image = MainSplitContainer.Orientation == Orientation.Horizontal
					? GroupEditorResources.HorizontalMode
					: GroupEditorResources.VerticalMode;
				return;
			}

			// Hover is read from the cursor position rather than the triggering event, so the
			// Click handler also gets the right state.
			var hovered = ModeToggleButton.ClientRectangle.Contains(ModeToggleButton.PointToClient(Cursor.Position));
			ModeToggleButton.Image = GetToggleImage(MainSplitContainer.Orientation, hovered);
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="GroupEditor"/>
		/// and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged
		/// resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// components owns the tooltip, so disposing it releases the tooltip as well.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			if (disposing)
				ResetBinding();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout is suspended on every container until all properties are set, avoiding repeated
		/// relayouts. The row header table has three columns: icon, stretching title and the toggle
		/// button. The column header table has only icon and title. The main split holds the row
		/// pane in Panel1 and the column pane in Panel2.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.RowGroupTableLayoutPanel = new TableLayoutPanel();
			this.ColGroupTableLayoutPanel = new TableLayoutPanel();
			this.RowGroupSplitContainer = new SplitContainer();
			this.ModeToggleButton = new PictureBox();
			this.RowGroupsIcon = new PictureBox();
			this.RowGroupsTitle = new Label();
			this.RowGroupsView = new HierarchyView();
			this.ColGroupSplitContainer = new SplitContainer();
			this.ColGroupsIcon = new PictureBox();
			this.ColGroupsTitle = new Label();
			this.ColGroupsView = new HierarchyView();
			this.MainSplitContainer = new SplitContainer();
			this.ModeToggleToolTip = new ToolTip(this.components);
			this.RowGroupSplitContainer.Panel1.SuspendLayout();
			this.RowGroupSplitContainer.Panel2.SuspendLayout();
			this.RowGroupSplitContainer.SuspendLayout();
			this.RowGroupTableLayoutPanel.SuspendLayout();
			((ISupportInitialize)(this.ModeToggleButton)).BeginInit();
			((ISupportInitialize)(this.RowGroupsIcon)).BeginInit();
			this.ColGroupSplitContainer.Panel1.SuspendLayout();
			this.ColGroupSplitContainer.Panel2.SuspendLayout();
			this.ColGroupSplitContainer.SuspendLayout();
			this.ColGroupTableLayoutPanel.SuspendLayout();
			((ISupportInitialize)(this.ColGroupsIcon)).BeginInit();
			this.MainSplitContainer.Panel1.SuspendLayout();
			this.MainSplitContainer.Panel2.SuspendLayout();
			this.MainSplitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// RowGroupTableLayoutPanel
			// 
			this.RowGroupTableLayoutPanel.ColumnCount = 3;
			this.RowGroupTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.RowGroupTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.RowGroupTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.RowGroupTableLayoutPanel.Controls.Add(this.RowGroupsIcon, 0, 0);
			this.RowGroupTableLayoutPanel.Controls.Add(this.RowGroupsTitle, 1, 0);
			this.RowGroupTableLayoutPanel.Controls.Add(this.ModeToggleButton, 2, 0);
			this.RowGroupTableLayoutPanel.Dock = DockStyle.Fill;
			this.RowGroupTableLayoutPanel.Name = "RowGroupTableLayoutPanel";
			this.RowGroupTableLayoutPanel.RowCount = 1;
			this.RowGroupTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			// 
			// RowGroupSplitContainer
			// 
			this.RowGroupSplitContainer.BackColor = Color.FromArgb(210, 210, 210);
			this.RowGroupSplitContainer.Dock = DockStyle.Fill;
			this.RowGroupSplitContainer.FixedPanel = FixedPanel.Panel1;
			this.RowGroupSplitContainer.IsSplitterFixed = true;
			this.RowGroupSplitContainer.Location = new Point(0, 0);
			this.RowGroupSplitContainer.Margin = new Padding(0);
			this.RowGroupSplitContainer.Name = "RowGroupSplitContainer";
			this.RowGroupSplitContainer.Orientation = Orientation.Horizontal;
			this.RowGroupSplitContainer.MinimumSize = new Size(0, 35);
			this.RowGroupSplitContainer.Panel1.BackColor = Color.WhiteSmoke;
			this.RowGroupSplitContainer.Panel1.Controls.Add(this.RowGroupTableLayoutPanel);
			this.RowGroupSplitContainer.Panel1MinSize = 30;
			this.RowGroupSplitContainer.Panel2.AutoScroll = true;
			this.RowGroupSplitContainer.Panel2.BackColor = Color.White;
			this.RowGroupSplitContainer.Panel2.Controls.Add(this.RowGroupsView);
			this.RowGroupSplitContainer.Panel2MinSize = 1;
			this.RowGroupSplitContainer.Size = new Size(400, 400);
			this.RowGroupSplitContainer.SplitterDistance = 30;
			this.RowGroupSplitContainer.SplitterWidth = 1;
			this.RowGroupSplitContainer.TabIndex = 1;
			// 
			// ModeToggleButton
			// 
			this.ModeToggleButton.Margin = new Padding(5);
			this.ModeToggleButton.Name = "ModeToggleButton";
			this.ModeToggleButton.Size = new Size(20, 20);
			this.ModeToggleButton.TabIndex = 4;
			this.ModeToggleButton.TabStop = false;
			this.ModeToggleButton.SizeMode = PictureBoxSizeMode.StretchImage;
			// 
			// RowGroupsIcon
			// 
			this.RowGroupsIcon.Margin = new Padding(5);
			this.RowGroupsIcon.Name = "RowGroupsIcon";
			this.RowGroupsIcon.Size = new Size(20, 20);
			this.RowGroupsIcon.TabIndex = 3;
			this.RowGroupsIcon.TabStop = false;
			this.RowGroupsIcon.SizeMode = PictureBoxSizeMode.StretchImage;
			// 
			// RowGroupsTitle
			// 
			this.RowGroupsTitle.AutoEllipsis = true;
			this.RowGroupsTitle.Dock = DockStyle.Top;
			this.RowGroupsTitle.ForeColor = Color.FromArgb(30, 30, 30);
			this.RowGroupsTitle.Margin = new Padding(0, 3, 0, 0);
			this.RowGroupsTitle.Name = "RowGroupsTitle";
			this.RowGroupsTitle.TabIndex = 2;
			this.RowGroupsTitle.Text = GroupEditorResources.GroupEditor_Row_Groups;
			this.RowGroupsTitle.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// RowGroupsView
			// 
			this.RowGroupsView.BackColor = Color.White;
			this.RowGroupsView.Editor = null;
			this.RowGroupsView.IsRowGroups = false;
			this.RowGroupsView.Location = new Point(0, 0);
			this.RowGroupsView.Name = "RowGroupsView";
			this.RowGroupsView.Size = new Size(5, 5);
			this.RowGroupsView.TabIndex = 1;
			// 
			// ColGroupTableLayoutPanel
			// 
			this.ColGroupTableLayoutPanel.ColumnCount = 2;
			this.ColGroupTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.ColGroupTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.ColGroupTableLayoutPanel.Controls.Add(this.ColGroupsIcon, 0, 0);
			this.ColGroupTableLayoutPanel.Controls.Add(this.ColGroupsTitle, 1, 0);
			this.ColGroupTableLayoutPanel.Dock = DockStyle.Fill;
			this.ColGroupTableLayoutPanel.Name = "ColGroupTableLayoutPanel";
			this.ColGroupTableLayoutPanel.RowCount = 1;
			this.ColGroupTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			// 
			// ColGroupSplitContainer
			// 
			this.ColGroupSplitContainer.BackColor = Color.FromArgb(210, 210, 210);
			this.ColGroupSplitContainer.Dock = DockStyle.Fill;
			this.ColGroupSplitContainer.FixedPanel = FixedPanel.Panel1;
			this.ColGroupSplitContainer.IsSplitterFixed = true;
			this.ColGroupSplitContainer.Location = new Point(0, 0);
			this.ColGroupSplitContainer.Margin = new Padding(0);
			this.ColGroupSplitContainer.Name = "ColGroupSplitContainer";
			this.ColGroupSplitContainer.Orientation = Orientation.Horizontal;
			this.ColGroupSplitContainer.MinimumSize = new Size(0, 35);
			this.ColGroupSplitContainer.Panel1.BackColor = Color.WhiteSmoke;
			this.ColGroupSplitContainer.Panel1.Controls.Add(this.ColGroupTableLayoutPanel);
			this.ColGroupSplitContainer.Panel1MinSize = 30;
			this.ColGroupSplitContainer.Panel2.AutoScroll = true;
			this.ColGroupSplitContainer.Panel2.BackColor = Color.White;
			this.ColGroupSplitContainer.Panel2.Controls.Add(this.ColGroupsView);
			this.ColGroupSplitContainer.Panel2MinSize = 1;
			this.ColGroupSplitContainer.Size = new Size(399, 400);
			this.ColGroupSplitContainer.SplitterDistance = 30;
			this.ColGroupSplitContainer.SplitterWidth = 1;
			this.ColGroupSplitContainer.TabIndex = 0;
			// 
			// ColGroupsIcon
			// 
			this.ColGroupsIcon.Margin = new Padding(5);
			this.ColGroupsIcon.Name = "ColGroupsIcon";
			this.ColGroupsIcon.Size = new Size(20, 20);
			this.ColGroupsIcon.TabIndex = 1;
			this.ColGroupsIcon.TabStop = false;
			this.ColGroupsIcon.SizeMode = PictureBoxSizeMode.StretchImage;
			// 
			// ColGroupsTitle
			// 
			this.ColGroupsTitle.AutoEllipsis = true;
			this.ColGroupsTitle.Dock = DockStyle.Top;
			this.ColGroupsTitle.ForeColor = Color.FromArgb(30, 30, 30);
			this.ColGroupsTitle.Margin = new Padding(0, 3, 0, 0);
			this.ColGroupsTitle.Name = "ColGroupsTitle";
			this.ColGroupsTitle.TabIndex = 0;
			this.ColGroupsTitle.Text = GroupEditorResources.GroupEditor_Column_Groups;
			this.ColGroupsTitle.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// ColGroupsView
			// 
			this.ColGroupsView.BackColor = Color.White;
			this.ColGroupsView.Editor = null;
			this.ColGroupsView.IsRowGroups = false;
			this.ColGroupsView.Location = new Point(0, 0);
			this.ColGroupsView.Name = "ColGroupsView";
			this.ColGroupsView.Size = new Size(5, 5);
			this.ColGroupsView.TabIndex = 0;
			// 
			// MainSplitContainer
			// 
			this.MainSplitContainer.BackColor = Color.Gainsboro;
			this.MainSplitContainer.Dock = DockStyle.Fill;
			this.MainSplitContainer.Location = new Point(0, 0);
			this.MainSplitContainer.Name = "MainSplitContainer";
			this.MainSplitContainer.Panel1.Controls.Add(this.RowGroupSplitContainer);
			this.MainSplitContainer.Panel1MinSize = 0;
			this.MainSplitContainer.Panel2.Controls.Add(this.ColGroupSplitContainer);
			this.MainSplitContainer.Panel2MinSize = 0;
			this.MainSplitContainer.Size = new Size(800, 400);
			this.MainSplitContainer.SplitterDistance = 400;
			this.MainSplitContainer.SplitterWidth = 1;
			this.MainSplitContainer.TabIndex = 1;
			// 
			// GroupEditor
			// 
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.Controls.Add(this.MainSplitContainer);
			this.Name = "GroupEditor";
			this.Size = new Size(800, 400);
			this.RowGroupSplitContainer.Panel1.ResumeLayout(false);
			this.RowGroupSplitContainer.Panel2.ResumeLayout(false);
			this.RowGroupSplitContainer.ResumeLayout(false);
			this.RowGroupTableLayoutPanel.ResumeLayout(false);
			((ISupportInitialize)(this.ModeToggleButton)).EndInit();
			((ISupportInitialize)(this.RowGroupsIcon)).EndInit();
			this.ColGroupSplitContainer.Panel1.ResumeLayout(false);
			this.ColGroupSplitContainer.Panel2.ResumeLayout(false);
			this.ColGroupSplitContainer.ResumeLayout(false);
			this.ColGroupTableLayoutPanel.ResumeLayout(false);
			((ISupportInitialize)(this.ColGroupsIcon)).EndInit();
			this.MainSplitContainer.Panel1.ResumeLayout(false);
			this.MainSplitContainer.Panel2.ResumeLayout(false);
			this.MainSplitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
