/*
 * Holds one report parameter's editable fields and its name-validation result for the parameter
 * editor. Validate asks the injected validator to check this item. It then copies the validator's
 * resulting ValidationState into IsNameValid, which is all that IsValid reports.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ParameterViewModel2 : ActiveModel, INamedItem
	{
		private string _name;
		private string _testingValue;
		private ReportParameterDataType _dataType;
		private InputSource _inputSource;
		private bool _isSelected;
		private readonly IDataSetValidator _validator;

		public bool IsValid => IsNameValid;

		public string Name
		{
			get => _name;
			set
			{
				// Changing the name does not revalidate it; callers must call Validate.
				SetProperty(ref _name, value);
			}
		}

		public bool IsNameValid
		{
			get => _isNameValid;
			private set => SetProperty(() => IsNameValid, ref _isNameValid, value);
		}
		
		public string TestingValue
		{
			get => _testingValue;
			set => SetProperty(() => TestingValue, ref _testingValue, value);
		}

		public ReportParameterDataType DataType
		{
			get => _dataType;
			set => SetProperty(() => DataType, ref _dataType, value);
		}

		public InputSource InputSource
		{
			get => _inputSource;
			set => SetProperty(() => InputSource, ref _inputSource, value);
		}

		/// <summary>
		/// Hidden from property grids; the owning collection sets it to mirror its selection.
		/// </summary>
		[Browsable(false)]
		public bool IsSelected
		{
			get => _isSelected;
			set => SetProperty(() => IsSelected, ref _isSelected, value);
		}

		private bool _isNameValid = true;

		public ParameterViewModel2()
		{
			IsNameValid = true;
		}

		public ParameterViewModel2(IDataSetValidator validator)
		{
			_validator = validator;
		}
		
		public void Validate(bool showError = true)
		{
			_validator.ValidateParameter(this, showError);
			// Read right after the call because the validator's state is shared and is overwritten
			// by its next check.
			IsNameValid = _validator.ValidationState == ValidationState.Validated;
		}
	}
}
