/*
 * Owns the collection of rows-layout groups and a rows-layout flag, and exposes the groups through
 * the grouping-provider interface. New groups are built by a factory that passes this model in, so
 * each group reads IsRowsLayout at the moment it is created. UpdateGroupProperties, when called
 * with false, turns the header options off on existing groups.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class RowsLayoutModel : ActiveModel, WizardModel2.IGroupingsProvider
	{
		public GroupingCollectionViewModel<RowsLayoutGroup> Groupings { get; }

		IEnumerable<IGroupItem> WizardModel2.IGroupingsProvider.Groupings
		{
			get
			{
				return Groupings?.Items;
			}
		}

		public IReadOnlyCollection<ISchemaField> SelectedFields { get; }

		private bool _isRowsLayout;

		public bool IsRowsLayout
		{
			get
			{
				return _isRowsLayout;
			}
			set
			{
				SetProperty<bool>((() => IsRowsLayout), ref _isRowsLayout, value);
			}
		}

		public void UpdateGroupProperties(bool a)
		{
			// Passing true leaves all groups unchanged, and so does a missing collection.
			if (a || Groupings?.Items == null)
			{
				return;
			}

			foreach (var c in Groupings.Items)
			{
				if (c == null)
					continue;

				c.IncludeGroupHeader = false;
				c.RepeatGroupHeader = false;
				c.IsExpandCollapse = false;
			}
		}

		public RowsLayoutModel(IReadOnlyCollection<ISchemaField> selectedFields, ReportWizardReportType reportType)
		{
			SelectedFields = selectedFields;
			// Set before any group exists, so groups created later start with the header and
			// expand/collapse options on.
			IsRowsLayout = true;
			Groupings = new GroupingCollectionViewModel<RowsLayoutGroup>(() => new RowsLayoutGroup(selectedFields, reportType, this));		
		}
	}
}
