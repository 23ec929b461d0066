/*
 * Draws classic tabs for a CustomTabControl as three-sided outlines left open towards the page,
 * and enlarges the selected tab so it stands out from its neighbours. GetTabRect shrinks
 * unselected tabs and grows the selected one, then passes the result through
 * EnsureFirstTabIsInView. AddTabBorder traces the resulting bounds. Labels are drawn on one line
 * with no trimming.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class TabStyleDefaultProvider : TabStyleProvider 
	{
		/// <summary>
		/// Radius 2 and padding (6,4) size the tabs, and focus tracking is switched on.
		/// </summary>
		public TabStyleDefaultProvider(CustomTabControl tabControl) : base(tabControl)
		{
			_FocusTrack = true;
			_Radius = 2;
			this.Padding = new Point(6, 4);
		}

		/// <summary>
		/// Adds three lines per tab and leaves out the side that faces the page: Top omits the
		/// bottom edge, Bottom the top edge, Left the right edge and Right the left edge. Any other
		/// alignment adds nothing.
		/// </summary>
		public override void AddTabBorder(GraphicsPath path, Rectangle tabBounds)
		{
			switch(_TabControl.Alignment)
			{
				case TabAlignment.Top:
					path.AddLine(tabBounds.X, tabBounds.Bottom, tabBounds.X, tabBounds.Y);
					path.AddLine(tabBounds.X, tabBounds.Y, tabBounds.Right, tabBounds.Y);
					path.AddLine(tabBounds.Right, tabBounds.Y, tabBounds.Right, tabBounds.Bottom);
					break;

				case TabAlignment.Bottom:
					path.AddLine(tabBounds.Right, tabBounds.Y, tabBounds.Right, tabBounds.Bottom);
					path.AddLine(tabBounds.Right, tabBounds.Bottom, tabBounds.X, tabBounds.Bottom);
					path.AddLine(tabBounds.X, tabBounds.Bottom, tabBounds.X, tabBounds.Y);
					break;

				case TabAlignment.Left:
					path.AddLine(tabBounds.Right, tabBounds.Bottom, tabBounds.X, tabBounds.Bottom);
					path.AddLine(tabBounds.X, tabBounds.Bottom, tabBounds.X, tabBounds.Y);
					path.AddLine(tabBounds.X, tabBounds.Y, tabBounds.Right, tabBounds.Y);
					break;

				case TabAlignment.Right:
					path.AddLine(tabBounds.X, tabBounds.Y, tabBounds.Right, tabBounds.Y);
					path.AddLine(tabBounds.Right, tabBounds.Y, tabBounds.Right, tabBounds.Bottom);
					path.AddLine(tabBounds.Right, tabBounds.Bottom, tabBounds.X, tabBounds.Bottom);
					break;

				default:
					return;
			}
		}

		public override Rectangle GetTabRect(int index) 
		{
			if(index < 0)
				return new Rectangle();

			Rectangle tabBounds = base.GetTabRect(index);
            bool isFirstTabInRow = _TabControl.IsFirstTabInRow(index);
            // Unselected tabs lose one pixel on their outer edge, the one away from the page, so
            // they stop one pixel short of where the selected tab reaches.
            if (index != _TabControl.SelectedIndex)
			{
				switch(_TabControl.Alignment)
				{
					case TabAlignment.Top:
						tabBounds.Y += 1;
						tabBounds.Height -= 1;
						break;

					case TabAlignment.Bottom:
						tabBounds.Height -= 1;
						break;

					case TabAlignment.Left:
						tabBounds.X += 1;
						tabBounds.Width -= 1;
						break;

					case TabAlignment.Right:
						tabBounds.Width -= 1;
						break;
				}
			}
			else
			{
				// The selected tab grows one pixel outward unless it already touches the edge. It
				// also widens along the strip by one pixel on each side, or only on the far side
				// for the first tab in its row, so it overlaps its neighbours. Top example: a
				// non-first tab at X=50, Width=60 becomes X=49, Width=62, while a first tab keeps
				// X=50 and becomes Width=61.
				switch(_TabControl.Alignment)
				{
					case TabAlignment.Top:
						if(tabBounds.Y > 0)
						{
							tabBounds.Y -= 1;
							tabBounds.Height += 1;
						}
                        if (isFirstTabInRow)
                            tabBounds.Width += 1;
                        else
                        {
                            tabBounds.X -= 1;
                            tabBounds.Width += 2;
                        }
						break;

					case TabAlignment.Bottom:
						if(tabBounds.Bottom < _TabControl.Bottom)
							tabBounds.Height += 1;
						if(isFirstTabInRow)
							tabBounds.Width += 1;
						else
						{
							tabBounds.X -= 1;
							tabBounds.Width += 2;
						}
						break;

					case TabAlignment.Left:
						if(tabBounds.X > 0)
						{
							tabBounds.X -= 1;
							tabBounds.Width += 1;
						}
                        if (isFirstTabInRow)
                            tabBounds.Height += 1;
                        else
                        {
                            tabBounds.Y -= 1;
                            tabBounds.Height += 2;
                        }
						break;

					case TabAlignment.Right:
						if(tabBounds.Right < _TabControl.Right)
							tabBounds.Width += 1;
                        if (isFirstTabInRow)
                            tabBounds.Height += 1;
                        else
                        {
                            tabBounds.Y -= 1;
                            tabBounds.Height += 2;
                        }
						break;
				}
			}

            // Applied to selected and unselected bounds alike, after the adjustments above.
            EnsureFirstTabIsInView(ref tabBounds, index);

			return tabBounds;
		}

		/// <summary>
		/// Text bounds are used as given, with no offset.
		/// </summary>
		protected override Rectangle GetAlignedTextBounds(Rectangle textRect)
		{
			return textRect; 
		}

		/// <summary>
		/// NoWrap keeps each label on one line, and StringTrimming.None adds no ellipsis when the
		/// text does not fit.
		/// </summary>
		protected override StringFormat GetStringFormat()
		{
			StringFormat format = base.GetStringFormat();
			format.FormatFlags |= StringFormatFlags.NoWrap;
			format.Trimming = StringTrimming.None;
			return format;
		}
	}
}
