using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// A transaction of <see cref="DesignerHost2"/> (written from the host's callers): opening it raises the host's
	/// TransactionOpening/TransactionOpened and pushes its description; commit or cancel pops it and raises
	/// TransactionClosing/TransactionClosed, the last transaction being the one that leaves the count at zero.
	/// </summary>
	internal sealed class HostTransaction : DesignerTransaction
	{
		private readonly DesignerHost2 _host;

		public HostTransaction(DesignerHost2 host, string description) : base(description)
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
