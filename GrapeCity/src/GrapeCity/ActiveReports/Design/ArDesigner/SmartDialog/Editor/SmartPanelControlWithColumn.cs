using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
    /// <summary>
    /// This is a general smart panel control group class.
    /// This should be used when you need a multi-column layout control group. 
    /// 
    /// See also 
    /// 
    /// - <seealso cref="SmartPanelControlGroupingBase"/> 
    /// - <seealso cref="TextDirectionEditor"/> 
    /// - <seealso cref="ColumnsArrangeEditor"/>
    /// </summary>
    /// <remarks>
    /// The column number should not be zero. 
    /// This puts the embeded controls side by side. 
    /// A gutter is left after each embeded control. 
    /// Control in each colomn will be top-aligned, except editors without a label, which are aligned to the bottom of the row.
    /// Height of each row is calculated and the bigger one is taken. 
    /// The SmartPanelControlWithColumn will take the sum up of all row's height as SmartPanelControlWithColumn's whole height.
    /// </remarks>
    internal class SmartPanelControlWithColumn : SmartPanelControlGroupingBase
    {
        #region Instance Fields

        private bool _isInitialized;

        #endregion

        #region Constructors

        public SmartPanelControlWithColumn(IServiceProvider serviceProvider, System.ComponentModel.IComponent component) : this(serviceProvider, component, 1)
        { }
        #endregion

        #region Instance Fields

        private int _columnCount = 1;

        #endregion

        #region Constructors

        /// <exception cref="ArgumentOutOfRangeException"><paramref name="columnCount"/> is less than 1.</exception>
        /// <param name="component">The related component</param>
        /// <param name="columnCount">The number of columns.</param>
        public SmartPanelControlWithColumn(IServiceProvider serviceProvider, System.ComponentModel.IComponent component, int columnCount) : base(serviceProvider, component)
        {
            // A count below one would divide by zero when the cell width is worked out.
            if (columnCount < 1)
            {
                throw new ArgumentOutOfRangeException(@"columnCount should equal to or more than 1.");
            }

            _columnCount = columnCount;
            // Set last so that layout calls raised during base construction skip the work until
            // the column count is known.
            _isInitialized = true;
        }

        #endregion

        #region Public Properties

        public int ColumnCount
        {
            get { return _columnCount; }
        }

        #endregion

        #region Instance Methods

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // The cached size is cleared so this layout pass recomputes instead of returning the
            // size from before the change.
            _cachedLayoutSize = Size.Empty;
            DoLayout();
        }

        private Size _cachedLayoutSize = Size.Empty;

        private Size DoLayout()
        {
            if (_isInitialized)
            {
                if (_cachedLayoutSize.IsEmpty)
                {
                    // step1
                    int newWidth = Width, newHeight = Height;
                    int controlCount = Controls.Count;

                    // With one column or no children the control keeps its own size and children
                    // are not moved.
                    if (controlCount > 0 && _columnCount > 1)
                    {
                        using (new SuspendLayoutTransaction(this, true))
                        {
                            // step2
                            DesignerActionContainer designerControl = Controls[0] as DesignerActionContainer;
                            var specified = BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width;
                            designerControl.GetDesiredSize(this.Size);
                            var maxY = 0;
                            var leftIndention = LayoutUtils.GetIndention(ControlRendering, designerControl);
                            var gutter = LayoutUtils.GetGutter(ControlRendering, designerControl);

                            if (controlCount > 1)
                            {
                                DesignerActionContainer secondDesignerControl = Controls[1] as DesignerActionContainer;
                                LayoutUtils.GetGap(ControlRendering, designerControl, secondDesignerControl);
                            }

                            // Cell width is what is left after the indent and the gutters between
                            // columns, e.g. width 310, indent 10, gutter 10 and 2 columns give
                            // 145.
                            int eachCellWidth = (this.ClientSize.Width - leftIndention - gutter * (_columnCount - 1)) / _columnCount;

                            for (int i = 0; i < controlCount; /*handled in inner for-loop*/)
                            {
                                // step3
                                var rowMaxHeight = 0;

                                // step4
                                for (int colomnIndex = 0, j = i; colomnIndex < _columnCount && j < controlCount; colomnIndex++, j++)
                                {
                                    designerControl = Controls[j] as DesignerActionContainer;
                                    // The row height is the tallest control in the row, found
                                    // before any control is placed.
                                    rowMaxHeight = Math.Max(designerControl.Height, rowMaxHeight);
                                }

                                // step5
                                for (int k = 0; k < _columnCount && i < controlCount; k++, i++)
                                {
                                    designerControl = Controls[i] as DesignerActionContainer;
                                    var y = maxY;

                                    var typedValue = designerControl as TypedValueEditor;
                                    //Situation that to help label and editor in one line.
                                    if (typedValue != null && typedValue.LayoutStyle == LayoutStyle.NoLabel)
                                    {
                                        // Label-less editors are pushed to the bottom of the row
                                        // so they line up with the editor part of labelled
                                        // neighbours.
                                        y = maxY + rowMaxHeight - designerControl.Height;
                                    }

                                    // Height is not in the specified bounds, so each control keeps
                                    // its own height.
                                    designerControl.SetBounds(leftIndention + (k * (eachCellWidth + gutter)), y, eachCellWidth, 0, specified);
                                }

                                maxY = maxY + rowMaxHeight;
                            }

                            // The desired height is the sum of the row heights; the width stays
                            // the current width.
                            newHeight = maxY;
                        }
                    }

                    _cachedLayoutSize = new Size(newWidth, newHeight);
                }
            }

            return _cachedLayoutSize;
        }

        public override Size GetDesiredSize(Size constrainingSize)
        {
            return DoLayout();
        }

        #endregion
    }
}
