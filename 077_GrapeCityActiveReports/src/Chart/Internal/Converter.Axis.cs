using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Converter for references to axes
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal class AxisReferenceConverter : GraphReferenceConverter
    {
        public AxisReferenceConverter()
        {
        }

        protected override Type ObjectType { get { return typeof(Axis); } }

        /// <summary>
        /// Walks up to the nearest AxesCollection and offers only its ObjectType items; with no such
        /// ancestor it returns an empty array.
        /// </summary>
        protected override INamedComponent[] findAvailableComponents(IGraphItem startSearchItem)
        {
            IGraphItem p = startSearchItem;
            while (!(p is AxesCollection) && p != null)
            {
                p = p.Parent;
            }
            AxesCollection col = p as AxesCollection;

            ArrayList arrList = new ArrayList();
            if (col != null)
            {
                foreach (AxisBase element in col)
                {
                    if (ObjectType.IsInstanceOfType(element))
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

    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class CustomAxisReferenceConverter : AxisReferenceConverter
    {
        /// <summary>
        /// Only the object type changes; the base search then offers the CustomAxis items.
        /// </summary>
        protected override Type ObjectType { get { return typeof(CustomAxis); } }
    }
}
