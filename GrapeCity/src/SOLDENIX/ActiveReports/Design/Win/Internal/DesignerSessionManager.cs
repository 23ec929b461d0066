/*
 * Copies layout state between the designer form, its right tab panel, its toolbox and a
 * SessionSettings object, and persists that object through a pluggable storage. Restoring reads
 * Settings into the controls, while saving reads the controls into Settings and then writes them
 * to storage, so storage must be assigned before RestoreSession for loaded values to apply.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Advanced;
using GrapeCity.ActiveReports.Design.Advanced.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{

	internal class DesignerSessionManager
	{
		public SessionSettings Settings = new SessionSettings();

		private ISessionSettingsStorage _storage;

		public ISessionSettingsStorage Storage
		{
			get
			{
				return _storage;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException("value");
				}
				_storage = value;
				// Loading fills the existing Settings instance, so any value the storage does not
				// supply keeps its default.
				_storage.Load(Settings);
			}
		}

		private DesignerForm mainForm;

		private FlatTabsControl tabsControl;

		private FlatRibbonTitle ribbonTitle;

		private FlatToolBox toolBox;

		public DesignerSessionManager(DesignerForm form, FlatTabsControl tabs, FlatRibbonTitle title, FlatToolBox toolbox)
		{
			mainForm = form;
			tabsControl = tabs;
			ribbonTitle = title;
			toolBox = toolbox;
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

		public void SaveSettings()
		{
			// With no storage assigned, saving changes only the in-memory Settings.
			if (Storage != null)
			{
				Storage.Save(Settings);
			}
		}

		private void RestoreWindow()
		{
			mainForm.Size = Settings.WindowSize;
			mainForm.Location = Settings.WindowPosition;
			// Clamping runs on the normal bounds before the state change, so a maximized form
			// later restores to an on-screen rectangle.
			FitInScreen();
			mainForm.WindowState = (Settings.IsWindowMaximized ? FormWindowState.Maximized : FormWindowState.Normal);
		}

		private void FitInScreen()
		{
			Rectangle dBounds = Screen.FromControl(mainForm).WorkingArea;
			// Captured once, so every check below compares against the bounds from before any
			// adjustment.
			Rectangle fBounds = mainForm.DesktopBounds;

			if (dBounds.X > fBounds.X)
			{
				mainForm.Location = new Point(dBounds.X, mainForm.Location.Y);
			}
			if (dBounds.Y > fBounds.Y)
			{
				mainForm.Location = new Point(mainForm.Location.X, dBounds.Y);
			}

			// Example: working area width 1920, form X 1000, width 1024, so Right is 2024 and the
			// offset is 104; if 920 exceeds MinimumSize.Width the form shrinks to 920, otherwise
			// it moves left to X 896.
			if (fBounds.Right > dBounds.Right)
			{
				int fitOffset = fBounds.Right - dBounds.Right;
				if (mainForm.Width - fitOffset > mainForm.MinimumSize.Width)
				{
					mainForm.Width -= fitOffset;
				}
				else
				{
					mainForm.Location = new Point(mainForm.Location.X - fitOffset, mainForm.Location.Y);
				}
			}
			if (fBounds.Bottom > dBounds.Bottom)
			{
				int fitOffset = fBounds.Bottom - dBounds.Bottom;
				if (mainForm.Height - fitOffset > mainForm.MinimumSize.Height)
				{
					mainForm.Height -= fitOffset;
				}
				else
				{
					mainForm.Location = new Point(mainForm.Location.X, mainForm.Location.Y - fitOffset);
				}
			}
		}

		private void SaveWindow()
		{
			// RestoreBounds is used when the form is minimized or maximized, so the saved size and
			// position are the normal ones rather than the full-screen or minimized ones.
			Settings.WindowSize = mainForm.WindowState != FormWindowState.Normal ? mainForm.RestoreBounds.Size : mainForm.Size;
			Settings.WindowPosition = mainForm.WindowState != FormWindowState.Normal ? mainForm.RestoreBounds.Location : mainForm.Location;
			// A minimized form is saved as not maximized and therefore reopens in the normal
			// state.
			Settings.IsWindowMaximized = mainForm.WindowState == FormWindowState.Maximized;
		}

		private void SaveRightPanel()
		{
			Settings.ActiveRightTab = (int)tabsControl.GetActiveTab();
			Settings.RightPanelWidth = tabsControl.PanelWidth;
		}

		private void RestoreRightPanel()
		{
			tabsControl.PanelWidth = Settings.RightPanelWidth;
			// The tab is reactivated through the ribbon title rather than through tabsControl.
			ribbonTitle.ActivateTab((ActiveTab)Settings.ActiveRightTab);
		}

		private void RestoreToolbox()
		{
			toolBox.LeftPanelWidth = Settings.LeftPanelWidth;
			// Only panels saved as active are activated; a false flag leaves the toolbox as it is.
			if (Settings.IsReportExplorerActive)
			{
				toolBox.ActivateReportExplorer(activate: true);
			}
			if (Settings.IsGroupEditorActive)
			{
				toolBox.ActivateGroupEditor(activate: true);
			}
			if (Settings.IsLayersListActive)
			{
				toolBox.ActivateLayersList(activate: true);
			}
		}

		private void SaveToolbox()
		{
			Settings.LeftPanelWidth = toolBox.LeftPanelWidth;
			Settings.IsReportExplorerActive = toolBox.IsReportExplorerActive;
			Settings.IsGroupEditorActive = toolBox.IsGroupEditorActive;
			Settings.IsLayersListActive = toolBox.IsLayersListActive;
		}
	}
}
