/*
 * Declares a busy-state setter that returns a bool, and an alert manager that shows success or
 * detailed error messages, hides info and can suppress success messages.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface BusyStateUpdater
    {
        bool SetBusyState(bool isBusy);
    }

    internal interface AlertManager
    {
        void ShowSuccess(string msg);

        void ShowError(string title, string msg, string details);

        void HideInfo();

        void SuppressSuccessMsg(bool suppress);
    }
}
