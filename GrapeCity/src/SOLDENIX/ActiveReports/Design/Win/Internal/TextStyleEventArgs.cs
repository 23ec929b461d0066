/*
 * Pairs a piece of text with colors, a font style and an untyped UserData slot.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TextStyleEventArgs : EventArgs
	{
		public string Text;
		public Color ForeColor;
		public Color BackColor;
		public FontStyle FontStyle;
		public object UserData;
	}
}
