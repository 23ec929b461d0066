/*
 * Lets editing code run the same way whether or not its root component is hosted in a designer. If
 * the root component has no site, the helper stays in run-time mode: callbacks get null and the
 * other methods do nothing. When the root component is sited, its container is used as the
 * designer host and the change service is fetched once. Collection edits are then bracketed by
 * change notifications, and DoTransaction wraps work in a named designer transaction.
 * BeginUpdateCollection and EndUpdateCollection are the split form of UpdateCollection and are
 * meant to be called in pairs around one edit.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class DesignTimeHelper
	{
		private readonly bool _designTime;
		private readonly IDesignerHost _host;
		private readonly IComponentChangeService _componentChangeService;
		private IInheritanceService _inheritanceService;

		public DesignTimeHelper(IComponent rootComponent)
		{
			if (rootComponent == null)
			{
				throw new ArgumentNullException(nameof(rootComponent));
			}
			var site = rootComponent.Site;
			if (site == null)
			{
				return;
			}
			_designTime = true;
			// The cast throws if the site's container is not an IDesignerHost.
			_host = (IDesignerHost)site.Container;
			_componentChangeService = (IComponentChangeService)_host.GetService(typeof(IComponentChangeService));
		}

		public bool IsDesignTime => _designTime;

		public IDesignerHost Host => _host;

		private IInheritanceService InheritanceService
		{
			get
			{
				if (_designTime && _inheritanceService == null)
				{
					// Fetched lazily on first use. If the host does not provide the service, the
					// field stays null, the service is asked for again on the next use, and
					// IsInheritedImpl reports false.
					_inheritanceService = _host.GetService(typeof(IInheritanceService)) as IInheritanceService;
				}

				return _inheritanceService;
			}
		}

		/// <summary>
		/// Determines if the component is inherited from the base component.
		/// </summary>
		public bool IsInherited(IComponent component)
		{
			return _designTime && IsInheritedImpl(component);
		}

		private bool IsInheritedImpl(IComponent component)
		{
			return InheritanceService != null && InheritanceService.GetInheritanceAttribute(component).InheritanceLevel != InheritanceLevel.NotInherited;
		}

		/// <summary>
		/// Destroys the component and removes him from the designer host container
		/// </summary>
		public void DestroyComponent(IComponent component)
		{
			if (component == null)
			{
				throw new ArgumentNullException(nameof(component));
			}
			if (_designTime)
			{
				_host.DestroyComponent(component);
			}
		}

		public void UpdateCollection(object component, string propertyName,
			Action<PropertyDescriptor> action)
		{
			// This lookup runs before the design-time check, so it happens in both modes.
			var collectionPropertyDescriptor = TypeDescriptor.GetProperties(component)[propertyName];
			if (!_designTime)
			{
				// At run time the callback receives null instead of a descriptor, so callers must
				// accept a null argument.
				action(null);
				return;
			}

			_componentChangeService.OnComponentChanging(component, collectionPropertyDescriptor);
			action(collectionPropertyDescriptor);
			// The old and new values are passed as null, so listeners only learn which property
			// changed.
			_componentChangeService.OnComponentChanged(component, collectionPropertyDescriptor, null, null);
		}

		public void DoTransaction(string transactionName, Action<DesignerTransaction> action)
		{
			if (!_designTime)
			{
				action(null);
				return;
			}

			// If the action throws, Commit is skipped, and disposing an uncommitted
			// DesignerTransaction cancels it.
			using (var t = _host.CreateTransaction(transactionName))
			{
				action(t);
				t.Commit();
			}
		}

		public void BeginUpdateCollection(object component, string propertyName)
		{
			if (!_designTime)
			{
				return;
			}

			var collectionPropertyDescriptor = TypeDescriptor.GetProperties(component)[propertyName];
			_componentChangeService.OnComponentChanging(component, collectionPropertyDescriptor);
		}

		public void EndUpdateCollection(object component, string propertyName)
		{
			if (!_designTime)
			{
				return;
			}

			var collectionPropertyDescriptor = TypeDescriptor.GetProperties(component)[propertyName];
			_componentChangeService.OnComponentChanged(component, collectionPropertyDescriptor, null, null);
		}
	}
}
