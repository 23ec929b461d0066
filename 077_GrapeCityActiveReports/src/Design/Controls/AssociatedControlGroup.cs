/*
 * Lays out two controls as a vertical pair inside a designer action container: the top control
 * spans the full width, and the bottom control sits below it, indented and separated by a gap. The
 * constructor checks its arguments and looks up a ControlInfo for each control through
 * LayoutUtils.GetBottomMostControlInfo. InitializeComponent then applies those fonts, adds both
 * children and sets _isInitialized. DoLayout places the children and reports the size they need.
 * It is reached from OnLayout, from GetDesiredSize and from SetBoundsCore when the width changes,
 * and it does nothing until initialization has finished.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal sealed class AssociatedControlGroup : DesignerActionContainer
    {
        #region Constructors

        public AssociatedControlGroup(Control topControl, Control bottomControl, IServiceProvider serviceProvider) :
            base(serviceProvider, false)
        {
            if (topControl is null)
            {
                throw new ArgumentNullException(nameof(topControl));
            }

            if (bottomControl is null)
            {
                throw new ArgumentNullException(nameof(bottomControl));
            }

            if (serviceProvider is null)
            {
                throw new ArgumentNullException(nameof(serviceProvider));
            }

            _controlRendering = new ControlRendering(serviceProvider, null);
            // For a nested layout container, the info comes from the innermost control along its
            // BottomControl chain, not from the container itself.
            _topControlInfo = LayoutUtils.GetBottomMostControlInfo(_controlRendering, topControl);
            _topControl = topControl;
            _bottomControlInfo = LayoutUtils.GetBottomMostControlInfo(_controlRendering, bottomControl);
            _bottomControl = bottomControl;
            InitializeComponent();
        }

        #endregion

        #region private fields

        private readonly IControlRendering _controlRendering;

        private readonly ControlInfo _topControlInfo;

        private readonly ControlInfo _bottomControlInfo;

        private readonly Control _topControl;

        private readonly Control _bottomControl;

        /// <summary>
        /// Stays false until both children are added, so layout requests made earlier return the
        /// current Size without touching the fields. These can come from the base constructor or
        /// from Controls.Add.
        /// </summary>
        private bool _isInitialized;

        #endregion

        /// <summary>
        /// The suspend here resumes without a layout pass. The LabelEx alignment pins the label
        /// text to its bottom edge, next to the bottom control.
        /// </summary>
        private void InitializeComponent()
        {
            using (SuspendLayoutTransaction.Create(this))
            {
                if (_topControl is LabelEx)
                {
                    ((LabelEx)_topControl).TextAlign = ContentAlignment.BottomLeft;
                }

                _topControl.Font = _topControlInfo.Font;
                _bottomControl.Font = _bottomControlInfo.Font;

                Controls.Add(_topControl);
                Controls.Add(_bottomControl);
                _isInitialized = true;
            }
        }

        #region Public properties

        public ControlInfo TopControlInfo
        {
            get
            {
                return _topControlInfo;
            }
        }

        public ControlInfo BottomControlInfo
        {
            get
            {
                return _bottomControlInfo;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// The size DoLayout returns is discarded here; only the child placement matters.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            DoLayout(ClientSize.Width);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Sets only X, Y and Width, so each child keeps its own height. For example, width 200, a
        /// top height of 15, spacings 4 and 6, an indent of 12 and a bottom height of 20 put the
        /// bottom control at (12, 19) with width 188, and the result is (200, 39).
        /// </summary>
        private Size DoLayout(int width)
        {
            Size desiredSize;

            if (!_isInitialized || IsDisposed)
            {
                return Size;
            }

            using (new SuspendLayoutTransaction(this, true))
            {
                _topControl.SetBounds(0, 0, width, _topControl.Height, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                int controlGap = Math.Min(_bottomControlInfo.AssociatedControlsInfo.ControlSpacing, _topControlInfo.AssociatedControlsInfo.ControlSpacing);
                int top = _topControl.Bottom + controlGap;
                int clientWidth = width - _topControlInfo.AssociatedControlsInfo.ControlIndent;
                _bottomControl.SetBounds(_topControlInfo.AssociatedControlsInfo.ControlIndent, top, clientWidth, _bottomControl.Height, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                top = _bottomControl.Bottom;
                desiredSize = new Size(width, top);
            }

            return desiredSize;
        }

        #endregion

        #region IDsignerActionLayout Members

        /// <summary>
        /// Narrows the group so it fits the proposed width from its current left edge. That Width
        /// change goes through SetBoundsCore, and the layout is then recomputed at the resulting
        /// client width.
        /// </summary>
        public override Size GetDesiredSize(Size proposedSize)
        {
            using (new SuspendLayoutTransaction(this))
            {
                Width = proposedSize.Width - Left;
            }

            return DoLayout(ClientSize.Width);
        }

        #endregion

        #region Bounds adjustment

        /// <summary>
        /// When the width changes, the children are laid out at the new width and the height is
        /// forced to fit them. For example, a request for height 10 becomes 39, and the Height flag
        /// is added so the base applies it. Calls that keep the same width pass the height through
        /// unchanged.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (width != Width)
            {
                Size desiredSize = DoLayout(width);
                if (desiredSize.Height != height)
                {
                    height = desiredSize.Height;
                    specified |= BoundsSpecified.Height;
                }
            }

            base.SetBoundsCore(x, y, width, height, specified);
        }

        #endregion
    }
}
