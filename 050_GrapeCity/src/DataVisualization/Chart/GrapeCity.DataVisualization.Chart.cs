/*
 * Turns raw data values into numbers and lets view objects be asked for interfaces by name.
 * _DimensionValue keeps a raw value and an optional stored number; _value returns the stored
 * number when one is set and otherwise converts the raw value. _FlexDvView extends _DvView, starts
 * with no control, and answers interface queries by name, falling back to its base class.
 */
using System;
namespace GrapeCity.DataVisualization.Chart {
    public class _DimensionValue : IDimensionValue , IQueryInterface {
        /// <summary>
        /// Set only through _updatevalue; while it holds a value, _value ignores rawValue.
        /// </summary>
        private Nullable<double> _cachedValue;
        private GrapeCity.DataVisualization.Options.DataValueType _rawValue;
        public GrapeCity.DataVisualization.Options.DataValueType rawValue {
            private set {
                this._rawValue = value;
            }
            get {
                return this._rawValue;
            }
        }
        /// <summary>
        /// The conversion result is not stored, so without an override rawValue is converted again
        /// on every call.
        /// </summary>
        public virtual Nullable<double> _value() {
            if (_cachedValue.HasValue) {
                return _cachedValue;
            }
            return _getValueByRawValue(rawValue);
        }
        /// <summary>
        /// Passing null clears the override, so _value goes back to converting rawValue.
        /// </summary>
        public void _updatevalue(Nullable<double> value) {
            this._cachedValue = value;
        }
        /// <summary>
        /// The checks run in order: string, date, boolean. A string yields null, true yields 1 and
        /// false yields 0, and any other kind is cast directly.
        /// </summary>
        protected Nullable<double> _getValueByRawValue(GrapeCity.DataVisualization.Options.DataValueType rawValue) {
            if (_DataValueTypeExtension._isString(rawValue)) {
                return default(Nullable<double>);
            }
            else {
                if (_DataValueTypeExtension._isDate(rawValue)) {
                    return ((GrapeCity.DataVisualization.TypeScript.Date) rawValue).valueOf();
                }
                else {
                    if (_DataValueTypeExtension._isBoolean(rawValue)) {
                        return _DataValueTypeExtension._toBool(rawValue) ? 1 : 0;
                    }
                    else {
                        return (Nullable<double>) rawValue;
                    }
                }
            }
        }
        public _DimensionValue(GrapeCity.DataVisualization.Options.DataValueType rawValue) { 
            this.rawValue = rawValue;
        }
        /// <summary>
        /// Only the exact name "IDimensionValue" returns this object; any other name gives null.
        /// </summary>
        public virtual IQueryInterface queryInterface(String name) {
            if (name == "IDimensionValue") {
                return this;
            }
            else {
                return null;
            }
        }
    }
    public class _FlexDvView : _DvView , IFlexDvModel , IDvModel , IViewModel , IModel , IQueryInterface {
        private IControl _control;
        public IControl control {
            private set {
                this._control = value;
            }
            get {
                return this._control;
            }
        }
        public _FlexDvView(IDvDefinition definition , IHeaderViewBuilderCallback headerViewBuilderCallback , IFooterViewBuilderCallback footerViewBuilderCallback) : base(definition, headerViewBuilderCallback, footerViewBuilderCallback) {
            this.control = null;
        }
        /// <summary>
        /// Answers "IFlexDvModel" here and passes every other name to _DvView's lookup, so its
        /// interfaces still resolve.
        /// </summary>
        public override IQueryInterface queryInterface(String name) {
            if (name == "IFlexDvModel") {
                return this;
            }
            else {
                return base.queryInterface(name);
            }
        }
    }
}
