/*
 * Defines text-only smart tag items, a plain label and a category variant, which add no behavior
 * beyond the base item.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class DesignerActionTextItem : DesignerActionItem
    {
        /// <summary>
        /// The description is always null, so only the display name and category are stored.
        /// </summary>
        public DesignerActionTextItem(string displayName, string category) : base(displayName, category, null)
        {
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class ActionCategoryItem : DesignerActionTextItem
    {
        /// <summary>
        /// Leaves the category null; a null displayName still throws in the base constructor.
        /// </summary>
        public ActionCategoryItem(string displayName) : this(displayName, null)
        {
        }

        public ActionCategoryItem(string displayName, string category) : base(displayName, category)
        {
        }
    }
}
