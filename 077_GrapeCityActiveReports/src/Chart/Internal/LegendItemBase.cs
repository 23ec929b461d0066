namespace GrapeCity.ActiveReports.Chart.Internal
{

	/// <summary>Item of legend (line in legend list).</summary>
	internal abstract class LegendItemBase : LayoutElement { // abstract
		/// <summary>
		/// Base for one legend line; items never stretch and keep their measured size.
		/// </summary>
		protected LegendItemBase(){
		}

		public override float VerticalElasticity {
			get { return 0f; }
		}

		public override float HorizontalElasticity {
			get { return 0f; }
		}
	}
}
