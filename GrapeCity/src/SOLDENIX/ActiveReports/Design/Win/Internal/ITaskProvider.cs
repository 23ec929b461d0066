/*
 * Supplies task items through a non-generic enumerator and names its subcategories as a string
 * array; providers are disposable.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface ITaskProvider : IDisposable
    {
        IEnumerator TaskItems { get; }
        string[] SubcategoryList  { get; }
    }
}
