using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Gives the components sited in a <see cref="DesignerHost2"/> their design-time Name property (written from the
	/// host, which registers it beside itself and holds the name rules in GetName/SetName).
	/// </summary>
	[ProvideProperty("Name", typeof(IComponent))]
	internal sealed class HostExtenderProvider : IExtenderProvider
	{
		private readonly DesignerHost2 _host;

		public HostExtenderProvider(DesignerHost2 host)
		{
			_host = host;
		}

		public bool CanExtend(object extendee) => extendee is IComponent component && component.Site != null && component.Site.Container == _host;

		[DesignOnly(true), Category("Design"), Browsable(true), ParenthesizePropertyName(true), MergableProperty(false)]
		[Description("The variable used to refer to this component in source code.")]
		public string GetName(IComponent component) => _host.GetName(component);

		public void SetName(IComponent component, string name) => _host.SetName(component, name);
	}
}
