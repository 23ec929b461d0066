/*
 * A bindable report parameter row. Its name, testing value, data type, input source and selection
 * flag raise change notifications through SetProperty. Validate hands the name check to the
 * injected IValidator and then reads back that validator's ValidationState to set IsNameValid.
 * IsValid simply mirrors IsNameValid.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common.Model;
using System.ComponentModel;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ParameterItem : ActiveModel, IParameterViewModel
	{
        private readonly IValidator _validator;
        private string _name;
        public bool IsValid => IsNameValid;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private bool _isNameValid = true;
        public bool IsNameValid
        {
            get => _isNameValid;
            private set => SetProperty(() => IsNameValid, ref _isNameValid, value);
        }

        private string _testingValue;
        public string TestingValue
        {
            get => _testingValue;
            set => SetProperty(() => TestingValue, ref _testingValue, value);
        }

        private ReportParameterDataType _dataType;
        public ReportParameterDataType DataType
        {
            get => _dataType;
            set => SetProperty(() => DataType, ref _dataType, value);
        }

        private InputSource _inputSource;
        public InputSource InputSource
        {
            get => _inputSource;
            set => SetProperty(() => InputSource, ref _inputSource, value);
        }

        private bool _isSelected;
        /// <summary>
        /// Hidden from property grids.
        /// </summary>
        [Browsable(false)]
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(() => IsSelected, ref _isSelected, value);
        }

        /// <summary>
        /// This constructor sets no validator.
        /// </summary>
        public ParameterItem()
        {
            IsNameValid = true;
        }

        public ParameterItem(IValidator validator)
        {
            _validator = validator;
        }

        /// <summary>
        /// Relies on the validator leaving its result in ValidationState. Any state other than
        /// Validated marks the name invalid. Passing false for displayAlert suppresses the alerts.
        /// </summary>
        public void Validate(bool displayAlert = true)
        {
            _validator.ValidateParameter(this, displayAlert);
            IsNameValid = _validator.ValidationState == ValidationState.Validated;
        }
    }
}
