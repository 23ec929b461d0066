/*
 * Event data for a color-picked event, holding the chosen Color as a read-only value.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	[System.ComponentModel.ToolboxItem(false)]
	internal class ColorPickedEventArgs : System.EventArgs
	{
		private Color pickedColor;

		public ColorPickedEventArgs(Color color)
		{
			pickedColor = color;
		}

		public Color PickedColor
		{
			get
			{
				return pickedColor;
			}
		}
	}
}
