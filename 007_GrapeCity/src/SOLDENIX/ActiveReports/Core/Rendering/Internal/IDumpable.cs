using System.Collections.Generic;
namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface IDumpable
	{
		IDictionary<string, object> Dump { get; }
	}
}
