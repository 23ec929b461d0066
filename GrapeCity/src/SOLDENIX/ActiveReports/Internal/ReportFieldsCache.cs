using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// The report context that SectionReport.FieldsCache hands out (declared nowhere; written from its caller and
	/// IReportContextInfo): the group names of the report's group headers, its field names and its class name,
	/// gathered on first use and gathered again after Reset.
	/// </summary>
	internal sealed class ReportFieldsCache : IReportContextInfo
	{
		private readonly SectionReport _report;
		private string[] _groupNames;
		private string[] _fieldNames;

		public ReportFieldsCache(SectionReport report)
		{
			_report = report;
		}

		public bool IsActive => _groupNames != null || _fieldNames != null;

		public string[] GroupNames => _groupNames ?? (_groupNames = _report.Sections.OfType<GroupHeader>()
			.Select(g => g.DataField).Where(f => !string.IsNullOrEmpty(f)).Distinct().ToArray());

		public string[] RelationalFieldNames
		{
			get
			{
				if (_fieldNames == null)
				{
					var names = new List<string>();
					for (int i = 0; i < _report.Fields.Count; i++)
						if (!names.Contains(_report.Fields[i].Name))
							names.Add(_report.Fields[i].Name);
					_fieldNames = names.ToArray();
				}
				return _fieldNames;
			}
		}

		public string[] ReportClassNames => new[] { _report.GetType().FullName };

		public void Reset()
		{
			_groupNames = null;
			_fieldNames = null;
		}
	}
}
