// Written for the build: the screen of the scheduler that SlpMain's menu opens. Its own screen is
// not in this tree: this one holds the members MainForm sets.
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the scheduler.
	/// </summary>
	public class SelectSetupSchedules : FormEx
	{
		public SlpClient m_SlpClient;
		public ScheduledOpList m_Schedules;
	}
}
