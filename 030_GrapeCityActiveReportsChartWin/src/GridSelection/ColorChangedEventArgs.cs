/*
 * Carries a single colour from a colour change to its handlers, exposed read-only through
 * NewColor.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
    [ToolboxItem(false)]
    internal class ColorChangedEventArgs : EventArgs
    {
        private Color newColor;

        public ColorChangedEventArgs(Color newColor)
        {
            this.newColor = newColor;
        }

        public Color NewColor
        {
            get { return newColor; }
        }
    }
}
