/*
 * Base for writing a color into a CustomProperties bag: subclasses implement ApplyColor, and
 * CreateBackdrop maps Color.Transparent to a transparent-style Backdrop and any other color to
 * Backdrop(color).
 */
using System;
using System.Drawing;
using System.Resources;

using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart
{
	[Serializable]
	internal abstract class ColorPaletteHandler
	{
		public abstract void ApplyColor(CustomProperties properties, Color color);
		protected Backdrop CreateBackdrop(Color color) 
		{ 
			if (color == Color.Transparent) 
			{ 
				return new Backdrop() { Style = BackdropStyle.Transparent }; 
			} 
			return new Backdrop(color); 
		}
	}
}
