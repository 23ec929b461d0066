/*
 * Supplies an item placement context built from values fixed at construction. The short
 * constructor sets the type and services and leaves position, size and name empty. The full
 * constructor chains to it first and then overwrites those three. GetItemInfoContext copies the
 * stored fields into a new context on each call.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ItemInfoContextProviders
{
    using ItemInfoContext = GrapeCity.ActiveReports.Design.Win.Internal.ControlPlacementInfo;
    /// <summary>
    /// Provides the basic item information (object type, ...).
    /// </summary>
    internal sealed class DefaultItemInfoContextProvider : IItemInfoContextProvider
    {
        private readonly Type _type;
        private readonly BehaviorService _behaviorService;
        private readonly IServiceProvider _serviceProvider;

        private readonly DesignPoint _designPoint;
        private readonly DesignSize _designSize;
        private readonly string _name;

        /// <summary>
        /// The chained call runs first, so the values assigned here replace the Empty defaults it
        /// set.
        /// </summary>
        public DefaultItemInfoContextProvider(Type type, BehaviorService behaviorService, IServiceProvider serviceProvider, DesignPoint designPoint, DesignSize designSize, string name)
            : this(type, behaviorService, serviceProvider)
        {
            _designPoint = designPoint;
            _designSize = designSize;
            _name = name;
        }

        /// <summary>
        /// Position and size start as Empty and the name as an empty string, so a context built
        /// from this constructor carries only the type and the services.
        /// </summary>
        public DefaultItemInfoContextProvider(Type type, BehaviorService behaviorService, IServiceProvider serviceProvider)
        {
            _type = type;
            _behaviorService = behaviorService;
            _serviceProvider = serviceProvider;
            _designPoint = DesignPoint.Empty;
            _designSize = DesignSize.Empty;
            _name = string.Empty;
        }

        /// <summary>
        /// Each call returns a new context object, but the behavior service and service provider
        /// references are shared with the provider.
        /// </summary>
        public ItemInfoContext GetItemInfoContext()
        {
            return new ItemInfoContext
            {
                BehaviorService = _behaviorService,
                ObjectType = _type,
                DesignPoint = _designPoint,
                ServiceProvider = _serviceProvider,
                DesignSize = _designSize,
                Name = _name
            };
        }
    }
}
