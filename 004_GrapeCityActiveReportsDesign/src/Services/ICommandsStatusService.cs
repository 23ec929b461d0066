/*
 * Marks command states invalid and signals changes through an event.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Services
{
    internal interface ICommandsStatusService
    {
        void InvalidateCommandsState();
        event EventHandler CommandsStateChanged;
    }
}
