/*
 * Decides which info panels go into the header and which into the footer, and sizes them to fit a
 * given width. Both Get methods read the shared layout settings and build a list of descriptors
 * with default widths from GetWidthLength. They then hand the list to CalculateControlsWidths,
 * which shrinks every width by one common factor when the sum exceeds the page width. The
 * isPageReport flag overrides the include-header and include-footer switches: the header then
 * holds only the report name, and the footer only page numbers and date.
 */
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class InfoPanelLayoutMapper
	{
		private PageLayoutSettings _pageSettings;

		public InfoPanelLayoutMapper(PageLayoutSettings pageSettings) => this._pageSettings = pageSettings;

		/// <summary>
		/// Page numbers and date go in the header only when there is no footer to hold them; the
		/// report name stays in the header whenever it is shown.
		/// </summary>
		internal System.Collections.Generic.IEnumerable<InfoPanelDescriptor> GetHeaderControlsMap(GrapeCity.ActiveReports.PageReportModel.Length pageWidth, bool isPageReport = false)
		{
			if (!_pageSettings.IncludePageHeader && !isPageReport)
			{
				return new System.Collections.Generic.List<InfoPanelDescriptor>();
			}
			var controls = new System.Collections.Generic.List<InfoPanelDescriptor>();
			if (_pageSettings.ShowPageNumbers && !_pageSettings.IncludePageFooter && !isPageReport)
			{
				controls.Add(new InfoPanelDescriptor()
				{
					Type = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.PageNumbers,
					Width = this.GetWidthLength(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.PageNumbers),
				});
			}
			if (_pageSettings.ShowCurrentDate && !_pageSettings.IncludePageFooter && !isPageReport)
			{
				controls.Add(new InfoPanelDescriptor()
				{
					Type = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.CurrentDate,
					Width = this.GetWidthLength(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.CurrentDate),
				});
			}
			if (_pageSettings.ShowReportName)
			{
				controls.Add(new InfoPanelDescriptor()
				{
					Type = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.ReportName,
					Width = this.GetWidthLength(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.ReportName),
				});
			}
			this.CalculateControlsWidths(controls, pageWidth);
			return controls;
		}

		internal System.Collections.Generic.IEnumerable<InfoPanelDescriptor> GetFooterControlsMap(GrapeCity.ActiveReports.PageReportModel.Length pageWidth, bool isPageReport = false)
		{
			if (!_pageSettings.IncludePageFooter && !isPageReport)
			{
				return new System.Collections.Generic.List<InfoPanelDescriptor>();
			}
			var controls = new System.Collections.Generic.List<InfoPanelDescriptor>();
			// The | operator binds tighter than &&, so this reads ShowPageNumbers &&
			// (IncludePageFooter | isPageReport).
			if (_pageSettings.ShowPageNumbers && _pageSettings.IncludePageFooter | isPageReport)
			{
				controls.Add(new InfoPanelDescriptor()
				{
					Type = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.PageNumbers,
					Width = this.GetWidthLength(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.PageNumbers),
				});
			}
			if (_pageSettings.ShowCurrentDate && _pageSettings.IncludePageFooter | isPageReport)
			{
				controls.Add(new InfoPanelDescriptor()
				{
					Type = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.CurrentDate,
					Width = this.GetWidthLength(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.CurrentDate),
				});
			}
			// The report name falls back to the footer only when no header exists, mirroring the
			// header rule.
			if (_pageSettings.ShowReportName && !_pageSettings.IncludePageHeader && !isPageReport)
			{
				controls.Add(new InfoPanelDescriptor()
				{
					Type = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.ReportName,
					Width = this.GetWidthLength(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.ReportName),
				});
			}
			this.CalculateControlsWidths(controls, pageWidth);
			return controls;
		}

		/// <summary>
		/// Page numbers and date get the small default width and the report name the big one; any
		/// other kind gets an empty length.
		/// </summary>
		private GrapeCity.ActiveReports.PageReportModel.Length GetWidthLength(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType type)
		{
			switch (type)
			{
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.PageNumbers:
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.CurrentDate:
					return GrapeCity.ActiveReports.Design.Win.Internal.ReportDefaults.SmallInfoPanelWidth.ConvertToGlobalUnits();
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.ReportName:
					return GrapeCity.ActiveReports.Design.Win.Internal.ReportDefaults.BigInfoPanelWidth.ConvertToGlobalUnits();
				default:
					return GrapeCity.ActiveReports.PageReportModel.Length.Empty;
			}
		}

		/// <summary>
		/// Scales widths down in place and never up, because the factor is capped at 1. Example:
		/// page 6 in, widths 2, 2 and 4 sum to 8, so the factor is 0.75 and the new widths are 1.5,
		/// 1.5 and 3.
		/// </summary>
		private void CalculateControlsWidths(System.Collections.Generic.IEnumerable<InfoPanelDescriptor> controls, GrapeCity.ActiveReports.PageReportModel.Length pageWidth)
		{
			if (controls == null || !controls.Any())
			{
				return;
			}
			var pageWidthInInches = pageWidth.ToInches();
			var controlsWidthInInches = this.GetControlsWidthSum(controls);
			var scaleFactor = this.GetScaleFactor(pageWidthInInches, controlsWidthInInches);
			if (scaleFactor > 1)
			{
				scaleFactor = 1f;
			}
			// InfoPanelDescriptor is a class, so setting Width on the element from ElementAt
			// updates the descriptor held in the caller's list.
			for (var i = 0; i < controls.Count(); i++)
			{
				var newWidthInInches = controls.ElementAt(i).Width.ToInches() * scaleFactor;
				controls.ElementAt(i).Width = new GrapeCity.ActiveReports.PageReportModel.Length(newWidthInInches).ConvertToGlobalUnits();
			}
		}

		/// <summary>
		/// Returns 0 when the widths sum to zero, which avoids a division by zero and turns every
		/// width into 0.
		/// </summary>
		private float GetScaleFactor(float pageWidthInInches, float controlsWidthInInches) => (controlsWidthInInches > 0 ? (pageWidthInInches / controlsWidthInInches) : 0);

		/// <summary>
		/// Sums the descriptor widths in inches; null or empty input gives 0.
		/// </summary>
		private float GetControlsWidthSum(System.Collections.Generic.IEnumerable<InfoPanelDescriptor> controls)
		{
			if (controls == null || !controls.Any())
			{
				return 0;
			}
			var sumWidth = 0f;
			for (var i = 0; i < controls.Count(); i++)
			{
				sumWidth += controls.ElementAt(i).Width.ToInches();
			}
			return sumWidth;
		}
	}
}
