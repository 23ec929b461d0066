/*
 * Owns the stepped groupings collection, the selected fields and a stepped-row-groups flag. It
 * keeps CountGroups in step with the additions and removals that the collection's ListChanged
 * event reports. SetExpandCollapse pushes one expand/collapse value to the groups.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SteppedGroupingsModel : ActiveModel, WizardModel2.IGroupingsProvider
	{
		public GroupingCollectionViewModel<SteppedGroup> Groupings { get; }
		public IEnumerable<ISchemaField> Fields { get; }

		IEnumerable<IGroupItem> WizardModel2.IGroupingsProvider.Groupings => Groupings?.Items;

		private bool _steppedRowGroups;

		public bool SteppedRowGroups
		{
			get
			{
				return _steppedRowGroups;
			}
			set
			{
				SetProperty<bool>((() => SteppedRowGroups), ref _steppedRowGroups, value);
			}
		}

		private int _countGroups;

		public int CountGroups
		{
			get
			{
				return _countGroups;
			}
			set
			{
				SetProperty<int>((() => CountGroups), ref _countGroups, value);
			}
		}

		/// <summary>
		/// Only ItemAdded and ItemDeleted adjust the count, and other change kinds, including a
		/// reset, leave it unchanged. The count starts at zero and reflects only events raised
		/// after the handler is attached.
		/// </summary>
		private void ListChangedListChanged(object a, ListChangedEventArgs b)
		{
			switch (b.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					CountGroups++;
					break;

				case ListChangedType.ItemDeleted:
					CountGroups--;
					break;
			}
		}

		public SteppedGroupingsModel(IEnumerable<ISchemaField> selectedFields, ReportWizardReportType reportType)
		{
			Fields = selectedFields;
			// by default
			SteppedRowGroups = false;
			Groupings = new GroupingCollectionViewModel<SteppedGroup>(() => new SteppedGroup(selectedFields, reportType));
			Groupings.Items.ListChanged += ListChangedListChanged;
		}

		internal void SetExpandCollapse(bool a)
		{
			if (Groupings?.Items == null)
			{
				return;
			}

			// The bound stops one short of Count, so the last group keeps its current value. With
			// three groups, only indexes 0 and 1 change.
			for (var b = 0; b < Groupings.Items.Count - 1; b++)
			{
				Groupings.Items.ElementAt(b).IsExpandCollapse = a;
			}
		}
	}
}
