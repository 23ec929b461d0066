/*
 * Minimal designer that keeps the component given to Initialize and offers verbs only when that
 * component implements IDesignerVerbs.
 */
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class DvChartPartDesigner : IDesigner
    {
        private IComponent? _chartPart;
        public void Dispose()
        {

        }
        public void DoDefaultAction()
        {
        }

        public void Initialize(IComponent component)
        {
            _chartPart = component;
        }

        public IComponent? Component => _chartPart;

        /// <summary>
        /// Null until Initialize runs, or when the component has no verbs.
        /// </summary>
        public DesignerVerbCollection? Verbs => (_chartPart as IDesignerVerbs)?.Verbs;
    }
}
