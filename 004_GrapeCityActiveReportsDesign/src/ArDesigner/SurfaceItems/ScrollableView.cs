/*
 * Gives a control its own horizontal and vertical scroll bars, shown only while the subclass's
 * ScrollableArea exceeds the display, and exposes the offset as ScrollPosition in negative
 * coordinates. RecalcScrollBars decides which bars exist, in two passes because adding one bar
 * shrinks the space left for content, then lays them out and sets their ranges. Changes to a bar's
 * value and mouse-wheel input both end in the Scroll event and a repaint. In right-to-left layouts
 * the vertical bar sits on the left and the horizontal value is inverted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Tools;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

/// <summary>
/// Specifies add supported scrolling.
/// </summary>
abstract partial class ScrollableView : Control
{
	/// <summary>
	/// Default constructor.
	/// </summary>
	protected ScrollableView() : base()
	{
		// Double buffering cuts flicker when the content repaints on every scroll change.
		SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
	}

	/// <summary>
	/// Each bar is null while not needed; Insert methods create it and RecalcScrollBars removes it.
	/// </summary>
	private HScrollBar _hscroll;
	private VScrollBar _vscroll;

	/// <summary>
	/// Gets the size of the whole content; the scroll bars appear when it does not fit the display.
	/// </summary>
	protected abstract Size ScrollableArea { get; }

	/// <summary>
	/// Occurs when the scroll position or the scroll bars change.
	/// </summary>
	public event EventHandler Scroll;

	/// <inheritdoc />
	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
		if (disposing && (_hscroll != null))
		{
			_hscroll.Dispose();
		}
		if (disposing && (_vscroll != null))
		{
			_vscroll.Dispose();
		}
	}

	/// <summary>
	/// Gets or sets the scroll position.
	/// </summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Point ScrollPosition
	{
		get
		{
			int hvalue = 0;
			int vvalue = 0;
			if (_hscroll != null)
			{
				// A bar value of 120 gives X = -120, so content is drawn shifted left by 120.
				hvalue = -_hscroll.Value;
				// Negative value for left-cutting totility.
				if (RightToLeft == RightToLeft.Yes)
				{
					// For RightToLeft controls invert the scroll value.
					int negativeOffset = Math.Max(0, _hscroll.Maximum - _hscroll.LargeChange);
					// With Maximum 1000 and LargeChange 400 the offset is 600, so a value of 600
					// gives X 0 and a value of 0 gives X -600.
					hvalue = _hscroll.Value - negativeOffset;
				}
			}
			if (_vscroll != null)
			{
				vvalue = -_vscroll.Value;
				// Negative value for left-cutting totility.
			}
			return new Point(hvalue, vvalue);
		}
		set
		{
			if (_hscroll != null)
			{
				int negativeOffset = Math.Max(0, _hscroll.Maximum - _hscroll.LargeChange);
				// Clamps into 0..offset: X -700 with offset 600 gives value 600, and any positive
				// X gives 0.
				value.X = Math.Max(0, Math.Min(-value.X, negativeOffset));
				if (RightToLeft == RightToLeft.Yes)
				{
					// For RightToLeft controls invert the scroll value.
					value.X = negativeOffset - value.X;
				}
				_hscroll.Value = value.X;
			}
			if (_vscroll != null)
			{
				int negativeOffset = Math.Max(0, _vscroll.Maximum - _vscroll.LargeChange);
				value.Y = Math.Max(0, Math.Min(-value.Y, negativeOffset));
				_vscroll.Value = value.Y;
			}
		}
	}

	/// <inheritdoc />
	public override Rectangle DisplayRectangle
	{
		get
		{
			// Removes the bar thicknesses from the base area; in right-to-left mode content starts
			// after the vertical bar on the left.
			Rectangle displayRect = base.DisplayRectangle;
			if (_vscroll != null)
			{
				displayRect.Width -= _vscroll.Width;
				if (RightToLeft == RightToLeft.Yes)
				{
					// For RightToLeft controls invert the scroll value.
					displayRect.X += _vscroll.Width;
				}
			}
			if (_hscroll != null)
			{
				displayRect.Height -= _hscroll.Height;
			}
			return displayRect;
		}
	}

	internal void RecalcScrollBars()
	{
		// The first pass measures against the area with no bars at all.
		Size display = base.DisplayRectangle.Size;
		// Redesign the vscroll and hscroll
		if (display.Height < ScrollableArea.Height)
		{
			InsertVScrollBar();
		}
		else if (_vscroll != null)
		{
			// The field is cleared and the handler unhooked before the bar is removed and
			// disposed.
			var tmp = _vscroll;
			_vscroll = null;
			tmp.ValueChanged -= VScroll_ValueChanged;
			Controls.Remove(tmp);
			tmp.Dispose();
		}
		if (display.Width < ScrollableArea.Width)
		{
			InsertHScrollBar();
		}
		else if (_hscroll != null)
		{
			var tmp = _hscroll;
			_hscroll = null;
			tmp.ValueChanged -= HScroll_ValueChanged;
			Controls.Remove(tmp);
			tmp.Dispose();
		}

		// The second pass rechecks with the room the bars leave: for a 500x400 display and a
		// 520x390 area, the first pass adds only the horizontal bar; if it is 17 high, 383 is
		// under 390, so a vertical bar is added too. This pass only adds bars.
		Size displayChanged = DisplayRectangle.Size;

		// Redesign the vscroll and hscroll with a new display size
		if (displayChanged.Height < ScrollableArea.Height)
		{
			InsertVScrollBar();
		}
		if (displayChanged.Width < ScrollableArea.Width)
		{
			InsertHScrollBar();
		}

		RecalcVScrollBar();
		RecalcHScrollBar();

		// Scroll is raised after every recalculation, even if the position did not change.
		OnScrollChanged(EventArgs.Empty);

		Invalidate();
	}

	void RecalcHScrollBar()
	{
		if (_hscroll != null)
		{
			int x = 0;
			// A client width of 800 with a 17-wide vertical bar gives a 783-wide bar, placed at x
			// 17 in right-to-left mode.
			int width = ClientRectangle.Width;
			if (_vscroll != null)
			{
				if (RightToLeft == RightToLeft.Yes)
				{
					x += _vscroll.Width;
				}
				width -= _vscroll.Width;
			}
			int y = ClientRectangle.Height - _hscroll.Height;
			_hscroll.Location = new Point(x, y);
			_hscroll.Width = width;
			_hscroll.Minimum = 0;
			// An area of 1000 with a width of 783 gives LargeChange 783, SmallChange 156 and a
			// largest offset of 217.
			_hscroll.Maximum = Math.Max(0, ScrollableArea.Width);
			_hscroll.LargeChange = Math.Max(5, width);
			_hscroll.SmallChange = _hscroll.LargeChange / 5;
			int negativeOffset = Math.Max(0, _hscroll.Maximum - _hscroll.LargeChange);
			// Pulls the value back when the view grew or the content shrank, so the view never
			// scrolls past the end.
			if (_hscroll.Value > negativeOffset)
			{
				_hscroll.Value = negativeOffset;
			}
			_hscroll.BringToFront();
		}
	}

	void RecalcVScrollBar()
	{
		if (_vscroll != null)
		{
			int x = 0;
			int height = ClientRectangle.Height;
			if (_hscroll != null)
			{
				height -= _hscroll.Height;
			}
			// Here y holds the horizontal position and x the top, as the Location below takes them
			// in that order.
			int y = ClientRectangle.Width - _vscroll.Width;
			if (RightToLeft == RightToLeft.Yes)
			{
				y = 0;
			}
			_vscroll.Location = new Point(y, x);
			_vscroll.Height = height;
			_vscroll.Minimum = 0;
			_vscroll.Maximum = Math.Max(0, ScrollableArea.Height);
			_vscroll.LargeChange = Math.Max(5, height);
			_vscroll.SmallChange = _vscroll.LargeChange / 5;
			int negativeOffset = Math.Max(0, _vscroll.Maximum - _vscroll.LargeChange);
			if (_vscroll.Value > negativeOffset)
			{
				_vscroll.Value = negativeOffset;
			}
			_vscroll.BringToFront();
		}
	}

	void InsertHScrollBar()
	{
		if (_hscroll == null)
		{
			_hscroll = new HScrollBar();
			// Keeping the bars out of the tab order leaves keyboard focus on the view.
			_hscroll.TabStop = false;
			_hscroll.ValueChanged += HScroll_ValueChanged;
			Controls.Add(_hscroll);
		}
	}

	void InsertVScrollBar()
	{
		if (_vscroll == null)
		{
			_vscroll = new VScrollBar();
			_vscroll.TabStop = false;
			_vscroll.ValueChanged += VScroll_ValueChanged;
			Controls.Add(_vscroll);
		}
	}

	/// <inheritdoc />
	protected override void OnMouseWheel(MouseEventArgs e)
	{
		// The modifier keys choose the axis; assigning through the ScrollPosition setter clamps
		// the result, and the changed bar value then raises Scroll.
		bool vertical = ScrollableTools.IsVerticalScrollableByKeys(ModifierKeys);
		ScrollPosition = ScrollableTools.CalculateScrollPoint(ScrollPosition, e.Delta, Font, vertical);
		base.OnMouseWheel(e);
	}

	void VScroll_ValueChanged(object sender, EventArgs e)
	{
		OnScrollChanged(EventArgs.Empty);
		Invalidate();
	}

	void HScroll_ValueChanged(object sender, EventArgs e)
	{
		OnScrollChanged(EventArgs.Empty);
		Invalidate();
	}

	/// <summary>
	/// Raises the <see cref="Scroll" /> event.
	/// </summary>
	/// <param name="e">The event data.</param>
	protected virtual void OnScrollChanged(EventArgs e)
	{
		// Skips raising the event when there are no subscribers.
		if (Scroll != null)
			Scroll(this, e);
	}
}
