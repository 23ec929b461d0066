using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// The site DesignerHost2 gives each component it holds (declared nowhere in the tree; written
	/// from the host's calls): the host is its container and its service provider, and a rename
	/// goes through the host so that its site table follows the new name.
	/// </summary>
	internal sealed class ComponentSite : ISite, IDictionaryService
	{
		private readonly DesignerHost2 _host;
		private IComponent _component;
		private string _name;
		private Hashtable _dictionary;

		internal ComponentSite(DesignerHost2 host, string name)
		{
			_host = host;
			_name = name;
		}

		internal void SetComponent(IComponent component)
		{
			_component = component;
			if (_name == null)
				_name = _host.GetNewComponentName(component.GetType());
		}

		public IComponent Component => _component;

		public IContainer Container => _host;

		public bool DesignMode => true;

		public string Name
		{
			get => _name;
			set
			{
				if (value == null || value == _name) return;
				_host.CheckName(value);
				var oldName = _name;
				_name = value;
				_host.OnComponentRename(new ComponentRenameEventArgs(_component, oldName, value));
			}
		}

		public object GetService(Type serviceType)
		{
			if (serviceType == typeof(IDictionaryService))
				return this;
			return ((IServiceProvider)_host).GetService(serviceType);
		}

		public object GetKey(object value)
		{
			if (_dictionary == null) return null;
			foreach (DictionaryEntry entry in _dictionary)
				if (Equals(entry.Value, value)) return entry.Key;
			return null;
		}

		public object GetValue(object key) => _dictionary?[key];

		public void SetValue(object key, object value)
		{
			if (_dictionary == null) _dictionary = new Hashtable();
			if (value == null) _dictionary.Remove(key);
			else _dictionary[key] = value;
		}
	}
}
