/*
 * Builds one DesignerActionPanelHost from the service provider at construction, exposes it, and
 * disposes it once. Creation runs inside RunInSystemAwareDpiScope when a service implementing
 * ICodeDomPackageService is found, first under the IPackageService key and then under its own key;
 * with neither, the host is built directly.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DesignerActionPanelManager : IDisposable
	{
		private DesignerActionPanelHost _designerActionPanelHost;
		private readonly IServiceProvider _serviceProvider;

		public DesignerActionPanelManager(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
			_designerActionPanelHost = CreateDesignerActionPanelHost();
		}

		internal DesignerActionPanelHost DesignerActionPanelHost => _designerActionPanelHost;

		private DesignerActionPanelHost CreateDesignerActionPanelHost()
		{
			DesignerActionPanelHost host = null;
			// The service is fetched under IPackageService but used only if it also implements
			// ICodeDomPackageService; otherwise the cast yields null and the second lookup runs.
			var packageService = _serviceProvider.GetService(typeof(IPackageService)) as ICodeDomPackageService;
			if (packageService != null)
			{
				packageService.RunInSystemAwareDpiScope(() =>
				{
					host = new DesignerActionPanelHost(_serviceProvider);
				});
			}
			else
			{
				var codeDomPackageService = _serviceProvider.GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService;
				if (codeDomPackageService != null)
				{
					codeDomPackageService.RunInSystemAwareDpiScope(() =>
					{
						host = new DesignerActionPanelHost(_serviceProvider);
					});
				}
				else
				{
					host = new DesignerActionPanelHost(_serviceProvider);
				}
			}
			return host;
		}

		public void Dispose()
		{
			// Clearing the field makes a repeated Dispose a no-op, and DesignerActionPanelHost
			// returns null afterwards.
			if (_designerActionPanelHost != null)
			{
				_designerActionPanelHost.Dispose();
				_designerActionPanelHost = null;
			}
		}
	}
}
