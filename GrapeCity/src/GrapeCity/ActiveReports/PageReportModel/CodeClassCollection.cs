/*
 * Holds code classes in a Collection<T>; creating it and bulk-adding are internal, while
 * single-item Add stays public.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [Serializable]
    public sealed class CodeClassCollection : Collection<CodeClass>
    {
        internal CodeClassCollection()
        {}

        internal void AddRange(IEnumerable<CodeClass> collection)
        {
            // Null input adds nothing.
            if (collection == null) return;
            foreach (var item in collection)
                Add(item);
        }
    }

}
