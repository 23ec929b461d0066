using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// <para>
    ///     The data label attachment agent proxy.
    /// </para>
    /// </summary>
    public class _DataLabelAttachmentAgentProxy : IQueryInterface, IAnnotationPosition
    {
        private readonly IMultiFunctionalDataLabelOption _dataLabelOption;

        /// <summary>
        /// Both values are read from the option on every access rather than copied, so changes to
        /// the option show up here.
        /// </summary>
        public AnnotationPosition position { get { return this._dataLabelOption.position; } }
        public Placement placement { get { return this._dataLabelOption.placement; } }

        /// <summary>
        /// <para>
        ///     The constructor.
        /// </para>
        /// </summary>
        /// <param name="option">
        ///     The data label option.
        /// </param>
        public _DataLabelAttachmentAgentProxy(IMultiFunctionalDataLabelOption option)
        {
            this._dataLabelOption = option;
        }

        public IQueryInterface queryInterface(string name)
        {
            // This proxy answers only to IAnnotationPosition and returns null for every other
            // name.
            if (name == "IAnnotationPosition")
            {
                return this;
            }

            return null;
        }
    }
}
