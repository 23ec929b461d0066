/*
 * Lets the property grid edit a dashboard item's data set parameters as a collection.
 * ParameterItemList wraps each model Parameter in a ParameterItem tied to the owning component.
 * ParameterCollectionEditor adds new parameters to, and removes them from, the edited item's
 * CustomData.DataSetParameters as the dialog creates or destroys items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class ParameterItemList : List<ParameterItem>
    {
        public ParameterItemList(IEnumerable<Parameter> parameters, IComponent component)
            : base(parameters.Select(p => new ParameterItem(p, component))) {  }
    }

    internal sealed class ParameterCollectionEditor : CollectionEditor
    {
        protected override CollectionForm CreateCollectionForm()
        {
            var form = base.CreateCollectionForm();
            form.HelpButton = false;
            // Looks only among the children of the form's first control; if no grid is found
            // there, the description pane setting is skipped.
            var propertyGrid = form.Controls[0].Controls.OfType<System.Windows.Forms.PropertyGrid>().FirstOrDefault();
            if (propertyGrid != null)
                propertyGrid.HelpVisible = true;
            
            return form;
        }

        public ParameterCollectionEditor(Type type) : base(type)
        {
        }

        protected override object CreateInstance(Type itemType)
        {
            // Context.Instance must be a CustomReportItem, otherwise the cast throws.
            var dashboardItem = ((CustomReportItem) Context.Instance);
            var dSetParameters = dashboardItem.CustomData.DataSetParameters;
            var parameter = new Parameter { Name = GetNextParameterName(dSetParameters) };
            // The parameter joins the model list as soon as the dialog creates it.
            dSetParameters.Add(parameter);
            return new ParameterItem(parameter, dashboardItem);
        }

        protected override void DestroyInstance(object instance)
        {
            var distrValue = (ParameterItem)instance;
            ((CustomReportItem) Context.Instance).CustomData.DataSetParameters.Remove(distrValue.Parameter);
            base.DestroyInstance(instance);
        }

        /// <summary>
        /// Counts up from 1 until no existing name matches ignoring case; with Parameter1 and
        /// parameter2 present it returns Parameter3.
        /// </summary>
        private static string GetNextParameterName(IList<Parameter> dSetParameters)
        {
            string name;
            var i = 1;
            do
            {
                name = "Parameter" + i++;
            } while (dSetParameters.Any(x => String.Equals(name, x.Name, StringComparison.InvariantCultureIgnoreCase)));

            return name;
        }
    }
}
