/*
 * Carries the measured sizes of an axis: the overall size, handed to the
 * _RectangleViewMetricsResult base, plus separate sizes for its lines, its labels as a whole, a
 * single label and its title. Each of these four sizes is fixed in the constructor because the
 * setters are private.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _AxisViewMetricsResult : _RectangleViewMetricsResult, IAxisViewMetricsResult, IRectangleViewMetricsResult
    {
        public _AxisViewMetricsResult(ISize size, ISize linesSize = null,
            ISize labelsSize = null, ISize labelSize = null, ISize titleSize = null) :
            base(size)
        {
            // Any size left out or passed as null becomes a 0×0 Size, so after construction these
            // properties never return null.
            _linesSize = linesSize != null ? linesSize : new Size(0, 0);
            _lablesSize = labelsSize != null ? labelsSize : new Size(0, 0);
            _labelSize = labelSize != null ? labelSize : new Size(0, 0);
            _titleSize = titleSize != null ? titleSize : new Size(0, 0);
        }

        ISize linesSizeValue;
        public ISize _linesSize
        {
            get
            {
                return linesSizeValue;
            }

            private set
            {
                linesSizeValue = value;
            }
        }


        ISize labelsSizeValue;
        /// <summary>
        /// This property, spelled _lablesSize, is the one that stores the labelsSize constructor
        /// argument.
        /// </summary>
        public ISize _lablesSize
        {
            get
            {
                return labelsSizeValue;
            }

            private set
            {
                labelsSizeValue = value;
            }
        }


        ISize labelSizeValue;
        /// <summary>
        /// Holds the labelSize argument, a single label's size, as distinct from _lablesSize for
        /// all labels.
        /// </summary>
        public ISize _labelSize
        {
            get
            {
                return labelSizeValue;
            }

            private set
            {
                labelSizeValue = value;
            }
        }


        ISize titleSizeValue;
        public ISize _titleSize
        {
            get
            {
                return titleSizeValue;
            }

            private set
            {
                titleSizeValue = value;
            }
        }
    }
}
