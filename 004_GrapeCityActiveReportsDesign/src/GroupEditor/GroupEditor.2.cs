/*
 * Shows a tablix's row and column group hierarchies in two HierarchyView panes inside one split
 * container, each pane under a header strip with an icon and a title. UpdateItems clears both
 * views and the selection, then lays out the designer's row and column hierarchy members when a
 * view model exists. Setting SelectedItem passes the new and previous item to both views. Theming
 * goes through GetElements, whose callbacks push colors into panels, views and the toggle button's
 * normal and hover color fields. InvertImages rebuilds icons through InvertIcon and empties the
 * toggle image cache that GetToggleImage refills on demand.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;

namespace GrapeCity.ActiveReports.Design.GroupEditor
{
	[LocalizedDescription( "Desc_GroupEditor" )]
	[ToolboxItem( true )]
	[ToolboxBitmap( typeof( CommonResources ), "CommonResources.GroupEditor.bmp" )]
	public sealed partial class GroupEditor : GenericGroupEditor
	{
		/// <summary>
		/// Runs once for the type, before first use, and passes both resource types to
		/// EmbeddedResourceManager.InjectTo.
		/// </summary>
		static GroupEditor() => EmbeddedResourceManager.InjectTo(new[] { typeof(CommonResources), typeof(GroupEditorResources) } );

		internal override GroupItem2 SelectedItem
		{
			get => _selectedItem;
			set
			{
				// The previous item is captured before the overwrite so each view gets both items.
				// There is no equality check, so assigning the current item again still raises
				// SelectionChanged.
				var old = _selectedItem;
				_selectedItem = value;
				RaiseSelectionChanged();
				RowGroupsView.SelectionChanged( _selectedItem, old );
				ColGroupsView.SelectionChanged( _selectedItem, old );
			}
		}

		protected override void UpdateItems()
		{
			// Writes the field directly rather than the property, so clearing the selection during
			// a rebuild raises no SelectionChanged and sends no view notification.
			_selectedItem = null;
			RowGroupsView.Reset();
			ColGroupsView.Reset();
			HierarchyItems.Clear();

			// With no view model, both views stay empty after the reset.
			if( ViewModel == null )
			{
				return;
			}

			RowGroupsView.LayoutItems(ViewModel.Designer.InternalDesigner.RowHierarchy.Members.ToList());
			ColGroupsView.LayoutItems(ViewModel.Designer.InternalDesigner.ColumnHierarchy.Members.ToList());
			Invalidate();
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerable<Viewer.Win.Theming.ColorableElement> GetElements()
		{
			// Several callbacks assign one color to more than one target. The first one and the
			// third one store the normal and hover colors that GetToggleImage bakes into cached
			// images. Those cached images keep their old colors until InvertImages clears them.
			return new []
			{

				new Viewer.Win.Theming.ColorableElement()
				{
					ControlType = Viewer.Win.Theming.ControlType.SplitterPanel,
					ElementType = Viewer.Win.Theming.ElementType.BackColor1,
					ApplyColor = (c) => RowGroupSplitContainer.Panel1.BackColor = RowGroupsIcon.BackColor = _modeToggleButtonBackColor = c
				},
				new Viewer.Win.Theming.ColorableElement()
				{
					ControlType = Viewer.Win.Theming.ControlType.SplitterPanel,
					ElementType = Viewer.Win.Theming.ElementType.ForeColor,
					ApplyColor = (c) => RowGroupSplitContainer.Panel1.ForeColor = RowGroupsTitle.ForeColor =  c
				},
				new Viewer.Win.Theming.ColorableElement()
				{
					ControlType = Viewer.Win.Theming.ControlType.Button,
					ElementType = Viewer.Win.Theming.ElementType.BackColor1,
					ApplyColor = (c) => _modeToggleButtonHoverBackColor = c
				},
				new Viewer.Win.Theming.ColorableElement()
				{
					ControlType = Viewer.Win.Theming.ControlType.SplitContainer,
					ElementType = Viewer.Win.Theming.ElementType.BackColor1,
					ApplyColor = (c) => RowGroupSplitContainer.Panel2.BackColor = RowGroupsView.BackColor =  c
				},
				new Viewer.Win.Theming.ColorableElement()
				{
					ControlType = Viewer.Win.Theming.ControlType.SplitContainer,
					ElementType = Viewer.Win.Theming.ElementType.ForeColor,
					ApplyColor = (c) => RowGroupSplitContainer.Panel2.ForeColor = RowGroupsView.ForeColor =  c
				},
				new Viewer.Win.Theming.ColorableElement()
				{
					ControlType = Viewer.Win.Theming.ControlType.SplitContainer,
					ElementType = Viewer.Win.Theming.ElementType.BackColor2,
					ApplyColor = (c) => RowGroupSplitContainer.BackColor = ColGroupSplitContainer.BackColor = this.BackColor =  c
				},
				new Viewer.Win.Theming.ColorableElement()
				{
					ControlType = Viewer.Win.Theming.ControlType.Control,
					ElementType = Viewer.Win.Theming.ElementType.BackColor1,
					ApplyColor = (c) => MainSplitContainer.BackColor =  c
				},
				new Viewer.Win.Theming.ColorableElement()
				{
					ControlType = Viewer.Win.Theming.ControlType.SplitterPanel,
					ElementType = Viewer.Win.Theming.ElementType.BackColor1,
					ApplyColor = (c) => ColGroupSplitContainer.Panel1.BackColor = ColGroupsIcon.BackColor =  c
				},
				new Viewer.Win.Theming.ColorableElement()
				{
					ControlType = Viewer.Win.Theming.ControlType.SplitterPanel,
					ElementType = Viewer.Win.Theming.ElementType.ForeColor,
					ApplyColor = (c) => ColGroupSplitContainer.Panel1.ForeColor = ColGroupsTitle.ForeColor =  c
				},
				new Viewer.Win.Theming.ColorableElement()
				{
					ControlType = Viewer.Win.Theming.ControlType.SplitContainer,
					ElementType = Viewer.Win.Theming.ElementType.BackColor1,
					ApplyColor = (c) => ColGroupSplitContainer.Panel2.BackColor = ColGroupsView.BackColor =  c
				},
				new Viewer.Win.Theming.ColorableElement()
				{
					ControlType = Viewer.Win.Theming.ControlType.SplitContainer,
					ElementType = Viewer.Win.Theming.ElementType.ForeColor,
					ApplyColor = (c) => ColGroupSplitContainer.Panel2.ForeColor = ColGroupsView.ForeColor =  c
				}
			};
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override IEnumerable<Viewer.Win.Theming.IColorableControl> GetChildControls()
		{
			// These child controls are themed separately from the elements returned by
			// GetElements.
			return new[] { ColGroupsView, RowGroupsView };
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Action<Viewer.Win.Theming.IColorableControl> ReApplyColors { get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Action ColorsChanged { get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

		protected override void InvertImages()
		{
			// Without an inverter, the icons and the toggle image cache are left as they are.
			if (InvertIcon == null) return;
			RowGroupsIcon.Image = InvertIcon(GroupEditorResources.RowGroup, RowGroupsIcon.BackColor);
			ColGroupsIcon.Image = InvertIcon(GroupEditorResources.ColGroup, ColGroupsIcon.BackColor);
			// The cached toggle images were built with the previous colors. They are disposed and
			// cleared here, and SetModeToggleButtonIcon then rebuilds only the one it needs.
			for (var i = 0; i < _toggleImages.Length; i++) {
				if (_toggleImages[i] != null) {
					_toggleImages[i].Dispose();
					_toggleImages[i] = null;
				}
			}
			SetModeToggleButtonIcon();
		}

		private System.Drawing.Image GetToggleImage(Orientation orientation, bool hover)
		{
			// Cache slots: horizontal is 0 and horizontal hover is 1; vertical is 2 and vertical
			// hover is 3. Any orientation other than Horizontal uses the vertical pair.
			int ndx = orientation == Orientation.Horizontal ? 0 : 2;
			if (hover) {
				ndx++;
			}
			if (_toggleImages[ndx] == null)
			{
				// Only reached when InvertIcon is set, because SetModeToggleButtonIcon returns
				// before calling this otherwise.
				_toggleImages[ndx] = InvertIcon(orientation == Orientation.Horizontal ? GroupEditorResources.HorizontalMode : GroupEditorResources.VerticalMode, hover ? _modeToggleButtonHoverBackColor : _modeToggleButtonBackColor);
			}
			return _toggleImages[ndx];
		}

		private void SetModeToggleButtonIcon()
		{
			if (InvertIcon == null)
			{
				// Without an inverter, the unmodified resource image is shown and nothing is
				// cached.
				ModeToggleButton.Image = MainSplitContainer.Orientation == Orientation.Horizontal ? GroupEditorResources.HorizontalMode : GroupEditorResources.VerticalMode;
				return;
			}

			// Hover is found by converting the screen cursor position into the button's client
			// coordinates, so the result is correct however this method was reached.
			bool mouseOver = ModeToggleButton.ClientRectangle.Contains(ModeToggleButton.PointToClient(Cursor.Position));
			ModeToggleButton.Image = GetToggleImage(MainSplitContainer.Orientation, mouseOver);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}

			if( disposing )
			{
				// The binding is reset only on an explicit dispose, and before the base dispose
				// runs.
				ResetBinding();
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Each group pane is a split container with a fixed 30-pixel header panel and a 1-pixel
		/// splitter above a scrolling view. The row header's middle column takes 100 percent of the
		/// width, so the toggle button stays at the right edge.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.RowGroupTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.ColGroupTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.RowGroupSplitContainer = new System.Windows.Forms.SplitContainer();
			this.ModeToggleButton = new System.Windows.Forms.PictureBox();
			this.RowGroupsIcon = new System.Windows.Forms.PictureBox();
			this.RowGroupsTitle = new System.Windows.Forms.Label();
			this.RowGroupsView = new HierarchyView();
			this.ColGroupSplitContainer = new System.Windows.Forms.SplitContainer();
			this.ColGroupsIcon = new System.Windows.Forms.PictureBox();
			this.ColGroupsTitle = new System.Windows.Forms.Label();
			this.ColGroupsView = new HierarchyView();
			this.MainSplitContainer = new System.Windows.Forms.SplitContainer();
			this.ModeToggleToolTip = new System.Windows.Forms.ToolTip( this.components );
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
			this.RowGroupTableLayoutPanel.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
			this.RowGroupTableLayoutPanel.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
			this.RowGroupTableLayoutPanel.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
			this.RowGroupTableLayoutPanel.Controls.Add( this.RowGroupsIcon, 0, 0 );
			this.RowGroupTableLayoutPanel.Controls.Add( this.RowGroupsTitle, 1, 0 );
			this.RowGroupTableLayoutPanel.Controls.Add( this.ModeToggleButton, 2, 0 );
			this.RowGroupTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.RowGroupTableLayoutPanel.Name = "RowGroupTableLayoutPanel";
			this.RowGroupTableLayoutPanel.RowCount = 1;
			this.RowGroupTableLayoutPanel.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
			// 
			// RowGroupSplitContainer
			// 
			this.RowGroupSplitContainer.BackColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)(210) ) ) ), ( (int)( ( (byte)(210) ) ) ), ( (int)( ( (byte)(210) ) ) ) );
			this.RowGroupSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.RowGroupSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.RowGroupSplitContainer.IsSplitterFixed = true;
			this.RowGroupSplitContainer.Location = new System.Drawing.Point( 0, 0 );
			this.RowGroupSplitContainer.Margin = new System.Windows.Forms.Padding( 0 );
			this.RowGroupSplitContainer.Name = "RowGroupSplitContainer";
			this.RowGroupSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.RowGroupSplitContainer.MinimumSize = new System.Drawing.Size(0, 35);
			// 
			// RowGroupSplitContainer.Panel1
			// 
			this.RowGroupSplitContainer.Panel1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.RowGroupSplitContainer.Panel1.Controls.Add( this.RowGroupTableLayoutPanel );
			this.RowGroupSplitContainer.Panel1MinSize = 30;
			// 
			// RowGroupSplitContainer.Panel2
			// 
			this.RowGroupSplitContainer.Panel2.AutoScroll = true;
			this.RowGroupSplitContainer.Panel2.BackColor = System.Drawing.Color.White;
			this.RowGroupSplitContainer.Panel2.Controls.Add( this.RowGroupsView );
			this.RowGroupSplitContainer.Panel2MinSize = 1;
			this.RowGroupSplitContainer.Size = new System.Drawing.Size( 400, 400 );
			this.RowGroupSplitContainer.SplitterDistance = 30;
			this.RowGroupSplitContainer.SplitterWidth = 1;
			this.RowGroupSplitContainer.TabIndex = 1;
			// 
			// ModeToggleButton
			// 
			this.ModeToggleButton.Margin = new System.Windows.Forms.Padding(5);
			this.ModeToggleButton.Name = "ModeToggleButton";
			this.ModeToggleButton.Size = new System.Drawing.Size(20, 20);
			this.ModeToggleButton.TabIndex = 4;
			this.ModeToggleButton.TabStop = false;
			this.ModeToggleButton.SizeMode = PictureBoxSizeMode.StretchImage;
			// 
			// RowGroupsIcon
			// 
			this.RowGroupsIcon.Margin = new System.Windows.Forms.Padding( 5 );
			this.RowGroupsIcon.Name = "RowGroupsIcon";
			this.RowGroupsIcon.Size = new System.Drawing.Size(20, 20);
			this.RowGroupsIcon.TabIndex = 3;
			this.RowGroupsIcon.TabStop = false;
			this.RowGroupsIcon.SizeMode = PictureBoxSizeMode.StretchImage;
			// 
			// RowGroupsTitle
			// 
			this.RowGroupsTitle.AutoEllipsis = true;
			this.RowGroupsTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.RowGroupsTitle.ForeColor = System.Drawing.Color.FromArgb( 30, 30, 30 );
			this.RowGroupsTitle.Margin = new Padding(0, 3, 0, 0);
			this.RowGroupsTitle.Name = "RowGroupsTitle";
			this.RowGroupsTitle.TabIndex = 2;
			this.RowGroupsTitle.Text = GroupEditorResources.GroupEditor_Row_Groups;
			this.RowGroupsTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// RowGroupsView
			// 
			this.RowGroupsView.BackColor = System.Drawing.Color.White;
			this.RowGroupsView.Editor = null;
			this.RowGroupsView.IsRowGroups = true;
			this.RowGroupsView.Location = new System.Drawing.Point( 0, 0 );
			this.RowGroupsView.Name = "RowGroupsView";
			this.RowGroupsView.Size = new System.Drawing.Size( 5, 5 );
			this.RowGroupsView.TabIndex = 1;
			// 
			// ColGroupTableLayoutPanel
			// 
			this.ColGroupTableLayoutPanel.ColumnCount = 2;
			this.ColGroupTableLayoutPanel.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
			this.ColGroupTableLayoutPanel.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
			this.ColGroupTableLayoutPanel.Controls.Add( this.ColGroupsIcon, 0, 0 );
			this.ColGroupTableLayoutPanel.Controls.Add( this.ColGroupsTitle, 2, 0 );
			this.ColGroupTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ColGroupTableLayoutPanel.Name = "ColGroupTableLayoutPanel";
			this.ColGroupTableLayoutPanel.RowCount = 1;
			this.ColGroupTableLayoutPanel.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
			// 
			// ColGroupSplitContainer
			// 
			this.ColGroupSplitContainer.BackColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)(210) ) ) ), ( (int)( ( (byte)(210) ) ) ), ( (int)( ( (byte)(210) ) ) ) );
			this.ColGroupSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ColGroupSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.ColGroupSplitContainer.IsSplitterFixed = true;
			this.ColGroupSplitContainer.Location = new System.Drawing.Point( 0, 0 );
			this.ColGroupSplitContainer.Margin = new System.Windows.Forms.Padding( 0 );
			this.ColGroupSplitContainer.Name = "ColGroupSplitContainer";
			this.ColGroupSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.ColGroupSplitContainer.MinimumSize = new System.Drawing.Size(0, 35);
            // 
			// ColGroupSplitContainer.Panel1
			// 
			this.ColGroupSplitContainer.Panel1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ColGroupSplitContainer.Panel1.Controls.Add( this.ColGroupTableLayoutPanel );
			this.ColGroupSplitContainer.Panel1MinSize = 30;
			// 
			// ColGroupSplitContainer.Panel2
			// 
			this.ColGroupSplitContainer.Panel2.AutoScroll = true;
			this.ColGroupSplitContainer.Panel2.BackColor = System.Drawing.Color.White;
			this.ColGroupSplitContainer.Panel2.Controls.Add( this.ColGroupsView );
			this.ColGroupSplitContainer.Panel2MinSize = 1;
			this.ColGroupSplitContainer.Size = new System.Drawing.Size( 399, 400 );
			this.ColGroupSplitContainer.SplitterDistance = 30;
			this.ColGroupSplitContainer.SplitterWidth = 1;
			this.ColGroupSplitContainer.TabIndex = 0;
			// 
			// ColGroupsIcon
			// 
			this.ColGroupsIcon.Margin = new System.Windows.Forms.Padding( 5 );
			this.ColGroupsIcon.Name = "ColGroupsIcon";
			this.ColGroupsIcon.Size = new System.Drawing.Size(20, 20);
			this.ColGroupsIcon.TabIndex = 1;
			this.ColGroupsIcon.TabStop = false;
			this.ColGroupsIcon.SizeMode = PictureBoxSizeMode.StretchImage;
			// 
			// ColGroupsTitle
			// 
			this.ColGroupsTitle.AutoEllipsis = true;
			this.ColGroupsTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.ColGroupsTitle.ForeColor = System.Drawing.Color.FromArgb( 30, 30, 30 );
			this.ColGroupsTitle.Margin = new Padding(0, 3, 0, 0);
			this.ColGroupsTitle.Name = "ColGroupsTitle";
			this.ColGroupsTitle.TabIndex = 0;
			this.ColGroupsTitle.Text = GroupEditorResources.GroupEditor_Column_Groups;
			this.ColGroupsTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ColGroupsView
			// 
			this.ColGroupsView.BackColor = System.Drawing.Color.White;
			this.ColGroupsView.Editor = null;
			this.ColGroupsView.IsRowGroups = false;
			this.ColGroupsView.Location = new System.Drawing.Point( 0, 0 );
			this.ColGroupsView.Name = "ColGroupsView";
			this.ColGroupsView.Size = new System.Drawing.Size( 5, 5 );
			this.ColGroupsView.TabIndex = 0;
			// 
			// MainSplitContainer
			// 
			this.MainSplitContainer.BackColor = System.Drawing.Color.Gainsboro;
			this.MainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.MainSplitContainer.Location = new System.Drawing.Point( 0, 0 );
			this.MainSplitContainer.Name = "MainSplitContainer";
			// 
			// MainSplitContainer.Panel1
			// 
			this.MainSplitContainer.Panel1.Controls.Add( this.RowGroupSplitContainer );
			this.MainSplitContainer.Panel1MinSize = 0;
			// 
			// MainSplitContainer.Panel2
			// 
			this.MainSplitContainer.Panel2.Controls.Add( this.ColGroupSplitContainer );
			this.MainSplitContainer.Panel2MinSize = 0;
			this.MainSplitContainer.Size = new System.Drawing.Size( 800, 400 );
			this.MainSplitContainer.SplitterDistance = 400;
			this.MainSplitContainer.SplitterWidth = 1;
			this.MainSplitContainer.TabIndex = 1;
			// 
			// GroupEditor
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF( 96F, 96F );
			this.Controls.Add( this.MainSplitContainer );
			this.Name = "GroupEditor";
			this.Size = new System.Drawing.Size( 800, 400 );
			this.RowGroupSplitContainer.Panel1.ResumeLayout( false );
			this.RowGroupSplitContainer.Panel2.ResumeLayout( false );
			this.RowGroupSplitContainer.ResumeLayout( false );
			this.RowGroupTableLayoutPanel.ResumeLayout( false );
			((System.ComponentModel.ISupportInitialize)(this.ModeToggleButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.RowGroupsIcon)).EndInit();
			this.ColGroupSplitContainer.Panel1.ResumeLayout( false );
			this.ColGroupSplitContainer.Panel2.ResumeLayout( false );
			this.ColGroupSplitContainer.ResumeLayout( false );
			this.ColGroupTableLayoutPanel.ResumeLayout( false );
			((System.ComponentModel.ISupportInitialize)(this.ColGroupsIcon)).EndInit();
			this.MainSplitContainer.Panel1.ResumeLayout( false );
			this.MainSplitContainer.Panel2.ResumeLayout( false );
			this.MainSplitContainer.ResumeLayout( false );
			this.ResumeLayout( false );
		}
		private void OnColGroupsViewBackColorChanged( object sender, EventArgs e )
		{
			// Realigns the column view whenever its back color changes.
			ColGroupsView.Align();
		}

		private void OnRowGroupsViewBackColorChanged( object sender, EventArgs e )
		{
			RowGroupsView.Align();
		}

    private void OnModeToggleButtonMouseHover(object sender, EventArgs e)
    {
			// Sets the hover background before the icon is chosen; the icon uses the cursor's
			// actual position, not the event.
			ModeToggleButton.BackColor = _modeToggleButtonHoverBackColor;
			SetModeToggleButtonIcon();
    }

    private void OnModeToggleButtonMouseLeave(object sender, EventArgs e)
    {
			ModeToggleButton.BackColor = _modeToggleButtonBackColor;
			SetModeToggleButtonIcon();
		}

    private void OnModeToggleButtonClick( object sender, EventArgs e )
    {
			// Flips the main split's orientation and recenters the splitter on the new axis. For
			// example, a control 800 wide switching to Vertical gets a splitter distance of 400.
			// The tooltip text is updated to match.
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
			// Refreshes the toggle icon so it matches the new orientation.
			SetModeToggleButtonIcon();
		}

    private void InvertElements()
    {
      // Repaints the whole control first, restores the button's normal background, then re-inverts
      // the images before refreshing both views.
      Refresh();
      ModeToggleButton.BackColor = _modeToggleButtonBackColor;
      InvertImages();
      ColGroupsView.Refresh();
      RowGroupsView.Refresh();
    }
	}
}
