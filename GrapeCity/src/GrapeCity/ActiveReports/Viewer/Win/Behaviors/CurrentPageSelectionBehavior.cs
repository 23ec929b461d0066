/*
 * Makes a click on a page the current page. Mouse down arms it with a small box around the press.
 * A move outside that box that another behavior has handled disarms it, so drags do not change the
 * page. Mouse up while armed asks getIndex for the page under the pointer and applies it when the
 * index is non-negative.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal sealed class CurrentPageSelectionBehavior : BehaviorBase
	{
		private readonly MultiPageViewModel _model;
		private readonly Func<int, int, int> _getIndex;
		private bool _isActive;
		private Rectangle _clickBox;

		public CurrentPageSelectionBehavior(MultiPageViewModel mpm, Func<int, int, int> getIndex)
		{
			_model = mpm;
			_getIndex = getIndex;
		}

		public override void OnMouseDown(BehaviorMouseEventArgs e)
		{
			if (e.Handled)
				return;

			_isActive = true;
			_clickBox = GetClickBox(e.Location);
		}

		public override void OnMouseMove(BehaviorMouseEventArgs e)
		{
			if (!_isActive)
				return;
			if (_clickBox.Contains(e.Location))
				return;
			if (e.Handled)
			{
				_isActive = false;
				_clickBox = Rectangle.Empty;
			}
		}

		public override void OnMouseUp(BehaviorMouseEventArgs e)
		{
			if (!_isActive)
				return;
			var index = _getIndex(e.X, e.Y);
			if (index >= 0)
				_model.CurrentPageIndex = index;
			_isActive = false;
			_clickBox = Rectangle.Empty;
		}

		/// <summary>
		/// The box is centered on the point and sized by the system double-click area; e.g. 4x4
		/// gives a box reaching 2 units to each side.
		/// </summary>
		private static Rectangle GetClickBox(Point p)
		{
			var r = new Rectangle(p, Size.Empty);
			var s = SystemInformation.DoubleClickSize;
			r.Inflate(s.Width / 2, s.Height / 2);
			return r;
		}
	}
}
