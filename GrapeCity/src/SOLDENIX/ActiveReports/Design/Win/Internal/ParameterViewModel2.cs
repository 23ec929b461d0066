/*
 * Holds one query parameter's editable fields and checks its name through the parent view model.
 * Validate hands this instance to ParentViewModel.ValidateParameter, then reads the parent's
 * ValidationState to set IsNameValid, which IsValid mirrors.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ParameterViewModel2 : ActiveModel, IParameterViewModel
	{
		public bool IsValid => IsNameValid;

		private string _name;

		public string Name
		{
			get => _name;
			set => SetProperty(ref _name, value);
		}


		/// <summary>
		/// Starts true so that a new parameter is not shown as invalid before the first Validate
		/// call.
		/// </summary>
		private bool _isNameValid = true;
		public bool IsNameValid
		{
			get => _isNameValid;
			private set => SetProperty(ref _isNameValid, value);
		}


		private string _testingValue;
		public string TestingValue
		{
			get => _testingValue;
			set => SetProperty(ref _testingValue, value);
		}


		private ReportParameterDataType _dataType;
		public ReportParameterDataType DataType
		{
			get => _dataType;
			set => SetProperty(ref _dataType, value);
		}


		private InputSource _inputSource;
		public InputSource InputSource
		{
			get => _inputSource;
			set => SetProperty(ref _inputSource, value);
		}


		private bool _isSelected;

		/// <summary>
		/// Hidden from property grids and similar browsers, though still usable in bindings.
		/// </summary>
		[Browsable(false)]
		public bool IsSelected
		{
			get => _isSelected;
			set => SetProperty(ref _isSelected, value);
		}

		private readonly ParentViewModel _validator;
		public ParameterViewModel2(ParentViewModel validator)
		{
			_validator = validator;
		}

		public void Validate(bool specifyName = true)
		{
			_validator.ValidateParameter(this, specifyName);
			// The result is only available as the parent's state, so it must be read after
			// ValidateParameter returns.
			IsNameValid = _validator.ValidationState == ValidationState.Validated;
		}
	}
}
