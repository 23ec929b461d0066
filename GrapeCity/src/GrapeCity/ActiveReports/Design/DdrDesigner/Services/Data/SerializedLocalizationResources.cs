/*
 * Holds localization resources as a map from a language key to a dictionary of resource strings,
 * and is marked serializable so the whole map can be carried as one object. Callers set one
 * language at a time through the write-only indexer and fold in other instances with Merge.
 * Enumeration hands out the language entries straight from the inner dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data
{
    [Serializable]
    internal sealed class SerializedLocalizationResources : IEnumerable<KeyValuePair<string, Dictionary<string, string>>>
    {
        private readonly Dictionary<string, Dictionary<string, string>> _dic = new Dictionary<string, Dictionary<string, string>>();

        public SerializedLocalizationResources() { }

        public int Count => _dic.Count;

        /// <summary>
        /// Write-only. Assigning replaces the whole entry for that language with the given
        /// dictionary object rather than merging into it, so later changes through that reference
        /// show up here.
        /// </summary>
        public Dictionary<string, string> this[string language]
        {
            set
            {
                _dic[language] = value;
            }
        }

        public void Merge(SerializedLocalizationResources a)
        {
            // Null or empty input leaves the map untouched.
            if (a == null || a.Count == 0)
                return;

            foreach (KeyValuePair<string, Dictionary<string, string>> langAndResources in a)
            {
                string language = langAndResources.Key;
                Dictionary<string, string> resources;
                // A language missing here gets a fresh dictionary, so the incoming dictionary
                // object is never shared with the source instance.
                if (_dic.ContainsKey(language))
                {
                    resources = _dic[language];
                }
                else
                {
                    resources = new Dictionary<string, string>();
                    _dic[language] = resources;
                }

                foreach (KeyValuePair<string, string> kv in langAndResources.Value)
                {
                    // The incoming value wins on key clashes. Existing keys that the source lacks
                    // are kept.
                    resources[kv.Key] = kv.Value;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<KeyValuePair<string, Dictionary<string, string>>> GetEnumerator()
        {
            return _dic.GetEnumerator();
        }
    }
}
