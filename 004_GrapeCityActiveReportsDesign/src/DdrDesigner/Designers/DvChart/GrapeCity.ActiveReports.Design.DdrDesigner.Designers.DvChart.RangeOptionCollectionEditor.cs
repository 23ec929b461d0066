/*
 * Labels each item in the collection editor by its one-based position in the Ranges collection of
 * the LegendSeriesDesigner being edited.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal class RangeOptionCollectionEditor : DesignCollectionEditor
	{
		public RangeOptionCollectionEditor(Type type)
			: base(type)
		{
		}

		protected override string GetDisplayText(object value)
		{
			RangeOptionCollection ranges = ((LegendSeriesDesigner)base.Context.Instance).Ranges;
			// An item at index 0 is shown as "Range1".
			return "Range" + (CollectionHelper.IndexOf<object>(ranges, value) + 1);
		}
	}
}
