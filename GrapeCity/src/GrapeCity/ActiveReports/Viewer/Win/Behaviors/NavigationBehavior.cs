/*
 * Scrolls the view from the keyboard. Arrow keys move the area's origin by 5, Home sets Y to 0,
 * and End sets Y to the negated area height. Any other key is left unhandled and passed to the
 * base class.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal sealed class NavigationBehavior : BehaviorBase
	{
		private readonly Func<Rectangle> _areaGetter;
		private readonly Action<Point> _scrollSetter;
		private const int Step = 5;

		public NavigationBehavior(Func<Rectangle> areaGetter, Action<Point> scrollSetter)
		{
			this._areaGetter = areaGetter;
			this._scrollSetter = scrollSetter;
		}

		public override void ProcessCmdKey(BehaviorKeyboardEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}
			var area = this._areaGetter();
			// Marked handled in advance; the default branch undoes this for keys it doesn't own.
			e.Handled = true;
			switch (e.Keys)
			{
				case Keys.Left:
					this._scrollSetter(new Point(area.X + Step, area.Y));
					break;
				case Keys.Right:
					this._scrollSetter(new Point(area.X - Step, area.Y));
					break;
				case Keys.Up:
					this._scrollSetter(new Point(area.X, area.Y + Step));
					break;
				case Keys.Down:
					this._scrollSetter(new Point(area.X, area.Y - Step));
					break;
				case Keys.Home:
					this._scrollSetter(new Point(area.X, 0));
					break;
				case Keys.End:
					this._scrollSetter(new Point(area.X, -area.Height));
					break;
				default:
					e.Handled = false;
					base.ProcessCmdKey(e);
					break;
			}
		}
	}
}
