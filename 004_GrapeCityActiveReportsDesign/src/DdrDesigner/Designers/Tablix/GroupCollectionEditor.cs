/*
 * Labels each group in a collection editor list by its ExpressionDesigner Name.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Core;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    sealed internal class GroupCollectionEditor : DesignCollectionEditor
    {
        public GroupCollectionEditor(Type t)
            : base(t)
        {
        }

        protected override string GetDisplayText(object value)
        {
            string v = ((ExpressionDesigner)value).Name;
            // A null Name falls back to the base editor's default display text.
            return v ?? base.GetDisplayText(value);
        }
    }
}
