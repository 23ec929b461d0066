/*
 * Supplies the choices for a property that refers to an AnnotationTextBar. It takes them from the
 * nearest AnnotationsCollection above the item being edited.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.Chart.Annotations;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class AnnotationTextBarReferenceConverter : GraphReferenceConverter
    {
        protected override Type ObjectType { get { return typeof(AnnotationTextBar); } }

        protected override INamedComponent[] findAvailableComponents(IGraphItem startSearchItem)
        {
            IGraphItem p = startSearchItem;
            // Follows Parent links until it reaches an AnnotationsCollection or the chain ends. A
            // null start item, or an item with no such ancestor, leaves p null.
            while ((!(p is AnnotationsCollection)) && p != null)
            {
                p = p.Parent;
            }
            AnnotationsCollection col = p as AnnotationsCollection;

            ArrayList arrList = new ArrayList();
            // When no collection is found, the method returns an empty array rather than null.
            if (col != null)
            {
                foreach (Annotation element in col)
                {
                    // Annotations of other kinds in the same collection are skipped, and the bars
                    // keep their collection order.
                    if (element is AnnotationTextBar)
                    {
                        arrList.Add(element);
                    }
                }
            }
            INamedComponent[] result = new INamedComponent[arrList.Count];
            for (int i = 0; i < arrList.Count; i++)
            {
                result[i] = (INamedComponent)arrList[i];
            }

            return result;
        }
    }
}
