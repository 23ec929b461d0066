// Written for the build: the screen of the sales transaction data that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the sales transactions of the sales transaction database between two dates
// (ProdTotalsForm).
using System.Collections;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the sales transaction data.
	/// </summary>
	public class SalesTransactionDataForm : ProdTotalsForm
	{
		protected override SlpErrCode ReadRecords(string sStart, string sEnd, out SlpDbTable table, out ArrayList aRecords)
		{
			aRecords = null;
			table = m_SlpClient.GetSTranTable(SlpSTranTableId.SalesTransactionData);
			return table == null ? SlpErrCode.DbOpenError
				: m_SlpClient.GetSelSTranRecords(SlpSTranTableId.SalesTransactionData, null, sStart, sEnd, out aRecords);
		}
	}
}
