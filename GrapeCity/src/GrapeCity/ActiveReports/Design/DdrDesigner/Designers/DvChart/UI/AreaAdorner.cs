/*
 * Builds one Adorner on the designer's behavior service with an AreaGlyph per area, and marks the
 * glyph for the selected component as selected so it draws a selection frame.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	internal class AreaAdorner
	{
		public AreaAdorner(DvChartDesigner designer, IEnumerable<Area> areas, System.ComponentModel.IComponent selectedComponent)
		{
			Adorner = new Adorner(designer.BehaviorService);
			foreach (var area in areas)
			{
				var glyph = new AreaGlyph(designer, area.Rectangle, area.Component);
				// The static Equals is used, so a null selected component matches an area whose
				// component is also null.
				if (Equals(area.Component, selectedComponent))
				{
					glyph.IsSelected = true;
				}
				Adorner.Glyphs.Add(glyph);
			}
		}

		public Adorner Adorner { get; }
	}
}
