/*
 * Wraps the property descriptors of an expanded chart object so that edits through them are
 * reported against a design-time context. For a chart item, the context is the control of the
 * SharpGraphPropertyHolder at the root of its Parent chain. Any other instance serves as its own
 * context.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
    /// <summary>
    /// Expandable Object Converter with custom ComponentModel.TypeDescriptor which adds context to SharpGraph component
    /// </summary>
    [Browsable(false)]
    public class TxExpandableObjectConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Construct this type converter
        /// </summary>
        public TxExpandableObjectConverter()
            : base()
        {
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            object remotingContext;
            if (context.Instance is IGraphItem)
                remotingContext = null;
            else
                remotingContext = context.Instance;

            if (remotingContext == null)
            {
                IGraphItem findParent = (IGraphItem)context.Instance;
                while (findParent.Parent != null) findParent = findParent.Parent;
                if (findParent is SharpGraphPropertyHolder)
                    remotingContext = ((SharpGraphPropertyHolder)findParent).control;
            }

            PropertyDescriptorCollection pdc =  base.GetProperties(context, value, attributes);
            // ComponentPropertyDescriptor raises component-changing and component-changed
            // notifications through that context's site when SetValue runs. With no context, the
            // base descriptors are returned unchanged.
            if (remotingContext != null)
            {
                System.Collections.ArrayList newCollection = new ArrayList(pdc.Count);
                foreach (PropertyDescriptor pd in pdc)
                {
                    newCollection.Add(new ComponentPropertyDescriptor(pd, remotingContext));
                }
                return new PropertyDescriptorCollection((PropertyDescriptor[])newCollection.ToArray(typeof(PropertyDescriptor)));
            }
            else
                return pdc;
        }

    }
}
