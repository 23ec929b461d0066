using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// The <see cref="IReferenceService"/> of <see cref="DesignerHost2"/> and the converter's DesignerHost (written from the hosts): the references
	/// are the components sited in the host, named by their site names (compared without case, as the host does).
	/// </summary>
	internal sealed class ReferenceService2 : IReferenceService
	{
		private readonly IDesignerHost _host;

		public ReferenceService2(IDesignerHost host)
		{
			_host = host;
		}

		private IEnumerable<IComponent> Components => _host.Container.Components.Cast<IComponent>();

		public IComponent GetComponent(object reference) => reference is IComponent component && Components.Contains(component) ? component : null;

		public string GetName(object reference) => GetComponent(reference)?.Site?.Name;

		public object GetReference(string name) =>
			Components.FirstOrDefault(a => a.Site != null && string.Equals(a.Site.Name, name, StringComparison.OrdinalIgnoreCase));

		public object[] GetReferences() => Components.Cast<object>().ToArray();

		public object[] GetReferences(Type baseType) => Components.Where(baseType.IsInstanceOfType).Cast<object>().ToArray();
	}
}
