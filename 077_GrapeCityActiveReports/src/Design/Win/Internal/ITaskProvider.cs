/*
 * Supplies task items through a non-generic enumerator, plus subcategory names, and is disposable.
 */
#nullable disable
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface ITaskProvider : IDisposable
  {
    IEnumerator TaskItems
    {
      get;
    }

    string[] SubcategoryList
    {
      get;
    }
  }
}
