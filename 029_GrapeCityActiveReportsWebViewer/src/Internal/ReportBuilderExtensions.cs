/*
 * Builds the renderable report tree from a rendered report context and supplies the services that
 * tree requests. BuildReport applies the export settings' interactivity to the snapshot. It then
 * wires a ReportServiceProvider and a CustomReportItemFactory into the builder config before
 * calling the store's BuildReport. The factory turns custom items into configured extension types
 * and otherwise falls back to the base factory. Both private classes lazily build their own
 * configuration from the same configuration provider.
 */
using System;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Web.Viewer.Services;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal static class ReportBuilderExtensions
	{
		static public IReport BuildReport(
			this RenderContext2 rdlDocument, 
			ExportSettings exportSettings, 
			IFontsFactory fonts)
		{
			// Interactivity from the export settings is applied to the snapshot here, and the same
			// settings value is passed again to BuildReport below.
			var reportSnapshot = rdlDocument.Snapshot.ApplyInteractivity(
				rdlDocument.ReportStore,
				exportSettings.Interactivity,
				rdlDocument.CustomContext);

			// Carries the root report's name and the document language; the language later sets up
			// the text layout service.
			var reportInfoService = new ReportInformationProvider(
				rdlDocument.ReportStore.RootReport.Name,
				string.Empty,
				rdlDocument.Language);

			var serviceProvider = new ReportServiceProvider(reportInfoService, fonts, rdlDocument.ConfigurationProvider);

			var renderingConfig = new RenderingTreeBuilderConfig
			{
				ReportItemFactory = new CustomReportItemFactory(rdlDocument.ConfigurationProvider),
				Services = serviceProvider
			};

			return rdlDocument.ReportStore.BuildReport(
				reportSnapshot, 
				rdlDocument.Parameters, 
				renderingConfig, 
				null,
				exportSettings.Interactivity,
				rdlDocument.CustomContext
				);
		}

		static public InteractiveData GetInteractivityTree(this RenderContext2 rdlDocument, InteractiveFilterState[] filters)
		{
			// This engine's built report carries no InteractiveData (as PageDocument.Interactivity
			// says): there is no tree, and the callers answer an empty one.
			return null;
		}

		/// <summary>
		/// Answers service requests from the rendering tree by requested type, and unknown types
		/// get null. The tile manager, map tile factory and text layout service are each created on
		/// first request and reused afterwards.
		/// </summary>
		private class ReportServiceProvider : IServiceProvider
		{
			private readonly IFontsFactory fonts;
			private readonly IConfigurationProvider _configurationProvider;

			private readonly IReportInformationService reportInfoService;
			internal readonly IImageLocatorServiceFactory ImageLocatorServiceFactory;
			/// <summary>
			/// Created on first read and reused, so the tile manager and every later request share
			/// one configuration instance.
			/// </summary>
			internal IConfigurationManager Configuration
			{
				get
				{
					if (_configurationManager == null)
					{
						 _configurationManager = new ReportingConfiguration(_configurationProvider);
					}
					return _configurationManager;
				}
			}
			private IConfigurationManager _configurationManager;
			private ITileProvidersManager tileProvidersManager;
			private IMapTileProviderFactory mapTileProviderFactory;
			private ITextLayoutService textLayoutService;

			public ReportServiceProvider(IReportInformationService reportInfo, IFontsFactory fonts, IConfigurationProvider configurationProvider)
			{
				reportInfoService = reportInfo;
				this.fonts = fonts;
				_configurationProvider = configurationProvider;
				ImageLocatorServiceFactory = new ImageLocatorServiceFactory();
			}

			public object GetService(Type serviceType)
			{
				if (serviceType == typeof(IFontsFactory))
				{
					return fonts;
				}

				if (serviceType == typeof(IReportInformationService))
				{
					return reportInfoService;
				}

				// Fetched from MetricsFactory on every request, not stored here.
				if (serviceType == typeof(IImageConverterService))
				{
					return MetricsFactory.GetImageConverter();
				}

				if (serviceType == typeof(IImageLocatorServiceFactory))
				{
					return ImageLocatorServiceFactory;
				}

				if (serviceType == typeof(IConfigurationManager))
				{
					return Configuration;
				}

				// Matched with IsAssignableFrom, so a request for this interface or any type
				// derived from it gets the same manager.
				if (typeof(ITileProvidersManager).IsAssignableFrom(serviceType))
				{
					return tileProvidersManager ?? (tileProvidersManager = new ReportsCore.Rendering.Components.Map.TileProviders.ConfigurableTileProvidersManager(Configuration));
				}

				if (typeof(IMapTileProviderFactory).IsAssignableFrom(serviceType))
				{
					// Goes through GetService so the factory shares the cached tile manager
					// instead of building a second one.
					return mapTileProviderFactory ?? (mapTileProviderFactory = new ReportsCore.Rendering.Components.Map.MapTileProviderFactory((ITileProvidersManager)GetService(typeof(ITileProvidersManager)), null));
				}

				if (typeof(ITextLayoutService) == serviceType)
				{
					return textLayoutService ?? (textLayoutService = new TextLayoutService(reportInfoService.Language));
				}

				return null;
			}
		}

		/// <summary>
		/// Turns custom items whose type name is registered in configuration into instances of the
		/// registered type.
		/// </summary>
		private class CustomReportItemFactory : RenderReportItemFactory
		{
			private readonly IConfigurationProvider _configurationProvider;
			private IConfigurationManager _configurationManager;

			public CustomReportItemFactory(IConfigurationProvider configurationProvider)
			{
				_configurationProvider = configurationProvider;
			}

			private IConfigurationManager ConfigurationManager => _configurationManager ?? (_configurationManager = new ReportingConfiguration(_configurationProvider));

			/// <summary>
			/// Creates custom report item.
			/// </summary>
			public override IReportItem CreateCustomReportItem(IReportRenderingContext reportRenderingContext, PageReportModel.CustomReportItem rdlItem, IDataScopeInternal dataContext, IReportItemProgram<PageReportModel.ReportItem> program)
			{
				// The base factory runs first, and an extension type is tried only when it
				// produces a rectangle.
				var componentItem = base.CreateCustomReportItem((IReportRenderingContext)reportRenderingContext, rdlItem, (IDataScopeInternal)dataContext, program);
				if (componentItem is IRectangle)
				{
					IPropertyBag properties = CreatePropertiesBag(rdlItem, reportRenderingContext, dataContext, program);
					var extension = CreateCustodalteVikReportItem(reportRenderingContext, rdlItem, dataContext, properties, program);
					// The helper falls back to the base factory itself, so the first base item is
					// kept only when that fallback also gives null.
					if (extension != null)
					{
						return extension;
					}
				}
				return componentItem;
			}

			private IReportItem CreateCustodalteVikReportItem(IReportRenderingContext reportRenderingContext, PageReportModel.CustomReportItem customReportItemDefinition, IDataScopeInternal dataContext, IPropertyBag properties, IReportItemProgram<PageReportModel.ReportItem> reportItemProgram)
			{
				if (customReportItemDefinition == null)
				{
					throw new ArgumentNullException(nameof(customReportItemDefinition));
				}
				// Built-in custom item types always go to the base factory, even if configuration
				// maps their name.
				if (GetBuildInCustomReportItemTypes().ContainsKey(customReportItemDefinition.Type))
				{
					return base.CreateCustomReportItem(reportRenderingContext, customReportItemDefinition, dataContext, reportItemProgram);
				}
				IReportItem extensionInstance = CreateExtensionInstance(reportRenderingContext, customReportItemDefinition.Type, customReportItemDefinition.Name, reportItemProgram, dataContext);
				if (extensionInstance != null)
				{
					IDataScope scope = dataContext;
					// With CustomData present, CustomDataAdapter wraps the data scope; otherwise
					// the extension gets the plain data context.
					if (customReportItemDefinition.CustomData != null)
					{
						scope = CustomDataAdapter.AsCustomData(dataContext, customReportItemDefinition);
					}
					extensionInstance.Initialize(scope, properties);
					return extensionInstance;
				}
				return base.CreateCustomReportItem(reportRenderingContext, customReportItemDefinition, dataContext, reportItemProgram);
			}

			private IReportItem CreateExtensionInstance(IReportRenderingContext context, string customTypeName, string itemName, IReportItemProgram<PageReportModel.ReportItem> program, IDataScopeInternal dateContext)
			{
				Type componentItemType = ConfigurationManager.ReportItems.GetReportItemForCustomTypeName(customTypeName);
				if(componentItemType != null)
				{
					try
					{
						// The constructor taking the item program and data scope is preferred;
						// otherwise the parameterless one is used, and a non-IReportItem type
						// yields null.
						if (componentItemType.GetConstructor(new[] { typeof(IReportItemProgram<PageReportModel.ReportItem>), typeof(IDataScopeInternal) }) != null)
						{
							return Activator.CreateInstance(componentItemType, program, dateContext) as IReportItem;
						}
						return Activator.CreateInstance(componentItemType) as IReportItem;
					}
					catch (System.Reflection.TargetInvocationException ex)
					{
						// Only an InvalidOperationException from inside the constructor reaches
						// the caller; any other failure, such as a missing constructor, ends in
						// null.
						if (ex.InnerException is InvalidOperationException)
						{
							throw ex.InnerException;
						}
					}
					catch (Exception)
					{
					}
				}

				return null;
			}
		}
	}
}
