/*
 * Pairs two controls in one designer action container: the top control spans the full width, and
 * the bottom one sits below it, indented and separated by a gap. Each control's font and spacing
 * come from the ControlInfo of its bottom-most nested control, which LayoutUtils resolves. Layout
 * is driven from OnLayout, GetDesiredSize and width changes in SetBoundsCore, and every one of
 * them goes through DoLayout. DoLayout returns the height the pair needs, so the group can resize
 * itself to fit.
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
		/// Set only at the end of InitializeComponent; until then DoLayout returns the current size
		/// without moving the children.
		/// </summary>
		private bool _isInitialized;

		public AssociatedControlGroup(
			Control topControl,
			Control bottomControl,
			IServiceProvider serviceProvider)
			:
			base(serviceProvider, false)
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
			// When the argument is a layout container, the info comes from the control at the end
			// of its BottomControl chain, not from the container itself.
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
				var topLabel = _topControl as LabelEx;
				if (topLabel != null)
				{
					topLabel.TextAlign = ContentAlignment.BottomLeft;
				}
				_topControl.Font = _topControlInfo.Font;
				_bottomControl.Font = _bottomControlInfo.Font;
				this.Controls.Add(_topControl);
				this.Controls.Add(_bottomControl);
				_isInitialized = true;
			}
		}

		public ControlInfo TopControlInfo
		{
			get { return _topControlInfo; }
		}

		public ControlInfo BottomControlInfo
		{
			get { return _bottomControlInfo; }
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			DoLayout(this.ClientSize.Width);
		}

		private Size DoLayout(int width)
		{
			if (!_isInitialized || IsDisposed)
			{
				return this.Size;
			}
			Size retval;
			using (new SuspendLayoutTransaction(this, performLayout: true))
			{
				// Only X, Y and Width are applied, so the top control keeps its own height.
				_topControl.SetBounds(0, 0, width, _topControl.Height, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
				// The smaller spacing wins, e.g. 4 and 6 give a gap of 4.
				var gap = Math.Min(_bottomControlInfo.AssociatedControlsInfo.ControlSpacing,
								   _topControlInfo.AssociatedControlsInfo.ControlSpacing);
				var top = _topControl.Bottom + gap;
				// Indent comes from the top control's info, e.g. width 200 and indent 12 put the
				// bottom control at x 12 with width 188.
				var fieldWidth = width - _topControlInfo.AssociatedControlsInfo.ControlIndent;
				_bottomControl.SetBounds(_topControlInfo.AssociatedControlsInfo.ControlIndent, top, fieldWidth,
					_bottomControl.Height, BoundsSpecified.Y | BoundsSpecified.Width | BoundsSpecified.X);
				top = _bottomControl.Bottom;
				// The reported height ends exactly at the bottom control's lower edge, with no
				// padding below it.
				retval = new Size(width, top);
			}
			return retval;
		}

		public override Size GetDesiredSize(Size availableSize)
		{
			using (new SuspendLayoutTransaction(this))
			{
				// Stretches the group from its current Left to the right edge of the available
				// area.
				this.Width = availableSize.Width - this.Left;
			}
			return DoLayout(this.ClientSize.Width);
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// Only a width change re-runs DoLayout; if the computed height differs from the
			// requested one, it replaces it and Height is added to specified so the base call
			// applies it.
			if (width != this.Width)
			{
				var size = DoLayout(width);
				if (size.Height != height)
				{
					height = size.Height;
					specified |= BoundsSpecified.Height;
				}
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}
	}
}
