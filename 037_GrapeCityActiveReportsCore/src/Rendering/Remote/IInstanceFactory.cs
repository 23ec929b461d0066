/*
 * Declares a factory that the scripting code calls to get an object for a given runtime type.
 */
using System;
using GrapeCity.ActiveReports.Expressions.Scripting;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Remote
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IInstanceFactory
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		object CreateInstance(Type type);
	}
}
