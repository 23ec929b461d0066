/*
 * Declares two transaction event delegates and three small designer contracts. One contract runs a
 * shared command over components, one flags design-time-only members, and one is a disposable
 * undoable change that can swap, complete or roll back.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal delegate void CoreTransactionClosedEventHandler(object sender, TransactionCloseEventArgs e);
    internal delegate void CommandEventHandler(object sender, TransactionDescriptionArgs e);

    internal interface IReportDesignerServiceKey
    {
        bool ExecuteCommonCommand(CommandID commandId, IEnumerable components);
    }

    internal interface IDesignTimeOnlyComponent
    {
        /// <summary>
        /// MemberDescriptor is the common base of PropertyDescriptor and EventDescriptor, so one
        /// check covers both properties and events.
        /// </summary>
        bool IsDesignTimeOnly(MemberDescriptor member);
    }

    internal interface IUndoableChange : IDisposable
    {
        /// <summary>
        /// Swap takes no arguments, so whatever states it exchanges are held by the implementation
        /// itself.
        /// </summary>
        void Swap();
        void OnChangeComplete();
        void OnChangeRollback();
    }
}
