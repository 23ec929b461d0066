/*
 * Labels each entry in the data series collection editor.
 */
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class DataSeriesCollectionEditor : DesignCollectionEditor
	{
		public DataSeriesCollectionEditor(System.Type a)
			: base(a)
		{
		}

		protected override string GetDisplayText(object a)
		{
			// Shows the name of the series item passed in.
			DataSeriesDesigner designer = a as DataSeriesDesigner;
			// Objects that are not series designers fall back to the base editor's text.
			return designer != null ? designer.Component.Name : base.GetDisplayText(a);
		}
	}
}
