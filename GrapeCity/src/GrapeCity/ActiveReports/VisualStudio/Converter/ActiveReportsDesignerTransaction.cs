using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// A transaction of the converter's <see cref="DesignerHost"/> (written from the host's callers): opening it raises
    /// the host's TransactionOpening/TransactionOpened and pushes its description; commit or cancel pops it and raises
    /// TransactionClosing/TransactionClosed, the last transaction being the one that leaves the count at zero.
    /// </summary>
    internal sealed class ActiveReportsDesignerTransaction : DesignerTransaction
    {
        private readonly DesignerHost _host;

        public ActiveReportsDesignerTransaction(DesignerHost host, string description) : base(description)
        {
            _host = host;
            _host.OnTransactionOpening(System.EventArgs.Empty);
            _host.TransactionDescriptions.Push(description);
            _host.TransactionCount++;
            _host.OnTransactionOpened(System.EventArgs.Empty);
        }

        protected override void OnCommit() => Close(true);

        protected override void OnCancel() => Close(false);

        private void Close(bool commit)
        {
            bool last = _host.TransactionCount == 1;
            _host.OnTransactionClosing(new DesignerTransactionCloseEventArgs(commit, last));
            _host.TransactionCount--;
            if (_host.TransactionDescriptions.Count > 0)
                _host.TransactionDescriptions.Pop();
            _host.OnTransactionClosed(new DesignerTransactionCloseEventArgs(commit, last));
        }
    }
}
