using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Encapsulates the field
    /// You can access it from mulitple designers through Linq Expressions
    /// </summary>
    internal class FieldAdapter : IComponent
    {
        /// <summary>
        /// Every IComponent member forwards to this object, and the Name property reads it through
        /// an expression.
        /// </summary>
        public readonly IComponent Component;

        public FieldAdapter(IComponent field)
        {
            Component = field;
        }

        /// <summary>
        /// Disposes the wrapped field before raising Disposed, so handlers see it already disposed.
        /// A null field is skipped.
        /// </summary>
        public void Dispose()
        {
            if (Component != null)
            {
                Component.Dispose();
            }
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }

        public System.ComponentModel.ISite Site
        {
            get
            {
                return Component == null ? null : Component.Site;
            }
            set
            {
                if (Component != null)
                {
                    Component.Site = value;
                }
            }
        }

        public event EventHandler Disposed;

        public string Name
        {
            get
            {
                // The expression only names Field.Name; the value is read from Component.
                return Component.GetPropertyValue<Field, string>(x => x.Name);
            }
        }
    }
}
