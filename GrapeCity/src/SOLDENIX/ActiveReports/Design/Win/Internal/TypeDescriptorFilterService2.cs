using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// The <see cref="ITypeDescriptorFilterService"/> of <see cref="DesignerHost2"/> and the converter's DesignerHost (written from the hosts): the
	/// attributes, events and properties of a component pass through the pre- and post-filters of its designer when
	/// that designer is an <see cref="IDesignerFilter"/>. The result may be cached once the component has a designer.
	/// </summary>
	internal sealed class TypeDescriptorFilterService2 : ITypeDescriptorFilterService
	{
		private readonly IDesignerHost _host;

		public TypeDescriptorFilterService2(IDesignerHost host)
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
