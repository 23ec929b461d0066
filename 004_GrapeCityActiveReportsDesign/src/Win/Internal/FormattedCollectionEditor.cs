/*
 * Shows each collection item in the list by its ToString text, or an empty string for null, and
 * otherwise behaves as DdrCollectionEditor.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class FormattedCollectionEditor : DdrCollectionEditor
    {
        public FormattedCollectionEditor(Type type) : base(type)
        {
        }

        protected override string GetDisplayText(object value)
        {
            return $"{value}";
        }
    }
}
