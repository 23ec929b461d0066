/*
 * A disposable change that can be swapped, completed or rolled back.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    internal interface ITransactedChange : IDisposable
    {
        void Swap();
        void OnChangeComplete();
        void OnChangeRollback();
    }
}
