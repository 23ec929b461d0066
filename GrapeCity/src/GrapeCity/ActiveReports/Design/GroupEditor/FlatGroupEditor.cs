/*
 * Shows a report's row and column group hierarchies as two HierarchyView controls, each below an
 * icon and title header in its own split container. A main split container holds the row side in
 * Panel1 and the column side in Panel2, and the toggle button switches it between stacked and side
 * by side. UpdateItems clears both views and refills them from the view model's row and column
 * hierarchies. The SelectedItem setter keeps one selection for the whole editor and passes each
 * change to both views. Theming works through the color setters from GetElements, the two views
 * from GetChildControls, and the optional InvertIcon delegate, which recolors the header and
 * toggle icons.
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
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.GroupEditor
{
    /// <summary>
    /// Group editor that shows the row and column hierarchies in the two panels of one split
    /// container. A toggle button switches the layout between stacked and side by side.
    /// </summary>
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class FlatGroupEditor : GenericGroupEditor
    {
        /// <summary>
        /// The one selection shared by both views. UpdateItems clears it, and only the SelectedItem
        /// setter assigns it.
        /// </summary>
        private HierarchyItem _selectedItem;

        /// <summary>
        /// Header icons get a DPI-scaled stock image in the constructor; InvertImages replaces it
        /// when an inverter is set.
        /// </summary>
        private PictureBox RowGroupsIcon;
        private PictureBox ColGroupsIcon;
        private Label RowGroupsTitle;
        private Label ColGroupsTitle;

        /// <summary>
        /// Gets a device context for a window handle, so the separator can be drawn outside
        /// toolPanel's own Graphics.
        /// </summary>
        [DllImport("User32.dll")]
        internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, int flags);

        [DllImport("User32.dll")]
        internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// Draws a separator under the toggle button through a window DC. The Graphics is disposed
        /// inside the try, before ReleaseDC runs in finally, so the DC is returned even if drawing
        /// throws.
        /// </summary>
        private void OnPaint(object sender, PaintEventArgs e)
        {
            Color borderColor = Color.FromArgb(224, 224, 224);
            int flag = 0x0403;  //DCX_CACHE = 0x02, DCX_WINDOW = 0x01
            // The DC is taken on the editor's window, not on toolPanel, which is why the x
            // coordinates come from toolPanel's Left and Right within the editor.
            IntPtr hwnd = Handle;

            IntPtr hdc = GetDCEx(hwnd, IntPtr.Zero, flag);
            try
            {
                using (Graphics g = Graphics.FromHdc(hdc))
                {
                    using (var p = new Pen(borderColor, 1))
                    {
                        // The line runs from 4 pixels inside toolPanel's left edge to 2 pixels
                        // short of its right edge, at the height of the toggle button's bottom.
                        g.DrawLine(p,
                            new Point(toolPanel.Left + 4, modeToggleButton.Bottom),
                            new Point(toolPanel.Right - 2, modeToggleButton.Bottom));
                    }
                }
            }
            finally
            {
                ReleaseDC(hwnd, hdc);
            }
        }

        public FlatGroupEditor()
        {
            // This must run first, because every later step reads or changes controls created
            // there.
            InitializeComponent();

            // On a theme change, the icons are inverted again against the new back colors and both
            // views are repainted.
            ColorsChanged += () =>
            {
                Refresh();
                InvertImages();
                ColGroupsView.Refresh();
                RowGroupsView.Refresh();
            };

            // The separator is redrawn each time toolPanel paints, because the handler is attached
            // to toolPanel and not to the editor.
            toolPanel.Paint += new PaintEventHandler(OnPaint);

            // Starts stacked. The size is scaled before the splitter is set, so the split lands at
            // half of the scaled height.
            MainSplitContainer.Orientation = Orientation.Horizontal;
            MainSplitContainer.Size = DpiScaler.ScaleToCurrentDpi(MainSplitContainer.Size);
            MainSplitContainer.SplitterDistance = MainSplitContainer.Height / 2;

            // Runs after the orientation is set to Horizontal, so the first icon and tooltip match
            // the stacked layout.
            SetModeToggleButtonIcon();

            // Both header containers fix Panel1, so this scaled distance keeps the header height
            // constant while the view panel absorbs any resize.
            RowGroupSplitContainer.SplitterDistance = DpiScaler.ScaleToCurrentDpiY(RowGroupSplitContainer
                .SplitterDistance);

            // Only the row view gets IsRowGroups true. The designer code sets it false on both
            // views.
            RowGroupsView.Editor = ColGroupsView.Editor = this;
            RowGroupsView.IsRowGroups = true;

            // The box is sized to the scaled resource size, and the image is scaled to the
            // resource size and placed in it.
            RowGroupsIcon.Size =
                DpiScaler.ScaleToCurrentDpi(FlatGroupEditorResources.RowGroup.Size);
            RowGroupsIcon.Image = DpiScaler.ScaleToCurrentDpi(FlatGroupEditorResources.RowGroup,
                FlatGroupEditorResources.RowGroup.Size);
            RowGroupsTitle.Width = DpiScaler.ScaleToCurrentDpiX(RowGroupsTitle.Size.Width);

            RowGroupsTitle.Text = FlatGroupEditorResources.RowGroups;
            RowGroupsTitle.TextAlign = ContentAlignment.MiddleLeft;

            // Under higher DPI the scaled icon can grow into the title. The title is then moved to
            // 3 pixels right of the icon.
            if (RowGroupsTitle.Left < RowGroupsIcon.Right)
            {
                RowGroupsTitle.Left = RowGroupsIcon.Right + 3;
            }

            ColGroupSplitContainer.SplitterDistance =
                DpiScaler.ScaleToCurrentDpiY(ColGroupSplitContainer.SplitterDistance);

            ColGroupsIcon.Size =
                DpiScaler.ScaleToCurrentDpi(FlatGroupEditorResources.ColGroup.Size);
            ColGroupsIcon.Image = DpiScaler.ScaleToCurrentDpi(FlatGroupEditorResources.ColGroup,
                FlatGroupEditorResources.ColGroup.Size);
            ColGroupsTitle.Width = DpiScaler.ScaleToCurrentDpiX(ColGroupsTitle.Size.Width);

            ColGroupsTitle.Text = FlatGroupEditorResources.ColumnGroups;
            ColGroupsTitle.TextAlign = ContentAlignment.MiddleLeft;

            // Same overlap check as on the row side, applied to the column header.
            if (ColGroupsTitle.Left < ColGroupsIcon.Right)
            {
                ColGroupsTitle.Left = ColGroupsIcon.Right + 3;
            }

            // The views realign whenever their panel resizes, which includes splitter drags and
            // orientation toggles.
            ColGroupSplitContainer.Panel2.SizeChanged += (_, __) => ColGroupsView.Align();
            RowGroupSplitContainer.Panel2.SizeChanged += (_, __) => RowGroupsView.Align();

            // Flips the orientation and splits at half of the dimension now being divided: width
            // when side by side, height when stacked. The icon and tooltip are refreshed
            // afterwards.
            modeToggleButton.Click += (_, __) =>
            {
                // In a SplitContainer, Horizontal stacks Panel1 above Panel2 and Vertical places
                // them side by side. For example, switching to Vertical at a width of 600 puts the
                // splitter at 300.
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

                // Called last so the icon and tooltip describe the orientation just set.
                SetModeToggleButtonIcon();
            };
        }

        protected override void UpdateItems()
        {
            // Selection and views are cleared before the null check, so with no view model the
            // editor shows nothing.
            _selectedItem = null;
            RowGroupsView.Reset();
            ColGroupsView.Reset();
            // The base class's item list is emptied together with the views, so no item from an
            // earlier model stays behind.
            HierarchyItems.Clear();
            if (ViewModel == null)
            {
                return;
            }

            // ToList takes a snapshot of the hierarchy members at this moment.
            RowGroupsView.LayoutItems(
                ViewModel.Designer.InternalDesigner.RowHierarchy.Members.ToList());
            ColGroupsView.LayoutItems(
                ViewModel.Designer.InternalDesigner.ColumnHierarchy.Members.ToList());

            // Repaints the editor after both views have laid out their new items.
            Invalidate();
        }

        /// <summary>
        /// Row and column views share one selection. Selecting in one view therefore clears the
        /// other view's highlight through its SelectionChanged call.
        /// </summary>
        internal override HierarchyItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }

            set
            {
                // The previous item is kept so each view can update both the old and the new
                // selection. The event is raised before the views are updated.
                var prevItem = _selectedItem;
                _selectedItem = value;
                RaiseSelectionChanged();
                RowGroupsView.SelectionChanged(_selectedItem, prevItem);
                ColGroupsView.SelectionChanged(_selectedItem, prevItem);
            }
        }

        /// <summary>
        /// Called from the constructor, the toggle click handler and InvertImages, so every path
        /// that changes orientation or colors updates the icon.
        /// </summary>
        private void SetModeToggleButtonIcon()
        {
            // Without an inverter, the stock icons are DPI-scaled. With one, the icon is inverted
            // against the button's current back color.
            if (InvertIcon == null)
            {
                modeToggleButton.Image = MainSplitContainer.Orientation == Orientation.Horizontal
                    ? DpiScaler.ScaleToCurrentDpi(FlatGroupEditorResources.HorizontalMode,
                        FlatGroupEditorResources.HorizontalMode.Size)
                    : DpiScaler.ScaleToCurrentDpi(FlatGroupEditorResources.VerticalMode,
                        FlatGroupEditorResources.VerticalMode.Size);
            }
            else
            {
                // The inverter gets the unscaled resource bitmap, and its result is used as
                // returned.
                modeToggleButton.Image = MainSplitContainer.Orientation == Orientation.Horizontal
                    ? InvertIcon(FlatGroupEditorResources.HorizontalMode, modeToggleButton.BackColor)
                    : InvertIcon(FlatGroupEditorResources.VerticalMode, modeToggleButton.BackColor);
            }

            // The tooltip text follows the current orientation.
            toolTip.SetToolTip(modeToggleButton, (MainSplitContainer != null && MainSplitContainer.Orientation == Orientation.Horizontal) ?
                FlatGroupEditorResources.HorizontalModeTooltip : FlatGroupEditorResources.VerticalModeTooltip);
        }

        /// <summary>
        /// Hidden from the property grid and from designer serialization, so a delegate set at run
        /// time is never written into generated designer code.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// Because this is a delegate property, the constructor's += combines its handler with any
        /// delegate already stored here, and a later plain assignment would replace it.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Action ColorsChanged { get; set; }

        /// <summary>
        /// Null means no inversion. SetModeToggleButtonIcon and InvertImages then keep the scaled
        /// stock images.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Func<Bitmap, Color, Bitmap> InvertIcon { get; set; }

        /// <summary>
        /// Without an inverter nothing changes, and the icons keep their scaled stock images.
        /// </summary>
        protected override void InvertImages()
        {
            if (InvertIcon == null)
            {
                return;
            }

            // Each icon is inverted against its own back color, which the ActiveCaption background
            // setters in GetElements assign along with its header panel.
            RowGroupsIcon.Image = InvertIcon(FlatGroupEditorResources.RowGroup, RowGroupsIcon.BackColor);
            ColGroupsIcon.Image = InvertIcon(FlatGroupEditorResources.ColGroup, ColGroupsIcon.BackColor);

            // The toggle icon is regenerated as well, so it uses the same inverter against the
            // button's current back color.
            SetModeToggleButtonIcon();
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerable<IColorableControl> GetChildControls()
        {
            // A new array is built on each call, with the column view first and the row view
            // second.
            return new IColorableControl[]
            {
                ColGroupsView,
                RowGroupsView
            };
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override IEnumerable<ColorableElement> GetElements()
        {
            // Several entries share a control and element type because the row and column sides
            // are colored separately. The border color goes to the editor and both split
            // containers, where it shows through the gaps between panels.
            return new[]
            {
                new ColorableElement
                {
                    // The chained assignment gives the header panel and its icon the same color,
                    // so the icon blends into the header.
                    ControlType = ControlType.ActiveCaption,
                    ElementType = ElementType.Background,
                    ApplyColor = c => this.RowGroupSplitContainer.Panel1.BackColor =
                        this.RowGroupsIcon.BackColor = c,
                },
                new ColorableElement
                {
                    ControlType = ControlType.ActiveCaption,
                    ElementType = ElementType.Text,
                    ApplyColor = c => this.RowGroupSplitContainer.Panel1.ForeColor = this.RowGroupsTitle.ForeColor = c
                },
                new ColorableElement
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.Background,
                    ApplyColor = c => this.RowGroupSplitContainer.Panel2.BackColor = this.RowGroupsView.BackColor = c
                },
                new ColorableElement
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.Text,
                    ApplyColor = c => this.RowGroupSplitContainer.Panel2.ForeColor = this.RowGroupsView.ForeColor = c
                },
                new ColorableElement
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.Border,
                    ApplyColor = c => this.BackColor = RowGroupSplitContainer.BackColor
                        = ColGroupSplitContainer.BackColor = c
                },
                new ColorableElement
                {
                    ControlType = ControlType.PanelSeparator,
                    ElementType = ElementType.Background,
                    ApplyColor = c => this.toolPanel.BackColor = this.MainSplitContainer.BackColor = c
                },
                new ColorableElement
                {
                    ControlType = ControlType.ActiveCaption,
                    ElementType = ElementType.Background,
                    ApplyColor = c => this.ColGroupSplitContainer.Panel1.BackColor = this.ColGroupsIcon.BackColor = c,
                },
                new ColorableElement
                {
                    ControlType = ControlType.ActiveCaption,
                    ElementType = ElementType.Text,
                    ApplyColor = c => this.ColGroupSplitContainer.Panel1.ForeColor = this.ColGroupsTitle.ForeColor = c
                },
                new ColorableElement
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.Background,
                    ApplyColor = c => this.ColGroupSplitContainer.Panel2.BackColor = this.ColGroupsView.BackColor = c
                },
                new ColorableElement
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.Text,
                    ApplyColor = c => this.ColGroupSplitContainer.Panel2.ForeColor = this.ColGroupsView.ForeColor = c
                },
            };
        }

        /// <summary>
        /// The components container owns the tooltip, so disposing it also releases the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Bindings are reset only on explicit disposal, not from the finalizer path.
            if (disposing)
            {
                this.ResetBinding();
            }

            // The base disposal runs last, after this class has released its own resources.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FlatGroupEditor));
            toolPanel = new Panel();
            modeToggleButton = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
            RowGroupSplitContainer = new SplitContainer();
            RowGroupsIcon = new PictureBox();
            RowGroupsTitle = new Label();
            RowGroupsView = new HierarchyView();
            ColGroupSplitContainer = new SplitContainer();
            ColGroupsIcon = new PictureBox();
            ColGroupsTitle = new Label();
            ColGroupsView = new HierarchyView();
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
            // 
            // RowGroupSplitContainer.Panel1
            // 
            RowGroupSplitContainer.Panel1.BackColor = Color.FromArgb(224, 224, 224);
            RowGroupSplitContainer.Panel1.Controls.Add(RowGroupsIcon);
            RowGroupSplitContainer.Panel1.Controls.Add(RowGroupsTitle);
            // 
            // RowGroupSplitContainer.Panel2
            // 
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
            // 
            // ColGroupSplitContainer.Panel1
            // 
            ColGroupSplitContainer.Panel1.BackColor = Color.FromArgb(224, 224, 224);
            ColGroupSplitContainer.Panel1.Controls.Add(ColGroupsTitle);
            ColGroupSplitContainer.Panel1.Controls.Add(ColGroupsIcon);
            // 
            // ColGroupSplitContainer.Panel2
            // 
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
            // 
            // MainSplitContainer.Panel1
            // 
            MainSplitContainer.Panel1.BackColor = Color.FromArgb(241, 241, 241);
            MainSplitContainer.Panel1.Controls.Add(RowGroupSplitContainer);
            // 
            // MainSplitContainer.Panel2
            // 
            MainSplitContainer.Panel2.Controls.Add(ColGroupSplitContainer);
            // 
            // FlatGroupEditor
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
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

        /// <summary>
        /// This field and the ones below are all created in InitializeComponent; nothing else in
        /// the class assigns them.
        /// </summary>
        private HierarchyView ColGroupsView;
        private Panel toolPanel;
        /// <summary>
        /// Its Panel1 holds RowGroupSplitContainer and its Panel2 holds ColGroupSplitContainer, so
        /// the row side always comes first, on top or on the left.
        /// </summary>
        private SplitContainer MainSplitContainer;
        private SplitContainer RowGroupSplitContainer;
        private SplitContainer ColGroupSplitContainer;
        private HierarchyView RowGroupsView;
        /// <summary>
        /// Its Click handler in the constructor toggles the layout, and its image and tooltip come
        /// from SetModeToggleButtonIcon.
        /// </summary>
        private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton modeToggleButton;
        private ToolTip toolTip;
        /// <summary>
        /// Created in InitializeComponent with the tooltip added to it, and disposed in Dispose
        /// when disposing is true.
        /// </summary>
        private IContainer components;
    }
}
#endregion
