/*
 * Collects map shapes from a data scope's members by evaluating one expression against each
 * member, once, in the constructor. Members come from DataScopeLookup.GetScopeMembers, so a null
 * or unrecognized scope gives an empty Data.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Produces one entry per region member whose value is a GeoShape; other members produce no
	/// entry.
	/// </summary>
	internal class ScopeSpatialDataProvider : ISpatialDataProvider
	{
		public ScopeSpatialDataProvider(IDataScopeInternal scope, ExpressionInfo dataExp)
		{
			// ToArray evaluates dataExp here for every member, so repeated enumeration of Data
			// never re-evaluates expressions.
			this.Data = (from matrix in DataScopeLookup.GetScopeMembers(scope)
			select new
			{
				member = matrix,
				shape = (matrix.Evaluate(dataExp) as GeoShape)
			} into e
			where e.shape != null
			select new SpatialData(e.shape, e.member, true)).ToArray<SpatialData>();
		}

		public IEnumerable<SpatialData> Data
		{
			get
			{
				return this.data;
			}
			private set
			{
				this.data = value;
			}
		}

		private IEnumerable<SpatialData> data;
	}
}
