using System.Collections.Specialized;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Advanced
{
	/// <summary>
	/// A data class to keep the user's session settings.
	/// </summary>
	public class SessionSettings
	{
		/// <summary>
		/// LRU of names of open reports. Used to popule the recently opened part of File menu.
		/// </summary>
		public StringCollection RecentFiles { get; set; }

		/// <summary>
		/// Main window size.
		/// </summary>
		public Size WindowSize { get; set; }

		/// <summary>
		/// Main window position.
		/// </summary>
		public Point WindowPosition { get; set; }

		/// <summary>
		/// Main window state.
		/// </summary>
		public bool IsWindowMaximized { get; set; }
		/// <summary>
		/// Right panel width.
		/// </summary>
		public int RightPanelWidth { get; set; }
		/// <summary>Active tab of the right panel.
		/// </summary>
		public int ActiveRightTab { get; set; }

		/// <summary>
		/// Left panel width.
		/// </summary>
		public int LeftPanelWidth { get; set; }
		/// <summary>
		/// Is Group editor goup is shown.
		/// </summary>
		public bool IsGroupEditorActive { get; set; }
		/// <summary>
		/// Is Report Explorer goup is shown.
		/// </summary>
		public bool IsReportExplorerActive { get; set; }
		/// <summary>
		/// Is Layers list is expanded in Report Explorer.
		/// </summary>
		public bool IsLayersListActive { get; set; }
	}
}
