/*
 * Produces one column name per position from the names found in the data and optional
 * user-supplied names. Custom names win, and source names fill the remaining slots when they are
 * not yet taken. Any slot still open gets its source name, or "Column", followed by a counter that
 * skips names already in use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal static class HeaderNameResolver
    {
        internal const string DefaultFieldName = "Column";

        internal static string[] ResolveNames(IList<string> sourceNames, IList<string> customNames = null)
        {
            IList<string> names;
            // The result length follows customNames when any are given, otherwise sourceNames.
            // With no custom names, an array of nulls stands in so every slot falls through to the
            // source names.
            if (customNames == null || customNames.Count <= 0)
            {
                IList<string> emptyNames = new string[sourceNames.Count];
                names = emptyNames;
            }
            else
            {
                names = customNames;
            }
            customNames = names;
            var result = new string[customNames.Count];
            var usedNames = new HashSet<string>();
            var pendingIndexes = new HashSet<int>();
            for (int index = 0; index < customNames.Count; index++)
            {
                var customName = customNames[index];
                // Custom names are taken verbatim and not checked against each other, so duplicate
                // custom names stay duplicated.
                if (!string.IsNullOrEmpty(customName))
                {
                    result[index] = customName;
                    usedNames.Add(customName);
                }
            }

            // Example with sources ["A","A",""] and no custom names: slot 0 takes "A", slot 1 is
            // pending because "A" is used, and slot 2 is pending because it is empty. The last
            // pass names them "A1" and "Column1".
            for (int index = 0; index < result.Length; index++)
            {
                if (string.IsNullOrEmpty(result[index]))
                {
                    var sourceName = sourceNames.Count > index ? sourceNames[index] : string.Empty;
                    if (!string.IsNullOrEmpty(sourceName) && !usedNames.Contains(sourceName))
                    {
                        result[index] = sourceName;
                        usedNames.Add(sourceName);
                    }
                    else
                    {
                        pendingIndexes.Add(index);
                    }
                }
            }

            var counters = new Dictionary<string, int>();
            foreach (var pendingIndex in pendingIndexes)
            {
                var sourceName = sourceNames.Count > pendingIndex ? sourceNames[pendingIndex] : string.Empty;
                var uniqueName = MakeUniqueName(string.IsNullOrEmpty(sourceName) ? DefaultFieldName : sourceName, usedNames, counters);
                result[pendingIndex] = uniqueName;
                usedNames.Add(uniqueName);
            }

            return result;
        }

        /// <summary>
        /// Counters are kept per base name for one ResolveNames run, so a second pending "A"
        /// continues from A2 instead of retrying A1. Candidates already used, such as an existing
        /// "A1" column, are skipped.
        /// </summary>
        private static string MakeUniqueName(string baseName, HashSet<string> usedNames, Dictionary<string, int> counters)
        {
            int counter = counters.ContainsKey(baseName)
                ? counters[baseName]
                : 0;
            string candidate;
            do
            {
                candidate = baseName + ++counter;
            } 
            while (usedNames.Contains(candidate));

            counters[baseName] = counter;
            return candidate;
        }
    }
}
