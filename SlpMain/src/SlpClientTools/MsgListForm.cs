// Written for the build: the screen of the message list report that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the messages of the message tables the setup offers and prints them (ListReportForm).
using System.Data;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the message list report.
	/// </summary>
	public class MsgListForm : ListReportForm
	{
		private static readonly SlpDataTableId[] s_aTables =
		{
			SlpDataTableId.ExtraMsg1, SlpDataTableId.FreeMsg1, SlpDataTableId.Coupon, SlpDataTableId.Comment,
			SlpDataTableId.StoreTemp, SlpDataTableId.StoreInstruct, SlpDataTableId.Origin, SlpDataTableId.PopMsg,
		};

		protected override DataTable ReadList()
		{
			m_sTitle = "Message List";
			DataTable list = new DataTable();
			list.Columns.Add("Message", typeof(string));
			list.Columns.Add("Message_No", typeof(int));
			list.Columns.Add("DescText", typeof(string));
			foreach (SlpDataTableId nTableId in s_aTables)
			{
				if (m_SlpClient.GetTable(nTableId) == null)
					continue;
				DataTable messages = Read(nTableId);
				if (messages == null)
					return null;
				foreach (DataRow row in messages.Rows)
					list.Rows.Add(ResourceManage.GetString(nTableId.ToString()), row["Message_No"], row["DescText"]);
			}
			return list;
		}
	}
}
