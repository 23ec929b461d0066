/*
 * Wraps a property descriptor so that reads and writes go to the owner that the notify target
 * reports, inside a designer transaction. SetValue and ResetValue both pass through ChangeValue.
 * ChangeValue raises component-changing, applies the edit, raises value-changed, and raises
 * component-changed only when the old and new values differ. GetValue also gives an unsited
 * component value its own site tied to the notify target.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class ObservableShadowProperty : ShadowProperty
	{
		/// <summary>
		/// When set, this replaces the inner descriptor's name for Name and for the sites that
		/// GetValue creates.
		/// </summary>
		private string _overridenName;
		public ObservableShadowProperty(IComponent component, PropertyDescriptor innerDescriptor, string name, string displayName)
			: base(innerDescriptor, name, displayName, innerDescriptor.Attributes.Cast<Attribute>().ToArray(), false)
		{
			if (component == null)
				throw new ArgumentNullException(nameof(component));
			NotifyTarget = component;
		}

		public void OverrideName(string name)
		{
			_overridenName = name;
		}

		public override string Name
		{
			get { return _overridenName ?? base.Name; }
		}

		public System.ComponentModel.IComponent NotifyTarget { get; set; }

		public override bool Equals(object obj)
		{
			return obj is ShadowProperty && base.Equals(obj);
		}

		/// <summary>
		/// When the notify target is an ICustomTypeDescriptor, the component passed in is swapped
		/// for the owner it reports for this descriptor; otherwise it is returned unchanged.
		/// </summary>
		private object ResolveOwner(object component)
		{
			if (NotifyTarget is ICustomTypeDescriptor customTypeDescriptor)
				component = customTypeDescriptor.GetPropertyOwner(this);

			return component;
		}

		public override object GetValue(object component)
		{
			component = ResolveOwner(component);
			
			var result = base.GetValue(component);
			// init property site
			if (result is IComponentInternal sitable && sitable.Site == null)
				sitable.Site = new ItemSite(NotifyTarget, sitable as IComponent, Name);

			return result;
		}

		public override void ResetValue(object component)
		{
			component = ResolveOwner(component);

			// The lambda's result is re-read after the reset, so ChangeValue compares the real
			// post-reset value with the old one.
			ChangeValue(component, oldValue =>
			{
				base.ResetValue(component);
				return GetValue(component);
			});
		}

		public override void SetValue(object component, object value)
		{
			component = ResolveOwner(component);

			ChangeValue(component, oldValue =>
			{
				//skip changes if not necessary
				if(ExpressionEquals(oldValue,value))
				{
					return value;
				}
				base.SetValue(component, value);
				return value;
			});
		}

		/// <summary>
		/// Returns true only when the values are equal and, if both are ExpressionInfo, both are
		/// expressions. For example, two equal ExpressionInfo values where one or neither is an
		/// expression give false, so the write goes ahead.
		/// </summary>
		private bool ExpressionEquals(object a, object b)
		{
			bool expressionWasChange = true;
			if (a is ExpressionInfo expressionInfo1)
			{
				if (b is ExpressionInfo expressionInfo2)
				{
					expressionWasChange = expressionInfo1.IsExpression && expressionInfo2.IsExpression;
				}
			}

			return object.Equals(a,b) && expressionWasChange;
		}

		private void ChangeValue(object component, Func<object, object> setter)
		{
			// Both notifications and the edit run in one transaction, so they can be undone as a
			// unit.
			DesignerTransactionRunner.Invoke(NotifyTarget.Site, new Action(() =>
			{
				var site = NotifyTarget.Site;
				IComponentChangeService changeService = null;
				if (site != null)
				{
					// The change service is used here only when IsObservable returns false for the
					// component.
					if (!IsObservable(component))
						changeService = site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				}

				if (changeService != null)
				{
					try
					{
						changeService.OnComponentChanging(NotifyTarget, Descriptor);
					}
					catch (CheckoutException ex)
					{
						// A canceled checkout drops the edit silently; any other checkout failure
						// propagates.
						if (ex != CheckoutException.Canceled) throw;
						return;
					}
				}

				object newValue = null;
				object oldValue = null;

				try
				{
					oldValue = GetValue(component);
					newValue = setter(oldValue);

					OnValueChanged(component, EventArgs.Empty);
				}
				catch (Exception ex)
				{
					if (site?.GetService(typeof(IErrorMessageProvider)) is IErrorMessageProvider errorMessageProvider)
					{
						// The original exception is kept as the inner exception, with the
						// provider's message on top.
						throw new Exception(errorMessageProvider.GetErrorMessage(ex), ex);
					}
					throw;
				}
				finally
				{
					// This runs in finally, so a failed setter still reports changed if oldValue
					// was read and differs from the null newValue.
					if (changeService != null && !Equals(oldValue, newValue))
					{
						changeService.OnComponentChanged(NotifyTarget, this, oldValue, newValue);
					}
				}
			}));

		}

		/// <summary>
		/// Observable means either a sited IComponentInternal of the descriptor's component type,
		/// or any sited IComponent whose site supplies a change service.
		/// </summary>
		private bool IsObservable(object component)
		{
			// based on .NET Framework implemetation System.ComponentModel.PropertyDescriptor.OnValueChanged
			if (component is IComponentInternal sitable)
				return sitable.Site != null && Descriptor.ComponentType.IsInstanceOfType(component);

			if (!(component is IComponent comp))
				return false;

			var site = comp.Site;
			if (site == null)
				return false;

			return site.GetService(typeof(IComponentChangeService)) != null;
		}
	}
}
