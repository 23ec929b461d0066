/*
 * Carries a grid size as event data; the size is set at construction and exposed read-only through
 * NewGridSize.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	[System.ComponentModel.ToolboxItem(false)]
	internal class GridSizeEventArgs : EventArgs
	{
		private readonly Size _newGridSize;
		public GridSizeEventArgs(Size size)
		{
			_newGridSize = size;
		}
		public Size NewGridSize
		{
			get { return _newGridSize; }
		}
	}
}
