/*
 * Resolves a path one segment at a time and returns each value unconverted, with Undefined for
 * unsupported paths. After an "items" segment read from an object that exposes IPointModel or
 * IPlotModel, the following segment is read from that result as an array. A non-negative integer
 * segment picks one element, and any other segment gathers that property from every element.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ExcelExpressionBinding : _BaseBinding<object>
	{
		/// <summary>
		/// Set by one step and read by the next; every call resets it, so array reading lasts one
		/// segment only.
		/// </summary>
		private bool readFromExcel;

		public _ExcelExpressionBinding(string path): base(path){
			this.readFromExcel = false;
		}
		protected override List<string> _splitPath(string path)
		{
			if (path == null) {
				return new List<string>();
			}
			return _EscapedCharacterStringUtility.slicePathArray(path);
		}
		protected override object? _convert(object? value)
		{
			return value;
		}

		protected override object? _getValueFromUnsupportedPath(object obj, string path)
		{
			return _NativeExtension.Undefined;
		}
		protected override object? _getValueFromPath(object obj, string path)
		{
			object? value;
			if (this.readFromExcel) {
				value = this.getValueOrArrayOfValuesFromExcel(Extensions.asArray<object>(obj), path);
			} else {
				value = base._getValueFromPath(obj, path);
			}
			// Checked after the read, so the flag only changes how the next call reads, e.g.
			// "items" then "0" returns element 0.
			if (path == "items" && obj is IQueryInterface queryInterface) {
				this.readFromExcel = queryInterface.queryInterface("IPointModel") != null
					|| queryInterface.queryInterface("IPlotModel") != null;
			} else {
				this.readFromExcel = false;
			}
			return value;
		}
		private object getValueOrArrayOfValuesFromExcel(List<object> arrayObj, string path)
		{
			double? index = this.parseIndex(path);
			if (index.HasValue) {
				return ArrayExtension.@get(arrayObj, index);
			}
			List<object> values = new List<object>();
			foreach (object item in arrayObj) {
				object? value = _NativeExtension.getPropertyValue(item, path);
				// Null values are dropped, so the result can be shorter than the source array.
				if (value != null) {
					ArrayExtension.push(values, new object[] { value });
				}
			}
			return values;
		}
		private double? parseIndex(string text)
		{
			if (text == null) {
				return null;
			}
			double value = Functions.ToNumber(text);
			if (Functions.isNaN(value)) {
				return null;
			}
			// Rejects negative numbers such as "-1", which then fall through to property
			// gathering.
			if (!(value >= 0)) {
				return null;
			}
			if (!_Utility._isInteger(value)) {
				return null;
			}
			return value;
		}
	}
}
