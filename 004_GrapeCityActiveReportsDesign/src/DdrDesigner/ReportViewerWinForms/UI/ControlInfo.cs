using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
	/// <summary>
	/// Represents the information to initialize UI controls where the service provider is a protected member.
	/// </summary>
	internal abstract class ServicedControlInfo : ControlInfo
	{
		/// <summary>
		/// A service provider.
		/// </summary>
		private readonly IServiceProvider _serviceProvider;

		/// <summary>
		/// Initializes a new instance of the ServicedControlInfo class with a service provider and control 
		/// type rendering object.
		/// </summary>
		/// <param name="serviceProvider">A service provider.</param>
		/// <param name="controlRendering">A control type rendering object.</param>
		protected ServicedControlInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
			: base(serviceProvider, controlRendering)
		{
			// Refuses a null provider so the ServiceProvider property never returns null.
			if (serviceProvider == null)
				throw new ArgumentNullException(nameof(serviceProvider));
			// Keeps its own reference so subclasses can reach the provider through the protected
			// property.
			_serviceProvider = serviceProvider;
		}

		/// <summary>
		/// Represents a service provider.
		/// </summary>
		protected IServiceProvider ServiceProvider => _serviceProvider;
	}

	/// <summary>
	/// Represents the information to initialize default UI controls.
	/// </summary>
	internal sealed class DefaultControlInfo : ControlInfo
	{
		/// <summary>
		/// Initializes a new instance of the DefaultControlInfo class with a service provider and control
		/// type rendering object.
		/// </summary>
		/// <param name="serviceProvider">A service provider.</param>
		/// <param name="controlRendering">A control type rendering object.</param>
		public DefaultControlInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
			: base(serviceProvider, controlRendering)
		{
		}
	}
}
