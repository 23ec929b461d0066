/*
 * Wraps one edit to a designer component so it can be committed or rolled back as a unit. With a
 * property descriptor, PropertyUpdateFactory picks a strategy that snapshots the old value at
 * construction and, on commit, raises changing and changed notifications and records an undo unit.
 * Without one, a designer transaction is opened, and for components other than Report a
 * component-changing notification is raised at once. Commit and Rollback share one processed flag,
 * so whichever runs first wins. Dispose commits, so a using block commits unless Rollback or
 * Suspend ran first.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate
{
	internal sealed class ComponentUpdate : IDisposable
	{
		/// <summary>
		/// The site defaults to the component's own site, so a null component reaches the main
		/// constructor with a null site and fails on "site" rather than "component".
		/// </summary>
		public ComponentUpdate(IComponent component)
			: this(component, null, component?.Site)
		{
		}

		public ComponentUpdate(IComponent component, ISite site)
			: this(component, null, site)
		{
		}

		public ComponentUpdate(IComponent component, PropertyDescriptor descriptor)
			: this(component, descriptor, component?.Site)
		{
		}

		/// <summary>
		/// Must run before the component is edited, because the property path reads the old value
		/// here. The two paths are exclusive: a descriptor gives a property update and no
		/// transaction, otherwise only a transaction is used.
		/// </summary>
		public ComponentUpdate(IComponent component, PropertyDescriptor descriptor, ISite site)
		{
			if (site == null)
			{
				throw new ArgumentNullException(nameof(site));
			}

			this.component = component ?? throw new ArgumentNullException(nameof(component));

			if (descriptor != null)
			{
				this.propertyUpdate = PropertyUpdateFactory.Create(component, descriptor);
			}
			else
			{
				var designerTransactionService = site.GetService(typeof(DesignerTransactionService)) as DesignerTransactionService;
				if (designerTransactionService == null)
				{
					// With no transaction service, both transaction and propertyUpdate stay null
					// and Commit and Rollback only set the processed flag.
					this.transaction = null;
				}
				else
				{
					this.transaction =
						designerTransactionService.CreateTransaction(Guid.NewGuid().ToString(), component);
					if (this.transaction != null)
					{
						if (!(component is GrapeCity.ActiveReports.PageReportModel.Report))
						{
							if (site.GetService(
								typeof(CoreNotificationService)) is CoreNotificationService
								coreNotificationService)
							{
								coreNotificationService.OnComponentChanging(this,
									new ComponentChangingEventArgs(this.component, null));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The flag is set in finally, so a commit that throws still blocks any later Commit,
		/// Rollback or Dispose from retrying.
		/// </summary>
		public void Commit()
		{
			if (this.processed)
			{
				return;
			}

			try
			{
				if (this.propertyUpdate != null)
				{
					this.propertyUpdate.Commit();
					this.propertyUpdate = null;
				}
				else if (this.transaction != null)
				{
					this.transaction.Commit();
				}
			}
			finally
			{
				this.processed = true;
			}
		}

		public void Rollback()
		{
			if (this.processed)
			{
				return;
			}

			try
			{
				if (this.propertyUpdate != null)
				{
					this.propertyUpdate.Rollback();
					this.propertyUpdate = null;
				}
				else if (this.transaction != null)
				{
					this.transaction.Cancel();
				}
			}
			finally
			{
				this.processed = true;
			}
		}

		/// <summary>
		/// For a property update this marks the edit handled without committing or rolling it back,
		/// so no notifications or undo unit are produced and the changed value stays. For a
		/// transaction it cancels.
		/// </summary>
		public void Suspend()
		{
			if (this.propertyUpdate != null)
			{
				this.processed = true;
			}
			else
			{
				this.Rollback();
			}
		}

		/// <summary>
		/// Commits implicitly, so callers who want to discard changes must call Rollback or Suspend
		/// before disposal.
		/// </summary>
		public void Dispose()
		{
			if (this.isDisposed)
			{
				return;
			}

			this.Commit();
			this.isDisposed = true;
		}

		private readonly IComponent component;
		private readonly DesignerTransaction transaction;
		private PropertyUpdate propertyUpdate;
		private bool isDisposed;
		private bool processed;
	}

	internal abstract class PropertyUpdate
	{
		public abstract void Commit();
		public abstract void Rollback();

	}

	internal static class PropertyUpdateFactory
	{
		/// <summary>
		/// The PageHeaderFooter check comes before the IList check, so that type gets its own
		/// strategy even if it is also a list. Any other list type gets a collection snapshot, and
		/// everything else gets a plain value snapshot.
		/// </summary>
		public static PropertyUpdate Create(IComponent component, PropertyDescriptor descriptor)
		{
			if (component == null || descriptor == null)
			{
				return null;
			}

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

		private class PropertyUpdateBase : PropertyUpdate
		{
			/// <summary>
			/// The old value is read now, so later Rollback restores exactly this reference. If
			/// either service is missing from the site, Commit raises nothing and records no undo.
			/// </summary>
			public PropertyUpdateBase(IComponent component, PropertyDescriptor descriptor)
			{
				if (component == null || component.Site == null)
				{
					throw new ArgumentException("Invalid component", nameof(component));
				}

				if (descriptor == null)
				{
					throw new ArgumentNullException(nameof(descriptor));
				}

				this.processed = false;
				this.component = component;
				this.descriptor = descriptor;
				this.oldValue = descriptor.GetValue(component);
				this.componentChangeService =
					component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				this.undoService = component.Site.GetService(typeof(UndoService)) as UndoService;
			}

			public override void Commit()
			{
				if (this.processed)
				{
					return;
				}

				try
				{
					if (this.componentChangeService == null || this.undoService == null)
					{
						return;
					}

					if (this.descriptor is ShadowProperty)
						return;
					this.componentChangeService.OnComponentChanging(this.component, this.descriptor);

					object newValue = this.descriptor.GetValue(this.component);
					// Uses reference comparison, so an undo unit is skipped only when the same
					// object is still in place. It is also skipped while an undo is replaying, so
					// replay does not add new undo entries.
					if (!this.undoService.UndoInProgress && newValue != this.oldValue)
					{
						this.undoService.AddUndoUnit(new ComponentChangeUndoUnit(this.component, this.descriptor,
							this.oldValue, newValue));
					}

					this.componentChangeService.OnComponentChanged(this.component, this.descriptor, this.oldValue,
						newValue);
				}
				finally
				{
					this.processed = true;
				}
			}

			/// <summary>
			/// Writes the snapshot back through the descriptor and raises no notifications itself.
			/// </summary>
			public override void Rollback()
			{
				if (this.processed)
				{
					return;
				}

				try
				{
					this.descriptor.SetValue(this.component, this.oldValue);
				}
				finally
				{
					this.processed = true;
				}
			}

			protected readonly IComponentChangeService componentChangeService;
			protected readonly IComponent component;
			protected readonly PropertyDescriptor descriptor;
			protected object oldValue;
			protected readonly UndoService undoService;
			protected bool processed;
		}

		private sealed class PageHeaderFooterUpdate : PropertyUpdateBase
		{
			public PageHeaderFooterUpdate(IComponent component, PropertyDescriptor descriptor) : base(component,
				descriptor)
			{
			}

			public override void Commit()
			{
				if (this.processed)
				{
					return;
				}

				try
				{
					if (this.componentChangeService == null || this.undoService == null)
					{
						return;
					}

					this.componentChangeService.OnComponentChanging(this.component, this.descriptor);

					object newValue = this.descriptor.GetValue(this.component);
					// Unlike the base, this records an undo unit even while an undo is in progress
					// and even when the value is unchanged.
					this.undoService.AddUndoUnit(new SectionChangeUndoUnit(
						this.component as ReportSectionPage, this.descriptor, this.oldValue as PageHeaderFooter,
						newValue as PageHeaderFooter));
					// A replaced header or footer is destroyed with its contents. When the same
					// instance is kept, for example after an in-place edit, nothing is destroyed.
					if (this.oldValue is PageHeaderFooter pageHeaderFooter && !ReferenceEquals(pageHeaderFooter, newValue))
					{
						ReportDesignHelpers.DestroyRecursively(
							component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost, pageHeaderFooter, (FixedPageDesigner)null, true);
					}

					this.componentChangeService.OnComponentChanged(this.component, this.descriptor, this.oldValue,
						newValue);
				}
				finally
				{
					this.processed = true;
				}
			}
		}

		private sealed class CollectionUpdate : PropertyUpdateBase
		{
			/// <summary>
			/// A list edited in place would still be the same object that base captured, so
			/// oldValue is replaced with a clone. If cloning fails, canUndo is cleared: Commit then
			/// records no undo unit and Rollback does nothing. A null list leaves oldValue null and
			/// canUndo true.
			/// </summary>
			public CollectionUpdate(IComponent component, PropertyDescriptor descriptor) : base(component, descriptor)
			{
				canUndo = true;
				object currentValue = descriptor.GetValue(component);
				if (currentValue != null)
				{
					if ((this.oldValue = ReportDesignHelpers.Clone(currentValue)) == null)
					{
						this.canUndo = false;
					}
				}
			}

			public override void Commit()
			{
				if (this.processed)
				{
					return;
				}

				try
				{
					if (this.componentChangeService == null || this.undoService == null)
					{
						return;
					}

					this.componentChangeService.OnComponentChanging(this.component, this.descriptor);

					object newValue = null;
					var currentValue = this.descriptor.GetValue(this.component);
					if (currentValue != null)
					{
						// The new value is cloned too, so the undo unit keeps a snapshot that
						// later edits to the live list cannot alter.
						if ((newValue = ReportDesignHelpers.Clone(currentValue)) == null)
						{
							this.canUndo = false;
						}
					}

					// Listeners receive the live list as the new value, while the undo unit gets
					// the clone.
					this.componentChangeService.OnComponentChanged(this.component, this.descriptor, this.oldValue,
						currentValue);

					if (this.canUndo && !this.undoService.UndoInProgress)
					{
						this.undoService.AddUndoUnit(new ComponentChangeUndoUnit(this.component, this.descriptor,
							this.oldValue, newValue));
					}
				}
				finally
				{
					this.processed = true;
				}
			}

			/// <summary>
			/// Restores in place by clearing the live list and re-adding the snapshot items, so the
			/// component keeps the same list instance. It needs a usable snapshot, a cloneable
			/// current value, the change service, and both values being IList; otherwise it only
			/// sets the flag.
			/// </summary>
			public override void Rollback()
			{
				if (this.processed)
				{
					return;
				}

				try
				{
					object currentValue = this.descriptor.GetValue(this.component);
					object newValue = ReportDesignHelpers.Clone(currentValue);
					if (this.canUndo && newValue != null && this.componentChangeService != null)
					{
						if (currentValue is IList currentList && oldValue is IList oldList)
						{
							this.componentChangeService.OnComponentChanging(this.component, this.descriptor);

							currentList.Clear();
							foreach (var item in oldList)
							{
								currentList.Add(item);
							}

							this.componentChangeService.OnComponentChanged(this.component, this.descriptor,
								newValue, currentValue);
						}
					}
				}
				finally
				{
					this.processed = true;
				}
			}

			private bool canUndo;
		}
	}
}
