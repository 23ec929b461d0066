/*
 * Cartesian group data model with a settable link to another mirror group, a mirror dimension
 * value and a forward-direction flag.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianMirrorGroupDataModel : ICartesianGroupDataModel, IDataModel, IQueryInterface
	{
		ICartesianMirrorGroupDataModel _mirrorGroup { get; set; }
		IDetailValue _mirrorDimension();
		bool _isForwardDirection();
	}
}
