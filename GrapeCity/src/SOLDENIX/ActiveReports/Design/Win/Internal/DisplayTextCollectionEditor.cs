using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Represents the collection editor for PropertyList and ParamDefList
    /// </summary>
    internal class DisplayTextCollectionEditor : ReportCollectionEditor
    {
        /// <summary>
        /// Represents the collection editor for PropertyList and ParamDefList
        /// </summary>
        /// <param name="type">The type of value for editing</param>
        public DisplayTextCollectionEditor(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// Formats the text that should be displayed in the collection editor's list box.
        /// </summary>
        /// <param name="instance">The collection item.</param>
        /// <returns>Formatted object text.</returns>
        protected override string GetDisplayText(object instance)
        {
            // Uses the item's ToString, so list entries show the item's own text rather than the
            // default display text. A null item gives an empty string.
            return string.Format("{0}", instance);
        }
    }
}
