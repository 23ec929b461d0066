/*
 * Base for legend entries whose horizontal and vertical scales are both zero, so an ElementGroup
 * never gives them extra space or stretches them across the area.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class LegendMarker: LayoutElement
	{
        protected LegendMarker() { }

        public override float HorizontalScale
		{
			get{ return 0; }
		}

		public override float VerticalScale
		{
			get{ return 0; }
		}
	}
}
