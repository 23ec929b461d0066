/*
 * Records one property edit on a sited component as an undo unit. The undo step and the display
 * name both come from the shared property change built from the old and new values.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    using TransactedPropertyChange = GrapeCity.ActiveReports.Design.Win.Internal.PropertyChange;
	sealed class PropertyChangeUndoUnit : UndoService.UndoUnit
	{
		private readonly TransactedPropertyChange transactedChange;

		public PropertyChangeUndoUnit(IComponent component, MemberDescriptor memberDescriptor, object oldValue, object newValue) :
			base(component.Site.GetService(typeof(UndoService)) as UndoService, memberDescriptor.Name)
		{
			transactedChange = new TransactedPropertyChange(UndoService, component, memberDescriptor, oldValue, newValue);
		}

		protected override void UndoCore()
		{
			transactedChange.Swap();
		}

		public override string DisplayName => transactedChange.ActionName;

		/// <summary>
		/// The name of the edited component, as held by the wrapped change.
		/// </summary>
		internal string ComponentName => transactedChange.ComponentName;
	}
}
