using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DesignerHost
{
	/// <summary>
	/// The site a designer host gives each component it holds: the component's name, the host as its
	/// container and service provider, and design mode. SectionReport and ControlCollection recognise
	/// a designer by this class's full name (AssemblyNames.DesignSiteClass).
	/// </summary>
	public class DesignSite : ISite
	{
		private readonly IDesignerHost _host;
		private IComponent _component;
		private string _name;

		public DesignSite(IDesignerHost host, string name)
		{
			_host = host;
			_name = name;
		}

		public void SetComponent(IComponent component)
		{
			_component = component;
			if (_name == null && component != null)
				_name = component.GetType().Name;
		}

		public IComponent Component => _component;

		public IContainer Container => _host.Container;

		public bool DesignMode => true;

		public string Name
		{
			get => _name;
			set => _name = value;
		}

		public object GetService(Type serviceType)
		{
			if (serviceType == typeof(ISite))
				return this;
			return _host.GetService(serviceType);
		}
	}
}
