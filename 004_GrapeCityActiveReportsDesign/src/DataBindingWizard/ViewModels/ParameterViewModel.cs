/*
 * View model for one report parameter in the data binding wizard. The name, testing value, data
 * type, input source and selection flag are stored through the base class's SetProperty. Name
 * validity comes from an injected validator: Validate hands the whole item to that validator and
 * then reads back the validator's state. The validity flag therefore reflects only the most recent
 * validation.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class ParameterViewModel : ActiveModel, IParameterViewModel
    {
        /// <summary>
        /// Only the name is checked, so an item is valid exactly when its last name validation
        /// succeeded.
        /// </summary>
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
            // The setter is private so that only Validate changes it. It starts true, so an item
            // that was never validated counts as valid.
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

        [Browsable(false)]
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(() => IsSelected, ref _isSelected, value);
        }

        public ParameterViewModel()
        {
            IsNameValid = true;
        }

        public ParameterViewModel(IValidator validator)
        {
            _validator = validator;
        }

        public void Validate(bool displayAlert = true)
        {
            _validator.ValidateParameter(this, displayAlert);
            // Read after the call, because the validator reports its outcome through one state
            // property rather than a return value.
            IsNameValid = _validator.ValidationState == ValidationState.Validated;
        }

        private string _name;
        private string _testingValue;
        private ReportParameterDataType _dataType;
        private InputSource _inputSource;
        private bool _isSelected;

        private readonly IValidator _validator;
    }
}
