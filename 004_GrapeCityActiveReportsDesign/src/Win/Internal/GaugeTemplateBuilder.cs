/*
 * Adds gauge pointers and one custom label, built from the model by GaugePointerBuilder, to the
 * template's plot config. It returns the same template object. A null template or plot returns the
 * template unchanged.
 */
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using ChartTemplateContext = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager.ChartTemplateContext;
    internal class GaugeTemplateBuilder : ChartTemplateBuilderBase
    {
        private ChartDataRegion _model;
        private ChartTemplateContext _template;

        public GaugeTemplateBuilder(ChartDataRegion model, ChartTemplateContext template)
        {
            _model = model;
            _template = template;
        }

        public ChartTemplateContext Build()
        {
            if (_template?.Plot == null)
            {
                return _template;
            }

            var specification = new GaugePointerBuilder(_model);

            // Null pointers are dropped, and the remaining pointers keep their order.
            var pointers = specification.BuildPointers().Where(p => p != null).ToList();

            for (int i = 0; i < pointers.Count; i++)
            {
                var pointer = pointers.ElementAt(i);
                _template.Plot.Config.Pointers.Add(pointer);
            }

            var label = specification.BuildLabel();
            // The lists are appended to, so calling Build twice on one template adds the pointers
            // and label twice.
            _template.Plot.Config.CustomLabels.Add(label);

            return _template;
        }
    }
}
