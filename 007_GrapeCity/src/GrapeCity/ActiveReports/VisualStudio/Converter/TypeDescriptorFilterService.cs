using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// The <see cref="ITypeDescriptorFilterService"/> of the converter's <see cref="DesignerHost"/> (written from the
    /// host): a component's attributes, events and properties pass through the pre- and post-filters of its designer
    /// when that designer is an <see cref="IDesignerFilter"/>; the result may be cached once the component has one.
    /// </summary>
    internal sealed class TypeDescriptorFilterService : ITypeDescriptorFilterService
    {
        private readonly DesignerHost _host;

        public TypeDescriptorFilterService(DesignerHost host)
        {
            _host = host;
        }

        public bool FilterAttributes(IComponent component, IDictionary attributes) =>
            Filter(component, f => { f.PreFilterAttributes(attributes); f.PostFilterAttributes(attributes); });

        public bool FilterEvents(IComponent component, IDictionary events) =>
            Filter(component, f => { f.PreFilterEvents(events); f.PostFilterEvents(events); });

        public bool FilterProperties(IComponent component, IDictionary properties) =>
            Filter(component, f => { f.PreFilterProperties(properties); f.PostFilterProperties(properties); });

        private bool Filter(IComponent component, System.Action<IDesignerFilter> apply)
        {
            var designer = component == null ? null : _host.GetDesigner(component);
            if (designer is IDesignerFilter filter)
                apply(filter);
            return designer != null;
        }
    }
}
