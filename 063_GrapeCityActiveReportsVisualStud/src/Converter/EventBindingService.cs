using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// The event binding service the converter's designer loader gives its host (written from the loader): event
	/// handlers are named "site_Event", as the designers name them; the converter has no code window, so no method is
	/// offered as compatible and no code is shown.
	/// </summary>
	internal sealed class EventBindingService : System.ComponentModel.Design.EventBindingService
	{
		public EventBindingService(IServiceProvider provider) : base(provider)
		{
		}

		protected override string CreateUniqueMethodName(IComponent component, EventDescriptor e) =>
			(component.Site?.Name ?? component.GetType().Name) + "_" + e.Name;

		protected override ICollection GetCompatibleMethods(EventDescriptor e) => new string[0];

		protected override bool ShowCode() => false;

		protected override bool ShowCode(int lineNumber) => false;

		protected override bool ShowCode(IComponent component, EventDescriptor e, string methodName) => false;
	}
}
