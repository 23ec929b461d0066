/*
 * Expands an object in a property grid and sorts its properties by OrderIndexAttribute.
 * GetProperties fetches the descriptors with the grid's attribute filter and sorts them with the
 * shared comparer, which reads each descriptor's index. Properties without the attribute count as
 * index 0.
 */
using System.Collections;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    // let the properties to be ordered with OrderIndexAttribute on the declarations of properties and fields explicitly.
    internal class OrderedExpandableObjectConverter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes)
        {
            // Sort with a comparer returns the descriptors ordered by ascending index.
            return TypeDescriptor.GetProperties(value, attributes).Sort(PropertyOrderComparer.Instance);
        }

        private class PropertyOrderComparer : IComparer
        {
            public static readonly PropertyOrderComparer Instance = new PropertyOrderComparer();

            public int Compare(object a, object b)
            {
                // Items that are not property descriptors compare as equal, so they keep no
                // defined order relative to others.
                if (!(a is PropertyDescriptor descA))
                {
                    return 0;
                }

                if (!(b is PropertyDescriptor descB))
                {
                    return 0;
                }

                // If several OrderIndexAttribute entries are present, the last one in the
                // collection wins.
                var descIndexA = descA.Attributes.OfType<OrderIndexAttribute>().LastOrDefault();
                var indexA = descIndexA == null ? 0 : descIndexA.Index;

                var descIndexB = descB.Attributes.OfType<OrderIndexAttribute>().LastOrDefault();
                var indexB = descIndexB == null ? 0 : descIndexB.Index;

                // Subtraction gives the sign of the order. Indexes 2 and 5 give -3, so the index-2
                // property is listed first, and an unattributed property (0) comes before index 1.
                return indexA - indexB;
            }
        }
    }

    /// <summary>
    /// Attach to a property or field to set its position under OrderedExpandableObjectConverter; a
    /// lower index is shown earlier.
    /// </summary>
    internal class OrderIndexAttribute : System.Attribute
    {
        public int Index { get; private set; }

        public OrderIndexAttribute(int index)
        {
            Index = index;
        }
    }
}
