/*
 * Exposes an object's state as a dictionary of named values.
 */
using System.Collections.Generic;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IDumpable
	{
		IDictionary<string, object> Dump { get; }
	}
}
