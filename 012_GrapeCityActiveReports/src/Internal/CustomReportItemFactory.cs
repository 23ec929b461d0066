/*
 * Builds report items for custom report item definitions during rendering, extending the base
 * rendering factory. CreateCustomReportItem first builds the item's property bag, then
 * ConstructCustomReportItem chooses between the base factory's built-in types and a type
 * registered in the reporting configuration. The configuration is found through the rendering
 * context's services, and the registered type is created by reflection. An item created from the
 * configuration is initialized with its data scope and properties; when none can be made, the base
 * factory handles the definition. GetResource supplies a few banner and error texts and passes
 * every other kind to the base.
 */
#region Imports

using System;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using IDataScope = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDataScope;
using IPropertyBag = GrapeCity.ActiveReports.Extensibility.Rendering.IPropertyBag;
using IReportItem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem;

#endregion // Imports

namespace GrapeCity.ActiveReports.Internal
{
    // Summary:
    //     A factory class for creation the report items with using the rendering model.
    internal class CustomReportItemFactory : RenderReportItemFactory
    {
        /// <summary>
        /// A shared report item factory instance.
        /// </summary>
        public static readonly CustomReportItemFactory Instance;

        /// <summary>
        /// Runs once before first use: it creates the shared Instance and registers the common
        /// resource text as the message FormattedTextException reports, so that message is set
        /// before any rendering goes through this factory.
        /// </summary>
        static CustomReportItemFactory()
        {
            Instance = new CustomReportItemFactory();

            FormattedText.FormattedTextException.SpecifyErrorMessage(ReportsCore.AssemblyResources.CommonResources.HtmlBodyNodeNotFound);
        }
        
        /// <summary>
        /// Initializes CustomControl instances.
        /// </summary>
        /// <param name="reportRenderingContext">Report rendering context.</param>
        /// <param name="rdlItem">CustomReportItem definition.</param>
        /// <param name="dataContext">Data context.</param>
        /// <param name="program">Report item program leading rendering of CustomReportItem by invariant parameters.</param>
        /// <returns>
        /// Returns CustomReportItem instance.
        /// </returns>
        public override IReportItem CreateCustomReportItem(
            IReportRenderingContext reportRenderingContext,
            CustomReportItem rdlItem,
            IDataScopeInternal dataContext,
            IReportItemProgram<ReportItem> program)
        {
            // The bag is built before the source of the item is chosen, but only an item created
            // from the configuration receives it; the base factory calls below are not given this
            // bag.
            IPropertyBag reportItemProperties = CreatePropertiesBag(rdlItem, reportRenderingContext, dataContext, program);

            return ConstructCustomReportItem(reportRenderingContext, rdlItem, dataContext, reportItemProperties, program);
        }

        protected override string GetResource(ResourceType resourceType, IReportItemProgram<ReportItem> program)
        {
            // Only three resource kinds are answered here, and any other kind goes to the base
            // implementation.
            switch (resourceType)
            {
                case ResourceType.TocLicenseBanner:
                    // Fills the banner's placeholders in order with the product major version, an
                    // empty string and two fixed contact strings.
                    return string.Format(
                        CommonResources.TocLicenseBanner,
                        ProductInfo.MajorVersion,
                        "",
                        "sales@vendor.example",
                        "support.vendor.example/my-account/my-support");
                case ResourceType.MapLicenseBanner:
                    return string.Format(
                        CommonResources.MapLicenseBanner,
                        ProductInfo.MajorVersion,
                        "",
                        "sales@vendor.example",
                        "support.vendor.example/my-account/my-support");
                case ResourceType.BarcodeFitError:
                    return CommonResources.ErrBarcodeFit;
                default:
                    return base.GetResource(resourceType, program);
            }
        }


