/*
 * Extends ISelectionService with a settable logical selection and a method that synchronizes it.
 */
#nullable disable
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;

public interface ICoreSelectionTrackService : ISelectionService
{
	object LogicalSelection { get; set; }

	void SynchronizeLogicalSelection();
}
