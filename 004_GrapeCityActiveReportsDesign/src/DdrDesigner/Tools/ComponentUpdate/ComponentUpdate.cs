/*
 * Wraps one change to a designer component so that it is either kept, with change notifications
 * and an undo record, or undone. The constructor picks one of two paths: with a property
 * descriptor it hands the work to a PropertyUpdate from PropertyUpdateFactory, which saves the old
 * value at once; without one it opens a DesignerTransaction from the site's
 * DesignerTransactionService. Once Commit, Rollback or Suspend has run, later calls do nothing.
 * Dispose commits, so a using block that ends without Rollback or Suspend keeps the change. The
 * factory picks a header/footer, list or plain property update from the property's type.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate
{
	internal sealed class ComponentUpdate : IDisposable
	{
		private readonly IComponent component;
		private PropertyUpdate propertyUpdate;
		private bool isDisposed;
		private readonly DesignerTransaction transaction;
		/// <summary>
		/// Set by the first Commit, Rollback or Suspend, even if that call throws, so later calls
		/// and Dispose do nothing.
		/// </summary>
		private bool processed;

		/// <summary>
		/// A null component gives a null site here, so the main constructor reports it as a null
		/// site.
		/// </summary>
		public ComponentUpdate(IComponent component) :
			this(component, null, (component != null) ? component.Site : null)
		{
		}

		public ComponentUpdate(IComponent component, ISite site) :
			this(component, null, site)
		{
		}

		public ComponentUpdate(IComponent component, PropertyDescriptor descriptor) :
			this(component, descriptor, (component != null) ? component.Site : null)
		{
		}

		public ComponentUpdate(IComponent component, PropertyDescriptor descriptor, ISite site)
		{
			// The site is checked before the component, so a null site always wins over a null
			// component.
			if (site == null)
			{
				throw new ArgumentNullException("site");
			}

			this.component = component ?? throw new ArgumentNullException("component");

			// On the descriptor path the site argument is not used; the property update takes its
			// services from component.Site. No transaction is opened.
			if (descriptor != null)
			{
				propertyUpdate = PropertyUpdateFactory.Create(component, descriptor);
				return;
			}

			var service = site.GetService(typeof(DesignerTransactionService)) as DesignerTransactionService;
			// Without the service there is no transaction, and Commit and Rollback have nothing to
			// act on.
			if (service == null)
			{
				transaction = null;
				return;
			}

			transaction = service.CreateTransaction(Guid.NewGuid().ToString(), component);

			if (transaction == null)
			{
				return;
			}

			// Report components get no changing event here; other components announce that the
			// whole component (null member) is about to change.
			if (!(component is Report))
			{
				if ((site.GetService(typeof(CoreNotificationService)) is CoreNotificationService coreNotificationService))
				{
					coreNotificationService.OnComponentChanging(this, new ComponentChangingEventArgs(this.component, null));
				}
			}
		}

		public void Commit()
		{
			if (processed)
			{
				return;
			}

			try
			{
				// At most one of propertyUpdate and transaction is set, because the constructor
				// returns right after creating the property update.
				if (propertyUpdate != null)
				{
					propertyUpdate.Commit();
					propertyUpdate = null;
				}
				else if (transaction != null)
				{
					transaction.Commit();
				}
			}
			finally
			{
				processed = true;
			}
		}

		public void Rollback()
		{
			if (processed)
			{
				return;
			}

			try
			{
				if (propertyUpdate != null)
				{
					propertyUpdate.Rollback();
					propertyUpdate = null;
				}
				else if (transaction != null)
				{
					transaction.Cancel();
				}
			}
			finally
			{
				processed = true;
			}
		}

		/// <summary>
		/// For a property update this only marks the work done: the property keeps its current
		/// value and no notification or undo unit is sent. A transaction is cancelled instead.
		/// </summary>
		public void Suspend()
		{
			if (propertyUpdate != null)
			{
				processed = true;
				return;
			}

			Rollback();
		}

		/// <summary>
		/// Commits unless already processed, so callers must call Rollback or Suspend first to
		/// throw the change away.
		/// </summary>
		public void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			Commit();
			isDisposed = true;
		}
	}

	internal abstract class PropertyUpdate
	{
		public abstract void Commit();

		public abstract void Rollback();

		protected PropertyUpdate()
		{
		}
	}

	internal static class PropertyUpdateFactory
	{
		public static PropertyUpdate Create(IComponent component, PropertyDescriptor descriptor)
		{
			if (component == null || descriptor == null)
			{
				return null;
			}

			// An exact PageHeaderFooter type is tested before the IList test, and anything else
			// gets the plain update.
			if (descriptor.PropertyType == typeof(PageHeaderFooter))
			{
				return new PageHeaderFooterUpdate(component, descriptor);
			}

			if (typeof(IList).IsAssignableFrom(descriptor.PropertyType))
			{
				return new CollectionUpdate(component, descriptor);
			}

			return new PropertyUpdateBase(component, descriptor);
		}

		#region Implementation
		class PropertyUpdateBase : PropertyUpdate
		{
			protected readonly IComponentChangeService componentChangeService;
			protected readonly IComponent component;
			protected readonly PropertyDescriptor descriptor;
			protected object oldValue;
			protected readonly UndoService undoService;
			protected bool processed;

			public PropertyUpdateBase(IComponent component, PropertyDescriptor descriptor)
			{
				if (component == null || component.Site == null)
				{
					throw new ArgumentException("Invalid component", "component");
				}

				if (descriptor == null)
				{
					throw new ArgumentNullException("descriptor");
				}

				processed = false;

				this.component = component;
				this.descriptor = descriptor;
				// The old value is read now, before the caller edits. For a reference type this is
				// the same object, so CollectionUpdate replaces it with a clone.
				oldValue = descriptor.GetValue(component);

				// Either service may be missing. Commit then only marks itself processed and sends
				// nothing.
				componentChangeService = component.Site.GetService(
					typeof(IComponentChangeService)) as IComponentChangeService;

				undoService = component.Site.GetService(typeof(UndoService)) as UndoService;
			}

			public override void Commit()
			{
				if (processed)
				{
					return;
				}

				try
				{
					if (componentChangeService == null || undoService == null)
					{
						return;
					}

					// ShadowProperty descriptors are marked processed with no notification and no
					// undo unit.
					if (descriptor is ShadowProperty)
					{
						return;
					}
					
					componentChangeService.OnComponentChanging(component, descriptor);

					object newValue = descriptor.GetValue(component);
					// This compares references, not Equals. The undo unit is skipped while an undo
					// is being replayed, but the changed event is still raised.
					if (!undoService.UndoInProgress && newValue != oldValue)
					{
						undoService.AddUndoUnit(new PropertyChangeUndoUnit(component, descriptor, oldValue, newValue));
					}
					componentChangeService.OnComponentChanged(component, descriptor, oldValue, newValue);
				}
				finally
				{
					processed = true;
				}
			}

			public override void Rollback()
			{
				if (processed)
				{
					return;
				}

				try
				{
					// The saved value is written back directly, with no changing or changed
					// notification from this class.
					descriptor.SetValue(component, oldValue);
				}
				finally
				{
					processed = true;
				}
			}
		}

		sealed class PageHeaderFooterUpdate : PropertyUpdateBase
		{
			public PageHeaderFooterUpdate(IComponent component, PropertyDescriptor descriptor) :
				base(component, descriptor)
			{
			}

			public override void Commit()
			{
				if (processed)
				{
					return;
				}

				try
				{
					if (componentChangeService == null || undoService == null)
					{
						return;
					}

					componentChangeService.OnComponentChanging(component, descriptor);

					object newValue = descriptor.GetValue(component);
					// A SectionPageUndoUnit is always added here, with no UndoInProgress check.
					// Casts that fail pass null.
					undoService.AddUndoUnit(new SectionPageUndoUnit(
						component as ReportSectionPage, descriptor, oldValue as PageHeaderFooter, newValue as PageHeaderFooter));

					// When the header/footer object was replaced, the old one is destroyed through
					// the designer host before the changed event goes out.
					if (oldValue is PageHeaderFooter oldHeaderFooter && !ReferenceEquals(oldHeaderFooter, newValue))
					{
						IDesignerHost host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
						DesignerUtilities.DestroyRecursively(host, oldHeaderFooter, null, true);
					}

					componentChangeService.OnComponentChanged(component, descriptor, oldValue, newValue);
				}
				finally
				{
					processed = true;
				}
			}
		}

		sealed class CollectionUpdate : PropertyUpdateBase
		{
			/// <summary>
			/// Once this is false, no undo unit is recorded and Rollback does nothing.
			/// </summary>
			private bool canUndo; // =true if clonning has been succeeded

			public CollectionUpdate(IComponent component, PropertyDescriptor descriptor) :
				base(component, descriptor)
			{
				this.canUndo = true;
				object currentValue = descriptor.GetValue(component);
				if (currentValue != null)
				{
					// The saved old value is a clone, so later in-place edits to the live list
					// leave it unchanged. A null current value leaves oldValue null from the base
					// constructor.
					if ((this.oldValue = DesignerUtilities.Clone(currentValue)) == null)
					{
						this.canUndo = false;
					}
				}
			}

			public override void Commit()
			{
				if (processed)
				{
					return;
				}

				try
				{
					if (componentChangeService == null || undoService == null)
					{
						return;
					}

					componentChangeService.OnComponentChanging(component, descriptor);

					// Notify a user that the collection was changed...
					object collection = null;
					object currentValue = descriptor.GetValue(component);
					if (currentValue != null)
					{
						// The new contents are cloned for the undo unit, so later edits to the
						// live list don't alter it. The changed event itself gets the live list.
						if ((collection = DesignerUtilities.Clone(currentValue)) == null)
						{
							this.canUndo = false;
						}
					}
					componentChangeService.OnComponentChanged(component,
						descriptor, oldValue, currentValue);

					if (canUndo && !undoService.UndoInProgress)
					{
						undoService.AddUndoUnit(new PropertyChangeUndoUnit(component, descriptor, oldValue, collection));
					}
				}
				finally
				{
					processed = true;
				}
			}

			public override void Rollback()
			{
				if (processed)
				{
					return;
				}

				try
				{
					// The current list is cloned before it is restored, so the changed event below
					// can report the pre-rollback contents as the old value.
					object newValue = descriptor.GetValue(component);

					object collection = DesignerUtilities.Clone(newValue);

					// Rollback is skipped if any clone failed, if there is no change service, or
					// if either value is not an IList.
					if (!(canUndo && collection != null && componentChangeService != null) ||
							!(newValue is IList newList) ||
							!(oldValue is IList oldList))
					{
						return;
					}

					componentChangeService.OnComponentChanging(component, descriptor);
					// The list is restored in place (cleared and refilled from the snapshot), so
					// the component keeps the same list object.
					newList.Clear();
					foreach (object item in oldList)
					{
						newList.Add(item);
					}
					componentChangeService.OnComponentChanged(component, descriptor, collection, newValue);
				}
				finally
				{
					processed = true;
				}
			}
		}
		#endregion
	}
}
