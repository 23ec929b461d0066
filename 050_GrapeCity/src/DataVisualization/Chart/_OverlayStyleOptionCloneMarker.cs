/*
 * Copies an overlay style option into a fresh _OverlayStyleOption. The raw option is set first,
 * then each style property is copied, and color options are passed through the shared color clone
 * marker.
 */
using GrapeCity.DataVisualization.Options;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
	public class _OverlayStyleOptionCloneMarker : ICloneMaker<IOverlayStyleOption>
	{
		#region _cloneOf
		public IOverlayStyleOption _cloneOf(IOverlayStyleOption other)
		{
			var target = new _OverlayStyleOption(default(JsonElement?), false);
			target._setOption(other.option());
			target.opacity = other.opacity;
			target.strokeOpacity = other.strokeOpacity;
			// Null colors stay null instead of being handed to the color marker, which is only
			// called for present values.
			target.fill = other.fill == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.fill);
			target.backgroundColor = other.backgroundColor == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.backgroundColor);
			target.stroke = other.stroke == null ? null : _ColorOptionCloneMarker._colorOptionCloneMarker._cloneOf(other.stroke);
			target.strokeWidth = other.strokeWidth;
			target.strokeDasharray = other.strokeDasharray;
			return target;
		}
		#endregion
		/// <summary>
		/// Shared instance; the class keeps no state, so one instance can serve every caller.
		/// </summary>
		public static readonly _OverlayStyleOptionCloneMarker _overlayStyleOptionCloneMarker = new _OverlayStyleOptionCloneMarker();
	}
}
