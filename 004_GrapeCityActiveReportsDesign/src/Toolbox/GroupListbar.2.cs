/*
 * Implements an owner-drawn toolbox listbar in which group header buttons stack above and below
 * the selected group, and that group's tools fill the area between them. InternalLayout runs
 * through PerformLayout after almost every state change. It computes the header bands, the tool
 * area, each tool's position, the thin drop slots between tools and the scroll buttons, and Draw
 * then paints only from those cached rectangles, so layout must run before painting. The mouse
 * handlers use HitTest against the same rectangles to track hover, open capture controls, or start
 * an internal drag whose drop reorders, moves or copies tools between groups. Scrolling only
 * shifts _firstVisibleTool and lays the control out again, and all settings can be persisted
 * either through ISerializable or as a binary stream with Save and Load.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
	[Serializable()]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DefaultEvent("ToolClick")]
	[ToolboxItem(false)]
	[Designer(typeof(GroupListbarDesigner))]
	public partial class GroupListbar : UserControl, ISerializable, ISupportInitialize
	{
		#region Events

		/// <summary>
		/// Raised through OnToolClicked from RaiseToolClick; OnMouseUp uses it for a short press on
		/// an enabled tool in a reorderable group, passing the click count captured at mouse down.
		/// </summary>
		[Category("Action"), Browsable(false)]
		public event EventHandler<ToolClickEventArgs> ToolClick;


		/// <summary>
		/// Raised last in the Selected setter, after SelectedGroupChanged and Invalidate, carrying
		/// the group that is selected at that point.
		/// </summary>
		[Category("Action"), Browsable(false)]
		public event EventHandler<GroupChangedEventArgs> GroupChanged;


		/// <summary>
		/// Raised by OnDragDrop when an internal drop lands on a slot that would leave the dragged
		/// tool where it already is, or when no valid target index results.
		/// </summary>
		[Category("Drag Drop"), Browsable(false)]
		public event EventHandler DragDropError;


		/// <summary>
		/// Raised from OnMouseDown only while DesignMode is true; the sender is the hit-tested
		/// group or tool, not this control.
		/// </summary>
		[Category("Designer"), Browsable(false)]
		public event EventHandler DesignerSelection;


		/// <summary>
		/// Internal counterpart of GroupChanged, raised just before the repaint and before
		/// GroupChanged.
		/// </summary>
		internal event EventHandler SelectedGroupChanged;

		#endregion


		#region Initialization

		public GroupListbar() : this(false)
		{
		}


		/// <summary>
		/// With designerMode true the control uses a thumb scrollbar instead of arrow buttons,
		/// hides group header buttons, uses a flat border and look, and installs a wheel redirect
		/// filter; otherwise the arrow buttons' clicks are wired to scroll by one tool.
		/// </summary>
		internal GroupListbar(bool designerMode)
		{
			// The 1x1 bitmap only backs _graphics, a measuring surface InternalLayout uses to size
			// groups and tools even before a window handle exists; Dispose releases both.
			_bitmap = new Bitmap(1, 1);
			_graphics = Graphics.FromImage(_bitmap);

			// UserPaint with AllPaintingInWmPaint and DoubleBuffer routes all drawing through
			// OnPaint and Draw, and ResizeRedraw repaints the whole control on every resize.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);

			InitializeComponent();
			this.Font = DefaultFontFactory.ApplicationDefaultFont;

			if (designerMode == false)
			{
				// TopLeftScrollButton returns null while _showScrollButtons is false, and reading
				// it otherwise creates and parents the button, so these checks both guard and
				// create.
				if (TopLeftScrollButton != null)
				{
					TopLeftScrollButton.ButtonClick += new EventHandler(TopLeftScrollButtonEventHandler);
				}

				if (BottomRightScrollButton != null)
				{
					BottomRightScrollButton.ButtonClick += new EventHandler(BottomRightScrollButtonEventHandler);
				}
			}
			else
			{
				_scrollbar = new ScrollThumb(this)
				{
					Parent = this,
					ThumbColor = Color.FromArgb(200, 200, 200),
					BackColor = Color.Transparent
				} ;
				// Initial placement at the right edge; InternalLayout later moves it to the right
				// edge of the tool area.
				_scrollbar.Location = Point.Round(new PointF(Right - _scrollbar.Width, _background.Top));
				_showGroupButton = false;
				// While _showScrollButtons stays false both scroll-button properties return null,
				// so no arrow buttons are created or shown in this mode.
				_showScrollButtons = false;
				_borderStyles = BorderStyle.Flat;
				_flatLook = true;
				// Dispose detaches the filter when _scrollbar is non-null, which is only the case
				// for instances built through this branch.
				WheelRedirectFilter.Attach(this);
			}
		}


		/// <summary>
		/// Sums the heights, plus 2 pixels of spacing each, of the visible tools scrolled out above
		/// the area. For example, with _firstVisibleTool 2 and tool heights 20 and 24, the result
		/// is 22 + 26 = 48. Returns 0 with no selection or an out-of-range index; MoveScrollbar
		/// feeds it to the thumb scrollbar.
		/// </summary>
		internal float GetTopOffset()
		{
			if (_groupSelected == null || _firstVisibleTool >= _groupSelected.VisibleTools.Count)
				return 0;

			var height = 0f;
			for (int i = 0; i < _firstVisibleTool; i++)
				height += _groupSelected.VisibleTools[i].ToolBounds.Height + 2;
			return height;
		}

		/// <summary>
		/// Scrolled-off height plus the bottom edge of the last visible tool, giving the total
		/// content extent the thumb scrollbar compares with GetBackgroundHeight; 0 with no
		/// selection or an index past the list.
		/// </summary>
		internal float GetGroupHeight()
		{
			if (_groupSelected == null || _lastVisibleTool >= _groupSelected.VisibleTools.Count)
				return 0;
			return GetTopOffset() + _groupSelected.VisibleTools[_lastVisibleTool].ToolBounds.Bottom;
		}

		internal float GetBackgroundHeight()
		{
			return _background.Height;
		}

		private void MoveScrollbar()
		{
			// Only designer-mode instances have a thumb scrollbar, hence the null-conditional
			// call.
			_scrollbar?.SetTopOffset(GetTopOffset());
		}

		/// <summary>
		/// Restores the control from the same keys GetObjectData writes and selects the first group
		/// if any. A SerializationException is swallowed, and the finally block still requests a
		/// repaint.
		/// </summary>
		protected GroupListbar(SerializationInfo info, StreamingContext context)
		{
			_bitmap = new Bitmap(1, 1);
			_graphics = Graphics.FromImage(_bitmap);

			try
			{
				SuspendLayout();

				// ToolGroups creates an empty collection if none exists yet; the deserialized
				// collection then replaces _groups below.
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

				// ToolGroups now returns the deserialized collection, or a new empty one if
				// deserialization yielded null.
				if (ToolGroups.Count > 0)
				{
					_groupSelected = ToolGroups[0];
				}

				ResumeLayout();
			}
			catch (SerializationException)
			{
			}
			finally
			{
				Invalidate();
			}
		}
		#endregion

		#region ISerializable Members

		[System.Security.SecurityCritical]
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The key names here must match the GetValue calls in the serialization constructor
			// exactly.
			info.AddValue("backgroundStyle", _backgroundStyle, typeof(BackgroundStyle));
			info.AddValue("borderStyles", _borderStyles, typeof(BorderStyle));

			info.AddValue("gradientStartColor", _gradientStartColor);
			info.AddValue("gradientEndColor", _gradientEndColor);

			info.AddValue("BackColor", BackColor);
			info.AddValue("ForeColor", ForeColor);
			info.AddValue("Groups", _groups);

		}
		#endregion


		#region Disposing
		/// <summary>
		/// Releases the measuring surface, child components and the caption editor, empties the
		/// group collection and unhooks the arrow button handlers before the base disposal.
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

				if (_groups != null)
				{
					_groups.Clear();
				}

				if (_editor != null)
				{
					_editor.Dispose();
				}

				if (TopLeftScrollButton != null)
				{
					TopLeftScrollButton.ButtonClick -= new EventHandler(TopLeftScrollButtonEventHandler);
				}

				if (BottomRightScrollButton != null)
				{
					BottomRightScrollButton.ButtonClick -= new EventHandler(BottomRightScrollButtonEventHandler);
				}

				// _scrollbar exists only in designer mode, the only mode that attached the wheel
				// filter.
				if (_scrollbar != null)
				{
					WheelRedirectFilter.Detach(this);
				}
			}

			base.Dispose(disposing);
		}
		#endregion


		#region Events Raising

		internal void RaiseToolClick(Tool tool, int clicks)
		{
			// Routes through the virtual OnToolClicked so derived classes can intercept the click
			// before subscribers see it.
			OnToolClicked(new ToolClickEventArgs(tool, clicks));
		}

		internal void RaiseMouseLeave()
		{
			// Exposes the protected OnMouseLeave, running this class's override that clears hover
			// state, restores the cursor and hides the scrollbar.
			OnMouseLeave(EventArgs.Empty);
		}

		protected virtual void OnToolClicked(ToolClickEventArgs e)
		{
			ToolClick?.Invoke(this, e);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Index into the selected group's VisibleTools of the first tool drawn; scrolling changes
		/// only this value and relies on layout for the rest.
		/// </summary>
		internal int FirstVisibleTool
		{
			get { return _firstVisibleTool; }
		}

		internal Guid Guid
		{
			get { return _guidLicense; }
		}

		[Browsable(false)]
		internal ImageList SmallImages
		{
			get { return _smallImages; }
			set
			{
				// Assigning the same list is a no-op; a different list triggers a relayout and
				// repaint.
				if (_smallImages == value)
				{
					return;
				}
				_smallImages = value;
				PerformLayout();
				Invalidate();
			}
		}

		[Browsable(false)]
		internal ImageList LargeImages
		{
			get { return _largeImages; }
			set
			{
				if (_largeImages == value)
				{
					return;
				}
				_largeImages = value;
				PerformLayout();
				Invalidate();
			}
		}

		internal ToolEditBox EditCaption
		{
			// Created on first use and owned by this control; Dispose disposes it.
			get { return _editor ??= new ToolEditBox(this); }
		}

		internal PointF Offset => PointF.Empty;

		[Category("Groups"), Browsable(false)]
		internal Group Selected
		{
			get
			{
				// The getter has a side effect: with nothing selected and groups present it
				// selects the first group and lays out again, so reading Selected can change
				// state.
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
				// Clearing the selection relays out, then falls through to raise
				// SelectedGroupChanged and GroupChanged with a null group.
				if (value == null)
				{
					if (_groupSelected == null) return;

					_groupSelected = null;
					PerformLayout();
					Invalidate();
				}
				else
				{
					// Reselecting the current group returns early without animation or events.
					if (_groupSelected == value) return;

					if (!IsDisposed)
					{
						RectangleF rectGone = RectangleF.Empty;
						RectangleF rectCome = RectangleF.Empty;
						// When nothing was selected before, the new group is stored and the setter
						// returns at the initial check below, without relayout, animation or any
						// event.
						bool initial = _groupSelected == null;
						// These indices come from the layout before the switch;
						// _groupAfterSelected is the first visible group below the old selection,
						// as InternalLayout recorded it.
						int selIndex = _groups.IndexOf(_groupSelected);
						int afterIndex = _groups.IndexOf(_groupAfterSelected);
						int newIndex = _groups.IndexOf(value);

						var restorepanes = false;
						var restorescrollb = false;
						// sense is true when the new group lies above the old one, e.g. old index
						// 3 and new index 1; only then is a snapshot of the old layout taken
						// before switching.
						var sense = false; // true <-> > Bottom -> Top  if you showing  _groupSelected->Selected

						if (selIndex > newIndex)
							sense = true;

						Graphics g = null;
						Bitmap bmp2 = null;
						if (!initial)
						{
							// The scroll buttons are hidden during the animation so they do not
							// appear in the frames, then restored from these flags at the end.
							if (_sbTopLeft != null)
							{
								restorepanes = _sbTopLeft.Visible;
								if (_sbTopLeft.Visible)
									_sbTopLeft.Visible = false;
							}

							if (_sbBottomRight != null)
							{
								restorescrollb = _sbBottomRight.Visible;
								if (_sbBottomRight.Visible)
									_sbBottomRight.Visible = false;
							}

							if (sense == true)
							{
								if (IsHandleCreated == false)
									bmp2 = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
								else
								{
									g = CreateGraphics();
									bmp2 = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, g);
								}
								// bmp2 is a snapshot of the current, still old, layout painted
								// over a BackColor fill.
								Graphics gr = Graphics.FromImage(bmp2);
								var b = new SolidBrush(BackColor);
								gr.FillRectangle(b, ClientRectangle);
								b.Dispose();

								Draw(gr);
								gr.Dispose();

								// rectGone is the old tool area, from the bottom of the old header
								// to the top of the next header or to the client bottom; rectCome
								// is the matching strip below the new header, taken from the old
								// layout.
								rectGone.X = _groupSelected.Bounds.X;
								rectGone.Y = _groupSelected.Bounds.Bottom;
								rectGone.Width = _groupSelected.Bounds.Width;
								if (_groupAfterSelected != null)
									rectGone.Height = _groupAfterSelected.Bounds.Top - rectGone.Y;
								else
									rectGone.Height = ClientRectangle.Bottom - rectGone.Y;

								rectCome.Location = value.Bounds.Location;
								rectCome.Y = value.Bounds.Bottom;
								rectCome.Width = value.Bounds.Width;
								if (_groupAfterSelected != null)
									rectCome.Height = _groupAfterSelected.Bounds.Top - rectCome.Y;
								else
									rectCome.Height = ClientRectangle.Bottom - rectCome.Y;
							}
						}

						_groupSelected = value;
						if (initial)
							return;

						// The newly selected group starts scrolled to its top; PerformLayout then
						// recomputes headers and tools, so every Bounds read after this reflects
						// the new layout.
						_firstVisibleTool = 0;
						_lastVisibleTool = 0;

						PerformLayout();

						// The sliding animation runs only with a window handle; without one, the
						// switch is just a relayout followed by the events.
						if (IsHandleCreated)
						{
							if (g == null)
							{
								g = CreateGraphics();
							}

							Bitmap bmp = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, g);
							if (bmp.Width != ClientRectangle.Width || bmp.Height != ClientRectangle.Height)
							{
								bmp = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, g);
							}

							// bmp is a snapshot of the new layout, drawn the same way as bmp2.
							Graphics gr = Graphics.FromImage(bmp);
							var b = new SolidBrush(BackColor);
							gr.FillRectangle(b, ClientRectangle);
							b.Dispose();

							Draw(gr);
							gr.Dispose();

							RectangleF sourceRect, destRect;
							float dy, height;

							if (sense == true)
							{
								// selected group goes Bottom -> Top
								sourceRect = rectGone;
								dy = rectGone.Top;
								// Each of the four frames advances by a quarter of the tool area
								// height.
								height = _background.Height / 4f;
							}
							else
							{
								// selected group goes Top -> Bottom
								// draw before's group
								Group before = _groups[afterIndex];
								// In the downward case both strips are recomputed from the new
								// layout; rectGone becomes the new group's tool area.
								rectCome.Location = before.Bounds.Location;
								rectCome.Width = before.Bounds.Width;
								if (_groupAfterSelected != null)
									rectCome.Height = _groupAfterSelected.Bounds.Bottom - rectCome.Y;
								else
									rectCome.Height = ClientRectangle.Bottom - rectCome.Y - 2;

								// draw selected group
								rectGone.X = _groupSelected.Bounds.X;
								rectGone.Y = _groupSelected.Bounds.Bottom;
								rectGone.Width = _groupSelected.Bounds.Width;
								if (_groupAfterSelected != null)
									rectGone.Height = _groupAfterSelected.Bounds.Top - rectGone.Y;
								else
									rectGone.Height = ClientRectangle.Bottom - rectGone.Y - 2;

								// calculate delta
								sourceRect = rectGone;
								dy = rectGone.Bottom;
								height = _background.Height / 4f;
							}

							RectangleF rectBMP = ClientRectangle;
							RectangleF rectScreen = ClientRectangle;

							// Each frame moves dy by one step and clamps it 1 pixel inside
							// rectGone. For example, with rectGone from 40 to 240 and a step of
							// 50, an upward switch gives dy = 90, 140, 190, 239, and a downward
							// one gives dy = 190, 140, 90, 41.
							for (int i = 0; i < 4; i++)
							{
								// calculate visible part for scroll down
								if (sense == true)
								{
									dy = dy + height;
									if (dy > rectGone.Bottom - 1)
										dy = rectGone.Bottom - 1;
								}
								else
								{
									dy = dy - height;
									if (dy < rectGone.Y + 1)
										dy = rectGone.Y + 1;
								}

								// sourceRect is the strip from dy to the bottom of rectGone;
								// destRect starts at rectCome with the same height.
								sourceRect.Y = dy;
								sourceRect.Height = rectGone.Bottom - dy;

								destRect = rectCome;
								destRect.Height = sourceRect.Height;

								// scroll vertically with down->up anime
								if (sense == true)
								{
									rectBMP.Height = dy - ClientRectangle.Top;
									rectScreen.Height = dy - ClientRectangle.Top;
									// draw scrolled
									g.DrawImage(bmp, rectBMP, rectScreen, GraphicsUnit.Pixel);
								}

								// Paints the bitmap region at destRect onto the screen strip
								// sourceRect; the 15 ms pause makes the four frames visible.
								g.DrawImage(sense == false ? bmp : bmp2, sourceRect, destRect, GraphicsUnit.Pixel);
								System.Threading.Thread.Sleep(15);
							}

							g.Dispose();

							// restore toppane and scrollbarButton
							if (restorepanes == true)
								_sbTopLeft.Visible = true;
							if (restorescrollb == true)
								_sbBottomRight.Visible = true;
						}
					}
				}

				// Reached after a switch or a clear; the internal event fires first, then a
				// repaint, then the public GroupChanged with the current selection.
				SelectedGroupChanged?.Invoke(this, EventArgs.Empty);

				Invalidate();

				if (GroupChanged != null)
					GroupChanged(this, new GroupChangedEventArgs(_groupSelected));
			}
		}

		[Category("Groups"), Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		internal GroupCollection ToolGroups => _groups ?? (_groups = new GroupCollection(this));

		[Category("Appearance"), Browsable(false)]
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
				// Picture style requires BackgroundImage to be set first; Draw also falls back to
				// Normal if the image later disappears.
				if (BackgroundStyle.Picture == value && BackgroundImage == null)
				{
					throw new Exception("Background Image is null");
				}
				_backgroundStyle = value;
				Invalidate();
			}
		}

		[Category("Appearance"), Browsable(false)]
		[DefaultValue(true)]
		public bool FlatLook
		{
			get { return _flatLook; }
			set
			{
				if (_flatLook == value)
					return;

				_flatLook = value;
				// Propagated to the group collection so headers and tools draw in the same style.
				_groups.FlatLook = value;

				PerformLayout();
				Invalidate();
			}
		}

		/// <summary>
		/// Scrolls one tool per wheel message regardless of the size of e.Delta. A negative delta
		/// scrolls down only while tools remain below (the last visible is not the last tool, or
		/// layout flagged an overflow) and the first visible is before the last tool.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);

			// Wheel messages can arrive while the pointer is outside the client area, for instance
			// while the control has focus; those are ignored.
			if (!ClientRectangle.Contains(e.X, e.Y))
				return;

			if (e.Delta < 0)
			{
				if ((_lastVisibleTool != _lastTool || _canScrollDown) && _firstVisibleTool < _lastTool)
				{
					_firstVisibleTool++;
					MoveScrollbar();
					PerformLayout();
					Invalidate();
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

			// Replays the wheel event as a mouse move so hover follows the tool now under the
			// pointer after the shift.
			OnMouseMove(e);
		}

		[Category("Appearance"), Browsable(false)]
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


		[Category("Appearance"), Browsable(false)]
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

		[Category("Appearance"), Browsable(false)]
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

		internal ScrollArrowButton BottomRightScrollButton
		{
			get
			{
				// Returns null when scroll buttons are disabled; otherwise the button is created
				// and parented on first access.
				if (_showScrollButtons == false)
					return null;

				return _sbBottomRight ?? (_sbBottomRight = new ScrollArrowButton(ScrollDirection.Bottom) { Parent = this });
			}
		}

		internal ScrollArrowButton TopLeftScrollButton
		{
			get
			{
				if (_showScrollButtons == false)
					return null;

				return _sbTopLeft ?? (_sbTopLeft = new ScrollArrowButton(ScrollDirection.Top) { Parent = this });
			}
		}

		private Brush BackgroundBrush
		{
			get
			{
				// Returns a new brush each call. Both gradients span the whole ClientRectangle,
				// not just the tool area. Picture reaches the throwing default case, but Draw
				// handles Picture separately and requests this brush only for the other three
				// styles.
				switch (_backgroundStyle)
				{
					case BackgroundStyle.Normal:
						{
							return new SolidBrush(BackColor);
						}
					case BackgroundStyle.GradientHorizontal:
					case BackgroundStyle.GradientVertical:
						{
							LinearGradientMode mode = LinearGradientMode.Horizontal;

							if (_backgroundStyle == BackgroundStyle.GradientVertical)
							{
								mode = LinearGradientMode.Vertical;
							}
							return new LinearGradientBrush(ClientRectangle, _gradientStartColor, _gradientEndColor, mode);
						}
					default:
						{
							throw new InvalidEnumArgumentException("_backgroundStyle");
						}
				}
			}
		}

		internal GroupHoverControl HandleGroupCapture
		{
			get
			{
				// Created on first use; OnMouseDown shows it over a pressed group header.
				return _handleGroupCapture ?? (_handleGroupCapture = new GroupHoverControl(this));
			}
		}

		internal ToolHoverControl HandleToolCapture
		{
			get
			{
				// Created on first use; OnMouseDown shows it over a pressed tool of a group whose
				// Reorder is false.
				return _handleToolCapture ?? (_handleToolCapture = new ToolHoverControl(this));
			}
		}
		#endregion

		#region Override methods

		protected override void OnSizeChanged(EventArgs e)
		{
			// Keeps the thumb scrollbar full height before the base handler, then lays the control
			// out for the new size.
			if (_scrollbar != null)
				_scrollbar.Height = Height;

			base.OnSizeChanged(e);

			PerformLayout();
			Invalidate();
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);

			Invalidate();
		}

		public override DockStyle Dock
		{
			get
			{
				return base.Dock;
			}
			set
			{
				// When docking changes between horizontal (Top, Bottom) and any other style, width
				// and height are swapped before base.Dock applies. For example, 200x600 docked
				// Left becomes 600x200 when docked Top.
				if (Dock != value)
				{
					switch (Dock)
					{
						case DockStyle.Top:
						case DockStyle.Bottom:
							{
								if (value != DockStyle.Top && value != DockStyle.Bottom)
								{
									// swap width and height
									int sd = Size.Width;
									Width = Height;
									Height = sd;
								}
								break;
							}
						default:
							{
								if (value == DockStyle.Top || value == DockStyle.Bottom)
								{
									// swap width and height
									int sd = Size.Width;
									Width = Height;
									Height = sd;
								}
								break;
							}
					}
					base.Dock = value;
				}

			}
		}
		#endregion

		#region Other methods

		internal void GroupClicked(Group arg)
		{
			// Goes through the Selected setter so the animation, layout and events all apply.
			Selected = arg;
		}

		/// <summary>
		/// Returns a Group, a Tool, a RectangleF drop slot, or null. In a header band it returns
		/// the first visible group containing the point, otherwise the currently hovered group, so
		/// hover stays stable across gaps between headers.
		/// </summary>
		public object HitTest(int x, int y)
		{
			// check group top
			if (_topLeft.Contains(x, y))
			{
				// check here if mouse is over a group
				// otherwise, fall back to the hovered group
				return ToolGroups.FirstOrDefault(a => a.Visible && a.Bounds.Contains(x, y)) ?? _groupHover;
			}

			if (_background.Contains(x, y))
			{
				// check tool if any
				if (Selected == null)
					return null;

				// An index outside VisibleTools throws, which ends the scan and makes the method
				// return null.
				try
				{
					// Only the range from first to last visible tool inclusive is tested, because
					// layout positions only those tools.
					var count = _lastVisibleTool + 1;
					for (int i = _firstVisibleTool; i < count; ++i)
					{
						Tool t = Selected.VisibleTools[i];
						if (t != null)
						{
							RectangleF rect = t.HitTestBounds;

							if (rect.Contains(x, y))
								return t;
						}
					}

					// Drop slots are 2-pixel strips just above each laid-out tool plus one after
					// the last; a hit also records the slot index in _dropIndicator, which Draw
					// uses to shape the indicator.
					count = _betweenTools != null ? _betweenTools.Length : 0;

					for (int i = 0; i < count; i++)
					{
						if (_betweenTools[i].Contains(x, y))
						{
							_dropIndicator = i;
							return _betweenTools[i];
						}
					}
				}
				catch (ArgumentOutOfRangeException) { }

			}
			else if (_bottomRight.Contains(x, y))
			{
				// check here if mouse is over  a group
				// otherwise, fall back to the hovered group
				return ToolGroups.FirstOrDefault(a => a.Visible && a.Bounds.Contains(x, y)) ?? _groupHover;
			}

			return null;
		}
		#endregion

		#region Mouse Events

		protected override void OnMouseLeave(EventArgs e)
		{
			// The wheel filter is active only while the pointer is inside, matching OnMouseEnter.
			if (_scrollbar != null)
				WheelRedirectFilter.Active = false;

			if (_toolHover != null)
			{
				// During a drag started here, tool hover and cursor are left as they are; the drag
				// handlers manage them.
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
				// Hover and the cursor saved on group hover are reset; the scrollbar is hidden
				// until the pointer returns.
				if (null != _cursorPrevious && Cursor != Cursors.Default)
				{
					Cursor = _cursorPrevious;
					_cursorPrevious = null;
				}
			}

			_scrollbar?.Hide();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);

			// Re-enables wheel redirection and shows the thumb scrollbar in designer mode.
			if (_scrollbar != null)
				WheelRedirectFilter.Active = true;

			_scrollbar?.Show();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// IsMouseDown is set only for a press on a tool in a reorderable group. Moving farther
			// than the system drag size on either axis with an enabled tool starts a drag.
			if (IsMouseDown)
			{
				// Display DoDragDrop

				if ((Math.Abs(_pointInitial.X - e.X) > SystemInformation.DragSize.Width ||
					Math.Abs(_pointInitial.Y - e.Y) > SystemInformation.DragSize.Height) &&
					_mouseDownTool.Enabled == true)
				{
					// The drag handlers act only while this flag is set; the next ordinary mouse
					// move clears it.
					_isInternalDragDrop = true; // in dragdrop internal, we do not want to check if hit is returning a group
					// DoDragDrop blocks until the drop or cancel, and OnDragDrop runs within it
					// using _mouseDownTool and _mouseDownToolIndex from the press; press state is
					// cleared after it returns.
					DoDragDrop(_mouseDownTool.ToolboxItem, DragDropEffects.Move | DragDropEffects.Copy);
					IsMouseDown = false;
					_toolClick.Pressed = false;
					_toolClick.Hover = false;
				}
			}
			else
			{
				_isInternalDragDrop = false;
				// Ordinary hover tracking: a tool gets hover, a group gets hover plus a hand
				// cursor, and empty space clears both.
				object o = HitTest(e.X, e.Y);
				if (o != null)
				{
					if (o is Tool)
					{
						// restore mouse cursor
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
						// The previous cursor is saved only when it is not already the hand, so
						// moving across several headers keeps the original to restore later.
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
					// restore mouse cursor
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


		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Only the left button is handled here; other buttons get the default behavior.
			if (e.Button != MouseButtons.Left)
			{
				base.OnMouseDown(e);
				return;
			}

			// Takes focus first so wheel input comes here after a click.
			Focus();

			object o = HitTest(e.X, e.Y);
			if (o == null)
			{
				return;
			}

			if ((DesignMode) && DesignerSelection != null)
				DesignerSelection(o, EventArgs.Empty);

			// Enabled groups open the group capture control; tools of non-reorderable groups open
			// the tool capture control; tools of reorderable groups record the press for a later
			// click or drag.
			if (o is Group)
			{
				if (((Group)o).Enabled == true)
				{
					HandleGroupCapture.Show((Group)o);
				}
			}
			else if (o is Tool)
			{
				if (((Tool)o).Enabled == true)
				{
					Tool t = (Tool)o;

					if (Selected.Reorder == false)
					{
						if ((t).Enabled == true)
						{
							HandleToolCapture.Show(t);
						}
					}
					else
					{
						_toolClick = t;

						if ((t).Enabled == true)
						{
							(t).Pressed = true;
						}

						IsMouseDown = true;
						_clicks = e.Clicks;
						_mouseDownTool = (Tool)o;
						_groupMouseDown = _groupSelected;
						// Index in the full Tools list, not in VisibleTools; OnDragDrop removes
						// the original at this index after a move.
						_mouseDownToolIndex = _groupSelected.Tools.IndexOf(_mouseDownTool);

						_pointInitial.X = e.X;
						_pointInitial.Y = e.Y;
					}
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Acts only on releases that follow a recorded press on a reorderable tool.
			if (IsMouseDown == false)
			{
				return;
			}

			_toolClick.Pressed = false;

			// Button tools toggle Checked only on single clicks; a second click of a double click
			// leaves the state alone.
			if (_toolClick is GrapeCity.ActiveReports.Design.Toolbox.Button && _clicks < 2)
			{
				GrapeCity.ActiveReports.Design.Toolbox.Button b = (GrapeCity.ActiveReports.Design.Toolbox.Button)_toolClick;
				(b).Checked = !(b).Checked;
			}

			// Raises ToolClick when the pointer moved less than the system drag size on either
			// axis.
			if (Math.Abs(_pointInitial.X - e.X) < SystemInformation.DragSize.Width ||
				Math.Abs(_pointInitial.Y - e.Y) < SystemInformation.DragSize.Height)
			{
				if (_toolClick.Enabled == true)
				{
					RaiseToolClick(_toolClick, _clicks);
				}
			}
			_toolClick = null;

			IsMouseDown = false;
		}
		#endregion

		#region Drag & Drop events

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop(drgevent);

			// Handles only drags started by this control; external drops get just the base
			// behavior.
			if (_isInternalDragDrop == false)
			{
				return;
			}

			_isInternalDragDrop = false;

			if (!_dropIndicatorRectangle.IsEmpty)
			{
				_dropIndicatorRectangle = Rectangle.Empty;
				Invalidate(Rectangle.Round(_background));
			}

			Point pos = Point.Empty;
			pos.X = drgevent.X;
			pos.Y = drgevent.Y;
			// Drag coordinates are in screen space and must be converted before hit testing.
			pos = PointToClient(pos);
			object o = HitTest(pos.X, pos.Y);

			if (o != null)
			{
				// Drop between 2 tools
				if (o is RectangleF)
				{
					RectangleF r = (RectangleF)o;

					// Bit 8 of KeyState is the Ctrl key, which turns the drop into a copy;
					// otherwise the tool is moved.
					drgevent.Effect = ((drgevent.KeyState & 8) != 0) ? DragDropEffects.Copy : DragDropEffects.Move;

					// compute destination index
					int index = -1;
					// The slot index is found by equality with the stored slot rectangles. A slot
					// past _lastVisibleTool maps to the end of the list; any other maps to the
					// Tools index of the visible tool below it.
					int iCount = _betweenTools.Length;
					int i;
					for (i = 0; i < iCount; ++i)
					{
						if (r == _betweenTools[i])
						{
							index = i;
							break;
						}
					}

					if (index > _lastVisibleTool)
					{
						index = _groupSelected.Tools.Count;
					}
					else
					{
						index = _groupSelected.Tools.IndexOf(_groupSelected.VisibleTools[index]);
					}

					if (index > -1)
					{
						// In the same group, the slot directly above or below the dragged tool
						// would not change the order. For example, a tool at index 3 dropped on
						// slot 3 or 4 falls through to DragDropError.
						if ((index != _mouseDownToolIndex && index != _mouseDownToolIndex + 1) || _groupSelected != _groupMouseDown)
						{
							// add or move tool
							if (index < _groupSelected.Tools.Count)
							{
								if (drgevent.Effect == DragDropEffects.Move)
								{
									// A move inserts first and then removes the original, which
									// has shifted one place when the insertion point is before it.
									// For example, moving index 5 to position 2 inserts at 2 and
									// removes at 6.
									_groupSelected.Tools.Insert(index, _mouseDownTool);

									if (_groupSelected == _groupMouseDown)
									{
										// we need adjust removed tool index if insert point is before tool position
										if (index < _mouseDownToolIndex)
											_groupSelected.Tools.RemoveAt(_mouseDownToolIndex + 1);
										else
											_groupSelected.Tools.RemoveAt(_mouseDownToolIndex);
									}
									else
									{
										_groupMouseDown.Tools.RemoveAt(_mouseDownToolIndex);
									}
								}
								else if (drgevent.Effect == DragDropEffects.Copy)
								{
									// A copy inserts a clone and leaves the original in place.
									Tool clone = _mouseDownTool.Clone();

									_groupSelected.Tools.Insert(index, clone);
								}
							}
							else
							{
								if (drgevent.Effect == DragDropEffects.Move)
								{
									// Here index equals the old Tools count, so it is never below
									// the original's index and the original is removed at its
									// recorded position.
									_groupSelected.Tools.Add(_mouseDownTool);

									if (_groupSelected == _groupMouseDown)
									{
										// we need adjust removed tool index if insert point is before tool position
										if (index < _mouseDownToolIndex)
											_groupSelected.Tools.RemoveAt(_mouseDownToolIndex + 1);
										else
											_groupSelected.Tools.RemoveAt(_mouseDownToolIndex);
									}
									else
									{
										_groupMouseDown.Tools.RemoveAt(_mouseDownToolIndex);
									}
								}
								else if (drgevent.Effect == DragDropEffects.Copy)
								{
									Tool clone = _mouseDownTool.Clone();

									_groupSelected.Tools.Add(clone);
								}
							}
							PerformLayout();
							Invalidate();
							return;
						}
					}
					// raise drag drop error
					DragDropError?.Invoke(this, EventArgs.Empty);
				}
			}
			else
			{
				// A drop that hits nothing is treated as appending to the end of the selected
				// group; index is the number of the last slot.
				drgevent.Effect = ((drgevent.KeyState & 8) != 0) ? DragDropEffects.Copy : DragDropEffects.Move;

				int index = _betweenTools.Length - 1;

				if (drgevent.Effect == DragDropEffects.Move)
				{
					_groupSelected.Tools.Add(_mouseDownTool);

					if (_groupSelected == _groupMouseDown)
					{
						// we need adjust removed tool index if insert point is before tool position
						if (index < _mouseDownToolIndex)
							_groupSelected.Tools.RemoveAt(_mouseDownToolIndex + 1);
						else
							_groupSelected.Tools.RemoveAt(_mouseDownToolIndex);
					}
					else
					{
						_groupMouseDown.Tools.RemoveAt(_mouseDownToolIndex);
					}
				}
				else if (drgevent.Effect == DragDropEffects.Copy)
				{
					Tool clone = _mouseDownTool.Clone();

					_groupSelected.Tools.Add(clone);
				}

				PerformLayout();
				Invalidate();
			}
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			base.OnDragOver(drgevent);

			if (_isInternalDragDrop == false)
			{
				return;
			}
			// The effect stays None unless the pointer is over a drop slot or below the last slot.
			drgevent.Effect = DragDropEffects.None;

			Point pos = Point.Empty;
			pos.X = drgevent.X;
			pos.Y = drgevent.Y;
			pos = PointToClient(pos);

			// check scrolling
			if (_bottomRightScrollArea.Contains(pos.X, pos.Y))
			{
				if (_timerBottomRightScroll.Enabled == false)
					_timerBottomRightScroll.Enabled = true;
			}
			else
			{
				if (_timerBottomRightScroll.Enabled == true)
					_timerBottomRightScroll.Enabled = false;
			}

			if (_topLeftScrollArea.Contains(pos.X, pos.Y))
			{
				if (_timerTopLeftScroll.Enabled == false)
					_timerTopLeftScroll.Enabled = true;
			}
			else
			{
				if (_timerTopLeftScroll.Enabled == true)
					_timerTopLeftScroll.Enabled = false;
			}

			// mouse move
			object o = HitTest(pos.X, pos.Y);
			if (o != null)
			{
				// Drow Drop Indicator
				if (o is RectangleF)
				{
					if (_toolHover != null)
					{
						_toolHover.Hover = false;
						_toolHover = null;
					}

					// Stores the slot for Draw and repaints the tool area so the indicator
					// appears.
					_dropIndicatorRectangle = (RectangleF)o;
					drgevent.Effect = ((drgevent.KeyState & 8) != 0) ? DragDropEffects.Copy : DragDropEffects.Move;

					Invalidate(Rectangle.Round(_background));
				}
				// Over the tool
				else if (o is Tool)
				{
					Tool t = (Tool)o;

					if (!_dropIndicatorRectangle.IsEmpty)
					{
						_dropIndicatorRectangle = Rectangle.Empty;
						Invalidate(Rectangle.Round(_background));
					}

					if (t != _toolHover)
					{
						if (_toolHover != null)
							_toolHover.Hover = false;

						_toolHover = t;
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
					// Over a group
					if (o is Group)
					{
						Group g = (Group)o;
						if (!g.Enabled)
						{
							return;
						}

						// Selection switches only when the pointer is at least 3 pixels inside an
						// enabled header, so dragging over a header edge does not flip groups.
						Rectangle rec = Rectangle.Round(g.Bounds);
						rec.Inflate(-3, -3);

						if (!rec.Contains(pos))
						{
							return;
						}

						// Opens the hovered group as the drop target; _groupMouseDown still holds
						// the source group for removal on a move.
						Selected = g;
					}
				}
			}
			else
			{
				// drop at the end of a listbox:
				_dropIndicator = _betweenTools.Length - 1;
				RectangleF r = _betweenTools[_dropIndicator];

				if (pos.Y > r.Bottom)
				{
					drgevent.Effect = ((drgevent.KeyState & 8) != 0) ? DragDropEffects.Copy : DragDropEffects.Move;

					_dropIndicatorRectangle = r;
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


		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);

			if (_isInternalDragDrop == false)
			{
				return;
			}

			// A cancelled or departing drag clears the flag and removes any drop indicator.
			_isInternalDragDrop = false;

			if (!_dropIndicatorRectangle.IsEmpty)
			{
				_dropIndicatorRectangle = Rectangle.Empty;
				Invalidate(Rectangle.Round(_background));
			}
		}
		#endregion

		#region Layout

		protected override void InitLayout()
		{
			base.InitLayout();
			// Runs layout as soon as the control is sited in a parent.
			PerformLayout();
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			InternalLayout();
		}

		/// <summary>
		/// First pass: measures each visible header (zero size when header buttons are hidden) and
		/// adds height + 1 to the top band up to and including the selected group, and to the
		/// bottom band after it. The selected group gets no separator line, and the first visible
		/// group after it is recorded.
		/// </summary>
		internal void InternalLayout()
		{
			if (IsDisposed)
			{
				return;
			}

			bool selectedFound = false;

			_sizeTopLeft = 0;
			_sizeBottomRight = 0;
			_groupAfterSelected = null;
			PointF point;

			foreach (Group b in ToolGroups)
			{
				// Every group, hidden or not, gets this control as its owner before measuring.
				b.SetListControl(this);
				if (b.Visible == false)
				{
					continue;
				}

				SizeF size = _showGroupButton ? b.CalcSize(_graphics, ClientRectangle) : SizeF.Empty;

				if (selectedFound == false)
				{
					_sizeTopLeft += size.Height + 1;
				}
				else
				{
					_sizeBottomRight += size.Height + 1;
				}
				if (b == _groupSelected)
				{
					selectedFound = true;
					_sizeTopLeft -= 1; // no line between selected group
				}

				else if (selectedFound == true)
				{
					if (_groupAfterSelected == null)
					{
						_groupAfterSelected = b;
					}
				}
			}

			// re-positions and re-size group's boxes rectangle

			_topLeft = ClientRectangle;
			// Without the thumb scrollbar a 1-pixel margin is kept for the border. For example, a
			// 200x400 client with three 24-pixel headers and the second selected gives top band
			// 49, bottom band 25 at Y 374, and tool area Y 51, height 322 after the inner inset.
			if (_scrollbar == null)
				_topLeft.Inflate(-1, -1);

			_bottomRight = _topLeft;
			_background = _topLeft;

			_topLeft.Height = _sizeTopLeft;

			_bottomRight.Y = _bottomRight.Bottom - _sizeBottomRight;
			_bottomRight.Height = _sizeBottomRight;

			_background.Y = _topLeft.Bottom;
			if (_sizeBottomRight > 0)
				_background.Height = _bottomRight.Y - _background.Y;
			else
				_background.Height -= _background.Y;

			if (_scrollbar == null)
				_background.Inflate(-1, -1);

			// Second pass places headers top-down from the top band and jumps to the bottom band
			// right after the selected group.
			point = _topLeft.Location;

			foreach (Group g in ToolGroups.Where(a => a.Visible == true))
			{
				g.Location = point;
				SizeF size = g.Size;
				point.Y += size.Height + 1;

				if (g == _groupSelected)
				{
					point = _bottomRight.Location;
				}
			}

			if (_scrollbar != null)
				_scrollbar.Location = Point.Round(new PointF(_background.Right - _scrollbar.ThumbWidth, _background.Top));

			// With no selection or an empty tool area there is nothing to scroll: buttons are
			// hidden and both autoscroll strips are cleared.
			if (_groupSelected == null || _background.IsEmpty == true)
			{
				_canScrollDown = false;
				if (BottomRightScrollButton != null && BottomRightScrollButton.Visible)
					BottomRightScrollButton.Hide();
				_bottomRightScrollArea = RectangleF.Empty;

				if (TopLeftScrollButton != null && TopLeftScrollButton.Visible)
					TopLeftScrollButton.Hide();
				_topLeftScrollArea = RectangleF.Empty;
			}
			else
			{
				Tool t;
				bool isOverflow;

				// May move _firstVisibleTool back up so the area is not left half empty, for
				// instance after a resize; VisibleTools is refreshed afterwards.
				RecheckFirstVisibleTool(_graphics);
				_groupSelected.FindVisibleTools();

				// re-positions and re-size Tools's boxes rectangle
				isOverflow = false;
				point = _background.Location;
				point.Y += 2;

				var count = _groupSelected.VisibleTools.Count;

				// One slot above each visible tool plus one after the last; the array is
				// reallocated only when that count changes.
				if (_betweenTools == null || count + 1 != _betweenTools.Length)
				{
					_betweenTools = new RectangleF[count + 1];
				}

				RectangleF r = _background;
				if (_scrollbar == null)
					r.Inflate(-1, -1);

				// Tools from _firstVisibleTool on are placed at point with their slot 2 pixels
				// above, and point advances by the integer height plus 2.
				_lastTool = count - 1;
				_lastVisibleTool = _lastTool;
				// relayout relayout tools
				for (int i = _firstVisibleTool; i < count; ++i)
				{
					SizeF size;
					t = _groupSelected.VisibleTools[i];
					t.ParentControl = this;
					t.Group = _groupSelected;
					if (t.Visible == true)
					{
						_lastVisibleTool = i;
						size = t.CalcSize(_graphics, r);

						_betweenTools[i].Location = point;
						_betweenTools[i].Y -= (i == _firstVisibleTool) ? 2 : 2;
						_betweenTools[i].Width = _background.Width;
						_betweenTools[i].Height = (i == _firstVisibleTool) ? 2 : 2;

						if (i == _lastTool)
						{
							if (_lastTool != 0 || count == 1)
							{
								// The final slot sits directly under the last tool and marks an
								// append at the end.
								_betweenTools[_lastTool + 1].Location = point;
								_betweenTools[_lastTool + 1].Y += size.Height;
								_betweenTools[_lastTool + 1].Width = _background.Width;
								_betweenTools[_lastTool + 1].Height = 2;
							}
						}

						t.Location = point;
						point.Y += (int)size.Height + 2;

						// Only the first tool crossing the area bottom becomes _lastVisibleTool;
						// later tools are still positioned below and are clipped by Draw.
						if (!isOverflow == true)
						{
							RectangleF tr = t.ToolBounds;
							if (tr.Bottom > _background.Bottom)
							{
								isOverflow = true;
								_lastVisibleTool = i;
							}
						}
					}
				}

				_canScrollDown = isOverflow;

				// moves scroll buttons
				if (isOverflow)
				{
					// An 8-pixel strip at the bottom of the tool area serves drag autoscroll; the
					// button sits 2 pixels inside the bottom-right corner and shows only if it
					// fits inside the area.
					_bottomRightScrollArea = _background;
					_bottomRightScrollArea.Y = _bottomRightScrollArea.Bottom - 8;
					_bottomRightScrollArea.Height = 8;

					if (BottomRightScrollButton != null)
					{
						BottomRightScrollButton.Location = Point.Round(new PointF(_background.Right - BottomRightScrollButton.Width - 2, _background.Bottom - BottomRightScrollButton.Height - 2));

						if (_background.Contains(BottomRightScrollButton.Bounds))
						{
							if (_showScrollButtons && !BottomRightScrollButton.Visible)
							{
								BottomRightScrollButton.Show();
							}
						}
						else if (BottomRightScrollButton.Visible == true)
						{
							BottomRightScrollButton.Hide();
						}
					}
				}
				else
				{
					if (BottomRightScrollButton != null && BottomRightScrollButton.Visible)
					{
						BottomRightScrollButton.Hide();
						_bottomRightScrollArea = RectangleF.Empty;
					}
				}

				// moves top scroll button
				if (_firstVisibleTool != 0)
				{
					// The top strip and button exist only while scrolled down, that is when
					// _firstVisibleTool is above 0.
					_topLeftScrollArea = _background;
					_topLeftScrollArea.Height = 8;

					if (TopLeftScrollButton != null)
					{
						TopLeftScrollButton.Location = Point.Round(new PointF(_background.Right - TopLeftScrollButton.Width - 2, _background.Top + 2));

						if (_background.Contains(TopLeftScrollButton.Bounds))
						{
							if (!TopLeftScrollButton.Visible) TopLeftScrollButton.Show();
						}
						else if (TopLeftScrollButton.Visible == true) TopLeftScrollButton.Hide();
					}
				}
				else
				{
					if (TopLeftScrollButton != null && TopLeftScrollButton.Visible == true)
					{
						TopLeftScrollButton.Hide();
						_topLeftScrollArea = RectangleF.Empty;
					}
				}
			}
		}
		#endregion

		#region Paint

		/// <summary>
		/// Shared by OnPaint and the selection animation snapshots. Paints header bands, headers,
		/// the flat border, the tool area background, the clipped tools and the drop indicator,
		/// then the empty-toolbox text when no groups exist.
		/// </summary>
		private void Draw(Graphics g)
		{
			g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			g.SmoothingMode = SmoothingMode.HighQuality;

			// draw the backgroud
			if (_sizeTopLeft > 0)
			{
				if (g.IsVisible(_topLeft))
				{
					g.FillRectangle(SystemBrushes.Control, _topLeft);
				}
			}

			if (_sizeBottomRight > 0)
			{
				if (g.IsVisible(_bottomRight))
				{
					g.FillRectangle(SystemBrushes.Control, _bottomRight);
				}
			}

			// draw groups
			if (_showGroupButton)
			{
				foreach (Group b in ToolGroups.Where(a => a.Visible == true))
				{
					b.Draw(g);
				}
			}

			// draw listbar border
			if (_borderStyles == BorderStyle.Flat)
			{
				BorderRenderer.DrawBorder(g, ClientRectangle, new PenSpec(SystemColors.ControlDark, 1f),
					new PenSpec(SystemColors.ControlDark, 1f),
					new PenSpec(SystemColors.ControlLightLight, 1f),
					new PenSpec(SystemColors.ControlLightLight, 1f));
			}

			if (g.IsVisible(_background))
			{
				switch (_backgroundStyle)
				{
					case BackgroundStyle.Normal:
					case BackgroundStyle.GradientHorizontal:
					case BackgroundStyle.GradientVertical:
						{
							g.FillRectangle(BackgroundBrush, _background);

							break;
						}
					case BackgroundStyle.Picture:
						{
							if (BackgroundImage != null)
							{
								g.DrawImage(BackgroundImage, _background);
							}
							else
							{
								// A Picture style without an image switches to Normal for later
								// paints; this frame leaves the area unfilled.
								_backgroundStyle = BackgroundStyle.Normal;
							}
							break;
						}
				}

				if (_groupSelected != null)
				{
					// draw tools
					RectangleF r = _background;
					// Clips tools to the tool area so partly scrolled or overflowing tools are cut
					// at its edges.
					g.IntersectClip(r);

					_groupSelected.DrawTools(g, _firstVisibleTool, _lastVisibleTool);

					// draw drop indicator
					if (!_dropIndicatorRectangle.IsEmpty)
					{
						// The indicator is a bar narrowed 2 pixels per side and moved down 4, with
						// 6-pixel ticks at both ends that rise 4 pixels except at slot 0 and drop
						// 4 pixels except at the last slot. For example, a middle slot at X 2,
						// width 196, Y 50 gives left points (10,54), (4,50), (4,58), (10,54).
						int last = _betweenTools.Length - 1;

						r = _dropIndicatorRectangle;

						PointF[] pts = new PointF[8];

						r.Inflate(-2, 0);
						r.Offset(0, 4);

						// left bar
						pts[0].X = r.X + 6;
						pts[0].Y = r.Y;

						if (_dropIndicator == 0)
						{
							pts[1].X = r.X;
							pts[1].Y = r.Y;
						}
						else
						{
							pts[1].X = r.X;
							pts[1].Y = r.Y - 4;
						}

						if (last == _dropIndicator)
						{
							pts[2].X = r.X;
							pts[2].Y = r.Y;
						}
						else
						{
							pts[2].X = r.X;
							pts[2].Y = r.Y + 4;
						}

						pts[3].X = r.X + 6;
						pts[3].Y = r.Y;

						// right bar
						pts[4].X = r.Right - 6;
						pts[4].Y = r.Y;

						if (_dropIndicator == 0)
						{
							pts[5].X = r.Right;
							pts[5].Y = r.Y;
						}
						else
						{
							pts[5].X = r.Right;
							pts[5].Y = r.Y - 4;
						}

						if (last == _dropIndicator)
						{
							pts[6].X = r.Right;
							pts[6].Y = r.Y;
						}
						else
						{
							pts[6].X = r.Right;
							pts[6].Y = r.Y + 4;
						}

						pts[7].X = r.Right - 6;
						pts[7].Y = r.Y;

						GraphicsPath gp = new GraphicsPath(FillMode.Winding);

						try
						{
							gp.AddLines(pts);
							g.FillPath(Brushes.Black, gp);
							g.DrawPath(Pens.Black, gp);
						}
						finally
						{
							gp?.Dispose();
						}
					}
				}
			}

			if (ToolGroups.Count == 0)
			{
				// The message is measured word-wrapped to the client width and drawn from the top
				// band origin.
				string str = Resources.CommonResources.ToolBoxEmptyText;
				Point location = Point.Round(_topLeft.Location);
				var size = TextRenderer.MeasureText(g, str, Font, new Size(ClientRectangle.Width, 0), TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

				TextRenderer.DrawText(g, str, Font, new Rectangle(location, size), ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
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
			// Arrow button clicks scroll by exactly one tool.
			ScrollDown(1);
		}

		private void TopLeftScrollButtonEventHandler(object sender, EventArgs e)
		{
			ScrollUp(1);
		}

		internal void ScrollUp(int count)
		{
			// No-op at the top; otherwise the relayout repositions every tool from the new first
			// index.
			if (_firstVisibleTool <= 0) return;

			_firstVisibleTool -= count;
			PerformLayout();
			Invalidate();
		}

		internal void ScrollDown(int count)
		{
			// Refuses in button mode when the last tool is already visible and the bottom button
			// is hidden, or when the first visible tool is already the last one.
			if ((((_lastVisibleTool == _lastTool) && (_scrollbar == null)) && (BottomRightScrollButton.Visible == false)) || _firstVisibleTool >= _lastTool)
			{
				return;
			}
			_firstVisibleTool += count;
			PerformLayout();
			Invalidate();
		}

		/// <summary>
		/// Measures every tool's height + 2 and totals those from _firstVisibleTool on. If scrolled
		/// and that total leaves room, it steps back while the spare space exceeds the previous
		/// tool's height. For example, an area of 300, five tools of 62 each and first 3 give spare
		/// 174, then first 2 (112 left) and first 1 (50 left), stopping at tool 0.
		/// </summary>
		private void  RecheckFirstVisibleTool(Graphics g)
		{
			float[] hs = new float[_groupSelected.Tools.Count];
			float vsTotal = 0;
			float vs = 0;

			for (int i = 0; i < _groupSelected.Tools.Count; ++i)
			{
				vs = _groupSelected.Tools[i].CalcSize(g, _background).Height + 2f;
				hs[i] = vs;
				if (i >= _firstVisibleTool)
					vsTotal += vs;
			}

			if (_firstVisibleTool > 0 && _background.Height > vsTotal)
			{
				var s = _background.Height - vsTotal - 2f;
				for (int i = _firstVisibleTool - 1; i >= 0; --i)
				{
					if (!(s > hs[i]) || _firstVisibleTool <= 0)
						break;

					_firstVisibleTool -= 1;
					MoveScrollbar();
					vsTotal += hs[i];
					s -= hs[i];
				}
			}

			if (_showScrollButtons == true)
			{
				SetScrollButtonVisibleForEachTool(vsTotal);
			}
		}

		private void SetScrollButtonVisibleForEachTool(float totalToolHeightVisible)
		{
			// Arrow buttons on tools are shown whenever the list is scrolled or its content is
			// taller than the area.
			if (_firstVisibleTool > 0 || _background.Height < totalToolHeightVisible)
			{
				foreach (Tool t in _groupSelected.Tools)
					t.ScrollButtonVisible = true;
			}
			else
			{
				foreach (Tool t in _groupSelected.Tools)
					t.ScrollButtonVisible = false;
			}
		}
		#endregion

		#region Persistence methods

		/// <summary>
		/// Writes, in order: the stream position as a long, border style, background style, two
		/// ARGB colors, the flat-look flag, the group count, then each group; Load must read in
		/// exactly this order. The writer is left undisposed, so the caller's stream stays open.
		/// </summary>
		public void Save(System.IO.Stream stream)
		{
			System.IO.BinaryWriter bw = new System.IO.BinaryWriter(stream, System.Text.Encoding.Unicode);

			// save current stream position (in order to compare this value with long readed at runtime)
			long l = stream.Position;
			bw.Write(l);

			// write control info
			bw.Write((int)_borderStyles);
			bw.Write((int)_backgroundStyle);

			bw.Write(_gradientStartColor.ToArgb());
			bw.Write(_gradientEndColor.ToArgb());
			bw.Write(_flatLook);

			// write groups
			int c = _groups.Count;
			bw.Write(c);

			foreach (Group g in _groups)
			{
				g.Save(bw);
			}
		}

		public void Load(System.IO.Stream stream)
		{
			SuspendLayout();

			// Clears existing groups and hover or selection references first so no stale group
			// survives the reload.
			ToolGroups.Clear();

			_groupSelected = null;
			_groupHover = null;
			_groupAfterSelected = null;

			// leaveOpen is true, so the caller keeps ownership of the stream.
			System.IO.BinaryReader br = new System.IO.BinaryReader(stream, System.Text.Encoding.Unicode, true);

			// read stream position
			br.ReadInt64();

			//read control info
			_borderStyles = (BorderStyle)br.ReadInt32();
			_backgroundStyle = (BackgroundStyle)br.ReadInt32();

			_gradientStartColor = Color.FromArgb(br.ReadInt32());
			_gradientEndColor = Color.FromArgb(br.ReadInt32());
			_flatLook = br.ReadBoolean();

			//read groups
			int count = br.ReadInt32();
			{
				for (int i = 0; i < count; i++)
				{
					Group g = new Group();
					g.Load(br);
					_groups.Add(g);
				}
			}
			if (count > 0)
			{
				// Assigns the field directly, so loading raises no GroupChanged or
				// SelectedGroupChanged.
				_groupSelected = ToolGroups[0];
			}

			ResumeLayout();
		}
		#endregion

		#region ISupportInitialize Members

		public void BeginInit()
		{
			// Initialization batching is not used; both interface methods do nothing.
			return;
		}


		public void EndInit()
		{
			return;
		}
		#endregion

		// messages (for Automation)
		protected override void WndProc(ref Message m)
		{
			const int UiaRootObjectId = -25;

			// WM_GETOBJECT with lParam equal to UiaRootObjectId requests a UI Automation provider;
			// the host answers with the named toolbox provider for this control, and every other
			// message goes to the base handler.
			if (m.Msg == 0x003D) // WM_GETOBJECT
			{
				if (m.LParam.ToInt64() == UiaRootObjectId) // Try to support Microsoft UI Automation toolkit
				{
					// Determine which provider (class) must be used
					m.Result = AccessibilityProviderHost.Instance.GetProviderResult(m.WParam, m.LParam,
						"UIAutomationProviders.ToolboxProvider", this);
					return;
				}
			}

			base.WndProc(ref m);
		}
	}
}
