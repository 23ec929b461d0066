/*
 * A serializable list of Field items that only this assembly can create, because its constructor
 * is internal.
 */
using System;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
    [Serializable]
    public sealed class FieldCollection : Collection<Field>
    {
        internal FieldCollection()
        {
        }
    }
}
