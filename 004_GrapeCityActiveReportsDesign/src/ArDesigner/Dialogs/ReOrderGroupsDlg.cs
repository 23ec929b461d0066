/*
 * Shows a list of group names as boxes in a scrollable panel, each one row lower and a few pixels
 * further right than the last, and lets the user reorder them by dragging with the left mouse
 * button. ReorderGroups loads the names, RecalcLayout gives each box a rectangle in unscrolled
 * content coordinates, and OnPaint draws the boxes shifted by the scroll position. A drag runs
 * OnMouseDown, OnMouseMove and OnMouseUp in that order. The pressed item is copied into a MoveWin
 * popup that follows the pointer, the row under the dragged item's center becomes the drop index,
 * and releasing the button moves the item to that row. GetGroupMapping then reports, for each new
 * position, the index that group had in the original array.
 */
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	internal class ReOrderGroupsPanel : ScrollableControl
	{
		enum ArrowDirection
		{
			Left,
			Right
		}
		System.ComponentModel.IContainer _components;
		/// <summary>
		/// Items in display order; drags reorder this list, while _groupNames keeps the order
		/// passed to ReorderGroups.
		/// </summary>
		List<GroupItem> _groupItems = new List<GroupItem>();
		/// <summary>
		/// Row the dragged item would land on, or -1 when no drag is active; OnPaint draws red
		/// arrows beside this row.
		/// </summary>
		int _dropIndex = -1;
		int _moveItemIndex = -1;
		Point _scrollOffset = Point.Empty;
		const int _bias = 8;
		/// <summary>
		/// Height of the last item laid out; HoverTest treats every row as this tall.
		/// </summary>
		int _itemHeight = Int32.MinValue;
		bool _isDragging;
		Point _initPoint = Point.Empty;
		Point _curPoint = Point.Empty;
		MoveWin _ptrMoveWin;
		GroupItem _ptr;
		Point _offsetPoint = Point.Empty;
		Rectangle _dataRect = Rectangle.Empty;
		/// <summary>
		/// AutoScrollPosition at drag start, which is zero or negative; it maps the item's content
		/// rectangle to where the item was visible when the drag began.
		/// </summary>
		Point _initScrollPosition = Point.Empty;
		/// <summary>
		/// Index of the pressed item; OnMouseUp removes the item from this position.
		/// </summary>
		int _hit;
		const int ItemsIndent = 8;
		int _maxHorizontalExtent;
		string[] _groupNames;
		public ReOrderGroupsPanel()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			InitializeComponent();
			Layout += ((a, b) => { RecalcLayout(); });
		}
		public void ReorderGroups(string[] groupNames)
		{
			// Replaces all items; each AddGroup call lays out the whole list again.
			_groupItems.Clear();
			_groupNames = groupNames;
			foreach (var name in groupNames)
			{
				AddGroup(name);
			}
		}
		/// <summary>
		/// For each display position i, finds the original index j with the same name, so the
		/// result maps new order to old. Example: A, B, C with C dragged to the top gives C, A, B
		/// and the mapping 2, 0, 1. With duplicate names the last matching j wins. ReorderGroups
		/// must have run first.
		/// </summary>
		public int[] GetGroupMapping()
		{
			var mapping = new int[_groupNames.Length];
			for (var i = 0; i < _groupNames.Length; i++)
			{
				for (var j = 0; j < _groupNames.Length; j++)
				{
					if (_groupItems[i].Name == _groupNames[j])
					{
						mapping[i] = j;
					}
				}
			}
			return mapping;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_components != null)
				{
					_components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			// ReOrderGroupsPanel
			this.AutoScroll = true;
			this.BackColor = SystemColors.ControlDark;
			this.Name = "ReOrderGroupsPanel2";
			this.Size = new System.Drawing.Size(400, 264);
			this.PerformLayout();
			this.PerformLayout();
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if ((MouseButtons.Left != e.Button))
			{
				return;
			}
			_hit = this.HitTest(new Point(e.X, e.Y));
			if (-1 == _hit)
			{
				return;
			}
			_dropIndex = _hit;
			_isDragging = true;
			_initPoint = this.PointToScreen(new Point(e.X, e.Y));
			_curPoint = _initPoint;
			_ptr = _groupItems[_hit];
			_moveItemIndex = _hit;
			// The popup copies the pressed item and is placed over its on-screen bounds.
			_ptrMoveWin = new MoveWin(_ptr);
			// calculate the source item bounds in screen coordinate
			Rectangle r = _ptr.Rect;
			r = RectangleToScreen(r);
			Rectangle sr = r;
			// setting moving window property based on the source item bounds
			_ptrMoveWin.BackColor = Color.FromKnownColor(KnownColor.Control);
			_ptrMoveWin.Bounds = sr;
			_ptrMoveWin.ShowPopup();
			_initScrollPosition = AutoScrollPosition;
			this.UpdateSelectedItemPosition(_initPoint);
			_dataRect = this.Bounds;
			this.Invalidate(true);
			// Capturing the mouse keeps move and up events arriving after the pointer leaves the
			// panel.
			Capture = true;
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!_isDragging)
			{
				int hit = this.HitTest(new Point(e.X, e.Y));
				if (-1 == hit)
				{
					this.Cursor = Cursors.Default;
					return;
				}
				else
				{
					this.Cursor = Cursors.Hand;
					return;
				}
			}
			//update selected item
			Point curPoint = new Point(e.X, e.Y);
			Point p = PointToScreen(curPoint);
			// A move that leaves the screen position unchanged is skipped, so auto-scrolling
			// advances only when the pointer actually moves.
			if (p.X == _curPoint.X && p.Y == _curPoint.Y)
			{
				return;
			}
			UpdateScrolling(curPoint);
			//Update Window Position
			this.UpdateSelectedItemPosition(p);
			//save current point
			_curPoint = p;
			// find pointed item
			var itemY = _ptr.Rect.Top + _initScrollPosition.Y;
			itemY += p.Y - _initPoint.Y + _itemHeight / 2;
			int index = HoverTest(itemY);
			// Dragging above the first row or below the last clamps the drop index to the ends of
			// the list.
			if (index < 0)
			{
				index = 0;
			}
			if (index >= _groupItems.Count)
			{
				index = _groupItems.Count - 1;
			}
			if (_dropIndex != index)
			{
				_dropIndex = index;
			}
			Invalidate();
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!_isDragging)
			{
				return;
			}
			//hide source item draging effect window
			_ptrMoveWin.Dispose();
			_ptrMoveWin.Visible = false;
			//Stop Dragging
			_isDragging = false;
			// Removing the item first and then inserting at _dropIndex in the shortened list
			// leaves it exactly on the drop row. Example: A, B, C with A dropped on row 2 becomes
			// B, C and then B, C, A.
			if (_dropIndex != -1 && _dropIndex != _hit)
			{
				//remove the source item
				_groupItems.RemoveAt(_hit);
				// rewrite item index
				_ptr.index = _dropIndex;
				//insert to the new place
				_groupItems.Insert(_dropIndex, _ptr);
			}
			_moveItemIndex = -1;
			_dropIndex = -1;
			this.Capture = false;
			RecalcLayout();
		}
		private void UpdateSelectedItemPosition(Point p)
		{
			// Shifts the item's screen position by the pointer's travel and the initial scroll
			// offset, so the popup keeps the offset from the pointer it had at the press.
			Point pt = _ptr.Rect.Location;
			pt = PointToScreen(pt);
			pt.Offset(p.X - _initPoint.X, p.Y - _initPoint.Y);
			pt.Offset(_initScrollPosition);
			_ptrMoveWin.Location = pt;
		}
		private void UpdateScrolling(Point curPoint)
		{
			// Within 40 pixels of an edge, each handled move scrolls one pixel toward that edge
			// while room remains. Example: pointer at y 30 with the view scrolled 100 px down sets
			// the vertical position to 99.
			const int scrollIndent = 40;
			var delta = Point.Empty;
			var curScrollOffset = Point.Empty;
			curScrollOffset.X = -AutoScrollPosition.X; //convert AutoScrollPosition to scroll bar position
			curScrollOffset.Y = -AutoScrollPosition.Y;
			if (curPoint.X - scrollIndent < 0)
			{
				if (curScrollOffset.X > 0)
				{
					delta.X--;
				}
			}
			if (curPoint.Y - scrollIndent < 0)
			{
				if (curScrollOffset.Y > 0)
				{
					delta.Y--;
				}
			}
			if ((ClientSize.Width - curPoint.X - scrollIndent) < 0)
			{
				if ((DisplayRectangle.Width - ClientSize.Width - curScrollOffset.X) > 0)
				{
					delta.X++;
				}
			}
			if ((ClientSize.Height - curPoint.Y - scrollIndent) < 0)
			{
				if ((DisplayRectangle.Height - ClientSize.Height - curScrollOffset.Y) > 0)
				{
					delta.Y++;
				}
			}
			curScrollOffset.Offset(delta);
			//apply the scrolling value
			AutoScrollPosition = curScrollOffset;
		}
		private void AddGroup(string name)
		{
			GroupItem gi = new GroupItem();
			gi.index = _groupItems.Count;
			gi.Name = name;
			_groupItems.Add(gi);
			RecalcLayout();
		}
		public void RecalcLayout()
		{
			_maxHorizontalExtent = 0;
			// Each item goes one row lower and ItemsIndent pixels further right than the previous
			// one.
			int horzCaret = _bias;
			int vertCaret = _bias;
			for (int i = 0; i < _groupItems.Count; ++i)
			{
				GroupItem gitem = _groupItems[i];
				// get the approprated items bounds
				using (var gs = CreateGraphics())
				{
					Point ptr = new Point(horzCaret, vertCaret);
					Size size = GroupItem.CalcSize(gitem.Name, Font, gs);
					gitem.Rect = new Rectangle(ptr, size);
					_itemHeight = gitem.Rect.Height;
				}
				if (gitem.Rect.Right > _maxHorizontalExtent)
				{
					_maxHorizontalExtent = gitem.Rect.Right;
				}
				horzCaret += ItemsIndent;
				vertCaret += _itemHeight + _bias;
			}
			// The scroll area reaches the rightmost item edge plus a margin and the bottom of the
			// last row.
			this.AutoScrollMinSize = new Size(_maxHorizontalExtent + _bias, vertCaret);
			Invalidate(true);
		}
		private int HitTest(Point p)
		{
			for (int i = 0; i < _groupItems.Count; ++i)
			{
				Rectangle r = (_groupItems[i] as GroupItem).Rect;
				// Adding AutoScrollPosition maps the stored content rectangle to client
				// coordinates; the first match wins.
				r.Offset(AutoScrollPosition);
				if (r.Contains(p))
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Subtracting AutoScrollPosition.Y adds the scrolled distance back, then the top margin is
		/// removed and the rest is divided by the row pitch. Integer division truncates toward
		/// zero, and OnMouseMove clamps results that fall outside the list.
		/// </summary>
		private int HoverTest(int itemY)
		{
			//how many items where self item mean controled item
			return ((itemY - _bias - AutoScrollPosition.Y) / (_itemHeight + _bias));
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			using (var br = new SolidBrush(BackColor))
			{
				Rectangle clipR = e.ClipRectangle;
				g.FillRectangle(br, clipR);
			}
			Point appliedScrollingOffset = AutoScrollPosition;
			for (int i = 0; i < _groupItems.Count; ++i)
			{
				GroupItem gitem = _groupItems[i];
				Rectangle gitemRect = gitem.Rect;
				gitemRect.Offset(appliedScrollingOffset);
				Color color;
				// The dragged item stays in its old slot, drawn lighter, while the popup shows it
				// moving.
				if (i == _moveItemIndex)
				{
					//The Item be moved
					color = Color.FromKnownColor(KnownColor.ControlLightLight);
				}
				else
				{
					color = Color.FromKnownColor(KnownColor.Control);
				}
				PaintGroupItem(gitem.Name, g, gitemRect, color);
				// Each item after the first gets a line from its left-edge midpoint 6 px left and
				// then up to 9 px above its top, reaching the item above.
				if (i != 0)
				{
					using (Pen penAuraRed = new Pen(Color.FromKnownColor(KnownColor.ControlText)))
					{
						int x = (gitemRect.Top + gitemRect.Bottom) / 2;
						Point ptA = new Point(gitemRect.Left - 1, x);
						Point ptB = new Point(gitemRect.Left - 6, x);
						Point ptC = new Point(ptB.X, gitemRect.Top - 8 - 1);
						g.DrawLines(penAuraRed, new Point[] { ptA, ptB, ptC });
					}
				}
				// The drop row gets two red triangles, one left of the item pointing right and one
				// right of it pointing left.
				if (_dropIndex == i)
				{
					//draw drop arrow
					Pen cursorPen = new Pen(Color.Red, 10);
					Rectangle arrowLeftRect = new Rectangle(gitemRect.Left - 6, gitemRect.Top + (gitemRect.Height / 4), 6, gitemRect.Height / 2);
					Rectangle arrowRightRect = new Rectangle(gitemRect.Right, gitemRect.Top + (gitemRect.Height / 4), 6, gitemRect.Height / 2);
					DrawArrow(g, arrowLeftRect, Color.Red, ArrowDirection.Right);
					DrawArrow(g, arrowRightRect, Color.Red, ArrowDirection.Left);
					cursorPen.Dispose();
				}
			}
		}
		/// <summary>
		/// Fills a triangle whose tip lies at the vertical center of the side named by dir and
		/// whose base spans the opposite side of r.
		/// </summary>
		private void DrawArrow(Graphics g, Rectangle r, Color color, ArrowDirection dir)
		{
			PointF A = PointF.Empty;
			PointF B = PointF.Empty;
			PointF C = PointF.Empty;
			int vyCenter = (r.Top + r.Height / 2);
			using (var br = new SolidBrush(color))
			{
				if (dir == ArrowDirection.Left)
				{
					A = new PointF(r.Left, vyCenter);
					B = new PointF(r.Right, r.Top);
					C = new PointF(r.Right, r.Bottom);
				}
				else if (ArrowDirection.Right == dir)
				{
					A = new PointF(r.Right, vyCenter);
					B = new PointF(r.Left, r.Top);
					C = new PointF(r.Left, r.Bottom);
				}
				PointF[] pts = new PointF[] { A, B, C };
				g.FillPolygon(br, pts);
			}
		}
		private void PaintGroupItem(string groupName, Graphics g, Rectangle rect, Color backcolor)
		{
			GroupItem.Paint(groupName, g, rect, Font, backcolor, false);
		}
	}
	internal class MoveWin : ToolBarPopup
	{
		System.ComponentModel.IContainer _components;
		GroupItem _ptrGroupData;
		public MoveWin(GroupItem gitem)
		{
			InitializeComponent();
			_ptrGroupData = gitem;
		}
		/// <summary>
		/// Creates the window handle if it does not exist yet and otherwise calls Show; the result
		/// is always false.
		/// </summary>
		public override bool ShowPopup()
		{
			if (!IsHandleCreated)
			{
				CreateControl();
			}
			else
			{
				Show();
			}
			return false;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_components != null)
				{
					_components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			ClientSize = new System.Drawing.Size(232, 72);
			this.Name = CommonResources.REORDERDIALOGTITLE;
		}
		protected override void OnPaint(PaintEventArgs pe)
		{
			GroupItem.Paint(_ptrGroupData.Name, pe.Graphics, pe.ClipRectangle, Font, Color.FromKnownColor(KnownColor.Control), false);
		}
	}
	abstract class ToolBarPopup : Control
	{
		public ToolBarPopup()
		{
		}
		public abstract bool ShowPopup();
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// The window style is assigned rather than combined, so it replaces whatever style
				// the base class set.
				cp.ClassStyle |= 0x00000800;
				cp.Style = unchecked((int)(0x10000000 | 0x80000000));
				return cp;
			}
		}
	}
}
