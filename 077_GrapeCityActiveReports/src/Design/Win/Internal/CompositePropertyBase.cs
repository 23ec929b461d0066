/*
 * Exposes the simple-typed properties of a nested model object as shadow property descriptors, so
 * the designer can edit them through a wrapper, and pushes each change back to the object that
 * owns it. ReflectedShadowProperty buffers a value and writes it at once when no update is open,
 * or on the EndUpdate call that closes the outermost BeginUpdate. After a write, UpdateProperty
 * either hands the wrapped object to an owning report item and raises a component-change
 * notification, or passes the wrapper up to a parent wrapper, which repeats the process one level
 * higher. CompositeCollectionBase applies the same batching to collections through abstract commit
 * hooks.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using IInteractiveReportItem = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IInteractiveReportItem;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{

	internal abstract class CompositePropertyBase : IWrappedComponent
	{
		/// <summary>
		/// Describes one property of owner and holds a pending value until Commit writes it to
		/// owner.
		/// </summary>
		protected sealed class ReflectedShadowProperty : ShadowProperty
		{
			/// <summary>
			/// Buffered value; meaningful only while pendingCommit is set.
			/// </summary>
			private object currentValue;

			private bool pendingCommit;

			private readonly CompositePropertyBase compositeProperty;

			/// <summary>
			/// The object whose property is read and written. For reflected child properties this
			/// is the wrapped model object; for properties added through AddReflectedShadowProperty
			/// it is the wrapper itself.
			/// </summary>
			private readonly object owner;

			private System.Reflection.PropertyInfo propertyInfo;

			public ReflectedShadowProperty(CompositePropertyBase compositeProperty, System.Reflection.PropertyInfo propertyInfo, object owner)
				: this(compositeProperty, propertyInfo, owner, propertyInfo.Name)
			{
			}

			/// <summary>
			/// The base descriptor is built from the reflected property, so base GetValue, SetValue
			/// and ResetValue act on owner rather than on the component argument.
			/// </summary>
			public ReflectedShadowProperty(CompositePropertyBase compositeProperty, System.Reflection.PropertyInfo propertyInfo, object owner, string name)
				: base(TypeDescriptor.CreateProperty(propertyInfo.ReflectedType, propertyInfo.Name, propertyInfo.PropertyType, null), name, false)
			{
				if (compositeProperty == null)
				{
					throw new ArgumentNullException("ownerProperty");
				}
				if (owner == null)
				{
					throw new ArgumentNullException("ownerInstance");
				}
				this.compositeProperty = compositeProperty;
				this.owner = owner;
				this.propertyInfo = propertyInfo;
				pendingCommit = false;
			}

			public override object GetValue(object component)
			{
				// An uncommitted value takes precedence over the stored one, so readers see edits
				// made inside an open update.
				if (pendingCommit)
				{
					return currentValue;
				}
				return base.GetValue(owner);
			}

			public override void SetValue(object component, object value)
			{
				SetValue(component, value, current: false);
			}

			public void SetValue(object component, object value, bool current)
			{
				// An unforced set is dropped when the new value is the same reference. Boxed value
				// types compare by reference here, so setting 5 twice still records a change.
				// current: true forces the store; parent wrappers need this because a child
				// wrapper passes the same instance each time.
				if (!current && currentValue == value)
				{
					return;
				}
				currentValue = value;
				pendingCommit = true;
				// Outside any update the value is written at once; otherwise it stays pending
				// until EndUpdate.
				if (compositeProperty.AutoCommitChanges)
				{
					Commit(valueSet: true);
				}
			}

			public override void ResetValue(object component)
			{
				// Resets through the descriptor, then reloads the stored value so a later unforced
				// set compares against it, and discards any pending edit.
				base.ResetValue(owner);
				currentValue = base.GetValue(owner);
				pendingCommit = false;
			}

			public bool Commit(bool valueSet)
			{
				// With nothing pending, returns false so EndUpdate can skip propagation.
				if (!pendingCommit)
				{
					return false;
				}
				// Immediate commits go through the descriptor and propagate unless owner is a
				// report item. The EndUpdate path writes by reflection and leaves propagation to a
				// single UpdateProperty call after all properties have committed.
				if (valueSet)
				{
					base.SetValue(owner, currentValue);
					if (!(owner is ReportItem))
					{
						compositeProperty.UpdateProperty();
					}
				}
				else
				{
					propertyInfo.SetValue(owner, currentValue, null);
				}
				pendingCommit = false;
				return true;
			}
		}

		private string name;

		private object wrappedObject;

		private object owner;

		private ShadowPropertyCollection shadowProperties;

		/// <summary>
		/// Nesting depth of BeginUpdate calls; zero means edits commit immediately.
		/// </summary>
		private int transactionLevel;

		/// <summary>
		/// Descriptor of this wrapper's property on a non-wrapper owner; used to store the wrapped
		/// object or the wrapper back on that owner.
		/// </summary>
		private PropertyDescriptor propertyDescriptor;

		private IComponentChangeService componentChangeService;

		string IWrappedComponent.Name => name;

		public object WrappedInstance => wrappedObject;

		object IWrappedComponent.Owner => owner;

		internal ShadowPropertyCollection ShadowProperties => shadowProperties;

		private bool AutoCommitChanges => transactionLevel == 0;

		protected CompositePropertyBase()
		{
			shadowProperties = new ShadowPropertyCollection();
			transactionLevel = 0;
		}

		protected CompositePropertyBase(object wrappedObject, string name, object owner)
			: this()
		{
			if (wrappedObject == null)
			{
				throw new ArgumentNullException("wrappedObject");
			}
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}
			Initialize(wrappedObject, name, owner);
		}

		protected void Initialize(object wrappedObject, string name, object owner)
		{
			// Only the first call takes effect, so a derived class using the parameterless
			// constructor can initialize later without being overwritten.
			if (this.wrappedObject != null || this.owner != null)
			{
				return;
			}
			this.wrappedObject = wrappedObject;
			this.name = name;
			this.owner = owner;
			// Wrapper owners are updated by name through their SetValue, so a descriptor is
			// resolved only for other owners.
			if (!(owner is IWrappedComponent))
			{
				PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(owner.GetType());
				if (properties != null && properties.Count != 0)
				{
					propertyDescriptor = properties[name];
				}
			}
			if (owner is IComponent)
			{
				componentChangeService = (owner as IComponent).Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			}
			// Runs last because it reads wrappedObject, which must already be set.
			ReflectChildrenProperties();
		}

		protected void AddReflectedShadowProperty(string name)
		{
			AddReflectedShadowProperty(name, name);
		}

		protected void AddReflectedShadowProperty(string reverseName, string forwardName)
		{
			// Looks up reverseName on the derived wrapper type itself, including non-public
			// properties, and registers it under forwardName with this wrapper as owner. A missing
			// property is skipped without error, and an existing entry with that name is replaced.
			System.Reflection.PropertyInfo property = GetType().GetProperty(reverseName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			if (property != null)
			{
				ShadowProperties[forwardName] = new ReflectedShadowProperty(this, property, this, forwardName);
			}
		}

		void IWrappedComponent.BeginUpdate()
		{
			transactionLevel++;
		}

		void IWrappedComponent.EndUpdate()
		{
			// Extra EndUpdate calls are clamped at zero instead of going negative.
			transactionLevel--;
			if (transactionLevel < 0)
			{
				transactionLevel = 0;
			}
			// Inner EndUpdate calls only lower the depth; the commit happens when the outermost
			// one closes.
			if (transactionLevel != 0)
			{
				return;
			}
			bool flag = false;
			// Each pending value is written by reflection, and propagation follows once if any
			// property actually changed.
			foreach (ReflectedShadowProperty propertyDescriptor in shadowProperties.PropertyDescriptors)
			{
				if (propertyDescriptor.Commit(valueSet: false))
				{
					flag = true;
				}
			}
			if (flag)
			{
				UpdateProperty();
			}
		}

		object IWrappedComponent.GetValue(string propertyName)
		{
			// This explicit interface path accepts any shadow descriptor, while the public
			// GetValue and SetValue require a ReflectedShadowProperty. All of them throw
			// ArgumentException naming an unknown property.
			PropertyDescriptor propertyDescriptor = shadowProperties[propertyName];
			if (propertyDescriptor == null)
			{
				throw new ArgumentException(propertyName);
			}
			return propertyDescriptor.GetValue(this);
		}

		void IWrappedComponent.SetValue(string propertyName, object value)
		{
			SetValue(propertyName, value, current: false);
		}

		public void SetValue(string propertyName, object value, bool current)
		{
			ReflectedShadowProperty shadowProperty = shadowProperties[propertyName] as ReflectedShadowProperty;
			if (shadowProperty == null)
			{
				throw new ArgumentException(propertyName);
			}
			shadowProperty.SetValue(this, value, current);
		}

		public object GetValue(string propertyName)
		{
			ReflectedShadowProperty shadowProperty = shadowProperties[propertyName] as ReflectedShadowProperty;
			if (shadowProperty == null)
			{
				throw new ArgumentException(propertyName);
			}
			return shadowProperty.GetValue(this);
		}

		private void UpdateProperty()
		{
			// Report items receive the model object itself through the descriptor. The change
			// notification is raised only when the descriptor does not belong to a ReportItem
			// subclass and a change service was found.
			if (owner is ReportItem || owner is IInteractiveReportItem)
			{
				if (propertyDescriptor != null)
				{
					propertyDescriptor.SetValue(owner, wrappedObject);
				}
				if (propertyDescriptor != null && !propertyDescriptor.ComponentType.IsSubclassOf(typeof(ReportItem)) && componentChangeService != null)
				{
					componentChangeService.OnComponentChanged(owner, propertyDescriptor, wrappedObject, wrappedObject);
				}
				return;
			}
			IWrappedComponent wrappedOwner = owner as IWrappedComponent;
			if (wrappedOwner != null)
			{
				// A parent CompositePropertyBase receives this wrapper under this wrapper's name
				// with current: true. That keeps the parent's same-reference check from dropping
				// the update, and the parent then commits and propagates in turn, climbing the
				// chain.
				if (wrappedOwner is CompositePropertyBase compositeOwner)
				{
					compositeOwner.SetValue(name, this, current: true);
				}
				else
				{
					wrappedOwner.SetValue(name, this);
				}
			}
			else
			{
				// Plain owners receive the wrapper itself, not the wrapped object.
				propertyDescriptor.SetValue(owner, this);
			}
		}

		private bool IsBasicProperty(Type type)
		{
			// Primitives, enums, strings, Length and ExpressionInfo are shadowed; other types,
			// such as nested objects, are not.
			if (!type.IsPrimitive && !type.IsEnum && !(type == typeof(string)) && !(type == typeof(Length)) && !(type == typeof(ExpressionInfo)))
			{
				return false;
			}
			return true;
		}

		private void ReflectChildrenProperties()
		{
			// Only public instance properties are reflected.
			System.Reflection.PropertyInfo[] properties = wrappedObject.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
			foreach (System.Reflection.PropertyInfo propertyInfo in properties)
			{
				if (IsBasicProperty(propertyInfo.PropertyType))
				{
					// These descriptors target the wrapped object, so edits land on the model
					// rather than on this wrapper.
					shadowProperties[propertyInfo.Name] = new ReflectedShadowProperty(this, propertyInfo, wrappedObject);
				}
			}
		}

		protected void NotifyReportItemOfComponentChange()
		{
			IWrappedComponent current = this;
			PropertyDescriptor propertyDescriptorAndReportItem = null;
			ReportItem parentReportItem = null;
			// Walks up the Owner chain to the first wrapper owned by a report item, then takes
			// that item's descriptor named after that wrapper.
			while (current != null)
			{
				if ((parentReportItem = current.Owner as ReportItem) != null)
				{
					propertyDescriptorAndReportItem = TypeDescriptor.GetProperties(parentReportItem)[current.Name];
					break;
				}
				current = current.Owner as IWrappedComponent;
			}
			// Nothing is raised when no report item was found or the item is not sited, since the
			// change service comes from its site.
			if (parentReportItem == null || parentReportItem.Site == null)
			{
				return;
			}
			IComponentChangeService componentChangeService = parentReportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (componentChangeService != null)
			{
				// Null old and new values signal only that the property changed.
				componentChangeService.OnComponentChanged(parentReportItem, propertyDescriptorAndReportItem, null, null);
			}
		}
	}

	/// <summary>
	/// Collection wrapper that mirrors insert, remove and set operations onto the underlying model
	/// through the abstract commit hooks, batching them the same way as CompositePropertyBase.
	/// </summary>
	internal abstract class CompositeCollectionBase : System.Collections.CollectionBase, IWrappedComponent
	{
		private readonly PropertyDescriptor propertyDescriptor;

		private readonly string name;

		private readonly object wrappedInstance;

		private readonly object owner;

		private int transactionLevel;

		/// <summary>
		/// Set when a change happened during an open update; EndUpdate then runs CommitAll once.
		/// </summary>
		private bool pendingChanges;

		protected PropertyDescriptor PropertyDescriptor => propertyDescriptor;

		string IWrappedComponent.Name => name;

		object IWrappedComponent.WrappedInstance => wrappedInstance;

		object IWrappedComponent.Owner => owner;

		protected bool HasPendingChanges
		{
			get
			{
				return pendingChanges;
			}
			set
			{
				pendingChanges = value;
			}
		}

		/// <summary>
		/// CommitAll syncs everything after a batch; the other hooks each sync a single change when
		/// no update is open.
		/// </summary>
		protected abstract void CommitAll();

		protected abstract void CommitInsert(int index);

		protected abstract void CommitRemove(object value);

		protected abstract void CommitSet(int index);

		private CompositeCollectionBase()
		{
			pendingChanges = false;
			transactionLevel = 0;
		}

		public CompositeCollectionBase(object wrappedCollection, string propertyName, object owner)
			: this()
		{
			if (wrappedCollection == null)
			{
				throw new ArgumentNullException("wrappedCollection");
			}
			if (propertyName == null)
			{
				throw new ArgumentNullException("propertyName");
			}
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}
			wrappedInstance = wrappedCollection;
			name = propertyName;
			this.owner = owner;
			// The descriptor is looked up on the owner's type first, then on the type of the
			// object a wrapper owner wraps. If neither has the property, construction fails.
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(owner.GetType());
			PropertyDescriptor pd;
			if (properties != null && properties.Count > 0 && (pd = properties[propertyName]) != null)
			{
				propertyDescriptor = pd;
				return;
			}
			properties = null;
			IWrappedComponent wrappedOwner = owner as IWrappedComponent;
			if (wrappedOwner != null)
			{
				properties = TypeDescriptor.GetProperties(wrappedOwner.WrappedInstance.GetType());
			}
			if (properties == null || properties.Count == 0 || (pd = properties[propertyName]) == null)
			{
				throw new InvalidOperationException("Invalid chart object");
			}
			propertyDescriptor = pd;
		}

		public void BeginUpdate()
		{
			transactionLevel++;
		}

		public void EndUpdate()
		{
			transactionLevel--;
			if (transactionLevel < 0)
			{
				transactionLevel = 0;
			}
			// Only the outermost EndUpdate with pending changes commits, and it does so once,
			// however many edits were batched.
			if (transactionLevel == 0 && HasPendingChanges)
			{
				CommitAll();
				UpdateProperty();
				HasPendingChanges = false;
			}
		}

		/// <summary>
		/// Collections expose no named values; this always returns null.
		/// </summary>
		object IWrappedComponent.GetValue(string propertyName)
		{
			return null;
		}

		/// <summary>
		/// Child wrappers call this to report a change. The name and value are ignored; the call
		/// only triggers propagation or marks pending changes.
		/// </summary>
		void IWrappedComponent.SetValue(string propertyName, object value)
		{
			if (AutoCommitChanges)
			{
				UpdateProperty();
				HasPendingChanges = false;
			}
			else
			{
				HasPendingChanges = true;
			}
		}

		private bool AutoCommitChanges => transactionLevel == 0;

		protected override void OnInsertComplete(int index, object value)
		{
			// CollectionBase calls these hooks after the inner list has changed, so the commit
			// hooks see the new state.
			base.OnInsertComplete(index, value);
			if (AutoCommitChanges)
			{
				CommitInsert(index);
				UpdateProperty();
				HasPendingChanges = false;
			}
			else
			{
				pendingChanges = true;
			}
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			if (AutoCommitChanges)
			{
				CommitRemove(value);
				UpdateProperty();
				HasPendingChanges = false;
			}
			else
			{
				HasPendingChanges = true;
			}
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			if (AutoCommitChanges)
			{
				CommitSet(index);
				UpdateProperty();
				HasPendingChanges = false;
			}
			else
			{
				HasPendingChanges = true;
			}
		}

		/// <summary>
		/// By default, a wrapper owner gets this collection under its name, forced with current:
		/// true for CompositePropertyBase owners. Any other owner gets it through the resolved
		/// descriptor.
		/// </summary>
		protected virtual void UpdateProperty()
		{
			IWrappedComponent wrappedOwner = owner as IWrappedComponent;
			if (wrappedOwner != null)
			{
				if (wrappedOwner is CompositePropertyBase compositeOwner)
				{
					compositeOwner.SetValue(name, this, current: true);
				}
				else
				{
					wrappedOwner.SetValue(name, this);
				}
			}
			else
			{
				propertyDescriptor.SetValue(owner, this);
			}
		}
	}
}
