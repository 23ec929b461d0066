/*
 * Base option model that keeps an optional JSON option element and a strict-mode flag set once in
 * the constructor; option() and __option read the same stored element.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NotifyPropertyChangeOptionModel : _NotifyPropertyChange, IOption
    {
        public JsonElement? __option
        {
            get { return _option; }
            set { _option = value; }
        }
        public JsonElement? option()
        {
            return __option;
        }

        public _NotifyPropertyChangeOptionModel(JsonElement? option = null, bool strictMode = false)
        {
            _strictMode = strictMode;
            __option = option;
        }

        private JsonElement? _option;
        private bool _strictMode;

        /// <summary>
        /// Passes the value, this model and the strict flag to _ValueAssertion._assertValue and
        /// returns whatever it returns.
        /// </summary>
        protected T validate<T>(T value)
        {
            return _ValueAssertion._assertValue<T>(value, this, _strictMode);
        }
    }
}
