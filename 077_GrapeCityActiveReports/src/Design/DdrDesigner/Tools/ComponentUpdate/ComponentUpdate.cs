/*
 * Wraps one designer edit of a component so that it is either committed or undone exactly once.
 * When a property descriptor is given, the work goes to a PropertyUpdate chosen by
 * PropertyUpdateFactory. That object snapshots the old value at construction, and on Commit it
 * raises change notifications and records an undo unit. Without a descriptor, a transaction is
 * opened from the site's CoreTransactionService and later committed or cancelled. Create the
 * update before making the edit, then call Commit, Rollback, Suspend or Dispose; only the first of
 * these has an effect, and Dispose commits.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate
{
	internal sealed class ComponentUpdate : IDisposable
	{
		private readonly IComponent component;
		private PropertyUpdate propertyUpdate;
		private bool isDisposed;
		private readonly DesignerTransaction transaction;
		/// <summary>
		/// Set by the first Commit, Rollback or property-mode Suspend, so any later call returns at
		/// once.
		/// </summary>
		private bool processed;

		public ComponentUpdate(IComponent component)
			: this(component, null, component != null ? component.Site : null)
		{
		}

		public ComponentUpdate(IComponent component, ISite site)
			: this(component, null, site)
		{
		}

		public ComponentUpdate(IComponent component, PropertyDescriptor propertyDescriptor)
			: this(component, propertyDescriptor, component != null ? component.Site : null)
		{
		}

		/// <summary>
		/// The site is checked before the component, so the one-argument overload given a null
		/// component throws for "site", because the derived site is also null.
		/// </summary>
		public ComponentUpdate(IComponent component, PropertyDescriptor propertyDescriptor, ISite site)
		{
			if (site == null)
				throw new ArgumentNullException("site");

			this.component = component ?? throw new ArgumentNullException("component");

			if (propertyDescriptor != null)
			{
				// In property mode no transaction is opened and nothing is raised here; all
				// notification happens later in PropertyUpdate.Commit.
				propertyUpdate = PropertyUpdateFactory.Create(component, propertyDescriptor);
				return;
			}

			CoreTransactionService transactionService = site.GetService(typeof(CoreTransactionService)) as CoreTransactionService;
			if (transactionService == null)
			{
				transaction = null;
				return;
			}
			// A fresh GUID string names the transaction, so nested or repeated updates never share
			// a name.
			transaction = transactionService.CreateTransaction(Guid.NewGuid().ToString(), component);
			if (transaction == null)
				return;

			// A Report component gets no changing notification from this constructor.
			if (!(component is Report))
			{
				if (!(site.GetService(typeof(CoreNotificationService)) is CoreNotificationService s))
					return;
				s.OnComponentChanging(this, new ComponentChangingEventArgs(this.component, null));
			}
		}

		public void Commit()
		{
			if (processed)
				return;

			try
			{
				if (propertyUpdate != null)
				{
					propertyUpdate.Commit();
					propertyUpdate = null;
					return;
				}

				if (transaction == null)
					return;

				transaction.Commit();
			}
			finally
			{
				// Set in finally, so an exception thrown by the inner commit still leaves the
				// update finished.
				processed = true;
			}
		}

		public void Rollback()
		{
			if (processed)
				return;

			try
			{
				if (propertyUpdate != null)
				{
					propertyUpdate.Rollback();
					propertyUpdate = null;
					return;
				}

				if (transaction == null)
					return;

				transaction.Cancel();
			}
			finally
			{
				processed = true;
			}
		}

		/// <summary>
		/// In property mode this marks the update done without calling the PropertyUpdate, so the
		/// edited value stays but no notification or undo unit is produced. In transaction mode it
		/// cancels the transaction, like Rollback.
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

		public void Dispose()
		{
			if (isDisposed)
				return;
			Commit();
			isDisposed = true;
		}
	}

	internal abstract class PropertyUpdate
	{
		public abstract void Commit();
		public abstract void Rollback();
	}

	internal static class PropertyUpdateFactory
	{
		/// <summary>
		/// Checks run in order: PageHeaderFooter type first, then any IList-assignable type, then
		/// the general case. Null inputs yield null.
		/// </summary>
		public static PropertyUpdate Create(IComponent component, PropertyDescriptor prop)
		{
			if (component == null || prop == null)
				return null;

			if (prop.PropertyType == typeof(PageHeaderFooter))
				return new PageHeaderFooterUpdate(component, prop);

			if (typeof(IList).IsAssignableFrom(prop.PropertyType))
				return new CollectionUpdate(component, prop);

			return new PropertyUpdateBase(component, prop);
		}

		private class PropertyUpdateBase : PropertyUpdate
		{

			protected readonly IComponentChangeService componentChangeService;
			protected readonly IComponent component;
			protected readonly PropertyDescriptor descriptor;
			protected object oldValue;
			protected readonly UndoService undoService;
			protected bool processed;

			public PropertyUpdateBase(IComponent component, PropertyDescriptor prop)
			{
				if (component == null || component.Site == null)
					throw new ArgumentException("Invalid component", "component");

				if (prop == null)
					throw new ArgumentNullException("descriptor");

				processed = false;
				this.component = component;
				descriptor = prop;
				// The old value is read here, so the update must be created before the property is
				// changed.
				oldValue = prop.GetValue(component);

				componentChangeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				undoService = component.Site.GetService(typeof(UndoService)) as UndoService;
			}

			public override void Commit()
			{
				if (processed)
					return;

				try
				{
					if (componentChangeService == null || undoService == null)
						return;
					// ShadowProperty descriptors commit silently, with no notifications and no
					// undo unit.
					if (descriptor is ShadowProperty)
						return;

					componentChangeService.OnComponentChanging(component, descriptor);
					object newValue = descriptor.GetValue(component);
					// This is a reference comparison on object, so an undo unit is skipped only
					// when the getter returns the same instance; it is also skipped while an undo
					// is being replayed.
					if (!undoService.UndoInProgress && newValue != oldValue)
						undoService.AddUndoUnit(new PropertyUndoUnit(component, descriptor, oldValue, newValue));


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
					return;

				try
				{
					// Rollback writes the old value straight back and raises no change
					// notifications.
					descriptor.SetValue(component, oldValue);
				}
				finally
				{
					processed = true;
				}
			}
		}

		private sealed class PageHeaderFooterUpdate : PropertyUpdateBase
		{
			public PageHeaderFooterUpdate(IComponent component, PropertyDescriptor prop)
				: base(component, prop)
			{
			}

			public override void Commit()
			{
				if (processed)
					return;
				try
				{
					if (componentChangeService == null || undoService == null)
						return;

					componentChangeService.OnComponentChanging(component, descriptor);
					var newValue = descriptor.GetValue(component);
					// Unlike the base class, this adds the undo unit even while an undo is in
					// progress. The old header/footer's designer components are then destroyed,
					// after the undo unit already holds the old value.
					undoService.AddUndoUnit(new PageHeaderFooterUndoUnit(component as ReportSectionPage, descriptor, oldValue as PageHeaderFooter, newValue as PageHeaderFooter));
					if (oldValue is PageHeaderFooter oldHeaderFooter)
						DesignerHelpers.DestroyRecursively(component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost, oldHeaderFooter, null, true);
					componentChangeService.OnComponentChanged(component, descriptor, oldValue, newValue);
				}
				finally
				{
					processed = true;
				}
			}
		}

		private sealed class CollectionUpdate : PropertyUpdateBase
		{
			private bool canUndo;

			public CollectionUpdate(IComponent component, PropertyDescriptor prop)
				: base(component, prop)
			{
				canUndo = true;
				object propValue = prop.GetValue(component);
				if (propValue == null)
					return;

				// The live list is edited in place, so a clone of its contents is kept as the old
				// value. If cloning fails, undo is disabled.
				oldValue = DesignerHelpers.Clone(propValue);
				if (oldValue == null)
					canUndo = false;
			}

			public override void Commit()
			{
				if (processed)
					return;
				try
				{
					if (componentChangeService == null || undoService == null)
						return;

					componentChangeService.OnComponentChanging(component, descriptor);
					object newValue = null;
					object val = descriptor.GetValue(component);
					if (val != null)
					{
						newValue = DesignerHelpers.Clone(val);
						if (newValue == null)
							canUndo = false;
					}

					// Listeners receive the cloned old contents and the live list, not the clone
					// of the new one.
					componentChangeService.OnComponentChanged(component, descriptor, oldValue, val);
					if (!canUndo || undoService.UndoInProgress)
						return;
					undoService.AddUndoUnit(new PropertyUndoUnit(component, descriptor, oldValue, newValue));
				}
				finally
				{
					processed = true;
				}
			}

			public override void Rollback()
			{
				if (processed)
					return;
				try
				{
					// Restores the collection in place: the live list is cleared and refilled from
					// the snapshot, and a clone of the pre-rollback contents is reported as the
					// old value. Nothing happens if undo is disabled, the clone fails, there is no
					// change service, or either value is not an IList.
					object val = descriptor.GetValue(component);
					object obj = DesignerHelpers.Clone(val);
					if (!canUndo || obj == null || componentChangeService == null)
						return;
					if (!(val is IList value) || !(oldValue is IList list))
						return;
					componentChangeService.OnComponentChanging(component, descriptor);
					value.Clear();
					foreach (object item in list)
						value.Add(item);
					componentChangeService.OnComponentChanged(component, descriptor, obj, val);
				}
				finally
				{
					processed = true;
				}
			}
		}
	}
}
