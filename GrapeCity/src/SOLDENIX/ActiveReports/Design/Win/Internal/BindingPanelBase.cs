/*
 * Base panel that owns a list of IDisposable subscriptions. Subclasses register them with
 * AddBindings. ClearBindings disposes and empties the list, and disposing the control calls it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// The base class for contained Win view.
    /// </summary>
    internal class BindingPanelBase : ContainerControl
    {
        protected List<IDisposable> Bindings = new List<IDisposable>();
        protected readonly ControlFactory Ui;

        public BindingPanelBase(ControlFactory ui)
        {
            Ui = ui;
            // Uses the runtime type name, so a generic subclass such as CollectionItemsPanel<T>
            // yields "CollectionItemsPanel`1_Panel".
            this.AccessibleName = this.GetType().Name + "_Panel";
        }

        protected void ClearBindings()
        {
            // Null entries are skipped. After Clear the list can be filled again, as
            // ViewModelControl does when its model changes.
            Bindings.ForEach(x => x?.Dispose());
            Bindings.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearBindings();
            }
            base.Dispose(disposing);
        }

        protected void AddBindings(params IDisposable[] bindings)
        {
            Bindings.AddRange(bindings);
        }
    }
}
