/*
 * Shows a square plus icon left of the tablix row header, with a thin horizontal line across the
 * table at one row boundary, and inserts a row there when the icon is clicked. The adorner owns a
 * single glyph, and the glyph's behavior handles the mouse. Position, set from outside, decides
 * both where the glyph is drawn and which row the insert acts on. A click gathers the target row,
 * its cells and the row and column groups that contain or cross it into a context, then runs the
 * add-row operation through the view model.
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
    internal class TxInsertRowAdorner
    {
        public Adorner Adorner { get; private set; }

        public TxViewModel ViewModel { get; private set; }

        /// <summary>
        /// The strip is 17 pixels high. It is wider than the designer by IconLength so the icon can
        /// sit left of the table.
        /// </summary>
        public int Width => ViewModel.Designer.Width + IconLength;

        public int Height => 17;

        public readonly int IconLength = 20;

        /// <summary>
        /// A value of -1 stands for the edge above row 0. Any other value means the insert uses
        /// InsertRight on that row.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Relies on the constructor's glyph being the first in the list.
        /// </summary>
        public TxInsertRowGlyph Glyph => (Adorner.Glyphs[0] as TxInsertRowGlyph);

        public TxInsertRowAdorner(TxViewModel a)
        {
            this.ViewModel = a;
            this.Adorner = new Adorner(a.Designer.BehaviorService);
            this.Adorner.Glyphs.Add(new TxInsertRowGlyph(this));
        }

        private class TxInsertRowBehavior : DefaultControlBehavior
        {
            private readonly TxInsertRowAdorner _adorner;

            private readonly ToolTip _commandToolTip;

            public override bool DisableAllCommands => true;

            public TxInsertRowBehavior(TxInsertRowAdorner a)
            {
                this._adorner = a;
                this._commandToolTip = new ToolTip();
            }

            public override bool OnMouseDown(Glyph a, MouseButtons b, Point c)
            {
                // Maps Position -1 to InsertLeft on row 0, and any other value to InsertRight on
                // that row. For example, Position 3 acts on row 3 with InsertRight.
                int num = _adorner.Position == -1 ? 0 : _adorner.Position;
                TablixAddOperation addType =
                    _adorner.Position == -1 ? TablixAddOperation.InsertLeft : TablixAddOperation.InsertRight;
                // The range spans every column of the single target row and holds only that row's
                // cells.
                List<TxRow> list = new List<TxRow>
                {
                    this._adorner.ViewModel.Rows[num]
                };

                // Construct CellRange
                CellRange cellRange = new CellRange(0, _adorner.ViewModel.Columns.Count - 1, num, num)
                {
                    Cells = this._adorner.ViewModel.Cells.Where((TxCell d) => d.Row.Index == num).ToList()
                };

                // Construct TablixOperationContext
                var txColGroup = this._adorner.ViewModel.ColGroups.Where((TxGroup j) =>
                    cellRange.IsSubsetOfColumns(j.Start, j.End, j.Level)
                );

                var txRowGroup = this._adorner.ViewModel.RowGroups.Where((TxGroup l) =>
                    cellRange.IsSubsetOfRows(l.Start, l.End, l.Level)
                );

                // For each axis, the containing group with the highest Level is chosen. The result
                // is null when no group contains the range.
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

                // The context carries just the one target row, no columns and no tablix members.
                TablixOperationContext context = new TablixOperationContext(this._adorner.ViewModel, firstColGroupAdj, firstRowGroupAdj,
                    colGroupInt, rowGroupInt, Enumerable.Empty<TxColumn>(), list, cellRange.Cells, Enumerable.Empty<PageReportModel.TablixMember>());

                _adorner.ViewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, addType), true);
                return true;
            }

            public override bool OnMouseEnter(Glyph a)
            {
                // Places the tooltip relative to the view model's glyph, lowered by IconLength,
                // and shows it for 2500 ms.
                int x = a.Bounds.Location.X - this._adorner.ViewModel.Glyph.Bounds.X;
                int y = a.Bounds.Location.Y - this._adorner.ViewModel.Glyph.Bounds.Y + _adorner.IconLength;
                this._commandToolTip.Show(TablixResources.Tooltip_Insert_Row, a.ComponentDesigner, x, y, 2500);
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

        public class TxInsertRowGlyph : Glyph
        {
            TxInsertRowAdorner Adorner { get; set; }

            TablixDesigner Designer => Adorner.ViewModel.Designer;

            TxViewModel ViewModel => Adorner.ViewModel;

            public TxInsertRowGlyph(TxInsertRowAdorner a)
                : base(new TxInsertRowBehavior(a))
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
                    // Centers the strip on the boundary by subtracting half its height. If
                    // GetRowIntervalHeight returns 60, Y is the origin plus 60 minus 8, which is
                    // origin plus 52.
                    rc.Y = rc.Y + ViewModel.GetRowIntervalHeight(0, Adorner.Position) - (rc.Height / 2);
                    // Moves the strip left by the icon and header widths so the icon sits left of
                    // the row headers.
                    rc.X -= Adorner.IconLength + ViewModel.GetHeaderWidth();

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
                Rectangle bounds = Bounds;

                // Only the square icon at the left end, as tall as the strip, shows the hand
                // cursor. The rest of the line returns null.
                if (bounds.Contains(a))
                {
                    Rectangle icon = new Rectangle(bounds.X, bounds.Y, bounds.Height, bounds.Height);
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
                        // The icon is a square as tall as the strip, filled with the accent color.
                        // Two white one-pixel bars, inset by 4 pixels, form the plus.
                        Rectangle icon = new Rectangle(glyphBounds.X, glyphBounds.Y, glyphBounds.Height, glyphBounds.Height);

                        a.Graphics.FillRectangle(sf, icon);

                        Rectangle rectangle = new Rectangle(glyphBounds.X + 4, glyphBounds.Y + glyphBounds.Height / 2, glyphBounds.Height - 8, 1);
                        Rectangle rectangle2 = new Rectangle(glyphBounds.X + glyphBounds.Height / 2, glyphBounds.Y + 4, 1, glyphBounds.Height - 8);

                        a.Graphics.FillRectangle(s, rectangle);
                        a.Graphics.FillRectangle(s, rectangle2);

                        // The belt is 3 pixels high, vertically centered on the icon, and runs
                        // right from the icon's right edge.
                        Rectangle belt = new Rectangle(glyphBounds.X + glyphBounds.Height, glyphBounds.Y + glyphBounds.Height / 2 - 1,
                            Bounds.Width + 4, 3);

                        a.Graphics.FillRectangle(sf, belt);
                    }
                }
            }
        }
    }
}
