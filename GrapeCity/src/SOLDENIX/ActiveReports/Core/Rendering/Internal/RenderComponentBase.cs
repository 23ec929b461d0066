/*
 * Base render component with no children and no services, since RenderComponents yields an empty
 * sequence and GetService returns null unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal abstract class RenderComponentBase : IRenderComponent, IServiceProvider
{
	public virtual IEnumerable<IRenderComponent> RenderComponents => Enumerable.Empty<IRenderComponent>();

	public virtual object GetService(Type serviceType)
	{
		return null;
	}
}
