/*
 * Labels each axis row in the plot area's collection editor by its position, and hands back newly
 * created items as AxisDesigner instances, which is null for any other type.
 */
using System;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	/// <exclude/>
	internal sealed class AxesCollectionEditor : DesignCollectionEditor
	{
		public AxesCollectionEditor(Type type) : base(type) { }
		protected override string GetDisplayText(object value)
		{
			var owner = ((PlotAreaDesigner)Context.Instance).Axes;
			// IndexOf is zero-based, so the first axis shows as Axis1.
			return $"Axis{CollectionHelper.IndexOf<object>(owner, value) + 1}";
		}
		protected override object CreateInstance(Type itemType)
		{
			return base.CreateInstance(itemType) as AxisDesigner;
		}
	}
}
