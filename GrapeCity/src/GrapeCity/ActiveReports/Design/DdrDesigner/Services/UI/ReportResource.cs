/*
 * Name and full file path of one report resource, set only by the constructor;
 * ReportResourceProvider supplies the name without its extension.
 */
using GrapeCity.ActiveReports.Design;
using System.IO;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	internal sealed class ReportResource : IReportResource
	{
		private string _name = string.Empty;
		private string _path = string.Empty;

		public ReportResource(string name, string path)
		{
			_name = name;
			_path = path;
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public string Path
		{
			get
			{
				return _path;
			}
		}
	}
}
