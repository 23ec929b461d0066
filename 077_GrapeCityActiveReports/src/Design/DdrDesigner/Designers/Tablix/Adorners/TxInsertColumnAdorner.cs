/*
 * Shows a square plus icon above the tablix header, with a thin vertical line down the table at
 * one column boundary, and inserts a column there when the icon is clicked. The adorner owns a
 * single glyph, and the glyph's behavior handles the mouse. Position, set from outside, decides
 * both where the glyph is drawn and which column the insert acts on. A click gathers the target
 * column, its cells and the row and column groups that contain or cross it into a context, then
 * runs the add-column operation through the view model.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Adorners
{
    internal class TxInsertColumnAdorner
    {
        public Adorner Adorner { get; private set; }

        public TxViewModel ViewModel { get; private set; }

        /// <summary>
        /// The strip is 17 pixels wide. It is taller than the designer by IconLength so the icon
        /// can sit above the table.
        /// </summary>
        public int Width => 17;

        public int Height => ViewModel.Designer.Height + IconLength;

        public readonly int IconLength = 20;

        /// <summary>
        /// A value of -1 stands for the edge before column 0. Any other value means the insert goes
        /// to the right of that column.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Relies on the constructor's glyph being the first in the list.
        /// </summary>
        public TxInsertColumnGlyph Glyph => (Adorner.Glyphs[0] as TxInsertColumnGlyph);

        public TxInsertColumnAdorner(TxViewModel a)
        {
            this.ViewModel = a;
            this.Adorner = new Adorner(a.Designer.BehaviorService);
            this.Adorner.Glyphs.Add(new TxInsertColumnGlyph(this));
        }

        private class TxInsertColumnBehavior : DefaultControlBehavior
        {
            private readonly TxInsertColumnAdorner _adorner;
            private readonly ToolTip _commandToolTip;
            public override bool DisableAllCommands => true;

            public TxInsertColumnBehavior(TxInsertColumnAdorner a)
            {
                this._adorner = a;
                this._commandToolTip = new ToolTip();
            }

            public override bool OnMouseDown(Glyph a, MouseButtons b, Point c)
            {
                // Maps Position -1 to InsertLeft on column 0, and any other value to InsertRight
                // on that column. For example, Position 2 adds a column after column 2.
                int num = _adorner.Position == -1 ? 0 : _adorner.Position;
                TablixAddOperation addType = _adorner.Position == -1 ?
                    TablixAddOperation.InsertLeft : TablixAddOperation.InsertRight;
                // The range covers the one target column across every row and holds only the cells
                // in that column.
                List<TxColumn> list = new List<TxColumn>
                {
                    this._adorner.ViewModel.Columns[num]
                };

                // Construct CellRange
                CellRange cellRange = new CellRange(num, num, 0, _adorner.ViewModel.Rows.Count - 1)
                {
                    Cells = this._adorner.ViewModel.Cells.Where((TxCell d) => d.Column.Index == num).ToList()
                };

                // Construct TablixOperationContext
                var txColGroup = this._adorner.ViewModel.ColGroups.Where((TxGroup j) =>
                    cellRange.IsSubsetOfColumns(j.Start, j.End, j.Level)
                );

                var txRowGroup = this._adorner.ViewModel.RowGroups.Where((TxGroup l) =>
                    cellRange.IsSubsetOfRows(l.Start, l.End, l.Level)
                );

                // Among the groups that fully contain the range, the one with the highest Level is
                // chosen for each axis. FirstOrDefault gives null when no group contains it.
                TxGroup firstColGroupAdj = txColGroup.OrderByDescending((TxGroup k) => k.Level).FirstOrDefault();

                TxGroup firstRowGroupAdj = txRowGroup.OrderByDescending((TxGroup m) => m.Level).FirstOrDefault();

                // The intersecting groups stay as lazy queries, so their filters run only when the
                // operation enumerates them.
                var colGroupInt = this._adorner.ViewModel.ColGroups.Where((TxGroup n) =>
                    cellRange.IsIntersectColumns(n.Start, n.End, n.Level)
                );

                var rowGroupInt = this._adorner.ViewModel.RowGroups.Where((TxGroup o) =>
                    cellRange.IsIntersectRows(o.Start, o.End, o.Level)
                );

                // The context carries just the one target column, no rows and no tablix members.
                TablixOperationContext context = new TablixOperationContext(this._adorner.ViewModel, firstColGroupAdj, firstRowGroupAdj,
                    colGroupInt, rowGroupInt, list, Enumerable.Empty<TxRow>(), cellRange.Cells, Enumerable.Empty<PageReportModel.TablixMember>());

                _adorner.ViewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, addType), true);
                return true;
            }

            public override bool OnMouseEnter(Glyph a)
            {
                // Places the tooltip relative to the view model's glyph, lowered by IconLength,
                // and shows it for 2500 ms.
                int x = a.Bounds.Location.X - this._adorner.ViewModel.Glyph.Bounds.X;
                int y = a.Bounds.Location.Y - this._adorner.ViewModel.Glyph.Bounds.Y + _adorner.IconLength;
                this._commandToolTip.Show(TablixResources.Tooltip_Insert_Column, a.ComponentDesigner, x, y, 2500);
                return base.OnMouseEnter(a);
            }

            public override bool OnMouseLeave(Glyph a)
            {
                // Leaving the glyph hides the tooltip and asks the view model to hide the insert
                // adorners.
                this._commandToolTip.Hide(a.ComponentDesigner);
                _adorner.ViewModel.HideInsertAdorners();
                return base.OnMouseLeave(a);
            }
        }

        public class TxInsertColumnGlyph : Glyph
        {
            TxInsertColumnAdorner Adorner { get; set; }

            TablixDesigner Designer => Adorner.ViewModel.Designer;

            TxViewModel ViewModel => Adorner.ViewModel;

            public TxInsertColumnGlyph(TxInsertColumnAdorner a)
                : base(new TxInsertColumnBehavior(a))
            {
                this.Adorner = a;
            }

            public override Rectangle Bounds
            {
                get
                {
                    // Without a designer the glyph has empty bounds, so nothing is hit or drawn.
                    if (Designer == null) return Rectangle.Empty;

                    Rectangle rc = new Rectangle(0, 0, Adorner.Width, Adorner.Height);
                    // Starts from the designer's top-left corner in adorner-window coordinates.
                    rc.Location = Designer.BehaviorService.ControlToAdornerWindow(Designer);
                    // Centers the strip on the boundary by subtracting half its width. If
                    // GetColumnIntervalWidth returns 100, X is the origin plus 100 minus 8, which
                    // is origin plus 92.
                    rc.X = rc.X + ViewModel.GetColumnIntervalWidth(0, Adorner.Position) - (rc.Width / 2);
                    // Moves the strip up by the icon and header heights so the icon sits above the
                    // header row.
                    rc.Y -= Adorner.IconLength + ViewModel.GetHeaderHeight();

                    return rc;
                }
            }

            public override System.ComponentModel.IComponent Component => Designer.Component;

            public override Control ComponentDesigner => Designer;

            internal override object GetObjectAtPoint(System.Drawing.Point a)
            {
                return new TxIgnoreSelection();
            }

            public override Cursor GetHitTest(Point a)
            {
                // Only the square icon at the top, as wide as the strip, shows the hand cursor.
                // The line below it returns null.
                Rectangle bounds = Bounds;

                if (bounds.Contains(a))
                {
                    Rectangle icon = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Width);
                    if (icon.Contains(a))
                    {
                        return Cursors.Hand;
                    }
                }

                return null;
            }

            public override void Paint(PaintEventArgs a)
            {
                Rectangle glyphBounds = Bounds;

                using (SolidBrush sf = new SolidBrush(TxColors.SupAccentColor))
                {
                    using (SolidBrush s = new SolidBrush(Color.White))
                    {
                        // The icon is a square as wide as the strip, filled with the accent color.
                        // Two white one-pixel bars, inset by 4 pixels, form the plus.
                        Rectangle icon = new Rectangle(glyphBounds.X, glyphBounds.Y, glyphBounds.Width, glyphBounds.Width);

                        a.Graphics.FillRectangle(sf, icon);

                        Rectangle rectangle = new Rectangle(glyphBounds.X + 4, glyphBounds.Y + glyphBounds.Width / 2, glyphBounds.Width - 8, 1);
                        Rectangle rectangle2 = new Rectangle(glyphBounds.X + glyphBounds.Width / 2, glyphBounds.Y + 4, 1, glyphBounds.Width - 8);

                        a.Graphics.FillRectangle(s, rectangle);
                        a.Graphics.FillRectangle(s, rectangle2);

                        // The belt is 3 pixels wide, centered under the icon, and runs down from
                        // its bottom edge.
                        Rectangle belt = new Rectangle(glyphBounds.X + glyphBounds.Width / 2 - 1, glyphBounds.Y + glyphBounds.Width,
                            3, Bounds.Height + 4);

                        a.Graphics.FillRectangle(sf, belt);
                    }
                }
            }
        }
    }
}
