/*
 * Adapts a multi-functional data label option to the IAnnotationPosition interface. This lets an
 * attachment agent that queries for "IAnnotationPosition" read the label's position and placement.
 * Both properties read the wrapped option on each access and store no copy.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    /// <summary>
    /// Use IMultiFunctionalDataLabelOption as IAnnotationPosition
    /// </summary>
    public class _DataLabelAttachmentAgentProxy : IQueryInterface, IAnnotationPosition
    {
        private readonly IMultiFunctionalDataLabelOption _option;

        /// <inheritdoc />
        public AnnotationPosition position
        {
            get
            {
                return _option.position;
            }
        }

        /// <inheritdoc />
        public Placement placement
        {
            get
            {
                return _option.placement;
            }
        }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="option">
        /// option
        /// </param>
        public _DataLabelAttachmentAgentProxy(IMultiFunctionalDataLabelOption option)
        {
            _option = option;
        }

        /// <inheritdoc />
        public IQueryInterface queryInterface(string name)
        {
            // Only "IAnnotationPosition" resolves to this proxy; any other name returns null.
            switch (name)
            {
                case "IAnnotationPosition":
                    return this;
            }
            return null;
        }
    }
}
