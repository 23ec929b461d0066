/*
 * Labels each filter value in a collection editor list by the Name of its
 * FilterValueExpressionDesigner.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Core;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    sealed internal class FilterValuesCollectionEditor : DesignCollectionEditor
    {
        public FilterValuesCollectionEditor(Type t)
            : base(t)
        {
        }

        protected override string GetDisplayText(object value)
        {
            // Items of any other type throw InvalidCastException.
            return ((FilterValueExpressionDesigner)value).Name;
        }
    }
}
