/*
 * Keeps a most-recently-used list of opened reports in the session settings, storing each entry as
 * the path, a comma, then the report type name. AddToRecentFiles moves or appends an entry to the
 * end, trims the oldest, saves settings and raises RecentFilesChanged. GetRecentFilesNames parses
 * the entries back in stored order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	internal struct RecentFile
	{
		public string filePath;
		public DesignerReportType reportType;

		public RecentFile(string path, DesignerReportType type)
		{
			filePath = path;
			reportType = type;
		}
	}

	internal static class RecentFilesManager
	{
		const int maxSavedCount = 30;

		public static Action RecentFilesChanged;

		public static List<RecentFile> GetRecentFilesNames()
		{
			List<RecentFile> res = new List<RecentFile>();

			System.Collections.Specialized.StringCollection files = DesignerForm.Instance.SessionManager.Settings.RecentFiles;
			if (files != null)
			{
				if (files.Count > 0)
				{
					foreach (string str in files)
					{
						List<string> list = str.Split(',').ToList<string>();
						// Entries with no comma are skipped.
						if (list.Count >= 2)
						{
							DesignerReportType type;
							// Only the text after the last comma is the type, so "a,b.rdlx,Page"
							// gives path "a,b.rdlx" and Page. Unrecognised names fall back to Rdl.
							switch (list[list.Count - 1])
							{
								case "Page":
									type = DesignerReportType.Page;
									break;
								case "Section":
									type = DesignerReportType.Section;
									break;
								default:
									type = DesignerReportType.Rdl;
									break;
							}
							res.Add(new RecentFile(string.Join(",", list.Take(list.Count - 1)), type));
						}
					}
				}
			}

			return res;
		}

		public static void AddToRecentFiles(RecentFile file)
		{
			DesignerSessionManager sMgr = DesignerForm.Instance.SessionManager;
			if (sMgr.Settings.RecentFiles == null)
			{
				sMgr.Settings.RecentFiles = new System.Collections.Specialized.StringCollection();
			}

			System.Collections.Specialized.StringCollection files = sMgr.Settings.RecentFiles;
			string str = file.filePath + "," + file.reportType.ToString();
			// Removing an identical entry first keeps entries unique and moves a reopened file to
			// the end.
			if (files.Contains(str))
			{
				files.RemoveAt(files.IndexOf(str));
			}

			files.Add(str);
			// One entry is added per call, so dropping index 0, the oldest, caps the list at 30.
			if (files.Count > maxSavedCount)
			{
				files.RemoveAt(0);
			}

			sMgr.SaveSettings();

			RecentFilesChanged?.Invoke();
		}
	}
}
