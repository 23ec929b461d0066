/*
 * Collection editor for a legend's ranges, labelling each entry by its 1-based position in the
 * LegendDesigner's Ranges list.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal class RangeOptionCollectionEditor : CollectionEditorBase
    {
        public RangeOptionCollectionEditor(Type type) : base(type)
        {
        }

        /// <inheritdoc />
        protected override string GetDisplayText(object value)
        {
            var list = ((LegendDesigner)Context.Instance).Ranges;
            // An entry at index 0 shows as "Range1", and one at index 2 shows as "Range3".
            return $"Range{CollectionExtensions2.IndexOf<object>(list, value) + 1}";
        }
    }
}
