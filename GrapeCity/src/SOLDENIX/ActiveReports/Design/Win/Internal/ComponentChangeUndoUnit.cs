/*
 * Records one property change on a designer component as an undo unit named after the changed
 * member. A PropertyChange holding the old and new values does the work: undo swaps them, and the
 * display name and component name are read back from it.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using UndoUnit = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.UndoService.UndoUnit;
	internal sealed class ComponentChangeUndoUnit : UndoUnit
	{
		private readonly PropertyChange transactedChange;

		/// <summary>
		/// The component must be sited, because the undo service is looked up through its Site; the
		/// member descriptor's name becomes the unit name.
		/// </summary>
		public ComponentChangeUndoUnit(IComponent component, MemberDescriptor memberDescriptor, object oldValue, object newValue)
			: base(component.Site.GetService(typeof(UndoService)) as UndoService, memberDescriptor.Name)
		{
			this.transactedChange = new PropertyChange(this.UndoService, component, memberDescriptor, oldValue, newValue);
		}

		protected override void UndoCore()
		{
			transactedChange.Swap();
		}

		public override string DisplayName
		{
			get
			{
				return this.transactedChange.ActionName;
			}
		}

		/// <summary>
		/// Exposes which component the recorded change belongs to, as reported by the inner
		/// PropertyChange.
		/// </summary>
		internal string ComponentName
		{
			get
			{
				return this.transactedChange.ComponentName;
			}
		}
	}
}
