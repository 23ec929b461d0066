/*
 * Gives map spatial data access through a vector layer designer. Both members return null when
 * that designer is null.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal class SpatialDataProvider : IMapSpatialDataProvider
	{
		private readonly VectorLayerDesigner _layerDesigner;

		public SpatialDataProvider(VectorLayerDesigner layerDesigner)
		{
			_layerDesigner = layerDesigner;
		}

		public string DataRegionName => _layerDesigner == null ? null : _layerDesigner.DataRegionName;

		public VectorLayerDesigner.SpatialDataDesigner SpatialData => _layerDesigner == null ? null : _layerDesigner.SpatialData;
	}
}
