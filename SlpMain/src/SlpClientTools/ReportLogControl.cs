// Written for the build: the report log settings the main window hands on (MainForm_Load and the
// report menu items).
using Teltavik.Slp.AppLogic;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// The one report log of the client: which client it belongs to and the name under which the
	/// report opened last is logged.
	/// </summary>
	public class ReportLogControl
	{
		private static ReportLogControl m_Instance = new ReportLogControl();

		public SlpClient MySlpClient;
		public string ReportName = "";

		public static ReportLogControl GetInstance()
		{
			return m_Instance;
		}

		/// <summary>
		/// Starts the log of a new session: no report is named yet.
		/// </summary>
		public void Initialize()
		{
			ReportName = "";
		}
	}
}
