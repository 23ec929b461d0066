/*
 * Edits plot-area legends as a fixed list. Entries are labeled by one-based position, so the first
 * is "Legend1". No instances are created, and the form's add, remove and reorder buttons are
 * hidden.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Linq;

namespace
    GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class LegendCollectionEditor : ReportCollectionEditor
    {
        public LegendCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override string GetDisplayText(object value)
        {
            var legends = ((PlotAreaDesigner)Context.Instance).Legends;

            return $"Legend{legends.IndexOf(value) + 1}";
        }

        protected override object CreateInstance(Type itemType)
        {
            // Returning null means this editor never creates a new legend, which matches the
            // hidden add button.
            return null;
        }

        protected override IList GetObjectsFromInstance(object instance)
        {
            return null;
        }

        protected override CollectionForm CreateCollectionForm()
        {
            var form = base.CreateCollectionForm();
            //disable add, remove ,up, down button 
            form.Controls.Find("addButton", true).First().Visible = false;
            form.Controls.Find("removeButton", true).First().Visible = false;
            form.Controls.Find("upButton", true).First().Visible = false;
            form.Controls.Find("downButton", true).First().Visible = false;
            return form;
        }
    }
}
