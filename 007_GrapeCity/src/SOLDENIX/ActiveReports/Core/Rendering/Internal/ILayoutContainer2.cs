using SOLDENIX.ActiveReports.Core.Rendering.Internal;
using System.Collections.Generic;

namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface ILayoutContainer2 : ILayoutItem
	{
		IEnumerable<ILayoutItem> Content { get; }
	}
}
