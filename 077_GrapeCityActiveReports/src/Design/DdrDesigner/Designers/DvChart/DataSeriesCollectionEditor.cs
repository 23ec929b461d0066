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
			// Shows the name of the series being edited in the context, not the name of the item
			// passed in.
			return ((DataSeriesDesigner)base.Context.Instance).Component.Name;
		}
	}
}
