namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    /// <summary>
    /// Contains information related to a <see cref="DesignerActionTextItem"/> header.
    /// </summary>
    public sealed class DesignerActionHeaderItem : DesignerActionTextItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionHeaderItem"/> class.
        /// </summary>
        /// <param name="displayName">The display name of the <see cref="DesignerActionHeaderItem"/>.</param>
        public DesignerActionHeaderItem(string displayName)
            : this(displayName, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionHeaderItem"/> class.
        /// </summary>
        /// <param name="displayName">The header name of the <see cref="DesignerActionHeaderItem"/>.</param>
        /// <param name="category">The category of the the <see cref="DesignerActionHeaderItem"/>.</param>
        public DesignerActionHeaderItem(string displayName, string category)
            : base(displayName, category)
        {
        }
    }
}
