/*
 * Edits a plot area designer's legends as a fixed list. Each item is labelled by its one-based
 * position, and the add, remove and reorder buttons are hidden.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed class LegendCollectionEditor : SortedListEditor
	{
		public LegendCollectionEditor(System.Type type) : base(type) { }

		protected override string GetDisplayText(object value)
		{
			var collection = ((PlotAreaDesigner)Context.Instance).Legends;
			// IndexOf is zero-based, so the second legend shows as Legend2, and an item not in the
			// list (index -1) shows as Legend0.
			return string.Format("Legend{0}", collection.IndexOf(value) + 1);
		}

		protected override object CreateInstance(System.Type itemType) { return null; }

		protected override System.Collections.IList GetObjectsFromInstance(object instance) { return null; }

		protected override CollectionEditor.CollectionForm CreateCollectionForm()
		{
			var editor = base.CreateCollectionForm();
			// First throws if no control has this name, so each hidden button's name must match a
			// control in the base form.
			editor.Controls.Find("addButton", true).First().Visible = false;
			editor.Controls.Find("removeButton", true).First().Visible = false;
			editor.Controls.Find("upButton", true).First().Visible = false;
			editor.Controls.Find("downButton", true).First().Visible = false;

			return editor;
		}
	}
}
