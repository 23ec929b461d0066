/*
 * Collection editor for rules that labels each entry with its component's name.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class RuleCollectionEditor : SortedListEditor
	{
		public RuleCollectionEditor(System.Type type) : base(type) { }

		/// <summary>
		/// An entry that is not a RuleDesigner gets a null label.
		/// </summary>
		protected override string GetDisplayText(object value) { return (value as RuleDesigner)?.Component.Name; }
	}
}
