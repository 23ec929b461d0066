/*
 * Models one stock chart point whose first four Y values are read, in order, as high, low, open
 * and close. _generateValues checks the count, stores the four dimension values and derives the
 * point's numeric value as the high-low range. _generateItem then copies the four numbers into the
 * item dictionary under their names. The raw-value properties and getters read the stored fields,
 * so they depend on _generateValues having run. Querying for "IHLOCValue" returns a fresh
 * value-info object built from the four numbers and the string formatting given at construction.
 */
namespace GrapeCity.DataVisualization.Chart {
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _StockValuePointDataModel : _ValuePointDataModel, IStockValuePointDataModel, ICartesianPointDataModel, IPointDataModel, IDataModel, IQueryInterface {
        private IDimensionValue _highValue;
        private IDimensionValue _lowValue;
        private IDimensionValue _openValue;
        private IDimensionValue _closeValue;
        /// <summary>
        /// High minus low, or null when either of them is missing or NaN.
        /// </summary>
        private double? _range;
        private readonly IStringFormatting _stringFormatting;

        public DataValueType high {
            get {
                return this._highValue.rawValue;
            }
        }

        public DataValueType low {
            get {
                return this._lowValue.rawValue;
            }
        }

        public DataValueType open {
            get {
                return this._openValue.rawValue;
            }
        }

        public DataValueType close {
            get {
                return this._closeValue.rawValue;
            }
        }

        /// <summary>
        /// The point's value is its high-low range rather than any single price; for example, high
        /// 105 and low 98 give 7.
        /// </summary>
        public override double? _value() {
            return this._range;
        }

        public double? _getHigh() {
            return this._highValue._value();
        }

        public double? _getLow() {
            return this._lowValue._value();
        }

        public double? _getOpen() {
            return this._openValue._value();
        }

        public double? _getClose() {
            return this._closeValue._value();
        }

        protected override void _generateValues() {
            base._generateValues();
            // Fewer than four Y values would leave some of high, low, open or close unset, so this
            // throws InvalidArgument with the actual count; values beyond the fourth are ignored.
            if (this._yValues().Count < 4) {
                throw new RuntimeError(ErrorCode.InvalidArgument, new object[] { this._yValues().Count });
            }

            this._highValue = this._yValues().get(0);
            this._lowValue = this._yValues().get(1);
            this._openValue = this._yValues().get(2);
            this._closeValue = this._yValues().get(3);
            double? h = this._highValue._value();
            double? l = this._lowValue._value();
            // Open and close are not checked here, so a point with a missing open or close still
            // gets a range.
            if (Functions.isNaN(h) || !h.HasValue) {
                this._range = null;
                return;
            }

            if (Functions.isNaN(l) || !l.HasValue) {
                this._range = null;
                return;
            }

            this._range = h.Value - l.Value;
        }

        /// <summary>
        /// Runs the base item generation first, then adds the high, low, open and close entries
        /// with their numeric values.
        /// </summary>
        protected override void _generateItem() {
            base._generateItem();
            Dictionary<string, DataValueType> item = this.GetDataValueTypes();
            item.set("high", (DataValueType)this._getHigh());
            item.set("low", (DataValueType)this._getLow());
            item.set("open", (DataValueType)this._getOpen());
            item.set("close", (DataValueType)this._getClose());
        }

        public _StockValuePointDataModel(ICartesianPlotDataModel plot, ICartesianGroupDataModel group, IDataSlices dataSlices, IDimensionValue xValue, List<IDimensionValue> yValues, IDetailValue detailValue, IStringFormatting stringFormatting) : base(plot, group, dataSlices, xValue, yValues, detailValue) {
            this._stringFormatting = stringFormatting;
        }

        /// <summary>
        /// Only the IHLOCValue name is handled here; each call builds a new info object from the
        /// current values, and any other name goes to the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name) {
            switch (name) {
                case "IHLOCValue": {
                    return new _HLOCValueInfo(this._getHigh(), this._getLow(), this._getOpen(), this._getClose(), this._stringFormatting);
                }
            }

            return base.queryInterface(name);
        }
    }
}
