using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GrapeCity.Enterprise.Data.DataEngine
{
    /// <summary>
    /// Shared empty dictionaries that cannot be changed. Written from its callers.
    /// </summary>
    public static class EmptyDictionaries
    {
        public static IDictionary<TKey, TValue> Empty<TKey, TValue>() => Holder<TKey, TValue>.Instance;

        private static class Holder<TKey, TValue>
        {
            public static readonly IDictionary<TKey, TValue> Instance = new ReadOnlyDictionary<TKey, TValue>(new Dictionary<TKey, TValue>());
        }
    }
}
