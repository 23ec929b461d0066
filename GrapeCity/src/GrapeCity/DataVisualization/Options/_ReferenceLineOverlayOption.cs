/*
 * Holds the settings of a reference line overlay: the axis it measures, an optional aggregate or a
 * fixed value, its style, label, detail level, fields, detail keys, legend text and arguments. The
 * constructor gives every backing field a default and then, when a JSON element is supplied,
 * passes itself to OptionSerializer.deserialize so that values read from the JSON are applied over
 * those defaults. Most setters store a value only when it differs from the current one. The style
 * and arguments setters turn a null assignment into a new default instance.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Options {
    public class _ReferenceLineOverlayOption : _OverlayOption, IReferenceLineOverlayOption, IOverlayOption, IOption {
        private AxisType a;
        private IDataPointStyleOption b;
        private System.Nullable<ReferenceLineAggregate> c;
        private IOverlayLabelOption d;
        private object e;
        private DetailLevel f;
        private System.Collections.Generic.List<string> g;
        private IReferenceLineOverlayArgumentsOption h;
        private System.Collections.Generic.List<DataValueType> i;
        private string j;
        /// <summary>
        /// The getter returns __type, which the constructor sets to "ReferenceLine". The setter
        /// discards whatever is assigned, so the type string cannot be changed through this
        /// property.
        /// </summary>
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_StringConverter), new object[] { true })]
        public override string type {
            get {
                return __type;
            }
            set {
            }
        }
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_StringConverter), new object[] { true })]
        public string legendText {
            get {
                return this.j;
            }
            set {
                if (this.j != value) {
                    this.j = value;
                }
            }
        }
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_DataValueTypesConverter), new object[] { true })]
        public List<DataValueType> detailKey {
            get {
                return this.i;
            }
            set {
                // The comparison is by reference. Assigning a different list with the same
                // contents still replaces the stored list, while assigning the same list object
                // again does nothing.
                if ((object)this.i != (object)value) {
                    this.i = value;
                }
            }
        }
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_FieldNameConverter), new object[] { true })]
        public List<string> @field {
            get {
                return this.g;
            }
            set {
                if ((object)this.g != (object)value) {
                    this.g = value;
                }
            }
        }
        /// <summary>
        /// The converter's default of AxisType.Y matches the default that the constructor gives the
        /// backing field.
        /// </summary>
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(AxisType), AxisType.Y })]
        public AxisType axis {
            get {
                return this.a;
            }
            set {
                if (this.a == value) {
                    return;
                }
                this.a = value;
            }
        }
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_DataPointStyleOption" })]
        public IDataPointStyleOption style {
            get {
                return this.b;
            }
            set {
                if ((object)this.b != (object)value) {
                    // Null is swapped for a fresh _DataPointStyleOption, so style cannot be
                    // cleared through this setter.
                    if (value == null) {
                        value = new _DataPointStyleOption();
                    }
                    this.b = value;
                }
            }
        }
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(ReferenceLineAggregate) })]
        public System.Nullable<ReferenceLineAggregate> aggregate {
            get {
                return this.c;
            }
            set {
                // This uses lifted nullable comparison: null equals null, and any value differs
                // from null. Assigning null over a set aggregate therefore clears it.
                if (value != this.c) {
                    this.c = value;
                }
            }
        }
        public object value {
            get {
                return this.e;
            }
            set {
                // Object operands are compared by reference. For example, two separately boxed 5
                // values count as different, so the new box is stored; the held value is 5 either
                // way.
                if (this.e != value) {
                    this.e = value;
                }
            }
        }
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OverlayLabelOptionConverter), new object[] { true })]
        public IOverlayLabelOption label {
            get {
                return this.d;
            }
            set {
                if (value != this.d) {
                    this.d = value;
                }
            }
        }
        /// <summary>
        /// The converter's default of DetailLevel.Total matches the default that the constructor
        /// assigns.
        /// </summary>
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(DetailLevel), DetailLevel.Total })]
        public DetailLevel detailLevel {
            get {
                return this.f;
            }
            set {
                if (this.f != value) {
                    this.f = value;
                }
            }
        }
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_OptionConverter), new object[] { false, "_ReferenceLineOverlayArgumentsOption" })]
        public IReferenceLineOverlayArgumentsOption arguments {
            get {
                return this.h;
            }
            set {
                if ((object)this.h != (object)value) {
                    // As with style, null is replaced by a new
                    // _ReferenceLineOverlayArgumentsOption, so arguments stays non-null through
                    // this setter.
                    if (value == null) {
                        value = new _ReferenceLineOverlayArgumentsOption();
                    }
                    this.h = value;
                }
            }
        }
        public _ReferenceLineOverlayOption(System.Nullable<System.Text.Json.JsonElement> option = null, bool strictMode = false) : base(null, strictMode) {
            // __type is assigned here because the type property's setter ignores assignments.
            __type = "ReferenceLine";
            this.a = AxisType.Y;
            this.b = new _DataPointStyleOption();
            this.c = null;
            this.d = null;
            this.e = null;
            this.f = DetailLevel.Total;
            this.g = null;
            this.h = new _ReferenceLineOverlayArgumentsOption();
            this.i = null;
            this.j = null;
            // The JSON is deserialized only after every field has its default. Running it before
            // these assignments would let the defaults overwrite values read from the JSON.
            if (option != null) {
                OptionSerializer.deserialize<_ReferenceLineOverlayOption>((_ReferenceLineOverlayOption)this, option, (GrapeCity.DataVisualization.Chart.JsonSerializerSettings)null);
            }
        }
    }
}
