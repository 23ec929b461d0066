// Written for the build: the screen of the batch list that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets.
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the batch list.
	/// </summary>
	public class BatchListForm : FormEx
	{
		/// <summary>Which list the screen opens with.</summary>
		public enum BatchListMode
		{
			BatchListOnlyMode,
			BatchModeOnlyMode
		}

		public SlpClient m_SlpClient;
		public BatchListMode m_nBatchListMode;
	}
}
