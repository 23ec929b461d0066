/*
 * Lists an object's properties for a property grid and, when a design owner can be found, wraps
 * each one in a NotifyingPropertyDescriptor so that edits raise component-change events on that
 * owner.
 */
using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
    [Browsable(false)]
    public class TxExpandableObjectConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// For an IGraphItem, the Parent chain is walked to its root, and the owner is the root's
        /// control only when that root is a SharpGraphPropertyHolder. Any other root leaves the
        /// owner null, and the base descriptors are returned unwrapped. Any other non-null instance
        /// serves as its own owner.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            object instance = context.Instance;
            object designPropertyHolder = null;
            if (instance is IGraphItem)
            {
                IGraphItem graphItem = (IGraphItem)instance;
                IGraphItem parent;
                while ((parent = graphItem.Parent) != null)
                {
                    graphItem = parent;
                }

                if (graphItem is SharpGraphPropertyHolder)
                {
                    designPropertyHolder = ((SharpGraphPropertyHolder)graphItem).control;
                }
            }
            else
            {
                designPropertyHolder = instance;
            }

            PropertyDescriptorCollection props = base.GetProperties(context, value, attributes);
            if (designPropertyHolder != null)
            {
                ArrayList arrayList = new ArrayList(props.Count);
                foreach (PropertyDescriptor pd in props)
                {
                    arrayList.Add(new NotifyingPropertyDescriptor(pd, designPropertyHolder));
                }

                return new PropertyDescriptorCollection((PropertyDescriptor[])arrayList.ToArray(typeof(PropertyDescriptor)));
            }

            return props;
        }
    }
}
