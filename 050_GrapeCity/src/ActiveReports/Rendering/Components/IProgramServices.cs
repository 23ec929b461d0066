using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using System;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Service for run-time program execution services.
    /// </summary>
    public interface IProgramServices
    {
        /// <summary>
        /// Gets the localization programs and expressions.
        /// </summary>
        [Obsolete("This property will be removed in future versions. Use IProgramServicesEx.LocalizationService instead.")]
        LocalizationResource LocalizationResources { get; }

        /// <summary>
        /// Gets the reporting context.
        /// </summary>
        IReportRenderingContext RenderingContext { get; }

        /// <summary>
        /// Gets the report.
        /// </summary>
        IReport Report { get; }

        /// <summary>
        /// Gets the expression evaluator for calculating report constants.
        /// </summary>
        IExpressionEvaluatorService ConstEvaluator { get; }

        /// <summary>
        /// Gets the number of report themes.
        /// </summary>
        int ThemeCount { get; }

        /// <summary>
        /// Gets the style sheet service.
        /// </summary>
        IStyleSheetService StyleSheetService { get; }
    }
}
