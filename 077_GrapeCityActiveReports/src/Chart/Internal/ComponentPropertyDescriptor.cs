using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;

using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart.Internal {
    /// <summary>
    /// Wraps a property descriptor so that edits on a nested chart object are reported to the
    /// designer as changes of the outer component.
    /// </summary>
    internal sealed class ComponentPropertyDescriptor : PropertyDescriptor
    {
        PropertyDescriptor basePd = null;
        object component;

        public ComponentPropertyDescriptor(PropertyDescriptor parent, object component) :
            base(parent) 
        {
            this.basePd = parent;
            this.component = component;
        }

        /// <summary>
        /// When overridden in a derived class, returns whether resetting an object changes its value.
        /// </summary>
        /// <returns>
        /// true if resetting the component changes its value; otherwise, false.
        /// </returns>
        /// <param name="component">The component to test for reset capability. </param>
        public override bool CanResetValue(object component)
        {
            return basePd.CanResetValue(component);
        }
        
        /// <summary>
        /// When overridden in a derived class, gets the current value of the property on a component.
        /// </summary>
        /// <returns>
        /// The value of a property for a given component.
        /// </returns>
        /// <param name="component">The component with the property for which to retrieve the value. </param>
        public override object GetValue(object component)
        {
            return basePd.GetValue(component);
        }

        /// <summary>
        /// When overridden in a derived class, resets the value for this property of the component.
        /// </summary>
        /// <param name="component">The component with the property value that is to be reset to the default value. </param>
        public override void ResetValue(object component)
        {
            basePd.ResetValue(component);
        }

        /// <summary>
        /// When overridden in a derived class, sets the value of the component to a different value.
        /// </summary>
        /// <param name="component">The component with the property value that is to be set. </param>
        /// <param name="value">The new value. </param>
        public override void SetValue(object component, object value)
        {
            // The site and change service come from the stored outer component, not from the
            // object being edited.
            ISite site = MemberDescriptor.GetSite(this.component);
            IComponentChangeService changeService = null;
            if (site != null)
                changeService = (IComponentChangeService)
                                site.GetService(typeof(IComponentChangeService));
            
            // Read before the change so that OnComponentChanged receives the previous value.
            object oldValue = basePd.GetValue(component);
            // Notify any listeners that are about to change this component.
            if (changeService != null)
            {
                try
                {
                    changeService.OnComponentChanging(this.component, this);
                }
                catch (CheckoutException checkoutException)
                {
                    // A cancelled checkout abandons the edit silently and the value stays
                    // untouched; other checkout errors propagate.
                    if (checkoutException == CheckoutException.Canceled)
                        return;
                    throw checkoutException;
                }
            }
            try
            {
                basePd.SetValue(component, value);
                OnValueChanged(component, EventArgs.Empty);
            }
            finally
            {
                // Notify any listeners that we've changed this component.
                if (changeService != null)
                {
                    // Runs in finally, so the designer is told of the change even if setting the
                    // value throws.
                    changeService.OnComponentChanged(this.component, this, oldValue, value);
                }
            }
            
        }

        /// <summary>
        /// When overridden in a derived class, determines a value indicating whether the value of this property needs to be persisted.
        /// </summary>
        /// <returns>
        /// true if the property should be persisted; otherwise, false.
        /// </returns>
        /// <param name="component">The component with the property to be examined for persistence. </param>
        public override bool ShouldSerializeValue(object component)
        {
            // The base answer is used only when the component's exact type is ComponentType; for
            // any other type the value is always persisted.
            if ((this.basePd.ComponentType==component.GetType()) && !this.basePd.ShouldSerializeValue(component))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// When overridden in a derived class, gets the type of the component this property is bound to.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Type"></see> that represents the type of component this property is bound to. When the <see cref="M:System.ComponentModel.PropertyDescriptor.GetValue(System.Object)"></see> or <see cref="M:System.ComponentModel.PropertyDescriptor.SetValue(System.Object,System.Object)"></see> methods are invoked, the object specified might be an instance of this type.
        /// </returns>
        public override Type ComponentType
        {
            get { return basePd.ComponentType; }
        }

        /// <summary>
        ///     When overridden in a derived class, gets a value indicating whether this property is read-only.
        /// </summary>
        /// <returns>
        ///     true, if the property is read-only; otherwise, false.
        /// </returns>
        public override bool IsReadOnly
        {
            get { return basePd.IsReadOnly; }
        }

        /// <summary>
        ///     Gets the type of the underlying property.
        /// </summary>
        /// <returns>
        ///     The type of the wrapped property.
        /// </returns>
        public override Type PropertyType
        {
            get { return basePd.PropertyType; }
        }
    }
}
