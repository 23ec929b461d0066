/*
 * Wraps an object held in a property of an owner and exposes the wrapped object's simple-typed
 * public properties as shadow properties, so edits can be collected and written back. Outside an
 * update batch, a shadow property commits each new value at once through its descriptor and then
 * republishes the whole composite to its owner. Inside a batch, values wait until the outermost
 * EndUpdate, which writes them directly and republishes once. Republishing goes up the chain in
 * one of three ways. A composite parent receives this object through SetValue. A report item owner
 * gets the wrapped object back plus a component-change notification. Any other owner gets this
 * object through its descriptor.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class CompositeProperty : ICompositeProperty
	{
		/// <summary>
		/// Leaves the wrapped object, name and owner unset so a derived class can call Initialize
		/// later. Until then no shadow properties exist.
		/// </summary>
		protected CompositeProperty()
		{
			shadowProperties = new ShadowPropertyCollection();
			transactionLevel = 0;
		}

		protected CompositeProperty(object wrappedObject, string name, object owner) : this()
		{
			if (wrappedObject == null)
				throw new ArgumentNullException(nameof(wrappedObject));
			if (name == null)
				throw new ArgumentNullException(nameof(name));
			if (owner == null)
				throw new ArgumentNullException(nameof(owner));
			Initialize(wrappedObject, name, owner);
		}

		protected void Initialize(object wrappedObject, string propertyName, object propertyOwner)
		{
			// Initialization happens once. A second call, or a call after the three-argument
			// constructor, returns without changing anything.
			if (this.wrappedObject != null || owner != null)
				return;

			this.wrappedObject = wrappedObject;
			this.name = propertyName;
			this.owner = propertyOwner;

			if (!(propertyOwner is ICompositeProperty))
			{
				PropertyDescriptorCollection propertyDescriptorCollection = TypeDescriptor.GetProperties(propertyOwner.GetType());
				if (propertyDescriptorCollection != null && propertyDescriptorCollection.Count != 0)
					propertyDescriptor = propertyDescriptorCollection[propertyName];
			}

			// The owner's Site is dereferenced here, so a component owner has to be sited before
			// the composite is built.
			if (propertyOwner is IComponent)
				componentChangeService = ((IComponent)propertyOwner).Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;

			ReflectChildrenProperties();
		}

		protected void AddReflectedShadowProperty(string propertyName)
		{
			AddReflectedShadowProperty(propertyName, propertyName);
		}

		/// <summary>
		/// Exposes a property declared on this composite's own class, public or not, as a shadow
		/// property whose writes go to this object. An unknown name is ignored, and an entry
		/// already under the same shadow name is replaced.
		/// </summary>
		protected void AddReflectedShadowProperty(string propertyName, string shadowPropertyName)
		{
			PropertyInfo propertyInfo = GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (propertyInfo != null)
				shadowProperties[shadowPropertyName] = new ReflectedShadowProperty(this, propertyInfo, this, shadowPropertyName);
		}

		#region ICompositeProperty

		string ICompositeProperty.Name
		{
			get { return name; }
		}

		object ICompositeProperty.Owner
		{
			get { return owner; }
		}

		#endregion

		public object WrappedInstance
		{
			get { return wrappedObject; }
		}

		private bool AutoCommitChanges
		{
			get { return (transactionLevel == 0); }
		}

		void ICompositeProperty.BeginUpdate()
		{
			transactionLevel++;
		}

		void ICompositeProperty.EndUpdate()
		{
			transactionLevel--;
			if (transactionLevel < 0)
				transactionLevel = 0;

			if (transactionLevel == 0)
			{
				bool updateProperty = false;

				// Commit(false) writes each pending value straight through PropertyInfo and skips
				// the per-value republishing that Commit(true) does. The owner is therefore
				// updated once for the whole batch, and only if at least one value was pending.
				foreach (PropertyDescriptor propertyDescriptor in shadowProperties.PropertyDescriptors)
				{
					ReflectedShadowProperty prop = (ReflectedShadowProperty)propertyDescriptor;
					if (prop.Commit(false))
						updateProperty = true;
				}

				if (updateProperty)
					UpdateProperty();
			}
		}

		object ICompositeProperty.GetValue(string propertyName)
		{
			PropertyDescriptor propertyDescriptor = shadowProperties[propertyName];
			if (propertyDescriptor == null)
				throw new ArgumentException(propertyName);
			return propertyDescriptor.GetValue(this);
		}

		void ICompositeProperty.SetValue(string propertyName, object value)
		{
			SetValue(propertyName, value, false);
		}

		internal ShadowPropertyCollection ShadowProperties
		{
			get { return shadowProperties; }
		}

		private void ReflectChildrenProperties()
		{
			PropertyInfo[] props = wrappedObject.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
			foreach (PropertyInfo prop in props)
			{
				if (IsBasicProperty(prop.PropertyType))
					shadowProperties[prop.Name] = new ReflectedShadowProperty(this, prop, wrappedObject);
			}
		}

		/// <summary>
		/// With forceUpdate true, the shadow property stores and commits the value even when it is
		/// the reference it already holds. Parents receive this when a child republishes itself.
		/// </summary>
		public void SetValue(string propertyName, object value, bool forceUpdate)
		{
			ReflectedShadowProperty property = shadowProperties[propertyName] as ReflectedShadowProperty;
			if (property == null)
				throw new ArgumentException(propertyName);
			property.SetValue(this, value, forceUpdate);
		}

		public object GetValue(string propertyName)
		{
			ReflectedShadowProperty property = shadowProperties[propertyName] as ReflectedShadowProperty;
			if (property == null)
				throw new ArgumentException(propertyName);
			return property.GetValue(this);
		}

		private void UpdateProperty()
		{
			// A report item owner gets the wrapped object itself written back. The change service
			// is told only when the descriptor's component type is not a strict subclass of
			// ReportItem. The service exists only if Initialize found the owner to be a component.
			if (owner is PageReportModel.ReportItem || owner is IInteractiveReportItem)
			{
				if (propertyDescriptor != null)
					propertyDescriptor.SetValue(owner, wrappedObject);

				if (propertyDescriptor != null && !propertyDescriptor.ComponentType.IsSubclassOf(typeof(GrapeCity.ActiveReports.PageReportModel.ReportItem)))
				{
					if (componentChangeService != null)
						componentChangeService.OnComponentChanged(owner, propertyDescriptor, wrappedObject, wrappedObject);
				}
			}
			else if(owner is ICompositeProperty)
			{
				ICompositeProperty compositeProperty = owner as ICompositeProperty;
				if (compositeProperty is CompositeProperty)
				{
					((CompositeProperty)compositeProperty).SetValue(name, this, true);
				}
				else
				{
					compositeProperty.SetValue(name, this);
				}
			}
			else
			{
				propertyDescriptor.SetValue(owner, this);
			}
		}

		private bool IsBasicProperty(Type propertyType)
		{
			// Only primitives, enums, strings, Length and ExpressionInfo are shadowed. Properties
			// of any other type on the wrapped object get no shadow entry.
			if (propertyType.IsPrimitive || propertyType.IsEnum || propertyType == typeof(string) || propertyType == typeof(GrapeCity.ActiveReports.PageReportModel.Length) || propertyType == typeof(ExpressionInfo))
				return true;

			return false;
		}
		/// <summary>
		/// Notify the design time that the report item it is part of has changed.
		/// </summary>
		protected void NotifyReportItemOfComponentChange()
		{
			ICompositeProperty cp = (ICompositeProperty)this;
			PropertyDescriptor propertyDescriptor = null;
			GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem = null;
			// Climbs the owner chain until an owner is a ReportItem, then uses the name of the
			// composite directly below it to find that item's descriptor. With no report item, no
			// site or no change service, it returns without notifying.
			while (cp != null)
			{
				if ((reportItem = (cp.Owner as GrapeCity.ActiveReports.PageReportModel.ReportItem)) != null)
                {
					propertyDescriptor = TypeDescriptor.GetProperties(reportItem)[cp.Name];
					break;
				}
				cp = cp.Owner as ICompositeProperty;
			}
			if (reportItem == null)
				return;
			if (reportItem.Site == null)
				return;
			System.ComponentModel.Design.IComponentChangeService componentChangeService = reportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (componentChangeService == null)
				return;
			componentChangeService.OnComponentChanged(reportItem, propertyDescriptor, null, null);
		}

		protected sealed class ReflectedShadowProperty : ShadowProperty
		{
			public ReflectedShadowProperty(CompositeProperty ownerProperty, PropertyInfo propertyInfo, object ownerInstance)
				: this(ownerProperty, propertyInfo, ownerInstance, propertyInfo.Name)
			{
			}

			public ReflectedShadowProperty(CompositeProperty ownerProperty, PropertyInfo propertyInfo, object ownerInstance, string displayNameOverride)
				: base(TypeDescriptor.CreateProperty(propertyInfo.ReflectedType, propertyInfo.Name, propertyInfo.PropertyType), displayNameOverride, false)
			{
				if (ownerProperty == null)
					throw new ArgumentNullException(nameof(ownerProperty));
				if (ownerInstance == null)
					throw new ArgumentNullException(nameof(ownerInstance));

				compositeProperty = ownerProperty;
				owner = ownerInstance;
				this.propertyInfo = propertyInfo;

				pendingCommit = false;
			}

			public override object GetValue(object component)
			{
				// While a value is pending, the stored value is returned so readers see the
				// uncommitted edit. Otherwise the value is read from the target instance, not from
				// the component argument.
				if (pendingCommit)
					return currentValue;
				return base.GetValue(owner);
			}

			public override void SetValue(object component, object value)
			{
				SetValue(component, value, false);
			}

			public void SetValue(object component, object value, bool forceUpdate)
			{
				if (forceUpdate == false)
				{
					// == on object compares references, so only the same reference, or two nulls,
					// returns early. Equal boxed values that are separate objects still go on to
					// commit.
					if (currentValue == value)
						return;
				}
				currentValue = value;
				pendingCommit = true;

				if (compositeProperty.AutoCommitChanges)
					Commit(true);
			}
			public override void ResetValue(object component)
			{
				// Resetting discards any pending value and resyncs the stored value with the
				// target's reset value.
				base.ResetValue(owner);
				currentValue = base.GetValue(owner);
				pendingCommit = false;
			}

			/// <summary>
			/// Returns whether anything was pending. With usePropertyDescriptorTransaction, the
			/// value goes through the base descriptor, and the composite republishes itself unless
			/// the target is a report item. Without it, the value is set by reflection and the
			/// caller must republish.
			/// </summary>
			public bool Commit(bool usePropertyDescriptorTransaction)
			{
				if (!pendingCommit)
					return false;

				if (usePropertyDescriptorTransaction)
				{
					base.SetValue(owner, currentValue);
					if(!(owner is GrapeCity.ActiveReports.PageReportModel.ReportItem))
						compositeProperty.UpdateProperty();
				}
				else
				{
					propertyInfo.SetValue(owner, currentValue, null);
				}

				pendingCommit = false;
				return true;
			}

			private object currentValue;
			private bool pendingCommit;
			private readonly CompositeProperty compositeProperty;
			private readonly object owner;
			private PropertyInfo propertyInfo;
		}

		private string name;
		private object wrappedObject;
		private object owner;

		private ShadowPropertyCollection shadowProperties;
		private int transactionLevel;

		private PropertyDescriptor propertyDescriptor;
		private IComponentChangeService componentChangeService;

	}
   
}
