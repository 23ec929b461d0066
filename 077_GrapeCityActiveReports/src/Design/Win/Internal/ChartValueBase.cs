/*
 * Defines the common base for chart values: a caption with a validity flag, plus abstract members
 * that report the bound fields and build the settings object.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class ChartValueBase : ActiveModel, IValidatable
    {
        public abstract IEnumerable<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField> GetSelectedFields();
        public abstract ChartValueSettingsBase CreateValueSettings();

        private string _caption;

        public string Caption 
        {
            get { return _caption; }
            set { SetProperty(ref _caption, value, null, nameof(Caption)); }
        }

        private bool _isValid = true;
        public bool IsValid
        {
            get { return _isValid; }
            set { SetProperty(ref _isValid, value, null, nameof(IsValid)); }
        }

        public ValidationResult Validate()
        {
            // The caption is parsed as an expression, and IsValid records the result before the
            // checks below. A blank caption also fails with InvalidCaption, even if it parsed.
            var exp = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(Caption);
            IsValid = exp.IsValid();

            if (!IsValid || string.IsNullOrWhiteSpace(Caption))
                return new ValidationResult(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ValidationErrorCode.InvalidCaption);
            return ValidationResult.Valid;
        }
    }
}
