using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Thin drag-only scrollbar laid over the list bar. The thumb appears only when the selected
	/// group overflows. Hiding collapses Width to 0, and dragging scrolls the list bar in whole
	/// tool rows.
	/// </summary>
	internal class ScrollBar2 : System.Windows.Forms.UserControl
	{
		#region Code that manages the user control generation


		private const int DefaultThumbWidth = 6;
		GrapeCity.ActiveReports.Design.Toolbox.GroupListbar _groupListbar;
		int nClickPoint; // Position within the thumb where mouse is originally clicked
		int moThumbTop;
		bool moThumbDown;
		bool moThumbDragging;
		System.Windows.Forms.Timer _leavingTimer;

		internal int ThumbWidth { get; }

		internal System.Drawing.Color ThumbColor { get; set; } = System.Drawing.Color.LightGray;


		/// <summary>
		/// Calculates the height of the thumb
		/// </summary>
		private int GetThumbHeight()
		{
			if ( moMaximum == 0 )
				return 0; // No tools are present
			
			// The thumb is proportional to the visible share of the group. A background of 200, a
			// group of 800 and Height 200 give a 50 px thumb.
			int iRetVal = (int)( _groupListbar.GetBackgroundHeight() / moMaximum * Height );
			if ( iRetVal > Height )
				iRetVal = Height; // Max the thumb can be - proportionate to the viewerarea - weird case, shouldn't happen

			if ( iRetVal < 5 )
				iRetVal = 5; // thumb won't shrink anymore
			return iRetVal;
		}

		/// <summary>
		/// Total group height in pixels. When it is 0, the thumb height is 0 and the thumb sits at
		/// the top.
		/// </summary>
		float moMaximum = 100;
		/// <summary>
		/// Starts hidden. Show reveals the thumb only when it is shorter than the bar.
		/// </summary>
		bool _hidden = true;

		internal ScrollBar2( GrapeCity.ActiveReports.Design.Toolbox.GroupListbar groupListbar )
		{
			ThumbWidth = DpiScaler.ScaleToCurrentDpiX(DefaultThumbWidth);
			_groupListbar = groupListbar;

			_leavingTimer = new System.Windows.Forms.Timer();
			// Hiding waits one 200 ms tick. Entering the bar or calling Show within that time
			// cancels it.
			_leavingTimer.Interval = 200;
			_leavingTimer.Tick += LeavingTimerEventHandler;
			_leavingTimer.Enabled = false;

			MouseDown += OnThumbMouseDown;
			MouseMove += OnThumbMouseMove;
			MouseUp += OnThumbMouseUp;
			SizeChanged += OnSizeChanged;

			SetStyle( System.Windows.Forms.ControlStyles.ResizeRedraw, true );
			SetStyle( System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true );
			SetStyle( System.Windows.Forms.ControlStyles.DoubleBuffer, true );

			Width = ThumbWidth;
			Height = _groupListbar.Height;
			// Switching groups resets the scroll range and hides the thumb until Show is called
			// again.
			_groupListbar.SelectedGroupChanged += delegate(object sender, EventArgs e) 
			{
				moMaximum = _groupListbar.GetGroupHeight();
				_hidden = true;
			};

			if (_groupListbar.Selected != null)
			{
				moMaximum = (int) _groupListbar.GetGroupHeight();
				
				// Maps the list bar's scroll offset into bar pixels. An offset of 300 in a group
				// of 800 on a 200 px bar puts the top at 75.
				moThumbTop = moMaximum > 0 ? (int)(_groupListbar.GetTopOffset() / moMaximum * Height) : 0;
			}
		}
		#region Dispose code
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				_leavingTimer.Tick -= LeavingTimerEventHandler;
				_leavingTimer.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
		#endregion

		/// <summary>
		/// One-shot: the timer stops itself. If the bar is already hidden nothing else happens.
		/// Otherwise the width collapses and the list bar is told the mouse left.
		/// </summary>
		private void LeavingTimerEventHandler(object sender, EventArgs e)
		{
			if (_leavingTimer.Enabled)
			{
				_leavingTimer.Enabled = false;
			}
			if (_hidden)
				return;
			Width = 0;
			_hidden = true;
			_groupListbar.RaiseMouseLeave();
			Invalidate();
		}

		/// <summary>
		/// When mouse enters the thumb, stop the timer to hide
		/// </summary>
		protected override void OnMouseEnter(EventArgs e)
		{
			_leavingTimer.Enabled = false;
			base.OnMouseEnter( e );
		}

		/// <summary>
		/// Leaving only starts the hide timer. The thumb stays until the timer ticks.
		/// </summary>
		protected override void OnMouseLeave( EventArgs e )
		{
			this.Hide();
			base.OnMouseLeave( e );
		}

		/// <summary>
		/// To show the thumb based on the condition
		/// </summary>
		internal void Show()
		{
			if (_leavingTimer.Enabled)
			{
				_leavingTimer.Enabled = false;
			}
			if (_hidden)
			{
				// Shown only when the thumb would be shorter than the bar, that is, when there is
				// something to scroll.
				if (this.Height > GetThumbHeight())
				{
					Width = ThumbWidth;
					_hidden = false;
					Invalidate();
				}
			}
			
		}

		internal void SetTopOffset( float fOffset )
		{
			// Same mapping as in the constructor. A zero range pins the thumb to the top.
			moThumbTop = moMaximum > 0 ? (int)(fOffset / moMaximum * Height) : 0;
			Invalidate();
		}

		protected override void OnPaint( System.Windows.Forms.PaintEventArgs e )
		{
			if (_hidden)
				return;
			e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			using ( System.Drawing.SolidBrush sbx = new System.Drawing.SolidBrush( ThumbColor ) )
			{
				int thumbHeight = GetThumbHeight();
				if ( thumbHeight > 0 )
				{
					e.Graphics.FillRectangle( sbx, new System.Drawing.Rectangle( 0, moThumbTop, ThumbWidth, thumbHeight ) );
				}
			}
		}

		/// <summary>
		/// Refresh the thumb - typically executed when the size of the viewer is refreshed
		/// </summary>
		void OnSizeChanged(object sender, EventArgs e)
		{
			// The range is recalculated only when the selected group has visible tools.
			if (_groupListbar.Selected == null || _groupListbar.Selected.VisibleTools.Count == 0)
				return;
			moMaximum = _groupListbar.GetGroupHeight();
			SetTopOffset(_groupListbar.GetTopOffset());

			// Hidden when the whole group fits in the bar or the thumb would fill it.
			if (Height <= GetThumbHeight() || moMaximum <= Height)
			{
				Width = 0;
				_hidden = true;
				moThumbTop = 0;
			}
			
		}

		void OnThumbMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point point = this.PointToClient( Cursor.Position ); // Synchronize mouse position with this
			Rectangle thumbRect = new Rectangle( new Point (0, moThumbTop ), new Size( Width, GetThumbHeight() ) );
			if ( thumbRect.Contains( point ) )
			{
				// Offset of the grab point inside the thumb, so dragging keeps that point under
				// the cursor.
				nClickPoint = point.Y - moThumbTop;
				moThumbDown = true;
			}
		}

		void OnThumbMouseUp( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			moThumbDown = false;
			moThumbDragging = false;
		}

		/// <summary>
		/// Moves the thumb with the cursor, clamped to 0 through Height minus the thumb height. The
		/// list bar then scrolls by the whole tool rows the move covers.
		/// </summary>
		void MoveThumb( int iThumbTopLocation )
		{
			// Set local copies of the stuff we need to calculate the scrolling and thumb movement
			int iClickPoint = nClickPoint;
			int iThumbHeight = GetThumbHeight();
			// One tool row in bar pixels: a row of 20, a group of 800 and a bar of 200 give 5 px
			// per row.
			float fLinePageSize = _groupListbar.Selected.VisibleTools[0].ToolBounds.Height * Height / moMaximum;
			// Thumb top for the list bar's current offset, before this move is applied.
			float fThumbTop = moMaximum > 0 ? (float)_groupListbar.GetTopOffset() / moMaximum * Height : 0;

			int iTraversableHeight = Height - iThumbHeight; // can't physically get to this height
			if ( moThumbDown && iTraversableHeight > 0 )
			{
				// Figure out if they moved the thumb above the min mark or below the max
				int iNewQuery = iThumbTopLocation - iClickPoint;
				if ( iNewQuery < 0 )
					moThumbTop = iNewQuery = 0;
				else if ( iNewQuery > iTraversableHeight )
				{
					moThumbTop = iNewQuery = iTraversableHeight;
				}
				else
					moThumbTop = iThumbTopLocation - iClickPoint; // thumb's top position


				// Calculate the number of scroll lines to scroll by
				int iScroll = (int)( System.Math.Abs( fThumbTop - moThumbTop ) / fLinePageSize );
				// A 12 px move with 5 px rows scrolls 2 rows. Moves shorter than a row scroll
				// nothing, except at the bottom edge.
				if ( iScroll > 0 )
				{
					if ( moThumbTop > fThumbTop )
						_groupListbar.ScrollDown( iScroll );
					else
						_groupListbar.ScrollUp( iScroll );
				}
				else
				{
					// Autoscroll ability
					// If scrollbar is almost at the bottom, scroll down one line
					if ( Height - moThumbTop - iThumbHeight < 1 )
					{
						if ( moThumbTop > fThumbTop )
						{
							// Make sure that the groupbar isn't already completely scrolled down
							if ( _groupListbar.Selected.VisibleTools[_groupListbar.Selected.VisibleTools.Count - 1].ToolBounds.Bottom > moThumbTop + iThumbHeight )
								_groupListbar.ScrollDown( 1 );
						}
					}
				}

				// Pending messages, including the list bar's repaint after scrolling, are
				// processed before the thumb redraws.
				Application.DoEvents();
				Invalidate();
			}
		}

		void OnThumbMouseMove( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			// Any move after a press inside the thumb starts a drag. A press outside the thumb
			// never drags.
			if ( moThumbDown )
				moThumbDragging = true;
			
			if ( moThumbDragging )
				MoveThumb( e.Y );
		}

		/// <summary>
		/// Hiding goes through the timer, so it takes effect on the next tick unless Show or a
		/// mouse enter cancels it.
		/// </summary>
		internal void Hide()
		{
			if (_leavingTimer.Enabled == false)
			{
				_leavingTimer.Enabled = true;
			}
		}
	}
}
