/*
 * Base for chart value items: each exposes an editable caption, the schema fields it selects and a
 * way to build its ChartValue settings. Each item also checks its caption as an expression, and
 * changes are raised through SetProperty.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common.Model;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class ValueItemBase : ActiveModel, IValidatable
    {
        private string _caption;

        public abstract IEnumerable<ISchemaField> GetSelectedFields();

        public abstract ChartValue CreateValueSettings();

        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                SetProperty(ref _caption, value);
            }
        }

        private bool _isValid = true;

        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                SetProperty(ref _isValid, value);
            }
        }

        public ValidationResult Validate()
        {
            ExpressionInfo expressionInfo = ExpressionInfo.FromString(Caption);
            // IsValid reflects only whether the caption parses as an expression, so a blank
            // caption can leave it true and still fail the check below.
            IsValid = expressionInfo.IsValid();
            if (IsValid && !string.IsNullOrWhiteSpace(Caption))
            {
                return ValidationResult.Valid;
            }
            // Either failure, a parse error or a blank caption, yields InvalidCaption.
            return new ValidationResult(ValidationErrorCode.InvalidCaption);
        }
    }
}
