/*
 * Stores the designer's recent-file list in the session settings as strings of the form path,Type
 * and turns them into RecentFileEntry values. AddToRecentFiles moves or appends an entry at the
 * end, trims the oldest entries past 30, saves the settings and raises RecentFilesChanged.
 * GetRecentFilesNames parses the stored strings back in stored order, oldest first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Advanced;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
	internal struct RecentFileEntry
	{
		public string filePath;
		public DesignerReportType reportType;

		public RecentFileEntry(string path, DesignerReportType type)
		{
			filePath = path;
			reportType = type;
		}
	}

	internal static class RecentFilesManager
	{
		private const int maxSavedCount = 30;

		public static Action RecentFilesChanged;

		public static List<RecentFileEntry> GetRecentFilesNames()
		{
			var recentFilesNames = new List<RecentFileEntry>();
			var recentFilesStorage = DesignerForm.Instance.SessionManager.Settings.RecentFiles;
			if (recentFilesStorage != null)
			{
				if (recentFilesStorage.Count > 0)
				{
					foreach (var serviceName in recentFilesStorage)
					{
						// The type name is the last comma-separated field and the rest is
						// rejoined, so paths containing commas survive: "a,b.rdlx,Page" gives path
						// "a,b.rdlx" and type Page. Strings with no comma are skipped.
						var recentFileData = serviceName.Split(',').ToList();
						if (recentFileData.Count >= 2)
						{
							var typeName = recentFileData[recentFileData.Count - 1];
							var path = string.Join(",", recentFileData.Take(recentFileData.Count - 1));
							DesignerReportType type;
							switch (typeName)
							{
								case "Page":
									type = DesignerReportType.Page;
									break;
								case "Section":
									type = DesignerReportType.Section;
									break;
								// Any name other than Page or Section maps to Rdl.
								default:
									type = DesignerReportType.Rdl;
									break;
							}
							recentFilesNames.Add(new RecentFileEntry(path, type));
						}
					}
				}
			}
			return recentFilesNames;
		}

		public static void AddToRecentFiles(RecentFileEntry currentFile)
		{
			var sessionManager = DesignerForm.Instance.SessionManager;
			if (sessionManager.Settings.RecentFiles == null)
				sessionManager.Settings.RecentFiles = new StringCollection();
			var recentFilesStorage = sessionManager.Settings.RecentFiles;
			// The enum's member name is written as the type field, matching the names parsed in
			// GetRecentFilesNames.
			var itemString = currentFile.filePath + "," + currentFile.reportType;
			// An identical existing entry is removed first, so reopening a file moves it to the
			// newest end instead of duplicating it.
			if (recentFilesStorage.Contains(itemString))
				recentFilesStorage.RemoveAt(recentFilesStorage.IndexOf(itemString));
			recentFilesStorage.Add(itemString);
			if (recentFilesStorage.Count > maxSavedCount)
			{
				// Index 0 holds the oldest entry.
				recentFilesStorage.RemoveAt(0);
			}
			sessionManager.SaveSettings();
			// This is raised after saving, so handlers that re-read the settings see the new
			// entry.
			RecentFilesChanged?.Invoke();
		}
	}
}
