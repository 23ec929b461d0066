/*
 * Selection service that also holds a separately settable logical selection, plus a call that
 * synchronizes it.
 */
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface ICoreSelectionTrackService : ISelectionService
    {
        object LogicalSelection { get; set; }

        void SynchronizeLogicalSelection();
    }
}
