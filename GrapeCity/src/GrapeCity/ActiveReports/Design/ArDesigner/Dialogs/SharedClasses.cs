/*
 * Implements the drag-to-reorder list behind the group reorder dialog. ReOrderGroupsPanel keeps
 * GroupItem entries in display order beside the original name array. RecalcLayout gives each item
 * a staircase rectangle in unscrolled content coordinates, and painting, hit testing and hover
 * testing all shift those rectangles by AutoScrollPosition. A left press on an item opens a
 * MoveWin popup that follows the cursor, and each move updates auto-scrolling and the drop slot.
 * Release moves the item to that slot and lays the list out again, and GetGroupMapping compares
 * display order with the original names. GroupItem's static helpers size and paint one box for
 * both the panel and the popup.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
    internal class ReOrderGroupsPanel : ScrollableControl {
        private enum ArrowDirection {
            Left,
            Right
        }

        #region Fields

        private Container _components;
        private const int ItemsIndent = 12;
        private const int ItemsVerticalSpacing = 8;
        private const int ItemsHorizontalSpacing = 8;

        private int _maxHorizontalExtent = 0;
        /// <summary>
        /// Items in current display order; each Rect is in content coordinates without the scroll
        /// offset.
        /// </summary>
        private List<GroupItem> _groupItems = new List<GroupItem>();
        /// <summary>
        /// The names as passed in, kept in their original order as the reference for
        /// GetGroupMapping.
        /// </summary>
        private string[] _groupNames;
        /// <summary>
        /// Slot the dragged item will be inserted at, marked with red arrows while painting; -1
        /// when no drag is active.
        /// </summary>
        private int _dropIndex = -1;
        /// <summary>
        /// Index of the item being dragged, painted with a lighter background; -1 otherwise.
        /// </summary>
        private int _moveItemIndex = -1;

        private Point _scrollOffset = Point.Empty;
        /// <summary>
        /// Height of the last measured item, used as the uniform row height by hover tests;
        /// int.MinValue until RecalcLayout has measured an item.
        /// </summary>
        private int _itemHeight = int.MinValue;

        private bool _isDragging;
        private MoveWin _ptrMoveWin;

        private GroupItem _ptr;

        private Point _initPoint = Point.Empty;
        private Point _curPoint = Point.Empty;
        private Point _offsetPoint = Point.Empty;

        private Rectangle _dataRect = Rectangle.Empty;

        private Point _initScrollPosition = Point.Empty;

        /// <summary>
        /// Index of the pressed item, which is removed from the list on release.
        /// </summary>
        private int _hit;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ReOrderGroupsPanel class
        /// </summary>
        public ReOrderGroupsPanel() {
            SetStyle(ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer, true);
            InitializeComponent();
            // Re-measures on every layout pass, so size or font changes reposition the items.
            Layout += (sender, e) => {
                RecalcLayout();
            };
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reorders the selected groups.
        /// </summary>
        /// <param name="selectedGroups">Array of groups to be reordered</param>
        public void ReorderGroups(string[] selectedGroups) {
            // Replaces any earlier list; each AddGroup call lays out all items added so far.
            _groupItems.Clear();
            _groupNames = selectedGroups;
            foreach( string t in selectedGroups) {
                AddGroup(t);
            }
        }

        /// <summary>
        /// Gets the mapping of the reodered groups. This is required if the user decides to click "OK"
        /// in the parent form.
        /// </summary>
        public int[] GetGroupMapping() {
            // For each display slot i, remap[i] is the original index of the name shown there.
            // Example: names A, B, C with C dragged to the top display as C, A, B and give 2, 0,
            // 1. If names repeat, the last matching original index wins.
            var remap = new int[_groupNames.Length];
            for( int i = 0; i < _groupNames.Length; ++i) {
                for( int j = 0; j < _groupNames.Length; ++j ) {
                    if( _groupItems[i].Name == _groupNames[j] ) {
                        remap[i] = j;
                    }
                }
            }
            return remap;
        }
        #endregion


        #region Framework Overrides

        protected override void Dispose( bool disposing ) {
            if(disposing) {
                if(_components != null) {
                    _components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            AutoScroll = true;
            BackColor = SystemColors.ControlDark;
            Name = "ReOrderGroupsPanel2";
            Size = new System.Drawing.Size(400, 264);
            PerformLayout();
            PerformLayout();

        }

        #endregion

        #region overrides
        protected override void OnMouseDown( MouseEventArgs e ) {
            if(e.Button != MouseButtons.Left) {
                return;
            }
            
            // HitTest works in client coordinates, matching e.X and e.Y.
            _hit = HitTest(new Point(e.X,e.Y));
            if(_hit == -1) {
                return;
            }
            _dropIndex = _hit;
             _isDragging = true;
             _initPoint = this.PointToScreen(new Point(e.X, e.Y));
             _curPoint = _initPoint;
            _ptr = _groupItems[_hit];
            _moveItemIndex = _hit;

            // The popup shows the pressed item, and its bounds are the item rectangle converted to
            // screen coordinates, so it starts exactly over the item.
            _ptrMoveWin = new MoveWin(_ptr);
            
            Rectangle ptrRect = _ptr.Rect;
            ptrRect = RectangleToScreen(ptrRect);
            Rectangle rect = ptrRect;
            _ptrMoveWin.BackColor = Color.FromKnownColor(KnownColor.Control);
            _ptrMoveWin.Bounds = rect;
            _ptrMoveWin.ShowPopup();

            // Saved so later position and hover calculations refer to the scroll state at press
            // time, even if auto-scroll moves the content.
            _initScrollPosition = AutoScrollPosition;

            UpdateSelectedItemPosition(_initPoint);

            _dataRect = Bounds;
            
            Invalidate(true);
            // Capturing the mouse keeps move and up events coming while the cursor is outside the
            // panel.
            Capture = true;
        }

        protected override void OnMouseMove( MouseEventArgs e ) {
            if(!_isDragging) {
                int hit = HitTest(new Point(e.X,e.Y));
                if(hit == -1) {
                    Cursor = Cursors.Default;
                    return;
                }
                Cursor = Cursors.Hand;
            }
            else {
                Point pt = new Point(e.X, e.Y);
                Point screenPt = this.PointToScreen(pt);
                // Nothing is recalculated when the pointer has not moved on screen.
                if( screenPt.X != _curPoint.X || screenPt.Y != _curPoint.Y ) {
                    UpdateScrolling(pt);
                    UpdateSelectedItemPosition(screenPt);
                    _curPoint = screenPt;
                    // This is the dragged item's centre in client coordinates: its top shifted by
                    // the starting scroll, plus the vertical mouse travel, plus half a row.
                    // Example: with no scroll, an item at top 40 and height 24 dragged down 40
                    // gives 40 + 40 + 12 = 92.
                    int testVal = _ptr.Rect.Top + _initScrollPosition.Y;
                    testVal += screenPt.Y - _initPoint.Y + _itemHeight/2;
                    int hoverVal = HoverTest(testVal);
                    // HoverTest can return an index below zero or past the end when the item is
                    // dragged above the first or below the last row, so it is clamped to a valid
                    // slot.
                    if(hoverVal < 0) {
                        hoverVal = 0;
                    }
                    if(hoverVal >= _groupItems.Count) {
                        hoverVal = _groupItems.Count - 1;
                    }
                    if(_dropIndex != hoverVal) {
                        _dropIndex = hoverVal;
                    }
                    Invalidate();
                }
            }
        }

        protected override void OnMouseUp( MouseEventArgs e ) {
            if(!_isDragging) {
                return;
            }
            _ptrMoveWin.Dispose();
            _ptrMoveWin.Visible = false;
            _isDragging = false;
            // The item is removed before it is inserted, so the drop index is a position in the
            // list without it. Dropping on its own slot leaves the list unchanged.
            if(_dropIndex != -1 && _dropIndex != _hit) {
                _groupItems.RemoveAt(_hit);
                // Only the moved item's index is updated; the other items keep the value set by
                // AddGroup.
                _ptr.index = _dropIndex;
                _groupItems.Insert(_dropIndex, _ptr);
            }
            _moveItemIndex = -1;
            _dropIndex = -1;
            Capture = false;
            // The new layout gives every item a rectangle for its new position and repaints.
            RecalcLayout();
        }
    #endregion
    
        #region Private methods

        /// <summary>
        /// Places the popup at the item's screen position at press time plus the mouse travel since
        /// the press. Adding the saved scroll position, which is zero or negative, converts content
        /// coordinates to client coordinates.
        /// </summary>
        private void UpdateSelectedItemPosition( Point ptr ) {
            Point loc = _ptr.Rect.Location;
            loc = PointToScreen(loc);
            loc.Offset(ptr.X - _initPoint.X, ptr.Y - _initPoint.Y);
            loc.Offset(_initScrollPosition);
            _ptrMoveWin.Location = loc;
        }

        /// <summary>
        /// Called on each drag move. When the pointer is within 40 pixels of an edge, or beyond it,
        /// and there is room to scroll that way, the view moves one pixel per move event.
        /// </summary>
        private void UpdateScrolling( Point pt ) {
            const int spaceBelowForAutoScrolling = 40;
            Point ptDelta = new Point(0, 0);
            Point ptScroll = new Point(0, 0);
            // AutoScrollPosition reads back negative offsets but is set with positive ones, hence
            // the sign flip.
            ptScroll.X = -AutoScrollPosition.X;
            ptScroll.Y = -AutoScrollPosition.Y;
            if(pt.X - spaceBelowForAutoScrolling < 0) {
                if(ptScroll.X > 0) {
                    ptDelta.X--;
                }
            }
            if(pt.Y - spaceBelowForAutoScrolling < 0) {
                if(ptScroll.Y > 0) {
                    ptDelta.Y--;
                }
            }
            if(ClientSize.Width - pt.X - spaceBelowForAutoScrolling < 0) {
                // DisplayRectangle minus ClientSize is the largest scroll offset on that axis.
                if((DisplayRectangle.Width - ClientSize.Width) - ptScroll.X > 0) {
                    ptDelta.X++;
                }
            }
            if(ClientSize.Height - pt.Y - spaceBelowForAutoScrolling < 0) {
                if((DisplayRectangle.Height - ClientSize.Height) - ptScroll.Y >  0) {
                    ptDelta.Y++;
                }
            }
            
            ptScroll.Offset(ptDelta);
            AutoScrollPosition = ptScroll;
        }

        private void AddGroup( string groupName ) {
            GroupItem newGroupItem = new GroupItem();
            newGroupItem.index = _groupItems.Count;
            newGroupItem.Name = groupName;
            _groupItems.Add(newGroupItem);
            RecalcLayout();
        }

        /// <summary>
        /// Items form a staircase: each starts 12 pixels further right and one row plus 8 pixels
        /// lower than the one before. Example: with 24-pixel items, the tops are at 8, 40 and 72,
        /// and ypos ends at 104 for three items, which becomes the scrollable height.
        /// </summary>
        public void RecalcLayout() {
            _maxHorizontalExtent = 0;
            int xpos = ItemsVerticalSpacing;
            int ypos = ItemsHorizontalSpacing;
            for( int i = 0; i < _groupItems.Count; i++ ) {
                GroupItem pr = _groupItems[i];
                // Each item is measured with a Graphics from this control, so the size follows the
                // current font and DPI.
                using (Graphics g = CreateGraphics()) {
                    Point pt = new Point(xpos, ypos);
                    Size pz = GroupItem.CalcSize(pr.Name, Font, g);
                    pr.Rect = new Rectangle(pt, pz);
                    _itemHeight = pr.Rect.Height;
                }
                if(pr.Rect.Right > _maxHorizontalExtent) {
                    _maxHorizontalExtent = pr.Rect.Right;
                }
                xpos += ItemsIndent;
                ypos += _itemHeight + ItemsHorizontalSpacing;
            }
            // The width adds 8 pixels of margin to the right of the widest item.
            AutoScrollMinSize = new Size(_maxHorizontalExtent+ItemsHorizontalSpacing, ypos);
            Invalidate(true);
        }

        /// <summary>
        /// Returns the first item whose scrolled rectangle contains the client point, or -1 if none
        /// does.
        /// </summary>
        private int HitTest( Point pt ) {
            for( int i = 0; i < _groupItems.Count; i++ ) {
                Rectangle rect = _groupItems[i].Rect;
                rect.Offset(AutoScrollPosition);
                if(rect.Contains(pt)) {
                    return i;
                }
            }
            return -1;
        }

        private int HoverTest( int yPos ) {
            // Row height plus spacing is the step between item tops, so removing the top margin
            // and the scroll offset and dividing gives the row. Example: 92 with no scroll and
            // 24-pixel rows gives (92 - 8) / 32 = 2. Integer division truncates toward zero, so
            // points slightly above the first row also give 0.
            int index = (yPos - ItemsHorizontalSpacing - AutoScrollPosition.Y) / (_itemHeight + ItemsHorizontalSpacing);
            return index;
        }

        protected override void OnPaint( PaintEventArgs pa ) {
            Graphics gr = pa.Graphics;
            // Only the clip rectangle is filled, because UserPaint with AllPaintingInWmPaint
            // leaves all background drawing to this method.
            using (var b = new SolidBrush(BackColor)) {
                Rectangle cr = pa.ClipRectangle;
                gr.FillRectangle(b, cr);
            }
            Point scrollPosition = AutoScrollPosition;
            for( int i = 0; i < _groupItems.Count; i++ ) {
                GroupItem grItem = _groupItems[i];
                Rectangle rect = grItem.Rect;
                rect.Offset(scrollPosition);
                Color bg;
                if(i == _moveItemIndex) {
                    bg = Color.FromKnownColor(KnownColor.ControlLightLight);
                }
                else {
                    bg = Color.FromKnownColor(KnownColor.Control);
                }
                PaintGroupItem(grItem.Name, gr, rect, bg);
                // Every item after the first gets an elbow line from its left edge, 6 pixels out,
                // then up to one pixel above the gap, which is the bottom edge of the row above.
                if(i != 0) {
                    using (Pen ctx = new Pen(Color.FromKnownColor(KnownColor.ControlText)))
                    {
                        int y = (rect.Top + rect.Bottom) / 2;
                        Point pt1 = new Point(rect.Left - 1, y);
                        Point pt2 = new Point(rect.Left - 6, y);
                        Point pt3 = new Point(pt2.X, rect.Top - ItemsHorizontalSpacing - 1);
                        Point[] pts = new[] { pt1, pt2, pt3 };
                        gr.DrawLines(ctx, pts);
                    }

                }
                // The drop slot is marked by two red triangles, 6 pixels wide and half the item
                // height, one at each side of the item.
                if(_dropIndex == i) {
                    Pen yyy = new Pen(Color.Red, 10);
                    var rec1 = new Rectangle(rect.Left - 6, rect.Top + rect.Height / 4, 6, rect.Height / 2);
                    var rec2 = new Rectangle(rect.Right, rect.Top + rect.Height / 4, 6, rect.Height / 2);

                    DrawArrow(gr, rec1, Color.Red,ArrowDirection.Right);
                    DrawArrow(gr, rec2, Color.Red, ArrowDirection.Left);
                    yyy.Dispose();
                }
            }
        }

        /// <summary>
        /// Fills a triangle inside box, with its tip at mid-height on the side named by dir and its
        /// base along the opposite side.
        /// </summary>
        private void DrawArrow(Graphics g, Rectangle box, Color c, ArrowDirection dir) {
            var pt1 = PointF.Empty;
            var pt2 = PointF.Empty;
            var pt3 = PointF.Empty;

            int c1 = box.Top + box.Height / 2;
            int c2 = box.Top;
            int c3 = box.Width / 2;
            using (SolidBrush aaa = new SolidBrush(c)) {
                if (ReOrderGroupsPanel.ArrowDirection.Left == dir) {
                    pt1 = new PointF(box.Left, c1);
                    pt2 = new PointF(box.Right, box.Top);
                    pt3 = new PointF(box.Right, box.Bottom);
                } else if (ReOrderGroupsPanel.ArrowDirection.Right == dir) {
                    pt1 = new PointF(box.Right, c1);
                    pt2 = new PointF(box.Left, box.Top);
                    pt3 = new PointF(box.Left, box.Bottom);
                }
                var pts = new PointF[] { pt1, pt2, pt3 };
                g.FillPolygon(aaa, pts);
            }
        }

        private void PaintGroupItem( string s, Graphics gr, Rectangle rect, Color bg ) {
            GroupItem.Paint(s, gr, rect, Font, bg, false);
        }
	    #endregion
    }

    internal class GroupItem {
        #region Fields

        public int index;
        public string Name;
        public Rectangle Rect;

        #endregion

        #region Public methods

        /// <summary>
        /// Adds Padding on each side, scaled by DPI, to the text size rounded up to whole pixels.
        /// That is 8 extra pixels per dimension at 96 DPI and 12 at 144 DPI.
        /// </summary>
        public static Size CalcSize( string groupName, Font font, Graphics g ) {
            Size size = Size.Ceiling(CalcTextSize(groupName, font, g));
            int width = (int)(Padding * 2 * g.DpiX / 96);
            int height = (int)(Padding * 2 * g.DpiY / 96);
            return new Size(size.Width + width, size.Height + height);
        }

        public static SizeF CalcTextSize( string text, Font font, Graphics g ) {
            return g.MeasureString(text, font);
        }

        public static void Paint( string s, Graphics g, Rectangle r, Font font, Color bgColor, bool nobox ) {
            using (var sb = new SolidBrush(bgColor))
            {
                var newRect = r;
                if (!nobox)
                    ControlPaint.DrawBorder3D(g, newRect, Border3DStyle.Raised, Border3DSide.All);

                // Shrinks the fill so it stays inside the 3D border.
                newRect.Inflate(-SystemInformation.Border3DSize.Height,
                    -SystemInformation.Border3DSize.Width);

                g.FillRectangle(sb, newRect);
            }

            using (var um = new SolidBrush(Color.FromKnownColor(KnownColor.ControlText)))
                g.DrawString(s, font, um, r.Left + Padding, r.Top + Padding);
        }

        #endregion

        private static int Padding = 4;
    }

    internal class MoveWin : ToolBarPopup {
        private Container _components;
        /// <summary>
        /// Initializes a new instance of the MoveWin class.
        /// </summary>
        public MoveWin(GroupItem ptrGroupData) {
            InitializeComponent();
            _ptrGroupData = ptrGroupData;
        }

        /// <summary>
        /// The first call creates the window, which the WS_VISIBLE style in ToolBarPopup shows at
        /// once; later calls show it again. It returns false in every case.
        /// </summary>
        public override bool ShowPopup() {
            if(!IsHandleCreated) {
                CreateControl();
            }
            else {
                Show();
            }
            return false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if(disposing) {
                if(_components != null) {
                    _components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ClientSize = new System.Drawing.Size(232, 72);
            Name = GrapeCity.ActiveReports.Design.Resources.CommonResources.REORDERDIALOGTITLE;
        }
        #endregion

        protected override void OnPaint( PaintEventArgs pa ) {
            // Draws the item box over the clip rectangle, so a full repaint fills the whole popup.
            GroupItem.Paint(_ptrGroupData.Name, pa.Graphics, pa.ClipRectangle, Font, Color.FromKnownColor(KnownColor.Control), false);
        }

        public GroupItem _ptrGroupData;
    }

    internal abstract class ToolBarPopup : Control {
        public ToolBarPopup() {
        }

        public abstract bool ShowPopup();

        protected override CreateParams CreateParams {
            get {
                CreateParams createParams = base.CreateParams;
                createParams.ClassStyle |= 2048; // CS_SAVEBITS
                // Assigning the value replaces the base style bits rather than adding to them.
                createParams.Style = unchecked((int)0x90000000); // WS_POPUP|WS_VISIBLE
                return createParams;
            }
        }
    }
}
