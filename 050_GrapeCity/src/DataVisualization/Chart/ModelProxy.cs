/*
 * Lets values be overridden by path without changing the wrapped model. set records values in an
 * AssignedRecorder. get looks there first and otherwise reads the model through an
 * _AnyValueBinding on the same path string. Both methods split the path with
 * _EscapedCharacterStringUtility.slicePathArray first.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using global::GrapeCity.DataVisualization.TypeScript;

    public class ModelProxy : IModelProxy, IQueryInterface
    {
        private readonly IAssignedRecorder _assignedRecorder;

        private readonly IModel _model;


        public ModelProxy(IModel model)
        {

            this._assignedRecorder = new AssignedRecorder();
            this._model = model;
        }

        /// <summary>
        /// With onlyCheckProxy true, only recorded overrides are returned, and null means nothing
        /// was set.
        /// </summary>
        public PropertyValueResult get(string path, bool onlyCheckProxy = false)
        {
            List<string> path1 = _EscapedCharacterStringUtility.slicePathArray(path);


            PropertyValueResult result = null;
            if (path1.Count > 0)
            {

                result = this._assignedRecorder.get(path1);

            }
            else
            {
                // A path that splits into no segments is treated as not found.
                return null;
            }

            if (result == null && !onlyCheckProxy)
            {
                // The model value is wrapped even when it is null, so this branch gives a non-null
                // result.
                _AnyValueBinding binding = new _AnyValueBinding(path);

                result = new PropertyValueResult(binding._getValue(this._model));
            }

            if (result != null)
            {
                return result;
            }

            return null;
        }

        public void set(string path, Object value)
        {
            List<string> path1 =

            _EscapedCharacterStringUtility.slicePathArray(path);

            // Paths with no segments are ignored, as AssignedRecorder.set would do anyway.
            if (path1.Count > 0)
            {

                this._assignedRecorder.set(path1, value);

            }

        }

        /// <summary>
        /// This proxy exposes no interfaces by name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {


            return
            null;
        }
    }
}
