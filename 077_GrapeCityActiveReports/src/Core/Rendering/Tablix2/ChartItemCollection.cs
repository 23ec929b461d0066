/*
 * Stores fonted chart elements in a CollectionBase list and returns them typed, so callers add,
 * find, remove and index elements without casting.
 */
using System.Collections;
using GrapeCity.ActiveReports.Core.Rendering.Tablix2;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;


namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
	internal sealed class ChartItemCollection :
		System.Collections.CollectionBase
	{
		public int Add(ActiveReports.Core.Rendering.Tablix2.FontedChartElement anObject)
		{
			return base.List.Add(anObject);
		}

		public void Remove(ActiveReports.Core.Rendering.Tablix2.FontedChartElement anObject)
		{
			base.List.Remove(anObject);
		}

		/// <summary>
		/// Read-only indexer: entries change only through Add, which appends, and Remove.
		/// </summary>
		public ActiveReports.Core.Rendering.Tablix2.FontedChartElement this[int index]
		{
			get
			{
				return (ActiveReports.Core.Rendering.Tablix2.FontedChartElement)base.List[index];
			}
		}

		public int IndexOf(GrapeCity.ActiveReports.Core.Rendering.Tablix2.FontedChartElement value)
		{
			return base.List.IndexOf(value);
		}
	}
}
