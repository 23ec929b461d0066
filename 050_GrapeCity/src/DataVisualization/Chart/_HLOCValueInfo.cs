/*
 * Holds one high, low, open and close set of nullable prices and turns it into comma-separated
 * text. The four prices are fixed at construction. The optional formatter decides whether each
 * price goes through a shared number format or plain toString.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HLOCValueInfo : _ValueInfo, IHLOCValue
    {
        readonly double? _high;
        readonly double? _low;
        readonly double? _open;
        readonly double? _close;

        readonly IStringFormatting _stringFormatting;

        /// <summary>
        /// The copy is built without a formatter, so its text always takes the unformatted branch
        /// of _toString.
        /// </summary>
        public IHLOCValue value => new _HLOCValueInfo(_high, _low, _open, _close, null);

        public double? high => _high;

        public double? low => _low;

        public double? open => _open;

        public double? close => _close;

        public _HLOCValueInfo(double? high, double? low, double? open, double? close, IStringFormatting stringFormatting)
        {
            _high = high;
            _low = low;
            _open = open;
            _close = close;
            _stringFormatting = stringFormatting;
        }

        public override string _toString(string format = null, string type = null)
        {
            // Without a formatter a null price becomes an empty slot, e.g. high 10, low null, open
            // 8, close 9 gives "10, , 8, 9".
            if (_stringFormatting == null)
            {
                return
                    $"{(_high != null ? _high.toString() : "")}, {(_low != null ? _low.toString() : "")}, {(_open != null ? _open.toString() : "")}, {(_close != null ? _close.toString() : "")}";
            }

            if (format == null)
            {
                // When no format is given, the formatter's default number format is used for every
                // price.
                format = _stringFormatting.defaultFormat(DataType.Number, false);
            }

            // Every price uses the same format and type, in the order high, low, open, close,
            // matching the unformatted branch.
            return $"{_stringFormatting.format(format, _high, type)}, {_stringFormatting.format(format, _low, type)}, {_stringFormatting.format(format, _open, type)}, {_stringFormatting.format(format, _close, type)}";
        }
    }
}
