/*
 * Typed CollectionBase wrapper holding prepared legend items, so callers add, find, remove and
 * read entries without casting; an index outside the list throws from the inner list.
 */
using System.Collections;
namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
  internal class LegendItemCollection :
     System.Collections.CollectionBase
  {
    public int Add(ActiveReports.Core.Rendering.Tablix2.LegendItem2 anObject)
    {
      return base.List.Add(anObject);
    }

    public void Remove(ActiveReports.Core.Rendering.Tablix2.LegendItem2 anObject)
    {
      base.List.Remove(anObject);
    }

    public ActiveReports.Core.Rendering.Tablix2.LegendItem2 Item(int index)
    {
      return (ActiveReports.Core.Rendering.Tablix2.LegendItem2) base.List[index];
    }

    public int IndexOf(GrapeCity.ActiveReports.Core.Rendering.Tablix2.LegendItem2 value)
    {
      return base.List.IndexOf(value);
    }
  }
}
