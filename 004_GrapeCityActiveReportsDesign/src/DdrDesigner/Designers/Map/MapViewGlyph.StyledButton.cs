/*
 * Holds an immutable start and end color pair, nested privately in StyledButton, a MapViewControl
 * belonging to the MapViewGlyph glyph.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal partial class MapViewGlyph : Glyph
	{
		private class StyledButton : MapViewControl
		{
			private struct GradientColors
			{
				/// <summary>
				/// Get-only, so set only by the constructor.
				/// </summary>
				public Color Start { get; }
				public Color End { get; }

				public GradientColors(Color start, Color end)
				{
					Start = start;
					End = end;
				}
			}
		}
	}
}
