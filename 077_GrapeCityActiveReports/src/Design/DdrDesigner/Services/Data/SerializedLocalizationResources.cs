/*
 * Holds translation tables keyed first by language and then by string key, and merges another set
 * into this one key by key. The indexer can only replace a whole language's table; reading happens
 * by enumerating language/table pairs, which is how Merge walks its argument. The class is marked
 * serializable.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data {
    [Serializable]
    internal sealed class SerializedLocalizationResources : IEnumerable<KeyValuePair<string,Dictionary<string, string>>>
    {
        readonly Dictionary<string, Dictionary<string, string>> _dic =
            new Dictionary<string, Dictionary<string, string>>();

        public SerializedLocalizationResources()
        {}

        public int Count { get { return _dic.Count; } }

        /// <summary>
        /// Write-only indexer that stores the given dictionary reference as is, replacing any table
        /// already held for that language.
        /// </summary>
        public Dictionary<string, string> this[string language]
        {
            set { _dic[language] = value; }
        }

        public void Merge(SerializedLocalizationResources other)
        {
            // A null or empty argument leaves this instance unchanged.
            if (other == null || other.Count == 0)
                return;

            foreach (var cultures in other)
            {
                string culture = cultures.Key;
                Dictionary<string, string> translations;

                // An existing table for the culture is reused, so its keys that are absent from
                // the other set survive. Otherwise a fresh table is added, so the other set's
                // inner dictionary is not shared.
                if (_dic.ContainsKey(culture))
                {
                    translations = _dic[culture];
                }
                else
                {
                    translations = new Dictionary<string, string>();
                    _dic[culture] = translations;
                }

                foreach (var translation in cultures.Value)
                {
                    // Indexer assignment overwrites, so on a duplicate key the incoming value
                    // wins. Example: this has en {a:1, b:2} and other has en {b:3}, which gives en
                    // {a:1, b:3}.
                    translations[translation.Key] = translation.Value;
                }
            }
        }

        #region IEnumerable<KeyValuePair<string,Dictionary<string,string>>> Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<KeyValuePair<string, Dictionary<string, string>>> GetEnumerator()
        {
            // Returns the live dictionary enumerator, so changing this instance during enumeration
            // throws, as with any Dictionary.
            return _dic.GetEnumerator();
        }

        #endregion
    }
}
