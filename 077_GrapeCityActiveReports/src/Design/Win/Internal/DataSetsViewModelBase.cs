/*
 * Supplies the dataset list collection and the base class for its items. The collection installs
 * its own item factory, so each new item gets a generated name from a per-collection counter. Each
 * item tracks its name and whether its last validation passed. Setting the name clears the invalid
 * flag until Validate runs again.
 */
using System;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DataSetCollection2<T>: CollectionEditor2<T> where T : DataSetItemBase
	{
		private readonly Func<T> _createDataSetFn;
		/// <summary>
		/// Only ever incremented, so generated names are not reused: after DataSet1 and DataSet2,
		/// removing one still gives DataSet3 next.
		/// </summary>
		private int _lastNameIndex = 1;

		public DataSetCollection2(Func<T> createDataSetFn) : base(null)
		{
			_createDataSetFn = createDataSetFn;
			CreateItem = CreateNewItem;
		}
		private T CreateNewItem()
		{
			var dataSet = _createDataSetFn();
			dataSet.DataSetName = GetNextName();
			return dataSet;
		}
		private string GetNextName() => $"DataSet{_lastNameIndex++}";
	}

	internal class DataSetItemBase : ActiveModel, IDataSetInfo
	{
		private string _dataSetName;
		private bool _isDataSetNameValid = true;

		public DataSetItemBase(IDataSetValidator validator)
		{
			Validator = validator;
		}

		protected IDataSetValidator Validator { get; }
		public bool IsValidated { get; protected set; }
		public string DataSetName
		{
			get => _dataSetName;
			set
			{
				SetProperty(ref _dataSetName, value);
				// A new name counts as valid until Validate checks it again.
				IsDataSetNameValid = true;
			}
		}

		public bool IsDataSetNameValid
		{
			get => _isDataSetNameValid;
			private set => SetProperty(ref _isDataSetNameValid, value);
		}

		/// <summary>
		/// After ValidateDataSet, only the Validated state marks the item validated and its name
		/// valid; any other state marks both false.
		/// </summary>
		protected void Validate()
		{
			Validator.ValidateDataSet(this);
			IsValidated = Validator.ValidationState == ValidationState.Validated;
			IsDataSetNameValid = IsValidated;
		}
	}
}
