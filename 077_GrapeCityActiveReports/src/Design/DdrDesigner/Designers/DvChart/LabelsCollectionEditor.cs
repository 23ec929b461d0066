/*
 * Shows each custom label in the collection editor by its text.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class LabelsCollectionEditor : DesignCollectionEditor
	{
		public LabelsCollectionEditor(System.Type a)
			: base(a)
		{
		}

		protected override string GetDisplayText(object a)
		{
			// The cast throws for anything that is not a CustomLabelDesigner.
			return ((CustomLabelDesigner) a).ToString();
		}
	}
}
