/*
 * Renders a vertical toolbox of groups and tools and handles hovering, clicking, drag reordering
 * and scrolling over it. InternalLayout splits the client area into three regions. Headers up to
 * and including the selected group go in the top region, the rest in the bottom region, and the
 * selected group's tools fill the background between them. It also records the visible tool range
 * and the drop slots. Draw, HitTest and the mouse and drag handlers all read that layout state, so
 * a change must go through PerformLayout before painting or hit testing reflects it. Scrolling
 * moves the first visible tool index and lays out again, and the control persists itself either
 * through ISerializable or a binary Save/Load stream.
 */
using System;
using Microsoft.Win32;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Design.Resources;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design.Behavior;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
	#region class - GroupListbar
	/// <summary>
	/// Only styles, colours and the group collection are serialized; hover, selection and scroll
	/// state are rebuilt after restoring, with the first group selected.
	/// </summary>
	[Serializable]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DefaultEvent("ToolClick")]
	[ToolboxItem(false),
	ToolboxBitmap(typeof(GroupListbar)),
	Designer(typeof(GroupListbarDesigner))]
	public class GroupListbar : UserControl, ISerializable, ISupportInitialize
	{
        /// <summary>
        /// Created on first use by EditCaption and disposed with the control.
        /// </summary>
        private CaptionEditor _editor;

		/// <summary>
		/// Only read when BackgroundStyle is one of the gradient styles; CreateBackgroundBrush
		/// blends from start to end across the client rectangle.
		/// </summary>
		private Color _gradientStartColor = Color.White, 
			_gradientEndColor = Color.Black;
		/// <summary>
		/// Recomputed by InternalLayout. _topLeft holds the headers up to and including the
		/// selected group, _bottomRight the headers after it, and _background the tool area between
		/// them. The two scroll areas are 8-pixel strips at the edges of _background that start the
		/// auto-scroll timers during a drag.
		/// </summary>
		private RectangleF
			_bottomRight = RectangleF.Empty, 
			_topLeft = RectangleF.Empty, 
			_background = RectangleF.Empty, 
			_topLeftScrollArea = RectangleF.Empty, 
			_bottomRightScrollArea = RectangleF.Empty;
		private BackgroundStyle _backgroundStyle = BackgroundStyle.Normal;
		private BorderStyle _borderStyles = BorderStyle.Normal;
		private GroupCollection _groups = null;
		/// <summary>
		/// _groupAfterSelected is the first visible group below the selected one; its top edge
		/// bounds the tool area used by the selection animation.
		/// </summary>
		[NonSerialized]
		private Group 
			_groupSelected = null, 
			_groupHover = null, 
			_groupAfterSelected = null;
		/// <summary>
		/// Sum of header heights, each plus 1 pixel spacing, for the groups placed above and below
		/// the tool area.
		/// </summary>
		private float _sizeBottomRight = 0f, _sizeTopLeft = 0f;
		/// <summary>
		/// Drop slots: a 2-pixel strip above each laid-out tool plus one after the last, so the
		/// array length is VisibleTools.Count + 1 and indexes match VisibleTools.
		/// </summary>
		private RectangleF[] _betweenTools = null;
		/// <summary>
		/// Index of the drop slot last returned by HitTest; Draw uses it to tell the first and last
		/// slot apart when shaping the indicator.
		/// </summary>
		private int _dropIndicator = -1;
		private RectangleF _dropIndicatorRectangle = RectangleF.Empty;
		private ToolCapture _handleToolCapture = null;
		private GroupCapture _handleGroupCapture = null;
		private bool _flatLook = true;

		[NonSerialized]
		private Cursor _cursorPrevious = null;
		/// <summary>
		/// Click count captured on mouse down and passed to ToolClick on mouse up.
		/// </summary>
		private int _clicks = -1;
		[NonSerialized]
		private Tool _toolClick = null, _toolHover = null;
		/// <summary>
		/// The first three index into the selected group's VisibleTools, with _lastTool equal to
		/// Count - 1; _mouseDownToolIndex indexes the full Tools list.
		/// </summary>
		private int _firstVisibleTool = 0, _lastVisibleTool = 0, _lastTool = 0, _mouseDownToolIndex = -1;
		private Group _groupMouseDown = null;
		private Tool _mouseDownTool = null;
		private Point _pointInitial = Point.Empty;
		/// <summary>
		/// True only while a drag started by this control is in progress; the drag handlers return
		/// early otherwise, so drags from elsewhere are not handled here.
		/// </summary>
		private bool _isInternalDragDrop = false;
		/// <summary>
		/// Fixed value exposed through the Guid property.
		/// </summary>
		private readonly Guid _guidLicense = new Guid("{E46DBD5D-02EF-4CD9-A992-DD0262FCB947}");
		/// <summary>
		/// Both are turned off by the scrollbar constructor path.
		/// </summary>
		private bool _showGroupButton = true;
		private bool _showScrollButtons = true;

		[NonSerialized]
		private ScrollButton _sbTopLeft = null, _sbBottomRight = null;
		/// <summary>
		/// Exists only when the control was built with showScrollbar; many branches use its null
		/// check to choose the scrollbar or scroll-button behaviour.
		/// </summary>
		private ScrollBarControl _scrollbar = null;
		/// <summary>
		/// Set by InternalLayout when a laid-out tool extends past the bottom of the tool area;
		/// lets the mouse wheel keep scrolling in that case.
		/// </summary>
		private bool _canScrollDown = false;
		private global::System.Windows.Forms.Timer _timerTopLeftScroll;
		private global::System.Windows.Forms.Timer _timerBottomRightScroll;
		private global::System.ComponentModel.IContainer components;
		/// <summary>
		/// A 1x1 bitmap whose Graphics is used only for measuring during layout, so sizes can be
		/// computed before a window handle exists.
		/// </summary>
		private Bitmap _bitmap;
		private Graphics _graphics;

		#region Events
		[Category("Action")]
		[Browsable(false)]
		public event EventHandler<ToolClickEventArgs> ToolClick;

		[Category("Action")]
		[Browsable(false)]
		public event EventHandler<GroupChangedEventArgs> GroupChanged;

		[Category("Drag Drop")]
		[Browsable(false)]
		public event EventHandler DragDropError;

		[Category("Designer")]
		[Browsable(false)]
		public event EventHandler DesignerSelection;

		internal event EventHandler SelectedGroupChanged;
		#endregion

		#region .ctor
		/// <summary>
		/// The public constructor uses the scroll-button mode rather than the scrollbar.
		/// </summary>
		public GroupListbar() : this(false)
		{ }

		internal GroupListbar(bool showScrollbar)
		{
			// Created before InitializeComponent and any layout, because InternalLayout measures
			// groups and tools with _graphics.
			_bitmap = new Bitmap(1, 1);
			_graphics = Graphics.FromImage(_bitmap);

			// With user painting and double buffering, Draw paints the whole control; ResizeRedraw
			// repaints it after every resize.
			this.SetStyle(
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer |
				ControlStyles.UserPaint |
				ControlStyles.Selectable |
				ControlStyles.ResizeRedraw, true);
			InitializeComponent();
			this.Font = DefaultFontFactory.ApplicationDefaultFont;

			// The scroll-button getters create and parent the buttons on first access, so hooking
			// ButtonClick here is what builds them.
			if (!showScrollbar)
			{
				if (this.TopLeftScrollButton != null)
					this.TopLeftScrollButton.ButtonClick += new EventHandler(this.TopLeftScrollButtonEventHandler);
				if (this.BottomRightScrollButton != null)
					this.BottomRightScrollButton.ButtonClick += new EventHandler(this.BottomRightScrollButtonEventHandler);
			}
			else
			{
				this._scrollbar = new ScrollBarControl(this) { Parent = this, ThumbColor = Color.FromArgb(200, 200, 200), BackColor = Color.Transparent };
				// _background is still empty at this point, so the scrollbar starts at the top;
				// InternalLayout moves it to the right edge of the tool area.
				this._scrollbar.Location = Point.Round(new PointF(this.Right - this._scrollbar.Width, this._background.Top));
				// In scrollbar mode no headers are drawn or measured, so the header regions
				// collapse to zero height and the tool area fills the control.
				this._showGroupButton = false;
				this._showScrollButtons = false;
				this._borderStyles = BorderStyle.Flat;
				this._flatLook = true;
				// Paired with ScrollbarHost.Detach in Dispose.
				ScrollbarHost.Attach(this);
			}
		}

		/// <summary>
		/// Sums the heights of the tools scrolled off above, each plus the 2-pixel spacing used by
		/// layout. For example, with _firstVisibleTool = 2 and tool heights 20 and 24, the result
		/// is 22 + 26 = 48. Returns 0 with no selection or when the first index is out of range.
		/// </summary>
		internal float GetTopOffset()
		{
			if (this._groupSelected == null || this._firstVisibleTool >= this._groupSelected.VisibleTools.Count)
			{
				return 0.0f;
			}

			float offset = 0.0f;
			for (int i = 0; i < this._firstVisibleTool; i++)
			{
				offset += this._groupSelected.VisibleTools[i].ToolBounds.Height + 2.0f;
			}

			return offset;
		}

		/// <summary>
		/// Adds the scrolled-off height to the client-space bottom of the last visible tool to get
		/// the extent of the whole tool list; returns 0 with no selection or an out-of-range last
		/// index.
		/// </summary>
		internal float GetGroupHeight()
		{
			if (this._groupSelected == null || this._lastVisibleTool >= this._groupSelected.VisibleTools.Count)
			{
				return 0f;
			}

			float height = this.GetTopOffset() + this._groupSelected.VisibleTools[this._lastVisibleTool].ToolBounds.Bottom;

			return height;
		}

		internal float GetBackgroundHeight()
		{
			return this._background.Height;
		}

		/// <summary>
		/// Does nothing in scroll-button mode, where _scrollbar is null.
		/// </summary>
		private void MoveScrollbar()
		{
			this._scrollbar?.SetTopOffset(this.GetTopOffset());
		}

		/// <summary>
		/// Runs the default constructor first, so timers, buttons and the measuring surface exist
		/// before the saved values are applied. A SerializationException ends restoring early with
		/// whatever was read so far, and the control is invalidated in every case.
		/// </summary>
		protected GroupListbar(SerializationInfo info, StreamingContext context) : this(false)
		{
			try
			{
				this.SuspendLayout();
				this.ToolGroups.Clear();
				this._groupSelected = null;
				this._groupHover = null;
				this._groupAfterSelected = null;
				this._backgroundStyle = (BackgroundStyle)info.GetValue("backgroundStyle", typeof(BackgroundStyle));
				this._borderStyles = (BorderStyle)info.GetValue("borderStyles", typeof(BorderStyle));
				this._gradientStartColor = (Color)info.GetValue("gradientStartColor", typeof(Color));
				this._gradientEndColor = (Color)info.GetValue("gradientEndColor", typeof(Color));
				this.BackColor = (Color)info.GetValue("BackColor", typeof(Color));
				this.ForeColor = (Color)info.GetValue("ForeColor", typeof(Color));
				// Replaces the group collection wholesale with the deserialized one; the first
				// group, if any, becomes selected.
				this._groups = (GroupCollection)info.GetValue("Groups", typeof(GroupCollection));
				if (this.ToolGroups.Count > 0)
					this._groupSelected = this.ToolGroups[0];
				this.ResumeLayout();
			}
			catch (SerializationException)
			{
			}
			finally
			{
				this.Invalidate();
			}
		}

		/// <summary>
		/// The key names must match the ones read by the deserialization constructor.
		/// </summary>
		[SecurityCritical]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("backgroundStyle", this._backgroundStyle, typeof(BackgroundStyle));
			info.AddValue("borderStyles", this._borderStyles, typeof(BorderStyle));
			info.AddValue("gradientStartColor", this._gradientStartColor);
			info.AddValue("gradientEndColor", this._gradientEndColor);
			info.AddValue("BackColor", this.BackColor);
			info.AddValue("ForeColor", this.ForeColor);
			info.AddValue("Groups", this._groups);
		}

		/// <summary>
		/// The measuring Graphics is disposed before the bitmap it draws on. Scroll-button handlers
		/// are unhooked and the scrollbar host detached only in the branch matching how the control
		/// was built.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this._graphics?.Dispose();
				this._bitmap?.Dispose();

				if (components != null)
				{
					components.Dispose();
					components = null;
				}
				if (_groups != null)
					_groups.Clear();

				if (this._editor != null)
				{
					((System.ComponentModel.Component)this._editor).Dispose();
				}

				if (this.TopLeftScrollButton != null)
					this.TopLeftScrollButton.ButtonClick -= new EventHandler(this.TopLeftScrollButtonEventHandler);
				if (this.BottomRightScrollButton != null)
					this.BottomRightScrollButton.ButtonClick -= new EventHandler(this.BottomRightScrollButtonEventHandler);
				if (this._scrollbar != null)
					ScrollbarHost.Detach(this);
			}
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// Used by OnMouseUp to turn a completed press on a tool into a ToolClick event carrying
		/// the click count.
		/// </summary>
		internal void RaiseToolClick(Tool aTool, int numberClicks)
		{
			OnToolClicked(new ToolClickEventArgs(aTool, numberClicks));
		}

		internal void RaiseMouseLeave()
		{
			this.OnMouseLeave(EventArgs.Empty);
		}

		protected virtual void OnToolClicked(ToolClickEventArgs e)
		{
			if (ToolClick != null)
				ToolClick(this, e);
		}

		#region Properties - Public

		/// <summary>
		/// The index of the first visible tool in the selected group
		/// </summary>
		internal int FirstVisibleTool => this._firstVisibleTool;

		internal Guid Guid => _guidLicense;

		/// <summary>
		/// One caption editor per control, created lazily.
		/// </summary>
		internal CaptionEditor EditCaption
		{
			get { return this._editor ?? (this._editor = new CaptionEditor(this)); }
		}

		internal PointF Offset
		{
			get { return PointF.Empty; }
		}

		/// <summary>
		/// The getter auto-selects the first group when nothing is selected, which triggers a
		/// layout. The setter also plays a short slide animation between the old and new tool
		/// areas.
		/// </summary>
		[Category("Groups")]
		[Browsable(false)]
		internal Group Selected
        {
			get
			{
				if (_groupSelected == null && _groups != null && _groups.Count > 0)
				{
					_groupSelected = _groups[0];
					PerformLayout();
					Invalidate();
				}
				return _groupSelected;
			}
			set
			{
				// Clearing the selection re-lays out without animation and then raises the change
				// events below.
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
					// Setting the same group returns before any event, so SelectedGroupChanged and
					// GroupChanged fire only on an actual change.
					if (_groupSelected == value)
						return;

					if (!IsDisposed)
					{
						// With no previous selection, the new group is assigned and the setter
						// returns at the fsel check with no layout, animation or events.
						bool fsel = _groupSelected == null;
						RectangleF bound = RectangleF.Empty, selectedBounds = RectangleF.Empty;
						int oldIndex, newIndex;
						oldIndex = _groups.IndexOf(_groupSelected);
						int oldAfterIndex = _groups.IndexOf(_groupAfterSelected);
						newIndex = _groups.IndexOf(value);
						bool btl = false, brr = false;
						bool isMovingDown = false;
						// True when the new group sits earlier in the list than the old one. For
						// example, old index 3 and new index 1 means the tool area slides down
						// under the new header.
						if (oldIndex > newIndex)
							isMovingDown = true;
						Graphics graphics = null;
						Bitmap bmpListBar = null;
						SolidBrush back;
						// Visible scroll buttons are hidden so they do not appear in the
						// animation; the saved flags restore them after the frames are drawn.
						if (!fsel)
						{
							if (this._sbTopLeft != null)
							{
								btl = this._sbTopLeft.Visible;
								if (this._sbTopLeft.Visible)
									this._sbTopLeft.Visible = false;
							}
							if (this._sbBottomRight != null)
							{
								brr = this._sbBottomRight.Visible;
								if (this._sbBottomRight.Visible)
									this._sbBottomRight.Visible = false;
							}
							if (isMovingDown)
							{
								// Snapshot of the old layout, taken before the selection changes;
								// in the downward case it is the source image for the sliding
								// area.
								bmpListBar = IsHandleCreated ? new Bitmap(ClientRectangle.Width, ClientRectangle.Height, graphics = CreateGraphics()) : new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
								Graphics graphics2 = Graphics.FromImage(bmpListBar);
								back = new SolidBrush(BackColor);
								graphics2.FillRectangle(back, ClientRectangle);
								back.Dispose();
								Draw(graphics2);
								graphics2.Dispose();

								// bound is the old tool area, from the bottom of the old selected
								// header to the next header or the client bottom.
								bound.X = _groupSelected.Bounds.X;
								bound.Y = _groupSelected.Bounds.Bottom;
								bound.Width = _groupSelected.Bounds.Width;
								if (_groupAfterSelected != null)
									bound.Height = _groupAfterSelected.Bounds.Top - bound.Y;
								else
									bound.Height = ClientRectangle.Bottom - bound.Y;

								// selectedBounds is an equally placed region in the old snapshot,
								// starting at the bottom of the new header.
								selectedBounds.Location = value.Bounds.Location;
								selectedBounds.Y = value.Bounds.Bottom;
								selectedBounds.Width = value.Bounds.Width;
								if (_groupAfterSelected != null)
									selectedBounds.Height = _groupAfterSelected.Bounds.Top - selectedBounds.Y;
								else
									selectedBounds.Height = ClientRectangle.Bottom - selectedBounds.Y;
							}
						}

						_groupSelected = value;
						if (fsel)
							return;

						// The new group always starts scrolled to its first tool.
						_firstVisibleTool = 0;
						_lastVisibleTool = 0;

						// Lays out with the new selection before drawing the second snapshot br,
						// so br shows the final state.
						PerformLayout();

						if (IsHandleCreated)
						{
							if (graphics == null)
								graphics = CreateGraphics();
							// Snapshot of the new layout; it is recreated once if its size does
							// not match the client rectangle.
							Bitmap br = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, graphics);
							if (br.Width != ClientRectangle.Width || br.Height != ClientRectangle.Height)
							{
								br.Dispose();
								br = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, graphics);
							}
							Graphics graphics3 = Graphics.FromImage(br);
							back = new SolidBrush(BackColor);
							graphics3.FillRectangle(back, ClientRectangle);
							back.Dispose();
							Draw(graphics3);
							graphics3.Dispose();
							RectangleF bounds;
							float top;
							float scalex;
							RectangleF horizontalOffsetRectanlge, sourceRectangle;
							Group after;
							if (isMovingDown)
							{
								bounds = bound;
								top = bound.Top;
								// Each of the four frames moves the edge by a quarter of the tool
								// area height. For example, a 200-pixel tool area moves 50 pixels
								// per frame.
								scalex = this._background.Height / 4;
							}
							else
							{
								// For the upward case, the source region starts at the header that
								// followed the old selection, as placed by the new layout. bound
								// is measured in the new layout, and 2 pixels are kept clear at
								// the client bottom when no header follows.
								after = _groups[oldAfterIndex];
								selectedBounds.Location = after.Bounds.Location;
								selectedBounds.Width = after.Bounds.Width;
								if (_groupAfterSelected != null)
								{
									selectedBounds.Height = _groupAfterSelected.Bounds.Bottom - selectedBounds.Y;
								}
								else
								{
									selectedBounds.Height = ClientRectangle.Bottom - selectedBounds.Y - 2f;
								}
								bound.X = _groupSelected.Bounds.X;
								bound.Y = _groupSelected.Bounds.Bottom;
								bound.Width = _groupSelected.Bounds.Width;
								if (_groupAfterSelected != null)
								{
									bound.Height = _groupAfterSelected.Bounds.Top - bound.Y;
								}
								else
								{
									bound.Height = ClientRectangle.Bottom - bound.Y - 2f;
								}

								bounds = bound;
								top = bound.Bottom;
								scalex = this._background.Height / 4;
							}
							horizontalOffsetRectanlge = ClientRectangle;
							sourceRectangle = ClientRectangle;
							// Draws four frames 15 ms apart directly on the control, blocking the
							// UI thread for about 60 ms. Moving down, the edge advances from
							// bound.Top and is clamped to one pixel above bound.Bottom; the new
							// image is drawn above the edge and the shrinking old area below it.
							for (int count = 0; count < 4; ++count)
							{
								if (isMovingDown)
								{
									top += scalex;
									if (top > bound.Bottom - 1)
										top = bound.Bottom - 1;
									bounds.Y = top;
									bounds.Height = bound.Bottom - top;
									selectedBounds.Height = bounds.Height;
									horizontalOffsetRectanlge.Height = top - ClientRectangle.Top;
									sourceRectangle.Height = top - ClientRectangle.Top;
									graphics.DrawImage(br, horizontalOffsetRectanlge, sourceRectangle, GraphicsUnit.Pixel);
								}
								else
								{
									// Moving up, the edge starts at bound.Bottom and steps upward,
									// clamped one pixel below bound.Y, so the new snapshot region
									// grows from the bottom.
									top -= scalex;
									if (top < bound.Y + 1)
										top = bound.Y + 1;
									bounds.Y = top;
									bounds.Height = bound.Bottom - top;
									selectedBounds.Height = bounds.Height;
								}

								graphics.DrawImage(isMovingDown ? bmpListBar : br, bounds, selectedBounds, GraphicsUnit.Pixel);

								System.Threading.Thread.Sleep(15);

							}

							// This Graphics was either created for the first snapshot or created
							// just above, so it is disposed here in both cases.
							graphics.Dispose();
							br?.Dispose();
							bmpListBar?.Dispose();

							if (btl)
								this._sbTopLeft.Visible = true;
							if (brr)
								this._sbBottomRight.Visible = true;
						}
					}
				}

				// SelectedGroupChanged is raised before the repaint request and before the public
				// GroupChanged event.
				this.SelectedGroupChanged?.Invoke(this, EventArgs.Empty);
				
				Invalidate();
				if (GroupChanged != null)
				{
					GroupChanged(this, new GroupChangedEventArgs(_groupSelected));
				}
			}
		}

		/// <summary>
		/// Gets a collection of <see cref="Group"/> object.
		/// </summary>
		[Browsable(false)]
		[Category("Groups")]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		internal GroupCollection ToolGroups
		{
			// The collection is created on first access and bound to this control.
			get { return _groups ?? (_groups = new GroupCollection(this)); }
		}

		/// <summary>
		/// Gets or sets the background style of the background color.
		/// </summary>
		[Browsable(false)]
		[Category("Appearance")]
		[DefaultValue(typeof(BackgroundStyle), "Normal")]
		internal BackgroundStyle BackgroundStyle  {

			get {return _backgroundStyle;}
			// Picture is only accepted while BackgroundImage is set. If the image disappears
			// later, Draw falls back to Normal.
			set
			{
				if (_backgroundStyle == value)
					return;
				if (value == BackgroundStyle.Picture)
				{
					if (this.BackgroundImage == null)
						throw new Exception("Background Image is null");
				}
				_backgroundStyle = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the boolean value whether a flat sytle should be enabled.
		/// </summary>
		[Browsable(false)]
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool FlatLook
		{

			get {return _flatLook;}
			// Propagated to every group, then the control re-lays out because header sizes can
			// depend on it.
			set
			{
				if (_flatLook == value)
					return;
				_flatLook = value;
				_groups.FlatLook = value;
				PerformLayout();
				Invalidate();
			}
		}

		/// <summary>
		/// Each wheel notch moves exactly one tool, whatever the Delta magnitude; a negative Delta
		/// scrolls down. OnMouseMove is called at the end so hover follows the tools that moved
		/// under the pointer.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel (e);
			if (!this.ClientRectangle.Contains(e.X, e.Y))
				return;
			if (e.Delta < 0)
			{
				// Scrolling down is allowed while tools remain below or the last layout
				// overflowed, and never past the last tool.
				if ((_lastVisibleTool != _lastTool || _canScrollDown) && _firstVisibleTool < _lastTool)
				{
					_firstVisibleTool++;
					this.MoveScrollbar();
					PerformLayout();
					Invalidate();
				}
			}
			else
			{
				if (_firstVisibleTool > 0)
				{
					_firstVisibleTool--;
					this.MoveScrollbar();
					PerformLayout();
					Invalidate();
				}
			}
			OnMouseMove(e);
		}

		/// <summary>
		/// Gets or sets the background starting color.
		/// </summary>
		[Browsable(false)]
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "White")]
		public Color GradientStartColor
		{

			get {return _gradientStartColor;}
			set
			{
				if (_gradientStartColor == value)
					return;
				_gradientStartColor = value;
				Invalidate();
			}
		}

		[Browsable(false)]
		[Category("Appearance")]
		[DefaultValue(typeof(BorderStyle), "Normal")]
		internal BorderStyle BorderStyle
		{

			get {return _borderStyles;}
			set
			{
				if (_borderStyles == value)
					return;
				_borderStyles = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the background ending color.
		/// </summary>
		[Browsable(false)]
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Black")]
		public Color GradientEndColor
		{

			get {return _gradientEndColor;}
			set
			{
				if (_gradientEndColor == value)
					return;
				_gradientEndColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Set only on a left press over an enabled tool in a reorderable group, and cleared on
		/// mouse up or when a drag starts.
		/// </summary>
		internal bool IsMouseDown { get; set; } = false;

		/// <summary>
		/// Gets the scroll button for tools located at the bottom.
		/// </summary>
		internal ScrollButton BottomRightScrollButton
		{
			// Returns null when scroll buttons are disabled; otherwise the button is created once,
			// parented to this control, and reused.
			get
			{
				if (!this._showScrollButtons)
					return(null);
				return(this._sbBottomRight ?? (this._sbBottomRight = new ScrollButton(ScrollDirection.Bottom)
				{
					Parent = this
				}));
			}
		}

		/// <summary>
		/// Gets the scroll button for tools located at the top.
		/// </summary>
		internal ScrollButton TopLeftScrollButton
		{
			get
			{
				if (!this._showScrollButtons)
					return(null);
				return(this._sbTopLeft ?? (this._sbTopLeft = new ScrollButton(ScrollDirection.Top)
				{
					Parent = this
				}));
			}
		}
		#endregion

		#region Methods - private

		/// <summary>
		/// The caller owns and disposes the brush. Picture is not handled here and would throw, so
		/// Draw paints pictures itself.
		/// </summary>
		private Brush CreateBackgroundBrush()
		{
			switch (_backgroundStyle)
			{
				case BackgroundStyle.Normal:
					return new SolidBrush(BackColor);
				case BackgroundStyle.GradientHorizontal:
				case BackgroundStyle.GradientVertical:
					LinearGradientMode mode = LinearGradientMode.Horizontal;
					if (_backgroundStyle == BackgroundStyle.GradientVertical)
						mode = LinearGradientMode.Vertical;
					return new LinearGradientBrush(ClientRectangle, _gradientStartColor,
						_gradientEndColor, mode);
				default:
					throw new InvalidEnumArgumentException("_backgroundStyle");
			}
		}

		/// <summary>
		/// Created on first use and reused for every later press on a group header.
		/// </summary>
		internal GroupCapture HandleGroupCapture
		{
			get
			{
				GroupCapture capture = _handleGroupCapture;
				if (capture == null)
				{
					return this._handleGroupCapture = new GroupCapture(this);
				}
				return capture;
			}
		}

		/// <summary>
		/// Created on first use and reused for presses on tools in groups that do not allow
		/// reordering.
		/// </summary>
		internal ToolCapture HandleToolCapture
		{
			get
			{
				ToolCapture capture = _handleToolCapture;
				if (capture == null)
				{
					return this._handleToolCapture = new ToolCapture(this);
				}
				return capture;
			}
		}

		/// <summary>
		/// Both timers tick every 200 ms and reuse the scroll-button handlers, so hovering a scroll
		/// strip during a drag scrolls one tool per tick.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new global::System.ComponentModel.Container();
			this._timerTopLeftScroll = new global::System.Windows.Forms.Timer(this.components);
			this._timerBottomRightScroll = new global::System.Windows.Forms.Timer(this.components);
			this._timerTopLeftScroll.Interval = 200;
			this._timerTopLeftScroll.Tick += new global::System.EventHandler(this.TopLeftScrollButtonEventHandler);
			this._timerBottomRightScroll.Interval = 200;
			this._timerBottomRightScroll.Tick += new global::System.EventHandler(this.BottomRightScrollButtonEventHandler);
			this.Name = "GroupListBar";
			this.Size = new System.Drawing.Size(150, 328);
		}

		/// <summary>
		/// The scrollbar's height is matched to the control before the base event and the relayout.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			if (this._scrollbar != null)
				this._scrollbar.Height = this.Height;

			base.OnSizeChanged(e);
			PerformLayout();
			Invalidate();
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			Invalidate();
		}

		/// <summary>
		/// Switching between a horizontal dock (Top or Bottom) and any other dock swaps width and
		/// height. For example, 150x328 docked Left becomes 328x150 when set to Top; changes within
		/// the same family keep the size.
		/// </summary>
		public override DockStyle Dock
		{
			get
			{
				return base.Dock;
			}
			set
			{
				if (this.Dock != value)
				{
					DockStyle dstyle = this.Dock;
					switch (dstyle)
					{
						case DockStyle.Top:
						case DockStyle.Bottom:
							if (value != DockStyle.Top && value != DockStyle.Bottom)
							{
								int i = this.Size.Width;
								this.Width = this.Height;
								this.Height = i;
							}
							break;

						default:
							if (value == DockStyle.Top || value == DockStyle.Bottom)
							{
								int i2 = this.Size.Width;
								this.Width = this.Height;
								this.Height = i2;
							}
							break;
					}
					base.Dock = value;
				}
			}
		}
		#endregion

		#region Mouse Interactions

		internal void GroupClicked(Group group)
		{
			Selected = group;
		}

		/// <summary>
		/// Returns the object under a client point: a Group in either header region, a Tool or a
		/// drop-slot RectangleF in the tool area, or null. In the header regions a miss returns the
		/// current hover group, which keeps hover stable across gaps. A slot hit also stores its
		/// index in _dropIndicator.
		/// </summary>
		public object HitTest(int x, int y)
		{
			if (_topLeft.Contains(x, y))
			{
				return ToolGroups.FirstOrDefault(g => (g.Visible && g.Bounds.Contains(x, y))) ?? _groupHover;
			}
			else if (_background.Contains(x, y))
			{
				// Reading Selected here can auto-select the first group and trigger a layout.
				if (Selected == null)
					return null;
				try
				{
					Tool tool;
					int i, j;
					// The range is inclusive of _lastVisibleTool, which can be a partly shown tool
					// at the bottom.
					for (i = _firstVisibleTool, j = _lastVisibleTool + 1; i < j; ++i)
					{
						tool = Selected.VisibleTools[i];
						if (tool != null)
						{
							RectangleF bounds = tool.HitTestBounds;
							if (bounds.Contains(x, y))
								return tool;
						}
					}
					// Slots are checked only after the tools, so a tool's hit area wins wherever
					// the two overlap.
					j = _betweenTools != null ? _betweenTools.Length : 0;
					for (i = 0; i < j; i++)
					{
						if (_betweenTools[i].Contains(x, y))
						{
							_dropIndicator = i;
							return _betweenTools[i];
						}
					}
				}
				catch (ArgumentOutOfRangeException)
				{
				}
			}
			else if (_bottomRight.Contains(x, y))
			{
				return ToolGroups.FirstOrDefault(g => (g.Visible && g.Bounds.Contains(x, y))) ?? _groupHover;
			}
            return null;
		}

		/// <summary>
		/// During an internal drag the tool hover state is kept, so drag feedback is not reset when
		/// the pointer leaves.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			if (this._scrollbar != null)
				ScrollbarHost.Active = false;

			if (_toolHover != null)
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
			if (_groupHover != null)
			{
				_groupHover.Hover = false;
				_groupHover = null;
				if (null != _cursorPrevious && Cursor != Cursors.Default)
				{
					Cursor = _cursorPrevious;
					_cursorPrevious = null;
				}
			}
			this._scrollbar?.Hide();
		}

		/// <summary>
		/// In scrollbar mode, entering the control activates the host and shows the scrollbar;
		/// leaving hides it again.
		/// </summary>
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			if (this._scrollbar != null)
				ScrollbarHost.Active = true;
			this._scrollbar?.ShowScrollbar();
		}

		/// <summary>
		/// Works in two modes. While a reorderable tool is pressed, a drag starts once the pointer
		/// moves more than the system drag size on either axis. Otherwise the handler tracks hover
		/// over tools and headers.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.IsMouseDown)
			{
				if ((Math.Abs(_pointInitial.X - e.X) > SystemInformation.DragSize.Width ||
					Math.Abs(_pointInitial.Y - e.Y) > SystemInformation.DragSize.Height) &&
					_mouseDownTool.Enabled == true)
				{
					_isInternalDragDrop = true;
					// DoDragDrop blocks until the drop or cancel completes, so the press state
					// below is cleared only after the drag handlers have run.
					DoDragDrop(_mouseDownTool.ToolboxItem, DragDropEffects.Copy | DragDropEffects.Move);
					IsMouseDown = false;
					_toolClick.Pressed = false;
					_toolClick.Hover = false;
				}
			}
			else
			{
				// Any move without a press ends the internal-drag flag, so later drag events from
				// outside are ignored.
				_isInternalDragDrop = false;
				object o = this.HitTest(e.X, e.Y);
				if (o != null)
				{
					if (o is Tool)
					{
						if (_toolHover != o)
						{
							if (_toolHover != null)
								_toolHover.Hover = false;

							_toolHover = (Tool)o;
							_toolHover.Hover = true;
						}
						if (null != _cursorPrevious && Cursor != _cursorPrevious)
						{
							Cursor = _cursorPrevious;
							_cursorPrevious = null;
						}
						if (_groupHover != null)
						{
							_groupHover.Hover = false;
							_groupHover = null;
						}
					}
					else if (o is Group)
					{
						if (_groupHover != o)
						{
							if (_groupHover != null)
								_groupHover.Hover = false;

							_groupHover = (Group)o;
							_groupHover.Hover = true;
						}

						// Shows a hand cursor over headers and remembers the previous cursor, so
						// it can be restored when the pointer moves onto a tool or empty space.
						if (Cursor != Cursors.Hand)
						{
							_cursorPrevious = Cursor;
							Cursor = Cursors.Hand;
						}
						if (_toolHover != null)
						{
							_toolHover.Hover = false;
							_toolHover = null;
						}
					}
				}
				else
				{
					if (_toolHover != null)
					{
						_toolHover.Hover = false;
						_toolHover = null;
						if (null != _cursorPrevious && Cursor != _cursorPrevious)
						{
							Cursor = _cursorPrevious;
							_cursorPrevious = null;
						}
					}
					if (_groupHover != null)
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
		/// Only left presses are handled here, and the control takes focus first. In design mode
		/// DesignerSelection is raised with the hit object as sender, and normal handling then
		/// continues.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				base.OnMouseDown(e);
				return;
			}
			this.Focus();
			object o = HitTest(e.X, e.Y);
			if (o == null)
				return;

			if (base.DesignMode)
			{
				if (this.DesignerSelection != null)
					this.DesignerSelection(o, EventArgs.Empty);
			}

			if (o is Group && ((Group)o).Enabled)
			{
				this.HandleGroupCapture.Show((Group)o);
			}
			else if (o is Tool && ((Tool)o).Enabled)
			{
				Tool tool = (Tool)o;
				// Groups without reordering pass the tool to the capture helper. Reorderable
				// groups record the press so OnMouseMove can start a drag or OnMouseUp can report
				// a click.
				if (!Selected.Reorder)
				{
					if (tool.Enabled)
						HandleToolCapture.Show(tool);
				}
				else
				{
					_toolClick = tool;
					if (tool.Enabled)
						tool.Pressed = true;
					IsMouseDown = true;
					_clicks = e.Clicks;
					_mouseDownTool = tool;
					_groupMouseDown = _groupSelected;
					// An index into the full Tools list, used after a drop to remove the original
					// tool.
					_mouseDownToolIndex = _groupSelected.Tools.IndexOf(_mouseDownTool);
					_pointInitial.X = e.X;
					_pointInitial.Y = e.Y;
				}
			}
		}

		/// <summary>
		/// A single click toggles Checked on Button tools, while a double click (_clicks of 2)
		/// leaves it unchanged. ToolClick is raised for enabled tools when the pointer moved less
		/// than the drag size on either axis.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!IsMouseDown)
				return;

			_toolClick.Pressed = false;
			if (_toolClick is Button && _clicks < 2)
				(_toolClick as Button).Checked = !(_toolClick as Button).Checked;
			if (Math.Abs(_pointInitial.X - e.X) < SystemInformation.DragSize.Width ||
				Math.Abs(_pointInitial.Y - e.Y) < SystemInformation.DragSize.Height)
			{
				if (_toolClick.Enabled)
					this.RaiseToolClick(_toolClick, _clicks);
			}
			_toolClick = null;
			IsMouseDown = false;
		}

		/// <summary>
		/// Handles only drags started by this control. It clears scroll timers and indicator state,
		/// then moves or copies the dragged tool into the slot under the drop point, or appends it
		/// when nothing was hit.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop(drgevent);
			if (!_isInternalDragDrop) return;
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
			pt = base.PointToClient(pt);

			object o;
			o = HitTest(pt.X, pt.Y);
			if (o != null)
			{
				if (o is RectangleF)
				{
					RectangleF rect = (RectangleF)o;

					// Bit 8 of KeyState is the Ctrl key: held means copy, otherwise move.
					drgevent.Effect = ((drgevent.KeyState & 8) == 0) ?
						DragDropEffects.Move : DragDropEffects.Copy;

					int index = -1;
					int length = _betweenTools.Length;
					int i = 0;
					for (; i < length; i++)
					{
						if (rect == _betweenTools[i])
						{
							index = i;
							break;
						}
					}
					// A slot past the last visible tool appends at the end. Any other slot's
					// VisibleTools index is mapped to its position in the full Tools list.
					if (index > _lastVisibleTool)
					{
						index = _groupSelected.Tools.Count;
					}
					else
					{
						index = _groupSelected.Tools.IndexOf(_groupSelected.VisibleTools[index]);
					}
					// A move into the slot just above or just below the dragged tool in the same
					// group would leave the order unchanged. For example, with the dragged tool at
					// index 3, slots 3 and 4 are rejected and raise DragDropError instead.
					if (index > -1 && (index != _mouseDownToolIndex && index != _mouseDownToolIndex + 1 || _groupSelected != _groupMouseDown))
					{
						if (index < _groupSelected.Tools.Count)
						{
							if (drgevent.Effect == DragDropEffects.Move)
							{
								// The tool is inserted first and the original removed after. If it
								// was inserted before the original, the original shifted down by
								// one. For example, moving index 5 to 2 inserts at 2 and then
								// removes index 6.
								_groupSelected.Tools.Insert(index, _mouseDownTool);
                                if (_groupSelected == _groupMouseDown)
                                {
                                    if (index < _mouseDownToolIndex)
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
								// Copy inserts a clone and leaves the dragged tool in place.
								Tool tool = _mouseDownTool.Clone();
								_groupSelected.Tools.Insert(index, tool);
							}
						}
						else
						{
							if (drgevent.Effect == DragDropEffects.Move)
							{
								// Here index is at least Count, so within the same group the
								// original is removed at its unchanged index.
								_groupSelected.Tools.Add(_mouseDownTool);
                                if (_groupSelected == _groupMouseDown)
                                {
                                    if (index < _mouseDownToolIndex)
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
								Tool tool = _mouseDownTool.Clone();
								_groupSelected.Tools.Add(tool);
							}
						}

						PerformLayout();
						Invalidate();
						return;
					}
					if (this.DragDropError != null)
						this.DragDropError(this, EventArgs.Empty);
				}
			}
			else
			{
				// Nothing was hit, so the drop appends to the end of the selected group. index
				// equals VisibleTools.Count and only decides which position the original is
				// removed from.
				drgevent.Effect = ((drgevent.KeyState & 8) == 0) ?
					DragDropEffects.Move : DragDropEffects.Copy;
				int index = _betweenTools.Length - 1;
				if (drgevent.Effect == DragDropEffects.Move)
				{
					_groupSelected.Tools.Add(_mouseDownTool);
                    if (_groupSelected == _groupMouseDown)
                    {
                        if (index < _mouseDownToolIndex)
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
					Tool tool = _mouseDownTool.Clone();
					_groupSelected.Tools.Add(tool);
				}

				PerformLayout();
				Invalidate();
			}
		}

		/// <summary>
		/// The Effect stays None unless the pointer is over a drop slot or below the last one.
		/// Scroll timers run only while the pointer is in the 8-pixel strips, and the indicator and
		/// hover state are refreshed each call.
		/// </summary>
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			base.OnDragOver(drgevent);
			if (!_isInternalDragDrop) return;
			drgevent.Effect = DragDropEffects.None;
			Point p = Point.Empty;
			p.X = drgevent.X;
			p.Y = drgevent.Y;
			p = base.PointToClient(p);

			if (this._bottomRightScrollArea.Contains(p.X, p.Y))
			{
				if (_timerBottomRightScroll.Enabled == false)
					_timerBottomRightScroll.Enabled = true;
			}
			else if (this._timerBottomRightScroll.Enabled)
				this._timerBottomRightScroll.Enabled = false;
			if (this._topLeftScrollArea.Contains(p.X, p.Y))
			{
				if (_timerTopLeftScroll.Enabled == false)
					_timerTopLeftScroll.Enabled = true;
			}
			else if (_timerTopLeftScroll.Enabled)
				_timerTopLeftScroll.Enabled = false;

			object o = HitTest(p.X, p.Y);
			if (o != null)
			{
				if (o is RectangleF)
				{
					if (_toolHover != null)
					{
						_toolHover.Hover = false;
						_toolHover = null;
					}
					// The hovered slot becomes the drop indicator, and only the tool area is
					// repainted.
					_dropIndicatorRectangle = (RectangleF)o;
					drgevent.Effect = ((drgevent.KeyState & 8) == 0) ?
						DragDropEffects.Move : DragDropEffects.Copy;
					Invalidate(Rectangle.Round(_background));
				}
				else if (o is Tool)
				{
					Tool tool = (Tool)o;
					if (!_dropIndicatorRectangle.IsEmpty)
					{
						_dropIndicatorRectangle = Rectangle.Empty;
						Invalidate(Rectangle.Round(_background));
					}

					if (tool != _toolHover)
					{
						if (_toolHover != null)
							_toolHover.Hover = false;
						_toolHover = tool;
						_toolHover.Hover = true;
					}
				}
				else
				{
					if (!_dropIndicatorRectangle.IsEmpty)
					{
						_dropIndicatorRectangle = Rectangle.Empty;
						Invalidate(Rectangle.Round(_background));
					}
					if (_toolHover != null)
					{
						_toolHover.Hover = false;
						_toolHover = null;
					}
					// Dragging over an enabled header, at least 3 pixels inside its edge, selects
					// that group with its animation, so tools can be dropped into another group.
					if (o is Group)
					{
						Group group = (Group)o;
						if (group.Enabled)
						{
							Rectangle rect = Rectangle.Round(group.Bounds);
							rect.Inflate(-3, -3);
							if (rect.Contains(p))
							{
								this.Selected = group;
							}
						}
					}
				}
			}
			else
			{
				// With nothing hit, a point below the last slot is treated as a drop at the end
				// and shows the trailing indicator.
				_dropIndicator = _betweenTools.Length - 1;
				RectangleF rect = _betweenTools[_dropIndicator];
				if (p.Y > rect.Bottom)
				{
					drgevent.Effect = ((drgevent.KeyState & 8) == 0) ?
						DragDropEffects.Move : DragDropEffects.Copy;
					_dropIndicatorRectangle = rect;
					PerformLayout();
					Invalidate(Rectangle.Round(_background));
				}
				else
				{
					if (!_dropIndicatorRectangle.IsEmpty)
					{
						_dropIndicatorRectangle = Rectangle.Empty;
						Invalidate(Rectangle.Round(_background));
					}
				}
				if (_toolHover != null)
				{
					_toolHover.Hover = false;
					_toolHover = null;
				}
			}
		}

		/// <summary>
		/// Leaving during an internal drag clears the flag, so a later drop event here does
		/// nothing. It also stops auto-scroll and removes the indicator.
		/// </summary>
		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);
			if (!_isInternalDragDrop)
				return;
			_isInternalDragDrop = false;
			_timerBottomRightScroll.Enabled = false;
			_timerTopLeftScroll.Enabled = false;
			if (!_dropIndicatorRectangle.IsEmpty)
			{
				_dropIndicatorRectangle = Rectangle.Empty;

				Invalidate(Rectangle.Round(_background));
			}
		}
		#endregion

		#region Destination Area

		protected override void InitLayout()
		{
			base.InitLayout();
			PerformLayout();
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			InternalLayout();
		}

		/// <summary>
		/// Runs in four passes: measure visible headers into the top or bottom group, derive the
		/// three regions, place the headers, then lay out the selected group's tools, drop slots,
		/// overflow state and scroll controls. Every geometry field read by drawing and hit testing
		/// is rebuilt here.
		/// </summary>
		internal void InternalLayout()
		{
			if (base.IsDisposed)
				return;

			bool flag = false;
			this._sizeTopLeft = 0f;
			this._sizeBottomRight = 0f;
			this._groupAfterSelected = null;

			foreach (Group group in this.ToolGroups)
			{
				group.SetListControl(this);
				if (group.Visible)
				{
					// Without header buttons every group measures as empty, so both header regions
					// collapse to zero height.
					SizeF size = this._showGroupButton ? group.CalcSize(this._graphics, this.ClientRectangle) : SizeF.Empty;
					if (flag)
						this._sizeBottomRight += (size.Height + 1);
					else
						this._sizeTopLeft += (size.Height + 1f);

					if (group == this._groupSelected)
					{
						flag = true;
						// One pixel of spacing is taken off the top region at the selected header.
						// For example, two 20-pixel headers ending with the selected one give 21 +
						// 21 - 1 = 41.
						this._sizeTopLeft--;
					}
					else if (flag && this._groupAfterSelected == null)
					{
						this._groupAfterSelected = group;
					}
				}
			}
			// Without a scrollbar, all regions are inset by one pixel to leave room for the
			// border.
			this._topLeft = this.ClientRectangle;
			if (this._scrollbar == null)
				this._topLeft.Inflate(-1f, -1f);
			this._bottomRight = this._topLeft;
			this._background = this._topLeft;
			this._topLeft.Height = this._sizeTopLeft;
			// The bottom region is anchored to the bottom edge of the inset rectangle.
			this._bottomRight.Y = this._bottomRight.Bottom - this._sizeBottomRight;
			this._bottomRight.Height = this._sizeBottomRight;
			this._background.Y = this._topLeft.Bottom;

			if (this._sizeBottomRight > 0)
				this._background.Height = this._bottomRight.Y - this._background.Y;
			else
			{
				// With no headers below, the tool area runs down from the top region. For example,
				// with the inset rectangle at Y=1, Height=326 and a 41-pixel top region, the area
				// gets Y=42 and Height 284.
				this._background.Height -= this._background.Y;
			}
			if (this._scrollbar == null)
				this._background.Inflate(-1f, -1f);
			PointF location = this._topLeft.Location;

			// Headers are stacked one pixel apart, and placement jumps to the bottom region after
			// the selected header.
			foreach (Group group in this.ToolGroups.Where(g => g.Visible))
			{
				group.Location = location;
				SizeF size = group.Size;
				location.Y += size.Height + 1;
				if (group == this._groupSelected)
					location = this._bottomRight.Location;
			}

			if (this._scrollbar != null)
				this._scrollbar.Location = Point.Round(new PointF(this._background.Right - this._scrollbar.ThumbWidth, this._background.Top));

			if (this._groupSelected != null && !this._background.IsEmpty)
			{
				// May scroll back up when space is left at the bottom, before the visible tool
				// list is rebuilt.
				this.RecheckFirstVisibleTool(this._graphics);
				this._groupSelected.FindVisibleTools();

				bool overflow = false;
				location = this._background.Location;
				location.Y += 2f;
				int num = this._groupSelected.VisibleTools.Count;
				// Reallocated only when the visible tool count changes; otherwise the existing
				// entries are overwritten.
				if (this._betweenTools == null || num + 1 != this._betweenTools.Length)
					this._betweenTools = new RectangleF[num + 1];
				RectangleF rectangle = this._background;

				if (this._scrollbar == null)
					rectangle.Inflate(-1f, -1f);

				// _lastVisibleTool starts at the last tool and is narrowed to the first tool that
				// overflows.
				this._lastTool = num - 1;
				this._lastVisibleTool = this._lastTool;
				for (int i = _firstVisibleTool; i < num; i++)
				{
					Tool tool = this._groupSelected.VisibleTools[i];
					tool.ParentControl = this;
					tool.Group = this._groupSelected;
					if (tool.Visible)
					{
						this._lastVisibleTool = i;
						SizeF size = tool.CalcSize(this._graphics, rectangle);
						this._betweenTools[i].Location = location;
						// Each slot sits 2 pixels above its tool's top and is 2 pixels high.
						this._betweenTools[i].Y -= (i == this._firstVisibleTool) ? 2 : 2;
						this._betweenTools[i].Width = this._background.Width;
						this._betweenTools[i].Height = (i == this._firstVisibleTool) ? 2 : 2;

						// The trailing slot goes right under the last tool, at its measured
						// height.
						if (i == this._lastTool)
						{
							if (_lastTool != 0 || 1 == num)
							{
								_betweenTools[_lastTool + 1].Location = location;
								_betweenTools[_lastTool + 1].Y += size.Height;
								_betweenTools[_lastTool + 1].Width = _background.Width;
								_betweenTools[_lastTool + 1].Height = 2;
							}
						}
						tool.Location = location;
						// Each tool advances the position by its truncated height plus 2 pixels of
						// spacing.
						location.Y += (int)size.Height + 2;

						// The first tool whose bottom passes the tool area becomes the last
						// visible one, shown partly. Tools after it are still positioned.
						if (!overflow && tool.ToolBounds.Bottom > this._background.Bottom)
						{
							overflow = true;
							this._lastVisibleTool = i;
						}
					}
				}
				this._canScrollDown = overflow;
				if (overflow)
				{
					// The bottom auto-scroll strip and button exist only when tools overflow; the
					// button is shown only if it fits inside the tool area.
					this._bottomRightScrollArea = this._background;
					this._bottomRightScrollArea.Y = (this._bottomRightScrollArea.Bottom - 8);
					this._bottomRightScrollArea.Height = 8f;
					if (BottomRightScrollButton != null)
					{
						BottomRightScrollButton.Location = Point.Round(new PointF(this._background.Right - this.BottomRightScrollButton.Width - 2, this._background.Bottom - this.BottomRightScrollButton.Height - 2));
						if (this._background.Contains(BottomRightScrollButton.Bounds))
						{
							if (this._showScrollButtons && !this.BottomRightScrollButton.Visible)
								this.BottomRightScrollButton.Show();
						}
						else if (this.BottomRightScrollButton.Visible)
							this.BottomRightScrollButton.Hide();
					}
				}
				else if (this.BottomRightScrollButton != null && this.BottomRightScrollButton.Visible)
				{
					this.BottomRightScrollButton.Hide();
					this._bottomRightScrollArea = RectangleF.Empty;
				}
				// The top strip and button exist only when scrolled; each branch returns, so
				// nothing after this block runs for a selected group.
				if (this._firstVisibleTool != 0)
				{
					this._topLeftScrollArea = this._background;
					this._topLeftScrollArea.Height = 8f;
					if (this.TopLeftScrollButton != null)
					{
						this.TopLeftScrollButton.Location = Point.Round(new PointF(this._background.Right - this.TopLeftScrollButton.Width - 2, this._background.Top + 2));
						if (this._background.Contains(this.TopLeftScrollButton.Bounds))
						{
							if (!this.TopLeftScrollButton.Visible)
								this.TopLeftScrollButton.Show();
						}
						else if (this.TopLeftScrollButton.Visible)
							this.TopLeftScrollButton.Hide();
					}
					return;
				}
				else if (this.TopLeftScrollButton != null && this.TopLeftScrollButton.Visible)
				{
					this.TopLeftScrollButton.Hide();
					this._topLeftScrollArea = RectangleF.Empty;
					return;
				}

				return;
			}
			else
			{
				// With no selection or an empty tool area, all scroll state and buttons are
				// cleared.
				this._canScrollDown = false;
				if (this.BottomRightScrollButton != null && this.BottomRightScrollButton.Visible)
					this.BottomRightScrollButton.Hide();
				this._bottomRightScrollArea = RectangleF.Empty;
				if (this.TopLeftScrollButton != null && this.TopLeftScrollButton.Visible)
					this.TopLeftScrollButton.Hide();
				this._topLeftScrollArea = RectangleF.Empty;
			}
		}
		#endregion

		#region Drawing
		/// <summary>
		/// Used both for normal painting and for the off-screen snapshots of the selection
		/// animation. It paints header regions, headers, border, background, then the clipped tools
		/// and drop indicator, and finally a message when there are no groups.
		/// </summary>
		private void Draw(Graphics graphics)
		{
			graphics.SmoothingMode = SmoothingMode.HighQuality;
			if (_sizeTopLeft > 0 && graphics.IsVisible(this._topLeft))
			{
				graphics.FillRectangle(SystemBrushes.Control, this._topLeft);
			}
			if (_sizeBottomRight > 0 && graphics.IsVisible(this._bottomRight))
			{
				graphics.FillRectangle(SystemBrushes.Control, this._bottomRight);
			}
			if (this._showGroupButton)
			{
				foreach (Group group in this.ToolGroups.Where(g => g.Visible))
				{
					group.Draw(graphics);
				}
			}
			if (this._borderStyles == BorderStyle.Normal)
			{
				BorderRenderer2.DrawBorder(graphics, ClientRectangle,
					new BorderPen(SystemColors.ControlDark, 1f),
					new BorderPen(SystemColors.ControlDark, 1f),
					new BorderPen(SystemColors.ControlLightLight, 1f),
					new BorderPen(SystemColors.ControlLightLight, 1f));
			}
			if (graphics.IsVisible(this._background))
			{
				switch (this._backgroundStyle)
				{
					case BackgroundStyle.GradientHorizontal:
					case BackgroundStyle.GradientVertical:
					case BackgroundStyle.Normal:
						using (Brush brush = CreateBackgroundBrush())
                        {
							graphics.FillRectangle(brush, this._background);
                        }
						break;

					case BackgroundStyle.Picture:
						if (this.BackgroundImage != null)
							graphics.DrawImage(this.BackgroundImage, this._background);
						else
							_backgroundStyle = BackgroundStyle.Normal;
						break;
				}
				if (_groupSelected != null)
				{
					if (graphics.IsVisible(this._background))
					{
						RectangleF rect = _background;
						// Clipping to the tool area keeps partly visible tools from painting over
						// the headers.
						graphics.IntersectClip(rect);
						_groupSelected.DrawTools(graphics, _firstVisibleTool, _lastVisibleTool);
						if (!_dropIndicatorRectangle.IsEmpty)
						{
							// The indicator is a bar 2 pixels inside the slot and 4 pixels lower,
							// with 4-pixel spikes at both ends. The upward spikes are flattened at
							// the first slot and the downward spikes at the last.
							int _dropLast = _betweenTools.Length - 1;
							rect = _dropIndicatorRectangle;
							PointF[] points = new PointF[8];

							rect.Inflate(-2, 0);
							rect.Offset(0, 4);
							points[0].X = rect.X + 6;
							points[0].Y = rect.Y;
							if (_dropIndicator == 0)
							{
								points[1].X = rect.X;
								points[1].Y = rect.Y;
							}
							else
							{
								points[1].X = rect.X;
								points[1].Y = rect.Y - 4;
							}
							if (_dropLast == _dropIndicator)
							{
								points[2].X = rect.X;
								points[2].Y = rect.Y;
							}
							else
							{
								points[2].X = rect.X;
								points[2].Y = rect.Y + 4;
							}
							points[3].X = rect.X + 6;
							points[3].Y = rect.Y;
							points[4].X = rect.Right - 6;
							points[4].Y = rect.Y;
							if (_dropIndicator == 0)
							{
								points[5].X = rect.Right;
								points[5].Y = rect.Y;
							}
							else
							{
								points[5].X = rect.Right;
								points[5].Y = rect.Y - 4;
							}
							if (_dropLast == _dropIndicator)
							{
								points[6].X = rect.Right;
								points[6].Y = rect.Y;
							}
							else
							{
								points[6].X = rect.Right;
								points[6].Y = rect.Y + 4;
							}
							points[7].X = rect.Right - 6;
							points[7].Y = rect.Y;
                            using (GraphicsPath path = new GraphicsPath(FillMode.Winding))
                            {
                                path.AddLines(points);
                                graphics.FillPath(Brushes.Black, path);
                                graphics.DrawPath(Pens.Black, path);
                            }
                        }
					}
				}
			}
            if (this.ToolGroups.Count == 0)
            {
                // Text with no groups is measured for the client width with word wrap and drawn
                // from the top-left of the header region.
                string text = CommonResources.ToolBoxEmptyText;
                Point pt = Point.Round(this._topLeft.Location);
                Size size = TextRenderer.MeasureText(graphics, text, this.Font, new Size(this.ClientRectangle.Width, 0),
                    TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                TextRenderer.DrawText(graphics, text, this.Font, new Rectangle(pt, size), this.ForeColor,
                    TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Draw(e.Graphics);
		}

		#endregion

		#region Scrolling


		private void BottomRightScrollButtonEventHandler(object sender, EventArgs e)
		{
			ScrollDown(1);
		}

		private void TopLeftScrollButtonEventHandler(object sender, EventArgs e)
		{
			ScrollUp(1);
		}

		/// <summary>
		/// Does nothing when already at the first tool; otherwise layout, including
		/// RecheckFirstVisibleTool, settles the final position.
		/// </summary>
		internal void ScrollUp(int steps)
		{
			if (this._firstVisibleTool <= 0)
			{
				return;
			}
			this._firstVisibleTool -= steps;
			this.PerformLayout();
			this.Invalidate();
		}

		/// <summary>
		/// Returns without scrolling when everything fits (no overflow, no scrollbar, bottom button
		/// hidden) or when the first visible tool is already the last tool.
		/// </summary>
		internal void ScrollDown(int steps)
		{
			if (_lastVisibleTool == _lastTool && _scrollbar == null && !BottomRightScrollButton.Visible ||
				_firstVisibleTool >= _lastTool)
			{
				return;
			}

			this._firstVisibleTool += steps;
			this.PerformLayout();
			Invalidate();
		}

		/// <summary>
		/// Measures each tool with 2 pixels of spacing. After a resize or removal leaves space
		/// below, it scrolls back up while a whole earlier tool fits strictly inside the surplus.
		/// For example, a 200-pixel area with 120 pixels shown leaves a surplus of 78. A 40-pixel
		/// tool fits, leaving 38, and the next 40-pixel tool stops the loop.
		/// </summary>
		void RecheckFirstVisibleTool(Graphics graphics)
		{
			float[] heightOfTools = new float[_groupSelected.Tools.Count];
			float visibleToolHeight = 0.0f;
			float height = 0.0f;
			for (int i = 0; i < _groupSelected.Tools.Count; i++)
			{
				height = _groupSelected.Tools[i].CalcSize(graphics, this._background).Height + 2;
				heightOfTools[i] = height;
				if (i >= _firstVisibleTool)
					visibleToolHeight += height;
			}
			if (_firstVisibleTool > 0 && _background.Height > visibleToolHeight)
			{
				float surplus = _background.Height - visibleToolHeight - 2;
				for (int i = _firstVisibleTool - 1; i >= 0; i--)
				{
					if (surplus > heightOfTools[i] && _firstVisibleTool > 0)
					{
						this._firstVisibleTool--;
						MoveScrollbar();
						visibleToolHeight += heightOfTools[i];
						surplus -= heightOfTools[i];
					}
					else
						break;
				}
			}
			if (_showScrollButtons)
				this.SetScrollButtonVisibleForEachTool(visibleToolHeight);
		}

		/// <summary>
		/// Every tool in the group gets the same flag: true when scrolled or when the tools are
		/// taller than the area.
		/// </summary>
		private void SetScrollButtonVisibleForEachTool(float visibleToolHeight)
		{
			if (_firstVisibleTool > 0 || _background.Height < visibleToolHeight)
			{
				foreach (object tool in _groupSelected.Tools)
				{
					(tool as Tool).ScrollButtonVisible = true;
				}
			}
			else
			{
				foreach (object tool in _groupSelected.Tools)
				{
					(tool as Tool).ScrollButtonVisible = false;
				}
			}
		}
		#endregion

		/// <summary>
		/// Writes, in order: the stream start position, border style, background style, both
		/// gradient colours as ARGB, the flat flag, the group count and then each group. Load must
		/// read the same order. The writer is not disposed, so the stream stays open for the
		/// caller.
		/// </summary>
		public void Save(Stream stream)
		{
			BinaryWriter br = new BinaryWriter(stream, System.Text.UnicodeEncoding.Unicode);
			long l = stream.Position;
			br.Write(l);
			br.Write((int)_borderStyles);
			br.Write((int)_backgroundStyle);
			br.Write(_gradientStartColor.ToArgb());
			br.Write(_gradientEndColor.ToArgb());
			br.Write(_flatLook);
			int count = _groups.Count;
			br.Write(count);
			foreach (Group group in _groups)
				group.Save(br);
		}

		/// <summary>
		/// Resets selection, hover and scroll state, then reads the fields in the order Save wrote
		/// them. The first value is read and discarded, and the first loaded group becomes
		/// selected. The reader leaves the stream open.
		/// </summary>
		public void Load(Stream stream)
		{
			this.SuspendLayout();
			this.ToolGroups.Clear();
			this._groupSelected = null;
			this._groupHover = null;
			this._groupAfterSelected = null;
			this._firstVisibleTool = 0;
			this._lastVisibleTool = 0;
			BinaryReader br = new BinaryReader(stream, System.Text.UnicodeEncoding.Unicode, true);

			br.ReadInt64();
			_borderStyles = (BorderStyle)br.ReadInt32();
			_backgroundStyle = (BackgroundStyle)br.ReadInt32();
			_gradientStartColor = Color.FromArgb(br.ReadInt32());
			_gradientEndColor = Color.FromArgb(br.ReadInt32());
			this._flatLook = br.ReadBoolean();
			int count = br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				Group group = new Group();
				group.Load(br);
				_groups.Add(group);
			}
			if (count > 0)
				_groupSelected = ToolGroups[0];
			this.ResumeLayout();
		}

		#region ISupportInitialize Members

		/// <summary>
		/// Required by ISupportInitialize; there is no deferred initialization to begin or end.
		/// </summary>
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		#endregion

		#region Windows AccesibleObject
		/// <summary>
		/// Answers only the accessibility request whose message and LParam both match, returning a
		/// UI Automation provider result from the shared host. Every other message goes to default
		/// processing.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 0x003D && m.LParam.ToInt64() == -25) // WM_GETOBJECT
			{
				m.Result = AutomationProviderHost.Instance.GetProviderResult(m.WParam, m.LParam,
					"UIAutomationProviders.ToolboxProvider", this);
			}
			else
			{
				base.WndProc(ref m);
			}
		}
		#endregion
	}
	#endregion
}
