using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Stores information about an action item associated with a property that appears on a smart tag panel.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class PropertyActionItem : GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem
    {
        /// <summary>
        /// The item is built either from a member name, with the component and descriptor filled in
        /// later, or from a descriptor and a component, which fixes both at once.
        /// </summary>
        private string memberName;
        private IComponent relatedComponent;
        private PropertyDescriptor propertyDescriptor;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyActionItem"/> class.
        /// </summary>
        /// <param name="memberName">The name of a member (property) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        public PropertyActionItem(string memberName, string displayName) : this(memberName, displayName, null, null)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="PropertyActionItem"/> class.
        /// </summary>
        /// <param name="memberName">The name of a member (property) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        /// <param name="category">The category that the item will appear within in the property grid when the property item is displayed in the smart tag panel.</param>
        public PropertyActionItem(string memberName, string displayName, string category) : this(memberName, displayName, category, null)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="PropertyActionItem"/> class.
        /// </summary>
        /// <param name="memberName">The name of a member (property) of the component.</param>
        /// <param name="displayName">The text that appears in the actions list when the item is displayed in the smart tag panel.</param>
        /// <param name="category">The category that the item will appear within in the property grid when the property item is displayed in the smart tag panel.</param>
        /// <param name="description">The type level description of the property item, especially when used in the Properties window category panel and item help command display.</param>
        public PropertyActionItem(string memberName, string displayName, string category, string description) : base(displayName, category, description)
        {
            if (memberName == null)
            {
                throw new ArgumentNullException("memberName");
            }

            this.memberName = memberName;
        }

        /// <summary>Initializes a new instance of the <see cref="PropertyActionItem"/> class.
        /// </summary>
        /// <param name="declaredPropertyDescriptor">The property that this panel property item relates to.</param>
        /// <param name="component">The component that is associated this smart tag panel item and the property given in the property descriptor parameter.</param>
        public PropertyActionItem(PropertyDescriptor declaredPropertyDescriptor, IComponent component) : base(declaredPropertyDescriptor.DisplayName, declaredPropertyDescriptor.Category, declaredPropertyDescriptor.Description)
        {
            // The name, display text, category and description all come from the descriptor.
            this.memberName = declaredPropertyDescriptor.Name;
            this.relatedComponent = component;
            this.propertyDescriptor = declaredPropertyDescriptor;
        }

        /// <summary>
        /// Gets the name of the member (property) item to associate with the property item.
        /// </summary>
        /// <value>The name of the member (property) related to the smart tag property item.</value>
        public string MemberName
        {
            get
            {
                return this.memberName;
            }
        }

        /// <summary>
        /// Gets or sets the component that is associated with the relevant item.
        /// </summary>
        /// <value>The component that is associated with the relevant item.</value>
        public IComponent RelatedComponent
        {
            get
            {
                return this.relatedComponent;
            }

            set
            {
                // Changing the component after the descriptor has been resolved does not
                // re-resolve it; the cached descriptor is kept.
                this.relatedComponent = value;
            }
        }

        internal PropertyDescriptor PropertyDescriptor
        {
            get
            {
                // Resolved once by MemberName from the component's TypeDescriptor properties and
                // then cached. An unknown name or a missing component gives null, and a null
                // result is looked up again on the next read.
                if (this.propertyDescriptor == null)
                {
                    if (this.RelatedComponent != null)
                    {
                        this.propertyDescriptor = TypeDescriptor.GetProperties(this.RelatedComponent)[this.MemberName];
                    }
                }

                return this.propertyDescriptor;
            }
        }

        /// <summary>
        /// Gets the value of the property that this <see cref="PropertyActionItem"/> is associated with.
        /// </summary>
        /// <returns>An <see cref="T:System.Object"></see> consisting of a value retrieved from a property that belongs to the object specified by the <see cref="P:RelatedComponent"></see> property.</returns>
        public object GetValue()
        {
            // With no component or no matching property, the result is null, which cannot be told
            // apart from a property that holds null.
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
        /// Sets the specified value to the property that this <see cref="PropertyActionItem"/> is associated with.
        /// </summary>
        /// <param name="value">An <see cref="T:System.Object"></see> consisting of a value corresponding to a property that belongs to the object specified by the <see cref="P:RelatedComponent"></see> property.</param>
        public void SetValue(object value)
        {
            // A missing component or property makes the call a silent no-op rather than an error.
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
