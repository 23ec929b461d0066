/*
 * Stacks two controls inside a designer action container, one above the other, with the lower one
 * indented and spaced by values from rendering info. The constructor resolves a ControlInfo for
 * each control through LayoutUtils.GetBottomMostControlInfo. InitializeComponent then applies
 * fonts and adds both controls. WinForms layout (OnLayout, SetBoundsCore) and a parent's
 * GetDesiredSize call all funnel into DoLayout, which places both children and returns the
 * resulting size. DoLayout does nothing until initialization has finished.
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
        private readonly IControlRendering _controlRendering;
        private readonly ControlInfo _topControlInfo;
        private readonly ControlInfo _bottomControlInfo;
        private readonly Control _topControl;
        private readonly Control _bottomControl;
        /// <summary>
        /// Set only at the end of InitializeComponent; until then DoLayout returns the current Size
        /// unchanged, so layout raised while the children are being added does not position them.
        /// </summary>
        private bool _isInitialized;
        public AssociatedControlGroup(Control topControl, Control bottomControl, IServiceProvider serviceProvider) : base(serviceProvider, false)
        {
            if (topControl == null)
            {
                throw new ArgumentNullException("topControl");
            }
            if (bottomControl == null)
            {
                throw new ArgumentNullException("bottomControl");
            }
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }
            _controlRendering = new ControlRendering(serviceProvider, null);
            // Info comes from the bottom-most nested control, so if topControl is itself a layout
            // container, its fonts and spacings come from the leaf at the end of its BottomControl
            // chain.
            _topControlInfo = LayoutUtils.GetBottomMostControlInfo(_controlRendering, topControl);
            _topControl = topControl;
            _bottomControlInfo = LayoutUtils.GetBottomMostControlInfo(_controlRendering, bottomControl);
            _bottomControl = bottomControl;
            InitializeComponent();
        }
        private void InitializeComponent()
        {
            using (new SuspendLayoutTransaction(this))
            {
                if (_topControl is LabelEx _topControlAsLabelEx)
                {
                    _topControlAsLabelEx.TextAlign = ContentAlignment.BottomLeft;
                }
                _topControl.Font = _topControlInfo.Font;
                _bottomControl.Font = _bottomControlInfo.Font;
                Controls.Add(_topControl);
                Controls.Add(_bottomControl);
                _isInitialized = true;
            }
        }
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
        protected override void OnLayout(LayoutEventArgs eventArgs)
        {
            DoLayout(ClientSize.Width);
        }
        private Size DoLayout(int width)
        {
            if (!_isInitialized)
            {
                return Size;
            }
            if (IsDisposed)
            {
                return Size;
            }
            Size value;
            using (new SuspendLayoutTransaction(this, true))
            {
                // Only position and width are set, so each child keeps its own height.
                _topControl.SetBounds(0, 0, width, _topControl.Height, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                // The gap is the smaller of the two spacings, while the indent comes only from the
                // top control's info. Example: spacings 6 and 4, indent 16, width 200, top height
                // 20 and bottom height 22 give a gap of 4, the bottom control at (16, 24) and 184
                // wide, and a returned size of 200 by 46.
                int num = Math.Min(_bottomControlInfo.AssociatedControlsInfo.ControlSpacing, _topControlInfo.AssociatedControlsInfo.ControlSpacing);
                int num2 = _topControl.Bottom + num;
                int num3 = width - _topControlInfo.AssociatedControlsInfo.ControlIndent;
                _bottomControl.SetBounds(_topControlInfo.AssociatedControlsInfo.ControlIndent, num2, num3, _bottomControl.Height, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                num2 = _bottomControl.Bottom;
                value = new Size(width, num2);
            }
            return value;
        }
        public override Size GetDesiredSize(Size widthAndHeightConstraint)
        {
            using (new SuspendLayoutTransaction(this))
            {
                // The width is the constraint minus this control's Left, so the group fits inside
                // the constraint at its current offset; the height is then whatever DoLayout
                // yields.
                Width = widthAndHeightConstraint.Width - Left;
            }
            return DoLayout(ClientSize.Width);
        }
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // When the width changes, the children are laid out at the new width first, and the
            // requested height is replaced with the height they need, so the group's height
            // follows its content.
            if (width != Width)
            {
                Size value = DoLayout(width);
                if (value.Height != height)
                {
                    height = value.Height;
                    specified |= BoundsSpecified.Height;
                }
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }
    }
}
