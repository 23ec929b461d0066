/*
 * A WinForms control that shows a report's row and column group hierarchies in two HierarchyView
 * panes, each under a header strip, inside one main split container. UpdateItems refills both
 * views from the view model's row and column hierarchies. The SelectedItem setter sends each
 * selection change to both views. A header button flips the main split between side-by-side and
 * stacked panes. Theme colours arrive through GetElements and ColorsChanged, and icons are
 * re-tinted to match them, with the four toggle-button images cached until colours change again.
 */
namespace GrapeCity.ActiveReports.Design.GroupEditor
{
	using GrapeCity.ActiveReports.Design.Win.Internal;

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;

	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Tools;
	using GrapeCity.ActiveReports.Viewer.Win;
	using GrapeCity.ActiveReports.Viewer.Win.Theming;

	using Color = System.Drawing.Color;
	using Padding = System.Windows.Forms.Padding;

	/// <summary>
	/// The GroupEditor.GroupEditor displays report data grouping hierarchies and allows to edit groups.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(CommonResources), "CommonResources.GroupEditor.bmp")]
	[ResourceDescription("Desc_GroupEditor")]
	public sealed class GroupEditor : GenericGroupEditor
	{
		#region Properties
		internal override HierarchyItem SelectedItem
		{
			get
			{
				return _selectedItem;
			}

			// Keeps the old item so each view can clear its old highlight and draw the new one.
			// The SelectionChanged event is raised before either view is updated.
			set
			{
				var prev = _selectedItem;

				_selectedItem = value;

				RaiseSelectionChanged();
				RowGroupsView.SelectionChanged(_selectedItem, prev);
				ColGroupsView.SelectionChanged(_selectedItem, prev);
			}
		}
		#endregion

		#region Fields
		static GroupEditor()
		{
			// This runs before any instance is built, so the GroupEditorResources strings that
			// InitializeComponent reads for the pane titles can be resolved.
			EmbeddedResourceManager.InjectTo(new[] { typeof(CommonResources), typeof(GroupEditorResources) });
		}

		private HierarchyItem _selectedItem;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Holds the last window handle icons were loaded for, so OnHandleCreated does not reload
		/// them when called again for the same handle.
		/// </summary>
		private IntPtr _lastHandle = IntPtr.Zero;

		/// <summary>
		/// Caches the tinted toggle icons by orientation and hover state. The index layout is
		/// described above GetToggleImage.
		/// </summary>
		private readonly Image[] _toggleImages = new Image[4];

		/// <summary>
		/// Both toggle colours start at these defaults and are replaced by the theme through
		/// GetElements.
		/// </summary>
		private Color _modeToggleButtonBackColor = Color.WhiteSmoke;

