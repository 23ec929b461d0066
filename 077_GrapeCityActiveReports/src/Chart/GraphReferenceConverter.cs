/*
 * Lets a property grid edit a reference from a chart item to another named chart component, by
 * name. A derived class supplies the components reachable from one item. This class converts names
 * to and from those components, shows "(none)" for a null reference, and offers a fixed drop-down
 * list. When several items are selected, the list holds only the components available to every one
 * of them.
 */
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System;
using GrapeCity.ActiveReports.Chart;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Chart
{
    [Browsable(false)]
    public abstract class GraphReferenceConverter : TypeConverter
    {
        /// <summary>
        /// Returns the components the given item may refer to. ConvertFrom and GetStandardValues
        /// both resolve through this list, so a name missing from it cannot be set.
        /// </summary>
        protected abstract INamedComponent[] findAvailableComponents(IGraphItem startSearchItem);

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Since && binds tighter than ||, string is always accepted. InstanceDescriptor needs
            // a non-null ObjectType, which matches what ConvertTo can build: a call to
            // ObjectType's parameterless constructor.
            if (destinationType == typeof(InstanceDescriptor) && ObjectType != null || // implies style dependent converter
                destinationType == typeof(string))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                string s = (string)value;
                // Empty text and the "(none)" label written by ConvertTo both map back to a null
                // reference, so the null entry round-trips through the grid.
                if (s.Length == 0 || s == "(none)") return null;
                foreach (INamedComponent nc in findAvailableComponents(context))
                {
                    // Names are compared case-sensitively and the first match wins. With no match
                    // an InvalidOperationException is thrown, so unknown text is not quietly taken
                    // as "(none)".
                    if (nc.Name == s) return nc;
                }
                throw new InvalidOperationException(
                    String.Format(culture, "Can't find component named {0}", s));
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value == null) // if no value selected
            {
                return "(none)";
            }
            if (destinationType == typeof(InstanceDescriptor))
            {
                if (ObjectType != null)
                    return new InstanceDescriptor(ObjectType.GetConstructor(new Type[0]), null, false);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Null comes first so "(none)" heads the list. Nameless components are left out, and a
            // repeated name keeps only its first component, the same one ConvertFrom resolves that
            // name to.
            List<object> values = new List<object> { null };
            var components = findAvailableComponents(context);
            var addedValues = new HashSet<string>();
            foreach (INamedComponent nc in components)
            {
                if (nc.Name != null && nc.Name.Length > 0 && !addedValues.Contains(nc.Name))
                {
                    values.Add(nc);
                    addedValues.Add(nc.Name);
                }
            }
            return new StandardValuesCollection(values);
        }


        private INamedComponent[] findAvailableComponents(ITypeDescriptorContext context)
        {
            INamedComponent[] availableComponents = null;
            if (context.Instance is IGraphItem)
            {
                availableComponents = findAvailableComponents((IGraphItem)context.Instance);
            }
            else
            {
                foreach (IGraphItem item in (Array)context.Instance)
                {
                    availableComponents = Intersect(availableComponents, findAvailableComponents(item));
                }
            }

            return availableComponents;
        }

        /// <summary>
        /// A null first list returns the second whole, which seeds the running intersection from
        /// the first selected item. After that, only members of both lists are kept, in the first
        /// list's order; for example, [x, y, z] and [z, x] give [x, z].
        /// </summary>
        private static INamedComponent[] Intersect(INamedComponent[] components1, INamedComponent[] components2)
        {
            if (components1 == null)
                return components2;
            var hs = new HashSet<INamedComponent>(components2);
            List<INamedComponent> components = new List<INamedComponent>();
            foreach (INamedComponent c in components1)
            {
                if (hs.Contains(c))
                    components.Add(c);
            }
            return components.ToArray();
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        protected virtual Type ObjectType
        {
            get { return null; }
        }
    }
}
