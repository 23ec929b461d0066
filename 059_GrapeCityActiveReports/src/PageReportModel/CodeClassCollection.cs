/*
 * Serializable list of CodeClass items that only this assembly can construct or bulk-fill through
 * AddRange.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	///  Collection of <see cref="CodeClass"/> instances
	/// </summary>
  [Serializable]
  public sealed class CodeClassCollection : Collection<CodeClass>
	{
    internal CodeClassCollection()
    {
    }

    internal void AddRange(IEnumerable<CodeClass> collection)
    {
      // A null source is ignored instead of throwing, so an unset sequence adds nothing.
      if (collection == null)
        return;
      foreach (var item in collection)
      {
        this.Add(item);
      }
    }
	}
}
