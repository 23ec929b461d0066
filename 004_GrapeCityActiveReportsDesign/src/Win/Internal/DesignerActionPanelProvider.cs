/*
 * Creates the designer action panel host on first request and disposes it together with the
 * provider. Construction runs inside a system-aware DPI scope when a package service offers one,
 * and directly otherwise.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DesignerActionPanelProvider: IDisposable
	{
		private DesignerActionPanelHost _designerActionPanelHost;
		private readonly IServiceProvider _serviceProvider;

		public DesignerActionPanelProvider(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
		}

		internal DesignerActionPanelHost DesignerActionPanelHost => _designerActionPanelHost ?? (_designerActionPanelHost = CreateDesignerActionPanelHost());

		private DesignerActionPanelHost CreateDesignerActionPanelHost()
		{
			DesignerActionPanelHost host = null;
			// An IPackageService that also implements ICodeDomPackageService is checked first,
			// then a directly registered ICodeDomPackageService. host is assigned inside the
			// callback, so it stays null if that callback is not run.
			if (_serviceProvider.GetService(typeof(IPackageService)) is ICodeDomPackageService packageService)
			{
				packageService.RunInSystemAwareDpiScope(() => host = new DesignerActionPanelHost(_serviceProvider));
			}
			else
			{
				if (_serviceProvider.GetService(typeof(ICodeDomPackageService)) is ICodeDomPackageService codeDomPackageService)
				{
					codeDomPackageService.RunInSystemAwareDpiScope(() => host = new DesignerActionPanelHost(_serviceProvider));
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
			if (_designerActionPanelHost != null)
			{
				_designerActionPanelHost.Dispose();
				// Clearing the field lets a later DesignerActionPanelHost access build a fresh
				// host.
				_designerActionPanelHost = null;
			}
		}
	}
}
