using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	/// <summary>
	/// What a plot area hands each series layer while it draws them in Z order: the device, the
	/// layer's depth offset and the depth scale, and the marker layers the renderers fill, which the
	/// plot area draws last, above walls and axes. Passed by reference, so the list that the first
	/// layer creates is the one the plot area reads.
	/// </summary>
	internal struct RenderContext
	{
		public ProjectionRenderer device;

		/// <summary>The layer's Z less the previous layer's Z.</summary>
		public float zPos;

		/// <summary>The plot's depth in world units; a layer's Z times this is its plane's depth.</summary>
		public float zScale;

		private List<MarkerLayer> markerLayers;

		public List<MarkerLayer> MarkerLayers
		{
			get
			{
				if (markerLayers == null)
				{
					markerLayers = new List<MarkerLayer>();
				}
				return markerLayers;
			}
		}
	}
}
