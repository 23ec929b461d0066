/*
 * Edits a custom report item's dataset parameters. Each new entry is added to the item's
 * DataSetParameters list at once and shown as a DatasetParameterDesigner, and deleting an entry
 * removes its parameter from that list. Context.Instance must be a CustomReportItem, or the casts
 * fail.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Linq;
using GrapeCity.ActiveReports.Dashboard.Design.Designers.Sparkline;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DatasetParameterCollectionEditor : CollectionEditor
    {
        protected override CollectionForm CreateCollectionForm()
        {
            var form = base.CreateCollectionForm();
            if (form is Form window)
                window.HelpButton = false;
            // Searches the children of the form's first control for a PropertyGrid and turns on
            // its description pane; if none is found, the form is returned unchanged.
            var grid = form.Controls[0].Controls.OfType<PropertyGrid>().FirstOrDefault();
            if (grid != null)
                grid.HelpVisible = true;
            return form;
        }

        public DatasetParameterCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override object CreateInstance(Type itemType)
        {
            var component = (CustomReportItem)Context.Instance;
            var collection = component.CustomData.DataSetParameters;
            var parameter = new Parameter { Name = GetNextParameterName(collection) };
            collection.Add(parameter);
            return new DatasetParameterDesigner(parameter, component);
        }

        protected override void DestroyInstance(object instance)
        {
            var designer = (DatasetParameterDesigner)instance;
            ((CustomReportItem)Context.Instance).CustomData.DataSetParameters.Remove(designer.Parameter);
            base.DestroyInstance(instance);
        }

        private static string GetNextParameterName(IList<Parameter> collection)
        {
            string name;
            var counter = 1;
            do
            {
                // Counts up from 1 until a name is unused, comparing without regard to case, e.g.
                // with Parameter1 and parameter2 present it returns Parameter3.
                name = "Parameter" + counter++;
            }
            while (collection.Any(x => string.Equals(name, x.Name, StringComparison.InvariantCultureIgnoreCase)));
            return name;
        }
    }
}
