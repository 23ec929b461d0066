/*
 * Wraps another property descriptor so that its writes and resets are announced to the designer
 * through the component change service. Each read or write first swaps the given object for the
 * owner reported by NotifyTarget's ICustomTypeDescriptor, if NotifyTarget has one. Values read
 * that are unsited internal components are given an ItemSite that names this property. SetValue
 * and ResetValue both pass a setter to ChangeValue. ChangeValue raises OnComponentChanging on
 * NotifyTarget, runs the setter, fires ValueChanged, and raises OnComponentChanged only when the
 * old and new values differ. The notifications are skipped when the owner is itself observable.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using System.Diagnostics;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class ObservableShadowProperty : GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty
    {
        /// <summary>
        /// Set by OverrideName; while null, Name falls back to the base name.
        /// </summary>
        private string? _overridenName = null;
        public ObservableShadowProperty(IComponent component, PropertyDescriptor descriptor, string name, string displayName)
            : base(descriptor, name, displayName, descriptor.Attributes.Cast<Attribute>().ToArray(), isReadOnly: false)
        {
            // The component becomes NotifyTarget, which ChangeValue dereferences on every write.
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }

            NotifyTarget = component;
        }

        public void OverrideName(string name)
        {
            _overridenName = name;
        }

        public override string Name => _overridenName ?? base.Name;

        public IComponent? NotifyTarget { get; set; }

        /// <summary>
        /// Any ShadowProperty counts as a candidate, with the final decision left to base equality.
        /// </summary>
        public override bool Equals(object? obj)
            => obj is GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty && base.Equals(obj);

        /// <summary>
        /// Because every instance hashes to 0, hashed lookups compare against each stored entry
        /// with Equals.
        /// </summary>
        public override int GetHashCode() => 0; // Intentionally bad hash code implementation to be able to store object in same HashSet with ObservableOverriddenProperty

        /// <summary>
        /// When NotifyTarget is a custom type descriptor, the passed object is ignored and replaced
        /// by whatever GetPropertyOwner returns for this descriptor.
        /// </summary>
        private object ResolveOwner(object component)
        {
            if (NotifyTarget is System.ComponentModel.ICustomTypeDescriptor ctd)
            {
                component = ctd.GetPropertyOwner(this);
            }

            return component;
        }

        public override object? GetValue(object component)
        {
            component = ResolveOwner(component);
            var value = base.GetValue(component);

            // Only unsited values get a site, so repeated reads keep the first ItemSite.
            if (value is IComponentInternal ci && ci.Site == null)
            {
                ci.Site = new ItemSite(NotifyTarget, ci as IComponent, Name);
            }

            return value;
        }

        public override void ResetValue(object component)
        {
            component = ResolveOwner(component);
            // The setter returns the value read back after the reset, so ChangeValue can compare
            // it with the value read before the reset.
            ChangeValue(component, oldValue =>
            {
                BaseResetValue(component);
                return GetValue(component);
            });
        }

        public override void SetValue(object component, object? value)
        {
            component = ResolveOwner(component);
            ChangeValue(component, oldValue =>
            {
                // An equal value skips the write. Because old and new then match, ChangeValue
                // sends no OnComponentChanged, though ValueChanged still fires.
                if (ExpressionEquals(oldValue, value))
                {
                    return value;
                }

                BaseSetValue(component, value);
                return value;
            });
        }

        /// <summary>
        /// Two ExpressionInfo values with the same text, where only one is an expression, give
        /// isExpressions false and so count as different. Any other pair of values is compared by
        /// ValueEquals alone.
        /// </summary>
        private bool ExpressionEquals(object expressionA, object expressionB)
        {
            bool isExpressions = true;
            if (expressionA is ExpressionInfo infoA && expressionB is ExpressionInfo infoB)
            {
                isExpressions = infoA.IsExpression && infoB.IsExpression;
            }

            return ValueEquals(expressionA, expressionB) && isExpressions;
        }

        /// <summary>
        /// ExpressionInfo pairs match by ordinal comparison of their ToString text. Any other pair
        /// uses object.Equals, so two nulls are equal.
        /// </summary>
        private static bool ValueEquals(object? valueA, object? valueB)
        {
            if (valueA is ExpressionInfo infoA
                && valueB is ExpressionInfo infoB)
            {
                return infoA.ToString().Equals(infoB.ToString(), StringComparison.Ordinal);
            }

            return Equals(valueA, valueB);
        }

        /// <summary>
        /// Lets the ChangeValue lambda reach the base reset, and DebuggerHidden keeps the debugger
        /// from stepping into this wrapper.
        /// </summary>
        [DebuggerHidden]
        private void BaseResetValue(object component)
        {
            base.ResetValue(component);
        }

        [DebuggerHidden]
        private void BaseSetValue(object component, object? value)
        {
            base.SetValue(component, value);
        }

        private void ChangeValue(object component, Func<object?, object?> setter)
        {
            Win.Internal.SiteInvoker.Invoke(NotifyTarget.Site, () =>
            {
                var siteToNotify = NotifyTarget.Site;
                IComponentChangeService? changeService = null;
                if (siteToNotify != null)
                {
                    // The change service is looked up only when the owner cannot report its own
                    // changes.
                    if (!IsObservable(component))
                    {
                        changeService = siteToNotify.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                    }
                }

                if (changeService != null)
                {
                    try
                    {
                        changeService.OnComponentChanging(NotifyTarget, Descriptor);
                    }
                    catch (CheckoutException eatMe)
                    {
                        // A canceled checkout abandons the edit without writing a value. Any other
                        // checkout failure propagates.
                        if (eatMe != CheckoutException.Canceled)
                        {
                            throw;
                        }

                        return;
                    }
                }

                object? newValue = null;
                object? oldValue = null;

                try
                {
                    oldValue = GetValue(component);
                    newValue = setter(oldValue);
                    OnValueChanged(component, EventArgs.Empty);
                }
                finally
                {
                    // Because this runs in finally, a setter that throws leaves newValue null, and
                    // a changed notification then goes out only if oldValue was non-null.
                    if (changeService != null && !ValueEquals(oldValue, newValue))
                    {
                        changeService.OnComponentChanged(NotifyTarget, this, oldValue, newValue);
                    }
                }
            });
        }

        /// <summary>
        /// An internal component counts as observable when it is sited and is an instance of the
        /// descriptor's component type. Any other IComponent counts when its site offers a change
        /// service, and non-components never count.
        /// </summary>
        private bool IsObservable(object obj)
        {
            if (obj is IComponentInternal)
            {
                return ((IComponentInternal)obj).Site != null && Descriptor.ComponentType.IsInstanceOfType(obj);
            }

            if (!(obj is IComponent))
            {
                return false;
            }

            ISite? site = ((IComponent)obj).Site;
            if (site == null)
            {
                return false;
            }

            return site.GetService(typeof(IComponentChangeService)) != null;
        }
    }
}
