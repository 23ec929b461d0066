/*
 * Labels each sort expression in a collection editor list by the Name of its SortingDesigner.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Core;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    sealed internal class SortExpressionsCollectionEditor : DesignCollectionEditor
    {
        public SortExpressionsCollectionEditor(Type t)
            : base(t)
        {
        }

        protected override string GetDisplayText(object value)
        {
            // Items of any other type throw InvalidCastException.
            return ((SortingDesigner)value).Name;
        }
    }
}
