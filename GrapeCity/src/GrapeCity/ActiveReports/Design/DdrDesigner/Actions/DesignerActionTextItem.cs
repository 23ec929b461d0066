namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    /// <summary>
    /// Represents an item in a <see cref="DesignerActionList"/> that does not have an associated action.
    /// </summary>
    public class DesignerActionTextItem : DesignerActionItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionTextItem"/> class.
        /// </summary>
        /// <param name="displayName">The display name of the item.</param>
        /// <param name="category">The category of the item.</param>
        public DesignerActionTextItem(string displayName, string category)
            : base(displayName, category, null)
        {
        }
    }
}
