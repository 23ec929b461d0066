/*
 * Exposes a model tooltip configuration's template string through ITooltipConfig, and requires a
 * non-null model object.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using System;
using Cfg = GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
    public class TooltipConfig : ITooltipConfig
    {
        private readonly Cfg.TooltipConfig _tooltipConfig;

        public TooltipConfig(Cfg.TooltipConfig tooltipConfig)
        {
            _tooltipConfig = tooltipConfig ?? throw new ArgumentNullException(nameof(tooltipConfig));
        }

        /// <summary>
        /// Returned unevaluated; this class holds no expression evaluator.
        /// </summary>
        public string Template => _tooltipConfig.Template;
    }
}
