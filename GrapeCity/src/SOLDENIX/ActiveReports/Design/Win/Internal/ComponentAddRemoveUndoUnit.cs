/*
 * Wraps the addition or removal of a report component as an undo unit, delegating the actual
 * reversal to a ComponentUndoUnit built at construction. Undo swaps the recorded state through
 * that inner unit, Close disposes it before closing the base unit, and the display name comes from
 * its action name.
 */
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using UndoUnit = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.UndoService.UndoUnit;
	[SuppressMessage("Microsoft.Maintainability", "CA1501")]
	internal sealed class ComponentAddRemoveUndoUnit : UndoUnit
	{
		private readonly ComponentUndoUnit addRemoveChange;

		/// <summary>
		/// Defaults canUndo to true.
		/// </summary>
		public ComponentAddRemoveUndoUnit(ReportComponent component)
			: this(component, true)
		{
		}

		/// <summary>
		/// The component must already be sited, since both the undo service and the unit name come
		/// from its Site; the as-cast yields null when the site has no UndoService.
		/// </summary>
		public ComponentAddRemoveUndoUnit(ReportComponent component, bool canUndo)
			: base(component.Site.GetService(typeof(UndoService)) as UndoService, component.Site.Name)
		{
			this.addRemoveChange = new ComponentUndoUnit(UndoService!, component, canUndo);
		}

		protected override void UndoCore()
		{
			addRemoveChange.Swap();
		}

		public override void Close()
		{
			// The inner unit is disposed first so that base.Close runs after this unit's own
			// resources are released.
			this.addRemoveChange.Dispose();
			base.Close();
		}

		public override string DisplayName
		{
			get
			{
				return this.addRemoveChange.ActionName;
			}
		}
	}
}
