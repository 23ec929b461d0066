/*
 * Undo step for one property change on a sited component. The undo service comes from the
 * component's site, the unit is named after the member, and undo swaps a TransactedChange that
 * holds the old and new values.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class PropertyChangeUndoUnit : UndoUnit
    {
        private readonly TransactedChange transactedChange;

        public PropertyChangeUndoUnit(IComponent component, MemberDescriptor memberDescriptor, object oldValue, object newValue) : 
            base(component.Site.GetService(typeof(UndoService)) as UndoService, memberDescriptor.Name)
        {
            this.transactedChange = new TransactedChange(this.UndoService, component, memberDescriptor, oldValue, newValue);
        }

        protected override void UndoCore()
        {
            this.transactedChange.Swap();
        }

        public override string DisplayName => this.transactedChange.ActionName;

        internal string ComponentName => this.transactedChange.ComponentName;
    }
}
