/*
 * Labels each entry in the category grouping collection editor with the name of its grouping.
 */
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class CategoryGroupingCollectionEditor : DesignCollectionEditor
	{
		public CategoryGroupingCollectionEditor(System.Type a)
			: base(a)
		{
		}

		protected override string GetDisplayText(object a)
		{
			// Any object that is not a CategoryGroupingDesigner gets null as its text.
			return (a as CategoryGroupingDesigner)?.Component.Grouping.Name;
		}
	}
}
