/*
 * Labels each group expression in the collection editor by its generated name, and uses the base
 * text when the name is null.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class GroupCollectionEditor : CollectionEditorBase
    {
        public GroupCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override string GetDisplayText(object value)
        {
            return ((ExpressionDesigner)value).Name ?? base.GetDisplayText(value);
        }
    }
}
