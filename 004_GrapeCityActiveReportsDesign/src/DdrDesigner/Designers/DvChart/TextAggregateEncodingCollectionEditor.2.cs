/*
 * Collection editor for text aggregate encodings that labels each entry with the caption of its
 * field's first item.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class TextAggregateEncodingCollectionEditor : SortedListEditor
	{
		public TextAggregateEncodingCollectionEditor(System.Type type) : base(type) { }

		/// <summary>
		/// Items[0] needs the field to have at least one item, and an entry of another type gets a
		/// null label.
		/// </summary>
		protected override string GetDisplayText(object value) { return (value as TextAggregateEncodingDesigner)?.Component.Field.Items[0].Caption; }
	}
}
