/*
 * Labels each sort expression row with its SortByDesigner's name, casting directly, so every item
 * in the collection must be a SortByDesigner.
 */
using System;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	/// <exclude/>
	internal sealed class SortExpressionsCollectionEditor : DesignCollectionEditor
	{
		public SortExpressionsCollectionEditor(Type type) : base(type) { }
		protected override string GetDisplayText(object value)
		{
			return ((SortByDesigner)value).Name;
		}
	}
}
