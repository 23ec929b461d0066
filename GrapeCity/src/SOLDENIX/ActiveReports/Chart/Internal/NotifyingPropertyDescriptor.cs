/*
 * Wraps a PropertyDescriptor and forwards reads, resets and metadata to it. Setting a value also
 * raises IComponentChangeService events on a separate owner object, so designers see edits to
 * nested objects as changes to that owner.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal sealed class NotifyingPropertyDescriptor : PropertyDescriptor
    {
        private PropertyDescriptor innerDescriptor;

        /// <summary>
        /// Object whose site supplies IComponentChangeService and which the change events name; it
        /// can differ from the component being edited.
        /// </summary>
        private object owner;

        public NotifyingPropertyDescriptor(PropertyDescriptor descriptor, object designOwner)
            : base(descriptor)
        {
            innerDescriptor = descriptor;
            owner = designOwner;
        }

        public override bool CanResetValue(object component)
        {
            return innerDescriptor.CanResetValue(component);
        }

        public override object GetValue(object component)
        {
            return innerDescriptor.GetValue(component);
        }

        public override void ResetValue(object component)
        {
            innerDescriptor.ResetValue(component);
        }

        /// <summary>
        /// With no site or no change service, the value is simply set. The old value is read before
        /// the changing event. A canceled checkout abandons the set silently, while other
        /// CheckoutExceptions propagate. OnComponentChanged runs in finally, so it fires with the
        /// requested value even if the inner SetValue throws.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            ISite site = MemberDescriptor.GetSite(owner);
            IComponentChangeService changeService = null;
            if (site != null)
            {
                changeService = (IComponentChangeService)site.GetService(typeof(IComponentChangeService));
            }

            object oldValue = innerDescriptor.GetValue(component);
            if (changeService != null)
            {
                try
                {
                    changeService.OnComponentChanging(owner, this);
                }
                catch (CheckoutException checkoutException)
                {
                    if (checkoutException != CheckoutException.Canceled)
                    {
                        throw checkoutException;
                    }

                    return;
                }
            }

            try
            {
                innerDescriptor.SetValue(component, value);
                OnValueChanged(component, EventArgs.Empty);
            }
            finally
            {
                if (changeService != null)
                {
                    changeService.OnComponentChanged(owner, this, oldValue, value);
                }
            }
        }

        /// <summary>
        /// When the component's exact runtime type differs from the wrapped descriptor's
        /// ComponentType, as with a subclass, the value is always serialized.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            bool result;
            if (innerDescriptor.ComponentType == component.GetType())
            {
                result = innerDescriptor.ShouldSerializeValue(component);
            }
            else
            {
                result = true;
            }

            return result;
        }

        public override Type ComponentType
        {
            get
            {
                return innerDescriptor.ComponentType;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return innerDescriptor.IsReadOnly;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return innerDescriptor.PropertyType;
            }
        }
    }
}
