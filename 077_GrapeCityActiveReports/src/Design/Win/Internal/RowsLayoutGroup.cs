/*
 * View model for one group in a rows layout, seeding its header, footer, repeat, page-break and
 * expand/collapse flags from the owning layout model and the report type. Its setters keep the
 * flags consistent: removing a header or footer also clears that part's repeat option, and
 * removing the header also clears expand/collapse. Turning either back on does not restore the
 * cleared flags.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class RowsLayoutGroup : GroupingViewModel
	{
		private bool _includeGroupHeader;
		private bool _includeGroupFooter;
		private bool _repeatGroupHeader;
		private bool _repeatGroupFooter;
		private readonly ReportWizardReportType _reportType;

		public RowsLayoutGroup(IReadOnlyCollection<ISchemaField> a, ReportWizardReportType b, RowsLayoutModel c) : base(a)
		{
			// Must be stored before the lines below, since IsPageSettingsAllowed reads it. For
			// example, an RdlDashboard report makes the repeat-footer and new-page defaults false.
			_reportType = b;
		_includeGroupFooter = true;
		// These read the layout model's flag once, at construction, so later changes to that flag
		// do not update this group.
		_includeGroupHeader = c.IsRowsLayout;
		_repeatGroupHeader = c.IsRowsLayout && IsPageSettingsAllowed;
		_repeatGroupFooter = IsPageSettingsAllowed;
		StartEachGroupOnNewPage = IsPageSettingsAllowed;
		IsExpandCollapse = c.IsRowsLayout;
		}

		public bool IsPageSettingsAllowed
		{
			get
			{
				return !(_reportType == ReportWizardReportType.RdlDashboard);
			}
		}

		public bool IncludeGroupHeader
		{
			get
			{
				return _includeGroupHeader;
			}
			set
			{
				SetProperty<bool>((() => IncludeGroupHeader), ref _includeGroupHeader, value);

				if (!_includeGroupHeader)
				{
					RepeatGroupHeader = false;
					IsExpandCollapse = false;
				}
			}
		}

		public bool IncludeGroupFooter
		{
			get
			{
				return _includeGroupFooter;
			}
			set
			{
				SetProperty<bool>((() => IncludeGroupFooter), ref _includeGroupFooter, value);

				if (!_includeGroupFooter)
				{
					RepeatGroupFooter = false;
				}
			}
		}

		public bool RepeatGroupHeader
		{
			get
			{
				return _repeatGroupHeader;
			}
			set
			{
				SetProperty<bool>((() => RepeatGroupHeader), ref _repeatGroupHeader, value);
			}
		}

		public bool RepeatGroupFooter
		{
			get
			{
				return _repeatGroupFooter;
			}
			set
			{
				SetProperty<bool>((() => RepeatGroupFooter), ref _repeatGroupFooter, value);
			}
		}
	}
}
