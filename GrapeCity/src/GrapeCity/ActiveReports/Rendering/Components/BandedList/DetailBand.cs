/*
 * Band built from the owning list's detail definition for one row member's data scope.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.BandedList
{
	internal sealed class DetailBand : Band
	{
		internal DetailBand(Components.BandedList.BandedList owner, IDataScopeInternal data)
			: base(owner, owner.Definition.Details, data)
		{
		}
	}
}
