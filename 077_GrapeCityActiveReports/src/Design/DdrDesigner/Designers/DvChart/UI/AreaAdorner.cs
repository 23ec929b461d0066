/*
 * Builds one adorner on the designer's behavior service holding an AreaGlyph for each chart area,
 * and marks as selected every glyph whose area component equals the given component.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    /// <summary>
    /// Adorner for the non list chart area.
    /// </summary>
    internal class AreaAdorner
    {
        public Adorner Adorner { get; }

        public AreaAdorner(DvChartDesigner designer, IEnumerable<Area> areas, IComponent component)
        {
            Adorner = new Adorner(designer.BehaviorService);

            foreach (var area in areas)
            {
                var areaGlyph = new AreaGlyph(designer, area.Rectangle, area.Component);
                // The static object.Equals also handles a null component on either side, and more
                // than one glyph is marked if areas share the component.
                if (Equals(area.Component, component))
                {
                    areaGlyph.IsSelected = true;
                }

                Adorner.Glyphs.Add(areaGlyph);
            }
        }
    }
}
