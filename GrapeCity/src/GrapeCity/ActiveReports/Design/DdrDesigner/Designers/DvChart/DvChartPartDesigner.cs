/*
 * Minimal designer for a chart part that keeps the component passed to Initialize and exposes that
 * component's verbs.
 */
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class DvChartPartDesigner : IDesigner
    {
        private System.ComponentModel.IComponent _chartPart;

        public void Dispose()
        {
        }

        public void DoDefaultAction()
        {
        }

        public void Initialize(System.ComponentModel.IComponent component)
        {
            _chartPart = component;
        }

        public System.ComponentModel.IComponent Component { get { return _chartPart; } }
        /// <summary>
        /// Null until Initialize runs, or when the component does not implement IDesignerVerbs.
        /// </summary>
        public DesignerVerbCollection Verbs { get { return (_chartPart as IDesignerVerbs)?.Verbs; } }
    }
}
