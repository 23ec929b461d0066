/*
 * Records the adding or removing of a report component as one undo step. The constructor takes the
 * undo service from the component's site and builds a ComponentUndoUnit. Undo swaps that unit, and
 * Close disposes it before the base close runs.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using UndoUnit = global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.UndoService.UndoUnit;
    internal sealed class AddRemoveComponentUndoUnit : UndoUnit
    {
        private readonly ComponentUndoUnit addRemoveChange;

        public AddRemoveComponentUndoUnit(ReportComponent reportComponent) : this(reportComponent, true) { }

        /// <summary>
        /// The one-argument constructor passes true for componentCreated. The component must be
        /// sited, because both the undo service and the unit's name come from its Site.
        /// </summary>
        public AddRemoveComponentUndoUnit(ReportComponent reportComponent, bool componentCreated) : 
            base(reportComponent.Site.GetService(typeof(UndoService)) as UndoService, reportComponent.Site.Name)
        {
            this.addRemoveChange = new ComponentUndoUnit(this.UndoService, reportComponent, componentCreated);
        }

        protected override void UndoCore()
        {
            this.addRemoveChange.Swap();
        }

        public override void Close()
        {
            this.addRemoveChange.Dispose();
            base.Close();
        }

        public override string DisplayName => this.addRemoveChange.ActionName;
    }
}
