/*
 * Presents a length-valued report property as a slider whose integer positions are length units
 * multiplied by a denominator. Writing turns the slider position back into a length string,
 * re-expresses it in centimeters or inches per the designer culture, and stores it as an
 * expression; reading evaluates the stored expression, converts it to the slider's units and
 * scales it up. Both services are looked up on first use and cached.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	/// <summary>
	/// Represents a <see cref="TrackBarEditor"/> wrapper that works with <see cref="ExpressionInfo"/> values.
	/// </summary>
	internal sealed class TrackBarEditorExpression : TrackBarEditor
	{
		private readonly string _measureSystem;
		private IExpressionEvaluatorService _expressionEvaluator;
		private readonly float _denominator;
		private DesignerCultureService _cultureService;

		public TrackBarEditorExpression(IServiceProvider serviceProvider,
			ReportItem owner,
			string controlLabelText,
			ComponentProperty componentProperty,
			TrackBarInfo trackBarInfo,
			string measureSystem,
			float denominator)
			: base(serviceProvider, owner, controlLabelText, componentProperty, trackBarInfo)
		{
			_measureSystem = measureSystem;
			_denominator = denominator;
			// The base constructor already called UpdateUI before the measure system and
			// denominator were assigned; this call reloads the slider with them in place.
			UpdateUI();
		}

		protected override void SetValue()
		{
			// With measure system "in" and denominator 10, slider position 25 gives "2.5in"; in a
			// metric culture that becomes 6.35 via ToCentimeters and is stored as "6.35cm".
			var s = string.Format(CultureInfo.InvariantCulture, "{0}" + _measureSystem, _trackBar.Value / _denominator);
			var l = new Length(s);
			var openReportValue = CultureService.IsMetric ? string.Format(CultureInfo.InvariantCulture, "{0}", l.ToCentimeters()) + "cm" : string.Format(CultureInfo.InvariantCulture, "{0}", l.ToInches()) + "in";
			openReportValue = string.Format(CultureInfo.InvariantCulture, "{0}", openReportValue);
			var converter = new StringExpressionInfoConverter();
			var openValueReport = (ExpressionInfo)converter.ConvertFromString(openReportValue);
			_componentProperty.SetValue(openValueReport);
		}

		protected override int? GetValue()
		{
			var value = _componentProperty.GetValue() as ExpressionInfo;
			// A missing expression, or one that evaluates to an empty string, puts the slider at
			// its default position.
			if (value == null)
				return _trackBarInfo.DefaultValue;
			var evaluatedValue = Convert.ToString(ExpressionEvaluator.Evaluate(value), CultureInfo.CurrentCulture);
			if (string.IsNullOrEmpty(evaluatedValue))
				return _trackBarInfo.DefaultValue;
			var l = new Length(evaluatedValue);
			// Read in the slider's measure system, scaled by the denominator, then clamped to the
			// slider range before truncation to int.
			var inches = (string.Equals(_measureSystem, "cm", StringComparison.OrdinalIgnoreCase) ? l.ToCentimeters() : l.ToInches()) * _denominator;
			if (inches < _trackBarInfo.Min)
				return _trackBarInfo.Min;
			if (inches > _trackBarInfo.Max)
				return _trackBarInfo.Max;
			// For example, 2.54cm read with measure system "cm" and denominator 10 gives 25.4,
			// which truncates to 25.
			return (int)inches;
		}
		private DesignerCultureService CultureService
		{
			get
			{
				if (_cultureService == null)
				{
					if (ServiceProvider != null)
					{
						_cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
					}
				}
				return _cultureService;
			}
		}
		private IExpressionEvaluatorService ExpressionEvaluator
		{
			get
			{
				if (_expressionEvaluator == null)
				{
					if (ServiceProvider != null)
					{
						_expressionEvaluator = (IExpressionEvaluatorService)ServiceProvider.GetService(typeof(IExpressionEvaluatorService));
					}
				}
				return _expressionEvaluator;
			}
		}
	}
}
