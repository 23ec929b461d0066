using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Reflection;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal sealed class SeriesConverter : InstanceDescriptorConverter
  {
    internal override System.Type TargetType => typeof (Series);

    public override PropertyDescriptorCollection GetProperties(
      ITypeDescriptorContext context,
      object value,
      Attribute[] attributes)
    {
      PropertyDescriptorCollection properties = base.GetProperties(context, value, attributes);
      Series series = value as Series;
      if (series != null && !series.ShouldSerializePoints())
        return ChartUtilities.ExcludePropertyDescriptors(properties, new string[1]
        {
          ResourceStringTable.GetResourceString(17497)
        });
      return properties;
    }
  }

  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal sealed class AnnotationTextBarReferenceConverter : GraphReferenceConverter
  {
    /// <summary>Get the type of the referenced object (always).</summary>
    protected override System.Type ObjectType => typeof (AnnotationTextBar);

    /// <summary>
    /// Enumerates and returns all the available INamedComponent for the given component object.
    /// </summary>
    /// <param name="startSearchItem">The graph item where the search operation will start. the implementation will
    /// be responsible to check whether they "fit" for the search item or not.</param>
    protected override INamedComponent[] findAvailableComponents(IGraphItem startSearchItem)
    {
      IGraphItem graphItem = startSearchItem;
      while (graphItem != null)
      {
        if (graphItem is AnnotationsCollection)
        {
          AnnotationsCollection annotationsCollection = (AnnotationsCollection) graphItem;
          ArrayList arrayList = new ArrayList();
          if (annotationsCollection != null)
          {
            foreach (Annotation annotation in annotationsCollection)
            {
              if (annotation is AnnotationTextBar)
                arrayList.Add((object) annotation);
            }
          }
          INamedComponent[] namedComponentArray = new INamedComponent[arrayList.Count];
          for (int index = 0; index < arrayList.Count; ++index)
            namedComponentArray[index] = (INamedComponent) arrayList[index];
          return namedComponentArray;
        }
        graphItem = graphItem.Parent;
      }
      return new INamedComponent[0];
    }
  }

  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal sealed class LegendReferenceConverter : GraphReferenceConverter
  {
    /// <summary>Get the type of the referenced object (always).</summary>
    protected override System.Type ObjectType => typeof (Legend);

    /// <summary>
    /// Enumerates and returns all the available INamedComponent for the given component object.
    /// </summary>
    /// <param name="startSearchItem">The graph item where the search operation will start. the implementation will
    /// be responsible to check whether they "fit" for the search item or not.</param>
    protected override INamedComponent[] findAvailableComponents(IGraphItem startSearchItem)
    {
      IGraphItem graphItem = startSearchItem;
      while (graphItem != null && !(graphItem is SharpGraphPropertyHolder))
        graphItem = graphItem.Parent;
      SharpGraphPropertyHolder propertyHolder = graphItem as SharpGraphPropertyHolder;
      if (propertyHolder == null)
        throw new InvalidOperationException(ResourceStringTable.GetResourceString(17524));
      Legend[] array = new Legend[propertyHolder.control.Legends.Count];
      propertyHolder.control.Legends.CopyTo(array, 0);
      return (INamedComponent[]) array;
    }
  }

  [Browsable(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal sealed class ChartAreaReferenceConverter : GraphReferenceConverter
  {
    /// <summary>Get the type of the referenced object (always).</summary>
    protected override System.Type ObjectType => typeof (ChartArea);

    /// <summary>
    /// Enumerates and returns all the available INamedComponent for the given component object.
    /// </summary>
    /// <param name="startSearchItem">The graph item where the search operation will start. the implementation will
    /// be responsible to check whether they "fit" for the search item or not.</param>
    protected override INamedComponent[] findAvailableComponents(IGraphItem startSearchItem)
    {
      IGraphItem graphItem = startSearchItem;
      while (graphItem != null && !(graphItem is SharpGraphPropertyHolder))
        graphItem = graphItem.Parent;
      SharpGraphPropertyHolder propertyHolder = graphItem as SharpGraphPropertyHolder;
      if (propertyHolder == null)
        throw new InvalidOperationException(ResourceStringTable.GetResourceString(17375));
      ChartArea[] array = new ChartArea[propertyHolder.control.ChartAreas.Count];
      propertyHolder.control.ChartAreas.CopyTo(array, 0);
      return (INamedComponent[]) array;
    }
  }
}
