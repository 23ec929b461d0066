/*
 * Holds the dataset item base and the data source button model used by the wizard's selection
 * pages. DataSetItem keeps a name with a validity flag that a rename resets and Validate
 * recomputes through an IValidator. DataSourceButton's Select command clears sibling buttons
 * through the owner's callback, marks itself selected and refreshes Next. DataSourceInfo only
 * carries a name, descriptor and report data source together.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common;
using IDataSetField =
	GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField;
using GrapeCity.ActiveReports.Design.Configuration;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Image = System.Drawing.Image;
	internal class DataSetItem : ActiveModel, IDataSetViewModel, IDataSetItem
	{
		private string _dataSetName;
		private bool _isDataSetNameValid = true;

		protected IValidator Validator { get; }

		public DataSetItem(IValidator validator)
		{
			Validator = validator;
		}

		public string DataSetName
		{
			get => _dataSetName;
			// Renaming marks the name valid again until the next Validate call decides otherwise.
			set { SetProperty(ref _dataSetName, value); IsDataSetNameValid = true; }
		}

		public bool IsDataSetNameValid
		{
			get => _isDataSetNameValid;
			private set => SetProperty(ref _isDataSetNameValid, value);
		}
		public bool IsValidated { get; protected set; }

		/// <summary>
		/// The validator's overall state after ValidateDataSet drives both flags, so any validation
		/// failure also marks the name invalid.
		/// </summary>
		protected void Validate()
		{
			Validator.ValidateDataSet(this);
			IsValidated = Validator.ValidationState == ValidationState.Validated;
			IsDataSetNameValid = IsValidated;
		}
	}

	/// <summary>
	/// Data source selection button model
	/// </summary>
	internal class DataSourceButton : ActiveModel
	{
		public DataSourceButton(IDelegateCommand next, Image image, DataSourceType type, DataSourceDescriptor dataSource, Action<DataSourceButton> resetSelection)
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
			// The command has no can-execute check, so it can always run. The reset runs before
			// Selected is set so the button's own change comes last.
			Select = new DelegateCommand(() =>
				{
					_resetSelection(this);
					Selected = true;
					Next.RaiseCanExecuteChanged();
				}
			);
		}

		public Image Image { get; }

		public DataSourceType DataSourceType { get; }
		public DataSourceDescriptor DataSource { get; }

		private bool _selected;
		private readonly Action<DataSourceButton> _resetSelection;

		public bool Selected
		{
			get => _selected;
			set => SetProperty(() => Selected, ref _selected, value);
		}

		public IDelegateCommand Select { get; private set; }
		public IDelegateCommand Next { get; private set; }
	}

	internal sealed class DataSourceInfo
	{
		public string DataSourceName { get; set; }
		public DataSourceDescriptor DataSourceDescriptor { get; set; }
		public PageReportModel.DataSource ReportDataSource { get; set; }
	}
}
