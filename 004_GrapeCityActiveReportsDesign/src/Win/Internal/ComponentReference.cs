using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Resolves to the nearest IComponent, either the object itself or the first object up the
	/// owner chain that is one.
	/// </summary>
	internal struct ComponentReference
	{
		public ComponentReference(IComponent component)
		{
			if (component == null)
				throw new ArgumentNullException(nameof(component));
			_object = component;
		}

		public ComponentReference(ICompositeProperty compositeProperty)
		{
			if (compositeProperty == null)
				throw new ArgumentNullException(nameof(compositeProperty));
			_object = compositeProperty;
		}

		public ISite Site
		{
			get
			{
				IComponent component = this.Component;
				return (component != null) ? component.Site : null;
			}
		}

		public IComponent Component
		{
			get
			{
				if (_object is IComponent)
					return (IComponent)_object;

				ICompositeProperty proxy = _object as ICompositeProperty;

				// Stops at the first owner that is a component or is not a composite; the result is
				// null if no component is found before that.
				while (proxy != null &&
				       !(proxy is IComponent))
				{
					if (proxy.Owner is IComponent)
						return (IComponent)proxy.Owner;
					proxy = proxy.Owner as ICompositeProperty;
				}

				return (proxy is IComponent) ? (IComponent)proxy : null;
			}
		}

		private readonly object _object;
	}
}
