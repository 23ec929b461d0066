/*
 * Wraps the shared add/remove component change as an undo unit of the designer's UndoService. Undo
 * calls the change's Swap, and Close disposes it before closing the unit.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    using TransactedAddRemoveComponentChange = GrapeCity.ActiveReports.Design.Win.Internal.ComponentUndoUnit;
	sealed class ComponentUndoUnit : UndoService.UndoUnit
	{
		private readonly TransactedAddRemoveComponentChange addRemoveChange;

		public ComponentUndoUnit(ReportComponent reportComponent) : this(reportComponent, true)
		{
		}

		/// <summary>
		/// The component must already be sited, because the UndoService and the unit name both come
		/// from its Site. The one-argument constructor passes true for componentCreated.
		/// </summary>
		public ComponentUndoUnit(ReportComponent reportComponent, bool componentCreated) :
			base(reportComponent.Site.GetService(typeof(UndoService)) as UndoService, reportComponent.Site.Name)
		{
			addRemoveChange = new TransactedAddRemoveComponentChange(UndoService, reportComponent, componentCreated);
		}

		protected override void UndoCore()
		{
			addRemoveChange.Swap();
		}

		public override void Close()
		{
			addRemoveChange.Dispose();
			base.Close();
		}

		public override string DisplayName => addRemoveChange.ActionName;
	}
}
