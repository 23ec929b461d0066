/*
 * Builds a Windows Forms panel that shows a report's row groups and column groups in two
 * HierarchyView controls, one above the other or side by side. The constructor wires events, and
 * OnHandleCreated scales icons and splitters for DPI once per window handle. UpdateItems reloads
 * both views from ViewModel. Selection lives in one field shared by both views, and every change
 * is pushed to both. Theme support works through InvertIcon, ColorsChanged and GetElements, which
 * recolor icons, panels and views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.GroupEditor
{
    /// <summary>
    /// Represents a flat group editor for setting up row and column groups in a tablix report layout.
    /// </summary>
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class FlatGroupEditorControl : GenericGroupEditor
    {
        /// <summary>
        /// The DPI scaling in OnHandleCreated runs only when the handle differs from this value.
        /// Starting at zero means the first real handle always passes.
        /// </summary>
        private IntPtr _lastHandle = IntPtr.Zero;
        /// <summary>
        /// Shared by both views. UpdateItems clears it directly, so a reload raises no selection
        /// event.
        /// </summary>
        private HierarchyItem _selectedItem;

        private IContainer components;
        private HierarchyView ColGroupsView;
        private Panel toolPanel;
        private SplitContainer MainSplitContainer;
        private SplitContainer RowGroupSplitContainer;
        private SplitContainer ColGroupSplitContainer;
        private HierarchyView RowGroupsView;
        private Label ColGroupsTitle;
        private PictureBox ColGroupsIcon;
        private PictureBox RowGroupsIcon;
        private Label RowGroupsTitle;
        private HoverButton modeToggleButton;
        private ToolTip toolTip;

        static FlatGroupEditorControl()
        {
            // A static constructor runs once, before the first instance is built, so this call
            // comes before the constructor reads FlatGroupEditorResources.
            EmbeddedResourceManager.InjectTo(typeof(FlatGroupEditorResources));
        }

        /// <summary>
        /// Draws a separator line under the mode toggle button using the GDI device context of the control.
        /// </summary>
        private void OnPaint(object sender, PaintEventArgs e)
        {
            // Light gray line colour. It matches the title panel background set in
            // InitializeComponent.
            var color = Color.FromArgb(224,224,224);
            const DeviceContextValues deviceContextValues1 = DeviceContextValues.WINDOW | DeviceContextValues.CACHE | DeviceContextValues.LOCKWINDOWUPDATE;
            // The DC belongs to this control's window, not to the toolPanel that raised Paint, so
            // the Graphics in e is not used.
            var handle = this.Handle;
            var zero = IntPtr.Zero;
            
    
            // The DC from GetDCEx is wrapped in a Graphics and disposed, then passed back to
            // ReleaseDC here.
            var hdc = GetDCEx(handle, zero, (int)deviceContextValues1);
            // The try/finally releases the DC even if drawing throws.
            try
            {
            using (var graphics = Graphics.FromHdc(hdc))
            {
                using (var pen = new Pen(color))
                {
                    // The line spans the tool panel, inset 4 px on the left and 2 px on the right,
                    // at the button's bottom edge. For example, if toolPanel runs from Left 0 to
                    // Right 300, the line goes from x=4 to x=298.
                    graphics.DrawLine(pen, new Point(this.toolPanel.Left + 4, this.modeToggleButton.Bottom), new Point(this.toolPanel.Right - 2, this.modeToggleButton.Bottom));
                    
                }
            }
            }
            finally
            {
                ReleaseDC(handle, hdc);
            }

        }

        [DllImport("User32.dll")]
        internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hRgn, int flags);

        [DllImport("User32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        public FlatGroupEditorControl()
        {
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            MainSplitContainer.Dock = DockStyle.Fill;
            // Called on a theme change. It repaints, re-inverts the icons and forces both views to
            // redraw with the new colors.
            ColorsChanged += () =>
            {
                Refresh();
                InvertImages();
                ColGroupsView.Refresh();
                RowGroupsView.Refresh();
            };

            toolPanel.Paint += OnPaint;

            // Starts in stacked mode with the splitter at half the height. For example, a Height
            // of 400 puts it at 200.
            MainSplitContainer.Orientation = Orientation.Horizontal;
            MainSplitContainer.SplitterDistance = MainSplitContainer.Height / 2;
            // Must come after the orientation is set, because the icon and tooltip depend on it.
            SetModeToggleButtonIcon();

            // Both views share this control as their editor. InitializeComponent leaves
            // IsRowGroups false on both, so only the row view is switched here.
            RowGroupsView.Editor = ColGroupsView.Editor = this;
            RowGroupsView.IsRowGroups = true;

            RowGroupsTitle.TextAlign = ContentAlignment.MiddleLeft;
            // Only the column title gets its text here. The row title keeps the text applied from
            // resources.
            ColGroupsTitle.Text = FlatGroupEditorResources.ColumnGroups;

            // The views are re-aligned whenever their hosting panel is resized, including during
            // splitter drags.
            ColGroupSplitContainer.Panel2.SizeChanged += delegate
            {
                ColGroupsView.Align();
            };

            RowGroupSplitContainer.Panel2.SizeChanged += delegate
            {
                RowGroupsView.Align();
            };

            // Toggles between stacked and side-by-side layout and re-centers the splitter. For
            // example, switching to vertical with a Width of 600 sets the distance to 300.
            modeToggleButton.Click += delegate
            {
                if (MainSplitContainer.Orientation == Orientation.Horizontal)
                {
                    MainSplitContainer.Orientation = Orientation.Vertical;
                    MainSplitContainer.SplitterDistance = MainSplitContainer.Width / 2;
                }
                else
                {
                    MainSplitContainer.Orientation = Orientation.Horizontal;
                    MainSplitContainer.SplitterDistance = MainSplitContainer.Height / 2;
                }
                SetModeToggleButtonIcon();
            };
        }

        /// <inheritdoc />
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (Handle != _lastHandle)
            {
                _lastHandle = Handle;
                if (!DesignMode)
                {
                    // On runtimes whose major version is below 6, the splitter distance is scaled
                    // by hand; otherwise the designed value is kept. The icon sizes, images and
                    // title widths below are scaled in every case.
                    RowGroupSplitContainer.SplitterDistance = Environment.Version.Major < 6 ? DpiScaling.Scale(this, RowGroupSplitContainer.SplitterDistance) : RowGroupSplitContainer.SplitterDistance;
                    RowGroupsIcon.Size = DpiScaling.Scale(this, FlatGroupEditorResources.RowGroup.Size);
                    RowGroupsIcon.Image = DpiScaling.ScaleImage(this, FlatGroupEditorResources.RowGroup, FlatGroupEditorResources.RowGroup.Size);
                    RowGroupsTitle.Width = DpiScaling.Scale(this, RowGroupsTitle.Size.Width);
                    ColGroupSplitContainer.SplitterDistance = Environment.Version.Major < 6 ? DpiScaling.Scale(this, ColGroupSplitContainer.SplitterDistance) : ColGroupSplitContainer.SplitterDistance;
                    ColGroupsIcon.Size = DpiScaling.Scale(this, FlatGroupEditorResources.ColGroup.Size);
                    ColGroupsIcon.Image = DpiScaling.ScaleImage(this, FlatGroupEditorResources.ColGroup, FlatGroupEditorResources.ColGroup.Size);
                    ColGroupsTitle.Width = DpiScaling.Scale(this, ColGroupsTitle.Size.Width);
                }
            }
        }

        ///<inheritdoc/>
        protected override void UpdateItems()
        {
            // The selection, both views and the item list are cleared before the null check. A
            // null ViewModel therefore leaves an empty editor instead of stale items.
            _selectedItem = null;
            RowGroupsView.Reset();
            ColGroupsView.Reset();
            HierarchyItems.Clear();

            if (ViewModel == null)
            {
                return;
            }

            // The members are copied with ToList, so each view gets its own list rather than the
            // live collection.
            RowGroupsView.LayoutItems(ViewModel.Designer.InternalDesigner.RowHierarchy.Members.ToList());
            ColGroupsView.LayoutItems(ViewModel.Designer.InternalDesigner.ColumnHierarchy.Members.ToList());
            Invalidate();
        }

        internal override HierarchyItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                // There is no equality check, so setting the same item still raises the event and
                // notifies both views. Each view receives the new and the previous item.
                var prevItem = _selectedItem;
                _selectedItem = value;
                RaiseSelectionChanged();
                RowGroupsView.SelectionChanged(_selectedItem, prevItem);
                ColGroupsView.SelectionChanged(_selectedItem, prevItem);
            }
        }

        /// <summary>
        /// Sets the icon on a toggle mode button to show the appropriate icon, based on the direction of the splitter of the control.
        /// </summary>
        private void SetModeToggleButtonIcon()
        {
            // Without a theme function, the icon is the DPI-scaled resource. With one, the
            // unscaled resource is inverted against the button's BackColor.
            if (InvertIcon == null)
            {
                modeToggleButton.Image = MainSplitContainer.Orientation == Orientation.Horizontal ? DpiScaling.ScaleImage(FlatGroupEditorResources.HorizontalMode) : DpiScaling.ScaleImage(FlatGroupEditorResources.VerticalMode);
            }
            else
            {
                modeToggleButton.Image = MainSplitContainer.Orientation == Orientation.Horizontal ? InvertIcon(FlatGroupEditorResources.HorizontalMode, modeToggleButton.BackColor) : InvertIcon(FlatGroupEditorResources.VerticalMode, modeToggleButton.BackColor);
            }
            // The tooltip is chosen by the same orientation test as the image.
            toolTip.SetToolTip(modeToggleButton, MainSplitContainer != null && MainSplitContainer.Orientation == Orientation.Horizontal ? FlatGroupEditorResources.HorizontalModeTooltip : FlatGroupEditorResources.VerticalModeTooltip);
        }

        /// <summary>
        /// Apply custom colors.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// Event call on theme changed.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Action ColorsChanged { get; set; }

        /// <summary>
        /// Function to invert colors on selected colors palette.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

        /// <summary>
        /// Applies icons images on the current theme.
        /// </summary>
        protected override void InvertImages()
        {
            // Without a theme function this does nothing, so the icons keep the DPI-scaled images
            // set in OnHandleCreated.
            if (InvertIcon == null)
            {
                return;
            }

            RowGroupsIcon.Image = InvertIcon(FlatGroupEditorResources.RowGroup, RowGroupsIcon.BackColor);
            ColGroupsIcon.Image = InvertIcon(FlatGroupEditorResources.ColGroup, ColGroupsIcon.BackColor);
            // The toggle icon is refreshed too, so it matches the theme along with the two title
            // icons.
            SetModeToggleButtonIcon();
        }

        /// <summary>
        /// Get custom children controls of containing colors.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerable<IColorableControl> GetChildControls()
            => new IColorableControl[] { ColGroupsView, RowGroupsView };

        /// <summary>
        /// Gets custom elements containing color.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerable<ColorableElement> GetElements()
            => new[]
            {
                new ColorableElement()
                {
                    // Each entry maps one theme colour role to the controls it paints. The row and
                    // column sides use parallel entries, so a SplitContainer BackColor reaches
                    // both title bars. Editor BorderColor paints both group split containers and
                    // this control.
                    ControlType = ControlType.SplitContainer,
                    ElementType = ElementType.BackColor,
                    ApplyColor = color => RowGroupSplitContainer.Panel1.BackColor = this.RowGroupsIcon.BackColor = color
                },
                new ColorableElement()
                {
                    ControlType = ControlType.SplitContainer,
                    ElementType = ElementType.TitleBarTextColor,
                    ApplyColor = color => RowGroupSplitContainer.Panel1.ForeColor = this.RowGroupsTitle.ForeColor = color
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Editor,
                    ElementType = ElementType.BackColor,
                    ApplyColor = color => RowGroupSplitContainer.Panel2.BackColor = this.RowGroupsView.BackColor = color
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Editor,
                    ElementType = ElementType.TitleBarTextColor,
                    ApplyColor = color => RowGroupSplitContainer.Panel2.ForeColor = this.RowGroupsView.ForeColor = color
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Editor,
                    ElementType = ElementType.BorderColor,
                    ApplyColor = color =>  ColGroupSplitContainer.BackColor = this.BackColor = RowGroupSplitContainer.BackColor = color
                },
                new ColorableElement()
                {
                    ControlType = ControlType.DropdownPanel,
                    ElementType = ElementType.BackColor,
                    ApplyColor = color =>  MainSplitContainer.BackColor = this.toolPanel.BackColor = color
                },
                new ColorableElement()
                {
                    ControlType = ControlType.SplitContainer,
                    ElementType = ElementType.BackColor,
                    ApplyColor = color => ColGroupSplitContainer.Panel1.BackColor = this.ColGroupsIcon.BackColor = color
                },
                new ColorableElement()
                {
                    ControlType = ControlType.SplitContainer,
                    ElementType = ElementType.TitleBarTextColor,
                    ApplyColor = color => ColGroupSplitContainer.Panel1.ForeColor = this.ColGroupsTitle.ForeColor = color
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Editor,
                    ElementType = ElementType.BackColor,
                    ApplyColor = color => ColGroupSplitContainer.Panel2.BackColor = this.ColGroupsView.BackColor = color
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Editor,
                    ElementType = ElementType.TitleBarTextColor,
                    ApplyColor = color => ColGroupSplitContainer.Panel2.ForeColor = this.ColGroupsView.ForeColor = color
                },
        };

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // components owns the ToolTip, so disposing it also disposes the tooltip.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                // Binding is reset only on an explicit Dispose, not during finalization, before
                // the base class tears down.
                ResetBinding();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and ISupportInitialize are suspended while properties are set, then resumed in
        /// reverse order. ApplyResources supplies the localized sizes, docking and text.
        /// MainSplitContainer holds the row groups in Panel1 and the column groups in Panel2.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(FlatGroupEditorControl));
            this.toolPanel = new Panel();
            this.modeToggleButton = new HoverButton();
            this.RowGroupSplitContainer = new SplitContainer();
            this.RowGroupsIcon = new PictureBox();
            this.RowGroupsTitle = new Label();
            this.RowGroupsView = new HierarchyView();
            this.ColGroupSplitContainer = new SplitContainer();
            this.ColGroupsIcon = new PictureBox();
            this.ColGroupsTitle = new Label();
            this.ColGroupsView = new HierarchyView();
            this.MainSplitContainer = new SplitContainer();
            this.toolTip = new ToolTip(this.components);
            this.toolPanel.SuspendLayout();
            ((ISupportInitialize)this.RowGroupSplitContainer).BeginInit();
            this.RowGroupSplitContainer.Panel1.SuspendLayout();
            this.RowGroupSplitContainer.Panel2.SuspendLayout();
            this.RowGroupSplitContainer.SuspendLayout();
            ((ISupportInitialize)this.RowGroupsIcon).BeginInit();
            ((ISupportInitialize)this.ColGroupSplitContainer).BeginInit();
            this.ColGroupSplitContainer.Panel1.SuspendLayout();
            this.ColGroupSplitContainer.Panel2.SuspendLayout();
            this.ColGroupSplitContainer.SuspendLayout();
            ((ISupportInitialize)this.ColGroupsIcon).BeginInit();
            ((ISupportInitialize)this.MainSplitContainer).BeginInit();
            this.MainSplitContainer.Panel1.SuspendLayout();
            this.MainSplitContainer.Panel2.SuspendLayout();
            this.MainSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolPanel
            // 
            this.toolPanel.BackColor = Color.FromArgb(241, 241, 241);
            this.toolPanel.Controls.Add(this.modeToggleButton);
            resources.ApplyResources(this.toolPanel, "toolPanel");
            this.toolPanel.Name = "toolPanel";
            // 
            // modeToggleButton
            // 
            this.modeToggleButton.Active = false;
            this.modeToggleButton.ActiveColor = Color.Empty;
            this.modeToggleButton.ActiveFontColor = Color.Empty;
            resources.ApplyResources(this.modeToggleButton, "modeToggleButton");
            this.modeToggleButton.HoverColor = Color.Empty;
            this.modeToggleButton.HoverFontColor = Color.Empty;
            this.modeToggleButton.IsTextShown = true;
            this.modeToggleButton.Name = "modeToggleButton";
            this.modeToggleButton.NonActiveColor = Color.Empty;
            this.modeToggleButton.NonActiveFontColor = Color.Empty;
            this.modeToggleButton.TabStop = false;
            // 
            // RowGroupSplitContainer
            // 
            this.RowGroupSplitContainer.BackColor = Color.FromArgb(241, 241, 241);
            resources.ApplyResources(this.RowGroupSplitContainer, "RowGroupSplitContainer");
            this.RowGroupSplitContainer.FixedPanel = FixedPanel.Panel1;
            this.RowGroupSplitContainer.Name = "RowGroupSplitContainer";
            // 
            // RowGroupSplitContainer.Panel1
            // 
            this.RowGroupSplitContainer.Panel1.BackColor = Color.FromArgb(224, 224, 224);
            this.RowGroupSplitContainer.Panel1.Controls.Add(this.RowGroupsIcon);
            this.RowGroupSplitContainer.Panel1.Controls.Add(this.RowGroupsTitle);
            // 
            // RowGroupSplitContainer.Panel2
            // 
            resources.ApplyResources(this.RowGroupSplitContainer.Panel2, "RowGroupSplitContainer.Panel2");
            this.RowGroupSplitContainer.Panel2.BackColor = Color.FromArgb(241, 241, 241);
            this.RowGroupSplitContainer.Panel2.Controls.Add(this.RowGroupsView);
            // 
            // RowGroupsIcon
            // 
            resources.ApplyResources(this.RowGroupsIcon, "RowGroupsIcon");
            this.RowGroupsIcon.Name = "RowGroupsIcon";
            this.RowGroupsIcon.TabStop = false;
            // 
            // RowGroupsTitle
            // 
            resources.ApplyResources(this.RowGroupsTitle, "RowGroupsTitle");
            this.RowGroupsTitle.ForeColor = Color.Black;
            this.RowGroupsTitle.Name = "RowGroupsTitle";
            this.RowGroupsTitle.UseCompatibleTextRendering = true;
            // 
            // RowGroupsView
            // 
            this.RowGroupsView.BackColor = Color.FromArgb(241, 241, 241);
            this.RowGroupsView.Editor = null;
            resources.ApplyResources(this.RowGroupsView, "RowGroupsView");
            this.RowGroupsView.IsRowGroups = false;
            this.RowGroupsView.Name = "RowGroupsView";
            this.RowGroupsView.ReApplyColors = null;
            // 
            // ColGroupSplitContainer
            // 
            this.ColGroupSplitContainer.BackColor = Color.FromArgb(241, 241, 241);
            resources.ApplyResources(this.ColGroupSplitContainer, "ColGroupSplitContainer");
            this.ColGroupSplitContainer.FixedPanel = FixedPanel.Panel1;
            this.ColGroupSplitContainer.Name = "ColGroupSplitContainer";
            // 
            // ColGroupSplitContainer.Panel1
            // 
            this.ColGroupSplitContainer.Panel1.BackColor = Color.FromArgb(224, 224, 224);
            this.ColGroupSplitContainer.Panel1.Controls.Add(this.ColGroupsTitle);
            this.ColGroupSplitContainer.Panel1.Controls.Add(this.ColGroupsIcon);
            // 
            // ColGroupSplitContainer.Panel2
            // 
            resources.ApplyResources(this.ColGroupSplitContainer.Panel2, "ColGroupSplitContainer.Panel2");
            this.ColGroupSplitContainer.Panel2.BackColor = Color.FromArgb(241, 241, 241);
            this.ColGroupSplitContainer.Panel2.Controls.Add(this.ColGroupsView);
            // 
            // ColGroupsIcon
            // 
            resources.ApplyResources(this.ColGroupsIcon, "ColGroupsIcon");
            this.ColGroupsIcon.Name = "ColGroupsIcon";
            this.ColGroupsIcon.TabStop = false;
            // 
            // ColGroupsTitle
            // 
            resources.ApplyResources(this.ColGroupsTitle, "ColGroupsTitle");
            this.ColGroupsTitle.ForeColor = Color.Black;
            this.ColGroupsTitle.Name = "ColGroupsTitle";
            this.ColGroupsTitle.UseCompatibleTextRendering = true;
            // 
            // ColGroupsView
            // 
            this.ColGroupsView.BackColor = Color.FromArgb(241, 241, 241);
            this.ColGroupsView.Editor = null;
            resources.ApplyResources(this.ColGroupsView, "ColGroupsView");
            this.ColGroupsView.IsRowGroups = false;
            this.ColGroupsView.Name = "ColGroupsView";
            this.ColGroupsView.ReApplyColors = null;
            // 
            // MainSplitContainer
            // 
            resources.ApplyResources(this.MainSplitContainer, "MainSplitContainer");
            this.MainSplitContainer.BackColor = Color.FromArgb(241, 241, 241);
            this.MainSplitContainer.Name = "MainSplitContainer";
            // 
            // MainSplitContainer.Panel1
            // 
            this.MainSplitContainer.Panel1.BackColor = Color.FromArgb(241, 241, 241);
            this.MainSplitContainer.Panel1.Controls.Add(this.RowGroupSplitContainer);
            // 
            // MainSplitContainer.Panel2
            // 
            this.MainSplitContainer.Panel2.Controls.Add(this.ColGroupSplitContainer);
            // 
            // FlatGroupEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.FromArgb(241, 241, 241);
            this.Controls.Add(this.MainSplitContainer);
            this.Controls.Add(this.toolPanel);
            this.Name = "FlatGroupEditor";
            this.toolPanel.ResumeLayout(false);
            this.RowGroupSplitContainer.Panel1.ResumeLayout(false);
            this.RowGroupSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.RowGroupSplitContainer).EndInit();
            this.RowGroupSplitContainer.ResumeLayout(false);
            ((ISupportInitialize)this.RowGroupsIcon).EndInit();
            this.ColGroupSplitContainer.Panel1.ResumeLayout(false);
            this.ColGroupSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.ColGroupSplitContainer).EndInit();
            this.ColGroupSplitContainer.ResumeLayout(false);
            ((ISupportInitialize)this.ColGroupsIcon).EndInit();
            this.MainSplitContainer.Panel1.ResumeLayout(false);
            this.MainSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.MainSplitContainer).EndInit();
            this.MainSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
