/*
 * Stacks two controls vertically inside a designer action container, with the second control
 * indented below the first. The constructor resolves a ControlInfo for each control, and
 * InitializeComponent copies each info's font onto its control before adding both as children.
 * DoLayout does all the positioning: the top control spans the given width, and the bottom control
 * sits below it after the smaller of the two spacing values. DoLayout returns the resulting size,
 * which GetDesiredSize and SetBoundsCore use so the height follows the content whenever the width
 * changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal sealed partial class AssociatedControlGroup : DesignerActionContainer
	{
		public AssociatedControlGroup(Control topControl, Control bottomControl, IServiceProvider serviceProvider) : base(serviceProvider, false)
		{
			if (topControl == null)
			{
				throw new ArgumentNullException(nameof(topControl));
			}

			if (bottomControl == null)
			{
				throw new ArgumentNullException(nameof(bottomControl));
			}

			if (serviceProvider == null)
			{
				throw new ArgumentNullException(nameof(serviceProvider));
			}

			_controlRendering = new ControlRendering(serviceProvider, null);
			_topControlInfo = LayoutUtils.GetBottomMostControlInfo(_controlRendering, topControl);
			_topControl = topControl;
			_bottomControlInfo = LayoutUtils.GetBottomMostControlInfo(_controlRendering, bottomControl);
			_bottomControl = bottomControl;
			// Must come after the info fields are set, because it reads their fonts, and it sets
			// _isInitialized, which lets DoLayout run.
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			using var sl = new SuspendLayoutTransaction(this);

			if (_topControl is LabelEx c)
			{
				c.TextAlign = ContentAlignment.BottomLeft;
			}
			_topControl.Font = _topControlInfo.Font;
			_bottomControl.Font = _bottomControlInfo.Font;

			this.Controls.Add(_topControl);
			this.Controls.Add(_bottomControl);

			_isInitialized = true;
		}

		public ControlInfo TopControlInfo => _topControlInfo;

		public ControlInfo BottomControlInfo => _bottomControlInfo;

		protected override void OnLayout(LayoutEventArgs a)
		{
			DoLayout(ClientSize.Width);
		}

		private Size DoLayout(int width)
		{
			// Before initialization finishes, or after disposal, the current Size is returned
			// unchanged and nothing is moved.
			if (!_isInitialized || IsDisposed)
			{
				return Size;
			}

			using var sl = new SuspendLayoutTransaction(this, true);
			_topControl.SetBounds(0, 0, width, _topControl.Height, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

			// For example, spacings of 6 and 4 give a gap of 4, so a top control 20 pixels high
			// puts the bottom control at y = 24.
			int vs = Math.Min(_bottomControlInfo.AssociatedControlsInfo.ControlSpacing, _topControlInfo.AssociatedControlsInfo.ControlSpacing);
			int top = _topControl.Bottom + vs;
			// For example, a width of 200 with an indent of 16 places the bottom control at x = 16
			// with width 184.
			int bottomWidth = width - _topControlInfo.AssociatedControlsInfo.ControlIndent;
			_bottomControl.SetBounds(_topControlInfo.AssociatedControlsInfo.ControlIndent, top, bottomWidth, _bottomControl.Height,
				BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
			top = _bottomControl.Bottom;
			return new Size(width, top);
		}

		public override Size GetDesiredSize(Size constrainingSize)
		{
			using (var sl = new SuspendLayoutTransaction(this))
			{
				// Stretches the group so its right edge reaches the constraining width, and then
				// lays out to get the height.
				Width = constrainingSize.Width - Left;
			}
			return DoLayout(ClientSize.Width);
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// Only a width change triggers layout, and the requested height is then replaced by
			// the laid-out content height.
			if (width != Width)
			{
				Size ds = DoLayout(width);
				if (ds.Height != height)
				{
					height = ds.Height;
					specified |= BoundsSpecified.Height;
				}
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}
	}
}
