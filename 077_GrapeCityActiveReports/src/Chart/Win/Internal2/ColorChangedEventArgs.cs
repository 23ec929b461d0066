/*
 * Carries a single color, fixed at construction and exposed read-only through NewColor, as data
 * for a color-change event.
 */
using System;
using System.Drawing;


namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
	/// <summary>
	/// The ToolboxItem(false) attribute keeps the type off the designer toolbox.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	internal class ColorChangedEventArgs : System.EventArgs
	{
		Color newColor;

		#region Public Surface

		public ColorChangedEventArgs (System.Drawing.Color newColor)
		{
			this.newColor = newColor;
		}

		#region Properties

		public Color NewColor { get { return newColor; } }

		#endregion

		#endregion
	}
}
