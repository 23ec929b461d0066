using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Adorners
{
    /// <summary>
    /// Implements insertion adorner.
    /// </summary>
    internal class TxInsertColumnAdorner
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TxInsertColumnAdorner" /> class.
        /// </summary>
        public TxInsertColumnAdorner(TxViewModel a)
        {
            // The adorner owns one glyph, created here; the Glyph property reads it back from
            // index 0, so no other glyph may be inserted ahead of it.
            ViewModel = a;
            Adorner = new Adorner(a.Designer.BehaviorService);
            Adorner.Glyphs.Add(new TxInsertColumnGlyph(this));
        }

        public Adorner Adorner { get; private set; }
        public TxViewModel ViewModel { get; private set; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>The width.</value>
        public int Width { get { return 17; } }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>The height.</value>
        public int Height
        {
            // The marker runs the full designer height plus the icon square drawn above the table,
            // so it reaches from the icon down past the last row.
            get { return ViewModel.Designer.Height + IconLength; }
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        public int Position { get; set; }

        /// <summary>
        /// The length of the icon
        /// </summary>
        public readonly int IconLength = 20;

        /// <summary>
        /// Gets the glyph.
        /// </summary>
        /// <value>The glyph.</value>
        public TxInsertColumnGlyph Glyph { get { return Adorner.Glyphs[0] as TxInsertColumnGlyph; } }

        /// <summary>
        /// Implements adorner behavior.
        /// </summary>
        private class TxInsertColumnBehavior : DefaultControlBehavior
        {
            /// <summary>
            /// The adorner.
            /// </summary>
            private readonly TxInsertColumnAdorner _adorner;

            /// <summary>
            /// The command tool tip
            /// </summary>
            private readonly ToolTip _commandToolTip;

            /// <summary>
            /// Gets a value indicating whether all commands are disabled.
            /// </summary>
            /// <value>
            /// <b>true</b> if all commands are disabled; otherwise, <b>false</b>.
            /// </value>
            public override bool DisableAllCommands
            {
                // While the pointer is over the marker, designer commands stay disabled so a click
                // only inserts a column.
                get { return true; }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="TxInsertColumnBehavior" /> class.
            /// </summary>
            public TxInsertColumnBehavior(TxInsertColumnAdorner a)
            {
                _adorner = a;
                _commandToolTip = new ToolTip();
            }


            /// <summary>
            /// Called when the mouse is pressed.
            /// </summary>
            /// <param name="g">The glyph where the mouse was pressed.</param>
            /// <param name="b">The buttons.</param>
            /// <param name="p">The mouse point.</param>
            /// <returns>
            /// <b>true</b> if the behavior handled the event; otherwise <b>false</b>.
            /// </returns>
            public override bool OnMouseDown(Glyph g, MouseButtons b, Point p)
            {
                // A position of -1 marks the gap left of the first column; it maps to column 0
                // with an insert-left, and any other position inserts right of that column.
                int position = _adorner.Position == -1 ? 0 : _adorner.Position;
                TablixAddOperation addType = _adorner.Position == -1
                    ? TablixAddOperation.Before
                    : TablixAddOperation.After;

                // Columns[position] must exist, so Position has to be -1 or a valid column index
                // when the marker is clicked.
                var columns = new List<TxColumn>()
                {
                    _adorner.ViewModel.Columns[position]
                };
                // The range covers the one target column across every row, from row 0 to
                // Rows.Count - 1.
                var cellRange = new CellRange(position, position, 0, _adorner.ViewModel.Rows.Count - 1);
                cellRange.Cells = _adorner.ViewModel.Cells.Where(cell => cell.Column.Index == position).ToList();

                // Of the column groups that fully contain the range, the one with the highest
                // level is taken; FirstOrDefault leaves null when none contains it.
                TxGroup g1 = _adorner.ViewModel.ColGroups.Where(group => cellRange.IsSubsetOfColumns(group.Start, group.End, group.Level))
                    .OrderByDescending(group => group.Level)
                    .FirstOrDefault();
                TxGroup g2 = _adorner.ViewModel.RowGroups.Where(group => cellRange.IsSubsetOfRows(group.Start, group.End, group.Level))
                    .OrderByDescending(group => group.Level)
                    .FirstOrDefault();
                // These intersect queries are lazy, so they are evaluated against the view model's
                // groups whenever the operation enumerates them.
                IEnumerable<TxGroup> g3 = _adorner.ViewModel.ColGroups.Where(group => cellRange.IsIntersectColumns(group.Start, group.End, group.Level));
                IEnumerable<TxGroup> g4 = _adorner.ViewModel.RowGroups.Where(group => cellRange.IsIntersectRows(group.Start, group.End, group.Level));

                TablixOperationContext context = new TablixOperationContext(_adorner.ViewModel, g1, g2, g3, g4, columns, new TxRow[] { }, cellRange.Cells, new GrapeCity.ActiveReports.PageReportModel.TablixMember[] { });

                // The insert runs inside PerformTablixOperation rather than directly, so the view
                // model wraps the change.
                _adorner.ViewModel.PerformTablixOperation(() =>
                {
                    TablixOperations.AddColumn(context, addType);
                }, true);

                // Returning true marks the click as handled, so the default behavior does not act
                // on it.
                return true;
            }

            /// <summary>
            /// Called when mouse is entered.
            /// </summary>
            /// <param name="g">The pen glyph the mouse is entered.</param>
            /// <returns>
            /// <b>true</b> if the behavior handled the event; otherwise <b>false</b>
            /// </returns>
            public override bool OnMouseEnter(Glyph g)
            {
                // The tooltip position is taken relative to the table's own glyph and moved down
                // by IconLength so it appears below the icon.
                int x = g.Bounds.Location.X - _adorner.ViewModel.Glyph.Bounds.X;
                int y = g.Bounds.Location.Y - _adorner.ViewModel.Glyph.Bounds.Y + _adorner.IconLength;
                // The tooltip hides itself after 2500 ms.
                _commandToolTip.Show(TablixResources.Tooltip_Insert_Column, g.ComponentDesigner, x, y, 2500);
                return base.OnMouseEnter(g);
            }

            /// <summary>
            /// Called when mouse is left.
            /// </summary>
            /// <param name="g">The pen glyph the mouse is entered.</param>
            /// <returns>
            /// <b>true</b> if the behavior handled the event; otherwise <b>false</b>
            /// </returns>
            public override bool OnMouseLeave(Glyph g)
            {
                _commandToolTip.Hide(g.ComponentDesigner);
                // Leaving the marker also hides the insert markers through the view model, so none
                // stays visible once the pointer moves away.
                _adorner.ViewModel.HideInsertAdorners();
                return base.OnMouseLeave(g);
            }
        }

        /// <summary>
        /// Implements insert column glyph.
        /// </summary>
        public class TxInsertColumnGlyph : Glyph
        {
            /// <summary>
            /// Gets the adorner.
            /// </summary>
            /// <value>The adorner.</value>
            private TxInsertColumnAdorner Adorner { get; set; }

            /// <summary>
            /// Gets the designer.
            /// </summary>
            /// <value>The designer.</value>
            private TablixDesigner Designer { get { return Adorner.ViewModel.Designer; } }

            /// <summary>
            /// Gets the owner view model.
            /// </summary>
            /// <value>The owner view model.</value>
            private TxViewModel ViewModel { get { return Adorner.ViewModel; } }

            /// <summary>
            /// Initializes a new instance of the <see cref="TxInsertColumnGlyph" /> class.
            /// </summary>
            public TxInsertColumnGlyph(TxInsertColumnAdorner a) : base(new TxInsertColumnBehavior(a))
            {
                Adorner = a;
            }

            /// <summary>
            /// Gets the bounds.
            /// </summary>
            /// <value>The bounds.</value>
            public override Rectangle Bounds
            {
                get
                {
                    // Without a designer there is nothing to place against, so an empty rectangle
                    // keeps the glyph from hit testing or painting anywhere.
                    if (Designer == null)
                        return new Rectangle();

                    Rectangle bounds = new Rectangle(0, 0, Adorner.Width, Adorner.Height);
                    bounds.Location = Designer.BehaviorService.ControlToAdornerWindow(Designer);
                    // The marker is centered on the column boundary: for a boundary at 100 px and
                    // a width of 17, X moves by 100 - 8 = 92.
                    bounds.X += ViewModel.GetColumnIntervalWidth(0, Adorner.Position) - bounds.Width / 2;
                    // Y is raised above the header by IconLength, so the icon square sits just
                    // over the table.
                    bounds.Y -= Adorner.IconLength + ViewModel.GetHeaderHeight();
                    return bounds;
                }
            }

            /// <summary>
            /// Gets a value representing the component that this glyph belongs to.
            /// </summary>
            /// <value>The component.</value>
            public override IComponent Component
            {
                get { return Designer.Component; }
            }

            /// <summary>
            /// Gets a value representing the component designer associated with the component that this glyph belongs to.
            /// </summary>
            /// <value>The component designer.</value>
            public override Control ComponentDesigner
            {
                get { return Designer; }
            }

            /// <summary>
            /// Gets the item at the specified point.
            /// </summary>
            /// <param name="p">The point.</param>
            /// <returns>An object.</returns>
            internal override object GetObjectAtPoint(Point p)
            {
                // Returning TxIgnoreSelection keeps a click on the marker from changing the
                // current selection.
                return new TxIgnoreSelection();
            }

            /// <summary>
            /// Gets  a cursor based on the position of the mouse pointer.
            /// </summary>
            /// <param name="p">Indicates the position of the mouse pointer.</param>
            /// <returns>
            /// Return the instance of the Cursor class representing the mouse pointer.
            /// </returns>
            public override Cursor GetHitTest(System.Drawing.Point p)
            {
                Rectangle rect = Bounds;
                if (!rect.Contains(p))
                    return null;

                // Only the top square (Width by Width) is the clickable icon; the rest of the
                // strip is just the guide line and gives no cursor.
                Rectangle hit = new Rectangle(rect.X, rect.Y, rect.Width, rect.Width);
                if (hit.Contains(p))
                    return Cursors.Hand;

                return null;
            }

            /// <summary>
            /// Paints the glyph on the specified Graphics.
            /// </summary>
            /// <param name="pe">The PaintEventArgs.</param>
            public override void Paint(PaintEventArgs pe)
            {
                Rectangle bounds = Bounds;
                using (SolidBrush backBrush = new SolidBrush(TxColors.SupAccentColor))
                using (SolidBrush foreBrush = new SolidBrush(Color.White))
                {
                    Rectangle vert = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Width);
                    pe.Graphics.FillRectangle(backBrush, vert);

                    // These two 1-pixel bars, inset 4 px from each side, draw the white plus sign
                    // inside the icon square.
                    Rectangle horz1 = new Rectangle(bounds.X + 4, bounds.Y + bounds.Width / 2, bounds.Width - 8, 1);
                    Rectangle horz2 = new Rectangle(bounds.X + bounds.Width / 2, bounds.Y + 4, 1, bounds.Width - 8);
                    pe.Graphics.FillRectangle(foreBrush, horz1);
                    pe.Graphics.FillRectangle(foreBrush, horz2);

                    // The 3-pixel line hangs from the bottom of the icon down through the table, 4
                    // px past the glyph height, to mark where the column goes.
                    Rectangle tub = new Rectangle(bounds.X + bounds.Width / 2 - 1, bounds.Y + bounds.Width, 3, Bounds.Height + 4);
                    pe.Graphics.FillRectangle(backBrush, tub);
                }
            }
        }
    }
}
