/*
 * A disposable source of task items with a list of subcategory names.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.TaskList
{
    internal interface ITaskProvider : IDisposable
    {
        IEnumerator TaskItems { get; }
        string[] SubcategoryList { get; }
    }
}
