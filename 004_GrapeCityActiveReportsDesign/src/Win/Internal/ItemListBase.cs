/*
 * Abstract list of grid cells that concrete item lists build on.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class ItemListBase : List<GridCell>
	{
		protected ItemListBase()
		{
		}
	}
}