		private Color _modeToggleButtonHoverBackColor = Color.Gainsboro;

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.RowGroupTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.ColGroupTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.RowGroupSplitContainer = new System.Windows.Forms.SplitContainer();
			this.ModeToggleButton = new System.Windows.Forms.PictureBox();
			this.RowGroupsIcon = new System.Windows.Forms.PictureBox();
			this.RowGroupsTitle = new System.Windows.Forms.Label();
			this.RowGroupsView = new GrapeCity.ActiveReports.Design.Win.Internal.HierarchyView();
			this.ColGroupSplitContainer = new System.Windows.Forms.SplitContainer();
			this.ColGroupsIcon = new System.Windows.Forms.PictureBox();
			this.ColGroupsTitle = new System.Windows.Forms.Label();
			this.ColGroupsView = new GrapeCity.ActiveReports.Design.Win.Internal.HierarchyView();
			this.MainSplitContainer = new System.Windows.Forms.SplitContainer();
			this.ModeToggleToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.RowGroupSplitContainer.Panel1.SuspendLayout();
			this.RowGroupSplitContainer.Panel2.SuspendLayout();
			this.RowGroupSplitContainer.SuspendLayout();
			this.RowGroupTableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ModeToggleButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.RowGroupsIcon)).BeginInit();
			this.ColGroupSplitContainer.Panel1.SuspendLayout();
			this.ColGroupSplitContainer.Panel2.SuspendLayout();
			this.ColGroupSplitContainer.SuspendLayout();
			this.ColGroupTableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ColGroupsIcon)).BeginInit();
			this.MainSplitContainer.Panel1.SuspendLayout();
			this.MainSplitContainer.Panel2.SuspendLayout();
			this.MainSplitContainer.SuspendLayout();
			this.SuspendLayout();
			//
			// RowGroupTableLayoutPanel
			//
			this.RowGroupTableLayoutPanel.ColumnCount = 3;
			this.RowGroupTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.RowGroupTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.RowGroupTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.RowGroupTableLayoutPanel.Controls.Add(this.RowGroupsIcon, 0, 0);
			this.RowGroupTableLayoutPanel.Controls.Add(this.RowGroupsTitle, 1, 0);
			this.RowGroupTableLayoutPanel.Controls.Add(this.ModeToggleButton, 2, 0);
			this.RowGroupTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.RowGroupTableLayoutPanel.Name = "RowGroupTableLayoutPanel";
			this.RowGroupTableLayoutPanel.RowCount = 1;
			this.RowGroupTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			//
			// RowGroupSplitContainer
			//
			this.RowGroupSplitContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(210)))), ((int)(((byte)(210)))), ((int)(((byte)(210)))));
			this.RowGroupSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.RowGroupSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.RowGroupSplitContainer.IsSplitterFixed = true;
			this.RowGroupSplitContainer.Location = new System.Drawing.Point(0, 0);
			this.RowGroupSplitContainer.Margin = new System.Windows.Forms.Padding(0);
			this.RowGroupSplitContainer.Name = "RowGroupSplitContainer";
			this.RowGroupSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.RowGroupSplitContainer.MinimumSize = new System.Drawing.Size(0, 35);
			this.RowGroupSplitContainer.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.RowGroupSplitContainer.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.RowGroupSplitContainer.Panel1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.RowGroupSplitContainer.Panel1.Controls.Add(this.RowGroupTableLayoutPanel);
			this.RowGroupSplitContainer.Panel1MinSize = 30;
			this.RowGroupSplitContainer.Panel2.AutoScroll = true;
			this.RowGroupSplitContainer.Panel2.BackColor = System.Drawing.Color.White;
			this.RowGroupSplitContainer.Panel2.Controls.Add(this.RowGroupsView);
			this.RowGroupSplitContainer.Panel2MinSize = 1;
			this.RowGroupSplitContainer.Size = new System.Drawing.Size(400, 400);
			this.RowGroupSplitContainer.SplitterDistance = 30;
			this.RowGroupSplitContainer.SplitterWidth = 1;
			this.RowGroupSplitContainer.TabIndex = 1;
			//
			// ModeToggleButton
			//
			this.ModeToggleButton.Margin = new System.Windows.Forms.Padding(7);
			this.ModeToggleButton.Name = "ModeToggleButton";
			this.ModeToggleButton.Size = new System.Drawing.Size(16, 16);
			this.ModeToggleButton.TabIndex = 4;
			this.ModeToggleButton.TabStop = false;
			this.ModeToggleButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			//
			// RowGroupsIcon
			//
			this.RowGroupsIcon.Margin = new System.Windows.Forms.Padding(7);
			this.RowGroupsIcon.Name = "RowGroupsIcon";
			this.RowGroupsIcon.Size = new System.Drawing.Size(16, 16);
			this.RowGroupsIcon.TabIndex = 3;
			this.RowGroupsIcon.TabStop = false;
			this.RowGroupsIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			//
			// RowGroupsTitle
			//
			this.RowGroupsTitle.AutoEllipsis = true;
			this.RowGroupsTitle.Dock = DockStyle.Top;
			this.RowGroupsTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
			this.RowGroupsTitle.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.RowGroupsTitle.Name = "RowGroupsTitle";
			this.RowGroupsTitle.TabIndex = 2;
			this.RowGroupsTitle.Text = GroupEditorResources.GroupEditor_Row_Groups;
			this.RowGroupsTitle.TextAlign = ContentAlignment.MiddleLeft;
			//
			// RowGroupsView
			//
			this.RowGroupsView.BackColor = System.Drawing.Color.White;
			this.RowGroupsView.Editor = null;
			this.RowGroupsView.IsRowGroups = false;
			this.RowGroupsView.Location = new System.Drawing.Point(0, 0);
			this.RowGroupsView.Name = "RowGroupsView";
			this.RowGroupsView.Size = new System.Drawing.Size(5, 5);
			this.RowGroupsView.TabIndex = 1;
			//
			// ColGroupTableLayoutPanel
			//
			this.ColGroupTableLayoutPanel.ColumnCount = 2;
			this.ColGroupTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.ColGroupTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.ColGroupTableLayoutPanel.Controls.Add(this.ColGroupsIcon, 0, 0);
			this.ColGroupTableLayoutPanel.Controls.Add(this.ColGroupsTitle, 2, 0);
			this.ColGroupTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ColGroupTableLayoutPanel.Name = "ColGroupTableLayoutPanel";
			this.ColGroupTableLayoutPanel.RowCount = 1;
			this.ColGroupTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			//
			// ColGroupSplitContainer
			//
			this.ColGroupSplitContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(210)))), ((int)(((byte)(210)))), ((int)(((byte)(210)))));
			this.ColGroupSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ColGroupSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.ColGroupSplitContainer.IsSplitterFixed = true;
			this.ColGroupSplitContainer.Location = new System.Drawing.Point(0, 0);
			this.ColGroupSplitContainer.Margin = new System.Windows.Forms.Padding(0);
			this.ColGroupSplitContainer.Name = "ColGroupSplitContainer";
			this.ColGroupSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.ColGroupSplitContainer.MinimumSize = new System.Drawing.Size(0, 35);
			this.ColGroupSplitContainer.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ColGroupSplitContainer.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.ColGroupSplitContainer.Panel1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ColGroupSplitContainer.Panel1.Controls.Add(this.ColGroupTableLayoutPanel);
			this.ColGroupSplitContainer.Panel1MinSize = 30;
			this.ColGroupSplitContainer.Panel2.AutoScroll = true;
			this.ColGroupSplitContainer.Panel2.BackColor = System.Drawing.Color.White;
			this.ColGroupSplitContainer.Panel2.Controls.Add(this.ColGroupsView);
			this.ColGroupSplitContainer.Panel2MinSize = 1;
			this.ColGroupSplitContainer.Size = new System.Drawing.Size(399, 400);
			this.ColGroupSplitContainer.SplitterDistance = 30;
			this.ColGroupSplitContainer.SplitterWidth = 1;
			this.ColGroupSplitContainer.TabIndex = 0;
			//
			// ColGroupsIcon
			//
			this.ColGroupsIcon.Margin = new System.Windows.Forms.Padding(7);
			this.ColGroupsIcon.Name = "ColGroupsIcon";
			this.ColGroupsIcon.Size = new System.Drawing.Size(16, 16);
			this.ColGroupsIcon.TabIndex = 1;
			this.ColGroupsIcon.TabStop = false;
			this.ColGroupsIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			//
			// ColGroupsTitle
			//
			this.ColGroupsTitle.AutoEllipsis = true;
			this.ColGroupsTitle.Dock = DockStyle.Top;
			this.ColGroupsTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(30)))));
			this.ColGroupsTitle.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
			this.ColGroupsTitle.Name = "ColGroupsTitle";
			this.ColGroupsTitle.TabIndex = 0;
			this.ColGroupsTitle.Text = GroupEditorResources.GroupEditor_Column_Groups;
			this.ColGroupsTitle.TextAlign = ContentAlignment.MiddleLeft;
			//
			// ColGroupsView
			//
			this.ColGroupsView.BackColor = System.Drawing.Color.White;
			this.ColGroupsView.Editor = null;
			this.ColGroupsView.IsRowGroups = false;
			this.ColGroupsView.Location = new System.Drawing.Point(0, 0);
			this.ColGroupsView.Name = "ColGroupsView";
			this.ColGroupsView.Size = new System.Drawing.Size(5, 5);
			this.ColGroupsView.TabIndex = 0;
			//
			// MainSplitContainer
			//
			this.MainSplitContainer.BackColor = System.Drawing.Color.Gainsboro;
			this.MainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.MainSplitContainer.Location = new System.Drawing.Point(0, 0);
			this.MainSplitContainer.Name = "MainSplitContainer";
			//
			// MainSplitContainer.Panel1
			//
			this.MainSplitContainer.Panel1.Controls.Add(this.RowGroupSplitContainer);
			this.MainSplitContainer.Panel1MinSize = 0;
			//
			// MainSplitContainer.Panel2
			//
			this.MainSplitContainer.Panel2.Controls.Add(this.ColGroupSplitContainer);
			this.MainSplitContainer.Panel2MinSize = 0;
			this.MainSplitContainer.Size = new System.Drawing.Size(800, 400);
			this.MainSplitContainer.SplitterDistance = 400;
			this.MainSplitContainer.SplitterWidth = 1;
			this.MainSplitContainer.TabIndex = 1;
			//
			// GroupEditor
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.Controls.Add(this.MainSplitContainer);
			this.Name = "GroupEditor";
			this.Size = new System.Drawing.Size(800, 400);
			this.RowGroupSplitContainer.Panel1.ResumeLayout(false);
			this.RowGroupSplitContainer.Panel2.ResumeLayout(false);
			this.RowGroupSplitContainer.ResumeLayout(false);
			this.RowGroupTableLayoutPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ModeToggleButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.RowGroupsIcon)).EndInit();
			this.ColGroupSplitContainer.Panel1.ResumeLayout(false);
			this.ColGroupSplitContainer.Panel2.ResumeLayout(false);
			this.ColGroupSplitContainer.ResumeLayout(false);
			this.ColGroupTableLayoutPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ColGroupsIcon)).EndInit();
			this.MainSplitContainer.Panel1.ResumeLayout(false);
			this.MainSplitContainer.Panel2.ResumeLayout(false);
			this.MainSplitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
		}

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

		private HierarchyView ColGroupsView;

		private SplitContainer MainSplitContainer;

		/// <summary>
		/// Icon edge in pixels at the current DPI. It is set in OnHandleCreated and read whenever
		/// an icon is fetched or re-tinted.
		/// </summary>
		private int _imageSize = 16;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new instance of the GroupEditor
		/// </summary>
		public GroupEditor()
		{
			// InitializeComponent sets IsRowGroups to false on both views and Editor to null, so
			// the lines below must run after it to tell the views apart and wire them to this
			// editor.
			InitializeComponent();

			Font = DefaultFontFactory.ApplicationDefaultFont;
			// When the theme changes, the toggle button takes back its resting colour, icons are
			// re-tinted, and both views repaint.
			ColorsChanged += () =>
				{
					Refresh();
					ModeToggleButton.BackColor = _modeToggleButtonBackColor;
					InvertImages();
					ColGroupsView.Refresh();
					RowGroupsView.Refresh();
				};

			RowGroupsView.Editor = ColGroupsView.Editor = this;
			RowGroupsView.IsRowGroups = true;
			// Each view realigns its items whenever its scrolling pane is resized.
			ColGroupSplitContainer.Panel2.SizeChanged += (sender, args) => ColGroupsView.Align();
			RowGroupSplitContainer.Panel2.SizeChanged += (sender, args) => RowGroupsView.Align();
			ModeToggleButton.MouseEnter += (sender, args) =>
				{
					ModeToggleButton.BackColor = _modeToggleButtonHoverBackColor;
					SetModeToggleButtonIcon();
				};
			ModeToggleButton.MouseLeave += (sender, args) =>
				{
					ModeToggleButton.BackColor = _modeToggleButtonBackColor;
					SetModeToggleButtonIcon();
				};
			ModeToggleButton.Click += (sender, args) =>
				{
					// Flips the orientation and puts the splitter at the middle. For example, at
					// width 800 the vertical split sits at 400.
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

			// Uses the same orientation-to-text mapping as the click handler, so the first tooltip
			// matches the starting orientation.
			ModeToggleToolTip.SetToolTip(ModeToggleButton, MainSplitContainer != null && MainSplitContainer.Orientation == Orientation.Horizontal ? GroupEditorResources.SwitchToHorizontalMode : GroupEditorResources.SwitchToVerticalMode);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			if (Handle == _lastHandle)
			{
				return;
			}

			_lastHandle = Handle;
			if (!DesignMode)
			{
				// Scales the 16-pixel base size by the control's DPI factor. For example, a factor
				// of 1.5 gives 24, and GetNearestImage then picks the stored icon size closest to
				// that.
				_imageSize = (int)(16f * DpiScaling.GetScaleFactor(this));
				RowGroupsIcon.Image = GroupEditorIcons.RowGroup.GetNearestImage(_imageSize);
				ColGroupsIcon.Image = GroupEditorIcons.ColGroup.GetNearestImage(_imageSize);
				ModeToggleButton.Image = GroupEditorIcons.VerticalMode.GetNearestImage(_imageSize);
			}
		}
		#endregion

		#region Methods
		protected override void UpdateItems()
		{
			// The field is set directly rather than through SelectedItem, so clearing the
			// selection raises no selection event and sends nothing to the views.
			_selectedItem = null;
			RowGroupsView.Reset();
			ColGroupsView.Reset();
			HierarchyItems.Clear();

			// With no view model, both views are left empty.
			if (ViewModel == null)
			{
				return;
			}

			RowGroupsView.LayoutItems(ViewModel.Designer.InternalDesigner.RowHierarchy.Members.ToList());
			ColGroupsView.LayoutItems(ViewModel.Designer.InternalDesigner.ColumnHierarchy.Members.ToList());
			Invalidate();
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public void SetScaledSplitterPosition()
		{
			// Multiplies the current distance by the vertical DPI factor and truncates the result,
			// so 30 at 1.25 becomes 37. Each call multiplies again.
			RowGroupSplitContainer.SplitterDistance = (int)(DpiScaling.ScalingFactor.Height * RowGroupSplitContainer.SplitterDistance);
			ColGroupSplitContainer.SplitterDistance = (int)(DpiScaling.ScalingFactor.Height * ColGroupSplitContainer.SplitterDistance);
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public override IEnumerable<ColorableElement> GetElements()
		{
			// Maps theme roles to the colour setters for each part. EditorPanel Surface and Text
			// appear twice, once for the row header and once for the column header. The row header
			// entry also stores the toggle button's resting colour, which takes effect when the
			// toggle icon is next rebuilt.
			return new[]
			{
				new ColorableElement
				{
					ControlType = ControlType.EditorPanel,
					ElementType = ElementType.Surface,
					ApplyColor = color => RowGroupSplitContainer.Panel1.BackColor = RowGroupsIcon.BackColor = _modeToggleButtonBackColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.EditorPanel,
					ElementType = ElementType.Text,
					ApplyColor = color => RowGroupSplitContainer.Panel1.ForeColor = RowGroupsTitle.ForeColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.Button,
					ElementType = ElementType.Surface,
					ApplyColor = color => _modeToggleButtonHoverBackColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.DataGroupBox,
					ElementType = ElementType.Surface,
					ApplyColor = color => RowGroupSplitContainer.Panel2.BackColor = RowGroupsView.BackColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.DataGroupBox,
					ElementType = ElementType.Text,
					ApplyColor = color => RowGroupSplitContainer.Panel2.ForeColor = RowGroupsView.ForeColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.DataGroupBox,
					ElementType = ElementType.Background,
					ApplyColor = color => RowGroupSplitContainer.BackColor = ColGroupSplitContainer.BackColor = BackColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.Toolbar,
					ElementType = ElementType.Surface,
					ApplyColor = color => MainSplitContainer.BackColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.EditorPanel,
					ElementType = ElementType.Surface,
					ApplyColor = color => ColGroupSplitContainer.Panel1.BackColor = ColGroupsIcon.BackColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.EditorPanel,
					ElementType = ElementType.Text,
					ApplyColor = color => ColGroupSplitContainer.Panel1.ForeColor = ColGroupsTitle.ForeColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.DataGroupBox,
					ElementType = ElementType.Surface,
					ApplyColor = color => ColGroupSplitContainer.Panel2.BackColor = ColGroupsView.BackColor = color
				},
				new ColorableElement
				{
					ControlType = ControlType.DataGroupBox,
					ElementType = ElementType.Text,
					ApplyColor = color => ColGroupSplitContainer.Panel2.ForeColor = ColGroupsView.ForeColor = color
				},
			};
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public override IEnumerable<IColorableControl> GetChildControls()
		{
			return new[] { ColGroupsView, RowGroupsView };
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Action<IColorableControl> ReApplyColors { get; set; }

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Action ColorsChanged { get; set; }

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

		protected override void InvertImages()
		{
			// Without a tinting function, the icons set in OnHandleCreated stay as they are.
			if (InvertIcon == null)
			{
				return;
			}

			RowGroupsIcon.Image = InvertIcon(new Bitmap(GroupEditorIcons.RowGroup.GetNearestImage(_imageSize)), RowGroupsIcon.BackColor);
			ColGroupsIcon.Image = InvertIcon(new Bitmap(GroupEditorIcons.ColGroup.GetNearestImage(_imageSize)), ColGroupsIcon.BackColor);
			// The cached toggle images were tinted against the old colours, so they are disposed
			// and rebuilt on demand.
			for (var i = 0; i < _toggleImages.Length; i++)
			{
				if (_toggleImages[i] != null)
				{
					_toggleImages[i].Dispose();
					_toggleImages[i] = null;
				}
			}

			SetModeToggleButtonIcon();
		}

		// Index mapping: 0 - horizontal, 1 - horizontalHover, 2 - vertical, 3 - verticalHover
		private Image GetToggleImage(Orientation orientation, bool isMouseOverButton)
		{
			// Horizontal starts at 0 and vertical at 2, and hover adds 1, so vertical with hover
			// gives 3. Each slot is tinted once and then reused.
			var index = orientation == Orientation.Horizontal ? 0 : 2;
			if (isMouseOverButton)
			{
				index = index + 1;
			}

			if (_toggleImages[index] == null)
			{
				_toggleImages[index] = InvertIcon(orientation == Orientation.Horizontal ? new Bitmap(GroupEditorIcons.HorizontalMode.GetNearestImage(_imageSize)) : new Bitmap(GroupEditorIcons.VerticalMode.GetNearestImage(_imageSize)),
					isMouseOverButton ? _modeToggleButtonHoverBackColor : _modeToggleButtonBackColor);
			}

			return _toggleImages[index];
		}

		private void SetModeToggleButtonIcon()
		{
			if (InvertIcon == null)
			{
				// With no tinting function, no cache is used and a fresh bitmap is built for the
				// current orientation on every call.
				ModeToggleButton.Image = MainSplitContainer.Orientation == Orientation.Horizontal ? new Bitmap(GroupEditorIcons.HorizontalMode.GetNearestImage(_imageSize)) : new Bitmap(GroupEditorIcons.VerticalMode.GetNearestImage(_imageSize));
				return;
			}

			// Converts the screen cursor position to button coordinates to decide whether to use
			// the hover image. This lets the click and colour handlers choose the right variant
			// too.
			var isPointerOverButton = ModeToggleButton.ClientRectangle.Contains(ModeToggleButton.PointToClient(Cursor.Position));
			ModeToggleButton.Image = GetToggleImage(MainSplitContainer.Orientation, isPointerOverButton);
		}

		protected override void Dispose(bool disposing)
		{
			// The components container owns the tooltip, so disposing it frees the tooltip.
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
		#endregion
	}
}
