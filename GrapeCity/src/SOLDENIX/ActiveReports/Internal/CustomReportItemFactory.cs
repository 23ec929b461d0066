#if allrendering
using System;
using System.Reflection;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.FormattedText;

namespace GrapeCity.ActiveReports.Internal
{
    // Specify the default IReportItemFactory
    internal class CustomReportItemFactory : RenderReportItemFactory
    {
        #region Static Fields

        public static CustomReportItemFactory Instance
            = new CustomReportItemFactory();

        #endregion

        static CustomReportItemFactory()
        {
            FormattedTextException.SpecifyErrorMessage(CommonResources.HtmlBodyNodeNotFound);
        }

        public override IReportItem CreateCustomReportItem(IReportRenderingContext report, CustomReportItem customReportItemDefinition, IDataScopeInternal dataScope, IReportItemProgram<ReportItem> itemProgram)
        {
            IPropertyBag propertiesBag = CreatePropertiesBag(customReportItemDefinition, report, dataScope, itemProgram);
            return ConstructCustomReportItem(report, customReportItemDefinition, dataScope, propertiesBag, itemProgram);
        }

        protected override string GetResource(ResourceType resourceType, IReportItemProgram<ReportItem> itemProgram)
        {
            switch (resourceType)
            {
                case ResourceType.TocLicenseBanner:
                    return string.Format(CommonResources.TocLicenseBanner, ProductInfo.MajorVersion, "sales@vendor.example");
                case ResourceType.MapLicenseBanner:
                    return string.Format(CommonResources.MapLicenseBanner, ProductInfo.MajorVersion, "sales@vendor.example");
                case ResourceType.BarcodeFitError:
                    return CommonResources.ErrBarcodeFit;
                default:
                    return base.GetResource(resourceType, itemProgram);
            }
        }

        private IReportItem ConstructCustomReportItem(IReportRenderingContext report, CustomReportItem customReportItemDefinition,
                                                      IDataScopeInternal dataScope, IPropertyBag propertiesBag, IReportItemProgram<ReportItem> itemProgram)
        {
            if (customReportItemDefinition == null)
                throw new ArgumentNullException("customReportItemDefinition");

            IConfigurationManager configurationManager = ResolveConfigurationManager(report, false);
            if (GetBuildInCustomReportItemTypes().ContainsKey(customReportItemDefinition.Type))
            {
                return base.CreateCustomReportItem(report, customReportItemDefinition, dataScope, itemProgram);
            }

            var item = CreateCustomReportItem(report, configurationManager, customReportItemDefinition.Type, customReportItemDefinition.Name, itemProgram, dataScope);
            if (item != null)
            {
                IDataScope cur = dataScope;
                if (customReportItemDefinition.CustomData != null)
                {
                    cur = CustomDataAdapter.AsCustomData(dataScope, customReportItemDefinition);
                }

                item.Initialize(cur, propertiesBag);
                return item;
            }

            return base.CreateCustomReportItem(report, customReportItemDefinition, dataScope, itemProgram);
        }

        private static IConfigurationManager ResolveConfigurationManager(IServiceProvider services, bool useDefaultConfigProvider)
        {
            IConfigurationManager configurationManager = services.GetService(typeof(IConfigurationManager)) as IConfigurationManager;
            if (configurationManager == null)
            {
                var configurationProvider = services.GetService(typeof(IConfigurationProvider)) as IConfigurationProvider;
                if (configurationProvider == null && useDefaultConfigProvider)
                    configurationProvider = new DefaultConfigurationProvider();

                if (configurationProvider != null)
                {
                    configurationManager = new ReportingConfiguration(configurationProvider);
                    var container = services.GetService(typeof(IServiceContainer)) as IServiceContainer;
                    if (container != null)
                    {
                        container.AddService(typeof(IConfigurationManager), configurationManager);
                    }
                }
            }

            return configurationManager;
        }

        private static IReportItem CreateCustomReportItem(IReportRenderingContext report, IConfigurationManager configurationManager,
                                                      String typeName,
                                                      String nodeName,
                                                      IReportItemProgram<ReportItem> itemProgram,
                                                      IDataScopeInternal dataScope)
        {
            IReportItem customReportItem = null;
            Type customReportItemType = null;

            if (configurationManager != null)
            {
                customReportItemType = configurationManager.ReportItems.GetReportItemForCustomTypeName(typeName);
            }

            if (customReportItemType != null)
            {
                try
                {
                    if (customReportItemType.GetConstructor(
                                new[] { typeof(IReportItemProgram<ReportItem>), typeof(IDataScopeInternal) }) != null)
                    {
                        customReportItem = Activator.CreateInstance(customReportItemType,
                            new object[] { itemProgram, dataScope }) as IReportItem;
                    }
                    else
                    {
                        customReportItem = Activator.CreateInstance(customReportItemType, new object[] { }) as IReportItem;
                    }
                }
                catch (TargetInvocationException exc)
                {
                    if (exc.InnerException is InvalidOperationException)
                    {
                        throw (InvalidOperationException)exc.InnerException;
                    }
                }
                catch (Exception)
                {
                }
            }

            return customReportItem;
        }
    }
}
#endif
