using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// <para>
	/// LegendItemBase is base class for custom legend items created
	/// within some apropriate small views.
	/// </para>
	/// </summary>
    internal abstract class LegendItemBase : LayoutElement2 {
		#region ~Properties

		#region -Overrides
		/// <summary>
		/// Zero elasticity on both axes keeps each entry at its measured size instead of stretching
		/// with its pane.
		/// </summary>
		public override float VerticalElasticity {
			get { return 0.0f; }
		}

		public override float HorizontalElasticity {
			get { return 0.0f; }
		}
		#endregion
		#endregion
	}
}
