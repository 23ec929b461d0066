/*
 * Offers one selectable option per data region type and reports which is chosen. Each option
 * receives ResetSelection as its callback, which clears the others so one option stays selected;
 * the Table option starts selected, and DataRegionType falls back to Table when nothing is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DataRegionTypeSelector : ActiveModel
	{
		private List<DataRegionOption> _buttonsVM;

		public List<DataRegionOption> ButtonsVM => _buttonsVM;

		public DataRegionType DataRegionType
		{
			get
			{
				// The first selected option wins; an empty list or no selection yields Table.
				DataRegionType? dataRegionType = _buttonsVM.FirstOrDefault((DataRegionOption option) => option.Selected)?.DataRegionType;
				if (!dataRegionType.HasValue)
				{
					return DataRegionType.Table;
				}
				return dataRegionType.Value;
			}
		}

		public DataRegionTypeSelector(IEnumerable<DataRegionType> reportTypes, IAsyncCommand command)
		{
			if (reportTypes == null)
			{
				throw new ArgumentNullException("reportTypes");
			}
			SetButtons(reportTypes, command);
		}

		/// <summary>
		/// Builds the options without a command.
		/// </summary>
		public DataRegionTypeSelector(IEnumerable<DataRegionType> reportTypes)
			: this(reportTypes, (IAsyncCommand)null)
		{
		}

		private void SetButtons(IEnumerable<DataRegionType> reportTypes, IDelegateCommand command)
		{
			_buttonsVM = new List<DataRegionOption>();
			foreach (DataRegionType item in reportTypes)
			{
				DataRegionOption option = new DataRegionOption(item, ResetSelection, command);
				// Table is preselected; if the sequence lists Table twice, both copies start
				// selected.
				if (item == DataRegionType.Table)
				{
					option.Selected = true;
				}
				_buttonsVM.Add(option);
			}
		}

		/// <summary>
		/// Deselects every option other than the one passed in, leaving that option's own state as
		/// it is.
		/// </summary>
		private void ResetSelection(DataRegionOption selected)
		{
			foreach (DataRegionOption item in _buttonsVM)
			{
				if (item == selected)
				{
					continue;
				}
				if (item.Selected)
				{
					item.Selected = false;
				}
			}
		}
	}
}
