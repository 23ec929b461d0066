/*
 * Specializes the slider editor for a length property stored as an expression, where slider
 * positions are lengths in _measureSystem multiplied by _denominator. SetValue turns the position
 * into a length, re-expresses it in centimeters or inches depending on whether the designer
 * culture is metric, and stores it as an ExpressionInfo. GetValue evaluates the stored expression,
 * converts it back to the editor's unit, scales it and clamps it to the slider range. The culture
 * and expression services are looked up lazily on first use.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal sealed partial class TrackBarEditorExpression : TrackBarEditor
    {
        public TrackBarEditorExpression(IServiceProvider serviceProvider, ReportItem owner, string label, ComponentProperty componentProperty, TrackBarInfo trackBarInfo, string measureSystem, float denominator)
            : base(serviceProvider, owner, label, componentProperty, trackBarInfo)
        {
            _measureSystem = measureSystem;
            _denominator = denominator;
            // Reloads the slider now that the unit and denominator are set, because the base
            // constructor's load ran before them.
            UpdateUI();
        }

        protected override void SetValue()
        {
            // For example, position 25 with denominator 10 and unit "in" gives "2.5in".
            string _number = string.Format(CultureInfo.InvariantCulture, "{0}" + _measureSystem, _trackBar.Value / _denominator);
            // Length parses the text, so 2.5in is stored as 6.35cm when the culture is metric and
            // as 2.5in otherwise.
            Length length = new Length(_number);
            //NOTE: The length is saved in the measurement unit of the current culture.
            var formattedLength = CultureService.IsMetric
                ? string.Format(CultureInfo.InvariantCulture, "{0}", length.ToCentimeters()) + "cm"
                : string.Format(CultureInfo.InvariantCulture, "{0}", length.ToInches()) + "in";

            formattedLength = string.Format(CultureInfo.InvariantCulture, "{0}", formattedLength);
            var converter = new StringExpressionInfoConverter();
            ExpressionInfo expression = (ExpressionInfo)converter.ConvertFromString(formattedLength);

            _componentProperty.SetValue(expression);
        }

        protected override int? GetValue()
        {
            var expression = _componentProperty.GetValue() as ExpressionInfo;
            if (expression == null)
            {
                // A missing expression puts the slider at its default.
                return _trackBarInfo.DefaultValue;
            }

            // The expression is evaluated and its result formatted with the current culture before
            // Length parses it.
            var finalValue = Convert.ToString(ExpressionEvaluator.Evaluate(expression), System.Globalization.CultureInfo.CurrentCulture);
            if (string.IsNullOrEmpty(finalValue))
            {
                return _trackBarInfo.DefaultValue;
            }

            var length = new Length(finalValue);

            // The stored length is read back in the editor's measure system whatever unit it was saved
            // in, then scaled to slider steps, e.g. 2.5in with denominator 10 gives 25.
            var buffer = (string.Equals(_measureSystem, "cm", StringComparison.OrdinalIgnoreCase) ? length.ToCentimeters() : length.ToInches()) * _denominator;

            // Out-of-range lengths are clamped so the slider value stays valid; in-range values
            // are truncated, so 25.7 becomes 25.
            if (buffer < _trackBarInfo.Min)
            {
                return _trackBarInfo.Min;
            }
            if (buffer > _trackBarInfo.Max)
            {
                return _trackBarInfo.Max;
            }

            return (int)buffer;
        }

        private DesignerCultureService CultureService
        {
            get
            {
                if (_cultureService == null && ServiceProvider != null)
                {
                    // Fetched from GlobalServices rather than from the editor's provider; the
                    // ServiceProvider check only decides whether the lookup runs.
                    _cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
                }

                return _cultureService;
            }
        }

        private IExpressionEvaluatorService ExpressionEvaluator
        {
            get
            {
                if (_expressionEvaluator == null && ServiceProvider != null)
                {
                    // Kept after the first successful lookup; if the provider has no evaluator it
                    // stays null and the lookup is retried on the next access.
                    _expressionEvaluator = (IExpressionEvaluatorService)ServiceProvider.GetService(typeof(IExpressionEvaluatorService));
                }

                return _expressionEvaluator;
            }
        }
    }
}
