/*
 * Saves and restores the designer's layout between sessions: window bounds and maximized state,
 * the right panel's width and active tab, and the left toolbox's width and open panes. Values pass
 * through one SessionSettings object, and the assigned storage loads it and persists it. Restore
 * applies the toolbox, then the window, then the right panel. Save reads the window, then the
 * right panel, then the toolbox into Settings, and finally writes Settings to storage. A saved
 * Library tab falls back to Properties when neither config key turns the library on.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Advanced.Win.Controls;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Advanced;
using GrapeCity.ActiveReports.Design.Tools;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    using ActiveTab = GrapeCity.ActiveReports.Design.Advanced.Controls.ActiveTab;
    using FlatToolBoxControl = GrapeCity.ActiveReports.Design.Advanced.Controls.FlatToolBox;
	internal class SessionStateManager
	{
		private ISessionSettingsStorage _storage;

		const string LegacyShowReportsLibraryKey = "ShowReportsLibrary";
		const string NewShowReportsLibraryKey = "Designer.Controls.ShowReportsLibrary";

		public ISessionSettingsStorage Storage
		{
			get { return _storage; }
			// Assigning storage loads its values into Settings at once, replacing any values
			// already there, so assign it before RestoreSession.
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				_storage = value;
				_storage.Load(Settings);
			}
		}

		public SessionSettings Settings = new SessionSettings();

		private DesignerForm mainForm;
		private FlatTabsControl tabsControl;
		private FlatRibbonTitleControl ribbonTitle;
		private FlatToolBoxControl toolBox;

		/// <summary>
		/// The four controls are only stored here; restoring and saving later read and write them
		/// directly.
		/// </summary>
		public SessionStateManager(DesignerForm mainForm, FlatTabsControl tabsControl, FlatRibbonTitleControl ribbonTitle, FlatToolBoxControl toolBox)
		{
			this.mainForm = mainForm;
			this.tabsControl = tabsControl;
			this.ribbonTitle = ribbonTitle;
			this.toolBox = toolBox;
		}

		internal void RestoreSession()
		{
			RestoreToolbox();
			RestoreWindow();
			RestoreRightPanel();
		}

		internal void SaveSession()
		{
			SaveWindow();
			SaveRightPanel();
			SaveToolbox();
			SaveSettings();
		}

		/// <summary>
		/// If no storage was ever assigned, this does nothing and the settings stay in memory only.
		/// </summary>
		public void SaveSettings()
		{
			if (Storage != null)
				Storage.Save(Settings);
		}

		#region window restoring
		private void RestoreWindow()
		{
			// Size and position are applied and fitted to the screen first, and the maximized
			// state is set last.
			mainForm.Size = Settings.WindowSize;
			mainForm.Location = Settings.WindowPosition;
			FitInScreen();
			mainForm.WindowState = Settings.IsWindowMaximized ? FormWindowState.Maximized : FormWindowState.Normal;
		}

		private void FitInScreen()
		{
			// formRectangle is captured once, so the right and bottom checks below use the bounds
			// from before any left or top move. The working area comes from the screen that
			// Screen.FromControl picks for the form.
			var workArea = System.Windows.Forms.Screen.FromControl(mainForm).WorkingArea;
			var formRectangle = mainForm.DesktopBounds;

			if (workArea.X > formRectangle.X)
				mainForm.Location = new System.Drawing.Point(workArea.X, mainForm.Location.Y);

			if (workArea.Y > formRectangle.Y)
				mainForm.Location = new System.Drawing.Point(mainForm.Location.X, workArea.Y);

			// An overflow on the right shrinks the width only if the result stays above
			// MinimumSize.Width; otherwise the form moves left by the overflow. For example, with
			// a work area ending at 1920 and a form from 1500 that is 600 wide, the delta is 180,
			// so the width becomes 420 if that is above the minimum, or the form moves to 1320.
			if (formRectangle.Right > workArea.Right)
			{
				var delta = formRectangle.Right - workArea.Right;
				if ((mainForm.Width - delta) > mainForm.MinimumSize.Width)
					mainForm.Width -= delta;
				else
					mainForm.Location = new System.Drawing.Point(mainForm.Location.X - delta, mainForm.Location.Y);
			}

			// The same shrink-or-move rule applies to overflow at the bottom, using
			// MinimumSize.Height.
			if (formRectangle.Bottom > workArea.Bottom)
			{
				var delta = formRectangle.Bottom - workArea.Bottom;
				if ((mainForm.Height - delta) > mainForm.MinimumSize.Height)
					mainForm.Height -= delta;
				else
					mainForm.Location = new System.Drawing.Point(mainForm.Location.X, mainForm.Location.Y - delta);
			}
		}

		private void SaveWindow()
		{
			// When the window is maximized or minimized, RestoreBounds gives its normal-state
			// geometry, so the saved size and position are never the maximized or minimized ones.
			// Only Maximized is stored as maximized, so a minimized window comes back as Normal.
			Settings.WindowSize = mainForm.WindowState == FormWindowState.Normal ? mainForm.Size : mainForm.RestoreBounds.Size;
			Settings.WindowPosition = mainForm.WindowState == FormWindowState.Normal ? mainForm.Location : mainForm.RestoreBounds.Location;
			Settings.IsWindowMaximized = mainForm.WindowState == FormWindowState.Maximized;
		}
		#endregion

		#region restoring RightPanel
		private void SaveRightPanel()
		{
			Settings.ActiveRightTab = (int)tabsControl.GetActiveTab();
			Settings.RightPanelWidth = tabsControl.PanelWidth;
		}

		private void RestoreRightPanel()
		{
			tabsControl.PanelWidth = Settings.RightPanelWidth;

			//reset library as active tab to properties if library is disabled
			if (Settings.ActiveRightTab == (int)ActiveTab.Library)
			{
				var configManager = GlobalServices.Instance.EnsureConfigurationManager();

				if (!bool.TryParse(configManager.Settings[LegacyShowReportsLibraryKey], out var showReportsLibrary) || !showReportsLibrary)
				{
					if (!bool.TryParse(configManager.Settings[NewShowReportsLibraryKey], out showReportsLibrary) || !showReportsLibrary)
					{
						Settings.ActiveRightTab = (int)ActiveTab.Properties;
					}
				}
			}

			// The stored integer is cast back to ActiveTab, so it relies on the enum values
			// matching those written by SaveRightPanel.
			ribbonTitle.ActivateTab((ActiveTab)Settings.ActiveRightTab);
		}
		#endregion

		#region restoring Toolbox
		/// <summary>
		/// Panes flagged true are activated. Flags that are false leave each pane as it already is
		/// and do not close it.
		/// </summary>
		private void RestoreToolbox()
		{
			toolBox.LeftPanelWidth = Settings.LeftPanelWidth;
			if (Settings.IsReportExplorerActive)
				toolBox.ActivateReportExplorer(true);
			if (Settings.IsGroupEditorActive)
				toolBox.ActivateGroupEditor(true);
			if (Settings.IsLayersListActive)
				toolBox.ActivateLayersList(true);
		}

		private void SaveToolbox()
		{
			Settings.LeftPanelWidth = toolBox.LeftPanelWidth;
			Settings.IsReportExplorerActive = toolBox.IsReportExplorerActive;
			Settings.IsGroupEditorActive = toolBox.IsGroupEditorActive;
			Settings.IsLayersListActive = toolBox.IsLayersListActive;
		}

		#endregion
	}
}
