/*
 * Binds a path to values of any type and returns them unconverted; a null path yields no segments,
 * and paths the base cannot follow resolve to _NativeExtension.Undefined.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart {
  public class _AnyValueBinding : _BaseBinding<object> {
    public _AnyValueBinding(string path) : base(path) {}

    protected override List<string> _splitPath(string path) {
      if (path != null) {
        return _EscapedCharacterStringUtility.slicePathArray(path);
      }
      return new List<string>();
    }

    protected override object _convert(object value) { return value; }

    protected override object _getValueFromUnsupportedPath(
      object obj,
      string path
    ) {
      return _NativeExtension.Undefined;
    }
  }
}
