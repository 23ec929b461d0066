/*
 * Holds the measured sizes of an axis view: an overall size passed to the base class, plus
 * separate sizes for lines, labels, a single label and the title.
 */
using GrapeCity.DataVisualization.Chart.Style;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Polyfill;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _AxisViewMetricsResult : _RectangleViewMetricsResult, IAxisViewMetricsResult
    {
        ISize _linesSizeValue;
        ISize _lablesSizeValue;
        ISize _labelSizeValue;
        ISize _titleSizeValue;
        public ISize _linesSize { get { return _linesSizeValue; } private set { _linesSizeValue = value; } }
        public ISize _lablesSize { get { return _lablesSizeValue; } private set { _lablesSizeValue = value; } }
        public ISize _labelSize { get { return _labelSizeValue; } private set { _labelSizeValue = value; } }
        public ISize _titleSize { get { return _titleSizeValue; } private set { _titleSizeValue = value; } }

        public _AxisViewMetricsResult(ISize size, ISize linesSize = null, ISize labelsSize = null, ISize labelSize = null, ISize titleSize = null) : base(size)
        {
            // A null argument becomes a 0 by 0 Size, so these four properties never return null;
            // for example, passing only size leaves _titleSize at 0 by 0.
            _linesSize = linesSize == null ? new Size(0, 0) : linesSize;
            _lablesSize = labelsSize == null ? new Size(0, 0) : labelsSize;
            _labelSize = labelSize == null ? new Size(0, 0) : labelSize;
            _titleSize = titleSize == null ? new Size(0, 0) : titleSize;
        }
    }
}
