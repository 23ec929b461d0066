/*
 * Caches multi-line text measurements for the font settings it last saw, keyed by the measured
 * string. A call reuses a stored result when the renderer's font settings, overflow mode and width
 * still match. Otherwise it measures through the renderer and records the result.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _TextMetricsResult : ITextMetricsResult
	{
		private string fontSize;
		private string fontFamily;
		private string fontWeight;
		private FontStyle? fontStyle;
		private Dictionary<string, _MultiLineStringRecord> _multiLineStringsMap;

		public _TextMetricsResult()
		{
			this._multiLineStringsMap = new Dictionary<string, _MultiLineStringRecord>();
		}

		public IMultiLineStringMetricsResult measureMultiLineString(IRender render, string s, double width, TextOverflow overflow, List<string> separators = null)
		{
			if ((render.fontSize == this.fontSize) &&
				(render.fontFamily == this.fontFamily) &&
				(render.fontWeight == this.fontWeight) &&
				(render.fontStyle == this.fontStyle))
			{
				if (_Util.hasKey(this._multiLineStringsMap,s))
				{
					var record = this._multiLineStringsMap.get(s);
					// A cached result counts only if the overflow mode matches. The width must
					// equal the requested or measured width, unless overflow is the default value,
					// which ignores width.
					if ((record.overflow == overflow) &&
						((record.width == width) ||
						 (record.multiLineString.size.width == width) ||
						 (overflow == default(TextOverflow))))
					{
						return record.multiLineString;
					}
				}
			}
			else
			{
				this.fontSize = render.fontSize;
				this.fontFamily = render.fontFamily;
				this.fontWeight = render.fontWeight;
				this.fontStyle = render.fontStyle;
				// Any font change discards all earlier measurements.
				this._multiLineStringsMap = new Dictionary<string , _MultiLineStringRecord>();
			}
			var ret = render.measureMultiLineString(s, width, overflow,separators);
			this._multiLineStringsMap.set(s, new _MultiLineStringRecord(width, overflow, ret));
			return ret;
		}
	}
}
