/*
 * Supplies two collection editors for the property grid. StringCollectionEditor starts each new
 * entry as ExpressionInfo.EmptyString. ParameterCollectionEditor edits the dataset parameters of
 * the CustomReportItem being edited. Its dialog hides the help button but shows the grid's help
 * pane. Adding an item creates a uniquely named Parameter, puts it straight into the item's
 * DataSetParameters and wraps it in a ParameterItem2. Removing an item takes that Parameter back
 * out before the base cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    //------------------------------------------------------------------------------
    internal sealed class StringCollectionEditor : CollectionEditor
    {
        //----------------------------------------------------------------------
        public StringCollectionEditor(Type type) : base(type)
        {
        }

        //----------------------------------------------------------------------
        protected override object CreateInstance(Type itemType) => ExpressionInfo.EmptyString;
    }


    //------------------------------------------------------------------------------
    internal sealed class ParameterCollectionEditor : CollectionEditor
    {
        //----------------------------------------------------------------------
        protected override CollectionForm CreateCollectionForm()
        {
            var form = base.CreateCollectionForm();

            form.HelpButton = false;

            // Only the direct children of the form's first control are searched; if no grid is
            // found, the form is returned unchanged.
            var propertyGrid = form.Controls[0].Controls.OfType<PropertyGrid>().FirstOrDefault();

            if (propertyGrid != null)
                propertyGrid.HelpVisible = true;

            return form;
        }

        public ParameterCollectionEditor(Type type) : base(type)
        {

        }

        protected override object CreateInstance(Type itemType)
        {
            // Context.Instance is cast directly, so any edited object that is not a
            // CustomReportItem throws an InvalidCastException here.
            var dataSet = (CustomReportItem)Context.Instance;
            var parameters = dataSet.CustomData.DataSetParameters;
            var parameter = new Parameter() { Name = GetNextParameterName(parameters) };
            // The parameter goes into the live list right away, so the next generated name already
            // counts it as taken.
            parameters.Add(parameter);
            return new ParameterItem2(parameter, dataSet);
        }

        protected override void DestroyInstance(object instance)
        {
            // This mirrors CreateInstance by removing the wrapped Parameter from the same
            // DataSetParameters list it was added to.
            var parameter = (ParameterItem2)instance;
            ((CustomReportItem)Context.Instance).CustomData.DataSetParameters.Remove(parameter.Parameter);
            base.DestroyInstance(instance);
        }

        static string GetNextParameterName(IList<Parameter> parameters)
        {
            string name;
            // Numbering starts at 1 and fills gaps, and names are compared without regard to case.
            // With "parameter1" and "Parameter3" present, the loop skips 1 and returns
            // "Parameter2".
            int n = 1;
            do
                name = "Parameter" + n++;
            while (parameters.Any(p => string.Equals(name, p.Name, StringComparison.InvariantCultureIgnoreCase)));
            return name;
        }

    }
}
