/*
 * Holds the buttons for the offered report types and reports the chosen type. Each button receives
 * ResetSelection as its callback, so selecting one clears the others and raises a change
 * notification for ReportType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportTypeSelector : ActiveModel
	{
		private List<ReportTypeButton> _buttonsVM;

		public ReportTypeSelector(IEnumerable<ReportOption> reportOptions)
		{
			if (reportOptions == null)
			{
				throw new ArgumentNullException(nameof(reportOptions));
			}

			SetButtons(reportOptions);
		}

		private void SetButtons(IEnumerable<ReportOption> reportOptions)
		{
			_buttonsVM = new List<ReportTypeButton>();

			foreach (var option in reportOptions)
			{
				var button = new ReportTypeButton(option, ResetSelection);
				// When the RdlMultiSection option is offered, it starts out selected.
				if (option.ReportType == ReportWizardReportType.RdlMultiSection)
				{
					button.Selected = true;
				}
				_buttonsVM.Add(button);
			}
		}

		private void ResetSelection(ReportTypeButton current)
		{
			foreach (var item in _buttonsVM)
			{
				if (item == current)
				{
					continue;
				}

				if (item.Selected)
				{
					item.Selected = false;
				}
			}
			RaisePropertyChanged(nameof(ReportType));
		}

		public List<ReportTypeButton> ButtonsVM => _buttonsVM;

		/// <summary>
		/// Returns the first selected button's type, or RdlMultiSection when none is selected, for
		/// example when the options omit it and the user has not chosen yet.
		/// </summary>
		public ReportWizardReportType ReportType
		{
			get
			{
				var selected = _buttonsVM
					.FirstOrDefault(vm => vm.Selected)
					?.ReportType;
				return selected ?? ReportWizardReportType.RdlMultiSection;
			}
		}
	}
}
