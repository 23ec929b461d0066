/*
 * Lays values assigned through the proxy over an IModel. Writes go only to an AssignedRecorder and
 * never reach the model. Reads check the recorder first and otherwise evaluate the path against
 * the model. Both directions split the string path with
 * _EscapedCharacterStringUtility.slicePathArray, so their segments match.
 */
using System;
using System.Runtime.CompilerServices;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// IModelProxy的默认实现。
    /// </summary>
    public class ModelProxy : IModelProxy, IQueryInterface
    {
        private readonly IAssignedRecorder _assignedRecorder;
        private readonly IModel _model;
        /// <summary>
        /// 初始化ModelProxy的新实例。
        /// </summary>
        public ModelProxy(IModel model)
        {
            this._assignedRecorder = new AssignedRecorder();
            this._model = model;
        }
        /// <summary>
        /// 获取指定路径的属性值。
        /// </summary>
        /// <param name="path">要获取的值的路径。</param>
        /// <param name="onlyCheckProxy">是否仅检查代理，默认为false。</param>
        /// <returns>指定属性的当前值。获取失败则返回null。</returns>
        public PropertyValueResult GetValue(string path, bool onlyCheckProxy = false)
        {
            var pathArray = _EscapedCharacterStringUtility.slicePathArray(path);
            // A path that yields no segments returns null without consulting either source.
            if (pathArray.Count <= 0)
            {
                return null;
            }

            var result = this._assignedRecorder.GetValue(pathArray);
            // A recorded value, even a recorded null, stops the lookup here. With onlyCheckProxy
            // set, an unrecorded path returns null and the model is never read.
            if (result != null || onlyCheckProxy)
            {
                return result;
            }

            // The fallback binds the original string path rather than the segment array. Its
            // result is always wrapped, so this branch never returns null.
            _AnyValueBinding bindObject = new _AnyValueBinding(path);
            return new PropertyValueResult(bindObject._getValue(this._model));
        }
        /// <summary>
        /// 设置指定路径的属性值。
        /// </summary>
        /// <param name="path">要设置的值的路径。</param>
        /// <param name="value">要设置到指定路径的新值。</param>
        /// <returns>没有返回值。</returns>
        public void SetValue(string path, object value)
        {
            var pathArray = _EscapedCharacterStringUtility.slicePathArray(path);
            // An empty path is ignored silently.
            if (pathArray.Count > 0)
            {
                this._assignedRecorder.SetValue(pathArray, value);
            }
        }
        /// <summary>
        /// This always returns null, so no interface is exposed through this query.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            return null;
        }
    }
}
