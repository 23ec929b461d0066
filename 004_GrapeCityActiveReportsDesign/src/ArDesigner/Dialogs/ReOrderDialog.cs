/*
 * Shows a dialog in which the user reorders a list of group names by dragging them, then reports
 * the new order as an index mapping. ReOrderDialog passes the names to a ReOrderGroupsPanel and
 * forwards GetGroupMapping to it. The panel keeps GroupItem entries laid out as a descending
 * staircase. A left press on an item starts a drag: a MoveWin popup follows the cursor and red
 * arrows mark the drop slot. On release the item moves in the list and the layout is recalculated.
 * GroupItem holds the measuring and painting shared by the panel and the popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
    /// <summary>
    /// The OK and Cancel buttons carry DialogResult values set in InitializeComponent, so a caller
    /// can show this form modally and read GetGroupMapping when the result is OK.
    /// </summary>
    internal class ReOrderDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.StatusStrip statusBar1;
        private System.Windows.Forms.Label lblGroups;
        private System.Windows.Forms.ToolStripLabel sbLabel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// Holds the item list and all drag logic; the dialog only forwards to it.
        /// </summary>
        private ReOrderGroupsPanel reOrderPanel;

        //Required designer variable.
        private System.ComponentModel.Container _components = null;

        /// <summary>
        /// InitializeComponent must run first because it creates every control used below; the
        /// group names are loaded last, after fonts and texts are final.
        /// </summary>
        public ReOrderDialog(string[] groupNames)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Assigned after ApplyResources so it overrides any font from resources; the status
            // label is set on its own because it is a ToolStrip item and not in the form's
            // Controls.
            this.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
            sbLabel.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
            // Runs after InitializeComponent so the localized strings replace the texts applied
            // from the form's resources.
            this.LocalizeComponent();
            this.Icon = GrapeCity.ActiveReports.Design.Resources.CommonResources.ReorderGroups;

            // The panel measures items with its Font, which it inherits from the form here, so
            // loading after the font assignment sizes items with the final font.
            reOrderPanel.ReorderGroups(groupNames);
        }

        private void LocalizeComponent()
        {
            this.sbLabel.Text = Resources.ReOrderDialog_sbPanelText;
            this.lblGroups.Text = Resources.ReOrderDialog_lblGroupsText;
            this.btnOk.Text = Resources.ReOrderDialog_btnOkText;
            this.btnCancel.Text = Resources.ReOrderDialog_btnCancelText;
            this.Text = Resources.ReOrderDialog_Text;
        }

        /// <summary>
        /// For each new position i, returns the index that name had in the array passed to the
        /// constructor; names {A,B,C} reordered to {C,A,B} give {2,0,1}.
        /// </summary>
        public int[] GetGroupMapping()
        {
            return this.reOrderPanel.GetGroupMapping();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // InitializeComponent never creates _components, so it stays null and the null check
            // is what keeps this from throwing.
            if( disposing )
            {
                if(_components != null)
                {
                    _components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReOrderDialog));
            this.statusBar1 = new System.Windows.Forms.StatusStrip();
            this.sbLabel = new System.Windows.Forms.ToolStripLabel();
            this.lblGroups = new System.Windows.Forms.Label();
            this.reOrderPanel = new ReOrderGroupsPanel();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.statusBar1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusBar1
            // 
            this.statusBar1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sbLabel});
            resources.ApplyResources(this.statusBar1, "statusBar1");
            this.statusBar1.Name = "statusBar1";
            // 
            // sbLabel
            // 
            this.sbLabel.Name = "sbLabel";
            resources.ApplyResources(this.sbLabel, "sbLabel");
            this.sbLabel.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
            // 
            // lblGroups
            // 
            resources.ApplyResources(this.lblGroups, "lblGroups");
            this.lblGroups.Name = "lblGroups";
            // 
            // reOrderPanel
            // 
            resources.ApplyResources(this.reOrderPanel, "reOrderPanel");
            this.reOrderPanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.reOrderPanel.Name = "reOrderPanel";
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            // 
            // ReOrderDialog
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.reOrderPanel);
            this.Controls.Add(this.lblGroups);
            this.Controls.Add(this.statusBar1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReOrderDialog";
            this.statusBar1.ResumeLayout(false);
            this.statusBar1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void btnOk_Click( object sender, EventArgs args )
        {
            this.Close();
        }

        /// <summary>
        /// Close on a modal form keeps the DialogResult already set by the clicked button.
        /// </summary>
        private void btnCancel_Click( object sender, EventArgs args )
        {
            this.Close();
        }

    }

    /// <summary>
    /// Each item's Rect is in unscrolled content coordinates; hit testing, hover testing and
    /// painting add AutoScrollPosition, which is zero or negative, to convert to client
    /// coordinates.
    /// </summary>
    internal class ReOrderGroupsPanel : System.Windows.Forms.ScrollableControl
    {
        public ReOrderGroupsPanel()
        {
            // Double buffering with user paint limits flicker, since OnPaint runs on every mouse
            // move during a drag.
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            InitializeComponent();
            // Any layout pass, such as a resize or font change, recomputes item rectangles.
            Layout += ( _, __ ) => RecalcLayout( );

        }

        //Required designer variable.
        private System.ComponentModel.Container _components = null;

        /// <summary>
        /// Kept in display order: index i is the i-th row on screen.
        /// </summary>
        List<GroupItem> _groupItems = new();

        /// <summary>
        /// Added to X once per item, producing the staircase; the third item starts at 8 + 2 * 12 =
        /// 32 px.
        /// </summary>
        const int ItemsIndent = 12;			// Indent horizontally between items
        const int ItemsVerticalSpacing = 8;	// Indent vertically between items
        const int ItemsHorizontalSpacing = 8;// Indent horizontally between items

        /// <summary>
        /// Widest right edge seen in the last layout, used for the scroll width.
        /// </summary>
        int _maxHorizontalExtent = 0;
        /// <summary>
        /// Row where the dragged item would land, marked with red arrows; -1 when no drag is
        /// active.
        /// </summary>
        int _dropIndex = -1;
        /// <summary>
        /// Row of the item being dragged, painted in a lighter colour; -1 otherwise.
        /// </summary>
        int _moveItemIndex = -1;
        Point _scrollOffset = Point.Empty;
        /// <summary>
        /// Height of the last measured item; all items use one font, so it serves as the uniform
        /// row height in HoverTest.
        /// </summary>
        int _itemHeight = int.MinValue;

        /// <summary>
        /// Screen point where the drag began; its difference from the current point is how far the
        /// popup has moved.
        /// </summary>
        Point _initPoint = Point.Empty;
        /// <summary>
        /// Last screen point handled, so repeated move events at the same spot are ignored.
        /// </summary>
        Point _curPoint = Point.Empty;
        Point _offsetPoint = Point.Empty;

        /// <summary>
        /// The order passed in; GetGroupMapping compares the current order against it.
        /// </summary>
        string[] _groupNames;
        Rectangle _dataRect = Rectangle.Empty;
        /// <summary>
        /// Scroll position at drag start, letting popup and hover math compensate for scrolling
        /// that happens during the drag.
        /// </summary>
        Point _initScrollPosition = Point.Empty;

        /// <summary>
        /// Replaces any previous content; an empty array gives an empty panel and an empty mapping.
        /// </summary>
        public void ReorderGroups( string[] groupNames )
        {
            _groupItems.Clear( );
            this._groupNames = groupNames;
            foreach( string groupName in groupNames )
            {
                AddGroup( groupName );
            }
        }

        /// <summary>
        /// Compares names, so with duplicate names the last matching original index wins and two
        /// positions can map to the same index.
        /// </summary>
        public int[] GetGroupMapping()
        {
            int[] mapping = new int[_groupNames.Length];
            for( int i = 0; i < _groupNames.Length; i++ )
            {
                for( int j = 0; j < _groupNames.Length; j++ )
                {
                    if( this._groupItems[i].Name == this._groupNames[j] )
                    {
                        mapping[i] = j;
                    }
                }
            }
            return mapping;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(_components != null)
                {
                    _components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoScroll = true;
            this.BackColor = Color.FromKnownColor( KnownColor.ControlDark );
            this.Name = "ReOrderGroupsPanel2";
            this.Size = new Size(400, 264);

            this.PerformLayout();
            this.PerformLayout();

        }
        #endregion
        bool _isDragging = false;
        #region Mouse And Keyboard Event Handlers
        /// <summary>
        /// Only a left press over an item starts a drag; capturing the mouse keeps MouseMove and
        /// MouseUp arriving even when the pointer leaves the panel.
        /// </summary>
        protected override void OnMouseDown( MouseEventArgs args )
        {
            if( args.Button != MouseButtons.Left )
                return;

            _hit = HitTest( new Point( args.X, args.Y ) );

            if( -1 == _hit )
                return;

            // The drop slot starts at the item's own row, so a click without movement leaves the
            // order unchanged.
            _dropIndex = _hit;
            _isDragging = true;

            // Stored in screen coordinates because the popup is positioned in screen coordinates.
            _initPoint = PointToScreen( new Point(args.X, args.Y) );
            _curPoint = _initPoint;

            _ptr = _groupItems[_hit];

            _moveItemIndex = _hit;

            _ptrMoveWin = new MoveWin( _ptr );

            // Rect ignores scrolling here; the UpdateSelectedItemPosition call below adds the
            // captured scroll offset and puts the popup over the item as shown.
            Rectangle itemRect = _ptr.Rect;
            {
                // Adjust the client rectangle to screen co-ordinates
                itemRect = RectangleToScreen( itemRect );
            }

            Rectangle initialWinRect = itemRect;

            _ptrMoveWin.BackColor = Color.FromKnownColor( KnownColor.Control );
            _ptrMoveWin.Bounds = initialWinRect;

            _ptrMoveWin.ShowPopup( );

            // Must be captured before UpdateSelectedItemPosition, which reads it.
            _initScrollPosition = AutoScrollPosition;

            UpdateSelectedItemPosition( _initPoint );

            // Calculate the rectangle that the dragged items can drag around in
            _dataRect = Bounds;

            // Repaints so the lifted item's highlight and the drop arrows appear at once.
            Invalidate( true );
            Capture = true;
        }

        /// <summary>
        /// Without a drag, only switches the cursor to a hand over items; during a drag, scrolls
        /// near edges, moves the popup and recomputes the drop row.
        /// </summary>
        protected override void OnMouseMove( MouseEventArgs args )
        {
            if( !_isDragging )
            {
                // Check if cursor is over a item
                int hit = HitTest( new Point( args.X, args.Y ) );
                if( -1 == hit )
                {
                    Cursor = Cursors.Default;
                    return;
                }

                Cursor = Cursors.Hand;
                return;
            }
            Point point = new Point(args.X, args.Y);
            Point curPoint = PointToScreen( point );

            if( curPoint.X != _curPoint.X || curPoint.Y != _curPoint.Y )
            {
                UpdateScrolling( point );
                UpdateSelectedItemPosition( curPoint );

                _curPoint = curPoint;

                // Content top plus the starting scroll gives the item's client Y at drag start;
                // adding the mouse delta and half a row gives the dragged copy's vertical centre.
                // With row height 20, dragging item 0 (top 8) down 30 px unscrolled gives 8 + 30 +
                // 10 = 48.
                int newHitTop = _ptr.Rect.Top + _initScrollPosition.Y;
                newHitTop = newHitTop + ( curPoint.Y - _initPoint.Y ) + _itemHeight / 2;

                int hoverTestValue = HoverTest( newHitTop );

                // Clamps to a valid row when the pointer is above the first item or below the
                // last.
                if( hoverTestValue < 0 )
                {
                    hoverTestValue = 0;
                }
                if( hoverTestValue >= _groupItems.Count )
                {
                    hoverTestValue = _groupItems.Count - 1;
                }
                if( _dropIndex != hoverTestValue )
                {
                    _dropIndex = hoverTestValue;
                }
                Invalidate( );
            }
        }

        /// <summary>
        /// Removing first and then inserting at the drop row leaves the item at exactly that row:
        /// dragging A in A,B,C to row 2 gives B,C then B,C,A.
        /// </summary>
        protected override void OnMouseUp( System.Windows.Forms.MouseEventArgs args )
        {
            if( !_isDragging )
                return;

            // The popup is discarded on each release; the next press creates a new one.
            _ptrMoveWin.Dispose( );
            _ptrMoveWin.Visible = false;

            _isDragging = false;

            if( -1 != _dropIndex && _dropIndex != _hit )
            {
                _groupItems.RemoveAt( _hit );
                _ptr.index = _dropIndex;
                _groupItems.Insert( _dropIndex, _ptr );
            }

            _moveItemIndex = -1;
            _dropIndex = -1;
            Capture = false;

            // Reassigns every Rect to match the new order and repaints.
            RecalcLayout( );
        }

        /// <summary>
        /// Popup position is the item's screen position plus the mouse delta since the press plus
        /// the scroll offset at drag start.
        /// </summary>
        private void UpdateSelectedItemPosition( Point newPosition )
        {
            Point itemPoint = _ptr.Rect.Location;
            itemPoint = PointToScreen( itemPoint );
            itemPoint.Offset( newPosition.X - _initPoint.X, newPosition.Y - _initPoint.Y );
            itemPoint.Offset( _initScrollPosition );

            _ptrMoveWin.Location = itemPoint;
        }

        /// <summary>
        /// Within 40 px of an edge, and only if there is room to scroll that way, moves the scroll
        /// position by one pixel; since it runs from OnMouseMove, scrolling continues only while
        /// the mouse moves.
        /// </summary>
        private void UpdateScrolling( Point newPoint )
        {
            const int scrollInset = 40;
            Point offset = Point.Empty;

            Point curScrollPosition = Point.Empty;
            // AutoScrollPosition reads back negative but is set with positive values, hence the
            // negation.
            curScrollPosition.X = -AutoScrollPosition.X;
            curScrollPosition.Y = -AutoScrollPosition.Y;

            if( newPoint.X - scrollInset < 0 && curScrollPosition.X > 0 )
                offset.X--;
            if( newPoint.Y - scrollInset < 0 && curScrollPosition.Y > 0 )
                offset.Y--;

            // Display size minus client size minus current scroll is the distance still available
            // to scroll in that direction.
            if( ClientSize.Width - newPoint.X - scrollInset < 0 )
                if( DisplayRectangle.Width - ClientSize.Width - curScrollPosition.X > 0 )
                    offset.X++;

            if( ClientSize.Height - newPoint.Y - scrollInset < 0 )
                if( DisplayRectangle.Height - ClientSize.Height - curScrollPosition.Y > 0 )
                    offset.Y++;

            curScrollPosition.Offset( offset );

            AutoScrollPosition = curScrollPosition;
        }
        #endregion Mouse And Keyboard Event Handlers

        /// <summary>
        /// Each added item triggers a full relayout, so the panel is always consistent after every
        /// call.
        /// </summary>
        private void AddGroup( string groupName )
        {
            GroupItem item = new GroupItem();

            item.index = _groupItems.Count;
            item.Name = groupName;

            _groupItems.Add( item );

            //Recalc Layout
            RecalcLayout( );
        }

        /// <summary>
        /// Places item i at (8 + 12i, 8 + i(h + 8)), where h is the measured height; with h = 20
        /// the tops are 8, 36, 64.
        /// </summary>
        public void RecalcLayout( )
        {
            _maxHorizontalExtent = 0;

            int wordX = ItemsHorizontalSpacing;
            int wordY = ItemsVerticalSpacing;

            // Get items size and position on screen
            for( int i = 0; i < _groupItems.Count; i++ )
            {
                GroupItem item = _groupItems[i];
                {
                    // Measures with this control's Graphics so the DPI scaling in CalcSize matches
                    // the display.
                    using( Graphics g = CreateGraphics( ) )
                    {
                        Point itemPos = new Point( wordX, wordY );
                        Size itemSize = GroupItem.CalcSize( item.Name, Font, g );

                        item.Rect = new Rectangle( itemPos, itemSize );
                        _itemHeight = item.Rect.Height;
                    }

                    if( item.Rect.Right > _maxHorizontalExtent )
                        _maxHorizontalExtent = item.Rect.Right;
                }

                wordX += ItemsIndent;
                wordY += ( _itemHeight + ItemsVerticalSpacing );
            }

            // With AutoScroll on, scroll bars appear once the staircase exceeds the client area;
            // the height includes the spacing after the last item.
            AutoScrollMinSize = new Size( _maxHorizontalExtent + ItemsHorizontalSpacing, wordY );

            Invalidate( true );
        }

        /// <summary>
        /// Row pressed at the last drag start; _ptr is that item and _ptrMoveWin is the popup
        /// showing it.
        /// </summary>
        private int _hit = 0;
        GroupItem _ptr = null;
        MoveWin _ptrMoveWin = null;

        /// <summary>
        /// Rows never overlap vertically, so at most one item contains the point; returns -1 when
        /// none does.
        /// </summary>
        int HitTest( Point point )
        {
            for( int i = 0; i < _groupItems.Count; i++ )
            {
                GroupItem item = _groupItems[i];

                Rectangle rect = item.Rect;
                rect.Offset( AutoScrollPosition );

                if( rect.Contains( point ) == true )
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Subtracting the negative scroll value converts client Y to content Y; dividing by the
        /// row pitch gives the row, so with pitch 28, (48 - 8) / 28 = 1. Values just above the
        /// first row truncate to 0, and larger negatives are clamped by the caller.
        /// </summary>
        private int HoverTest( int positionY )
        {
            int worldY = positionY - ItemsVerticalSpacing - AutoScrollPosition.Y;
            return ( worldY / ( _itemHeight + ItemsVerticalSpacing ) );
        }

        /// <summary>
        /// Fills the invalid area with the back colour, then draws every item shifted by the scroll
        /// offset.
        /// </summary>
        protected override void OnPaint( System.Windows.Forms.PaintEventArgs args )
        {
            Graphics graphics = args.Graphics;

            {
                using( SolidBrush sb = new SolidBrush( this.BackColor ) )
                {
                    Rectangle rect = args.ClipRectangle;
                    graphics.FillRectangle( sb, rect );
                }
            }

            Point scrollOffset = AutoScrollPosition;

            for( int i = 0; i < _groupItems.Count; i++ )
            {
                GroupItem item = _groupItems[i];

                Rectangle itemRect = item.Rect;
                itemRect.Offset( scrollOffset );

                Color bgColor;
                if( i == _moveItemIndex )
                {
                    bgColor = Color.FromKnownColor( KnownColor.ControlLightLight );
                }
                else
                {
                    bgColor = Color.FromKnownColor( KnownColor.Control );
                }

                PaintGroupItem( item.Name, graphics, itemRect, bgColor );
                // Each item after the first gets a connector that starts 6 px left of it, which
                // lies under the previous item because that one starts 12 px further left, and
                // rises onto the previous item's bottom edge.
                if( i != 0 )
                {
                    using( Pen lp = new Pen( Color.FromKnownColor( KnownColor.ControlText ) ) )
                    {
                        int midY = ( itemRect.Top + itemRect.Bottom ) / 2;

                        Point arrowFrom = new Point( itemRect.Left - 1, midY );
                        Point arrowAt = new Point( itemRect.Left - 6, midY );
                        Point arrowOven = new Point( arrowAt.X, itemRect.Top - ItemsVerticalSpacing - 1 );

                        graphics.DrawLines( lp, new Point[] { arrowFrom, arrowAt, arrowOven } );
                    }
                }

                // The drop row gets a red triangle on each side pointing inward, half the row
                // height tall and centred vertically.
                if( _dropIndex == i )
                {
                    Pen pen = new Pen(Color.Red, 10);

                    Rectangle leftArrow = new Rectangle( itemRect.Left - 6, itemRect.Top + itemRect.Height / 4, 6, itemRect.Height / 2 );
                    Rectangle rightArrow = new Rectangle( itemRect.Right, itemRect.Top + itemRect.Height / 4, 6, itemRect.Height / 2 );

                    DrawArrow( graphics, leftArrow, Color.Red, ArrowDirection.Right );
                    DrawArrow( graphics, rightArrow, Color.Red, ArrowDirection.Left );

                    pen.Dispose( );
                }
            }
        }
        /// <summary>
        /// Fills a triangle whose tip is at the middle of the named side of bounds and whose base
        /// spans the opposite side.
        /// </summary>
        private void DrawArrow( Graphics graphics, Rectangle bounds, Color color, ArrowDirection dir )
        {
            int midHeight = bounds.Top + bounds.Height / 2;
            int top = bounds.Top;
            int midWidth = bounds.Width / 2;

            PointF head = PointF.Empty;
            PointF topTail = PointF.Empty;
            PointF bottomTail = PointF.Empty;

            using( SolidBrush solidBrush = new SolidBrush( color ) )
            {
                if( ArrowDirection.Left == dir )
                {
                    head = new PointF( bounds.Left, midHeight );
                    topTail = new PointF( bounds.Right, bounds.Top );
                    bottomTail = new PointF( bounds.Right, bounds.Bottom );
                }
                else if( ArrowDirection.Right == dir )
                {
                    head = new PointF( bounds.Right, midHeight );
                    topTail = new PointF( bounds.Left, bounds.Top );
                    bottomTail = new PointF( bounds.Left, bounds.Bottom );
                }

                var points = new System.Drawing.PointF[] { head, topTail, bottomTail };
                graphics.FillPolygon( solidBrush, points );
            }
        }

        private enum ArrowDirection
        {
            Left,
            Right
        }

        /// <summary>
        /// Panel items are always drawn with the raised border.
        /// </summary>
        private void PaintGroupItem( string text, Graphics graphics, Rectangle rect, Color bgColor )
        {
            GroupItem.Paint( text, graphics, rect, Font, bgColor, false );
        }
    }

    /// <summary>
    /// Measures and paints one labelled box; the panel and the popup both use these static methods
    /// so they look the same.
    /// </summary>
    internal class GroupItem
    {
        #region Public methods

        /// <summary>
        /// The raised border is drawn on the full rectangle, then the fill is shrunk by the 3D
        /// border size so the border stays visible; the text is offset by Padding from the top-left
        /// corner.
        /// </summary>
        public static void Paint( string text, Graphics graphics, Rectangle rect, Font font, Color bgColor, bool noBorder )
        {
            using( SolidBrush bg = new SolidBrush( bgColor ) )
            {
                Rectangle inflatedRect = rect;
                if( !noBorder )
                {
                    ControlPaint.DrawBorder3D( graphics, inflatedRect, Border3DStyle.Raised, Border3DSide.All );
                }
                inflatedRect.Inflate( -SystemInformation.Border3DSize.Height, -SystemInformation.Border3DSize.Width );
                graphics.FillRectangle( bg, inflatedRect );
            }

            using( SolidBrush sbFont = new SolidBrush( Color.FromKnownColor( KnownColor.ControlText ) ) )
            {
                graphics.DrawString( text, font, sbFont, rect.Left + Padding, rect.Top + Padding );
            }
        }

        /// <summary>
        /// Adds twice Padding, scaled by DPI / 96, to the text size; text measuring 50.3 by 15.2
        /// rounds up to 51 by 16 and becomes 59 by 24 at 96 DPI, or 63 by 28 at 144 DPI.
        /// </summary>
        public static Size CalcSize( string text, Font font, Graphics measureGraphics )
        {
            Size stringSize = Size.Ceiling( CalcTextSize( text, font, measureGraphics ) );
            return new Size(
                stringSize.Width + ( int )( Padding * 2 * ( measureGraphics.DpiX / 96 ) ),
                stringSize.Height + ( int )( Padding * 2 * ( measureGraphics.DpiY / 96 ) )
                );
        }

        #endregion

        /// <summary>
        /// Position at the time of adding or of the last move; Rect is assigned by the panel's
        /// RecalcLayout in content coordinates.
        /// </summary>
        public int index;
        public string Name;
        public Rectangle Rect;
        private static int Padding = 4;

        #region Private methods

        public static SizeF CalcTextSize( string sText, Font theFont, Graphics measureGraphics )
        {
            return measureGraphics.MeasureString( sText, theFont );
        }
        #endregion
    }

    /// <summary>
    /// Popup window that shows the dragged item's label while following the cursor.
    /// </summary>
    internal class MoveWin : ToolBarPopup
    {
        public MoveWin( GroupItem item )
            : base( )
        {
            InitializeComponent( );
            _ptrGroupData = item;
        }

        //Required designer variable.
        private System.ComponentModel.Container _components = null;

        public GroupItem _ptrGroupData;

        /// <summary>
        /// Creates the window the first time and only shows it afterwards; returns false in either
        /// branch.
        /// </summary>
        public override bool ShowPopup( )
        {
            if( !IsHandleCreated )
                CreateControl( );
            else
                Show( );
            return false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(_components != null)
                {
                    _components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent( )
        {
            ClientSize = new Size( 232, 72 );
            Name = GrapeCity.ActiveReports.Design.Resources.CommonResources.REORDERDIALOGTITLE ;
        }
        #endregion

        /// <summary>
        /// Draws the item over the area being repainted in the same style as an unselected panel
        /// item.
        /// </summary>
        protected override void OnPaint( System.Windows.Forms.PaintEventArgs ePaint )
        {
            GroupItem.Paint( _ptrGroupData.Name, ePaint.Graphics, ePaint.ClipRectangle, Font, Color.FromKnownColor( KnownColor.Control ), false );
        }
    }

    /// <summary>
    /// Base for popup controls; CreateParams adds the class style named in its comment, which asks
    /// the system to save the screen bits under the window, and replaces the window style with a
    /// fixed value instead of adding to the base style.
    /// </summary>
    internal abstract class ToolBarPopup : System.Windows.Forms.Control
    {
        public ToolBarPopup( )
        { }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle = cp.ClassStyle | 0x000800; //CS_SAVEBITS
                cp.Style = unchecked((int)0x90000000);
                return cp;
            }
        }

        public abstract bool ShowPopup( );
    }
}
