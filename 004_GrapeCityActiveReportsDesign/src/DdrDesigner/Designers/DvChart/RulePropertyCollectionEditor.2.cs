/*
 * Collection editor for a rule designer's rule properties that labels each entry by its one-based
 * position, so the first shows as RuleProperty1.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class RulePropertyCollectionEditor : SortedListEditor
	{
		public RulePropertyCollectionEditor(System.Type type) : base(type) { }

		protected override string GetDisplayText(object value)
		{
			// The edited instance must be a RuleDesigner, or this cast throws.
			var collection = ((RuleDesigner)Context.Instance).RuleProperties;
			return string.Format("RuleProperty{0}", collection.IndexOf(value) + 1);
		}
	}
}
