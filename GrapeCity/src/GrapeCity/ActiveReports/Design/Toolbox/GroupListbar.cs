/*
 * A Windows Forms toolbox control that stacks group header buttons above and below the selected
 * group and lists that group's tools in the space between. InternalLayout works out the header
 * areas, tool positions, drop strips and scroll state from _firstVisibleTool. Draw then paints
 * from those cached rectangles, so most state changes call PerformLayout and then Invalidate. The
 * mouse handlers use HitTest to map a point to a group, a tool or a drop strip, and they drive
 * hover, press and cursor state. A press on a tool in a reorderable group can start an in-control
 * drag, and OnDragOver and OnDragDrop then auto-scroll, show an insertion marker and move or copy
 * the tool. Settings and groups can be saved and restored through ISerializable or through the
 * binary Save and Load pair.
 */
namespace GrapeCity.ActiveReports.Design.Toolbox
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Drawing.Text;
    using System.IO;
    using System.Linq;
    using System.Reflection.Emit;
    using System.Runtime.Serialization;
    using System.Security.Permissions;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.Viewer.Win;
    using Timer = System.Windows.Forms.Timer;
    using ScrollButton = GrapeCity.ActiveReports.Design.Win.Internal.ScrollButton;
    using ScrollBarHost = GrapeCity.ActiveReports.Design.Win.Internal.WheelRedirectFilter;
    using AutomationProviderHost = GrapeCity.ActiveReports.Viewer.Win.UIAutomationPluginLoader;
    using ButtonRenderer = GrapeCity.ActiveReports.Design.Win.Internal.ButtonRenderer;

    /// <summary>
    /// Structure to contain all the Groups of Tools
    /// </summary>
    [Serializable()]
    [DefaultEvent("ToolClick")]
    [ToolboxItem(false)]
    [ToolboxBitmap(typeof (GroupListbar))]
    [Designer(typeof(GroupListbarDesigner))]
    public class GroupListbar : UserControl, ISerializable, ISupportInitialize
    {
        /// <summary>
        /// SmallImageList, Images for the Group and Tool Icons.
        /// </summary>
        private ImageList _smallImages;

        /// <summary>
        /// LargeImageList, Images for the Group and Tool Icons.
        /// </summary>
        private ImageList _largeImages;

        /// <summary>
        /// Created on first use by EditCaption and disposed in Dispose, so it stays null until the
        /// in-place editor is needed.
        /// </summary>
        private ToolTextEditor _editor;

        // Private Variables

        // Style of the Background
        private BackgroundStyle _backgroundStyle = BackgroundStyle.Normal;
        // Style of the Border
        private BorderStyle _borderStyles = BorderStyle.Normal;
        // All Groups
        private GroupCollection _groups;
        // Group Current Selected
        private Group _groupSelected;
        // Group Currently Hovered
        private Group _groupHover;
        // So we can focus on the tool as we scroll down.
        private Group _groupAfterSelected;

        // Sizes of the top and bottom areas, for the group buttons.
        private float _sizeBottomRight;
        /// <summary>
        /// Header heights worked out in InternalLayout. _sizeTopLeft sums height plus one for each
        /// visible header up to and including the selected group, minus one. _sizeBottomRight sums
        /// the headers after it. Draw fills these two areas only when their size is above zero.
        /// </summary>
        private float _sizeTopLeft;

        // Between Tool Indicators for Dragging and Dropping
        private RectangleF[] _betweenTools;
        // Handle Tool Capture Window, For taking keyboard input for rename and hotkeys.
        private ToolCaptureHandle _handleToolCapture;
        // Handle Group Capture Window.
        private GroupCaptureHandle _handleGroupCapture;
        // Preserve the Cursor, so it can be restored to what it was; ie the cursors or the windows 
        // form or the Cross Hair cursor for choosing a Docking position.
        private Cursor _cursorPrevious;

        // Currently In Use Tool
        private Tool _toolClick;
        // Tool Currently Hovered
        private Tool _toolHover;
        // The first tool that is visible in the current group, so we can determin scrolling
        private int _firstVisibleTool;
        // The last tool of the current visible tools from the point of the first visible tool.
        private int _lastVisibleTool;
        // The last tool in the currently selected group
        private int _lastTool;
        // The Group that was selected when the mouse down was hit, for drag and drop over non 
        // indicator areas.
        private Group _groupMouseDown;
        // The Tool that was selected when the mouse down was hit.
        private Tool _mouseDownTool;
        // Flag for setting the current type of drag-drop, internal or external.
        private bool _isInternalDragDrop;

        // Top Left Scroll Button
        private ScrollButton _sbTopLeft;
        // Bottom Right Scroll Button
        private ScrollButton _sbBottomRight;
        // If we can scroll down farther
        private bool _canScrollDown;

        // Gradient colors for the gradient backgrounds.
        private Color _gradientStartColor = Color.White;
        /// <summary>
        /// Used with _gradientStartColor by BackgroundBrush for the two gradient styles. Save
        /// writes both as ARGB integers and Load rebuilds them with Color.FromArgb.
        /// </summary>
        private Color _gradientEndColor = Color.Black;

        // Rectangle areas for the different sections of the Control.
        // Bottom Right Tool Area, for drag and drop, auto scrolling.
        private RectangleF _bottomRight = RectangleF.Empty;
        // Top Left Tool Area, for drag and drop, auto scrolling.
        private RectangleF _topLeft = RectangleF.Empty;
        // Background Area, for drag and drop, and the like
        private RectangleF _background = RectangleF.Empty;
        // Control Area for Top Left Scroll, created dynamically
        private RectangleF _topLeftScrollArea = RectangleF.Empty;
        // Control Area for Bottom Right Scroll, created dynamically
        private RectangleF _bottomRightScrollArea = RectangleF.Empty;

        // Drop indicator index.
        private int _dropIndicator = -1;
        // Drag Over Indicator Rectangle
        private RectangleF _dropIndicatorRectangle = RectangleF.Empty;
        // Left Scroll button for auto scrolling
        private Timer _timerTopLeftScroll;
        // Right Scroll button for auto scrolling
        private Timer _timerBottomRightScroll;

        /// <summary>
        /// Container created in InitializeComponent that owns both auto-scroll timers, so disposing
        /// it in Dispose also disposes the timers.
        /// </summary>
        private IContainer components;

        // FlatLook for the Groups
        private bool _flatLook = true;
        // Number of clicks on mouse down,used for renaming on a second click on the same Tool.
        private int _clicks = -1;
        // Mouse Down Tool Index
        private int _mouseDownToolIndex = -1;
        // Point Value to store the mouse position on mouse down to check on mouse move to find if we
        // need to do drag and dropping.
        private Point _pointInitial = Point.Empty;

        // Flag for showing the main group button.
        private bool _showGroupButton = true;

        // Flag for showing the scroll buttons.
        private bool _showScrollButtons = true;
        /// <summary>
        /// A 1x1 bitmap used only to supply _graphics, a measuring surface for group and tool
        /// sizes. Layout therefore works before a window handle exists. Both are disposed in
        /// Dispose.
        /// </summary>
        private Bitmap _bitmap;
        private Graphics _graphics;

        // ScrollBar object
        private ScrollBar2 _scrollbar;

        // data for license management
        private readonly Guid _guidLicense = new Guid(0xE46DBD5D, 0x02EF, 0x4CD9, 0xA9, 0x92, 0xDD, 0x2, 0x62, 0xFC, 0xB9, 0x47);

        /// <summary>
        /// Event fired when the tool is clicked on.
        /// </summary>
        [Category("Action")]
        [Browsable(false)]
        public event EventHandler<ToolClickEventArgs> ToolClick;

        /// <summary>
        /// Event fired when the group changes
        /// </summary>
        [Category("Action")]
        [Browsable(false)]
        public event EventHandler<GroupChangedEventArgs> GroupChanged;

        /// <summary>
        /// Event fired when a drop cannot be completed
        /// </summary>
        [Category("Drag Drop")]
        [Browsable(false)]
        public event EventHandler DragDropError;

        /// <summary>
        /// Event fired when an item is selected in the designer
        /// </summary>
        [Category("Designer")]
        [Browsable(false)]
        public event EventHandler DesignerSelection;

        /// <summary>
        /// Raised by the Selected setter before GroupChanged, with empty arguments. It fires on
        /// each completed change, including a change to null.
        /// </summary>
        internal event EventHandler SelectedGroupChanged;

        /// <summary>
        /// Creates the control for run time use.
        /// </summary>
        public GroupListbar() : this(false)
        {
        }

        /// <summary>
        /// Builds the control. In run-time mode it hooks the click events of the two lazily created
        /// scroll buttons. In design mode it adds a ScrollBar2 instead, hides the group headers and
        /// scroll buttons, and uses a flat border.
        /// </summary>
        internal GroupListbar(bool designMode)
        {
            // The measuring surface is created before InitializeComponent. Setting Size there can
            // raise OnSizeChanged, which runs PerformLayout and InternalLayout, and those read
            // _graphics.
            _bitmap = new Bitmap(1, 1);
            _graphics = Graphics.FromImage(_bitmap);
            // The control paints itself fully in OnPaint with double buffering, and ResizeRedraw
            // repaints it whenever it is resized.
            SetStyle(ControlStyles.Selectable | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            // In run-time mode _showScrollButtons is still true, so each property getter below
            // creates its ScrollButton with this control as parent before the handler is attached.
            if (!designMode)
            {
                if (null != TopLeftScrollButton)
                {
                    TopLeftScrollButton.ButtonClick += TopLeftScrollButtonEventHandler;
                }

                if (null != BottomRightScrollButton)
                {
                    BottomRightScrollButton.ButtonClick += BottomRightScrollButtonEventHandler;
                }
            }
            else
            {
                // _background is still empty here, so the scrollbar starts at the right edge with
                // a top of zero. InternalLayout moves it next to the tool area later.
                _scrollbar = new ScrollBar2(this) { Parent = this, ThumbColor = System.Drawing.Color.FromArgb(200, 200, 200), BackColor = Color.Transparent };
                _scrollbar.Location = Point.Round(new PointF(Right - _scrollbar.Width, _background.Top));

                // With these flags false, the header sizes measure as empty, and
                // TopLeftScrollButton and BottomRightScrollButton return null. The null checks on
                // those properties elsewhere exist for this mode.
                _showGroupButton = false;
                _showScrollButtons = false;

                _borderStyles = BorderStyle.Flat;
                _flatLook = true;

                // Pairs with ScrollBarHost.Detach in Dispose, which runs only when _scrollbar
                // exists.
                ScrollBarHost.Attach(this);
            }
        }

        /// <summary>
        /// Returns the height of the tools scrolled off the top, summing each one's bounds height
        /// plus a 2-pixel gap. For example, with _firstVisibleTool at 3 and tools 20 high, it
        /// returns 3 × 22 = 66. It returns 0 when no group is selected or the first index is past
        /// the visible tools.
        /// </summary>
        internal float GetTopOffset()
        {
            if (null == _groupSelected || _firstVisibleTool >= _groupSelected.VisibleTools.Count)
            {
                return 0;
            }

            float top = 0;
            for (int i = 0; i < _firstVisibleTool; i++)
            {
                top += _groupSelected.VisibleTools[i].ToolBounds.Height + 2;
            }

            return top;
        }

        /// <summary>
        /// Adds the scrolled-off height to the bottom of the last visible tool's bounds, which are
        /// in control coordinates. It returns 0 with no selection or when _lastVisibleTool is out
        /// of range.
        /// </summary>
        internal float GetGroupHeight()
        {
            if (null == _groupSelected || _lastVisibleTool >= _groupSelected.VisibleTools.Count)
            {
                return 0;
            }
            return GetTopOffset() + _groupSelected.VisibleTools[_lastVisibleTool].ToolBounds.Bottom; ;
        }

        internal float GetBackgroundHeight()
        {
            return _background.Height;
        }

        /// <summary>
        /// Acts only in design mode, where _scrollbar exists. It keeps the thumb in step with
        /// _firstVisibleTool after each wheel step or scroll change.
        /// </summary>
        private void MoveScrollbar()
        {
            _scrollbar?.SetTopOffset(GetTopOffset());
        }

        // Serialization Methods
        // Constructor for Serialization
        protected GroupListbar(SerializationInfo info, StreamingContext context) : this(false)
        {
            // Runs after this(false) has built the run-time control. It then replaces its state
            // with the values written by GetObjectData under the same seven keys.
            try
            {
                SuspendLayout();
                // Clearing through ToolGroups creates the collection if needed. The selection and
                // hover fields are reset so no stale group survives the load.
                ToolGroups.Clear();
                _groupSelected = null;
                _groupHover = null;
                _groupAfterSelected = null;
                _backgroundStyle = (BackgroundStyle)info.GetValue("backgroundStyle", typeof(BackgroundStyle));
                _borderStyles = (BorderStyle)info.GetValue("borderStyles", typeof(BorderStyle));
                _gradientStartColor = (Color)info.GetValue("gradientStartColor", typeof(Color));
                _gradientEndColor = (Color)info.GetValue("gradientEndColor", typeof(Color));
                BackColor = (Color)info.GetValue("BackColor", typeof(Color));
                ForeColor = (Color)info.GetValue("ForeColor", typeof(Color));
                _groups = (GroupCollection)info.GetValue("Groups", typeof(GroupCollection));

                // The first group is selected through the field, not through the Selected setter.
                // No slide animation runs and no change events are raised during deserialization.
                if (ToolGroups.Count > 0)
                {
                    _groupSelected = ToolGroups[0];
                }

                ResumeLayout();
            }
            catch (SerializationException)
            {
                // There was an error while loading
            }
            finally
            {
                // Runs even when a SerializationException was caught, so the control repaints with
                // whatever state was loaded before the failure.
                Invalidate();
            }
        }

        // GetObjectData: See ISerializable members
        [System.Security.SecurityCritical]
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The key names and types here must match those read in the serialization constructor
            // exactly. Renaming one on either side breaks loading.
            info.AddValue("backgroundStyle", _backgroundStyle, typeof(BackgroundStyle));
            info.AddValue("borderStyles", _borderStyles, typeof(BorderStyle));
            info.AddValue("gradientStartColor", _gradientStartColor);
            info.AddValue("gradientEndColor", _gradientEndColor);
            info.AddValue("BackColor", BackColor);
            info.AddValue("ForeColor", ForeColor);
            info.AddValue("Groups", _groups);
        }

        /// <summary>
        /// Frees the measuring surface, the timer container and the editor, and clears the groups.
        /// It unhooks the scroll-button handlers and detaches the design-mode wheel redirect before
        /// the base Control cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _graphics?.Dispose();
                _bitmap?.Dispose();
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }

                // The groups are only cleared here. What happens to the tools they hold is left to
                // GroupCollection.
                if (null != _groups)
                {
                    _groups.Clear();
                }

                if (null != _editor)
                {
                    _editor.Dispose();
                }

                if (null != TopLeftScrollButton)
                {
                    TopLeftScrollButton.ButtonClick -= TopLeftScrollButtonEventHandler;
                }

                if (null != BottomRightScrollButton)
                {
                    BottomRightScrollButton.ButtonClick -= BottomRightScrollButtonEventHandler;
                }

                // Detach runs only when the design-mode scrollbar exists, matching the single
                // Attach call in the design-mode constructor.
                if (null != _scrollbar)
                {
                    ScrollBarHost.Detach(this);
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Wraps the tool and its click count in ToolClickEventArgs and routes them through the
        /// overridable OnToolClicked. OnMouseUp calls it after a press and release.
        /// </summary>
        internal void RaiseToolClick(Tool t, int clicks)
        {
            OnToolClicked(new ToolClickEventArgs(t, clicks));
        }

        /// <summary>
        /// Lets other internal code trigger the same hover and cursor cleanup as a real mouse
        /// leave.
        /// </summary>
        internal void RaiseMouseLeave()
        {
            OnMouseLeave(EventArgs.Empty);
        }

        /// <summary>
        /// Raises the tool click event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnToolClicked(ToolClickEventArgs e)
        {
            // Subscribers are invoked with this control as sender. With no subscribers the click
            // is dropped silently.
            if (null != ToolClick)
            {
                ToolClick(this, e);
            }
        }

        /// <summary>
        /// First visible tool in the list.
        /// </summary>
        internal int FirstVisibleTool
        {
            get
            {
                return _firstVisibleTool;
            }
        }

        /// <summary>
        /// Guid - for using licensed features
        /// </summary>
        internal Guid Guid
        {
            // Exposes the fixed license identifier held in the read-only field.
            get
            {
                return _guidLicense;
            }
        }

        /// <summary>
        /// Small Image List
        /// </summary>
        [Browsable(false)]
        internal ImageList SmallImages
        {
            get
            {
                return _smallImages;
            }
            set
            {
                // Layout and repaint run only when a different list reference is assigned.
                // Assigning the same list again does nothing.
                if (_smallImages != value)
                {
                    _smallImages = value;
                    PerformLayout();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Large Image List
        /// </summary>
        [Browsable(false)]
        internal ImageList LargeImages
        {
            get
            {
                return _largeImages;
            }
            set
            {
                if (_largeImages != value)
                {
                    _largeImages = value;
                    PerformLayout();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Handles Text Editing of the name in place
        /// </summary>
        internal ToolTextEditor EditCaption
        {
            get
            {
                // Created on first access with this control as owner, then reused until Dispose.
                return _editor ?? (_editor = new ToolTextEditor(this));
            }
        }

        /// <summary>
        /// Offset For Names
        /// </summary>
        internal PointF Offset
        {
            get
            {
                // Has no setter and returns PointF.Empty on every access.
                return PointF.Empty;
            }
        }

        /// <summary>
        /// Currently selected group.
        /// </summary>
        [Category("Groups")]
        [Browsable(false)]
        internal Group Selected
        {
            get
            {
                // The getter has a side effect. When nothing is selected and groups exist, it
                // selects the first group and triggers layout and a repaint. It returns null only
                // when there are no groups.
                if (null == _groupSelected)
                {
                    if (null != _groups)
                    {
                        if (_groups.Count > 0)
                        {
                            _groupSelected = _groups[0];
                            PerformLayout();
                            Invalidate();
                        }
                    }
                }

                return _groupSelected;
            }
            // Null clears the selection and lays out again, without animation. Assigning the
            // current group returns at once. Any other group goes through the slide animation
            // below, when a handle exists.
            set
            {
                if (value == null)
                {
                    if (_groupSelected == null)
                        return;
                    _groupSelected = null;
                    PerformLayout();
                    Invalidate();
                }
                else
                {
                    if (_groupSelected == value)
                    {
                        return;
                    }

                    if (!IsDisposed)
                    {
                        // On the first assignment, when nothing was selected before, the setter
                        // stores the group and returns at the wasNull check. That skips layout,
                        // animation and both change events.
                        bool wasNull = (null == _groupSelected);

                        RectangleF bptsource = RectangleF.Empty;
                        RectangleF bptdest = RectangleF.Empty;
                        // The indices are taken before the selection changes. rightToLeft is true
                        // when the new group sits above the old one in the collection, and that
                        // picks which way the tool area slides.
                        int index = _groups.IndexOf(_groupSelected);
                        int afterIndex = _groups.IndexOf(_groupAfterSelected);
                        int valueIndex = _groups.IndexOf(value);

                        bool tl = false;
                        bool br = false;
                        bool rightToLeft = false;
                        if (index > valueIndex)
                        {
                            rightToLeft = true;
                        }

                        Graphics srcg = null;
                        Bitmap srcbmp = null;
                        // Visible scroll buttons are hidden while the frames are blitted, so they
                        // don't show over the animation. tl and br record which ones to show again
                        // afterwards.
                        if (!wasNull)
                        {
                            if (null != _sbTopLeft)
                            {
                                tl = _sbTopLeft.Visible;
                                if (_sbTopLeft.Visible)
                                {
                                    _sbTopLeft.Visible = false;
                                }
                            }
                            if (null != _sbBottomRight)
                            {
                                br = _sbBottomRight.Visible;
                                if (_sbBottomRight.Visible)
                                {
                                    _sbBottomRight.Visible = false;
                                }
                            }

                            // When moving up, the current look is rendered into srcbmp before the
                            // switch, because layout will discard the old tool area. bptsource
                            // covers the old area from the header's bottom to the next header or
                            // the client bottom, and bptdest the matching area under the new
                            // header.
                            if (rightToLeft)
                            {
                                srcbmp = this.IsHandleCreated ? new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height, srcg = this.CreateGraphics()) : new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                                Graphics p = Graphics.FromImage(srcbmp);
                                SolidBrush br1 = new SolidBrush(BackColor);
                                p.FillRectangle(br1, ClientRectangle);
                                br1.Dispose();
                                Draw(p);
                                p.Dispose();
                                bptsource.X = _groupSelected.Bounds.X;
                                bptsource.Y = _groupSelected.Bounds.Bottom;
                                bptsource.Width = _groupSelected.Bounds.Width;
                                if (_groupAfterSelected != null)
                                {
                                    bptsource.Height = _groupAfterSelected.Bounds.Top - bptsource.Y;
                                }
                                else
                                {
                                    bptsource.Height = ClientRectangle.Bottom - bptsource.Y;
                                }

                                bptdest.Location = value.Bounds.Location;
                                bptdest.Y = value.Bounds.Bottom;
                                bptdest.Width = value.Bounds.Width;
                                if (_groupAfterSelected != null)
                                {
                                    bptdest.Height = _groupAfterSelected.Bounds.Top - bptdest.Y;
                                }
                                else
                                {
                                    bptdest.Height = ClientRectangle.Bottom - bptdest.Y;
                                }

                            }

                        }
                        // The new group is stored before layout, because InternalLayout places
                        // headers and tools around _groupSelected.
                        _groupSelected = value;
                        if (wasNull)
                            return;
                        // Scroll positions reset so the newly shown group starts at its first
                        // tool. PerformLayout then recalculates _lastVisibleTool.
                        _firstVisibleTool = 0;
                        _lastVisibleTool = 0;
                        PerformLayout();
                        // The animation needs a window Graphics, so without a handle the change
                        // takes effect with only the final Invalidate.
                        if (IsHandleCreated)
                        {
                            if (null == srcg)
                            {
                                srcg = this.CreateGraphics();
                            }
                            // desb holds the fully rendered new layout, filled with BackColor
                            // first. The animation frames are cut from it.
                            Bitmap desb = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, srcg);
                            if (desb.Width != ClientRectangle.Width ||
                                desb.Height != ClientRectangle.Height)
                            {
                                desb = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, srcg);
                            }

                            Graphics desg = Graphics.FromImage(desb);
                            SolidBrush br1 = new SolidBrush(BackColor);
                            desg.FillRectangle(br1, ClientRectangle);
                            br1.Dispose();
                            Draw(desg);
                            desg.Dispose();

                            RectangleF destrf;
                            float last;
                            float change;
                            // Moving up, the drawn region starts at the old tool area's top and
                            // moves down by a quarter of the background height per frame. The area
                            // above it is uncovered from the new image.
                            if (rightToLeft)
                            {
                                destrf = bptsource;
                                last = bptsource.Top;
                                change = _background.Height / 4;

                            }
                            else
                            {
                                // Moving down, the source rectangle is rebuilt from the group that
                                // followed the old selection. afterIndex was taken before layout,
                                // and its header now marks where the new content begins. The
                                // region shrinks from the bottom upward.
                                Group groupAfter = _groups[afterIndex];
                                bptdest.Location = groupAfter.Bounds.Location;
                                bptdest.Width = groupAfter.Bounds.Width;
                                if (_groupAfterSelected != null)
                                {
                                    bptdest.Height = _groupAfterSelected.Bounds.Bottom - bptdest.Y;
                                }
                                else
                                {
                                    bptdest.Height = ClientRectangle.Bottom - bptdest.Y - 2;
                                }
                                bptsource.X = _groupSelected.Bounds.X;
                                bptsource.Y = _groupSelected.Bounds.Bottom;
                                bptsource.Width = _groupSelected.Bounds.Width;
                                if (_groupAfterSelected != null)
                                {
                                    bptsource.Height = _groupAfterSelected.Bounds.Top - bptsource.Y;
                                }
                                else
                                {
                                    bptsource.Height = ClientRectangle.Bottom - bptsource.Y - 2;
                                }
                                destrf = bptsource;
                                last = bptsource.Bottom;
                                change = _background.Height / 4;
                            }

                            // Four frames with a 15 ms sleep each, so the animation blocks the UI
                            // thread for about 60 ms.
                            RectangleF drect = ClientRectangle;
                            RectangleF srect = ClientRectangle;
                            for (int i = 0; i < 4; i++)
                            {
                                if (rightToLeft)
                                {
                                    // Example: with the old tool area from 100 to 300 and a
                                    // background height of 200, change is 50. last goes 150, 200,
                                    // 250, then 300, which is clamped to 299. Each frame redraws
                                    // the new image above last and the shrinking old-image strip
                                    // below it.
                                    last += change;
                                    if (last > bptsource.Bottom - 1)
                                    {
                                        last = bptsource.Bottom - 1;
                                    }

                                    destrf.Y = last;
                                    destrf.Height = bptsource.Bottom - last;
                                    bptdest.Height = destrf.Height;
                                    drect.Height = last - ClientRectangle.Top;
                                    srect.Height = last - ClientRectangle.Top;
                                    srcg.DrawImage(desb, drect, srect, GraphicsUnit.Pixel);
                                }
                                else
                                {
                                    // Moving down, last starts at the old area's bottom and moves
                                    // up by change per frame, but never above bptsource.Y + 1.
                                    // This keeps destrf at least 1 pixel high.
                                    last -= change;
                                    if (last < bptsource.Y + 1)
                                    {
                                        last = bptsource.Y + 1;
                                    }

                                    destrf.Y = last;
                                    destrf.Height = bptsource.Bottom - last;
                                    bptdest.Height = destrf.Height;
                                }

                                // Moving up, the old snapshot is drawn into the shrinking strip.
                                // Moving down, the new image is drawn there instead.
                                srcg.DrawImage(rightToLeft ? srcbmp : desb, destrf, bptdest, GraphicsUnit.Pixel);
                                Thread.Sleep(15);
                            }
                            // srcg is disposed here, whether it came from the snapshot branch or
                            // was created just above. The scroll buttons that were visible before
                            // are then shown again.
                            srcg.Dispose();
                            if (tl)
                            {
                                _sbTopLeft.Visible = true;
                            }
                            if (br)
                            {
                                _sbBottomRight.Visible = true;
                            }
                        }
                    }
                }

                // Reached after a change to null, after an animated or handle-less change, and
                // also when the control is disposed. SelectedGroupChanged fires first, then
                // GroupChanged carries the now-current group.
                SelectedGroupChanged?.Invoke(this, EventArgs.Empty);
                Invalidate();
                if (GroupChanged != null)
                {
                    GroupChanged(this, new GroupChangedEventArgs(_groupSelected));
                }
            }
        }

        /// <summary>
        /// Group Collection
        /// </summary>
        [Browsable(false)]
        [Category("Groups")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        internal GroupCollection ToolGroups
        {
            get
            {
                // Created on first access, with this control as owner, so callers never see null
                // here.
                return _groups ?? (_groups = new GroupCollection(this));
            }
        }

        /// <summary>
        /// Style of the background.
        /// </summary>
        [Browsable(false)]
        [Category("Appearance")]
        [DefaultValue(typeof(BackgroundStyle), "Normal")]
        internal BackgroundStyle BackgroundStyle
        {
            get
            {
                return _backgroundStyle;
            }
            set
            {
                if (_backgroundStyle == value)
                {
                    return;
                }
                // Picture style needs a BackgroundImage at the time it is set. Otherwise the
                // setter throws and the old style stays.
                if (BackgroundStyle.Picture == value && null == this.BackgroundImage)
                {
                    throw new Exception("Background Image is null");
                }

                _backgroundStyle = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Flat look to the Groups.
        /// </summary>
        [Browsable(false)]
        [Category("Appearance")]
        [DefaultValue(true)]
        public bool FlatLook
        {
            get
            {
                return _flatLook;
            }
            // The new value is also pushed to the group collection, and layout runs again because
            // header sizes can depend on it.
            set
            {
                if (_flatLook == value)
                {
                    return;
                }
                _flatLook = value;
                _groups.FlatLook = value;
                PerformLayout();
                Invalidate();
            }
        }

        /// <summary>
        /// Scrolls the tools with the mouse wheel.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Each wheel notch moves the list by one tool. A negative delta scrolls down and a
            // positive one scrolls up. Events outside the client area are ignored after the base
            // handler runs.
            base.OnMouseWheel(e);
            if (!ClientRectangle.Contains(e.X, e.Y))
            {
                return;
            }
            if (e.Delta < 0)
            {
                // Scrolling down is allowed while tools remain below the last visible one or the
                // last layout reported overflow. _firstVisibleTool never passes _lastTool.
                if (_lastVisibleTool != _lastTool || _canScrollDown)
                {
                    if (_firstVisibleTool < _lastTool)
                    {
                        _firstVisibleTool++;
                        MoveScrollbar();
                        PerformLayout();
                        Invalidate();
                    }
                }
            }
            else
            {
                if (_firstVisibleTool > 0)
                {
                    _firstVisibleTool--;
                    MoveScrollbar();
                    PerformLayout();
                    Invalidate();
                }
            }
            OnMouseMove(e); // The mouse will be hovering over a new tool, so we need to simulate this.
        }

        /// <summary>
        /// Gradient start color
        /// </summary>
        [Browsable(false)]
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "White")]
        public Color GradientStartColor
        {
            get
            {
                return _gradientStartColor;
            }
            set
            {
                if (_gradientStartColor == value)
                {
                    return;
                }
                _gradientStartColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Border Styles to use
        /// </summary>
        [Browsable(false)]
        [Category("Appearance")]
        [DefaultValue(typeof(BorderStyle), "Normal")]
        internal BorderStyle BorderStyle
        {
            get
            {
                return _borderStyles;
            }
            set
            {
                if (_borderStyles == value)
                {
                    return;
                }
                _borderStyles = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gradient Stop color
        /// </summary>
        [Browsable(false)]
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Black")]
        public Color GradientEndColor
        {
            get
            {

                return _gradientEndColor;
            }
            set
            {
                if (_gradientEndColor == value)
                {
                    return;
                }
                _gradientEndColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Mouse Down for Drag and Drop
        /// </summary>
        internal bool IsMouseDown { get; set; }

        /// <summary>
        /// Bottom Right Scroll Button
        /// </summary>
        internal ScrollButton BottomRightScrollButton
        {
            // Created on first access with this control as parent. It is null whenever scroll
            // buttons are turned off, as in design mode.
            get
            {
                if (!_showScrollButtons)
                {
                    return null;
                }
                return _sbBottomRight ?? (_sbBottomRight = new ScrollButton(ScrollDirection.Bottom) { Parent = this });
            }
        }

        /// <summary>
        /// Top Left Scroll Button
        /// </summary>
        internal ScrollButton TopLeftScrollButton
        {
            get
            {
                if (!_showScrollButtons)
                {
                    return null;
                }
                return _sbTopLeft ?? (_sbTopLeft = new ScrollButton(ScrollDirection.Top) { Parent = this });
            }
        }


        /// <summary>
        /// For making the brushes.
        /// </summary>
        private Brush BackgroundBrush
        {
            // Returns a new brush on each access, either solid BackColor or a linear gradient
            // across the client rectangle. Picture and any other style throw, so Draw handles
            // Picture itself and uses this only for the three brush styles.
            get
            {
                switch (_backgroundStyle)
                {
                    case BackgroundStyle.Normal:
                        return new SolidBrush(BackColor);
                    case BackgroundStyle.GradientHorizontal:
                    case BackgroundStyle.GradientVertical:
                        LinearGradientMode mode = LinearGradientMode.Horizontal;
                        if (_backgroundStyle == BackgroundStyle.GradientVertical)
                        {
                            mode = LinearGradientMode.Vertical;
                        }

                        return new LinearGradientBrush(ClientRectangle, _gradientStartColor,
                                                       _gradientEndColor, mode);
                    default:
                        throw new InvalidEnumArgumentException("_backgroundStyle");
                }
            }
        }

        /// <summary>
        /// Handle Group Capture Window
        /// </summary>
        internal GroupCaptureHandle HandleGroupCapture
        {
            // Created on first access and reused. OnMouseDown shows it for an enabled group that
            // was pressed.
            get
            {
                return _handleGroupCapture ?? (_handleGroupCapture = new GroupCaptureHandle(this));
            }
        }

        /// <summary>
        /// Handle Tool Capture Form
        /// </summary>
        internal ToolCaptureHandle HandleToolCapture
        {
            get
            {
                return _handleToolCapture ?? (_handleToolCapture = new ToolCaptureHandle(this));
            }
        }

        /// <summary>
        /// Period in milliseconds of the drag auto-scroll timers. While a drag hovers over an edge
        /// strip, the list scrolls one tool about five times a second.
        /// </summary>
        const int SCROLL_TIMER_INTERVAL = 200;

        /// <summary>
        /// The timers tick into the same handlers as the scroll buttons, so a tick scrolls by one
        /// tool just like a click. They start disabled and are switched on by OnDragOver.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this._timerTopLeftScroll = new Timer(components);
            this._timerBottomRightScroll = new Timer(components);

            this._timerTopLeftScroll.Interval = SCROLL_TIMER_INTERVAL;
            this._timerTopLeftScroll.Tick += new System.EventHandler(this.TopLeftScrollButtonEventHandler);
            this._timerBottomRightScroll.Interval = SCROLL_TIMER_INTERVAL;
            this._timerBottomRightScroll.Tick += new System.EventHandler(this.BottomRightScrollButtonEventHandler);
            Name = "GroupListBar";
            Size = new System.Drawing.Size(150, 328);
        }

        /// <summary>
        /// OnSizeChanged(EventArgs e)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            // The design-mode scrollbar is resized to the control's height before the base handler
            // runs and layout is redone.
            if (null != _scrollbar)
            {
                _scrollbar.Height = Height;
            }
            base.OnSizeChanged(e);
            PerformLayout();
            Invalidate();
        }

        /// <summary>
        /// OnBackColorChanged(EventArgs e)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            Invalidate();
        }

        /// <summary>
        /// Dock Override to take care resizing when orientation changes.
        /// </summary>
        public override DockStyle Dock
        {
            get
            {
                return base.Dock;
            }
            set
            {
                // Switching between Top/Bottom docking and any other docking swaps width and
                // height to keep the long side in the docked direction. For example, a 150×328 bar
                // docked Left becomes 328×150 when docked Top. Changes within the same orientation
                // keep the size.
                if (Dock != value)
                {
                    DockStyle cur = Dock;
                    switch (cur)
                    {
                        case DockStyle.Top:
                        case DockStyle.Bottom:
                            if (value != DockStyle.Top && value != DockStyle.Bottom)
                            {
                                int tempsize = Size.Width;
                                Width = Height;
                                Height = tempsize;
                            }
                            break;
                        default:
                            if (value == DockStyle.Top || value == DockStyle.Bottom)
                            {
                                int tempsize = Size.Width;
                                Width = Height;
                                Height = tempsize;
                            }
                            break;
                    }
                    base.Dock = value;
                }
            }
        }

        /// <summary>
        /// Goes through the Selected setter, so a click on a header gets the slide animation and
        /// the change events.
        /// </summary>
        internal void GroupClicked(Group g)
        {
            Selected = g;
        }

        /// <summary>
        /// Hit Test to find the point x,y fall on
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public object HitTest(int x, int y)
        {
            // Checks the top header area, then the tool area, then the bottom header area. It
            // returns a Group, a Tool, a RectangleF drop strip, or null. In a header area a point
            // on the 1-pixel gap between headers returns the hovered group, which keeps hover
            // steady.
            if (_topLeft.Contains(x, y))
            {
                Group g = ToolGroups.FirstOrDefault(a => a.Visible && a.Bounds.Contains(x, y));
                return g ?? (_groupHover);
            }

            if (_background.Contains(x, y))
            {
                if (null == Selected)
                {
                    return null;
                }

                try
                {
                    // Only tools from _firstVisibleTool to _lastVisibleTool inclusive are tested.
                    // Tools are tested before drop strips, so a tool wins where the two overlap.
                    int count = _lastVisibleTool + 1;
                    Tool t;
                    for (int i = _firstVisibleTool; i < count; i++)
                    {
                        t = Selected.VisibleTools[i];
                        if (null != t)
                        {
                            RectangleF rec = t.HitTestBounds;
                            if (rec.Contains(x, y))
                            {
                                return t;
                            }
                        }
                    }

                    // Drag Over Indicators.
                    count = null != _betweenTools ? _betweenTools.Length : 0;
                    for (int i = 0; i < count; i++)
                    {
                        if (_betweenTools[i].Contains(x, y))
                        {
                            // Side effect: the matched strip index is stored in _dropIndicator,
                            // which Draw uses to shape the ends of the insertion marker.
                            _dropIndicator = i;
                            return _betweenTools[i];
                        }
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Just a focus error - no need to blow up. We can't stop it since this isn't multi-threaded.
                }
            }

            else if (_bottomRight.Contains(x, y))
            {
                Group g = ToolGroups.FirstOrDefault(a => a.Visible && a.Bounds.Contains(x, y));
                return g ?? (_groupHover);
            }
            return null;
        }

        /// <summary>
        /// OnMouseLeave
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Clears tool hover and restores the saved cursor, unless an internal drag is in
            // progress, so the dragged tool keeps its hover look. Group hover is cleared in either
            // case, and the design-mode scrollbar is hidden and its wheel redirect turned off.
            if (null != _scrollbar)
            {
                ScrollBarHost.Active = false;
            }
            if (null != _toolHover)
            {
                if (!_isInternalDragDrop)
                {
                    _toolHover.Hover = false;
                    _toolHover = null;

                    if (null != _cursorPrevious && Cursor != _cursorPrevious)
                    {
                        Cursor = _cursorPrevious;
                        _cursorPrevious = null;
                    }
                }
            }

            if (null != _groupHover)
            {
                _groupHover.Hover = false;
                _groupHover = null;
                if (null != _cursorPrevious && Cursor != Cursors.Default)
                {
                    Cursor = _cursorPrevious;
                    _cursorPrevious = null;
                }
            }

            _scrollbar?.Hide();
        }

        /// <summary>
        /// OnMouseEnter
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseEnter(EventArgs e)
        {

            base.OnMouseEnter(e);
            if (null != _scrollbar)
            {
                ScrollBarHost.Active = true;
            }
            _scrollbar?.Show();
        }

        /// <summary>
        /// OnMouseMove(MouseEventArgs e)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The pressed branch only decides whether to start a drag. Hover is tracked only while
            // no button is held.
            if (IsMouseDown)
            {
                // A drag of an enabled tool starts once the pointer leaves the system drag
                // rectangle. DoDragDrop blocks until the drop ends, and the press state is reset
                // afterwards.
                if ((Math.Abs(_pointInitial.X - e.X) > SystemInformation.DragSize.Width ||
                    Math.Abs(_pointInitial.Y - e.Y) > SystemInformation.DragSize.Height) && _mouseDownTool.Enabled)
                {
                    // Set before DoDragDrop so that OnDragOver, OnDragDrop and OnDragLeave, raised
                    // during the blocking call, treat this drag as internal.
                    _isInternalDragDrop = true;
                    DoDragDrop(_mouseDownTool.ToolboxItem, DragDropEffects.Copy | DragDropEffects.Move);
                    IsMouseDown = false;
                    _toolClick.Pressed = false;
                    _toolClick.Hover = false;
                }
            }
            else
            {
                // Any movement without a press ends internal-drag mode. The hit object then
                // decides which tool or group holds hover.
                _isInternalDragDrop = false;
                object test = HitTest(e.X, e.Y);
                if (null != test)
                {
                    if (test is Tool)
                    {
                        if (_toolHover != test)
                        {
                            if (null != _toolHover)
                            {
                                _toolHover.Hover = false;
                            }
                            // Only one tool holds hover at a time. The old one is cleared before
                            // the new one is set, and group hover and any hand cursor are dropped.
                            _toolHover = (Tool)test;
                            _toolHover.Hover = true;
                        }
                        if (null != _cursorPrevious && Cursor != _cursorPrevious)
                        {
                            Cursor = _cursorPrevious;
                            _cursorPrevious = null;
                        }
                        if (null != _groupHover)
                        {
                            _groupHover.Hover = false;
                            _groupHover = null;
                        }
                    }
                    else if (test is Group)
                    {
                        if (_groupHover != test)
                        {
                            if (null != _groupHover)
                            {
                                _groupHover.Hover = false;
                            }
                            _groupHover = (Group)test;
                            _groupHover.Hover = true;
                        }
                        // Headers show a hand cursor. The cursor in use before is saved once, so
                        // leaving the header restores it.
                        if (Cursor != Cursors.Hand)
                        {
                            _cursorPrevious = Cursor;
                            Cursor = Cursors.Hand;
                        }
                        if (null != _toolHover)
                        {
                            _toolHover.Hover = false;
                            _toolHover = null;
                        }
                    }
                }
                else
                {
                    if (null != _toolHover)
                    {
                        _toolHover.Hover = false;
                        _toolHover = null;

                        if (null != _cursorPrevious && Cursor != _cursorPrevious)
                        {
                            Cursor = _cursorPrevious;
                            _cursorPrevious = null;
                        }
                    }

                    if (null != _groupHover)
                    {
                        _groupHover.Hover = false;
                        _groupHover = null;
                        if (null != _cursorPrevious && Cursor != _cursorPrevious)
                        {
                            Cursor = _cursorPrevious;
                            _cursorPrevious = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// OnMouseDown(MouseEventArgs e)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button is handled here. Other buttons go to the base handler. Clicks
            // that hit nothing are ignored after focus is taken.
            if (e.Button != MouseButtons.Left)
            {
                base.OnMouseDown(e);
                return;
            }
            Focus();
            object test = HitTest(e.X, e.Y);
            if (null == test)
            {
                return;
            }

            // In design mode the hit object itself is passed as sender of DesignerSelection, so
            // handlers get the group, tool or strip rectangle.
            if (DesignMode && DesignerSelection != null)
            {
                DesignerSelection(test, EventArgs.Empty);
            }
            // An enabled header hands the press to the group capture handle and stops. Disabled
            // groups and strip rectangles fall through with no effect.
            if (test is Group && ((Group)test).Enabled)
            {
                HandleGroupCapture.Show((Group)test);
                return;
            }
            if (test is Tool && ((Tool)test).Enabled)
            {
                Tool g = (Tool)test;
                // In groups without Reorder the press goes to the tool capture handle. Otherwise
                // press state is recorded for OnMouseUp and OnMouseMove: the tool, click count,
                // source group, index and start point.
                if (!Selected.Reorder)
                {
                    if (g.Enabled)
                    {
                        HandleToolCapture.Show(g);
                    }
                }
                else
                {
                    _toolClick = g;

                    if (g.Enabled)
                    {
                        g.Pressed = true;
                    }

                    IsMouseDown = true;
                    _clicks = e.Clicks;
                    _mouseDownTool = g;
                    _groupMouseDown = _groupSelected;
                    // The index is taken in the full Tools list, not VisibleTools, because
                    // OnDragDrop inserts into and removes from Tools.
                    _mouseDownToolIndex = _groupSelected.Tools.IndexOf(_mouseDownTool);
                    _pointInitial.X = e.X;
                    _pointInitial.Y = e.Y;
                }
            }
        }

        /// <summary>
        /// OnMouseUp
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Does nothing unless OnMouseDown recorded a press in a reorderable group. A completed
            // drag has already cleared IsMouseDown.
            if (!IsMouseDown)
            {
                return;
            }
            _toolClick.Pressed = false;
            // A Button tool toggles Checked on a single click. A double click (_clicks of 2 or
            // more) leaves it unchanged.
            if (_toolClick is Button && _clicks < 2)
            {
                ((Button)_toolClick).Checked = !((Button)_toolClick).Checked;
            }
            // ToolClick is raised only for an enabled tool and when the release lies within the
            // system drag size of the press on at least one axis.
            if (Math.Abs(_pointInitial.X - e.X) < SystemInformation.DragSize.Width
                || Math.Abs(_pointInitial.Y - e.Y) < SystemInformation.DragSize.Height)
            {
                if (_toolClick.Enabled)
                {
                    RaiseToolClick(_toolClick, _clicks);
                }
            }
            _toolClick = null;
            IsMouseDown = false;
        }

        /// <summary>
        /// OnDragDrop
        /// </summary>
        /// <param name="drgevent"></param>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            // Only drops from this control's own drag are handled. Either way the timers stop and
            // any insertion marker is cleared before the target is worked out.
            base.OnDragDrop(drgevent);
            if (!_isInternalDragDrop)
            {
                return;
            }
            _isInternalDragDrop = false;
            _timerBottomRightScroll.Enabled = false;
            _timerTopLeftScroll.Enabled = false;
            if (!_dropIndicatorRectangle.IsEmpty)
            {
                _dropIndicatorRectangle = Rectangle.Empty;
                Invalidate(Rectangle.Round(_background));
            }

            Point pt = Point.Empty;
            pt.X = drgevent.X;
            pt.Y = drgevent.Y;
            // DragEventArgs gives screen coordinates, so the point is converted before hit
            // testing.
            pt = PointToClient(pt);

            object test = HitTest(pt.X, pt.Y);
            if (null != test)
            {
                if (test is RectangleF)
                {
                    RectangleF rect = (RectangleF)test;

                    // Bit 8 of KeyState is the Ctrl key. With Ctrl held the drop copies, and
                    // otherwise it moves.
                    drgevent.Effect = (8 & drgevent.KeyState) == 0 ? DragDropEffects.Move : DragDropEffects.Copy;

                    // The strip's index is found by comparing its rectangle with each entry in
                    // _betweenTools. Strip i lies just above visible tool i, and the last strip
                    // lies below the last tool.
                    int indicatorIndex = -1;
                    int btCount = _betweenTools.Length;
                    int betweenIndex = 0;
                    for (; betweenIndex < btCount; betweenIndex++)
                    {
                        if (rect == _betweenTools[betweenIndex])
                        {
                            indicatorIndex = betweenIndex;
                            break;
                        }
                    }

                    // A strip past the last visible tool means append, so it maps to Tools.Count.
                    // Any other strip maps its visible tool back to that tool's index in Tools.
                    if (indicatorIndex > _lastVisibleTool)
                    {
                        indicatorIndex = _groupSelected.Tools.Count;
                    }
                    else
                    {
                        indicatorIndex = _groupSelected.Tools.IndexOf(_groupSelected.VisibleTools[indicatorIndex]);
                    }
                    if (indicatorIndex > -1)
                    {
                        // Within the source group, dropping on the strip just above or just below
                        // the dragged tool would leave the order unchanged. Those drops fall
                        // through to DragDropError instead.
                        if (indicatorIndex != _mouseDownToolIndex && indicatorIndex != _mouseDownToolIndex + 1
                            || _groupSelected != _groupMouseDown)
                        {
                            if (indicatorIndex < _groupSelected.Tools.Count)
                            {
                                if (drgevent.Effect == DragDropEffects.Move)
                                {
                                    // Move inserts first and then removes the original. When the
                                    // insert lands before the original, the original has shifted
                                    // by one. For example, in A B C D, dragging D (index 3) to
                                    // strip 1 gives A D B C D, and the original D at 3 + 1 is
                                    // removed to leave A D B C.
                                    _groupSelected.Tools.Insert(indicatorIndex, _mouseDownTool);

                                    if (_groupSelected == _groupMouseDown)
                                    {
                                        if (indicatorIndex < _mouseDownToolIndex)
                                        {
                                            _groupSelected.Tools.RemoveAt(_mouseDownToolIndex + 1);
                                        }
                                        else
                                        {
                                            _groupSelected.Tools.RemoveAt(_mouseDownToolIndex);
                                        }
                                    }
                                    else
                                    {
                                        // Across groups the original is removed from the group it
                                        // was pressed in, using the index recorded on mouse down.
                                        _groupMouseDown.Tools.RemoveAt(_mouseDownToolIndex);
                                    }
                                }
                                else if (drgevent.Effect == DragDropEffects.Copy)
                                {
                                    // Copy inserts a clone, and the original stays where it was.
                                    Tool t = _mouseDownTool.Clone();
                                    _groupSelected.Tools.Insert(indicatorIndex, t);
                                }
                            }
                            else
                            {
                                // Appending uses the same remove rule as inserting. indicatorIndex
                                // equals the old Tools.Count, which is never below the source
                                // index, so the original is removed at its recorded index.
                                if (drgevent.Effect == DragDropEffects.Move)
                                {
                                    _groupSelected.Tools.Add(_mouseDownTool);

                                    if (_groupSelected == _groupMouseDown)
                                    {
                                        if (indicatorIndex < _mouseDownToolIndex)
                                        {
                                            _groupSelected.Tools.RemoveAt(_mouseDownToolIndex + 1);
                                        }
                                        else
                                        {
                                            _groupSelected.Tools.RemoveAt(_mouseDownToolIndex);
                                        }
                                    }
                                    else
                                    {
                                        _groupMouseDown.Tools.RemoveAt(_mouseDownToolIndex);
                                    }
                                }
                                else if (drgevent.Effect == DragDropEffects.Copy)
                                {
                                    Tool t = _mouseDownTool.Clone();
                                    _groupSelected.Tools.Add(t);
                                }
                            }
                            PerformLayout();
                            Invalidate();
                            return;
                        }
                    }
                    // Reached for a no-op drop or an unmatched strip. Subscribers to DragDropError
                    // are told, and no change is made.
                    if (null != DragDropError)
                    {
                        DragDropError(this, EventArgs.Empty);
                        return;
                    }
                }
            }
            else
            {
                drgevent.Effect = (8 & drgevent.KeyState) == 0 ? DragDropEffects.Move : DragDropEffects.Copy;
                // A drop on empty space below the tools appends. The comparison uses the last
                // index in Tools the same way as a strip drop.
                int lastInd = _groupSelected.Tools.Count - 1;
                // Example: dragging A in A B C (index 0) to empty space gives lastInd 2. A is
                // appended to make A B C A, and since 2 is not below 0 the original at 0 is
                // removed to leave B C A.
                if (drgevent.Effect == DragDropEffects.Move)
                {
                    _groupSelected.Tools.Add(_mouseDownTool);
                    if (_groupSelected == _groupMouseDown)
                    {
                        if (lastInd < _mouseDownToolIndex)
                        {
                            _groupSelected.Tools.RemoveAt(_mouseDownToolIndex + 1);
                        }
                        else
                        {
                            _groupSelected.Tools.RemoveAt(_mouseDownToolIndex);
                        }
                    }
                    else
                    {
                        _groupMouseDown.Tools.RemoveAt(_mouseDownToolIndex);
                    }
                }
                else if (drgevent.Effect == DragDropEffects.Copy)
                {
                    Tool t = _mouseDownTool.Clone();
                    _groupSelected.Tools.Add(t);
                }
                PerformLayout();
                Invalidate();
            }
        }

        /// <summary>
        /// OnDragOver
        /// </summary>
        /// <param name="drgevent"></param>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            // The effect starts as None, so a drop is refused unless a strip, or the space below
            // the last strip, accepts it further down.
            base.OnDragOver(drgevent);
            if (!_isInternalDragDrop)
            {
                return;
            }
            drgevent.Effect = DragDropEffects.None;
            Rectangle rect;
            Point pt = Point.Empty;
            pt.X = drgevent.X;
            pt.Y = drgevent.Y;
            pt = PointToClient(pt);

            // Each auto-scroll timer runs only while the pointer is inside its 8-pixel edge strip.
            // InternalLayout sets these strips only when scrolling that way is possible.
            if (_bottomRightScrollArea.Contains(pt.X, pt.Y))
            {
                if (!_timerBottomRightScroll.Enabled)
                {
                    _timerBottomRightScroll.Enabled = true;
                }
            }
            else
            {
                if (_timerBottomRightScroll.Enabled)
                {
                    _timerBottomRightScroll.Enabled = false;
                }
            }

            if (_topLeftScrollArea.Contains(pt.X, pt.Y))
            {
                if (!_timerTopLeftScroll.Enabled)
                {
                    _timerTopLeftScroll.Enabled = true;
                }
            }
            else
            {
                if (_timerTopLeftScroll.Enabled)
                {
                    _timerTopLeftScroll.Enabled = false;
                }
            }

            object test = HitTest(pt.X, pt.Y);
            if (null != test)
            {
                // Over a drop strip, tool hover is dropped, the marker moves to that strip and the
                // tool area is repainted to show it.
                if (test is RectangleF)
                {
                    if (null != _toolHover)
                    {
                        _toolHover.Hover = false;
                        _toolHover = null;
                    }

                    _dropIndicatorRectangle = (RectangleF)test;
                    drgevent.Effect = (8 & drgevent.KeyState) == 0 ? DragDropEffects.Move : DragDropEffects.Copy;
                    Invalidate(Rectangle.Round(_background));
                    return;
                }
                // Over a tool the marker is cleared and the effect stays None, so a tool itself is
                // not a drop target. Only the hovered tool changes.
                if (test is Tool)
                {
                    Tool t = (Tool)test;
                    if (!_dropIndicatorRectangle.IsEmpty)
                    {
                        _dropIndicatorRectangle = Rectangle.Empty;
                        Invalidate(Rectangle.Round(_background));
                    }
                    if (t != _toolHover)
                    {
                        if (_toolHover != null)
                        {
                            _toolHover.Hover = false;
                        }
                        _toolHover = t;
                        _toolHover.Hover = true;
                        return;
                    }
                }
                else
                {

                    if (!_dropIndicatorRectangle.IsEmpty)
                    {
                        _dropIndicatorRectangle = Rectangle.Empty;
                        Invalidate(Rectangle.Round(_background));
                    }

                    if (null != _toolHover)
                    {
                        _toolHover.Hover = false;
                        _toolHover = null;
                    }

                    // Hovering within a header, inset by 3 pixels, switches the selection to that
                    // group. A tool can be dragged into another group this way.
                    if (test is Group)
                    {
                        Group g = (Group)test;
                        if (g.Enabled)
                        {
                            rect = Rectangle.Round(g.Bounds);
                            rect.Inflate(-3, -3);
                            if (rect.Contains(pt))
                            {
                                Selected = g;
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                // Over empty space below the tools, the last strip is used. When the pointer is
                // below it, the append marker is shown and the drop is accepted.
                _dropIndicator = _betweenTools.Length - 1;
                RectangleF testing = _betweenTools[_dropIndicator];
                if (pt.Y > testing.Bottom)
                {
                    drgevent.Effect = (8 & drgevent.KeyState) == 0 ? DragDropEffects.Move : DragDropEffects.Copy;
                    _dropIndicatorRectangle = testing;
                    PerformLayout();
                    Invalidate(Rectangle.Round(_background));
                }
                else if (!_dropIndicatorRectangle.IsEmpty)
                {
                    _dropIndicatorRectangle = Rectangle.Empty;
                    Invalidate(Rectangle.Round(_background));
                }
                if (null != _toolHover)
                {
                    _toolHover.Hover = false;
                    _toolHover = null;
                }
            }
        }

        /// <summary>
        /// OnDragLeave
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDragLeave(EventArgs e)
        {
            // Leaving the control ends internal-drag mode, stops both timers and removes the
            // marker.
            base.OnDragLeave(e);
            if (!_isInternalDragDrop)
            {
                return;
            }
            _isInternalDragDrop = false;
            _timerBottomRightScroll.Enabled = false;
            _timerTopLeftScroll.Enabled = false;
            if (!_dropIndicatorRectangle.IsEmpty)
            {
                _dropIndicatorRectangle = Rectangle.Empty;
                Invalidate(Rectangle.Round(_background));
            }
        }

        /// <summary>
        /// InitLayout
        /// </summary>
        protected override void InitLayout()
        {
            // Lays out once when the control is first initialized, so the rectangles are set
            // before the first paint.
            base.InitLayout();
            PerformLayout();
        }

        /// <summary>
        /// OnLayout
        /// </summary>
        /// <param name="levent"></param>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            InternalLayout();
        }

        /// <summary>
        /// Rebuilds every cached rectangle from the groups, the selection and _firstVisibleTool. It
        /// returns at once on a disposed control.
        /// </summary>
        internal void InternalLayout()
        {
            if (IsDisposed)
            {
                return;
            }
            // Turns true once the selected group has been measured, so later headers count toward
            // the bottom area. The first visible header after the selection becomes
            // _groupAfterSelected.
            bool findBeforeAfter = false;

            // Default Sizes
            _sizeTopLeft = 0;
            _sizeBottomRight = 0;
            _groupAfterSelected = null;

            SizeF bt;

            foreach (Group g in ToolGroups)
            {
                // Each group is handed this control as owner during layout, including groups added
                // since the last pass.
                g.SetListControl(this);
                if (g.Visible)
                {
                    // Headers are measured on the offscreen surface against the client rectangle.
                    // When headers are hidden the size is empty, and each visible group still adds
                    // 1.
                    bt = _showGroupButton ? g.CalcSize(_graphics, ClientRectangle) : SizeF.Empty;
                    if (findBeforeAfter)
                    {
                        _sizeBottomRight += bt.Height + 1;
                    }
                    else
                    {
                        _sizeTopLeft += bt.Height + 1;
                    }

                    // Example: three visible headers 20 high with the second selected give a top
                    // area of 21 + 21 − 1 = 41 and a bottom area of 21.
                    if (g == _groupSelected)
                    {
                        findBeforeAfter = true;
                        _sizeTopLeft -= 1;
                    }
                    else if (findBeforeAfter && null == _groupAfterSelected)
                    {
                        _groupAfterSelected = g;
                    }
                }
            }

            // Default Rectangles
            _topLeft = ClientRectangle;
            // Without the design-mode scrollbar, everything is inset by 1 pixel to leave room for
            // the drawn border.
            if (null == _scrollbar)
            {
                _topLeft.Inflate(-1, -1);
            }
            _bottomRight = _topLeft;
            _background = _topLeft;

            // Changes to Rectangles
            _topLeft.Height = _sizeTopLeft;
            // The bottom header area is anchored to the bottom edge, and the tool background fills
            // the space between the two header areas.
            _bottomRight.Y = _bottomRight.Bottom - _sizeBottomRight;
            _bottomRight.Height = _sizeBottomRight;
            _background.Y = _topLeft.Bottom;
            if (_sizeBottomRight > 0)
            {
                _background.Height = _bottomRight.Y - _background.Y;
            }
            else
            {
                _background.Height = _background.Height - _background.Y;
            }
            if (null == _scrollbar)
            {
                _background.Inflate(-1, -1);
            }
            PointF pt = _topLeft.Location;
            // Headers are placed top-down from the top area. After the selected group, placement
            // jumps to the bottom area, so later headers stack from there.
            foreach (Group g in ToolGroups.Where(a => a.Visible))
            {
                g.Location = pt;
                bt = g.Size;
                pt.Y += bt.Height + 1;
                if (g == _groupSelected)
                {
                    pt = _bottomRight.Location;
                }
            }

            if (null != _scrollbar)
            {
                _scrollbar.Location = Point.Round(new PointF(_background.Right - _scrollbar.ThumbWidth, _background.Top));
            }
            // Tool placement runs only with a selection and a non-empty tool area. Otherwise the
            // else branch clears scroll state and hides both buttons.
            if (null != _groupSelected && !_background.IsEmpty)
            {
                // Runs before tools are placed, so any reduction of _firstVisibleTool takes effect
                // in this same pass.
                RecheckFirstVisibleTool(_graphics); // Recalcs first visible tool from end.

                // Find Visible Tools in the Group
                _groupSelected.FindVisibleTools();
                bool overFlow = false;

                pt = _background.Location;
                pt.Y += 2;
                SizeF size;
                Tool t;
                int count = _groupSelected.VisibleTools.Count;

                // There is one 2-pixel strip above each visible tool plus one below the last. The
                // array is rebuilt only when the tool count changes, and strips for scrolled-off
                // tools keep their old values.
                if (_betweenTools == null || (count + 1) != _betweenTools.Length)
                {
                    _betweenTools = new RectangleF[count + 1];
                }

                RectangleF btrect = _background;
                if (null == _scrollbar)
                {
                    btrect.Inflate(-1, -1);
                }

                // _lastVisibleTool starts at the last index and drops to the first overflowing
                // tool if one is found. With no tools the loop doesn't run.
                _lastTool = count - 1;
                _lastVisibleTool = _lastTool;
                for (int i = _firstVisibleTool; i < count; i++)
                {
                    t = _groupSelected.VisibleTools[i];
                    t.ParentControl = this;
                    t.Group = _groupSelected;

                    if (t.Visible)
                    {
                        _lastVisibleTool = i;
                        size = t.CalcSize(_graphics, btrect);

                        _betweenTools[i].Location = pt;
                        _betweenTools[i].Y -= i == _firstVisibleTool ? 2 : 2;
                        _betweenTools[i].Width = _background.Width;
                        _betweenTools[i].Height = i == _firstVisibleTool ? 2 : 2;

                        // The trailing strip is placed only when this is the last tool and either
                        // more than one tool exists or exactly one does. It sits directly below
                        // the tool's measured height.
                        if (i == _lastTool)
                        {
                            if (_lastTool != 0 || 1 == count)
                            {
                                _betweenTools[_lastTool + 1].Location = pt;
                                _betweenTools[_lastTool + 1].Y += size.Height;
                                _betweenTools[_lastTool + 1].Width = _background.Width;
                                _betweenTools[_lastTool + 1].Height = 2;
                            }
                        }

                        // Each tool gets the running position, and the next one starts at the
                        // integer part of this height plus a 2-pixel gap.
                        t.Location = pt;
                        pt.Y += (int)size.Height + 2;
                        if (!overFlow)
                        {
                            // The first tool whose bottom passes the tool area marks overflow and
                            // becomes _lastVisibleTool. Later tools are still placed but fall
                            // outside the clip Draw applies.
                            if (t.ToolBounds.Bottom > _background.Bottom)
                            {
                                overFlow = true;
                                _lastVisibleTool = i;
                            }
                        }
                    }
                }
                _canScrollDown = overFlow;
                // On overflow an 8-pixel strip at the bottom of the tool area becomes the
                // auto-scroll zone, and the down button sits 2 pixels in from the bottom-right
                // corner. It is shown only if it fits wholly inside the tool area.
                if (overFlow)
                {
                    _bottomRightScrollArea = _background;
                    _bottomRightScrollArea.Y = _bottomRightScrollArea.Bottom - 8;
                    _bottomRightScrollArea.Height = 8;

                    if (null != BottomRightScrollButton)
                    {
                        BottomRightScrollButton.Location = Point.Round(new PointF(_background.Right - BottomRightScrollButton.Width - 2, _background.Bottom - BottomRightScrollButton.Height - 2));

                        if (_background.Contains(BottomRightScrollButton.Bounds))
                        {
                            if (_showScrollButtons && !BottomRightScrollButton.Visible)
                            {
                                BottomRightScrollButton.Show();
                            }
                        }
                        else
                        {
                            if (BottomRightScrollButton.Visible)
                            {
                                BottomRightScrollButton.Hide();
                            }
                        }
                    }
                }
                else
                {
                    if (null != BottomRightScrollButton && BottomRightScrollButton.Visible)
                    {
                        BottomRightScrollButton.Hide();
                        _bottomRightScrollArea = RectangleF.Empty;
                    }
                }
                // Once scrolled past the first tool, an 8-pixel strip at the top becomes the
                // upward auto-scroll zone. The up button is placed 2 pixels in from the top-right
                // corner.
                if (_firstVisibleTool != 0)
                {
                    _topLeftScrollArea = _background;
                    _topLeftScrollArea.Height = 8;

                    if (null != TopLeftScrollButton)
                    {
                        TopLeftScrollButton.Location = Point.Round(new PointF(_background.Right - TopLeftScrollButton.Width - 2, _background.Top + 2));
                        if (_background.Contains(TopLeftScrollButton.Bounds))
                        {
                            if (!TopLeftScrollButton.Visible)
                            {
                                TopLeftScrollButton.Show();
                            }
                        }
                        else
                        {
                            if (TopLeftScrollButton.Visible)
                            {
                                TopLeftScrollButton.Hide();
                            }
                        }
                    }
                }
                else
                {
                    if (null != TopLeftScrollButton && TopLeftScrollButton.Visible)
                    {
                        TopLeftScrollButton.Hide();
                        _topLeftScrollArea = RectangleF.Empty;
                    }
                }
            }
            else
            {
                // Without a selected group or tool area, nothing can scroll. Both buttons are
                // hidden and both auto-scroll strips are emptied.
                _canScrollDown = false;
                if (null != BottomRightScrollButton && BottomRightScrollButton.Visible)
                {
                    BottomRightScrollButton.Hide();
                }
                _bottomRightScrollArea = RectangleF.Empty;
                if (null != TopLeftScrollButton && TopLeftScrollButton.Visible)
                {
                    TopLeftScrollButton.Hide();
                }
                _topLeftScrollArea = RectangleF.Empty;
            }
        }

        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="g"></param>
        private void Draw(Graphics g)
        {
            // Paints in this order: header area fills, group headers, border, tool background,
            // clipped tools, drop marker, and the empty-toolbox text. It is also used offscreen by
            // the Selected animation.
            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            g.SmoothingMode = SmoothingMode.HighQuality;

            if (_sizeTopLeft > 0 && g.IsVisible(_topLeft))
            {
                g.FillRectangle(SystemBrushes.Control, _topLeft);
            }
            if (_sizeBottomRight > 0 && g.IsVisible(_bottomRight))
            {
                g.FillRectangle(SystemBrushes.Control, _bottomRight);
            }
            if (_showGroupButton)
            {
                foreach (Group group in ToolGroups.Where(cr => cr.Visible))
                {
                    group.Draw(g);
                }
            }
            if (BorderStyle.Normal == _borderStyles)
            {
                ButtonRenderer.DrawBorder(g, ClientRectangle, new BorderPenDescriptor(SystemColors.ControlDark, 1f),
                                    new BorderPenDescriptor(SystemColors.ControlDark, 1f), new BorderPenDescriptor(SystemColors.ControlLightLight, 1f),
                                    new BorderPenDescriptor(SystemColors.ControlLightLight, 1f));
            }

            if (g.IsVisible(_background))
            {
                switch (_backgroundStyle)
                {
                    case BackgroundStyle.Normal:
                    case BackgroundStyle.GradientHorizontal:
                    case BackgroundStyle.GradientVertical:
                        g.FillRectangle(BackgroundBrush, _background);
                        break;

                    case BackgroundStyle.Picture:
                        if (null != BackgroundImage)
                        {
                            g.DrawImage(BackgroundImage, _background);
                        }
                        else
                        {
                            // A Picture style with no image left falls back to Normal for good, so
                            // later paints use the solid brush.
                            _backgroundStyle = BackgroundStyle.Normal;
                        }
                        break;
                }

                if (null != _groupSelected)
                {
                    RectangleF rtmp = _background;
                    // The clip keeps partly visible tools from painting over the header areas. It
                    // stays in effect for the drop marker as well.
                    g.IntersectClip(rtmp);
                    _groupSelected.DrawTools(g, _firstVisibleTool, _lastVisibleTool);

                    // The marker is an 8-point polygon: a bar inset 2 pixels at each side, moved
                    // down 4, with wedges 4 pixels up and down at both ends. The first strip has
                    // no upward wedge and the last has no downward one.
                    if (!_dropIndicatorRectangle.IsEmpty)
                    {
                        int btCount = _betweenTools.Length - 1;

                        rtmp = _dropIndicatorRectangle;
                        PointF[] pts = new PointF[8];
                        rtmp.Inflate(-2, 0);
                        rtmp.Offset(0, 4);
                        pts[0].X = rtmp.X + 6;
                        pts[0].Y = rtmp.Y;
                        if (_dropIndicator == 0)
                        {
                            pts[1].X = rtmp.X;
                            pts[1].Y = rtmp.Y;
                        }
                        else
                        {
                            pts[1].X = rtmp.X;
                            pts[1].Y = rtmp.Y - 4;
                        }

                        if (btCount == _dropIndicator)
                        {
                            pts[2].X = rtmp.X;
                            pts[2].Y = rtmp.Y;
                        }
                        else
                        {
                            pts[2].X = rtmp.X;
                            pts[2].Y = rtmp.Y + 4;
                        }
                        pts[3].X = rtmp.X + 6;
                        pts[3].Y = rtmp.Y;

                        pts[4].X = rtmp.Right - 6;
                        pts[4].Y = rtmp.Y;
                        if (_dropIndicator == 0)
                        {
                            pts[5].X = rtmp.Right;
                            pts[5].Y = rtmp.Y;
                        }
                        else
                        {
                            pts[5].X = rtmp.Right;
                            pts[5].Y = rtmp.Y - 4;
                        }
                        if (btCount == _dropIndicator)
                        {
                            pts[6].X = rtmp.Right;
                            pts[6].Y = rtmp.Y;
                        }
                        else
                        {
                            pts[6].X = rtmp.Right;
                            pts[6].Y = rtmp.Y + 4;
                        }
                        pts[7].X = rtmp.Right - 6;
                        pts[7].Y = rtmp.Y;
                        using (GraphicsPath p = new GraphicsPath(FillMode.Winding))
                        {
                            p.AddLines(pts);
                            g.FillPath(Brushes.Black, p);
                            g.DrawPath(Pens.Black, p);
                        }
                    }
                }
            }
            // With no groups at all, the empty-toolbox text is wrapped to the client width and
            // drawn centred at the top-left of the header area.
            if (ToolGroups.Count == 0)
            {
                string emptyText = Resources.CommonResources.ToolBoxEmptyText;
                Point p = Point.Round(_topLeft.Location);
                Size msize = TextRenderer.MeasureText(g, emptyText, Font, new Size(ClientRectangle.Width, 0),
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);

                TextRenderer.DrawText(g, emptyText, Font, new Rectangle(p, msize), ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            }
        }

        /// <summary>
        /// If the parent overrides drawing use this method instead,
        /// allows us to draw at appropriate times for initialization.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The base handler runs first, then the whole control is drawn onto the paint
            // Graphics.
            base.OnPaint(e);
            Draw(e.Graphics);
        }

        /// <summary>
        /// BottomRightScrollButtonEventHandler(object s, EventArgs e)
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void BottomRightScrollButtonEventHandler(object s, EventArgs e)
        {
            // Shared by the down button's click and the bottom auto-scroll timer's tick. Each call
            // scrolls one tool.
            ScrollDown(1);
        }

        /// <summary>
        /// TopLeftScrollButtonEventHandler(object s, EventArgs e)
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void TopLeftScrollButtonEventHandler(object s, EventArgs e)
        {
            // Shared by the up button's click and the top auto-scroll timer's tick. Each call
            // scrolls back one tool.
            ScrollUp(1);
        }

        /// <summary>
        /// ScrollUp(int amount)
        /// </summary>
        /// <param name="amount"></param>
        internal void ScrollUp(int amount)
        {
            // Does nothing when already at the top. Otherwise it subtracts amount and lays out
            // again, and RecheckFirstVisibleTool then pulls earlier tools back in if space is
            // left.
            if (_firstVisibleTool <= 0)
            {
                return;
            }
            _firstVisibleTool -= amount;
            PerformLayout();
            Invalidate();
        }

        /// <summary>
        /// ScrollDown(int amount)
        /// </summary>
        /// <param name="amount"></param>
        internal void ScrollDown(int amount)
        {
            // Stops when the first visible tool has reached the last tool. It also stops when
            // everything fits, the design-mode scrollbar is absent, and the down button is hidden.
            if ((_lastVisibleTool == _lastTool && _scrollbar == null && !BottomRightScrollButton.Visible) || _firstVisibleTool >= _lastTool)
            {
                return;
            }
            _firstVisibleTool += amount;
            PerformLayout();
            Invalidate();
        }

        /// <summary>
        /// RecheckFirstVisibleTool();
        /// Should prevent lots of empty space when visible is false
        /// </summary>
        /// <param name="gfx"></param>
        private void RecheckFirstVisibleTool(Graphics gfx)
        {
            // Measures every tool in Tools, with a 2-pixel gap each, and sums the heights from
            // _firstVisibleTool onward. If that leaves blank space, it moves the first visible
            // index back while the remaining gap exceeds the previous tool's height.
            float[] sizes = new float[_groupSelected.Tools.Count];
            float height = 0;
            float tmph = 0;

            for (int i = 0; i < _groupSelected.Tools.Count; i++)
            {
                tmph = _groupSelected.Tools[i].CalcSize(gfx, _background).Height + 2;
                sizes[i] = tmph;
                if (i >= _firstVisibleTool)
                {
                    height += tmph;
                }
            }

            if (_firstVisibleTool > 0 && _background.Height > height)
            {
                // Example: tool area 200 high, tools 30 each with the gap, first visible 5 of 7,
                // so height is 60 and diff is 138. Steps back to 4, 3, 2 and 1 leave diff at 18,
                // which is less than 30, so the loop stops at 1.
                float diff = _background.Height - height - 2;
                for (int i = _firstVisibleTool - 1; i >= 0; i--)
                {
                    if (diff > sizes[i] && _firstVisibleTool > 0)
                    {
                        _firstVisibleTool--;
                        MoveScrollbar();
                        height += sizes[i];
                        diff -= sizes[i];
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // When scroll buttons are enabled, each tool learns whether it should show its
            // per-tool scroll button, based on the total height just measured.
            if (_showScrollButtons)
            {
                SetScrollButtonVisibleForEachTool(height);
            }
        }

        /// <summary>
        /// All tools get the flag set when the list is scrolled or their combined height exceeds
        /// the tool area. Otherwise all get it cleared.
        /// </summary>
        private void SetScrollButtonVisibleForEachTool(float height)
        {
            if (_firstVisibleTool > 0 || _background.Height < height)
            {
                foreach (Tool t in _groupSelected.Tools)
                {
                    t.ScrollButtonVisible = true;
                }
            }
            else
            {
                foreach (Tool t in _groupSelected.Tools)
                {
                    t.ScrollButtonVisible = false;
                }
            }
        }

        /// <summary>
        /// Save all the settings.
        /// </summary>
        /// <param name="stream"></param>
        public void Save(Stream stream)
        {
            // Writes the stream's position as an Int64 header, then the border and background
            // styles, both colours as ARGB, the flat flag, and the group count. Each group then
            // writes its own data. Load must read the values in this exact order.
            BinaryWriter bw = new BinaryWriter(stream, Encoding.Unicode);
            long offset = stream.Position;
            bw.Write(offset);
            bw.Write((int)_borderStyles);
            bw.Write((int)_backgroundStyle);
            bw.Write(_gradientStartColor.ToArgb());
            bw.Write(_gradientEndColor.ToArgb());
            bw.Write(_flatLook);
            int groupcnt = _groups.Count;
            bw.Write(groupcnt);
            foreach (Group mygroup in _groups)
            {
                mygroup.Save(bw);
            }
        }

        /// <summary>
        /// Load all the settings.
        /// </summary>
        /// <param name="stream"></param>
        public void Load(Stream stream)
        {
            // Mirrors Save: it skips the Int64 header, restores the styles, colours and flag, then
            // creates and loads the counted groups. The reader is opened with leaveOpen so the
            // caller's stream is not closed.
            SuspendLayout();

            // Clearing through ToolGroups makes sure _groups exists before groups are added to it
            // directly below. Scroll and hover state is reset for the new content.
            ToolGroups.Clear();
            _groupSelected = null;
            _groupHover = null;
            _groupAfterSelected = null;
            _firstVisibleTool = 0;
            _lastVisibleTool = 0;

            BinaryReader br = new BinaryReader(stream, Encoding.Unicode, true);
            br.ReadInt64();
            _borderStyles = (BorderStyle)br.ReadInt32();
            _backgroundStyle = (BackgroundStyle)br.ReadInt32();
            _gradientStartColor = Color.FromArgb(br.ReadInt32());
            _gradientEndColor = Color.FromArgb(br.ReadInt32());
            _flatLook = br.ReadBoolean();
            int cnt = br.ReadInt32();
            for (int i = 0; i < cnt; i++)
            {
                Group g = new Group();
                g.Load(br);
                _groups.Add(g);
            }
            if (cnt > 0)
            {
                // The first loaded group is selected through the field, skipping animation and
                // events. ResumeLayout then lays out the new groups.
                _groupSelected = ToolGroups[0];
            }
            ResumeLayout();
        }

        /// <summary>
        /// ISupportInitialize Members
        /// </summary>
        public void BeginInit()
        {
        }

        /// <summary>
        /// ISupportInitialize Members
        /// </summary>
        public void EndInit()
        {
        }

        /// <summary>
        /// WndProc to handle the accessibility requests
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Answers accessibility requests. A WM_GETOBJECT for the UI Automation root object
            // returns the toolbox provider's result, and every other message goes to the base
            // handler.
            const int WM_GETOBJECT = 0x003D;
            const long UiaRootObjectId = -25;

            switch (m.Msg)
            {
                case WM_GETOBJECT:
                    // LParam is cut to its low 32 bits before the compare, so the root object id
                    // matches in both 32-bit and 64-bit processes.
                    if (unchecked((int)m.LParam.ToInt64()) == UiaRootObjectId)
                    {
                        m.Result = AutomationProviderHost.Instance.GetProviderResult(m.WParam, m.LParam,
                            "UIAutomationProviders.ToolboxProvider", this);
                        return;
                    }
                    break;
            }
            base.WndProc(ref m);
        }
    } //GroupList Class
} // Namespace
