/*
 * Lazily wraps each tablix value in a descriptor whose column and parent column both name the
 * tablix scope.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ValueDescriptorMapper
    {
        /// <summary>
        /// Nothing is built until the result is enumerated. Each enumeration creates new
        /// descriptors, and Count()/ElementAt re-walk the source on every step.
        /// </summary>
        static private IEnumerable<ValueDescriptor> CreateFlatValuesMap(IEnumerable<TablixValue> tablixValues, string tablixScopeName)
        {
            int i = 0;
            ValueDescriptor valueDataAttributes = null;

            while (i < tablixValues.Count())
            {
                valueDataAttributes = new ValueDescriptor()
                {
                    ColumnName = tablixScopeName,
                    ParentColumnName = tablixScopeName,
                    Value = tablixValues.ElementAt(i)
                };

                yield return valueDataAttributes;
                i++;
            }
        }

        public static IEnumerable<ValueDescriptor> Build(IEnumerable<TablixValue> groupValuesQueue, string tablixScopeName)
        {
            return CreateFlatValuesMap(groupValuesQueue, tablixScopeName);
        }
    }
}
