using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    /// <summary>
    /// Represents an item in a <see cref="DesignerActionList"/>.
    /// </summary>
    public abstract class DesignerActionItem
    {
        /// <summary>
        /// Defaults to false until a caller sets it.
        /// </summary>
        private bool allowAssociate;
        private readonly string category;
        private readonly string description;
        private readonly string displayName;
        private readonly HybridDictionary properties;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionItem"/> class, using the specified
        /// display name, category name, and description.
        /// </summary>
        /// <param name="displayName">The display name of the <see cref="DesignerActionItem"/>.</param>
        /// <param name="category">The category name of the <see cref="DesignerActionItem"/>.</param>
        /// <param name="description">The description of the <see cref="DesignerActionItem"/>.</param>
        protected DesignerActionItem(string displayName, string category, string description)
        {
            // Only the display name is required. Category and description may be null and are
            // stored as given.
            if (displayName == null)
            {
                throw new ArgumentNullException("displayName");
            }
            this.displayName = displayName;
            this.category = category;
            this.description = description;
            // Each item gets its own bag, so items never share user-defined properties.
            // HybridDictionary keeps a few entries in a list and switches to a hashtable as it
            // grows.
            this.properties = new HybridDictionary();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the owning designer should associate the <see cref="DesignerActionItem"/>
        /// with its underlying control.
        /// </summary>
        public bool AllowAssociate
        {
            get
            {
                return this.allowAssociate;
            }
            set
            {
                this.allowAssociate = value;
            }
        }

        /// <summary>
        /// Gets the category of the <see cref="DesignerActionItem"/>.
        /// </summary>
        public virtual string Category => category;

        /// <summary>
        /// Gets a description of the <see cref="DesignerActionItem"/>.
        /// </summary>
        public virtual string Description => description;

        /// <summary>
        /// Gets the display name of the <see cref="DesignerActionItem"/>.
        /// </summary>
        public virtual string DisplayName => displayName;

        /// <summary>
        /// Gets a collection of user-defined properties.
        /// </summary>
        public System.Collections.IDictionary Properties => properties;
    }
}
