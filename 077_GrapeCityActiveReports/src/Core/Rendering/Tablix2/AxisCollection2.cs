/*
 * Wraps the untyped CollectionBase list with methods typed for AxisBase2, so callers add, find,
 * remove and read axes without casting.
 */
using System.Collections;
namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
  internal sealed class AxisCollection2 :
     System.Collections.CollectionBase
  {
    public int Add(ActiveReports.Core.Rendering.Tablix2.AxisBase2 anObject)
    {
      return base.List.Add((object) anObject);
    }

    public void Remove(ActiveReports.Core.Rendering.Tablix2.AxisBase2 anObject)
    {
      base.List.Remove((object) anObject);
    }

    public ActiveReports.Core.Rendering.Tablix2.AxisBase2 Item(int index)
    {
      // An index outside the list throws ArgumentOutOfRangeException from the inner list; an entry
      // that is not an axis fails the cast.
      return (ActiveReports.Core.Rendering.Tablix2.AxisBase2) base.List[index];
    }

    public int IndexOf(GrapeCity.ActiveReports.Core.Rendering.Tablix2.AxisBase2 value)
    {
      return base.List.IndexOf((object) value);
    }
  }
}
