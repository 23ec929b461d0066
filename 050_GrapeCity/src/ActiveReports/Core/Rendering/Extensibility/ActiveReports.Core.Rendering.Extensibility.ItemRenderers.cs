/*
 * Keeps a process-wide registry of report item factories under two keys: the definition type,
 * which is the report model class, and the component type, which is the built item class. Register
 * fills both maps. Lookups by definition type drive item creation, query building, expression
 * listing and program creation. GetRenderer serves renderers for items that are already built.
 * Each entry is a Lazy, so a factory is built on its first lookup rather than at registration, and
 * a missing registration yields null rather than an exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Extensibility
{
	using DataRegion = GrapeCity.ActiveReports.PageReportModel.DataRegion;
    /// <summary>
    /// Contains ReportItem factories and methods to call them
    /// </summary>
    public static class ReportItemsFactories
    {
        /// <summary>
        /// Both maps match on the exact runtime type from GetType(), so a subclass of a registered
        /// type finds no factory.
        /// </summary>
        private static ConcurrentDictionary<Type, Lazy<IReportItemFactory>> _factoriesByDef = new();
        private static ConcurrentDictionary<Type, Lazy<IReportItemFactory>> _factoriesByComp = new();

        /// <summary>
        /// The first registration for a definition type wins; later calls with the same type return
        /// early and leave both maps unchanged. Each map gets its own Lazy around getFactory, so
        /// the delegate can run once per map.
        /// </summary>
        public static void Register(Type definitionType, Type componentType, Func<IReportItemFactory> getFactory)
        {
            if (definitionType == null)
                throw new ArgumentOutOfRangeException(nameof(definitionType), "The DefinitionType is required.");
            if (_factoriesByDef.ContainsKey(definitionType))
                return;

            _factoriesByDef.TryAdd(definitionType, new Lazy<IReportItemFactory>(getFactory));
            _factoriesByComp.TryAdd(componentType, new Lazy<IReportItemFactory>(getFactory));
        }

#pragma warning disable CS0436 // Type conflicts with imported type
        /// <summary>
        /// Empties both maps; every lookup then returns null until types are registered again.
        /// </summary>
        internal static void Reset()
        {
            _factoriesByDef.Clear();
            _factoriesByComp.Clear();
        }
#pragma warning restore CS0436 // Type conflicts with imported type

        /// <summary>
        /// Returns renderer by item cast. Use it after item creation.
        /// </summary>
        public static TRenderer? GetDefinitionRenderer<TRenderer>(ReportItem? item) where TRenderer : class
        {
            if (item == null)
                return null;
            return GetDefinitionFactory(item.GetType()) as TRenderer;
        }

        /// <summary>
        /// Returns Renderer by type. Use it with "GetDefinitionRenderer" to get uniformed renderers
        /// </summary>
        public static TRenderer? GetRenderer<TRenderer>(IReportItem item) where TRenderer : class, IRenderer
        {
            if (item == null)
                return null;
            // Any exception from the factory lookup or from the factory's GetRenderer is swallowed
            // and reported as null, the same result as an unregistered type.
            try
            {
                return GetComponentFactory(item.GetType())?.GetRenderer<TRenderer>(item);
            }
            catch
            {
                return default;
            }
        }

        /// <summary>
        /// Returns null when no factory is registered for the item's definition type; the three
        /// methods below follow the same null-on-miss rule.
        /// </summary>
        internal static IReportItem? CreateReportItem(ReportItem rdlItem, IReportItemProgram<ReportItem> program, IDataScopeInternal context)
        {
            var factory = GetDefinitionFactory(rdlItem.GetType());
            if (factory == null)
                return null;
            return factory.CreateItem(program, context);
        }

        internal static Region? BuildQuery(Context ctx, DataRegion item)
        {
            var factory = GetDefinitionFactory(item.GetType());
            if (factory == null)
                return null;
            return factory.BuildQuery(ctx, item);
        }

        internal static IEnumerable<ExpressionInfo>? GetItemExpressions(ReportItem item)
        {
            var factory = GetDefinitionFactory(item.GetType());
            if (factory == null)
                return null;
            return factory.GetItemExpressions(item);
        }

        internal static IReportItemProgram<ReportItem>? CreateProgram(IProgramServices services, ReportItem item, Content content)
        {
            var factory = GetDefinitionFactory(item.GetType());
            if (factory == null)
                return null;
            return factory.CreateProgram<ReportItem>(services, item, content);
        }

        private static IReportItemFactory? GetDefinitionFactory(Type definitionType)
        {
            if (!_factoriesByDef.TryGetValue(definitionType, out var lazy))
                return null;
            return lazy.Value;
        }

        private static IReportItemFactory? GetComponentFactory(Type componentType)
        {
            if (!_factoriesByComp.TryGetValue(componentType, out var lazy))
                return null;
            return lazy.Value;
        }
    }
}
