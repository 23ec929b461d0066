/*
 * Holds a report's execution details: start time, user ID, language, folder and name. It exposes
 * them only through explicit implementations of the rendering interface. Both constructors stamp
 * ExecutionTime with local DateTime.Now. One copies values from an optional existing service, with
 * fallbacks. The other takes the folder and name directly. UserID is looked up lazily on first
 * read.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;

namespace GrapeCity.ActiveReports.Core.Rendering
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ReportInformationService : Extensibility.Rendering.IReportInformationService
	{
		private string _userID;

		private readonly string _language;
		private readonly string _reportFolder;
		private readonly string _reportName;

		/// <summary>
		/// With no service, name, folder and user are "", and language is the current culture name,
		/// for example "en-US".
		/// </summary>
		public ReportInformationService(Extensibility.Rendering.IReportInformationService service = null)
		{
			(this as Extensibility.Rendering.IReportInformationService).ExecutionTime = DateTime.Now;

			this._reportName = service?.ReportName ?? "";
			this._reportFolder = service?.ReportFolder ?? "";

			this._language = service?.Language ?? CultureInfo.CurrentCulture.Name;
			// An empty user ID here still triggers the lookup in the UserID getter.
			this._userID = service?.UserID ?? "";
		}

		public ReportInformationService(string reportFolder, string reportName)
		{
			(this as Extensibility.Rendering.IReportInformationService).ExecutionTime = DateTime.Now;

			this._reportName = reportName;
			this._reportFolder = reportFolder;
			// _userID stays null, so the UserID getter resolves it.
			this._language = CultureInfo.CurrentCulture.Name;
		}

		DateTime Extensibility.Rendering.IReportInformationService.ExecutionTime { get; set; }

		string Extensibility.Rendering.IReportInformationService.UserID
		{
			get
			{
				// A non-empty result is cached; an empty one is fetched again on the next read.
				if (string.IsNullOrEmpty(_userID))
					_userID = User.GetUserID();

				return _userID;
			}
		}

		string Extensibility.Rendering.IReportInformationService.Language
		{
			get
			{
				return _language;
			}
		}

		string Extensibility.Rendering.IReportInformationService.ReportFolder
		{
			get
			{
				return _reportFolder;
			}
		}

		string Extensibility.Rendering.IReportInformationService.ReportName
		{
			get
			{
				return _reportName;
			}
		}
	}
}
