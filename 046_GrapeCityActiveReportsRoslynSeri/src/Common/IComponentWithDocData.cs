/*
 * Public contract exposing a component's document data as a native pointer.
 */
using System;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	public interface IComponentWithDocData
	{
		IntPtr GetDocData();
	}
}
