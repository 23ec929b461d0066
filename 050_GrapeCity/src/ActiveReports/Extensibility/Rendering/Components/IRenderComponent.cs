using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Base interface for render tree elements.
	/// </summary>
	public interface IRenderComponent : IServiceProvider
	{
		/// <summary>
		/// Gets the sub components from the render tree.
		/// </summary>
		IEnumerable<IRenderComponent> RenderComponents { get; }

	}
}
