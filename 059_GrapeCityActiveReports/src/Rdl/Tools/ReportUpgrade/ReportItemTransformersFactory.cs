/*
 * A shared registry that maps report item types to transformers, each created lazily on first
 * request. Lookups use the item's exact runtime type, so an item whose type was never registered
 * gets null.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Concurrent;

namespace GrapeCity.ActiveReports.Rdl.Tools.ReportUpgrade
{
    public static class ReportItemTransformersFactory
    {
        /// <summary>
        /// Lazy in thread-safe mode runs each creation function at most once, even under concurrent
        /// lookups.
        /// </summary>
        private static ConcurrentDictionary<Type, Lazy<IReportItemTransformer>> _transformers = new ConcurrentDictionary<Type, Lazy<IReportItemTransformer>>();

        public static void Register(Type type, Func<IReportItemTransformer> getTransformer)
        {
            if (getTransformer == null)
                throw new ArgumentNullException(nameof(getTransformer), "The function to create a transformer cannot be null.");

            // The first registration for a type wins; any later registration for the same type is
            // silently ignored.
            if (!_transformers.ContainsKey(type))
                _transformers.TryAdd(type, new Lazy<IReportItemTransformer>(getTransformer, true));
        }

        internal static void Reset()
        {
            _transformers.Clear();
        }

        public static IReportItemTransformer GetTransformer(ReportItem item)
        {
            // A null item gives null instead of throwing.
            return item == null ? null : GetTransformer(item.GetType());
        }

        private static IReportItemTransformer GetTransformer(Type transformerType)
        {
            if (!_transformers.TryGetValue(transformerType, out var factory))
                return null;

            return factory.Value;
        }
    }
}
