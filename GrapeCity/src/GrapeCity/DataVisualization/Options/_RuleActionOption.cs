/*
 * Holds a rule action: the name of a target element and a list of property options for it. The
 * constructor starts with no target and an empty list, then deserializes the JSON element onto
 * itself when one is given. The properties setter turns null into a new empty list.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Options {
    public class _RuleActionOption : _Option, IRuleActionOption, IOption {
        private string a;
        private System.Collections.Generic.List<IRuleActionPropertyOption> b;
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_StringConverter), new object[] { true })]
        public string targetElement {
            get {
                return this.a;
            }
            set {
                if (this.a != value) {
                    this.a = value;
                }
            }
        }
        [GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_ArrayOptionConverter), new object[] { false, "_RuleActionPropertyOption" })]
        public List<IRuleActionPropertyOption> properties {
            get {
                return this.b;
            }
            set {
                // Null resets the field to a fresh empty list rather than storing null. A non-null
                // list is stored only when it is a different object from the current one.
                if (value == null) {
                    this.b = new System.Collections.Generic.List<IRuleActionPropertyOption>();
                } else if ((object)this.b != (object)value) {
                    this.b = value;
                }
            }
        }
        public _RuleActionOption(System.Nullable<System.Text.Json.JsonElement> option = null, bool strictMode = false) : base(null, strictMode) {
            this.a = null;
            this.b = new System.Collections.Generic.List<IRuleActionPropertyOption>();
            if (option != null) {
                // Deserialization runs after the defaults are set, so JSON values are written over
                // them rather than being reset by them.
                OptionSerializer.deserialize<_RuleActionOption>((_RuleActionOption)this, option, (GrapeCity.DataVisualization.Chart.JsonSerializerSettings)null);
            }
        }
    }
}
