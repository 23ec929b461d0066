/*
 * Event arguments that carry one Size, set in the constructor and exposed read-only through
 * NewGridSize.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	[ToolboxItem(false)]
	internal class GridSizeEventArgs : EventArgs
	{
		private readonly Size _newGridSize;

		public GridSizeEventArgs(Size newGridSize)
		{
			_newGridSize = newGridSize;
		}

		public Size NewGridSize
		{
			get
			{
				return _newGridSize;
			}
		}
	}
}
