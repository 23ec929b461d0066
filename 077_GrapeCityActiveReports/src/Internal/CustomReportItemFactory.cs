/*
 * Builds the rendering objects for custom report items, extending the base report item factory.
 * CreateCustomReportItem first builds a property bag and then chooses a path. Built-in types go to
 * the base factory. Other types are looked up by custom type name in a configuration manager taken
 * from the rendering context, created by reflection and initialized with the bag and a data scope.
 * When no instance results, the base factory handles the item. It also supplies the license banner
 * and barcode fit texts, and passes every other resource request to the base.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using System.Reflection;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;

namespace GrapeCity.ActiveReports.Internal
{
	internal class CustomReportItemFactory : RenderReportItemFactory
	{
		/// <summary>
		/// Runs once before the class is first used. It fills the shared Instance and sets the
		/// message that FormattedTextException reports when an HTML body node is missing.
		/// </summary>
		static CustomReportItemFactory()
		{
			Instance = new CustomReportItemFactory();
			FormattedTextException.SpecifyErrorMessage(CommonResources.HtmlBodyNodeNotFound);
		}
		
		public static CustomReportItemFactory Instance;

		public override IReportItem CreateCustomReportItem(IReportRenderingContext context, CustomReportItem customReportItemDefinition, IDataScopeInternal parent, IReportItemProgram<ReportItem> customReportItemProgram)
		{
			// The bag is built before dispatch because only a configured item receives it through
			// Initialize. The built-in and fallback paths pass just the program to the base.
			IPropertyBag propertyBag = CreatePropertiesBag(customReportItemDefinition, context, parent, customReportItemProgram);
			return ConstructCustomReportItem(context, customReportItemDefinition, parent, propertyBag, customReportItemProgram);
		}

		protected override string GetResource(ResourceType type, IReportItemProgram<ReportItem> program)
		{
			switch(type)
			{
				case ResourceType.TocLicenseBanner:
					// The TOC and map banner texts have the product major version formatted into
					// them.
					return string.Format(CommonResources.TocLicenseBanner, ProductInfo.MajorVersion, "sales@vendor.example");
				case ResourceType.MapLicenseBanner:
					return string.Format(CommonResources.MapLicenseBanner, ProductInfo.MajorVersion, "sales@vendor.example");
				case ResourceType.BarcodeFitError:
					return CommonResources.ErrBarcodeFit;
			}

			return base.GetResource(type, program);
		}

		private IReportItem ConstructCustomReportItem(IReportRenderingContext context, CustomReportItem customReportItemDefinition, 
			IDataScopeInternal parent, IPropertyBag propertyBag, IReportItemProgram<ReportItem> customReportItemProgram)
		{
			if(customReportItemDefinition == null)
				throw new ArgumentNullException("customReportItemDefinition");

			// Passing false means no default provider is created. When the context offers neither
			// a manager nor a provider, this is null, no type is found and the base factory takes
			// over.
			var serviceResolver = ResolveConfigurationManager(context, false);

			if(GetBuildInCustomReportItemTypes().ContainsKey(customReportItemDefinition.Type))
			{
				return base.CreateCustomReportItem(context, customReportItemDefinition, parent, customReportItemProgram);
			}

			var reportItem = CreateCustomReportItem(context, serviceResolver, customReportItemDefinition.Type, customReportItemDefinition.Name, customReportItemProgram, parent);
			if (reportItem != null)
			{
				// Data defaults to the parent scope. A definition with CustomData gets an adapter
				// over the parent instead.
				IDataScope data = parent;
				if (customReportItemDefinition.CustomData != null)
				{
					data = CustomDataAdapter.AsCustomData(parent, customReportItemDefinition);
				}
				reportItem.Initialize(data, propertyBag);
				return reportItem;
			}
			else
			{
				return base.CreateCustomReportItem(context, customReportItemDefinition, parent, customReportItemProgram);
			}
		}

		private static IConfigurationManager ResolveConfigurationManager(IServiceProvider services, bool createDefaultConfig)
		{
			// An existing manager is preferred. If none exists, one is built from a provider and
			// added to the service container when there is one, so later calls on the same context
			// find it here.
			var config = services.GetService(typeof(IConfigurationManager)) as IConfigurationManager;
			if (config == null)
			{
				var configProvider = services.GetService(typeof (IConfigurationProvider)) as IConfigurationProvider;
				if (configProvider == null && createDefaultConfig)
				{
					configProvider = new DefaultConfigurationProvider();
				}
				if (configProvider != null)
				{
					config = new ReportingConfiguration(configProvider);
					var repSvc = services.GetService(typeof(IServiceContainer)) as IServiceContainer;
					if (repSvc != null)
					{
						repSvc.AddService(typeof(IConfigurationManager), config);
					}
				}
			}
			return config;
		}

		private static IReportItem CreateCustomReportItem(IReportRenderingContext context, IConfigurationManager configManager,
			string customTypeName, string name, IReportItemProgram<ReportItem> program, IDataScopeInternal parent)
		{
			IReportItem reportItem = null;
			Type reportItemType = null;

			if (configManager != null)
			{
				reportItemType = configManager.ReportItems.GetReportItemForCustomTypeName(customTypeName);
			}

			if (reportItemType != null )
			{
				// A type with a constructor taking (IReportItemProgram<ReportItem>,
				// IDataScopeInternal) gets the program and parent scope. Otherwise its
				// parameterless constructor is used. The as cast gives null when the type is not
				// an IReportItem.
				try
				{
					// find constructor that takes reportItemProgram
					if (reportItemType.GetConstructor(new Type[] { typeof(IReportItemProgram<ReportItem>), typeof(IDataScopeInternal) }) != null)
					{
						reportItem = Activator.CreateInstance(reportItemType, new object[] { program, parent}) as IReportItem;
					}
					else
					{
						reportItem = Activator.CreateInstance(reportItemType, null) as IReportItem;
					}
				}
				catch (TargetInvocationException e)
				{
					// throw the inner exception of report item instantiation failed
					if (e.InnerException is System.InvalidOperationException)
					{
						// Only an InvalidOperationException raised inside the constructor escapes.
						// Any other wrapped exception leaves reportItem null.
						throw e.InnerException;
					}
				}
				catch (Exception)
				{
					// silently fail. caller should handle the case that custom report item is null.
				}
			}
			return reportItem;
		}
	}
}
