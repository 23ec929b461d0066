using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    /// <summary>
    /// Represents an item in a <see cref="DesignerActionList"/> that corresponds to a property.
    /// </summary>
    public sealed class DesignerActionPropertyItem : DesignerActionItem
    {
        /// <summary>
        /// Name used to look the property up on RelatedComponent when no descriptor was supplied.
        /// </summary>
        private readonly string memberName;
        private IComponent relatedComponent;
        private PropertyDescriptor propertyDescriptor;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionPropertyItem"/> class, using the specified
        /// member name and display name.
        /// </summary>
        /// <param name="memberName">The name of the member to link to.</param>
        /// <param name="displayName">The display name of the <see cref="DesignerActionPropertyItem"/>.</param>
        public DesignerActionPropertyItem(string memberName, string displayName)
            : this(memberName, displayName, null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionPropertyItem"/> class, using the specified
        /// member name, display name, and category name.
        /// </summary>
        /// <param name="memberName">The name of the member to link to.</param>
        /// <param name="displayName">The display name of the <see cref="DesignerActionPropertyItem"/>.</param>
        /// <param name="category">The category name of the <see cref="DesignerActionPropertyItem"/>.</param>
        public DesignerActionPropertyItem(string memberName, string displayName, string category)
            : this(memberName, displayName, category, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionPropertyItem"/> class, using the specified
        /// member name, display name, category name, and description.
        /// </summary>
        /// <param name="memberName">The name of the member to link to.</param>
        /// <param name="displayName">The display name of the <see cref="DesignerActionPropertyItem"/>.</param>
        /// <param name="category">The category name of the <see cref="DesignerActionPropertyItem"/>.</param>
        /// <param name="description">The description of the <see cref="DesignerActionPropertyItem"/>.</param>
        public DesignerActionPropertyItem(string memberName, string displayName, string category, string description)
            : base(displayName, category, description)
        {
            // The base constructor has already rejected a null displayName by this point.
            if (memberName == null)
            {
                throw new ArgumentNullException("memberName");
            }
            this.memberName = memberName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignerActionPropertyItem"/> class, using the specified
        /// member descriptor, and related component.
        /// </summary>
        /// <param name="propertyDescriptor">The descriptor for the property the item is linked to.</param>
        /// <param name="relatedComponent">The <see cref="IComponent"/> that defines the property.</param>
        public DesignerActionPropertyItem(PropertyDescriptor propertyDescriptor, IComponent relatedComponent)
            : base(propertyDescriptor.DisplayName, propertyDescriptor.Category, propertyDescriptor.Description)
        {
            // The descriptor is dereferenced in the base call, so it must be non-null. Storing it
            // means no lookup by name is needed later.
            this.memberName = propertyDescriptor.Name;
            // May be null. GetValue and SetValue then do nothing.
            this.relatedComponent = relatedComponent;
            this.propertyDescriptor = propertyDescriptor;
        }

        /// <summary>
        /// Gets the name of the member that this item is associated with.
        /// </summary>
        public string MemberName => memberName;

        /// <summary>
        /// Gets or sets the <see cref="IComponent"/> that defines the property that this item is associated with.
        /// </summary>
        public IComponent RelatedComponent
        {
            get
            {
                return this.relatedComponent;
            }
            set
            {
                // Does not reset a descriptor that was already resolved. The descriptor found for
                // the earlier component stays in use.
                this.relatedComponent = value;
            }
        }

        /// <summary>
        /// Gets a <see cref="PropertyDescriptor"/> for the property that this item is associated with.
        /// </summary>
        internal PropertyDescriptor PropertyDescriptor
        {
            get
            {
                // Resolved by name on the first read that has a related component, then cached. An
                // unknown name gives null and is looked up again on each read.
                if (this.propertyDescriptor == null)
                {
                    if (this.RelatedComponent != null)
                    {
                        // The instance overload of GetProperties includes properties added by type
                        // description providers and designer filtering.
                        this.propertyDescriptor = TypeDescriptor.GetProperties(this.RelatedComponent)[this.MemberName];
                    }
                }
                return this.propertyDescriptor;
            }
        }

        /// <summary>
        /// Gets the value of the property represented by the <see cref="DesignerActionPropertyItem"/>.
        /// </summary>
        /// <returns>The property value, or <c>null</c> if property value could not be obtained.</returns>
        public object GetValue()
        {
            // Null covers both "no component" and "unknown member", so it cannot be told apart
            // from a real null value.
            if (this.RelatedComponent == null)
            {
                return null;
            }
            if (this.PropertyDescriptor == null)
            {
                return null;
            }
            return this.PropertyDescriptor.GetValue(this.RelatedComponent);
        }

        /// <summary>
        /// Sets the value of the property represented by the <see cref="DesignerActionPropertyItem"/>.
        /// </summary>
        /// <param name="value">The value to set the property to.</param>
        public void SetValue(object value)
        {
            // A missing component or property is ignored without an exception.
            if (this.RelatedComponent == null)
            {
                return;
            }
            if (this.PropertyDescriptor == null)
            {
                return;
            }
            this.PropertyDescriptor.SetValue(this.RelatedComponent, value);
        }
    }
}
