// Written for the build: the screen of the indicator items that SlpMain's menu opens. Its own screen is
// not in this tree: this one reads the items itself and lists them, with the common table screen's Add, Modify and Delete.
using System;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools.Indicator
{
	/// <summary>
	/// Screen of the indicator items.
	/// </summary>
	public class SelectTableIzItem : IzTableForm
	{
		protected override void OnLoad(EventArgs e)
		{
			// MainForm hands this screen the client only
			if (m_table == null)
				m_table = m_SlpClient.GetTable(SlpDataTableId.IzItem);
			base.OnLoad(e);
		}
	}
}
