/*
 * Labels data series rows in the collection editor with the series name, falling back to the base
 * editor's text for values that are not DataSeriesDesigner instances.
 */
using System;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	/// <exclude/>
	internal sealed class DataSeriesCollectionEditor : DesignCollectionEditor
	{
		public DataSeriesCollectionEditor(Type type) : base(type) { }
		protected override string GetDisplayText(object value)
		{
			// Every row shows the name of its own series.
			return value is DataSeriesDesigner designer ? designer.Component.Name : base.GetDisplayText(value);
		}
	}
}
