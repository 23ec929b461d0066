/*
 * Drives the wizard page where the user picks a data source provider. SelectDataSourceViewModel
 * builds one DataSourceButtonViewModel per provider, each with an icon from a static table, and
 * watches every button's Selected flag to keep SelectedDataSource in step. Clicking a button runs
 * its Select command, which deselects the other buttons through ResetSelection, marks itself
 * selected and makes the shared Next command re-check whether it can run. AvailableDataSourceTypes
 * lists the categories that at least one provider belongs to, and DataSourceModel is a plain
 * holder for a named source.
 */
using System;
using GrapeCity.Viewer.Common.Model;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.Viewer.Common;
using System.Linq;
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.Tools;
using Image = System.Drawing.Image;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    using static GrapeCity.ActiveReports.Design.Win.Internal.ImageExtensions;
	internal class DataSourceButtonViewModel : ActiveModel
	{
		private bool _selected;

		private readonly Action<DataSourceButtonViewModel> _resetSelection;

		public DataSourceButtonViewModel(IDelegateCommand next, 
			Image image, 
			DataSourceType type, 
			DataSourceDescriptor dataSource, 
			Action<DataSourceButtonViewModel> resetSelection)
		{
			_resetSelection = resetSelection;
			Next = next;
			DataSource = dataSource;
			DataSourceType = type;
			Image = image;
			InitCommand();
		}

		private void InitCommand()
		{
			Select = new DelegateCommand(() =>
			{
				_resetSelection(this);
				Selected = true;
				// Unlike the data region button, Next is called here without a null check, so a
				// command must be passed in.
				Next.RaiseCanExecuteChanged();
			});
		}

		public Image Image { get; }
		public DataSourceType DataSourceType { get; }
		public DataSourceDescriptor DataSource { get; }
		public bool Selected
		{
			get => _selected;
			set => SetProperty(() => Selected, ref _selected, value);
		}
		public IDelegateCommand Select { get; private set; }
		public IDelegateCommand Next { get; private set; }
	}

	internal  class SelectDataSourceViewModel : ActiveModel
	{
		private readonly IDelegateCommand _next;
		private List<DataSourceType> _dataSourceTypes;
		private DataSourceDescriptor[] _dataProviders;
		private readonly List<DataSourceButtonViewModel> _buttonsVM;
		private DataSourceDescriptor _selectedDataSource;

		public SelectDataSourceViewModel(DataSourceDescriptor[] dataProviders, IDelegateCommand next)
		{
			_next = next;
			_dataProviders = dataProviders;
			// Keeps this fixed order but drops any category no provider belongs to; with providers
			// only in File and DataBase, the list is DataBase, File.
			_dataSourceTypes = new[]
				{
					DataSourceType.DataBase,
					DataSourceType.File,
					DataSourceType.WebAPI,
					DataSourceType.Programmatic,
					DataSourceType.Custom
				}.Where(x => _dataProviders.Any(y => x == y.Category)).ToList();

			// Every provider must have an entry in Icons, or GetIcon throws here and construction
			// fails.
			_buttonsVM = _dataProviders.Select(CreateDataSourceButton).ToList();

			foreach (var button in _buttonsVM)
			{
				// The listener is attached before the Json preselection below, so that
				// preselection already updates SelectedDataSource.
				button.Listen(m => m.Selected, () =>
				{
					SelectedDataSource = button.DataSource;
				});

				if (button.DataSource.Type == DataSources.Json)
				{
					// Set directly rather than through Select, so ResetSelection and Next are not
					// invoked for this default.
					button.Selected = true;
				}
			}
		}
		

		public DataSourceDescriptor SelectedDataSource
		{
			get => _selectedDataSource;
			set => SetProperty(() => SelectedDataSource, ref _selectedDataSource, value);
		}

		DataSourceButtonViewModel CreateDataSourceButton(DataSourceDescriptor dataSource)
		{
			return new DataSourceButtonViewModel(_next, GetIcon(dataSource), dataSource.Category, dataSource, ResetSelection);
		}
		void ResetSelection(DataSourceButtonViewModel current)
		{
			foreach (var b in _buttonsVM)
			{
				// Only buttons that are still selected are touched, so the others raise no
				// property change.
				if (b != current && b.Selected)
					b.Selected = false;

			}
		}

		internal List<DataSourceButtonViewModel> ButtonsVM => _buttonsVM;
		internal IList<DataSourceType> AvailableDataSourceTypes => _dataSourceTypes;
		
		System.Drawing.Bitmap GetIcon(DataSourceDescriptor dataSourceDescriptor)
		{
			if (Icons.TryGetValue(dataSourceDescriptor, out var icon)) return icon;
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Built once for the type; each bitmap is a transparent copy of its resource image and is
		/// shared by all instances.
		/// </summary>
		private static readonly Dictionary<DataSourceDescriptor, Bitmap> Icons =
			new Dictionary<DataSourceDescriptor, Bitmap>
			{
				{DataSourceDescriptor.Json, DataBindingWizardResources.JSON_small.MakeTransparentCopy()},
				{DataSourceDescriptor.XLS, DataBindingWizardResources.XLS_small.MakeTransparentCopy()},
				{DataSourceDescriptor.CSV, DataBindingWizardResources.CSV_small.MakeTransparentCopy()},
				{DataSourceDescriptor.JsonAPI, DataBindingWizardResources.json_api_small.MakeTransparentCopy()},
				{DataSourceDescriptor.XML, DataBindingWizardResources.XML_small.MakeTransparentCopy()},
				{
					DataSourceDescriptor.MSSQLServer,
					DataBindingWizardResources.MSSQLSERVER_small.MakeTransparentCopy()
				},
				{DataSourceDescriptor.MySQL, DataBindingWizardResources.MySQL_small.MakeTransparentCopy()},
				{DataSourceDescriptor.SQLite, DataBindingWizardResources.sqlite_small.MakeTransparentCopy()},
				{DataSourceDescriptor.PostgreSQL, DataBindingWizardResources.PostgreSQL_small.MakeTransparentCopy()},
				{DataSourceDescriptor.Object, DataBindingWizardResources.object_small.MakeTransparentCopy()}
			};
	}

	internal sealed class DataSourceModel
	{
		public string DataSourceName { get; set; }
		public DataSourceDescriptor DataSourceDescriptor { get; set; }

		public PageReportModel.DataSource ReportDataSource { get; set; }
	}

	
}
