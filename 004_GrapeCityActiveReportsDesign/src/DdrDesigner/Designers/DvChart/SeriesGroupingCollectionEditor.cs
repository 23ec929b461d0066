/*
 * Labels each series grouping row with the name of its grouping; a value that is not a
 * SeriesGroupingDesigner yields a null label.
 */
using System;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	/// <exclude/>
	internal sealed class SeriesGroupingCollectionEditor : DesignCollectionEditor
	{
		public SeriesGroupingCollectionEditor(Type type) : base(type) { }
		protected override string GetDisplayText(object value)
		{
			return (value as SeriesGroupingDesigner)?.Component.Grouping.Name;
		}
	}
}
