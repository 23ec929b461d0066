/*
 * Manages a collection of data set view models and gives each new one a default name, while
 * DataSetViewModel tracks that name and whether the last validation passed.
 */
using System;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class DataSetsViewModel<TDataSetVm>: CollectionItemsViewModel<TDataSetVm>  where TDataSetVm : DataSetViewModel
	{
		private readonly Func<TDataSetVm> _createDataSetFn;
		/// <summary>
		/// Only ever increases, so names are never reused after a data set is removed: the first
		/// two created get "DataSet1" and "DataSet2".
		/// </summary>
		private int _lastNameIndex = 1;

		public DataSetsViewModel(Func<TDataSetVm> createDataSet):base(null)
		{
			_createDataSetFn = createDataSet;
			// The base collection calls this whenever it needs a new item.
			CreateItem = CreateNewItem;
		}

		private TDataSetVm CreateNewItem()
		{
			var item = _createDataSetFn();
			item.DataSetName = GetNextName();
			return item;
		}

		private string GetNextName()
		{
			return "DataSet" + (_lastNameIndex++);
		}
	}

	internal class DataSetViewModel : ActiveModel, IDataSetViewModel
	{
		private string _dataSetName;
		protected IValidator Validator { get; }

		public bool IsValidated { get; protected set; }

		public DataSetViewModel(IValidator validator)
		{
			Validator = validator;
		}

		public string DataSetName
		{
			get => _dataSetName;
			set
			{
				SetProperty(ref _dataSetName, value);
				// Any rename clears an earlier failure until Validate runs again.
				IsDataSetNameValid = true;
			}
		}

		private bool _isDataSetNameValid = true;

		public bool IsDataSetNameValid
		{
			get => _isDataSetNameValid;
			private set => SetProperty(ref _isDataSetNameValid, value);
		}

		protected void Validate()
		{
			Validator.ValidateDataSet(this);
			// Name validity mirrors the whole validator outcome, not only the name.
			IsValidated = (Validator.ValidationState == ValidationState.Validated);
			IsDataSetNameValid = IsValidated;
		}
	}
}