        /// <summary>
        /// Order of choice: a type the base factory lists as built in wins, then a type mapped in
        /// the configuration, and the base factory is the fallback when the configured lookup
        /// yields null. The calls use base.CreateCustomReportItem explicitly, so the public
        /// override is not re-entered. A null definition throws ArgumentNullException.
        /// </summary>
        IReportItem ConstructCustomReportItem(IReportRenderingContext renderingContext, CustomReportItem customReportItemDefinition, IDataScopeInternal context, IPropertyBag reportItemProperties, IReportItemProgram<ReportItem> program)
        {
            if (customReportItemDefinition == null)
                throw new ArgumentNullException(nameof(customReportItemDefinition));

            // Passing false means no default provider is created, so configManager is null when
            // the context offers neither a manager nor a provider; the static creator then finds
            // no type and returns null.
            IConfigurationManager configManager = ResolveConfigurationManager(renderingContext, false);

            // Built-in types are matched by the definition's Type string against the keys of the
            // base factory's table.
            if (GetBuildInCustomReportItemTypes().Keys.Contains(customReportItemDefinition.Type))
            {
                return base.CreateCustomReportItem(renderingContext, customReportItemDefinition, context, program);
            }

            var reportItem = CreateCustomReportItem(renderingContext, configManager,
                customReportItemDefinition.Type,
                customReportItemDefinition.Name, program, context);

            // Null here covers an unmapped type, an object that is not an IReportItem and most
            // constructor failures.
            if (reportItem != null)
            {
                IDataScope customDataScope = context;

                // When the definition carries CustomData, the item sees that data through an
                // adapter over the current scope instead of the scope itself.
                if (customReportItemDefinition.CustomData != null)
                {
                    customDataScope = CustomDataAdapter.AsCustomData(context, customReportItemDefinition);
                }
                reportItem.Initialize(customDataScope, reportItemProperties);
                return reportItem;
            }

            return base.CreateCustomReportItem(renderingContext, customReportItemDefinition, context, program);
        }


        /// <summary>
        /// Looks for an IConfigurationManager service first. Failing that, it wraps an
        /// IConfigurationProvider service, or a new DefaultConfigurationProvider when the flag
        /// allows, in a ReportingConfiguration. That manager is registered in the context's service
        /// container, when one is offered, so later lookups on the same context get it directly.
        /// Returns null when nothing is found and the fallback is off.
        /// </summary>
        static IConfigurationManager ResolveConfigurationManager(IServiceProvider context, bool fallbackDefaultConfigProvider)
        {
            //At first consider IConfigurationManager instance.
            var configManager = context.GetService(typeof(IConfigurationManager)) as IConfigurationManager;

            if (configManager == null)
            {
                // Obtain IConfigurationProvider instance.
                var configProvider = context.GetService(typeof(IConfigurationProvider)) as IConfigurationProvider;

                if (configProvider == null && fallbackDefaultConfigProvider)
                    configProvider = new DefaultConfigurationProvider();

                if (configProvider != null)
                {
                    configManager = new ReportingConfiguration(configProvider);
                    var serviceContainer = context.GetService(typeof(Core.Rendering.IServiceContainer)) as Core.Rendering.IServiceContainer;
                    if (serviceContainer != null)
                    {
                        serviceContainer.AddService(typeof(IConfigurationManager), configManager);
                    }
                }
            }

            return configManager;
        }

        /// <summary>
        /// Maps the custom type name to a CLR type through the configuration and creates it by
        /// reflection. A constructor taking the item program and the data scope is preferred;
        /// otherwise the parameterless constructor is used. The as cast turns an object that does
        /// not implement IReportItem into null.
        /// </summary>
        static IReportItem CreateCustomReportItem(IReportRenderingContext renderingContext, IConfigurationManager configManager, string type, string name, IReportItemProgram<ReportItem> program, IDataScopeInternal context)
        {
            IReportItem result = null;

            Type reportItemType = null;
            if (configManager != null)
            {
                reportItemType = configManager.ReportItems.GetReportItemForCustomTypeName(type);
            }


            if (reportItemType != null)
            {
                // Only an InvalidOperationException thrown inside the constructor escapes,
                // rethrown unwrapped. Every other failure, including a type with no parameterless
                // constructor, is swallowed and leaves result null, so the caller falls back to
                // the base factory.
                try
                {
                    if (reportItemType.GetConstructor(new[]{ typeof(IReportItemProgram<ReportItem>), typeof(IDataScopeInternal)}) != null)
                    {
                        result = Activator.CreateInstance(reportItemType, program, context) as IReportItem;
                    }
                    else
                    {
                        result = Activator.CreateInstance(reportItemType) as IReportItem;
                    }
                    
                }
                catch (TargetInvocationException exc)
                {
                    // Problems with constructing a report item come from its custom code.
                    // Most of them derive from InvalidOperationException,
                    // so propagate them as is instead of wrapped.
                    if (exc.InnerException is InvalidOperationException)
                        throw exc.InnerException;
                }
                catch (Exception)
                {
                }
            }
            return result;
        }
    }
}
