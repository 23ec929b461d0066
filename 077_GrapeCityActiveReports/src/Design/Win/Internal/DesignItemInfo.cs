/*
 * Holds the type, services, position, size and name of an item being placed in the designer, and
 * hands them out as a ControlMoveInfo on request. All values are fixed at construction.
 * GetItemInfoContext is the only way they leave the object.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class DesignItemInfo : IItemInfoContextProvider
    {
        private readonly Type _type;
        private readonly BehaviorService _behaviorService;
        private readonly IServiceProvider _serviceProvider;
        private readonly DesignPoint _designPoint;
        private readonly DesignSize _designSize;
        private readonly string _name;
        /// <summary>
        /// Chains to the three-argument constructor first and then overwrites the point, size and
        /// name that it set to their empty defaults.
        /// </summary>
        public DesignItemInfo(Type type, BehaviorService behaviorService, IServiceProvider serviceProvider, DesignPoint designPoint, DesignSize designSize, string name) : this(type, behaviorService, serviceProvider)
        {
            _designPoint = designPoint;
            _designSize = designSize;
            _name = name;
        }
        /// <summary>
        /// Callers that know no position or size get DesignPoint.Empty, DesignSize.Empty and an
        /// empty name, never nulls.
        /// </summary>
        public DesignItemInfo(Type type, BehaviorService behaviorService, IServiceProvider serviceProvider)
        {
            _type = type;
            _behaviorService = behaviorService;
            _serviceProvider = serviceProvider;
            _designPoint = DesignPoint.Empty;
            _designSize = DesignSize.Empty;
            _name = string.Empty;
        }
        /// <summary>
        /// Builds a new ControlMoveInfo on every call from the stored fields, so each caller gets
        /// its own object.
        /// </summary>
        public ControlMoveInfo GetItemInfoContext()
        {
            return new ControlMoveInfo()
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
