/*
 * Provides an ISite for an object reached through a property of a parent component. Services come
 * from the component first and fall back to the parent site. The parent site is looked up through
 * a delegate each time it is needed, and the name joins the parent name and the property name.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class ItemSite : ISite, IServiceProvider
	{
		public PropertyDescriptor Property { get; private set; }
		public object GetService(Type serviceType)
		{
			var service = (Component as IServiceProvider)?.GetService(serviceType);
			if(service == null)
			{
				var parentSite = _getParentSite();
				// With no parent site, any service the component lacks resolves to null.
				if(parentSite == null) return null;
				service = parentSite.GetService(serviceType);
			}

			return service;
		}

		private readonly Func<ISite> _getParentSite;
		private string _propertyName;

		public ItemSite(Func<ISite> getParentSite, IComponent owner, string propertyName)
		{
			if(getParentSite == null) throw new ArgumentNullException(nameof(getParentSite));
			_getParentSite = getParentSite;
			_propertyName = propertyName;
			Component = owner;
		}

		/// <summary>The parent component's site is the parent site (the designers' form).</summary>
		public ItemSite(IComponent parent, IComponent owner, string propertyName) : this(() => parent?.Site, owner, propertyName)
		{
		}

		/// <summary>
		/// A null descriptor gives a null property name.
		/// </summary>
		public ItemSite(IComponent parent, IComponent owner, PropertyDescriptor property) : this(() => parent?.Site, owner, property?.Name)
		{
			Property = property;
		}

		public IComponent Component { get; private set; }

		public IContainer Container
		{
			get { return GetService(typeof(IContainer)) as IContainer; }
		}

		public bool DesignMode
		{
			// False when there is no parent site.
			get { return _getParentSite()?.DesignMode == true; }
		}

		public string Name
		{
			get
			{
				var parentName = _getParentSite()?.Name;
				// For example, parent "textBox1" and property "Font" give "textBox1.Font"; with no
				// parent name only the property name is returned, which may be null.
				if(!string.IsNullOrEmpty(parentName))
				{
					return string.IsNullOrEmpty(_propertyName)
						? parentName
						: parentName + "." + _propertyName;
				}

				return _propertyName;
			}
			set { _propertyName = value; }
		}
	}
}
