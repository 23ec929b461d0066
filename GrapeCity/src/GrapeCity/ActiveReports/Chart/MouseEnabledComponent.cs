/*
 * A chart item that can take mouse input and also carries a settable name and a Disposed
 * notification. ToString shows the name when one is set and otherwise the runtime type name.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Internal;
namespace GrapeCity.ActiveReports.Chart
{
    [Serializable]
    public abstract class MouseEnabledComponent : MouseEnabledItem, INamedComponent, IDisposable
    {
        private string name;

        [LocalizedDescription("Description_Item_Name")]
        [DefaultValue(null)]
        public virtual string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event EventHandler Disposed;

        public MouseEnabledComponent()
        {
        }

        public virtual void Dispose()
        {
            // Dispose only raises Disposed and releases nothing itself, so calling it twice raises
            // the event twice.
            if (this.Disposed != null)
            {
                this.Disposed.Invoke(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            // Null and empty both count as unnamed, so a subclass instance named "" prints as its
            // own type name.
            if (name != null && name != string.Empty)
            {
                return name;
            }
            return GetType().Name;
        }
    }
}
