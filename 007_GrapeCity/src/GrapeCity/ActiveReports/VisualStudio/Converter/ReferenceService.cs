using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// The <see cref="IReferenceService"/> of the converter's <see cref="DesignerHost"/> (written from the host): the
    /// references are the components sited in the host, named by their site names (compared without case, as the
    /// host's sites are).
    /// </summary>
    internal sealed class ReferenceService : IReferenceService
    {
        private readonly IContainer _host;

        public ReferenceService(DesignerHost host)
        {
            _host = host;
        }

        private IComponent[] Components => _host.Components.Cast<IComponent>().ToArray();

        public IComponent GetComponent(object reference) => reference is IComponent component && Components.Contains(component) ? component : null;

        public string GetName(object reference) => GetComponent(reference)?.Site?.Name;

        public object GetReference(string name) =>
            Components.FirstOrDefault(a => a.Site != null && string.Equals(a.Site.Name, name, StringComparison.OrdinalIgnoreCase));

        public object[] GetReferences() => Components.Cast<object>().ToArray();

        public object[] GetReferences(Type baseType) => Components.Where(baseType.IsInstanceOfType).Cast<object>().ToArray();
    }
}
