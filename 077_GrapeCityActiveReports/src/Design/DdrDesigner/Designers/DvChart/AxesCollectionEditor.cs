/*
 * Labels each axis in the collection editor by its one-based position in the owning plot area's
 * axes, so the first axis shows as Axis1.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class AxesCollectionEditor : DesignCollectionEditor
	{
		public AxesCollectionEditor(Type a)
			: base(a)
		{
		}

		protected override string GetDisplayText(object a)
		{
			AxesCollection b = ((PlotAreaDesigner)base.Context.Instance).Axes;
			// The position comes from the designer collection of the PlotAreaDesigner being
			// edited, plus one.
			return string.Format("Axis{0}", (object)(CollectionHelper.IndexOf<object>((IEnumerable<object>)b, a) + 1));
		}

		protected override object CreateInstance(Type a)
		{
			// Yields null if the base factory produces anything other than an AxisDesigner.
			return base.CreateInstance(a) as AxisDesigner;
		}
	}
}
