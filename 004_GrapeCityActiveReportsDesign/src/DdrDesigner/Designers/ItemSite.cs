/*
 * Gives a component a site whose services, design mode and dotted name come from the component
 * itself first, then from a parent site fetched through a callback on each use.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed partial class ItemSite : ISite, IServiceProvider
	{
		#region Constructors
		public ItemSite(Func<ISite> getParentSite, IComponent component, string propertyName)
		{
			// The parent is re-read through this delegate on every call, so it may change or be
			// null later.
			this._getParentSite = getParentSite ?? throw new ArgumentNullException(nameof(getParentSite));
			_propertyName = propertyName;
			Component = component;
		}

		public PropertyDescriptor Property
		{
			get;
			private set;
		}
		#endregion
		#region IServiceProvider Members

		public object GetService(Type serviceType)
		{
			// The component's own provider wins. Otherwise the parent answers, or null when there
			// is none.
			object foundService = (Component as IServiceProvider)?.GetService(serviceType);
			if (foundService != null)
				return foundService;
			var parentSite = _getParentSite();
			if (parentSite == null)
				return null;
			return (parentSite).GetService(serviceType);
		}

		#endregion

		#region ISite Members

		public IComponent Component
		{
			get;
			private set;
		}

		public IContainer Container
		{
			get
			{
				var GetContainer = ((IServiceProvider)this).GetService(typeof(IContainer)) as IContainer;
				return GetContainer;
			}
		}

		public bool DesignMode
		{
			get
			{
				if (_getParentSite != null)
				{
					var site = _getParentSite();
					if (site != null)
						return site.DesignMode;
				}
				return false;
			}
		}

		public string Name
		{
			get
			{
				// Parent "Report1" with property "Title" gives "Report1.Title"; an empty parent
				// name gives just "Title".
				var parentName = _getParentSite()?.Name;
				if (string.IsNullOrEmpty(parentName))
					return _propertyName;
				if (string.IsNullOrEmpty(_propertyName))
					return parentName;
				return parentName + "." + _propertyName;
				}

			set
			{
				// Only the property part is replaced; the parent prefix is still added on read.
				_propertyName = value;
			}
		}

		#endregion
	}
}
