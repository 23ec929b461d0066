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
    internal class TxInsertRowAdorner
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TxInsertRowAdorner" /> class.
        /// </summary>
        public TxInsertRowAdorner(TxViewModel a)
        {
            // The adorner owns one glyph, created here; the Glyph property reads it back from
            // index 0, so no other glyph may be inserted ahead of it.
            ViewModel = a;
            Adorner = new Adorner(a.Designer.BehaviorService);
            Adorner.Glyphs.Add(new TxInsertRowGlyph(this));
        }

        public Adorner Adorner { get; private set; }
        public TxViewModel ViewModel { get; private set; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>The width.</value>
        public int Width
        {
            // The marker runs the full designer width plus the icon square drawn to the left of
            // the table.
            get { return ViewModel.Designer.Width + IconLength; }
        }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>The height.</value>
        public int Height { get { return 17; } }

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
        public TxInsertRowGlyph Glyph { get { return Adorner.Glyphs[0] as TxInsertRowGlyph; } }

        /// <summary>
        /// Implements adorner behavior.
        /// </summary>
        private class TxInsertRowBehavior : DefaultControlBehavior
        {
            /// <summary>
            /// The adorner.
            /// </summary>
            private readonly TxInsertRowAdorner _adorner;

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
                // only inserts a row.
                get { return true; }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="TxInsertRowBehavior" /> class.
            /// </summary>
            public TxInsertRowBehavior(TxInsertRowAdorner a)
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
                // A position of -1 marks the gap above the first row; it maps to row 0 with an
                // insert-above, and any other position inserts below that row.
                int position = _adorner.Position == -1 ? 0 : _adorner.Position;
                TablixAddOperation addType = _adorner.Position == -1
                    ? TablixAddOperation.Before
                    : TablixAddOperation.After;

                // Rows[position] must exist, so Position has to be -1 or a valid row index when
                // the marker is clicked.
                var rows = new List<TxRow>()
                {
                    _adorner.ViewModel.Rows[position]
                };
                // The range covers the one target row across every column, from column 0 to
                // Columns.Count - 1.
                var cellRange = new CellRange(0, _adorner.ViewModel.Columns.Count - 1, position, position);
                cellRange.Cells = _adorner.ViewModel.Cells.Where(cell => cell.Row.Index == position).ToList();

                // Of the groups that fully contain the range, the one with the highest level is
                // taken; FirstOrDefault leaves null when none contains it.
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

                TablixOperationContext context = new TablixOperationContext(_adorner.ViewModel, g1, g2, g3, g4, new TxColumn[] { }, rows, cellRange.Cells, new GrapeCity.ActiveReports.PageReportModel.TablixMember[] { });

                // The insert runs inside PerformTablixOperation rather than directly, so the view
                // model wraps the change.
                _adorner.ViewModel.PerformTablixOperation(() =>
                {
                    TablixOperations.AddRow(context, addType);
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
                // The tooltip position is taken relative to the table's own glyph and offset by
                // IconLength.
                int x = g.Bounds.Location.X - _adorner.ViewModel.Glyph.Bounds.X;
                int y = g.Bounds.Location.Y - _adorner.ViewModel.Glyph.Bounds.Y + _adorner.IconLength;
                // The tooltip hides itself after 2500 ms.
                _commandToolTip.Show(TablixResources.Tooltip_Insert_Row, g.ComponentDesigner, x, y, 2500);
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
        /// Implements insert row glyph.
        /// </summary>
        public class TxInsertRowGlyph : Glyph
        {
            /// <summary>
            /// Gets the adorner.
            /// </summary>
            /// <value>The adorner.</value>
            private TxInsertRowAdorner Adorner { get; set; }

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
            /// Initializes a new instance of the <see cref="TxInsertRowGlyph" /> class.
            /// </summary>
            public TxInsertRowGlyph(TxInsertRowAdorner a) : base(new TxInsertRowBehavior(a))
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
                    // The marker is centered on the row boundary: for a boundary at 60 px and a
                    // height of 17, Y moves by 60 - 8 = 52.
                    bounds.Y += ViewModel.GetRowIntervalHeight(0, Adorner.Position) - bounds.Height / 2;
                    // X is moved left of the row header by IconLength, so the icon square sits
                    // just beside the table.
                    bounds.X -= Adorner.IconLength + ViewModel.GetHeaderWidth();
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

                // Only the left square (Height by Height) is the clickable icon; the rest of the
                // strip is just the guide line and gives no cursor.
                Rectangle hit = new Rectangle(rect.X, rect.Y, rect.Height, rect.Height);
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
                    Rectangle horz = new Rectangle(bounds.X, bounds.Y, bounds.Height, bounds.Height);
                    pe.Graphics.FillRectangle(backBrush, horz);

                    // These two 1-pixel bars, inset 4 px from each side, draw the white plus sign
                    // inside the icon square.
                    Rectangle vert1 = new Rectangle(bounds.X + 4, bounds.Y + bounds.Height / 2, bounds.Height - 8, 1);
                    Rectangle vert2 = new Rectangle(bounds.X + bounds.Height / 2, bounds.Y + 4, 1, bounds.Height - 8);
                    pe.Graphics.FillRectangle(foreBrush, vert1);
                    pe.Graphics.FillRectangle(foreBrush, vert2);

                    // The 3-pixel line runs from the right edge of the icon across the table, 4 px
                    // past the glyph width, to mark where the row goes.
                    Rectangle tub = new Rectangle(bounds.X + bounds.Height, bounds.Y + bounds.Height / 2 - 1, bounds.Width + 4, 3);
                    pe.Graphics.FillRectangle(backBrush, tub);
                }
            }
        }
    }
}
