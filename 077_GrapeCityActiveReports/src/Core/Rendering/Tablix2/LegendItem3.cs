/*
 * Abstract base for legend entries; zero elasticity makes stack layouts keep them at their minimum
 * size.
 */
#pragma warning disable 1591

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    internal abstract class LegendItem3 : ChartElementBase
    {
        public override float VerticalElasticity
        {
            get { return 0f; }
        }

        public override float HorizontalElasticity
        {
            get { return 0f; }
        }
    }
}
