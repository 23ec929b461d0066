/*
 * Labels each category grouping row in the collection editor with the name of its grouping; a
 * value that is not a CategoryGroupingDesigner gets a null label.
 */
using System;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	/// <exclude/>
	internal sealed class CategoryGroupingCollectionEditor : DesignCollectionEditor
	{
		public CategoryGroupingCollectionEditor(Type type) : base(type) { }
		protected override string GetDisplayText(object value)
		{
			return (value as CategoryGroupingDesigner)?.Component.Grouping.Name;
		}
	}
}
