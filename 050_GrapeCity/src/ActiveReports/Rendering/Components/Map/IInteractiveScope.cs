using System;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
	/// <summary>
	/// The span in which a map element's interactive area is tracked; disposing it ends the element.
	/// </summary>
	public interface IInteractiveScope : IDisposable
	{
	}
}
