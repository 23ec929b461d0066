using GrapeCity.ActiveReports.Chart;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  /// <summary>
  /// Lists only entries of type ObjectType from the nearest enclosing AxesCollection; a subclass such as
  /// CustomAxisReferenceConverter inherits this search.
  /// </summary>
  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal class AxisReferenceConverter : GraphReferenceConverter
  {
    /// <summary>Get the type of the referenced object (always).</summary>
    protected override System.Type ObjectType => typeof (Axis);

    /// <summary>
    /// Enumerates and returns all the available INamedComponent for the given component object.
    /// </summary>
    /// <param name="startSearchItem">The graph item where the search operation will start. the implementation will
    /// be responsible to check whether they "fit" for the search item or not.</param>
    protected override INamedComponent[] findAvailableComponents(IGraphItem startSearchItem)
    {
      IGraphItem graphItem = startSearchItem;
      // Walks up the parent chain, stopping at the first AxesCollection found.
      while (graphItem != null)
      {
        if (graphItem is AxesCollection)
        {
          AxesCollection axesCollection = (AxesCollection) graphItem;
          ArrayList arrayList = new ArrayList();
          if (axesCollection != null)
          {
            foreach (AxisBase axisBase in axesCollection)
            {
              // Entries that are not of ObjectType are left out, so the result can be shorter than the
              // collection.
              if (this.ObjectType.IsInstanceOfType((object) axisBase))
                arrayList.Add((object) axisBase);
            }
          }
          INamedComponent[] namedComponentArray = new INamedComponent[arrayList.Count];
          for (int index = 0; index < arrayList.Count; ++index)
            namedComponentArray[index] = (INamedComponent) arrayList[index];
          return namedComponentArray;
        }
        graphItem = graphItem.Parent;
      }
      // No AxesCollection ancestor gives an empty list instead of an error.
      return new INamedComponent[0];
    }
  }

  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal sealed class CustomAxisReferenceConverter : AxisReferenceConverter
  {
    /// <summary>Get the type of the referenced object (always).</summary>
    protected override System.Type ObjectType => typeof (CustomAxis);
  }
}
