/*
 * Stores localized string values for a report. A collection keyed by culture holds one resource
 * per culture, and each resource maps keys built as item name, dot, property name to values.
 * Indexing, adding, looking up and removing take a per-instance lock. Cultures are created on
 * demand, so reading one never yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class LocalizationResourceCollection : IEnumerable<KeyValuePair<string, LocalizationResource>>
    {
        private readonly Dictionary<string, LocalizationResource> _resources = new Dictionary<string, LocalizationResource>();
        private readonly object syncRoot = new object();

        internal LocalizationResourceCollection()
        {
        }

        /// <summary>
        /// An unknown culture gets an empty resource that is added and returned. For example,
        /// reading this["fr"] on an empty collection leaves Count at 1.
        /// </summary>
        public LocalizationResource this[string culture]
        {
            get
            {
                LocalizationResource result;
                lock (syncRoot)
                {
                    if (!_resources.TryGetValue(culture, out result))
                    {
                        result = new LocalizationResource();
                        _resources.Add(culture, result);
                    }
                }
                return result;
            }
        }

        internal int Count { get { return _resources.Count; } }

        IEnumerator<KeyValuePair<string, LocalizationResource>> IEnumerable<KeyValuePair<string, LocalizationResource>>.GetEnumerator()
        {
            return _resources.GetEnumerator();
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<string, LocalizationResource>>)this).GetEnumerator();
        }

        internal void RemoveResource(string key)
        {
            lock (syncRoot)
            {
                _resources.Remove(key);
            }
        }
    }

    public sealed class LocalizationResource
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        /// <summary>
        /// Localized resources key format string constant.
        /// Parameter {0} is an item name whose property needs to be localized.
        /// Parameter {1} is a type name of localizable property.
        /// </summary>
        public static readonly string KeyFormat = "{0}.{1}";
        private readonly object syncRoot = new object();

        internal LocalizationResource()
        {
        }

        /// <summary>
        /// Adding an existing key replaces its value; GetResourceValue returns null for a missing
        /// key.
        /// </summary>
        public void AddResourceValue(string key, string value)
        {
            lock (syncRoot)
            {
                _values[key] = value;
            }
        }

        public string GetResourceValue(string key)
        {
            lock (syncRoot)
            {
                return _values.TryGetValue(key, out var result) ? result : null;
            }
        }

        /// <summary>
        /// Matches by the prefix KeyFormat gives with an empty property name. For "TextBox1" the
        /// prefix is "TextBox1.", so "TextBox1.Value" matches but "TextBox10.Value" does not. The
        /// comparison is case-sensitive.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetResourcesByItemName(string itemName)
        {
            lock (syncRoot)
            {
                return _values.Where(x => x.Key.StartsWith(string.Format(KeyFormat, itemName, string.Empty), StringComparison.InvariantCulture));
            }
        }

        public void RemoveResourceValue(string key)
        {
            lock (syncRoot)
            {
                _values.Remove(key);
            }
        }

        internal int Count { get { return _values.Count; } }

        /// <summary>
        /// Returns the underlying dictionary itself, not a copy.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, string>> Data { get { return _values; } }
    }
}
