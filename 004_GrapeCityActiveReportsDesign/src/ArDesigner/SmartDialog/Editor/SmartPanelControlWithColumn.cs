/*
 * Lays out child DesignerActionContainer controls in a grid of a fixed number of columns, filling
 * each row left to right. Every row is as tall as its tallest member. OnLayout clears the cached
 * size and lays out again. GetDesiredSize returns the cached size, computing it only when the
 * cache is empty. With one column or no children, the children are not moved and the current Width
 * and Height are reported.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
    // layout the smartpanel container with columnCount once
    class SmartPanelControlWithColumn : SmartPanelControlGroupingBase
    {
        /// <summary>
        /// Set only at the end of the constructor. Until then DoLayout returns the cached
        /// Size.Empty without laying anything out.
        /// </summary>
        private bool _isInitialized;

        public SmartPanelControlWithColumn(IServiceProvider serviceProvider, IComponent component)
            : this(serviceProvider, component, 1)
        {
        }

        private int _columnCount = 1;

        /// <summary>
        /// Size.Empty means no layout has been computed since the last OnLayout.
        /// </summary>
        private Size _cachedLayoutSize = Size.Empty;

        public SmartPanelControlWithColumn(IServiceProvider serviceProvider, IComponent component, int columnCount)
            : base(serviceProvider, component)
        {
            if (columnCount < 1)
            {
                throw new ArgumentOutOfRangeException("columnCount should equal to or more than 1.");
            }

            _columnCount = columnCount;

            _isInitialized = true;
        }

        public int ColumnCount
        {
            get { return _columnCount; }
        }

        /// <summary>
        /// The cache is cleared after the base layout, so DoLayout measures the current size.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            _cachedLayoutSize = Size.Empty;

            DoLayout();
        }

        private Size DoLayout()
        {
            if (_isInitialized)
            {
                if (_cachedLayoutSize.IsEmpty)
                {
                    // These are the reported size unless the grid pass below replaces the height.
                    int width = Width;
                    int height = Height;
                    var count = Controls.Count;
                    if (count > 0 && _columnCount > 1)
                    {
                        using (new SuspendLayoutTransaction(this, true))
                        {
                            var ctl = Controls[0] as DesignerActionContainer;
                            BoundsSpecified bounds = BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width;
                            ctl.GetDesiredSize(Size);

                            int yOffset = 0;
                            int leftOffset = LayoutUtils.GetIndention(ControlRendering, ctl);
                            int gutter = LayoutUtils.GetGutter(ControlRendering, ctl);

                            if (count > 1)
                            {
                                var ctlNext = Controls[1] as DesignerActionContainer;
                                LayoutUtils.GetGap(ControlRendering, ctl, ctlNext);
                            }
                            // Example: ClientSize.Width 400, indent 10, gutter 6 and 3 columns
                            // give (400 - 10 - 12) / 3 = 126.
                            int colWidth = (ClientSize.Width - leftOffset - gutter * (_columnCount - 1)) / _columnCount;

                            int i = 0;
                            // Each outer iteration lays out one row. With 5 controls in 2 columns,
                            // the rows hold indices 0–1, 2–3 and 4.
                            while (i < count)
                            {
                                int rowHeight = 0;

                                // calculate the row height.
                                for (int col = 0, row = i; col < _columnCount && row < count; col++, row++)
                                {
                                    ctl = Controls[row] as DesignerActionContainer;
                                    rowHeight = Math.Max(rowHeight, ctl.Height);
                                }

                                // i advances with colcur, so after this loop it points at the
                                // first control of the next row.
                                for (int colcur = 0; colcur < _columnCount && i < count; colcur++, i++)
                                {
                                    ctl = Controls[i] as DesignerActionContainer;
                                    int y = yOffset;

                                    // update the offset for TypedValueEditor , if the labelposition is top, set the y-axis down.
                                    var editor = ctl as TypedValueEditor;
                                    if (editor != null && editor.LayoutStyle == TypedValueLayoutStyle.Normal)
                                    {
                                        // For example, with a row height of 40, an editor 24 high
                                        // is placed 16 lower, so its bottom lines up with the
                                        // row's bottom.
                                        y = yOffset + rowHeight - ctl.Height;
                                    }

                                    // Height is not in the specified bounds, so the 0 leaves each
                                    // child's height as it was. With the example widths, column 2
                                    // starts at 10 + 2 × 132 = 274.
                                    ctl.SetBounds(leftOffset + colcur * (colWidth + gutter), y, colWidth, 0, bounds);
                                }

                                yOffset += rowHeight;
                            }

                            // The reported height is the sum of the row heights, while the width
                            // stays the panel's own.
                            height = yOffset;
                        }
                    }
                    // cache the result in field _cachedLayoutSize
                    _cachedLayoutSize = new Size(width, height);
                }
            }

            return _cachedLayoutSize;
        }

        /// <summary>
        /// availableSize is ignored. The result comes from the cache or a fresh DoLayout pass.
        /// </summary>
        public override Size GetDesiredSize(Size availableSize)
        {
            return DoLayout();
        }
    }
}
