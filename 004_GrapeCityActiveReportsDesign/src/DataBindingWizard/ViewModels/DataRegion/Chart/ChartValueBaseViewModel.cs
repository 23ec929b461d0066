/*
 * Base for chart value view models: keeps the shared caption and validity flag, and leaves
 * selected fields and model creation to subclasses.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common.Model;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart
{
	internal abstract class ChartValueBaseViewModel : ActiveModel, IValidatable
	{
		private string _caption;
		private bool _isValid = true;

		public string Caption
		{
			get => _caption;
			set => SetProperty(ref _caption, value);
		}

		public bool IsValid
		{
			get => _isValid;
			set => SetProperty(ref _isValid, value);
		}

		public abstract IEnumerable<ISchemaField> GetSelectedFields();

		public abstract ChartValueBaseModel CreateValueSettings();

		/// <summary>
		/// IsValid reflects only whether the caption parses as an expression. InvalidCaption is
		/// also returned for a null or whitespace caption.
		/// </summary>
		public ValidationResult Validate()
		{
			var expressionInfo = ExpressionInfo.FromString(Caption);
			IsValid = expressionInfo.IsValid();
			if (!IsValid || string.IsNullOrWhiteSpace(Caption))
			{
				return new ValidationResult(ValidationErrorCode.InvalidCaption);
			}
			return ValidationResult.Valid;
		}
	}
}
